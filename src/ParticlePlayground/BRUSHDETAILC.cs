using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for the brush detail selection.</summary>
	public enum BRUSHDETAILC
	{
		Perfect,	//Perfect:	All squares can be distributed outside the mesh, may be issues with lots of points.
		High,		//High:		Squares packed extremely tight, may show some gaps outside the mesh.
		Medium,		//Medium:	Packed with some space between, will have gaps outside the mesh.
		Low,		//Low:		Packed with more space between, will have noticeable gaps outside the mesh.
	}
}
