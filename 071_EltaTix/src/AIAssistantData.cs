/*
 * Pairs a selected loop entry with assistant character data, a local flag, and image and gif
 * strings.
 */
using AIAssistant;
using SylaTec;
using Newtonsoft.Json;

namespace EltaTix
{
    public class AIAssistantData : SelectedLoopData
    {
        public AIAssistant.CharacterDataEx Data { get; set; }

        public bool local;
        public string image;
        public string gif;
    }
}
