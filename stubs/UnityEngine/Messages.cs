// Stand-in for the Unity engine (UnityEngine): messages by reflection (Awake, Update, SendMessage ...),
// public or not, searched through the base classes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> plain = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static bool IsEngineType(Type t)
		{
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
				|| t == typeof(ScriptableObject) || t == typeof(object);
		}

		// A method with no parameter.
		internal static MethodInfo FindPlain(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (plain.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
			{
				m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
				if (m != null) break;
			}
			plain[key] = m;
			return m;
		}

		// With no value: a method with no parameter, else one with one parameter; with a value: a
		// method taking it, else one with no parameter.
		internal static MethodInfo Find(Type type, string name, object value, bool allowOneParam)
		{
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && none == null) none = m;
					else if (ps.Length == 1 && one == null && allowOneParam && Accepts(ps[0].ParameterType, value)) one = m;
				}
			}
			if (value != null) return one ?? none;
			return none ?? one;
		}

		static bool Accepts(Type p, object value)
		{
			if (value == null) return true;
			if (p.IsInstanceOfType(value)) return true;
			return p.IsPrimitive && value is IConvertible;
		}

		internal static object Invoke(object target, MethodInfo m, object value)
		{
			try
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) return m.Invoke(target, null);
				Type p = ps[0].ParameterType;
				object arg = value;
				if (arg == null && p.IsValueType) arg = Activator.CreateInstance(p);
				else if (arg != null && !p.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, p);
				return m.Invoke(target, new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// A lifecycle message; returns what the method returned (Start may be a coroutine).
		internal static object Call(object target, string name)
		{
			MethodInfo m = FindPlain(target.GetType(), name);
			return m == null ? null : Invoke(target, m, null);
		}

		internal static bool Send(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = Find(mb.GetType(), name, value, true);
			if (m == null) return false;
			object r = Invoke(mb, m, value);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.destroyed) mb.StartCoroutine(e);
			return true;
		}

		// SendMessage: every behaviour of an active object, enabled or not.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				received |= Send(mb, name, value);
			}
			return received;
		}
	}
}
