/*
 * Builds and refreshes the registry of agent classes by scanning the Lua global table _G.
 * InitEngine runs once: it records every table already in _G as engine-provided and defines helper
 * Lua functions. ReloadAgentClass later scans _G again and treats each other table with a nonzero
 * sub-table tag as an agent class. It injects shared methods such as New, PureNew and Destroy into
 * that table and builds an AgentClass whose settings and component list come from XML loaded only
 * for that pass. A static per-class counter lets InstanceLuaAgent give each new Lua instance a
 * distinct global name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml;

using NLua;
using UnityEngine;
using AgentAttributeInCSharp;

namespace AgentSystem
{
    /// <summary>
    /// Agent管理类
    /// </summary>
    public class AgentClass
    {
        /// <summary>
        /// Key of this class in aclist and the name of its class table in _G; Init also uses it to
        /// find the class's XML element.
        /// </summary>
        public string agentName;
        /// <summary>
        /// The class table taken from _G, assigned by ReloadAgentClass after Init has run.
        /// </summary>
        public LuaTable lTable;
        /// <summary>
        /// ReloadAgentClass sets this to true for every class except the game class before Init, so
        /// an isReplicate attribute in the XML can still override it.
        /// </summary>
        public bool bReplicate;
        public float NetUpdate;
        /// <summary>
        /// Stays 1 unless the class's XML element gives a RelevantDis attribute.
        /// </summary>
        public float RelevantDis = 1;

        /// <summary>
        /// Filled by Init with only those component types that resolved, either through
        /// Type.GetType or through AgentSystemExType.
        /// </summary>
        public List<componentInfo> compLists;
        //mono组件列表

        public List<RepPropInfo> LuaRepProps = new List<RepPropInfo>();
        //要求同步的 lua属性列表

        private const int idCreateFrom = 100000;
        private const string div = " ";

        /// <summary>
        /// 能引用 lua表的表的计数
        /// </summary>
        private static Dictionary<string, int> dictTableIntaceNum = new Dictionary<string, int>();

        /// <summary>
        /// 引擎提供的 lua表名记录
        /// </summary>
        static Dictionary<string, bool> dictEngineTbName = new Dictionary<string, bool>();

        /// <summary>
        /// 游戏管理器类的名字
        /// </summary>
        public static string gameClassName = "Game";

        /// <summary>
        /// pc的类名
        /// </summary>
        public static string playerControlName = "playerControl";
        
        /// <summary>
        /// Maps each agentClassname attribute to its XML element. It is filled only between
        /// LoadAgentXml and UnloadAgentXml inside ReloadAgentClass, so Init finds settings only
        /// when called from there.
        /// </summary>
        static Dictionary<string, XmlElement> m_XmlElementDic = new Dictionary<string, XmlElement>();
        /// <summary>
        /// 加载xml
        /// </summary>
        static void LoadAgentXml()
        {
            // With no config paths, nothing is indexed and every class keeps its default settings.
            List<string> allXml = AgentSystem.singleton.CompConfigPaths;
            if (null == allXml)
            {
                return;
            }
            foreach (string xmlsometh in allXml)
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, Load does not fetch external DTDs or entities that the file
                // references.
                doc.XmlResolver = null;

                doc.Load(xmlsometh);

                // Each file is expected to have a root element with exactly this name; its element
                // children are indexed by class name.
                XmlNode configRoot = doc.SelectSingleNode("AgentCofig");
                foreach (XmlNode node in configRoot.ChildNodes)
                {
                    // Children that are not elements, such as comments or text nodes, are skipped.
                    XmlElement xelem = node as XmlElement;
                    if (null == xelem)
                    {
                        continue;
                    }
                    string name = xelem.GetAttribute("agentClassname");
                    // A repeated agentClassname replaces the earlier element, so the last one
                    // loaded wins.
                    m_XmlElementDic[name] = xelem;
                }
            }
        }


        /// <summary>
        /// 裁掉已有的xml属性
        /// </summary>
        static void UnloadAgentXml()
        {
            m_XmlElementDic.Clear();
        }


        public void Init()
        {
            XmlElement element = null;
            // If the class has no XML entry, element stays null and Init only resets compLists.
            if (m_XmlElementDic.ContainsKey(this.agentName))
            {
                m_XmlElementDic.TryGetValue(this.agentName, out element);
            }

            // Created before the element check, so compLists is never null, even for classes with
            // no XML entry.
            compLists = new List<componentInfo>();

            if (null != element)
            {
                string sIsReplicate = element.GetAttribute("isReplicate");
                // GetAttribute returns an empty string for a missing attribute, so a missing
                // isReplicate keeps the value set before Init. Any text other than exactly "true",
                // for example "True", gives false.
                if (sIsReplicate != null && sIsReplicate != "")
                {
                    bReplicate = element.GetAttribute("isReplicate") == "true";
                }

                string strNetUpdate = element.GetAttribute("netUpdate");
                // A missing netUpdate leaves NetUpdate at its default of 0. A malformed number
                // makes float.Parse throw, and Init does not catch that.
                if (strNetUpdate != null && strNetUpdate != "")
                {
                    // Parsed as a float, so a fractional value such as "0.5" is accepted.
                    NetUpdate = float.Parse(element.GetAttribute("netUpdate"), CultureInfo.InvariantCulture);
                }

                string strRelevantDis = element.GetAttribute("RelevantDis");
                if (strRelevantDis != null && strRelevantDis != "")
                {
                    // InvariantCulture makes "2.5" parse the same on every machine locale.
                    RelevantDis = float.Parse(element.GetAttribute("RelevantDis"), CultureInfo.InvariantCulture);
                }

                foreach (XmlNode node in element.ChildNodes)
                {
                    // Comments and text nodes among the children are skipped; only element
                    // children describe components.
                    if (!(node is XmlElement))
                    {
                        continue;
                    }
                    string name = (node as XmlElement).GetAttribute("name");
                    if (name != null && name != "")
                    {
                        // Type.GetType finds a plain type name only in the calling assembly and
                        // the core library. Other names fall back to the AgentSystemExType map
                        // below.
                        Type type = Type.GetType(name);
                        if (null == type)
                        {
                            // A name that neither resolves nor appears as a key in
                            // AgentSystemExType is logged and skipped, so one bad entry does not
                            // stop the others.
                            if (null == AgentSystem.singleton.AgentSystemExType ||
                                        AgentSystem.singleton.AgentSystemExType.Count <= 0 ||
                                        false == AgentSystem.singleton.AgentSystemExType.ContainsKey(name))
                            {
                                Log4Net.ActionLogger.Warning("the class is not exist,please check the name");
                                continue;
                            }
                            else
                            {
                                // A key that is present but maps to a null type is skipped the
                                // same way.
                                type = AgentSystem.singleton.AgentSystemExType[name];
                                if (null == type)
                                {
                                    Log4Net.ActionLogger.Warning("the class is not exist,please check the name");
                                    continue;
                                }
                            }
                        }
                        // The XML name is stored together with the resolved Type.
                        compLists.Add(new componentInfo(name, type));
                    }
                }
            }
        }

        /// <summary>
        /// 初始化lua引擎内的Agent类相关信息
        /// </summary>
        /// <param name="lua"></param>
        public static void InitEngine(Lua lua)
        {
            // The guard makes a second call return before the _G snapshot and RegGlobalFunc, until
            // something resets the public ClassInitTag.
            if(ClassInitTag)
            {
                return;
            }

            // Every table in _G at this moment counts as engine-provided, so ReloadAgentClass
            // never treats these tables as agent classes.
            dictEngineTbName.Clear();

            //遍历 _G工作环境表下的键值对，看有哪些 lua表。把所有预先定义的lua表都记录起来
            LuaTable LGloble = ((LuaTable)lua["_G"]);
            foreach (KeyValuePair<object, object> keyValuePair in LGloble)
            {
                if (keyValuePair.Value is LuaTable)
                {
                    dictEngineTbName.Add(keyValuePair.Key.ToString(), true);
                }

            }  

            ClassInitTag = true;

            RegGlobalFunc(lua);
        }

        /// <summary>
        /// 初始化lua引擎中，全局函数
        /// </summary>
        /// <param name="lua"></param>
        private static void RegGlobalFunc(Lua lua)
        {
            // GetAgent returns nil for a nil or non-string name and passes only strings to
            // CBaseAPI.GetAgent.
            string GetAgentLuaStr =
            "function GetAgent(name) if name ~= nil and type(name) == 'string' then return CBaseAPI.GetAgent(name) end end";
            
            string getPlayerControlStr =
                "function GetOwnerPC() return CBaseAPI.GetOwnerPC() end";

            string CreateTableStr = " function CreateNewTable() return {} end";

            // G_GetTableAllFunc lists the keys whose values are functions, then recurses into the
            // metatable's __index, so inherited method names are added after the table's own.
            // Because the lists are appended, a name defined on both the instance and its class
            // appears twice.
            string GetAllFunc =
                @"
    G_GetTableAllFunc = function(tb)
	    if(tb == nil or tb == {}) then
		    return {}
	    end
	
	    local funcs = {}
	
	    for key, value in pairs(tb) do 
		    if(type(value) == 'function') then
			     table.insert(funcs, key)
		    end
	    end 
	
	    if(getmetatable(tb) ~= nil) then
		    local ffuncs = G_GetTableAllFunc(getmetatable(tb).__index)
		    for key, value in ipairs(ffuncs) do 
			    table.insert(funcs, value)
		    end
	    end
	
	    return funcs
    end

    ";

            // G_GetTableAllMember collects non-function values and then merges the members found
            // through __index, so an inherited value replaces the table's own. Example: an
            // instance with hp=5 whose class has hp=10 yields hp=10.
            string GetTableMemberStr =
@"
G_GetTableAllMember = function(tbl)

    if(tbl == nil  or tbl == {}) then
        return {}
    end

    local members = {}
	
    for key, value in pairs(tbl) do
        if(type(value) ~= 'function') then
            members[key] = value
        end
	end 
	
	if(getmetatable(tbl) ~= nil) then
		local metaMembers = G_GetTableAllMember(getmetatable(tbl).__index)
		for key, value in pairs(metaMembers) do
	        members[key] = value
		end
	end
	
	return members
end   
    
";

            // All helpers are compiled as one chunk, so a syntax error in any of them defines
            // none. TableFactory.Init runs only after these functions exist.
            lua.DoString(
                GetAgentLuaStr + " " + getPlayerControlStr + " " + CreateTableStr + " " + GetAllFunc + GetTableMemberStr, "chunk");

            TableFactory.Init();
        }

        /// <summary>
        /// 注册Agent共用函数,并不真正创建对象
        /// </summary>
        /// <param name="lua"></param>
        /// <param name="key"></param>
        static void RegCommonFuncForTable(Lua lua, string key)
        {
            // In New, a string pc becomes the instance name; any other non-nil pc supplies its
            // AGENT_OWNER as the owner id. The o argument serves only as the default name and is
            // then replaced by a fresh table. Its __index resolves methods through the class table
            // and __newindex stores assignments on the instance itself. CBaseAPI.CreateObj then
            // registers the instance with the class key, owner id and name.
            string strNew = "function " + key + ":New(pc, o) name= o or \'\' ownerid = 0 if pc ~= nil then if type(pc) == 'string' then name = pc else ownerid = pc.AGENT_OWNER end end o = {} setmetatable(o, {__index = self, __newindex = function (table,key,value)  rawset(table, key, value)  end  }) CBaseAPI.CreateObj(\"" + key + "\",o, ownerid, name)  return o end";
            // PureNew builds the same metatable but skips CBaseAPI.CreateObj; InstanceLuaAgent
            // relies on it.
            string strPureNew = "function " + key + ":PureNew() o = {} setmetatable(o, {__index = self, __newindex = function (table,key,value)  rawset(table, key, value)  end  })  return o end";
            // This method and the other forwarding methods call the C# object held in the instance
            // field AGENT_CSHARP, so they work only once that field is set.
            string strDestroy = "function " + key + ":Destroy() self[\"AGENT_CSHARP\"]:OnDestroy() end";
            // The owner is copied only when o has an AGENT_OWNER, so a table without one leaves
            // the current owner unchanged.
            string strSetOwner = "function " + key + ":SetOwner(o) if o.AGENT_OWNER~=nil then self.AGENT_OWNER=o.AGENT_OWNER  end  end";
            string strGetOwner = "function " + key + ":GetOwner() return self.AGENT_OWNER end";
            string strHasAuthority = "function " + key + ":HasAuthority() return self.AGENT_AUTHORITY end";
            string strBindObject = "function " + key + ":BindObject(name) self.AGENT_CSHARP:BindGameObject(name) end";
            string strBindGameObject = "function " + key + ":BindGameObject(obj) self.AGENT_CSHARP:BindGameObject(obj) end";
            // This is a class-level default that instances read through __index until they assign
            // their own position.
            string strPosition = key + ".position = Vector3(0,0,0)";
            string strAutonomous = "function " + key + ":SetAutonomous() self[\"AGENT_CSHARP\"]:SetAutonomousProxy() end";
            string strGetAgentByObjName = "function " + key + ":GetAgentByObjName(gameObjName) return self[\"AGENT_CSHARP\"]:GetOtherAgent(gameObjName) end";
            string strGetAgentByTag = "function " + key + ":GetAgentByTag(tag) return self[\"AGENT_CSHARP\"]:GetOtherAgentByTag(tag) end";
            string strAddComponent = "function " + key + ":AddComponent(comp) self[\"AGENT_CSHARP\"]:AddComponent(comp) end";
            string strSetReplicate = "function " + key + ":SetReplicate(isReplicate) self[\"AGENT_CSHARP\"].bReplicate = isReplicate  end";
            string strSetNetUpdate = "function " + key + ":SetNetUpdate(updateVal) self[\"AGENT_CSHARP\"].NetUpdate = updateVal  end";
            string strSetRelevant = "function " + key + ":SetRelevant(relevant) self[\"AGENT_CSHARP\"].RelevantDis = relevant   end";
            string strIsLocally = "function " + key + ":IsLocally() return self[\"AGENT_CSHARP\"]:IsAgentLocally()   end";

            // This runs again on every reload, replacing the previous definitions on the class
            // table.
            lua.DoString(strNew + " " +
                strPureNew + " " + strDestroy + " " + strSetOwner + " " + strAutonomous + " " + strGetOwner + " " + strHasAuthority + " " + 
                strBindObject + " " + strBindGameObject + " " + strPosition + " " + strGetAgentByObjName + " " + strGetAgentByTag + 
                " " + strAddComponent + " " + strSetReplicate + " " + strSetNetUpdate + " " + strSetRelevant + " " + strIsLocally, "chunk");

            // ReloadAgentClass may already have renamed playerControlName from a table tag, so the
            // extra functions go to the current player-control class.
            if (key == playerControlName)//如果是pc类，就添加一些竖的关系函数
            {
                string strIsLocalController = "function " + key + ":IsLocalController() return self[\"AGENT_CSHARP\"]:IsLocalController() end";
                lua.DoString(strIsLocalController, "chunk");


                string strPawn = "function " + key + ":SetPawn(o) self[\"AGENT_CSHARP\"]:IsLocalController() end";
                lua.DoString(strPawn, "chunk");
            }
        }

        /// <summary>
        /// 刷新Lua的属性
        /// </summary>
        /// <param name="lua"></param>
        /// <param name="aclist"></param>
        public static void ReloadAgentClass(Lua lua, ref Dictionary<string, AgentClass> aclist)
        {
            LuaTable LGloble = ((LuaTable)lua["_G"]);
            List<string> newKeyList = new List<string>();

            foreach (KeyValuePair<object, object> keyValuePair in LGloble)//遍历_G表里所有的lua数据
            {
                LuaTable tab = keyValuePair.Value as LuaTable;

                if (tab != null)
                {
                    string keyname = keyValuePair.Key.ToString();
                    // A table becomes an agent class only if it is missing from the engine
                    // snapshot and its tag is nonzero. A tag equal to IsInCSharp.Game or
                    // IsInCSharp.playerControl also makes that table the game or player-control
                    // class.
                    byte tempTag = LGloble.GetSubTableTag(keyname);

                    if (!dictEngineTbName.ContainsKey(keyname) && tempTag != 0)
                    {
                        if ((byte)IsInCSharp.Game == tempTag)
                        {
                            gameClassName = keyname;
                        }
                        else if ((byte)IsInCSharp.playerControl == tempTag)
                        {
                            playerControlName = keyname;
                        }

                        newKeyList.Add(keyname);
                    }

                    // The reference taken during enumeration is released; ac.lTable is fetched
                    // again from _G further down.
                    tab.Dispose();
                }
            }

            //--移除已删除的Agent lua表的注册记录
            if (dictTableIntaceNum.Count > 0)
            {
                // Stale keys are collected first, because removing entries from a Dictionary while
                // enumerating it throws InvalidOperationException.
                List<string> dictTableIntaceNumRemove = new List<string>();
                foreach (KeyValuePair<string, int> kv in dictTableIntaceNum)
                {
                    if (!newKeyList.Contains(kv.Key))
                    {
                        dictTableIntaceNumRemove.Add(kv.Key);
                    }
                }

                foreach (string key in dictTableIntaceNumRemove)
                {
                    dictTableIntaceNum.Remove(key);
                    // A class whose table left _G also disappears from the caller's aclist.
                    aclist.Remove(key);
                }
            }

            
            // The XML is loaded once for the whole pass and cleared again at the end.
            LoadAgentXml();  //--加载该ac类下的挂载节点，不要每个属性里都搜一遍xml

            //-- 注册 / 更新 新旧共存的lua表  
            foreach (string key in newKeyList)
            {
                {
                    // An existing counter is kept across reloads, so instance names keep
                    // increasing. A new class starts at 100000, making its first instance
                    // "Monster100000" for a class named Monster.
                    if (false == dictTableIntaceNum.ContainsKey(key))
                    {
                        dictTableIntaceNum.Add(key, idCreateFrom);//--从十万开始计数；
                    }

                    RegCommonFuncForTable(lua, key);

                    // Removing first lets a reloaded class replace its old entry instead of making
                    // Add throw on a duplicate key.
                    aclist.Remove(key);

                    AgentClass ac = new AgentClass();

                    ac.agentName = key;

                    // The default is set before Init so that the XML isReplicate attribute can
                    // override it.
                    if (ac.agentName != AgentClass.gameClassName)
                    {
                        ac.bReplicate = true;
                    }

                    // Init depends on m_XmlElementDic, which LoadAgentXml filled above.
                    ac.Init();

                    ac.lTable = LGloble[key] as LuaTable;

                    // The table already carries the injected shared methods here, but function
                    // values are skipped when replicated properties are parsed.
                    ac.LuaRepProps = AgentClass.ParseTableReplicateProp(ac.lTable);

                    aclist.Add(key, ac);
                }
            }

            UnloadAgentXml ();
        }

        /// <summary>
        /// 生成所有Agent类
        /// </summary>
        /// <param name="lua"></param>
        /// <param name="aclist"></param>
        public static void GenerateAgentClass(Lua lua, ref Dictionary<string, AgentClass> aclist)
        {
            // Clearing the counters resets instance numbering to 100000 and makes every table
            // count as a new class. The caller's dictionary is replaced rather than emptied.
            dictTableIntaceNum.Clear();
            aclist = new Dictionary<string, AgentClass>();
            ReloadAgentClass(lua, ref aclist);
        }

        /// <summary>
        /// 关系型 属性分析
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        public static List<RepPropInfo> ParseTableReplicateProp(LuaTable tb)
        {
            // funcKeys ends up holding the keys whose values are not functions; those are the
            // candidate properties.
            List<RepPropInfo> props = new List<RepPropInfo>();
            List<string> funcKeys = new List<string>();

            foreach (KeyValuePair<object, object> keyValuePair in tb)
            {
                LuaFunction func = (keyValuePair.Value as LuaFunction);
                if (null == func)
                {
                    funcKeys.Add(keyValuePair.Key.ToString());
                }
                else
                {
                    // Function references are released at once, because only the non-function keys
                    // are needed.
                    func.Dispose();
                }
            }

            // AGENT_OWNER is always listed first with no notify function, whether or not the class
            // table defines it.
            props.Add(new RepPropInfo("AGENT_OWNER", ""));
            foreach(string key in funcKeys)
            {
                string notifyFunc = "";
                // A candidate key is kept only when IsVarReplicate accepts it; the notify function
                // name it reports is stored with the key.
                if(tb.IsVarReplicate(key, ref notifyFunc))
                {
                    props.Add(new RepPropInfo(key, notifyFunc));
                }
            }

            return props;
        }

        /// <summary>
        /// 创建lua表的实例
        /// </summary>
        /// <param name="lua"></param>
        /// <param name="agentClass"></param>
        /// <param name="autoRefName"></param>
        /// <returns></returns>
        public static LuaTable InstanceLuaAgent(Lua lua, string agentClass, ref string autoRefName)
        {
            // The counter's current value names the instance and is then incremented. Example: Npc
            // at 100000 creates the global Npc100000 and leaves the counter at 100001. An unknown
            // class prints an error and returns null.
            int refCount = 0;
            if (!dictTableIntaceNum.TryGetValue(agentClass, out refCount))
            {
                AgentSystem.printException("cannot find LuaAgent in agentclass:{0}", agentClass);
                return null;
            }

            dictTableIntaceNum[agentClass] = dictTableIntaceNum[agentClass] + 1;

            string tempName = agentClass + refCount; 
            
            autoRefName = tempName;

            // The instance lives as a Lua global under the generated name, so Lua code can reach
            // it by that name. PureNew does not register it through CBaseAPI.CreateObj.
            lua.DoString(tempName + "=" + agentClass + ":PureNew()", "chunk");
            
            return (LuaTable)lua[tempName];
        }

        /// <summary>
        /// Set by InitEngine so that later calls skip the _G snapshot and the global function
        /// setup.
        /// </summary>
        public static bool ClassInitTag = false;
    }
}
