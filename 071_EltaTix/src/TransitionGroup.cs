/*
 * Plain data holders with public fields: a transition group's type, name and language key, a
 * transition sound effect's name, path and language key, and a Serializable record pairing an
 * effect id with a search count.
 */
using Newtonsoft.Json;
using System;

namespace EltaTix
{
    public class TransitionGroup
    {
        public int GroupType;

        public string GroupName;

        public string GroupLanguageKey;
    }
    
    public class TransitionSoundEffect
    {
        public string name;
        public string path;
        public string languageKey;
    }

    [Serializable]
    class TransitionUser
    {
        public int effectId;
        public int searchedCount;
    }
}
