/*
 * Holds a queued method call on an agent (target id, function name, typed arguments, cache time)
 * and, for C# component actions, runs it by reflection. AgentCAction.Invoke fetches the MethodBase
 * registered under funcName, finds the component from that name and invokes the method with the
 * stored argument values.
 */
using System.Collections.Generic;
using System;
using NLua;
using System.Reflection;

namespace AgentSystem
{
	public class AgentActionBase
	{
		public NetworkManager.FuncNetProp netProp;
		public Agent Owner;
		public bool bLuaAction;
		public bool bReliable;

		public int Agentid;
		public string funcName;
		public List<arg> args = new List<arg>();
		public double cacheTime;
		public static double MAX_KEEP_TIME = 2;

		public void AddArg(PROPERTY_TYPE type, object value)
		{
			arg a = new arg();
			a.type = type;
			a.value = value;
			args.Add(a);
		}

		// 调用子类Invoke
		public virtual void Invoke()
		{
			Console.WriteLine("Invoke: funcname=" + funcName, true);
		}
	}

	// C#组件Action调用类
	public class AgentCAction : AgentActionBase
	{
		public MethodBase Memberinfo;

		public AgentCAction()
		{
			bLuaAction = false;
		}

		/// <summary>
		/// Everything before the last dot is the component type's full name, so "Game.Move.Jump"
		/// yields component "Game.Move" and method Jump. Arguments are passed in order, without
		/// conversion.
		/// </summary>
		public override void Invoke()
		{
			AgentCAction Info = AgentSystem.singleton.GetCActionByName(funcName);
			Memberinfo = Info.Memberinfo;
			object[] argsarray = new object[args.Count];

			// 调用子类的Invoke进行 反射机制实现接口调用

			string[] split = funcName.Split('.');

			string compname = split[0];

			for (int i = 1; i < split.Length - 1; i++)
			{
				compname += ".";
				compname += split[i];
			}

			AgentComponentBase comp = Owner.GetComponentByName(compname);

			for (int i = 0; i < argsarray.Length; i++)
			{
				argsarray[i] = args[i].value;
			}

			Memberinfo.Invoke(comp, argsarray);
		}
	}
}
