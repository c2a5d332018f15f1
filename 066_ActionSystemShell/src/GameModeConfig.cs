/*
 * Reads a game mode config whose root is an AgentSystem element. Its four path attributes are
 * resolved against the config file's own folder, and it collects component DLL names from
 * AgentCompDLL elements. Create returns null when the file does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ActionSystemShell
{
    internal class GameModeConfig
    {
        public string agentGame;
        public string agentComPath;
        public string frameworkPath;
        public string projectPath;
        public List<string> agentCompDLLNames;

        public static GameModeConfig Create(string configFile)
        {
            if (!File.Exists(configFile))
                return null;

            string parentPath = Directory.GetParent(configFile).FullName;
            GameModeConfig config = new GameModeConfig();

            XmlDocument doc = new XmlDocument();
            doc.Load(configFile);

            // A root that is not AgentSystem leaves asInfoElem null, and the next line then
            // throws.
            XmlElement asInfoElem = doc.SelectSingleNode("AgentSystem") as XmlElement;
            config.agentGame = asInfoElem.GetAttribute("AgentGame");
            config.agentComPath = asInfoElem.GetAttribute("AgentCompPath");
            config.frameworkPath = asInfoElem.GetAttribute("AgentFrameworkPath");
            config.projectPath = asInfoElem.GetAttribute("AgentProjectPath");
            config.agentGame = CombinePath(config.agentGame, parentPath);
            config.agentComPath = CombinePath(config.agentComPath, parentPath);
            config.frameworkPath = CombinePath(config.frameworkPath, parentPath);
            config.projectPath = CombinePath(config.projectPath, parentPath);

            // GetElementsByTagName matches at any depth. Each name comes from inner text, falling
            // back to the Name attribute; empty names are skipped, and the list stays null when
            // none is found.
            XmlNodeList compList = asInfoElem.GetElementsByTagName("AgentCompDLL");
            if (compList != null)
            {
                int len = compList.Count;
                for (int i = 0; i < len; i++)
                {
                    XmlElement comp = compList[i] as XmlElement;
                    if (comp != null)
                    {
                        string compDLLName = comp.InnerText;
                        compDLLName = string.IsNullOrEmpty(compDLLName) ? comp.GetAttribute("Name") : compDLLName;

                        if (!string.IsNullOrEmpty(compDLLName))
                        {
                            if (config.agentCompDLLNames == null)
                                config.agentCompDLLNames = new List<string>();
                            config.agentCompDLLNames.Add(compDLLName);
                        }
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Empty names, paths starting with "/" and URLs containing "://" are returned as given.
        /// Otherwise, for example, parent "C:\data" and "Lua/Main.lua" give "C:\data\Lua/Main.lua",
        /// which becomes "C:/data/Lua/Main.lua".
        /// </summary>
        private static string CombinePath(string fileName, string parent)
        {
            string fullName = fileName;

            if (!string.IsNullOrEmpty(fileName) && !fileName.StartsWith("/") && !fileName.Contains("://"))
            {
                fullName = Path.Combine(parent, fileName);
                fullName = fullName.Replace('\\', '/');
            }

            return fullName;
        }
    }
}
