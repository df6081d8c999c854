// Stand-in for the Unity engine: Object, the base of everything the engine owns (fake null, Destroy, Instantiate, Find)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] string objectName = "";
		// Set once the object is destroyed: from then on it compares equal to null, as in Unity.
		[NonSerialized] internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return base.GetHashCode(); }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		// A copy of an asset (Mesh, Material, Texture2D ...); types with mutable contents copy them.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.destroyed = false;
			return copy;
		}

		public static void Destroy(Object obj) { PlayerLoop.Destroy(obj, false); }

		public static void DestroyImmediate(Object obj) { PlayerLoop.Destroy(obj, true); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
			if (gameObject != null) {
				gameObject.transform.root.gameObject.dontDestroyOnLoad = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, position, rotation);
		}

		// Components on active GameObjects (or active GameObjects themselves), in creation order.
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object candidate in Live<T>()) {
				found.Add((T)candidate);
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object candidate in Live<T>()) {
				return (T)candidate;
			}
			return null;
		}

		static IEnumerable<Object> Live<T>()
		{
			if (typeof(T) == typeof(GameObject)) {
				foreach (GameObject gameObject in PlayerLoop.gameObjects) {
					if (!gameObject.destroyed && gameObject.activeInHierarchy) {
						yield return gameObject;
					}
				}
				yield break;
			}
			foreach (Component component in PlayerLoop.components) {
				if (component is T && !component.destroyed && component.gameObject.activeInHierarchy) {
					yield return component;
				}
			}
		}
	}
}
