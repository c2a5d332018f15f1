/*
 * Carries a character's Url, its plugin type and the local file path that a download records.
 */
namespace CharacterComponent
{
    public class CharacterData
    {
        public string Url;
        public CharacterPluginEnum CharacterPluginType;
        public string filePath = string.Empty;
        
    }
}
