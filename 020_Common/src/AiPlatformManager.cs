using UnityEngine;
using System.IO;

namespace Common
{
    public class AiPlatformManager
    {
        /// <summary>
        /// The folder is under StreamingAssets and is joined with the platform separator.
        /// </summary>
        static string PATH_ConfigDir = Path.Combine(UnityEngine.Application.streamingAssetsPath, "AIAssistant", "Config"); 

        public static string GetAiAssistantConfigPath()
        {
            return PATH_ConfigDir;
        }
    }
}
