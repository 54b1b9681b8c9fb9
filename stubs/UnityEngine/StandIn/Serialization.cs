// Stand-in for the Unity engine's serialization: serialized fields' defaults, Instantiate's copy of a GameObject with
// its components and their fields, and blank placeholders for serialized references that have no scene data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	internal static class Serialization
	{
		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		private static bool IsSerializableClass(Type type)
		{
			return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
				&& !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		private static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		/// <summary>What Unity's serializer gives a new component: "" for strings, empty arrays and lists, instances of serializable classes.</summary>
		internal static void SetDefaults(object target, int depth)
		{
			if (depth > 6)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null)
					continue;
				Type type = f.FieldType;
				if (type == typeof(string))
					f.SetValue(target, "");
				else if (type.IsArray && type.GetArrayRank() == 1)
					f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
				else if (IsList(type))
					f.SetValue(target, Activator.CreateInstance(type));
				else if (IsSerializableClass(type) && type != target.GetType())
				{
					object value = Activator.CreateInstance(type, true);
					SetDefaults(value, depth + 1);
					f.SetValue(target, value);
				}
			}
		}

		internal static Object Clone(Object original, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneObjects(source.transform, parent, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, pair.Value, map, 0);
			if (clone.activeInHierarchy)
				Engine.ActivationChanged(clone, true);
			return original is GameObject ? clone : map[original];
		}

		private static GameObject CloneObjects(Transform from, Transform parent, Dictionary<Object, Object> map)
		{
			bool was = Engine.BuildingAsset;
			Engine.BuildingAsset = false;
			var go = new GameObject(from.name);
			Engine.BuildingAsset = was;
			go.activeSelfValue = false;
			go.tag = from.gameObject.tag;
			go.layer = from.gameObject.layer;
			if (from is RectTransform)
				go.AddComponent<RectTransform>();
			map[from.gameObject] = go;
			map[from] = go.transform;
			if (parent != null)
				go.transform.SetParent(parent, false);
			go.transform.localPosition = from.localPosition;
			go.transform.localRotation = from.localRotation;
			go.transform.localScale = from.localScale;
			foreach (Component c in from.gameObject.components)
			{
				if (c is Transform || c.destroyed)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				if (c is Behaviour b)
					((Behaviour)copy).enabledValue = b.enabled;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in from.children)
				CloneObjects(child, go.transform, map);
			go.activeSelfValue = from.gameObject.activeSelf;
			return go;
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
			{
				if (CopyValue(f.GetValue(from), f.FieldType, map, depth, out object value))
					f.SetValue(to, value);
			}
		}

		private static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null || value is string || type.IsValueType)
				return true;
			if (value is Object obj)
			{
				copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
				return true;
			}
			if (value is Array array && type.IsArray)
			{
				Array result = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					if (CopyValue(array.GetValue(i), type.GetElementType(), map, depth, out object item))
						result.SetValue(item, i);
				copy = result;
				return true;
			}
			if (IsList(type))
			{
				var list = (IList)Activator.CreateInstance(type);
				Type itemType = type.GetGenericArguments()[0];
				foreach (object element in (IList)value)
					list.Add(CopyValue(element, itemType, map, depth, out object item) ? item : null);
				copy = list;
				return true;
			}
			if (IsSerializableClass(value.GetType()) && depth < 7)
			{
				copy = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, copy, map, depth + 1);
				return true;
			}
			return false;
		}

		/// <summary>Gives each serialized reference that has no data a blank placeholder of its declared type: a component or
		/// GameObject on a child named after the field (or the owner's own component of that type), a blank asset otherwise.</summary>
		internal static void FillPlaceholders(object owner, int depth)
		{
			Component component = owner as Component;
			foreach (FieldInfo f in SerializedFields(owner.GetType()))
			{
				Type type = f.FieldType;
				object value = f.GetValue(owner);
				if (value == null && typeof(Object).IsAssignableFrom(type) && component != null)
					f.SetValue(owner, Placeholder(type, f.Name, component.gameObject, depth));
				else if (value != null && IsSerializableClass(type) && depth > 0)
					FillPlaceholders(value, depth - 1);
			}
		}

		private static Object Placeholder(Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (typeof(Component).IsAssignableFrom(type) && owner.GetComponent(type) != null)
					return owner.GetComponent(type);
				if (depth <= 0 || type.IsAbstract || type.IsInterface)
					return null;
				Transform existing = owner.transform.Find(name);
				GameObject child = existing != null ? existing.gameObject : new GameObject(name);
				if (existing == null)
					child.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject))
					return child;
				Component c = child.GetComponent(type);
				if (c == null)
				{
					bool was = child.activeSelfValue;
					child.activeSelfValue = false;
					c = child.AddComponent(type);
					FillPlaceholders(c, depth - 1);
					child.activeSelfValue = was;
					if (child.activeInHierarchy)
						Engine.ComponentAdded(c);
				}
				return c;
			}
			if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			var asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
