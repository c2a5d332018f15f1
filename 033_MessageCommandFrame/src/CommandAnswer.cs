/*
 * Holds the text of an answer, read from the "text" field of a JSON object.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using UnityEngine;


namespace MessageCommandFrame
{
    public class CommandAnswer
    {
        public string Text;

        public CommandAnswer()
        {
        }
        /// <summary>
        /// Parse Answer Content From Json Data
        /// </summary>
        /// <param name="content">Json content</param>

        public void Parse(JObject content)
        {
            // A null object leaves Text unset (null). An object without "text" sets it to an empty
            // string, and the value is logged either way.
            if (content == null)
            {
                return;
            }

            Text = JsonHelper.GetJObjStrValByKey(content, "text");
            Debug.Log("## Uni Lee ## text val " + Text);
        }
    }
}
