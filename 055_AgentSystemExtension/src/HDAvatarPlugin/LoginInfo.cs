/*
 * Holds the plugin's settings as read from JSON; every value except Styles is a string that
 * Initialize parses.
 */
using System.Collections.Generic;

namespace HDAvatarPlugin
{
    [System.Serializable]
    public class LoginInfo
    {
        public string ResourePip;
        public string NdrEnv;
        public string StrUserName;
        public string StrPaswd;
        public List<string> Styles;
        public string Lod;
        public string IsDebugRoleTime;
        public string IsCheckResouceUpdate;
    }
}
