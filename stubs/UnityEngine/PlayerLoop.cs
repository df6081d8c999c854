// Stand-in for the Unity engine: the player loop's object registry, lifecycle messages, destruction and one frame
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		// Everything alive, in creation order (destroyed entries are dropped at the end of each frame).
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroy = new List<Object>();

		// While a scene set-up runs, Awake/OnEnable wait until it returns.
		internal static bool holdMessages;
		internal static string pendingLevel;

		internal static Component CreateComponent(GameObject gameObject, Type type)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.owner = gameObject;
			gameObject.components.Add(component);
			components.Add(component);
			if (component is MonoBehaviour behaviour) {
				behaviour.messages = Messages.For(type);
				behaviours.Add(behaviour);
			}
			return component;
		}

		// The GameObject and all its descendants, depth first.
		internal static List<GameObject> Hierarchy(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddHierarchy(root.transform, list);
			return list;
		}

		static void AddHierarchy(Transform transform, List<GameObject> list)
		{
			list.Add(transform.gameObject);
			foreach (Transform child in transform.children) {
				AddHierarchy(child, list);
			}
		}

		// Brings one script's messages up to date with its active/enabled state (Unity's rules).
		internal static void Refresh(MonoBehaviour behaviour)
		{
			if (behaviour.destroyed || holdMessages) {
				return;
			}
			if (!behaviour.gameObject.activeInHierarchy) {
				if (behaviour.enableSent) {
					behaviour.enableSent = false;
					Messages.Call(behaviour, behaviour.messages.OnDisable);
				}
				Coroutines.StopAll(behaviour);
				return;
			}
			if (!behaviour.awoken) {
				behaviour.awoken = true;
				Messages.Call(behaviour, behaviour.messages.Awake);
				if (behaviour.destroyed) {
					return;
				}
			}
			bool shouldBeEnabled = behaviour.enabled && behaviour.gameObject.activeInHierarchy;
			if (shouldBeEnabled && !behaviour.enableSent) {
				behaviour.enableSent = true;
				Messages.Call(behaviour, behaviour.messages.OnEnable);
			} else if (!shouldBeEnabled && behaviour.enableSent) {
				behaviour.enableSent = false;
				Messages.Call(behaviour, behaviour.messages.OnDisable);
			}
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (GameObject gameObject in Hierarchy(root)) {
				foreach (Component component in gameObject.components.ToArray()) {
					if (component is MonoBehaviour behaviour) {
						Refresh(behaviour);
					}
				}
			}
		}

		internal static void RefreshAll()
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
				Refresh(behaviour);
			}
		}

		internal static void Destroy(Object obj, bool immediate)
		{
			if (Object.IsNull(obj)) {
				return;
			}
			if (immediate) {
				DestroyNow(obj);
			} else if (!pendingDestroy.Contains(obj)) {
				pendingDestroy.Add(obj);
			}
		}

		internal static void DestroyPending()
		{
			for (int i = 0; i < pendingDestroy.Count; i++) {
				DestroyNow(pendingDestroy[i]);
			}
			pendingDestroy.Clear();
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) {
				return;
			}
			if (obj is GameObject gameObject) {
				List<GameObject> tree = Hierarchy(gameObject);
				foreach (GameObject member in tree) {
					foreach (Component component in member.components.ToArray()) {
						if (component is MonoBehaviour behaviour && behaviour.enableSent && !behaviour.destroyed) {
							behaviour.enableSent = false;
							Messages.Call(behaviour, behaviour.messages.OnDisable);
						}
					}
				}
				foreach (GameObject member in tree) {
					foreach (Component component in member.components.ToArray()) {
						if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed) {
							Messages.Call(behaviour, behaviour.messages.OnDestroy);
						}
					}
				}
				Transform parent = gameObject.transform.parent;
				parent?.children.Remove(gameObject.transform);
				foreach (GameObject member in tree) {
					member.destroyed = true;
					foreach (Component component in member.components) {
						component.destroyed = true;
						if (component is MonoBehaviour behaviour) {
							Coroutines.StopAll(behaviour);
						}
					}
				}
			} else if (obj is Component component) {
				if (component is Transform) {
					Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
					return;
				}
				if (component is MonoBehaviour behaviour) {
					if (behaviour.enableSent) {
						behaviour.enableSent = false;
						Messages.Call(behaviour, behaviour.messages.OnDisable);
					}
					if (behaviour.awoken) {
						Messages.Call(behaviour, behaviour.messages.OnDestroy);
					}
					Coroutines.StopAll(behaviour);
				}
				component.destroyed = true;
				component.gameObject.components.Remove(component);
			} else {
				obj.destroyed = true;
			}
		}

		// Scene change: every root not kept by DontDestroyOnLoad goes, with its messages; quitting: every root.
		internal static void DestroyScene(bool quitting = false)
		{
			DestroyPending();
			foreach (GameObject gameObject in gameObjects.ToArray()) {
				if (!gameObject.destroyed && gameObject.transform.parent == null && (quitting || !gameObject.dontDestroyOnLoad)) {
					DestroyNow(gameObject);
				}
			}
			Compact();
		}

		// Engine.Reset: everything goes at once, silently.
		internal static void Clear()
		{
			foreach (GameObject gameObject in gameObjects) {
				gameObject.destroyed = true;
			}
			foreach (Component component in components) {
				component.destroyed = true;
			}
			gameObjects.Clear();
			components.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			pendingLevel = null;
			holdMessages = false;
		}

		static void Compact()
		{
			gameObjects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static bool Live(MonoBehaviour behaviour) { return behaviour.enableSent && !behaviour.destroyed; }

		// A pass reaches the behaviours live when it begins: one enabled during it gets the message from the next pass on.
		static void Broadcast(Func<Messages.Table, Func<object, object>> pick)
		{
			foreach (MonoBehaviour behaviour in behaviours.FindAll(b => b.started && Live(b))) {
				Func<object, object> message = pick(behaviour.messages);
				if (message != null && Live(behaviour)) {
					Messages.Call(behaviour, message);
				}
			}
		}

		static void RunPendingStarts()
		{
			bool any = true;
			while (any) {
				any = false;
				foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
					if (!behaviour.started && Live(behaviour)) {
						behaviour.started = true;
						any = true;
						Messages.Call(behaviour, behaviour.messages.Start);
					}
				}
			}
		}

		// Quitting: OnApplicationQuit, then every object is disabled and destroyed.
		internal static void Quit()
		{
			Broadcast(m => m.OnApplicationQuit);
			DestroyScene(true);
		}

		// One frame of Unity's player loop.
		internal static void Frame()
		{
			Input.BeginFrame();
			Time.BeginFrame();
			RunPendingStarts();
			while (Time.NextFixedStep()) {
				// Unity also runs a physics step after each FixedUpdate pass; here each step only
				// sends the message.
				Broadcast(m => m.FixedUpdate);
			}
			Time.EndFixedSteps();
			Broadcast(m => m.Update);
			Coroutines.ResumeAfterUpdate();
			Broadcast(m => m.LateUpdate);
			ParticleSystem.SimulateAll(Time.deltaTime);
			GUI.BeginFrame();
			TextMesh.DrawAll();
			Event.current = Input.FrameEvent();
			// Unity calls OnGUI at least twice a frame, for layout and for repaint, plus once per
			// input event; here it runs once, with one event.
			Broadcast(m => m.OnGUI);
			Event.current = null;
			GUI.EndFrame();
			Coroutines.ResumeAtEndOfFrame();
			DestroyPending();
			Compact();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				Engine.LoadScene(level);
			}
			Input.EndFrame();
		}
	}
}
