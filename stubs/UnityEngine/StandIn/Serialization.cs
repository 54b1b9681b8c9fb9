// Stand-in for the Unity engine's serialization: serialized fields' defaults, Instantiate's copy of a GameObject with
// its components and their fields, and blank placeholders for serialized references that have no scene data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace UnityEngine.StandIn
{
	internal static class Serialization
	{
		/// <summary>How deep the blank placeholders of a scene object's references go: a view, its pages, their parts and theirs.</summary>
		internal const int Depth = 6;

		/// <summary>The plain component that a scene holds where a script declares an abstract one.</summary>
		private static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type> { [typeof(Collider)] = typeof(BoxCollider), [typeof(UI.Graphic)] = typeof(UI.Image) };

		/// <summary>The references that a scene leaves empty unless it sets them (a toggle stands alone unless it names its group): no placeholder.</summary>
		private static readonly HashSet<Type> Optional = new HashSet<Type> { typeof(UI.ToggleGroup) };

		/// <summary>The component type a scene holds for a declared one: the plain one for an abstract engine type, the
		/// project's only concrete kind for an abstract project type.</summary>
		private static Type ConcreteOf(Type type)
		{
			if (Concrete.TryGetValue(type, out Type concrete))
				return concrete;
			if (!type.IsAbstract || type.IsInterface)
				return type;
			Type[] kinds = type.Assembly.GetTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).ToArray();
			return Concrete[type] = kinds.Length == 1 ? kinds[0] : type;
		}

		private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<Type, Dictionary<string, HashSet<Type>>> _requested = new Dictionary<Type, Dictionary<string, HashSet<Type>>>();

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
		/// GameObject on a child named after the field (or the owner's own component of that type, or the one in its hierarchy,
		/// or the scene's one of a project type other than a view), a blank asset otherwise. A placeholder view or popup (Engine.ShownOnDemand) waits inactive until it is shown.</summary>
		internal static void FillPlaceholders(object owner, int depth, Component host = null)
		{
			Component component = owner as Component ?? host;
			var requests = owner is MonoBehaviour ? RequestedComponents(owner.GetType()) : new Dictionary<string, HashSet<Type>>();
			if (requests.TryGetValue("", out var own))
				foreach (Type requested in own)
					if (component.gameObject.GetComponent(requested) == null)
						FillPlaceholders(component.gameObject.AddComponent(requested), Math.Max(depth - 1, 0));
			foreach (FieldInfo f in SerializedFields(owner.GetType()))
			{
				Type type = f.FieldType;
				object value = f.GetValue(owner);
				if (value == null && typeof(Object).IsAssignableFrom(type) && component != null && !Optional.Contains(type))
				{
					Object placeholder = Placeholder(type, f.Name, component.gameObject, depth);
					f.SetValue(owner, placeholder);
					GameObject target = placeholder as GameObject ?? (placeholder as Component)?.gameObject;
					if (target != null && target != component.gameObject && requests.TryGetValue(f.Name, out var onField))
						foreach (Type requested in onField)
							if (target.GetComponent(requested) == null)
								FillPlaceholders(target.AddComponent(requested), Math.Max(depth - 1, 0));
				}
				else if (value != null && IsSerializableClass(type) && depth > 0)
					FillPlaceholders(value, depth - 1, component);
				else if (value is Array array && IsSerializableClass(type.GetElementType()) && depth > 0)
					foreach (object element in array)
						if (element != null)
							FillPlaceholders(element, depth - 1, component);
			}
		}

		/// <summary>The components that a script's code asks for with GetComponent&lt;T&gt;(): on its own GameObject (key "")
		/// or on the object of one of its fields (key: the field's name). The scene file would hold them there.</summary>
		private static Dictionary<string, HashSet<Type>> RequestedComponents(Type type)
		{
			if (_requested.TryGetValue(type, out var found))
				return found;
			found = new Dictionary<string, HashSet<Type>>();
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (Type declaring in new[] { t }.Concat(t.GetNestedTypes(BindingFlags.NonPublic)))
					foreach (MethodBase method in declaring.GetMethods(Fields | BindingFlags.Static).Cast<MethodBase>().Concat(declaring.GetConstructors(Fields)))
						foreach (var (field, requested) in GetComponentCalls(method))
						{
							if (!found.TryGetValue(field, out var types))
								found[field] = types = new HashSet<Type>();
							types.Add(requested);
						}
			return _requested[type] = found;
		}

		/// <summary>Walks a method's IL for GetComponent&lt;T&gt;() calls made on 'this' or on a field's object.</summary>
		private static IEnumerable<(string field, Type requested)> GetComponentCalls(MethodBase method)
		{
			byte[] il = method.GetMethodBody()?.GetILAsByteArray();
			var previous = new List<(OpCode code, int token)>();
			for (int i = 0; il != null && i < il.Length;)
			{
				OpCode code = il[i] == 0xFE && i + 1 < il.Length ? OpCodesByValue.GetValueOrDefault((short)(0xFE00 | il[i + 1]), OpCodes.Nop) : OpCodesByValue.GetValueOrDefault(il[i], OpCodes.Nop);
				i += code.Size;
				int operand = OperandSize(code.OperandType, il, i);
				int token = operand == 4 && i + 4 <= il.Length ? BitConverter.ToInt32(il, i) : operand == 2 && i + 2 <= il.Length ? BitConverter.ToUInt16(il, i) : operand == 1 && i < il.Length ? il[i] : 0;
				i += operand;
				if ((code == OpCodes.Call || code == OpCodes.Callvirt) && Resolve(method, token) is MethodInfo info && info.IsGenericMethod && info.Name == "GetComponent"
					&& info.GetParameters().Length == 0 && (info.DeclaringType == typeof(Component) || info.DeclaringType == typeof(GameObject)))
				{
					Type requested = info.GetGenericArguments()[0];
					string owner = Receiver(method, previous, previous.Count - 1);
					if (owner != null && typeof(Component).IsAssignableFrom(requested) && !requested.IsAbstract && requested != typeof(Transform)
						&& !typeof(strange.extensions.mediation.impl.View).IsAssignableFrom(requested) && !typeof(strange.extensions.context.impl.ContextView).IsAssignableFrom(requested))
						yield return (owner, ConcreteOf(requested));
				}
				previous.Add((code, token));
			}
		}

		/// <summary>"" when the call's receiver is 'this' (or its gameObject), the field's name when it is a field's object,
		/// also where that was kept in a local first.</summary>
		private static string Receiver(MethodBase method, List<(OpCode code, int token)> previous, int last)
		{
			if (last >= 0 && (previous[last].code == OpCodes.Call || previous[last].code == OpCodes.Callvirt)
				&& Resolve(method, previous[last].token) is MethodInfo getter && (getter.Name == "get_gameObject" || getter.Name == "get_transform"))
				last--;
			if (last < 0)
				return null;
			if (previous[last].code == OpCodes.Ldarg_0 && !method.IsStatic && typeof(Component).IsAssignableFrom(method.DeclaringType))
				return "";
			int local = LocalIndex(previous[last], false);
			if (local >= 0)
			{
				for (int store = last - 1; store >= 0; store--)
					if (LocalIndex(previous[store], true) == local)
						return Receiver(method, previous, store - 1);
				return null;
			}
			if (previous[last].code == OpCodes.Ldfld)
			{
				try
				{
					return method.Module.ResolveField(previous[last].token)?.Name;
				}
				catch (Exception)
				{
					return null;
				}
			}
			return null;
		}

		/// <summary>The local that an instruction loads (or stores), or -1.</summary>
		private static int LocalIndex((OpCode code, int token) instruction, bool store)
		{
			OpCode[] numbered = store ? new[] { OpCodes.Stloc_0, OpCodes.Stloc_1, OpCodes.Stloc_2, OpCodes.Stloc_3 } : new[] { OpCodes.Ldloc_0, OpCodes.Ldloc_1, OpCodes.Ldloc_2, OpCodes.Ldloc_3 };
			int index = Array.IndexOf(numbered, instruction.code);
			if (index >= 0)
				return index;
			return instruction.code == (store ? OpCodes.Stloc_S : OpCodes.Ldloc_S) || instruction.code == (store ? OpCodes.Stloc : OpCodes.Ldloc) ? instruction.token : -1;
		}

		private static MethodBase Resolve(MethodBase method, int token)
		{
			try
			{
				return method.Module.ResolveMethod(token);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Select(f => (OpCode)f.GetValue(null)).ToDictionary(c => c.Value);

		private static int OperandSize(OperandType type, byte[] il, int at)
		{
			switch (type)
			{
				case OperandType.InlineNone:
					return 0;
				case OperandType.ShortInlineBrTarget:
				case OperandType.ShortInlineI:
				case OperandType.ShortInlineVar:
					return 1;
				case OperandType.InlineVar:
					return 2;
				case OperandType.InlineI8:
				case OperandType.InlineR:
					return 8;
				case OperandType.InlineSwitch:
					return 4 + 4 * BitConverter.ToInt32(il, at);
				default:
					return 4;
			}
		}

		/// <summary>The objects made as placeholders; the rest are what the scene or a prefab holds.</summary>
		private static readonly HashSet<GameObject> _placeholders = new HashSet<GameObject>();

		private static bool IsSceneBuilt(Component c)
		{
			return !_placeholders.Contains(c.gameObject);
		}

		private static Object Placeholder(Type type, string name, GameObject owner, int depth)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) && owner.GetComponent(type) != null)
					return owner.GetComponent(type);
				if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly)
				{
					// What the scene itself holds, not another placeholder's parts.
					Component inScene = owner.transform.root.GetComponentsInChildren<Component>(true).FirstOrDefault(c => type.IsInstanceOfType(c) && IsSceneBuilt(c))
						?? (typeof(strange.extensions.mediation.impl.View).IsAssignableFrom(type) ? null : Engine.SceneObjects.Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null && IsSceneBuilt(c)));
					if (inScene != null)
						return inScene;
				}
				type = ConcreteOf(type);
				if (depth <= 0 || type.IsAbstract || type.IsInterface)
					return null;
				Transform existing = owner.transform.Find(name);
				GameObject child = existing != null ? existing.gameObject : new GameObject(name);
				if (existing == null)
				{
					child.transform.SetParent(owner.transform, false);
					_placeholders.Add(child);
				}
				if (type == typeof(GameObject))
					return child;
				Component c = child.GetComponent(type);
				if (c == null)
				{
					bool was = child.activeSelfValue;
					child.activeSelfValue = false;
					c = child.AddComponent(type);
					FillPlaceholders(c, depth - 1);
					child.activeSelfValue = was && !Engine.ShownOnDemand.Any(shown => shown.IsInstanceOfType(c));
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
