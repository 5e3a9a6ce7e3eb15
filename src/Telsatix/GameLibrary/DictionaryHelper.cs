/** @file   DictionaryHelper.cs
 *  @brief  字典类型的扩展方法
 */

using System;
using System.Collections.Generic;

namespace Telsatix.GameLibrary
{
	public static class DictionaryHelper
	{
		/// <summary>
		/// 如果字典包含指定的键，返回它关联的值，否则返回默认值。
		/// </summary>
		public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
		{
			TValue value;

			if (dict.TryGetValue(key, out value))
			{
				return value;
			}
			else
			{
				// A missing key leaves the dictionary unchanged; the result is 0 for int values
				// and null for reference types.
				return default(TValue);
			}
		}

		/// <summary>
		/// 如果字典包含指定的键，返回它关联的值，否则将 defaultValue 添加到集合中并返回
		/// defaultValue 。
		/// </summary>
		public static TValue GetValueOrAddDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> defaultValue)
		{
			TValue value;

			if (!dict.TryGetValue(key, out value))
			{
				// The factory runs only when the key is missing, and its result is both stored and
				// returned.
				dict.Add(key, value = defaultValue());
			}

			return value;
		}

		public static TValue GetValueOrAddDefault<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key) where TValue : new()
		{
			// For value types the default is kept, so int gives 0; for reference types the default
			// is null, so a new TValue() is built instead.
			return dict.GetValueOrAddDefault(key, () => default(TValue) != null ? default(TValue) : new TValue());
		}

		/// <summary>
		/// 确保字典包含指定的键，如果不包含，则将 value 添加到字典中。
		/// </summary>
		public static void EnsureValue<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, Func<TValue> value)
		{
			// The factory is called only for a missing key, and an existing value is never
			// replaced.
			if (!dict.ContainsKey(key))
			{
				dict.Add(key, value());
			}
		}
	}
}
