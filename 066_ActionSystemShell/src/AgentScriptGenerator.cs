/*
 * Loads Lua agent templates from one folder into a cached name-to-source dictionary, and maps
 * integer template types to template names through an optional TemplateMap.json. A single lazily
 * created instance holds the cache. The first call to GetTemplateContent, GetTemplateName or
 * GetAllTemplateName reads the folder, and later calls reuse it until a refresh or Release.
 * GeneratorLugAgent then turns template text into a concrete agent class by substituting the agent
 * name.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ActionSystemShell
{
    internal class AgentScriptGenerator
    {
        /// <summary>
        /// Shared instance; Release drops it, so the next GetInstance starts with an empty cache
        /// and the default path.
        /// </summary>
        private static AgentScriptGenerator _instance;
        public static AgentScriptGenerator GetInstance()
        {
            if (_instance == null)
            {
                _instance = new AgentScriptGenerator();
            }
            return _instance;
        }

        public static void Release()
        {
            _instance = null;
        }

        private Dictionary<string, string> allTemplateContainer;
        private TemplateMaps templateMaps;
        private ICollection<string> allTemplateName;

        [System.Serializable]
        private class TemplateMaps
        {
            public Value[] Maps;
        }


        [System.Serializable]
        private class Value
        {
            public int type;
            public string templateName;
        }

        private const string TEMPLATEMAP = "TemplateMap.json";
        private string _templatePath;
        /// <summary>
        /// Defaults to the Lua_Scripts/Agent_Template folder under StreamingAssets when no path has
        /// been set.
        /// </summary>
        private string templatePath
        {
            get
            {
                if (string.IsNullOrEmpty(_templatePath))
                {
                    _templatePath = UnityEngine.Application.streamingAssetsPath + "/Lua_Scripts/Agent_Template";
                }
                return _templatePath;
            }
            set
            {
                _templatePath = value;
            }
        }

        /// <summary>
        /// Accepts the path only if the directory exists. The cache is not cleared, so the new
        /// folder is read on the next refreshing load or after Release.
        /// </summary>
        public bool SetTemplatePath(string path)
        {
            if (Directory.Exists(path))
            {
                templatePath = path;
                return true;
            }

            return false;
        }

        public void LoadAllAgentTemplate(bool refresh)
        {
            if (refresh || allTemplateContainer == null)
            {
                allTemplateContainer = LoadAllAgentTemplate(templatePath);
                // Keys is a live view of the dictionary, or null when the folder is missing.
                allTemplateName = allTemplateContainer == null ? null : allTemplateContainer.Keys;

				string templateMapPath = templatePath + "/" + TEMPLATEMAP;
                // Without the map file, any previously loaded map is kept.
                if (File.Exists(templateMapPath))
                {
                    string json = File.ReadAllText(templateMapPath);
                    templateMaps = LoadTemplateMap(json);
                }
            }
        }

        public string GetTemplateContent(string templateName)
        {
            string content = null;
            LoadAllAgentTemplate(false);
            if (allTemplateContainer != null)
            {
                allTemplateContainer.TryGetValue(templateName, out content);
            }
            return content;
        }

        public string GetTemplateName(int type)
        {
            //加载默认模版名
            string templateName = "BaseAgentTemplate";

            //缓存模版部分
            LoadAllAgentTemplate(false);

            if (templateMaps != null && templateMaps.Maps != null)
            {
				for(int len = templateMaps.Maps.Length, i = 0; i<len; i++)
				{
					Value value = templateMaps.Maps[i];
					if(value != null && value.type == type)
					{
						// The first matching entry wins, and an entry with an empty name keeps the
						// default. With Maps [{type:1, templateName:"Door"}], type 1 gives "Door"
						// and type 2 gives "BaseAgentTemplate".
						templateName = string.IsNullOrEmpty(value.templateName) ? templateName : value.templateName;
						break;
					}
				}
            }

            return templateName;
        }

        public ICollection<string> GetAllTemplateName(bool refresh = false)
        {
            if(refresh || allTemplateContainer == null)
            {
                LoadAllAgentTemplate(refresh);
            }
            return allTemplateName;
        }

        /// <summary>
        /// Replaces every "{0}" with the agent name, so "agent {0} =" with "Agent_42" becomes
        /// "agent Agent_42 =", giving each GameObject its own class name.
        /// </summary>
        public static string GeneratorLugAgent(string templateContent, string agentName)
        {
            string contentOut = templateContent.Replace("{0}", agentName);
            return contentOut;
        }

        /// <summary>
        /// Returns null when the folder does not exist and an empty dictionary when it has no .lua
        /// files; keys are file names without extension.
        /// </summary>
        public Dictionary<string, string> LoadAllAgentTemplate(string agentTemplateFolder)
        {
            Dictionary<string, string> allTemplateArr = null;

            if (Directory.Exists(agentTemplateFolder))
            {
                allTemplateArr = new Dictionary<string, string>();
                var filesPath = Directory.GetFiles(agentTemplateFolder, "*.lua");
                if (filesPath != null && filesPath.Length >0)
                {
                    for (int len = filesPath.Length, i = 0; i < len; i++)
                    {
                        string templateName = Path.GetFileNameWithoutExtension(filesPath[i]);
                        string content = File.ReadAllText(filesPath[i]);
                        allTemplateArr.Add(templateName, content);
                    }
                }
            }
            return allTemplateArr;
        }

        private TemplateMaps LoadTemplateMap(string json)
        {
            TemplateMaps templateMaps = null;
            if (!string.IsNullOrEmpty(json))
            {
                // JsonUtility fills only the serializable public fields, so the file must have the
                // shape {"Maps":[{"type":1,"templateName":"..."}]}.
                templateMaps = JsonUtility.FromJson<TemplateMaps>(json);
            }
            return templateMaps;
        }
    }
}
