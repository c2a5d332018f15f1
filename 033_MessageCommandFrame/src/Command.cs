/*
 * Wraps a parsed CommandMessage and answers read-only queries about it. One of the two Create
 * methods must run first. Each one builds a fresh CommandMessage from a JObject, loaded either
 * from a file path or from a JSON string, and replaces any earlier message. Until that happens,
 * every getter returns a neutral default (an empty string, a new empty list or false) without
 * touching the message, so callers can query an unparsed command without checking for null.
 */
using LitJson;
using System;
using UnityEngine;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace MessageCommandFrame
{
    public class Command
    {
        private CommandMessage _commandMsg;
        public CommandMessage CommandMsg
        {
            get
            {
                return _commandMsg;
            }
        }
        /// <summary>
        /// Initialize Command From Json File
        /// </summary>
        /// <param name="json">Json File Path</param>
        public void CreateFromFile(string json)
        {
            // res stays null when loading fails (a missing file, or JSON that JsonHelper cannot
            // parse and logs), and that null is still handed to Parse.
            JObject res;
            JsonHelper.LoadJsonFromFile(json, out res);
            // Each call creates a new CommandMessage, so a second call discards the first parse
            // rather than merging with it.
            _commandMsg = new CommandMessage();
            _commandMsg.Parse(res);
        }
        /// <summary>
        /// Initialize Command From Memory
        /// </summary>
        /// <param name="json">Json String</param>
        public void CreateFromMemory(string json)
        {
            // Same flow as CreateFromFile but from in-memory text; a null or empty string leaves
            // res null because JsonHelper skips deserializing it.
            JObject res;
            JsonHelper.LoadJsonFromString(json, out res);
            _commandMsg = new CommandMessage();
            _commandMsg.Parse(res);
        }

        public string GetRoleName()
        {
            string str = string.Empty;
            if(_commandMsg != null)
            {
                str = _commandMsg.GetRoleName();
            }
            return str;
        }

        public string GetSwitchRole()
        {
            string str = string.Empty;
            if (_commandMsg != null)
            {
                str = _commandMsg.GetSwitchRole();
            }
            return str;
        }

        public List<string> GetSayings()
        {
            // The empty list is returned only when nothing has been parsed; otherwise the
            // message's own list replaces it, and the same pattern is used by the other list
            // getters below.
            List<string> str = new List<string>();
            if (_commandMsg != null)
            {
                str = _commandMsg.GetSaying();
            }
            return str;
        }

        public List<string> GetStates()
        {
            List<string> str = new List<string>();
            if (_commandMsg != null)
            {
                str = _commandMsg.GetStates();
            }
            return str;
        }

        public List<string> GetFaceTypes()
        {
            List<string> str = new List<string>();
            if (_commandMsg != null)
            {
                str = _commandMsg.GetFaceTypes();
            }
            return str;
        }

        public List<string> GetAdditionalMenus()
        {
            List<string> str = new List<string>();
            if (_commandMsg != null)
            {
                str = _commandMsg.GetAdditionalMenu();
            }
            return str;
        }

        /// <summary>
        /// Is Intent Exist In Command
        /// </summary>
        /// <param name="intentName">intent</param>
        /// <returns></returns>
        public bool ContainsIntent(string intentName)
        {
            bool result = false;
            if (_commandMsg != null)
            {
                List<CommandSemantic> semantics = _commandMsg.GetSemanticsByIntent(intentName);
                // The intent counts as present when the message yields at least one semantic for
                // it. Count is read with no null check, so GetSemanticsByIntent must return a
                // list, possibly empty, even for unknown intents.
                result = semantics.Count > 0;
            }
            return result;
        }

        public string GetSlotValueFromParamByIntent(string Intent, string valueName)
        {
            string result = string.Empty;
            if (_commandMsg != null)
            {
                // The lookup is by intent and slot name in the message's params; the result is an
                // empty string while no command is parsed.
                result = _commandMsg.GetSlotValueFromParamsByIntent(Intent,valueName);
            }
            return result;
        }

        /// <summary>
        /// Get All Normalize Values
        /// </summary>
        public List<string> GetSlotValues(string intent)
        {
            List<string> result = new List<string>();
            if (_commandMsg != null)
            {
                result = _commandMsg.GetSlotsValuesFromIntent(intent);
            }
            return result;
        }
        /// <summary>
        /// Get All kays
        /// </summary>
        public List<string> GetSlotKeys(string intent)
        {
            List<string> result = new List<string>();
            if (_commandMsg != null)
            {
                result = _commandMsg.GetSlotsKeysFromIntent(intent);
            }
            return result;
        }

        /// <summary>
        /// Get Value By key
        /// </summary>
        public string GetSlotValueByKey(string intent,string key)
        {
            // Returns string.Empty when no command has been parsed; otherwise the message's value
            // for that key under the intent is passed through unchanged.
            string result = string.Empty;
            if (_commandMsg != null)
            {
                result = _commandMsg.GetValueByKey(intent,key);
            }
            return result;
        }
    }

}
