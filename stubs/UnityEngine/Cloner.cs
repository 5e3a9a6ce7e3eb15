// Stand-in for the Unity engine (UnityEngine): Object.Instantiate — clones an object tree, copying
// serialized fields and pointing references into the tree at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject srcRoot = original as GameObject;
			if (srcRoot == null && original is Component) srcRoot = ((Component)original).gameObject;
			if (srcRoot == null) return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject root;
			Engine.suppress++;
			try
			{
				root = CloneTree(srcRoot, null, map);
				root.name = srcRoot.name + "(Clone)";
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
				foreach (KeyValuePair<Object, Object> pair in map)
				{
					Component src = pair.Key as Component;
					if (src != null && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
			}
			finally { Engine.suppress--; }
			Engine.Sync(root, true);
			Object result;
			return map.TryGetValue(original, out result) ? result : root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			go.SetActiveRaw(src.activeSelf);
			Transform st = src.transform, t = go.transform;
			map[st] = t;
			t.SetParentRaw(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(copy);
				map[c] = copy;
				if (c is Behaviour) ((Behaviour)copy).SetEnabledRaw(((Behaviour)c).enabled);
			}
			foreach (Transform child in st.children.ToArray()) CloneTree(child.gameObject, t, map);
			return go;
		}

		static Object CloneAsset(Object original)
		{
			Object copy;
			if (original is Material) copy = new Material((Material)original);
			else if (original is ScriptableObject)
			{
				copy = ScriptableObject.CreateRaw(original.GetType());
				Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
				map[original] = copy;
				for (Type t = original.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral || !IsSerialized(f)) continue;
						object v;
						if (TryCopy(f.GetValue(original), f.FieldType, map, 0, out v)) f.SetValue(copy, v);
					}
			}
			else copy = original.ShallowCopy();
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject) ScriptableObject.SendCreated((ScriptableObject)copy);
			return copy;
		}

		// The stand-in's own components copy all their fields (but [NonSerialized] run state); the
		// game's copy public and [SerializeField] fields, as Unity's serializer does.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
					if (engine) { f.SetValue(dst, CopyEngineValue(f.GetValue(src), map)); continue; }
					if (!IsSerialized(f)) continue;
					object value;
					if (TryCopy(f.GetValue(src), f.FieldType, map, 0, out value)) f.SetValue(dst, value);
				}
			}
		}

		static object CopyEngineValue(object value, Dictionary<Object, Object> map)
		{
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IDictionary || value is IList) return Activator.CreateInstance(value.GetType(), value);
			return Remap(value, map);
		}

		static bool IsSerialized(FieldInfo f)
		{
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (o != null && map.TryGetValue(o, out mapped)) return mapped;
			return value;
		}

		static bool IsSerializableType(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == typeof(Object).Assembly)
				|| (!t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false));
		}

		// Copies a serialized value; false for a type Unity would not serialize (the clone keeps
		// the value its initialiser gave it).
		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = null;
			if (depth > 7) return false;
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				Type et = type.GetElementType();
				if (!IsSerializableType(et)) return false;
				Array src = value as Array;
				if (src == null) { result = Array.CreateInstance(et, 0); return true; }
				Array dst = Array.CreateInstance(et, src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					object v;
					if (TryCopy(src.GetValue(i), et, map, depth + 1, out v)) dst.SetValue(v, i);
				}
				result = dst;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				if (!IsSerializableType(et)) return false;
				IList dst = (IList)Activator.CreateInstance(type);
				IList src = value as IList;
				if (src != null)
					foreach (object item in src)
					{
						object v;
						TryCopy(item, et, map, depth + 1, out v);
						dst.Add(v);
					}
				result = dst;
				return true;
			}
			if (!IsSerializableType(type)) return false;
			if (typeof(Object).IsAssignableFrom(type)) { result = Remap(value, map); return true; }
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType && type.Assembly == typeof(Object).Assembly)
			{
				result = value;
				return true;
			}
			// In this stub a null value of a [Serializable] class stays null in the clone; Unity's
			// serializer does not keep null for such fields and gives the clone a new default
			// instance instead.
			if (value == null) return true;
			// The copy is made from the value's runtime type and its fields, so a derived instance
			// stays derived here; Unity's serializer rebuilds a plain field without
			// [SerializeReference] as the field's declared type.
			object copy = type.IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
			for (Type t = value.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral || !IsSerialized(f)) continue;
					object v;
					if (TryCopy(f.GetValue(value), f.FieldType, map, depth + 1, out v)) f.SetValue(copy, v);
				}
			result = copy;
			return true;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
