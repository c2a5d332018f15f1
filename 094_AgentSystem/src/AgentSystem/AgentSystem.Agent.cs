/*
 * Wraps one Lua-side agent instance (insTable) and keeps its C# side: components, GameObject,
 * network id, owner and role. Init ties the table to the class metadata, creates components and
 * the GameObject, then calls the Lua Initialize. OnUpdate and OnFixedUpdate then drive the
 * components first and the cached Lua functions second. GetReplicatePropList gathers the Lua
 * fields listed in LuaRepProps plus the C# component members marked for replication, and
 * GetDiffPropList compares them against a previous snapshot. OnDestroy and DestroySelf tear down
 * in a fixed order, and most Lua calls go through SafeLuaCall, which logs and returns null on
 * failure.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using NLua;
using UnityEngine;
using AgentAttributeInCSharp;
using UnityEngine.SceneManagement;

namespace AgentSystem
{
	public class Agent
	{
		/// <summary>
		/// Keys under which Init, AssignId and SetOwner store values in insTable, so Lua code can
		/// read the net id, this wrapper object, the owner id and the authority flag.
		/// </summary>
		public const string AgentNetKey = "AGENT_NETID";
		public const string AgentLuaKey = "AGENT_CSHARP";
		public const string AgentRoleKey = "AGENT_ROLE";
		public const string AgentOwnerKey = "AGENT_OWNER";
		public const string AgentAuthorityKey = "AGENT_AUTHORITY";

		/// <summary>
		/// When non-empty, DestroySelf runs it as a Lua assignment to nil; for example "player"
		/// becomes the chunk "player= nil".
		/// </summary>
		public string autoRefName = "";
		public Lua _lua;
		public string className;
		public int id;
		public LuaTable insTable;

		private GameObject _agentObj = null;

		/// <summary>
		/// Assigning calls NotifyNewAgentObj on every component already in componentList.
		/// Components therefore have to exist before the GameObject is set if they are to be told
		/// about it, and Init keeps that order.
		/// </summary>
		public GameObject agentObj
		{
			get { return _agentObj; }
			set
			{
				_agentObj = value;
				foreach (var item in componentList)
				{
					item.Value.NotifyNewAgentObj();
				}
			}
		}

		public delegate void delAssignID(Agent agent);

		public delegate void delDestroy(Agent agent);

		public delAssignID cb_assignID;
		public delDestroy cb_destroy;

		/// <summary>
		/// Set once CacheComponentInfos has scanned the components by reflection; after that,
		/// ParseCReplicatedProp reuses componentInfos and componentPro.
		/// </summary>
		private bool bCacheComponentInfo = false;

		public bool bGlobal = false;
		public RoleType roleType = RoleType.None;
		public bool bReplicate = true;

		/// <summary>
		/// Names of the Lua fields to replicate, copied from the class info in Init; when null, no
		/// Lua fields are replicated.
		/// </summary>
		public List<RepPropInfo> LuaRepProps;

		/// <summary>
		/// Keyed by the short name from GetLuaComponentName, which is also the field name under
		/// which AddComponent and InitCompNeed store the component in insTable.
		/// </summary>
		public Dictionary<string, AgentComponentBase> componentList = new Dictionary<string, AgentComponentBase>();
		public List<CFieldInfo> componentInfos = new List<CFieldInfo>();
		public List<CProInfo> componentPro = new List<CProInfo>();

		public string globalName = "";
		public int ownerID = -1;
		/// <summary>
		/// Set by DestroySelf; later DestroySelf calls return at once.
		/// </summary>
		public bool bPendingDestroy = false;

		/// <summary>
		/// When false, the first OnUpdate still marks the agent as started but skips both the
		/// component and the Lua OnStart.
		/// </summary>
		public bool bAutoStart = true;

		public float NetUpdate = 0;
		public float RelevantDis = 0;

		public Agent(Lua lua)
		{
			_lua = lua;
		}

		/// <summary>
		/// Runs at most once. The order is: the GameObject destroy callback, the pending flag, the
		/// network notification while the agent still holds its id, disposing insTable, clearing
		/// the Lua globals, and finally cb_destroy.
		/// </summary>
		public void DestroySelf()
		{
			if (bPendingDestroy)
			{
				return;
			}

			AgentSystem.PrintLog("name:{0},agentId：{1},BeDestroy", className, id);

			if (agentObj != null && AgentSystem.singleton.cb_DestroyGameobject != null)
			{
				AgentSystem.singleton.cb_DestroyGameobject(agentObj);
			}

			bPendingDestroy = true;

			AgentSystem.singleton.manager.cb_delNotifyNetWorkDestroyAgent?.Invoke(this);

			// Once insTable is null, the methods that check it only log or return.
			insTable.Dispose();
			insTable = null;

			if (autoRefName != "")
			{
				// Appends "= nil" to the stored name and runs the result as Lua, which removes
				// that global reference to the table.
				_lua.DoString(autoRefName += "= nil");
			}

			if (bGlobal && globalName != "")
			{
				_lua.DoString(globalName += "= nil");
			}

			if (cb_destroy != null) cb_destroy(this);
		}

		/// <summary>
		/// Order matters here. insTable is set before InitCompNeed because components are stored
		/// into it. Components exist before ProduceAgentObj so the agentObj setter can notify them.
		/// Id, role and authority are written before the Lua Initialize so it can read them.
		/// Exceptions from Initialize are logged and not rethrown.
		/// </summary>
		public virtual void Init(string className, LuaTable lAgent, int agentId)
		{
			this.className = className;
			insTable = lAgent;

			// If no class info is registered for this name, the agent keeps the default
			// replication settings and gets no configured components.
			AgentClass cobj = AgentSystem.singleton.manager.GetAgentClassInfo(className);

			if (cobj != null)
			{
				LuaRepProps = cobj.LuaRepProps;
				bReplicate = cobj.bReplicate;
                InitCompNeed(cobj.compLists);
				NetUpdate = cobj.NetUpdate;
				RelevantDis = cobj.RelevantDis;			
			}

			insTable[AgentLuaKey] = this;
			ProduceAgentObj();
		
			AssignId(agentId);

			// Called without arguments, so a freshly initialised agent is Authority.
			InitRoleType();

			// True on the server or in stand-alone mode; SetAutonomousProxy reads this value back.
			insTable[AgentAuthorityKey] = AgentSystem.singleton.bServer || AgentSystem.singleton.bStandAlone;

			Log4Net.ActionLogger.Info("Intance className:" + className);
			var func = insTable[INNERSTR_INIT] as LuaFunction;
			if (func != null)
			{
				try
				{
					func.Call(insTable);
				}
				catch (Exception e)
				{
					Log4Net.ActionLogger.Error("Agent Init" + e);
				}
			}

			// Looked up after Initialize, so functions defined inside it are picked up.
			// Reassigning them in Lua later is not seen by OnUpdate, OnFixedUpdate or GetPosition.
			LUpdate = insTable[INNERSTR_UPDATE] as LuaFunction;
			LFixedUpdate = insTable[INNERSTR_FIXUPDATE] as LuaFunction;
			LGetPosition = insTable[INNERSTR_GETPOSITION] as LuaFunction;
		}
		
		/// <summary>
		/// 生产Agent类关联的任意comp（不包括lua类）
		/// </summary>
		void ProduceAgentObj()
		{
			// With no callback registered, agentObj stays null.
			if(AgentSystem.singleton.cb_ProduceGameobject != null)
			{ 
				agentObj = AgentSystem.singleton.cb_ProduceGameobject(className, this);		
			}
		}

		/// <summary>
		/// Returns the current properties whose name is missing from backupProp or whose value
		/// differs according to AgentPropertyBase.IsEqual. The full current list comes back through
		/// the out parameter. Example: backup {hp=10} against current {hp=12, mp=5} gives both;
		/// backup {hp=10} against current {hp=10} gives none. Names found only in backupProp are
		/// not reported.
		/// </summary>
		public List<AgentPropertyBase> GetDiffPropList(List<AgentPropertyBase> backupProp, out List<AgentPropertyBase> current)
		{
			List<AgentPropertyBase> difflist = new List<AgentPropertyBase>();
			current = GetReplicatePropList();

			for (int i = 0; i < current.Count; i++)
			{
				AgentPropertyBase propcur = current[i];
				bool exist = false;

				foreach (AgentPropertyBase front in backupProp)
				{
					if (propcur.name.Equals(front.name))
					{
						exist = true;
						if (AgentPropertyBase.IsEqual(propcur, front)) break;
						difflist.Add(propcur);
						break;
					}
				}

				if (!exist)
				{
					difflist.Add(propcur);
				}
			}

			return difflist;
		}

		/// <summary>
		/// Lua properties come first in the result, followed by the C# component members.
		/// </summary>
		public List<AgentPropertyBase> GetReplicatePropList()
		{
			var luaproplist = ParseLuaReplicateProp();
			var CproList = ParseCReplicatedProp();

			luaproplist.AddRange(CproList);
			return luaproplist;
		}

		/// <summary>
		/// Fields that are nil in Lua are skipped, so a property set to nil does not appear in the
		/// list at all.
		/// </summary>
		private List<AgentPropertyBase> ParseLuaReplicateProp()
		{
			List<AgentPropertyBase> replicateList = new List<AgentPropertyBase>();
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return replicateList;
			}

			if(LuaRepProps == null)
			{
				return replicateList;
			}

			foreach (RepPropInfo propInfo in LuaRepProps)
			{
				string name = propInfo.propName;
				var value = insTable[name];
				if (value == null) continue;

				AgentPropertyBase p = new AgentLuaProperty();
				p.name = name;
				p.pNameType = name.GetType();
				p.pType = value.GetType();
				p.pValue = value;
				p.notifyFunc = propInfo.notifyFunc;

				if (p.pValue is LuaTable value2)
					CircularReference.CheckForCircular(value2);

				replicateList.Add(p);

				// Tables that are other agents are kept by reference only. Other tables are also
				// copied, key by key, into p.luaTableBackup.
				if (p.pValue.GetType().ToString() == "NLua.LuaTable")
				{
					//拆包
					LuaTable tbl = (LuaTable)value;
					if (!AgentSystem.singleton.TableIsAgent(tbl))
					{
						BackupLuaTable(tbl, ref p.luaTableBackup);
					}
				}
			}

			return replicateList;
		}

		// 以table元素本身做key(table无法作为字典key)
		private void BackupLuaTable(LuaTable tbl, ref Dictionary<object, object> BackupContent)
		{
			// Recurses into nested tables and stores each one as a nested dictionary under the
			// same key; for example {pos={x=1}} becomes {"pos": {"x": 1}}.
			foreach (var key in tbl.Keys)
			{
				if (tbl[key].GetType().ToString() == "NLua.LuaTable")
				{
					Dictionary<object, object> luaTableBackup = new Dictionary<object, object>();
					BackupLuaTable((LuaTable)tbl[key], ref luaTableBackup);
					BackupContent.Add(key, luaTableBackup);
				}
				else
				{
					BackupContent.Add(key, tbl[key]);
				}
			}
		}

		// C#部分 利用u3d反射机制解析被重复属性
		List<AgentPropertyBase> ParseCReplicatedProp()
		{
			// The first call returns CacheComponentInfos' result, which reads the values and also
			// fills the reflection caches. Later calls read only members of component types that
			// were in componentList at that first call.
			if(!bCacheComponentInfo)
			{
				return CacheComponentInfos();
			}

			List<AgentPropertyBase> replicateList = new List<AgentPropertyBase>();
			foreach (var item in componentList)
			{
				componentInfos.ForEach((x) => {
					if (x.clstype == item.Value.GetType())
					{
						AgentPropertyBase p = new AgentCProperty();
						// Names are the component's full type name plus the member name, for
						// example "Game.Move.speed", matching the names CacheComponentInfos
						// produced.
						p.name = x.clstype.FullName + "." + x.info.Name;
						p.pNameType = typeof(string);
						p.pValue = x.info.GetValue(item.Value);
						// A null value has no runtime type, so the declared field type is used
						// instead.
						p.pType = p.pValue != null ? p.pValue.GetType() : x.info.FieldType;
						p.notifyFunc = x.notifyfuncname;
						replicateList.Add(p);
					}
				});

				componentPro.ForEach((x) => {
					if (x.clstype == item.Value.GetType())
					{
						AgentPropertyBase p = new AgentCProperty();
						p.name = x.pinfo.DeclaringType.FullName + "." + x.pinfo.Name;
						p.pNameType = typeof(string);

						if (x.pinfo == null)
						{
							AgentSystem.printException("{0} error", p.name);
							return;
						}

						p.pValue = x.pinfo.GetValue(item.Value, null);
						p.pType = p.pValue != null ? p.pValue.GetType() : x.pinfo.PropertyType;
						p.notifyFunc = x.notifyfuncname;

						replicateList.Add(p);
					}
				});
			}

			return replicateList;
		}

		/// <summary>
		/// Scans the public fields and properties of each component type for AgentAttriInProperty
		/// with isreplicate set. It returns their current values and records the member info,
		/// component type and notify name in componentInfos and componentPro.
		/// </summary>
		private List<AgentPropertyBase> CacheComponentInfos()
		{
			List<AgentPropertyBase> replicateList = new List<AgentPropertyBase>();

			if (!bCacheComponentInfo)
			{
				foreach (var item in componentList)
				{
					Type t = item.Value.GetType();
					
					var finfos = t.GetFields();

					foreach (var info in finfos)
					{
						AgentAttriInProperty attr = Attribute.GetCustomAttribute(info, typeof(AgentAttriInProperty)) as AgentAttriInProperty;
						if (attr != null)
						{
							if (attr.isreplicate)
							{
								AgentPropertyBase p = new AgentCProperty();
								p.name = t.FullName + "." + info.Name;
								p.pNameType = typeof(string);
								p.pValue = info.GetValue(item.Value);
								p.pType = p.pValue != null ? p.pValue.GetType() : info.FieldType;
								p.notifyFunc = attr.notifyfuncname;
								replicateList.Add(p);

								CFieldInfo cInfo = new CFieldInfo();
								cInfo.clstype = t;
								cInfo.info = info;
								cInfo.notifyfuncname = attr.notifyfuncname;
								componentInfos.Add(cInfo);
							}
						}
					}

					var pinfos = t.GetProperties();
					foreach (var pinfo in pinfos)
					{
						AgentAttriInProperty attr = Attribute.GetCustomAttribute(pinfo, typeof(AgentAttriInProperty)) as AgentAttriInProperty;
						if (attr != null)
						{
							if (attr.isreplicate)
							{
								AgentPropertyBase p = new AgentCProperty();
								p.name = t.FullName + "." + pinfo.Name;
								p.pNameType = typeof(string);

								if (pinfo == null)
								{
									AgentSystem.printException("{0} error", p.name);
									continue;
								}

								p.pValue = pinfo.GetValue(item.Value, null);

								p.pType = p.pValue != null ? p.pValue.GetType() : pinfo.PropertyType;

								p.notifyFunc = attr.notifyfuncname;
								replicateList.Add(p);

								CProInfo cInfo = new CProInfo();
								cInfo.clstype = t;
								cInfo.notifyfuncname = attr.notifyfuncname;
								cInfo.pinfo = pinfo;
								componentPro.Add(cInfo);
							}
						}
					}
				}

				// Set even when no component had any marked members, so the scan is not repeated.
				bCacheComponentInfo = true;
			}

			return replicateList;
		}

		/// <summary>
		/// Stores the id in the C# field and in insTable under AgentNetKey; if the table is gone,
		/// it only logs.
		/// </summary>
		public void AssignId(int id)
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return;
			}

			this.id = id;
			insTable[AgentNetKey] = id;
		}

		/// <summary>
		/// Calls the Lua OnStart with the table as self, when the table defines it.
		/// </summary>
		public virtual void OnStart()
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return;
			}

			var func = insTable["OnStart"] as LuaFunction;
			if (func == null) return;
			SafeLuaCall(func, insTable);
		}

		/// <summary>
		/// Calls the Lua function of this name with only self as argument; if the function is
		/// missing, CallLuaFunc logs a warning.
		/// </summary>
		public virtual void InitRepDataCompleted()
		{
			CallLuaFunc("InitRepDataCompleted", new List<object>());
		}

		private bool bStart = false;

		private const string INNERSTR_INIT = "Initialize";
		private const string INNERSTR_UPDATE = "OnUpdate";
		private const string INNERSTR_FIXUPDATE = "OnFixedUpdate";
		private const string INNERSTR_ONDESTROY = "OnDestroy";
		private const string INNERSTR_GETPOSITION = "GetAgentPosition";

		LuaFunction LUpdate;
		LuaFunction LFixedUpdate;
		LuaFunction LGetPosition;

		/// <summary>
		/// The first call starts the components and then the Lua side, exactly once. Every call
		/// then updates the components before the cached Lua OnUpdate(self, DeltaTime). Lua errors
		/// are logged and do not stop later frames.
		/// </summary>
		public virtual void OnUpdate(double DeltaTime)
		{
			if(!bStart)
			{
				bStart = true;

				if(bAutoStart)
				{
					foreach (var item in componentList)
					{
						item.Value.OnStart();
					}

					OnStart();
				}

			}

			foreach (var item in componentList)
			{
				item.Value.OnUpdate(DeltaTime);
			}

			if (insTable != null && LUpdate != null)
			{
				try
				{
					LUpdate.Call(insTable, DeltaTime);
				}
				catch (Exception e)
				{
					Log4Net.ActionLogger.Error("Agent Init" + e);
				}
			}
		}

		/// <summary>
		/// Calls lf(insTable), logging and returning null instead of throwing.
		/// </summary>
		public object[] SafeLuaCall(LuaFunction lf, LuaTable insTable)
		{
			try
			{
				return lf.Call(insTable);
			}
			catch (Exception e)
			{
				Log4Net.ActionLogger.Error("SafeLuaCall luatable:" + e);
				return null;
			}
		}

		/// <summary>
		/// The list is the whole argument list, so callers place self at index 0 themselves.
		/// </summary>
		public object[] SafeLuaCall(LuaFunction lf, List<object> funcArgs)
		{
			try
			{
				return lf.Call(funcArgs.ToArray());
			}
			catch (Exception e)
			{
				Log4Net.ActionLogger.Error("SafeLuaCall List<object>:" + e);
				return null;
			}
		}

		/// <summary>
		/// With null or empty funcArgs, the function is called with self only and null is returned
		/// whatever Lua returns. Otherwise insTable is inserted at the front of the caller's list,
		/// which stays modified, and only the first return value comes back. Example: funcArgs [5]
		/// calls f(self, 5) and leaves funcArgs as [self, 5].
		/// </summary>
		public object BehCallLuaFunc(string funcName, List<object> funcArgs)
		{
			LuaFunction f = insTable[funcName] as LuaFunction;

			if (f == null)
			{
				Log4Net.ActionLogger.Error("Lua NO function call: Agent:{0} func: {1}", className, funcName);
				return null;
			}

			object[] ret = null;

			if (funcArgs == null || funcArgs.Count == 0)
			{
				//default call nothing
				SafeLuaCall(f, insTable);
				return null;
			}
			else
			{
				funcArgs.Insert(0, insTable);
			}

			ret = SafeLuaCall(f, funcArgs);

			if (ret != null && ret.Length > 0) return ret[0];
			return null;
		}


		/// <summary>
		/// Updates the components before Lua, as OnUpdate does, but has no start step.
		/// </summary>
		public virtual void OnFixedUpdate(double DeltaTime)
		{
			foreach (var item in componentList)
			{
				item.Value.OnFixedUpdate(DeltaTime);
			}

			if (insTable != null && LFixedUpdate != null)
			{
				try
				{
					LFixedUpdate.Call(insTable, DeltaTime);
				}
				catch (Exception e)
				{
					Log4Net.ActionLogger.Error("Agent OnFixedUpdate:" + e);
				}
			}
		}

		/// <summary>
		/// The Lua OnDestroy runs first, while the components can still be reached from insTable.
		/// Then each component's table field is cleared and its OnDestroy called. DestroySelf then
		/// disposes the table.
		/// </summary>
		public virtual void OnDestroy()
		{
			if (insTable == null) return;

			var func = insTable[INNERSTR_ONDESTROY] as LuaFunction;
			if (func != null)
			{
				SafeLuaCall(func, insTable);
			}

			foreach (var item in componentList)
			{
				insTable[item.Key] = null;
				item.Value.OnDestroy();
			}

			DestroySelf();
		}

		/// <summary>
		/// Returns an existing component whose type full name matches. Otherwise it creates one
		/// from the extension type map or Type.GetType and adds it under its short name. Unlike
		/// AddComponent, the new component gets no Owner, no callback, no insTable entry and no
		/// Awake call. Dictionary.Add throws if that short name is already taken.
		/// </summary>
		public AgentComponentBase GetCompByType(string fulltypename)
		{
			if (componentList == null)
			{
				componentList = new Dictionary<string, AgentComponentBase>();
			}

			foreach (var item in componentList)
			{
				if (item.Value.GetType().FullName == fulltypename)
				{
					return item.Value;
				}
			}

			Type compType;
			if (!AgentSystem.singleton.AgentSystemExType.TryGetValue(fulltypename, out compType))
				compType = Type.GetType(fulltypename);
			var comp = compType == null ? null : Activator.CreateInstance(compType) as AgentComponentBase;

			if(comp != null)
				componentList.Add(GetLuaComponentName(fulltypename), comp);

			return comp;
		}

		/// <summary>
		/// Returns the text after the last underscore, so "Ext_Move" gives "Move"; a name without
		/// underscores comes back whole.
		/// </summary>
		string GetLuaComponentName(string fullName)
		{
			var xx = fullName.Split('_');
			if (xx.Length < 1)
			{
				AgentSystem.printException("Add Component:{0}, not contain", fullName);
				return "";
			}

			var luaComoponentName =  xx[xx.Length - 1];
			return luaComoponentName;
		}

		/// <summary>
		/// Accepts only types registered in AgentSystemExType; a duplicate short name is warned
		/// about and ignored. The component gets its callback and Owner and is stored in
		/// componentList and insTable before Awake, so Awake can already reach its owner and the
		/// Lua table.
		/// </summary>
		public void AddComponent(string compName)
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent: insTable is null");
				return;
			}

			string luaComponentName = GetLuaComponentName(compName);

			if (componentList.ContainsKey(luaComponentName))
			{
				// 出现重复添加的问题 暂时 Warn
				AgentSystem.PrintWarning("Agent: Component already exist: {0}", luaComponentName);
				return;
			}

			if (AgentSystem.singleton.AgentSystemExType.TryGetValue(compName, out Type comType))
			{
				// Passing true allows a non-public parameterless constructor.
				var comp = Activator.CreateInstance(comType, true) as AgentComponentBase;

				comp.cb_CallLuaFunc += CallLuaFunc;
				comp.Owner = this;
				componentList.Add(luaComponentName, comp);
				insTable[luaComponentName] = comp;
				comp.Awake();
			}
			else
			{
				AgentSystem.PrintWarning(" Add Component: Agent:{0},Comp:{1},extension dll can not found type", className, compName);
				return;
			}
		}

        /// <summary>
        /// Creates the components listed in the class info during Init, in list order, with the
        /// same steps as AddComponent but with the types given directly. A null list means no
        /// components.
        /// </summary>
        public void InitCompNeed(List<componentInfo> compList)
		{
			if(compList == null)
            {
				return;
            }

            foreach (var item in compList)
            {
				var comp = Activator.CreateInstance(item.comptype, true) as AgentComponentBase;
				comp.cb_CallLuaFunc += CallLuaFunc;
				comp.Owner = this;

				string luaComponentName = GetLuaComponentName(item.name);

				if (componentList.ContainsKey(luaComponentName))
				{
					// 出现重复添加的问题 暂时 Warn
					AgentSystem.PrintWarning("InitCompNeed Agent: {0}, Component {1} already exist: ",className, luaComponentName);
					continue;
				}

				insTable[luaComponentName] = comp;
				componentList.Add(luaComponentName, comp);
				comp.Awake();

					Console.WriteLine("InitCompNeed:" + item.name, true);
			}

		}

		/// <summary>
		/// Components call into Lua through this method via cb_CallLuaFunc. It inserts self at the
		/// front of args, which modifies the caller's list, and returns the raw Lua results. It
		/// returns null when the table or the function is missing, or when the call fails.
		/// </summary>
		public object[] CallLuaFunc(string funcName, List<object> args)
		{
			Console.WriteLine("Component call function:" + funcName, true);

			if (insTable == null)
			{
				Log4Net.ActionLogger.Error("Agent:{0} instatable: {1} is null", className, funcName);
				return null;
			}

			LuaFunction f = insTable[funcName] as LuaFunction;

			if (f == null)
			{
				Log4Net.ActionLogger.Warning("Lua NO function call Agent:{0} funcname:{1}", className, funcName);
				return null;
			}

			args.Insert(0, insTable);
			return SafeLuaCall(f,args);
		}

		/// <summary>
		/// Works like CallLuaFunc, but creates an empty list when none is given and discards the
		/// results.
		/// </summary>
		public void LRPCFuncCall(string funcName, List<object> argsList = null)
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return;
			}

			var func = insTable[funcName] as LuaFunction;

			if (func == null)
			{
				Log4Net.ActionLogger.Warning("Lua NO function call");
				return;
			}

			if (argsList == null)
			{
				argsList = new List<object>();
			}

			argsList.Insert(0, insTable);

			SafeLuaCall(func, argsList);
		}

		public virtual void SetOwner(int Id)
		{
			if (insTable == null)
			{
				Log4Net.ActionLogger.Error("SetOwner Agent:{0} insTable is null", className);
				return;
			}

			ownerID = Id;
			insTable[AgentOwnerKey] = Id;
		}

		/// <summary>
		/// Only an agent without authority, such as a client copy, can become AutonomousProxy. On
		/// the server or in stand-alone mode the role is left unchanged and a log line is written.
		/// It reads the flag that Init wrote, so Init must have run first.
		/// </summary>
		public void SetAutonomousProxy()
		{
			bool authority = (bool)insTable[AgentAuthorityKey];

			if (!authority)
			{
				roleType = RoleType.AutonomousProxy;
			}
			else
			{
				AgentSystem.PrintLog("Agent:{0},SetAutonomousProxy failed", className);
			}
		}

		// 服务器生成的物体为Authority
		// 客户端生成的物体为 SimulatedProxy
		public virtual void InitRoleType(bool bNetWorkCeate = false)
		{
			if(!bNetWorkCeate)
			{ 
				roleType = RoleType.Authority;
			}
			else
			{
				roleType = RoleType.SimulatedProxy;
			}
		}

		public int GetOwner()
		{
			return ownerID;
		}

		/// <summary>
		/// True in stand-alone mode, or on a client when this agent's owner is the local
		/// connection's player. On a server that is not stand-alone it is always false.
		/// </summary>
		public bool IsAgentLocally()
		{
			return AgentSystem.singleton.bStandAlone || (!AgentSystem.singleton.bServer && ownerID == AgentSystem.ConnectionPlayerID) ;
		}

		/// <summary>
		/// Matches on the type's full name, not the dictionary key; AgentCAction relies on this.
		/// </summary>
		public AgentComponentBase GetComponentByName(string compname)
		{
			if (componentList == null || componentList.Count == 0) return null;

			foreach (var item in componentList)
			{
				if (item.Value.GetType().FullName == compname)
				{
					return item.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// Detaches a component from this agent by clearing Owner and unhooking CallLuaFunc; it
		/// stays in componentList.
		/// </summary>
		public void ResetCompInfo(AgentComponentBase NewComp)
		{
			NewComp.Owner = null;
			NewComp.cb_CallLuaFunc -= CallLuaFunc;
		}

		/// <summary>
		/// Swaps in NewComp only when a component with the same short name already exists;
		/// otherwise nothing happens. Only componentList changes: the old component is not detached
		/// or destroyed, and insTable keeps its previous entry.
		/// </summary>
		public void ReplaceComp(AgentComponentBase NewComp)
		{
			System.Type comType = NewComp.GetType();
            string luaComName = GetLuaComponentName(comType.FullName);

            if (componentList.ContainsKey(luaComName))
			{
				componentList.Remove(luaComName);

				NewComp.Owner = this;
				NewComp.cb_CallLuaFunc += CallLuaFunc;
				componentList.Add(luaComName, NewComp);
			}
		}

		/// <summary>
		/// Both overloads only forward to the system-level binding callbacks, when they are
		/// registered.
		/// </summary>
		public void BindGameObject(string name)
		{
			if(AgentSystem.singleton.cb_BindGameObject != null)
			{
				AgentSystem.singleton.cb_BindGameObject?.Invoke(this, name);
			}
		}

		public void BindGameObject(GameObject obj)
		{
			if (AgentSystem.singleton.cb_BindGameObjectByobj != null)
			{
				AgentSystem.singleton.cb_BindGameObjectByobj?.Invoke(this, obj);
			}
		}

		/// <summary>
		/// 获取其他 agent的lua引用,用于函数调用
		/// </summary>
		/// <param name="objName"></param>
		/// <returns></returns>
		public LuaTable GetOtherAgent(string objName)
		{
			var agent = AgentSystem.singleton.manager.GetAgentByObjName(objName);
			return agent?.insTable;
		}

		public LuaTable GetOtherAgentByTag(string tag)
		{
			var agent = AgentSystem.singleton.manager.GetAgentByObjByTag(tag);
			return agent?.insTable;
		}

		/// <summary>
		/// Calls the cached Lua GetAgentPosition(self) and casts its first result to Vector3. With
		/// no function, no table or no result, it returns the origin. Exceptions from Lua or from
		/// the cast are not caught here.
		/// </summary>
		public Vector3 GetPosition()
		{
			if (insTable != null && LGetPosition != null)
			{
				var agentParam = new object[1];
				agentParam[0] = insTable;
				object[] luaret = LGetPosition.Call(agentParam);
				
				if( luaret != null && luaret.Length > 0)
				{
					Vector3 ret = (Vector3)luaret[0];
					return (Vector3)luaret[0];
				}
			}

			return new Vector3(0, 0, 0);
		}

		/// <summary>
		/// Reads the Lua table field, so components are found by short name, for example "Move"; a
		/// field that is not a component yields null.
		/// </summary>
		public AgentComponentBase GetAgentComponent(string name)
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return null;
			}

			var obj = insTable[name];

			if (obj == null) return null;

			return obj as AgentComponentBase;
		}

		/// <summary>
		/// Returns the first component whose type, any of its base types or any implemented
		/// interface equals T, in dictionary enumeration order.
		/// </summary>
		public T GetAgentComponent<T>() where T : class
		{
			var type = typeof(T);

			foreach (var item in componentList)
			{
				Type tmpt = item.Value.GetType();
				for (; tmpt != null; tmpt = tmpt.BaseType)
				{
					if(type == tmpt)
					{
						return item.Value as T;
					}

					foreach (var itf in tmpt.GetInterfaces())
					{
						if(itf == type)
						{
							return item.Value as T;
						}
					}	
				}
			}
			
			return null;
		}

		/// <summary>
		/// Relies on the Lua global G_GetTableAllFunc. If that global is missing the list is empty,
		/// and any exception gives null. Each value of the returned table is added as text.
		/// </summary>
		public List<string> GetAllFuncs()
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return null;
			}

			try
			{
				List<string> methodStringList = new List<string>();
				var func = _lua["G_GetTableAllFunc"];

				if (func == null) return methodStringList;

				object[] objectRet = (func as LuaFunction).Call(insTable);
				LuaTable tableRet = objectRet[0] as LuaTable;

				foreach (var item in tableRet.Values)
				{
					methodStringList.Add(item.ToString());
				}

				return methodStringList;
			}
			catch (Exception e)
			{
				AgentSystem.printException("Agent GetAllFuncs ex:{0}", e);
				return null;
			}
		}

		/// <summary>
		/// 获取Agent Lua部分 成员
		/// 
		/// Notic: 无法获取函数
		/// </summary>
		/// <returns></returns>
		public Dictionary<object, object> GetAgentTableMembers()
		{
			if (insTable == null)
			{
				AgentSystem.printException("Agent:insTable is null");
				return null;
			}

			var func = _lua["G_GetTableAllMember"];
			
			if (func == null) return null;

			object[] objectRet = (func as LuaFunction).Call(insTable);
			LuaTable tableRet = objectRet[0] as LuaTable;

			return tableRet.GetTableMembers();
		}

		// Module define
		public enum RoleType
		{
			/// <summary>
			/// None is only the default, before Init calls InitRoleType.
			/// </summary>
			None,
			Authority,
			SimulatedProxy,
			AutonomousProxy,
		}

		/// <summary>
		/// A cached reflection entry pairing a component type with one replicated field and its
		/// notify function name; CProInfo does the same for properties.
		/// </summary>
		public struct CFieldInfo
		{
			public Type clstype;
			public FieldInfo info;
			public string notifyfuncname;
		}

		public struct CProInfo
		{
			public Type clstype;
			public PropertyInfo pinfo;
			public string notifyfuncname;
		}
	}

	/// <summary>
	/// A component name, which GetLuaComponentName reduces to its short name, together with the
	/// type that InitCompNeed instantiates.
	/// </summary>
	public struct componentInfo
	{
		public string name;
		public Type comptype;

		public componentInfo(string name, Type type)
		{
			this.name = name;
			comptype = type;
		}
	}
}
