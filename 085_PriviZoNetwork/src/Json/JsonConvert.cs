/*
 * Wraps Unity's JsonUtility; ToObject first removes a comma that follows a closing quote and comes
 * before } or ], so {"a":"b",} becomes {"a":"b"} before parsing.
 */
using System.Text.RegularExpressions;
using UnityEngine;

namespace PriviZo.Network.Json
{
    public class JsonConvert
    {
        public static string ToJson(System.Object obj)
        {
            return JsonUtility.ToJson(obj);
        }

        public static T ToObject<T>(string str)
        {
            //支持 \",}显示\",
            string strNew = Regex.Replace(str, "\",\\s*}", "\"}");
            strNew = Regex.Replace(strNew, "\",\\s*]", "\"]");
            return JsonUtility.FromJson<T>(strNew);
        }
    }
}
