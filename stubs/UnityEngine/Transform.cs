// Stand-in for the Unity engine: Transform (hierarchy and local/world position, rotation, scale)
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] Vector3 localPositionValue = Vector3.zero;
		[NonSerialized] Quaternion localRotationValue = Quaternion.identity;
		[NonSerialized] Vector3 localScaleValue = Vector3.one;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = Normalized(value); }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
			set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
			set { localRotationValue = Normalized(parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * Normalized(value)); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationValue.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = FromToRotation(Vector3.right, value); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) {
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Enumerates a snapshot of the children, so reparenting them inside a foreach still visits
		/// each one, while Unity's live enumeration skips children moved out during the loop.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) {
				return;
			}
			for (Transform t = newParent; t != null; t = t.parentTransform) {
				if (t == this) {
					return;
				}
			}
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			parentTransform?.children.Add(this);
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				localScaleValue = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
			}
			if (wasActive != gameObject.activeInHierarchy) {
				PlayerLoop.RefreshTree(gameObject);
			}
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			return Divide(Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue), localScaleValue);
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion turn = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) {
				localRotation = localRotationValue * turn;
			} else {
				rotation = turn * rotation;
			}
		}

		// Unity treats a zero quaternion (new Quaternion()) as no rotation.
		static Quaternion Normalized(Quaternion q)
		{
			float length = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (length < 1e-6f) {
				return Quaternion.identity;
			}
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}

		// The shortest turn taking one direction to another (half a turn about the z axis if they are opposite).
		static Quaternion FromToRotation(Vector3 from, Vector3 to)
		{
			from = from.normalized;
			to = to.normalized;
			float dot = Vector3.Dot(from, to);
			if (dot < -0.999999f) {
				Vector3 axis = Vector3.forward - from * Vector3.Dot(from, Vector3.forward);
				if (axis.sqrMagnitude < 1e-6f) {
					axis = Vector3.up - from * Vector3.Dot(from, Vector3.up);
				}
				return Quaternion.AngleAxis(180f, axis.normalized);
			}
			Vector3 cross = Vector3.Cross(from, to);
			return Normalized(new Quaternion(cross.x, cross.y, cross.z, 1f + dot));
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}
	}
}
