using UnityEngine;

namespace ParticlePlayground
{
	///<summary>Enumeration for which pixel mode to be used.</summary>
	public enum PIXELMODEC
	{
		Bilinear,	//Bilinear: Interpolates the colors based on bilinear filtering.
		Pixel32,	//Pixel32: Interpolates on every 32 pixels in row and column which will speed up the mask setup process.
	}
}
