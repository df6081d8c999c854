/*
 * Interface exposing a volume percentage and a pan value for an emitter.
 */
using UnityEngine;

public interface NamedChannelEmitter
{
	float VolumePercent { get; }
	float Pan { get; }
}
