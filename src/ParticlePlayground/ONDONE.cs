using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for when the system is done emitting what the components should do.</summary>
	public enum ONDONE
	{
		Inactivate,
		Destroy
	}
}
