/*
 * Keeps one Lua agent class and its bound Agent instance for a single GameObject. LoadAgent
 * compares the requested class name and script with the stored ones through GetCompareMask. It
 * registers or removes Lua classes in AgentSystem, and rebinds the Agent through AgentSystemHelper
 * when the name or script changes. Execute and HasMethod then act on that bound Agent, and
 * UnLoadAgent destroys it and removes the class if this binder registered it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using AgentSystem;

namespace ActionSystemShell
{
    /// <summary>
    /// Templte binder.
    /// </summary>
    public class BaseAgentTemplateBinder
    {
        /// <summary>
        /// Set after this binder registers a Lua class with AgentSystem, so UnLoadAgent removes
        /// only classes it added.
        /// </summary>
        protected bool _isNewAppend;
        protected GameObject gameObject;
        protected Agent _agent;

        public BaseAgentTemplateBinder(GameObject go)
        {
            gameObject = go;
        }

        private string _luaScript;
        public string luaScript
        {
            get
            {
                return _luaScript;
            }
        }

        private string _agentClassName;
        public void InitAgentClassName(string agentClassName)
        {
            _agentClassName = agentClassName;
        }

        /// <summary>
        /// 当前绑定的Agent实例
        /// </summary>
        public Agent agent
        {
            get
            {
                return _agent;
            }
        }

        /// <summary>
        /// Loads the agent.
        /// </summary>
        /// <returns><c>true</c>, if agent was loaded, <c>false</c> otherwise.</returns>
        /// <param name="agentName">Agent name.</param>
        public bool LoadAgent(string agentName, string luaScript = null)
        {
            bool isValidAgent = true;
            if (gameObject != null && !string.IsNullOrEmpty(agentName))
            {
                // agentName is non-empty here, so flagName is 2 (no stored name), 3 (different
                // name) or 4 (same name); flagContent can also be 0 or 1 when the new script is
                // empty.
                int flagName = GetCompareMask(_agentClassName, agentName);
                int flagContent = GetCompareMask(_luaScript, luaScript);

                //默认如果脚本发生了替换则需要rebind
                bool isReBind = flagName == 3 || flagName == 2;

                switch (flagContent)
                {
                    // Script cleared: the old Agent and class are removed. This runs before
                    // _agentClassName is updated, so RemoveAgentClass still targets the old name.
                    case 1:  //ContentFlag.Script:
                        UnBindAgent();
                        RemoveAgentClass();
                        break;
                    case 2: //ContentFlag.Name:
                        // First script for this binder: a failed registration returns false before
                        // any field changes.
                        if(!AppendAgentClass(luaScript))
                        {
                            return false;
                        }
                        else
                        {
                            isReBind = true;
                        }
                        break;
                    case 3: //ContentFlag.Both:
                        UnBindAgent();
                        RemoveAgentClass();
                        // On a failed add, the old script is registered again and kept, and false
                        // is returned, but the rebinding below still runs.
                        if (!AppendAgentClass(luaScript))
                        {
                            //如果添加新的类型不对，所以appendAgentClass是不变的，那么这里还需要加载修改前的代码
                            AppendAgentClass(_luaScript);
                            luaScript = _luaScript;
                            isValidAgent = false;
                        }
                        isReBind = true;
                        break;
                    // An unchanged script with a new name only logs here; the rebinding below
                    // still proceeds.
                    case 4: //没变
                        if (isReBind)
                        {
                            UnityEngine.Debug.LogFormat("<color=yellow> agentname set error : {0} ---- {1} </color>", agentName, luaScript);
                        }
                        break;
                }

                if (isReBind)
                {
                    // AddBindAgent destroys any Agent already on the GameObject before creating
                    // the new one, and returns null if the class cannot be instantiated.
                    _agent = AgentSystemHelper.AddBindAgent(gameObject, agentName);
                    _agentClassName = agentName;
                }

                // Stores the script actually registered, which after a rollback is the previous
                // one.
                _luaScript = luaScript;
            }
            return isValidAgent;
        }

        public bool LoadAgent(string luaScript)
        {
            return LoadAgent(_agentClassName, luaScript);
        }

        public void UnLoadAgent()
        {
            UnBindAgent();
            if (_isNewAppend)
            {
                RemoveAgentClass();
            }
        }
        
        public bool HasMethod(string methodName)
        {
            return agent != null && agent.GetAllFuncs().Contains(methodName);
        }


        public void Execute(string method)
        {
            if (agent != null && !string.IsNullOrEmpty(method))
            {
                var arg = new List<object>();
                agent.CallLuaFunc(method, arg);
            }
        }

        public void Execute(string method, params object[] args)
        {
            if (agent != null && !string.IsNullOrEmpty(method))
            {
                // A null argument array becomes an empty list, so the Lua function always receives
                // a list.
                var arg = args == null ? new List<object>() : new List<object>(args);
                agent.CallLuaFunc(method, arg);
            }
        }


        /// <summary>
        /// Destroys the Agent and clears _agent but leaves the registered Lua class in place;
        /// RemoveAgentClass handles that separately.
        /// </summary>
        protected void UnBindAgent()
        {
            if (agent != null && gameObject != null)
            {
                agent.OnDestroy();
                _agent = null;
            }
        }

        //0初始无 1.Script 2.Name 3.Script+Name 4.没变
        public int GetCompareMask(string str1, string str2)
        {
            // Bit 1 marks a non-empty first string and bit 2 a non-empty second one, and two equal
            // strings give 4. So (null,null) is 0, ("a",null) is 1, (null,"b") is 2, ("a","b") is
            // 3 and ("a","a") is 4.
            int isValidStr1 = string.IsNullOrEmpty(str1) ? 0 : 1;
            int isValidStr2 = string.IsNullOrEmpty(str2) ? 0 : 2;
            int mask = isValidStr1 | isValidStr2;
            if (mask == 3 && str1.Equals(str2))
            {
                mask = 4;
            }
            return mask;
        }


        /// <summary>
        /// Registers the currently stored script rather than an argument; any exception from
        /// AgentSystem is logged and reported as false.
        /// </summary>
        protected bool AppendAgentClass()
        {
            var ret = false;
            try
            {
                if (!string.IsNullOrEmpty(luaScript))
                {
                    _isNewAppend = true;
                    List<string> agentClasses = new List<string>();
                    agentClasses.Add(luaScript);
                    AgentSystem.AgentSystem.AddAddtiveAgentClass(agentClasses, false);
                    ret = true;
                }
            }
            catch (Exception)
            {
                Debug.LogFormat("<color=green> === ADD AGENT CLASS ERROR! THIS IS ADD THE LUACODE: {0}</color>", luaScript);
                return ret;
            }
            return ret;
        }

        protected bool AppendAgentClass(string luaScript)
        {
            var ret = false;
            try
            {
                // An empty script registers nothing and returns false; exceptions from AgentSystem
                // are logged and also give false.
                if (!string.IsNullOrEmpty(luaScript))
                {
                    _isNewAppend = true;
                    List<string> agentClasses = new List<string>();
                    agentClasses.Add(luaScript);
                    AgentSystem.AgentSystem.AddAddtiveAgentClass(agentClasses, false);
                    ret = true;
                }
            }
            catch (Exception)
            {
                Debug.LogFormat("<color=green> === ADD AGENT CLASS ERROR! THIS IS ADD THE LUACODE: {0}", luaScript);
                return ret;
            }
            return ret;
        }


        protected void RemoveAgentClass()
        {
            // Removes by the stored class name, not by script, and does nothing when no name has
            // been stored.
            if(!string.IsNullOrEmpty(_agentClassName))
            {
                Debug.Log("remove agentClass: " + _agentClassName);
                List<string> expiredAgent = new List<string>();
                expiredAgent.Add(_agentClassName);
                AgentSystem.AgentSystem.RemoveAgentClass(expiredAgent);
                _isNewAppend = false;
            }
        }
    }
}
