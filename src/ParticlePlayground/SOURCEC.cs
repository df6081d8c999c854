using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the specified source of birth.</summary>
	public enum SOURCEC
	{
		State,				//State: Use source position target state.
		/// <summary>
		/// Transform builds the state automatically but lacks visual editing.
		/// </summary>
		Transform,			//Transform: Use a transform composite to auto create the state. Does not have the visual editing capabilities.
		WorldObject,		//World/Local Object: Use a world/local animated gameobject.
		SkinnedWorldObject,	//World/Local Object: Use a world/local animated gameobject using skinned mesh.
		Script,				//Script: Use a userscript to generate the source points.
		Paint,				//Paint: Use the particle paint features.
		Projection,			//Projection: Use projective particle source from a texture.
		Spline,				//Spline: Use a spline object.
	}
}
