// Stand-in for the Unity engine: Component and Behaviour (what sits on a GameObject; Behaviour can be disabled)
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return owner.transformComponent; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		// Unity 4 shortcut: the GameObject's Renderer.
		public Renderer renderer { get { return owner.GetComponent<Renderer>(); } }

		public bool CompareTag(string tag) { return owner.CompareTag(tag); }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value) {
					return;
				}
				enabledFlag = value;
				if (this is MonoBehaviour behaviour) {
					PlayerLoop.Refresh(behaviour);
				}
			}
		}
	}
}
