// Stand-in for the Unity engine: finding and calling the message methods of scripts (Awake, Update, ...) by reflection
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		// The message methods one script type declares (private and inherited ones too); null where absent.
		internal sealed class Table
		{
			public Func<object, object> Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
		}

		static readonly Dictionary<Type, Table> tables = new Dictionary<Type, Table>();

		internal static Table For(Type type)
		{
			if (!tables.TryGetValue(type, out Table table)) {
				table = new Table {
					Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
					Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"), FixedUpdate = Find(type, "FixedUpdate"),
					OnGUI = Find(type, "OnGUI"), OnDisable = Find(type, "OnDisable"), OnDestroy = Find(type, "OnDestroy"),
					OnApplicationQuit = Find(type, "OnApplicationQuit")
				};
				tables[type] = table;
			}
			return table;
		}

		// The most derived parameterless instance method of that name, compiled to a delegate.
		static Func<object, object> Find(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
				if (method != null && !method.IsAbstract && !method.ContainsGenericParameters) {
					ParameterExpression target = Expression.Parameter(typeof(object));
					Expression call = Expression.Call(Expression.Convert(target, type), method);
					Expression body = method.ReturnType == typeof(void)
						? Expression.Block(call, Expression.Constant(null))
						: Expression.Convert(call, typeof(object));
					return Expression.Lambda<Func<object, object>>(body, target).Compile();
				}
			}
			return null;
		}

		// Runs a message; an exception is logged as Unity does and the loop goes on.
		internal static void Call(MonoBehaviour behaviour, Func<object, object> message)
		{
			if (message == null) {
				return;
			}
			try {
				if (message(behaviour) is System.Collections.IEnumerator routine) {
					behaviour.StartCoroutine(routine);
				}
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		// SendMessage: a method of that name taking no parameter or one that accepts the value.
		internal static bool Send(MonoBehaviour behaviour, string name, object value)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = behaviour.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo method in t.GetMethods(flags)) {
					if (method.Name != name) {
						continue;
					}
					ParameterInfo[] parameters = method.GetParameters();
					object[] arguments;
					if (parameters.Length == 0) {
						arguments = new object[0];
					} else if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value))) {
						arguments = new[] { value };
					} else {
						continue;
					}
					try {
						method.Invoke(behaviour, arguments);
					} catch (TargetInvocationException e) {
						Debug.LogException(e.InnerException);
					}
					return true;
				}
			}
			return false;
		}
	}
}
