// Stand-in for the Unity engine (UnityEngine): fills a ScriptableObject's serialized fields from JSON
// (the stand-in's form of an asset file).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	internal static class JsonFill
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void Fill(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					JsonElement value;
					if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(f.FieldType, value));
				}
		}

		static object Read(Type type, JsonElement e)
		{
			if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
			if (type == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (e.ValueKind == JsonValueKind.String) return Convert.ChangeType(e.GetString(), type, CultureInfo.InvariantCulture);
				return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
			}
			// Fields holding an engine Object always read as null here, while Unity's own asset
			// loading restores such references to other objects.
			if (typeof(Object).IsAssignableFrom(type)) return null;
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				if (e.ValueKind != JsonValueKind.Array) return Array.CreateInstance(et, 0);
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Read(et, item), i++);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				if (e.ValueKind == JsonValueKind.Array) foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(et, item));
				return list;
			}
			object obj = Activator.CreateInstance(type, true);
			Fill(obj, e);
			return obj;
		}
	}
}
