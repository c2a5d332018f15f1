using UnityEngine;
using AgentSystem;
using System;



namespace ActionSystemShell
{
    /// <summary>
    /// 脚本绑定器，要给物体添加脚本或者将物体AGENT，必须用这个脚本绑定器
    /// </summary>
    public 
#if UNITY_IOS
    sealed 
#endif    
    class AgentScriptBinder : MonoBehaviour, ILuaScriptBinder
    {
        //额外信息的分隔符
        public const string SPECIALCODE = "@@@####";

        //具体用的时候就是此agent的点击方法名
        public const string CLICK_FUNC = "OnClick";

        //此agent方法名的开始方法名
        public const string START_FUNC = "OnStartPlay";

        //此agent的激活方法名
        public const string ACTIVE_FUNC = "OnActive";

        //此agent的取消激活方法名
        public const string UNACTIVE_FUNC = "OnUnActive";

        protected string _luaSaveContent;
        protected BaseAgentTemplateBinder _templateBinder;
        protected bool _isEventBinder;
        private string _agentName;

        /// <summary>
        /// Agent类名（Agent类型决定于这个类名）
        /// </summary>
        public string agentName
        {
            get
            {
                if (string.IsNullOrEmpty(_agentName))
                {
                    _agentName = GetAgentName(this.gameObject);
                }
                return _agentName;
            }
        }

        protected ILuaScriptBinder _work;
        public string luaScript
        {
            get
            {
                if (!string.IsNullOrEmpty(_luaSaveContent) && !string.IsNullOrEmpty(luaMetaData))
                {
                    return _luaSaveContent + SPECIALCODE + luaMetaData;
                }
                return _luaSaveContent;
            }
            set
            {
                string tempCode = value;
                if (!string.IsNullOrEmpty(value)  && value.Contains("agent {0} ="))
                {
                    tempCode = AgentScriptGenerator.GeneratorLugAgent(value, agentName);
                }

                SafeWork.luaScript = tempCode;

                if (SafeWork.luaScript == tempCode)
                {
                    _luaSaveContent = value;
                }
            }
        }
        
        public string luaMetaData
        {
            get;
            set;
        }

        public string GetLuaContent()
        {
            var content = _luaSaveContent;
            return content;
        }

        public void ActiveScript()
        {
            Execute(ACTIVE_FUNC);
        }

        public void UnActiveScript()
        {
            Execute(UNACTIVE_FUNC);
        }

        private ILuaScriptBinder SafeWork
        {
            get
            {
                if (_work == null)
                {
                    
                    string tempAN = agentName;
                    BaseAgentTemplateBinder binder = new BaseAgentTemplateBinder(this.gameObject);
                    binder.InitAgentClassName(tempAN);
                    _work = new AgentTemplateBinder(binder);
                }
                return _work;
            }
        }


        public static AgentScriptBinder AddBinder(UnityEngine.GameObject obj, string luaContent)
        {
            //检查是否有特殊分隔标记
            int idx = luaContent.IndexOf(AgentScriptBinder.SPECIALCODE);
            string luaMeta = "";
            int len = luaContent.Length;
            if (idx > 0 && len > idx)
            {
                luaMeta = luaContent.Substring(idx + SPECIALCODE.Length, (len - idx - SPECIALCODE.Length));
                luaContent = luaContent.Substring(0, idx);
            }
            AgentScriptBinder binder = AddBinderHelper(obj, luaContent, -1);
            binder.luaMetaData = luaMeta;
            return binder;
        }


        //generate default lua class content
        public static AgentScriptBinder AddBinder(UnityEngine.GameObject obj, int templateType)
        {
            //TemplateType 生成时默认就是BaseAgentTemplate
            return AddBinderHelper(obj, "", templateType);
        }

        private static AgentScriptBinder AddBinderHelper(UnityEngine.GameObject obj, string luaContent, int templateType)
        {
            AgentScriptBinder agentBinder = null;
            BaseAgentTemplateBinder templateBinder = null;
            if (obj != null)
            {
                ILuaScriptBinder binder = null;
                string agentName = GetAgentName(obj);
                //如果是指定模版类型或者指定lua脚本为空，那么就加载模版
                if (string.IsNullOrEmpty(luaContent) || templateType != -1)
                {
                    var generator = AgentScriptGenerator.GetInstance();
                    string templateName = GetTemplateName(templateType);
                    luaContent = generator.GetTemplateContent(templateName);
                }
                string newLuaCode = AgentScriptGenerator.GeneratorLugAgent(luaContent, agentName);
                binder = AddTemplateBinder(obj, agentName, newLuaCode, out templateBinder);

                if (binder != null)
                {
                    agentBinder = obj.AddComponent<AgentScriptBinder>();
                    agentBinder._work = binder;
                    agentBinder._templateBinder = templateBinder;
                    agentBinder._luaSaveContent = luaContent;
                }

            }
            return agentBinder;
        }

        protected static ILuaScriptBinder AddTemplateBinder(UnityEngine.GameObject obj, string agentName, string luaContent, out BaseAgentTemplateBinder templateBinder)
        {
            templateBinder = new BaseAgentTemplateBinder(obj);
            templateBinder.LoadAgent(agentName, luaContent);
            return new AgentTemplateBinder(templateBinder);
        }


        private static string GenerateLuaScript(string luaContent, string templateName, string agentClassName)
        {
            string content = luaContent;

            //非空luaContent为我的脚本，否则为系统默认
            if (!string.IsNullOrEmpty(templateName) && string.IsNullOrEmpty(luaContent))
            {
                var luaTemplateContent = AgentScriptGenerator.GetInstance().GetTemplateContent(templateName);
                content = AgentScriptGenerator.GeneratorLugAgent(luaTemplateContent, agentClassName);
            }

            return content;
        }


        private static string GetTemplateName(int templateType)
        {
            var generator = AgentScriptGenerator.GetInstance();
            return generator.GetTemplateName(templateType);
        }

        private static string GetAgentName(UnityEngine.GameObject obj)
        {
            return "Agent_" + (ulong)obj.GetInstanceID();
        }


        public void Execute(string method)
        {
            if (_work != null)
            {
                _work.Execute(method);
            }
        }

        public void Execute(string method, params object[] args)
        {
            if (_work != null)
            {
                _work.Execute(method, args);
            }
        }

        public void DestroyBinder()
        {
            if (_work != null)
            {
                _work.DestroyBinder();
            }
            if (_templateBinder != null)
            {
                _templateBinder.UnLoadAgent();
            }

            _work = null;
            _templateBinder = null;
        }

        public void OnDestroy()
        {
            DestroyBinder();
        }

        private static T AddMissingComponent<T>(UnityEngine.GameObject obj) where T : Component
        {
            T t = default(T);
            if (obj != null)
            {
                t = obj.GetComponent<T>();
                if (t == null)
                {
                    t = obj.AddComponent<T>();
                }
            }
            return t;
        }

    }
}
