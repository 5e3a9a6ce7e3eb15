/*
 * Finds a type by full name in every loaded assembly, with a per-name cache in front.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Telsatix.GameLibrary
{
	public static class TypeHelper
	{
		private static Dictionary<string, Type> cache = new Dictionary<string, Type>();

		public static Type GetType(string typeName)
		{
			Type type = null;
			if (cache.TryGetValue(typeName, out type))
			{
				return type;
			}
			
			type = GetTypeImpl(typeName);
			// Misses are cached as null too, so GetType keeps returning null for that name even
			// after an assembly defining it loads.
			cache[typeName] = type;
			return type;
		}

		public static Type GetTypeImpl(string typeName)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			foreach (Assembly assembly in assemblies)
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					return type;
				}
			}

			return null;
		}
	}
}
