/*
 * Serializable settings for an AI assistant item: the character, dialogue lines with active enter
 * and exit entries, and stored box-collider values.
 */
using AIAssistant;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using System.Collections.Generic;

namespace AIAssistantComponent
{
    public class ItemDataAIAssistant : BaseData
    {
        public CharacterDataEx characterData;
        public List<AITalkingData> talkList = new List<AITalkingData>();
        public AITalkingData enterTalk = new AITalkingData(null, AITalkingDataType.Enter, true, AIContentType.Text);
        public AITalkingData exitTalk = new AITalkingData(null, AITalkingDataType.Exit, true, AIContentType.Text);
        public Vector3 ColliderCenter = Vector3.zero;
        public Vector3 ColliderSize = Vector3.zero;

        /// <summary>
        /// Resource ids. Create fills it as enter then exit when empty.
        /// </summary>
        public List<string> resids = new List<string>();
    }
}
