/*
 * Static name-to-table registry. Regist keeps the first table given under a name, Update replaces
 * or adds, Retrieve returns null for unknown names, and ClearAll swaps in a new empty dictionary.
 */
using System.Collections.Generic;
public class LocalProxy
{
	private static Dictionary<string,iLocalDataBase> proxy = new Dictionary<string, iLocalDataBase>();

	public static void Regist(string name, iLocalDataBase data)
	{
		if (!proxy.ContainsKey(name))
			proxy.Add(name, data);
	}

	public static void Update(string name, iLocalDataBase data)
	{
		if (proxy.ContainsKey(name))
			proxy[name] = data;
		else
			proxy.Add(name, data);
	}

	public static void Remove(string name)
	{
		if (proxy.ContainsKey(name))
			proxy.Remove(name);
	}

	public static iLocalDataBase Retrieve(string name)
	{

		if (proxy.ContainsKey(name))
		{
			return proxy[name];
		}
		return null;
	}

	public static void ClearAll()
	{
		proxy = new Dictionary<string, iLocalDataBase>();
	}
}
