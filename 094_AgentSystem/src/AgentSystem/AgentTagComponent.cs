using UnityEngine;
using AgentSystem;
using NLua;

public class AgentTagComponent : MonoBehaviour
{
	public Agent agent;
	// Use this for initialization
	private void Start()
	{

	}

	// Update is called once per frame
	private void Update()
	{

	}
}

namespace AgentSystem
{
	/// <summary>
	/// Names one Lua field of an instance table to replicate, and the notify function name carried
	/// with it.
	/// </summary>
	public struct RepPropInfo
	{
		public string propName;
		public string notifyFunc;

		public RepPropInfo(string propName, string func = "")
		{
			this.propName = propName;
			notifyFunc = func;
		}
	}
}
