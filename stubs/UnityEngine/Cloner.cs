// Stand-in for the Unity engine: Instantiate's copy of a GameObject hierarchy by Unity's serialization rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		// Marks a value Unity would not serialize: the clone keeps its own initial value.
		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceRoot == null) {
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(sourceRoot.transform, map).gameObject;
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component source && !(source is Transform)) {
					CopyFields(source, pair.Value, source.GetType(), map, 0);
				}
			}
			root.name = sourceRoot.name + "(Clone)";
			root.transform.localPosition = position ?? sourceRoot.transform.position;
			root.transform.localRotation = rotation ?? sourceRoot.transform.rotation;
			PlayerLoop.RefreshTree(root);
			return original is GameObject ? root : map[original];
		}

		// New GameObjects and fresh component instances (field initialisers run), nothing sent yet.
		static Transform CloneTree(Transform source, Dictionary<Object, Object> map)
		{
			GameObject sourceObject = source.gameObject;
			GameObject clone = new GameObject(sourceObject.name);
			clone.activeSelfFlag = sourceObject.activeSelfFlag;
			clone.tag = sourceObject.tag;
			clone.layer = sourceObject.layer;
			map[sourceObject] = clone;
			foreach (Component component in sourceObject.components) {
				map[component] = component is Transform ? clone.transform : PlayerLoop.CreateComponent(clone, component.GetType());
			}
			clone.transform.localPosition = source.localPosition;
			clone.transform.localRotation = source.localRotation;
			clone.transform.localScale = source.localScale;
			foreach (Transform child in source.children) {
				Transform childClone = CloneTree(child, map);
				childClone.SetParent(clone.transform, false);
			}
			return clone.transform;
		}

		// Copies the serialized fields of one level of the type hierarchy and its bases.
		static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				bool engineType = t.Assembly == engine;
				foreach (FieldInfo field in t.GetFields(InstanceFields)) {
					if (IsNonSerialized(field) || field.IsLiteral || (field.IsInitOnly && !engineType)) {
						continue;
					}
					object value = field.GetValue(source);
					object copy;
					if (engineType) {
						copy = EngineValue(value, map);
					} else if (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) {
						copy = CopyValue(value, field.FieldType, map, depth);
					} else {
						continue;
					}
					if (copy != Skip) {
						field.SetValue(target, copy);
					}
				}
			}
		}

		// The engine's own components: references remapped, arrays and lists copied, the rest as is.
#pragma warning disable SYSLIB0050 // [NonSerialized] is exactly what Unity's serializer reads.
		static bool IsNonSerialized(FieldInfo field) { return field.IsNotSerialized; }
#pragma warning restore SYSLIB0050

		static object EngineValue(object value, Dictionary<Object, Object> map)
		{
			switch (value) {
				case Object reference: return Remap(reference, map);
				case Array array: return array.Clone();
				case IList list when value.GetType().IsGenericType:
					IList copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) {
						copy.Add(item);
					}
					return copy;
				default: return value;
			}
		}

		static object Remap(Object reference, Dictionary<Object, Object> map)
		{
			return reference != null && map != null && map.TryGetValue(reference, out Object clone) ? clone : reference;
		}

		// Unity's serializer: which values are copied and how.
		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type)) {
				return Remap(value as Object, map);
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(decimal)) {
				return value;
			}
			if (type == typeof(string)) {
				return value ?? "";
			}
			if (type == typeof(AnimationCurve) || type == typeof(Gradient)) {
				return value != null ? DeepCopy(value) : type == typeof(Gradient) ? new Gradient() : (object)new AnimationCurve();
			}
			if (type.IsArray) {
				Type element = type.GetElementType();
				if (type.GetArrayRank() != 1 || !IsSerializable(element)) {
					return Skip;
				}
				Array source = value as Array ?? Array.CreateInstance(element, 0);
				Array copy = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++) {
					copy.SetValue(Element(source.GetValue(i), element, map, depth), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				Type element = type.GetGenericArguments()[0];
				if (!IsSerializable(element)) {
					return Skip;
				}
				IList copy = (IList)Activator.CreateInstance(type);
				if (value is IList source) {
					foreach (object item in source) {
						copy.Add(Element(item, element, map, depth));
					}
				}
				return copy;
			}
			if (type.IsValueType && type.Assembly == engine) {
				return value;
			}
			if (IsSerializable(type)) {
				// Nested serializable class instances stop being copied once depth reaches 7 in
				// this stub, while Unity's serializer allows a depth of 10 levels. Past that point
				// the field keeps the clone's own initial value, and an array or list element
				// becomes null.
				if (depth >= 7) {
					return Skip;
				}
				object copy = Activator.CreateInstance(type, true);
				if (value != null) {
					CopyFields(value, copy, type, map, depth + 1);
				}
				return copy;
			}
			return Skip;
		}

		static object Element(object value, Type element, Dictionary<Object, Object> map, int depth)
		{
			object copy = CopyValue(value, element, map, depth);
			return copy == Skip ? null : copy;
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || typeof(Object).IsAssignableFrom(type)) {
				return true;
			}
			if (type == typeof(AnimationCurve) || type == typeof(Gradient) || (type.IsValueType && type.Assembly == engine)) {
				return true;
			}
			if (type.IsArray) {
				return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				return IsSerializable(type.GetGenericArguments()[0]);
			}
			return !type.IsAbstract && !type.IsInterface && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false)
				&& !typeof(Delegate).IsAssignableFrom(type) && (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}

		// AnimationCurve and Gradient: every field copied, arrays and lists duplicated.
		static object DeepCopy(object value)
		{
			Type type = value.GetType();
			object copy = RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo field in t.GetFields(InstanceFields)) {
					if (!field.IsLiteral) {
						field.SetValue(copy, EngineValue(field.GetValue(value), null));
					}
				}
			}
			return copy;
		}
	}
}
