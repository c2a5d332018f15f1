/*
 * Keeps one named object per key in a static dictionary that each closed type T has separately.
 * Add overwrites an existing name, and Get returns null when the name is missing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Form
{
internal class ObjectPool<T> where T : Object
{
	private static Dictionary<string, T> _pools = new Dictionary<string, T>();

	public static void Add(string name, T t)
	{
		_pools[name] = t;
	}

	public static T Get(string name)
	{
		T value;
		_pools.TryGetValue(name, out value);
		return value;
	}

	public static void Remove(string name)
	{
		if (_pools.ContainsKey(name))
		{
			_pools.Remove(name);
		}
	}

	public static void Clear()
	{
		_pools.Clear();
	}
}
}
