// Stand-in for the Unity engine: Camera (real screen/world conversion for orthographic and perspective cameras)
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		SolidColor = 2,
		Depth = 3
	}

	public sealed class Camera : Behaviour
	{
		float? aspectOverride;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public CameraClearFlags clearFlags { get; set; }
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public float aspect
		{
			get { return aspectOverride ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight); }
			set { aspectOverride = value; }
		}

		// The first enabled camera tagged "MainCamera" on an active GameObject.
		public static Camera main
		{
			get
			{
				foreach (Component component in PlayerLoop.components) {
					if (component is Camera camera && !camera.destroyed && camera.enabled && camera.CompareTag("MainCamera") && camera.gameObject.activeInHierarchy) {
						return camera;
					}
				}
				return null;
			}
		}

		public void Render() { }

		// Half the view's width and height at a distance along the view direction.
		Vector2 HalfExtent(float distance)
		{
			float halfHeight = orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		// Screen pixels (origin bottom-left) and z = distance in front of the camera, to world space.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtent(position.z);
			Vector3 local = new Vector3(
				(position.x / pixelWidth * 2f - 1f) * half.x,
				(position.y / pixelHeight * 2f - 1f) * half.y,
				position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtent(local.z);
			float x = half.x == 0f ? 0f : local.x / half.x;
			float y = half.y == 0f ? 0f : local.y / half.y;
			return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, local.z);
		}
	}
}
