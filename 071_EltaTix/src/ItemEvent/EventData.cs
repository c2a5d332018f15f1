/*
 * A serializable record pairing a trigger event type and a do event type, both strings, with a
 * string-to-string parameter map.
 */
using System;
using System.Collections.Generic;

namespace EltaTix.ItemEvent
{
    [Serializable]
    public class EventData
    {
        public string triggerEventType;
        public string doEventType;
        public Dictionary<string, string> param;
    }
}
