using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the manipulator property types.</summary>
	public enum MANIPULATORPROPERTYTYPEC
	{
		None,				//None: The manipulator is not a property manipulator.
		Color,				//Color: The property type affects color.
		Velocity,			//Velocity: The property type affects velocity.
		AdditiveVelocity,	//AdditiveVelocity: The property type affects velocity additive.
		Size,				//Size: The property type affects size.
		Target,				//Target: The property type affects targeting.
		Death,				//Death: The property type affects life time / death.
		Attractor,			//Attractor: The property type affects attracting behaviours.
		Gravitational,		//Gravitational: The property type affects gravitational behaviours.
		Repellent,			//Repellent: The property type affects repellent behaviours.
		/// <summary>
		/// LifetimeColor only matters when particles use the lifetime color method.
		/// </summary>
		LifetimeColor,		//LifetimeColors: The property type affects particle lifetime colors (when using that color method).
		Vortex,				//Vortex: The property types affects vortex behaviours.
		MeshTarget,			//MeshTarget: The property types affects mesh target behaviours.
		SkinnedMeshTarget,	//SkinnedMeshTarget: The property types affects skinned mesh target behaviours.
		Turbulence,			//Turbulence: The property types affects turbulence behaviours.
		/// <summary>
		/// The target kinds steer particles toward states, meshes, skinned meshes or splines.
		/// </summary>
		StateTarget,		//StateTarget: The property types affects particle state target behaviours.
		SplineTarget,		//SplineTarget: The property types affects spline target behaviours.
		Math,				//Math: The property types affects math behaviours.
	}
}
