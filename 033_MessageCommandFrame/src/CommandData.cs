/*
 * Collects the entries of a JSON object's "result" array into a list of strings.
 */
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;


namespace MessageCommandFrame
{
    public class CommandData
    {
        public List<string> ResultSet;

        public CommandData()
        {
            ResultSet = new List<string>();
        }
        /// <summary>
        /// Parse Result Content From Json Data
        /// </summary>
        /// <param name="content">Json content</param>

        public void Parse(JObject content)
        {
            if (content == null)
            {
                return;
            }

            JToken tmpToken;
            // Without a "result" key the list stays empty. Parse appends, so calling it twice
            // keeps the earlier entries. The value is re-serialized and parsed as an array, so a
            // non-array value throws. Each element is stored via ToString, so string elements keep
            // their plain text and object elements become JSON text.
            if (content.TryGetValue("result", out tmpToken))
            {
                JArray datacontent = JArray.Parse(content["result"].ToString());
                for(int i = 0; i < datacontent.Count; i++)
                {
                    var key = datacontent[i].ToString();
                    ResultSet.Add(key);
                }
            }
        }
    }
}
