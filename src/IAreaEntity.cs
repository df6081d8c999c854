/*
 * Contract for objects whose assigned rectangular area can be both read and replaced.
 */
using UnityEngine;

public interface IAreaEntity
{
	Rect FullAssignedArea
	{
		get;
		set;
	}
}
