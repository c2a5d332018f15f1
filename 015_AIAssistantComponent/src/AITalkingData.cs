/*
 * Holds one line of assistant dialogue: its role (enter, exit or talk), whether it is text or a
 * file, and an on/off flag. Content can only change through UpdateContent, Clone or a constructor.
 */
using System;

namespace AIAssistantComponent
{
    public enum AITalkingDataType
    {
        Enter = 0,
        Exit = 1,
        Talk = 2
    }

    public enum AIContentType
    {
        Text  = 0,
        File  = 1
    }

    public class AITalkingData
    {
        public AITalkingDataType Type { get; private set; }
        public AIContentType ContentType { get; set; }
        public string FileName { get; set; }
        public bool IsActive { get; set; }
        public string Content { get; private set; }

        /// <summary>
        /// C# picks this parameterless constructor over the all-optional one for a plain new
        /// AITalkingData(), so such objects start active, unlike the other constructor's default of
        /// inactive.
        /// </summary>
        public AITalkingData()
        {
            Content = null;
            Type = AITalkingDataType.Talk;
            IsActive = true;
            ContentType = AIContentType.Text;
            FileName = string.Empty;
        }

        public AITalkingData(string content = null, AITalkingDataType type = AITalkingDataType.Talk, bool isActive = false, AIContentType cType = AIContentType.Text)
        {
            Content = content;
            Type = type;
            IsActive = isActive;
            ContentType = cType;
            FileName = string.Empty;
        }

        public void UpdateContent(string content)
        {
            Content = content;
        }

        /// <summary>
        /// Copies every field from data into this instance, including the privately set Type and
        /// Content, so an existing object can take on another's role in place.
        /// </summary>
        public void Clone(AITalkingData data)
        {
            Content = data.Content;
            IsActive = data.IsActive;
            Type = data.Type;
            ContentType = data.ContentType;
            FileName = data.FileName;
        }
    }
}
