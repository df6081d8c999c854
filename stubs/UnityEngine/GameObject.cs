// Stand-in for the Unity engine: GameObject (components, active state, tag, layer, SendMessage)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComponent;
		internal bool activeSelfFlag = true;
		internal bool dontDestroyOnLoad;

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.gameObjects.Add(this);
			transformComponent = (Transform)PlayerLoop.CreateComponent(this, typeof(Transform));
		}

		public Transform transform { get { return transformComponent; } }

		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity throws when a tag is set or compared
		/// that is not defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is stored here, whereas Unity logs an error for a layer outside 0 to 31 and does
		/// not set it.
		/// </summary>
		public int layer { get; set; }

		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transformComponent; t != null; t = t.parent) {
					if (!t.gameObject.activeSelfFlag) {
						return false;
					}
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) {
				return;
			}
			activeSelfFlag = value;
			PlayerLoop.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true)) {
				if (GetComponent(require.m_Type0) == null) {
					AddComponent(require.m_Type0);
				}
			}
			Component component = PlayerLoop.CreateComponent(this, componentType);
			if (component is MonoBehaviour behaviour) {
				PlayerLoop.Refresh(behaviour);
			}
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components) {
				if (type.IsInstanceOfType(component)) {
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			CollectComponents(found);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		// Depth first, this object first; inactive objects only when asked for.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			foreach (GameObject gameObject in PlayerLoop.Hierarchy(this)) {
				if (includeInactive || gameObject.activeInHierarchy) {
					gameObject.CollectComponents(found);
				}
			}
			return found.ToArray();
		}

		void CollectComponents<T>(List<T> found)
		{
			foreach (Component component in components) {
				if (component is T match) {
					found.Add(match);
				}
			}
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		// Calls the named method (no parameter, or one that takes the value) on every MonoBehaviour here.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component component in components.ToArray()) {
				if (component is MonoBehaviour behaviour && !behaviour.destroyed) {
					received |= Messages.Send(behaviour, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
