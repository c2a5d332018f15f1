using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Newtonsoft.Json.Linq;

namespace MessageCommandFrame
{
    public class CommandMessage
    {
        // command content.
        public int RC;
        public string Text;
        public string Service;
        public string Template;

        public CommandParam Param;
        public List<CommandSemantic> SemanticSet;
        public CommandData Data;
        public CommandAnswer Answer;

        public CommandMessage()
        {
            Param = new CommandParam();
            SemanticSet = new List<CommandSemantic>();
            Data = new CommandData();
            Answer = new CommandAnswer();
        }
        
        /// <summary>
        /// Each field is read in its own try block, so a missing or malformed field keeps its
        /// default and the rest still parse. Parse appends to SemanticSet without clearing it, so
        /// calling it twice on one instance keeps the semantics from both calls.
        /// </summary>
        public void Parse(JObject content)
        {
            if (content == null)
            {
                return;
            }

            try
            {
                RC = JsonHelper.GetJObjIntValByKey(content, "rc");
                Debug.Log("## Uni Rowe ## rc val " + RC);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse rc exception " + e.StackTrace);
            }

            try
            {
                Text = JsonHelper.GetJObjStrValByKey(content, "text");
                Debug.Log("## Uni Rowe ## text val " + Text);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse text exception " + e.StackTrace);
            }

            try
            {
                Service = JsonHelper.GetJObjStrValByKey(content, "service");
                Debug.Log("## Uni Rowe ## service val " + Service);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse service exception " + e.StackTrace);
            }

            try
            {
                Template = JsonHelper.GetJObjStrValByKey(content, "template");
                Debug.Log("## Uni Rowe ## template val " + Template);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse template exception " + e.StackTrace);
            }

            JObject JParam = null;
            try
            {
                JParam = JsonHelper.GetJObjByKey(content, "param");
                Param.Parse(JParam);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse param exception " + e.StackTrace);
            }

            JObject JSemantic = null;
            try
            {
                JArray jarray = JsonHelper.GetJArrayByKey(content, "semantic");
                // Count is read before the null check, so a missing "semantic" array throws here
                // and the catch logs it, leaving SemanticSet empty.
                Debug.Log("## Uni Rowe ## semantic num " + jarray.Count);
                if (jarray != null)
                {
                    for (int i = 0; i < jarray.Count; i++)
                    {
                        // Each element is reparsed from its text so CommandSemantic gets its own
                        // JObject. A semantic that throws stops the loop, and the ones added
                        // before it stay in the list.
                        JSemantic = JObject.Parse(jarray[i].ToString());
                        CommandSemantic semantic = new CommandSemantic();
                        semantic.Parse(JSemantic);
                        SemanticSet.Add(semantic);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse param exception " + e.StackTrace);
            }

            JObject JData = null;
            try
            {
                JData = JsonHelper.GetJObjByKey(content, "data");
                Data.Parse(JData);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse data exception " + e.StackTrace);
            }

            JObject JAnswer = null;
            try
            {
                JAnswer = JsonHelper.GetJObjByKey(content, "answer");
                Answer.Parse(JAnswer);
            }
            catch (Exception e)
            {
                Debug.Log("## Uni Rowe ## parse answer exception " + e.StackTrace);
            }
        }

        public List<CommandSemantic> GetSemanticsByIntent(String intent)
        {
            if (SemanticSet == null)
            {
                return null;
            }

            // Matching is exact and case-sensitive. A semantic whose Intent is null makes Equals
            // throw.
            return SemanticSet.FindAll(s => s.Intent.Equals(intent));
        }

        public List<CommandSemantic> GetSemantics()
        {
            return SemanticSet;
        }

        /// <summary>
        /// The old list is emptied before it is replaced, unless it is the list passed in, so any
        /// other caller still holding it (for example from GetSemantics) sees it become empty. Passing null leaves SemanticSet null,
        /// and GetSemanticsByIntent then returns null.
        /// </summary>
        public void SetSemantics(List<CommandSemantic> listStc)
        {
            if (SemanticSet != null && !ReferenceEquals(SemanticSet, listStc))
            {
                SemanticSet.Clear();
            }
            SemanticSet = listStc;
        }

        public List<string> GetStates()
        {
            List<CommandSemantic> semantics = GetSemanticsByIntent("3D_Action");
            List<string> states = new List<string>();
            if (semantics != null && semantics.Count > 0)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    states.AddRange(semantics[i].GetStates());
                }
            }

            return states;
        }

        public List<string> GetFaceTypes()
        {
            List<CommandSemantic> semantics = GetSemanticsByIntent("3D_Face");
            List<string> faceType = new List<string>();
            if(semantics != null && semantics.Count > 0)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    faceType.AddRange(semantics[i].GetFaceTypes());
                }   
            }
            
            return faceType;
        }

        /// <summary>
        /// Only the first "Baike" semantic is checked. The name comes from the Param slot "name",
        /// not from the semantic itself. Returns an empty string when nothing matches.
        /// </summary>
        public string GetRoleName()
        {
            string roleName = string.Empty;

            List<CommandSemantic> semantics = GetSemanticsByIntent("Baike");
            if(semantics != null && semantics.Count > 0)
            {
                if (semantics[0].ContainRoleID())
                {
                    roleName = Param.GetSlotValue("name");
                    Debug.Log("## Uni Output ## cls:CommandMessage func:FindRole info: role name " + roleName);
                }
            }

            return roleName;
        }

        public List<string> GetSaying()
        {
            List<string> sayingList = new List<string>();
            List<CommandSemantic> semantics = GetSemanticsByIntent("3D_Say");
            if(semantics != null)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    sayingList.AddRange(semantics[i].GetSays());
                }
            }

            return sayingList;
        }

        /// <summary>
        /// Only the first "3D_Switch" semantic is checked, and only when it has a slot whose
        /// normValue is exactly "{3dmodel}". The roleID list is not used.
        /// </summary>
        public string GetSwitchRole()
        {
            string roleName = string.Empty;
            List<int> roleID = new List<int>();

            List<CommandSemantic> semantics = GetSemanticsByIntent("3D_Switch");
            if (semantics != null && semantics.Count > 0)
            {
                if (semantics[0].ContainRoleSwitch())
                {
                    roleName = Param.GetSlotValue("3dmodel");
                    Debug.Log("## Uni Output ## cls:CommandMessage func:GetSwitchRole info: switch role name " + roleName);
                }
            }

            return roleName;
        }

        public List<string> GetAdditionalMenu()
        {
            List<string> additionalMenu = new List<string>();

            List<CommandSemantic> semantics = GetSemanticsByIntent(StrConfig.MESSAGE_Intent_Menu);
            if(semantics != null)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    additionalMenu.AddRange(semantics[i].GetMenuJson());
                }
            }

            return additionalMenu;
        }

        public void Test()
        {
            Debug.Log("## Uni Rowe ## rc val " + RC);
        }

        /// <summary>
        /// Fills "{key}" placeholders from the Param slots, e.g. "play {song}" becomes "play abc"
        /// when slot song has normValue "abc". The bFilterEmpty argument is never read.
        /// </summary>
        private String GetParamedvalue(string value, bool bFilterEmpty = true)
        {
            String paramedString = value;
            if (!string.IsNullOrEmpty(value))
            {
                Dictionary<string, string> posKeyValue = new Dictionary<string, string>();
                Stack<int> posStack = new Stack<int>();
                Stack<char> charStack = new Stack<char>();
                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == '{')
                    {
                        charStack.Push(value[i]);
                        posStack.Push(i);
                    }
                    else if (value[i] == '}')
                    {
                        // Only a '}' whose stack top is '{' closes a placeholder; any other '}' is
                        // pushed so it cannot pair with a later '{'. A '}' that comes first meets
                        // an empty stack, and Peek then throws.
                        if (charStack.Peek() == '{')
                        {
                            charStack.Pop();
                            int leftPos = posStack.Pop();
                            // The key keeps its braces, e.g. "{name}" taken from "hi {name}!", and
                            // GetSlotValue strips them before the lookup.
                            string slotKey = value.Substring(leftPos, i - leftPos + 1);
                            string slotValue = Param.GetSlotValue(slotKey);
                            if (!string.IsNullOrEmpty(slotValue))
                            {
                                // A placeholder written twice in one string just sets the same
                                // entry again.
                                posKeyValue[slotKey] = slotValue;
                            }
                        }
                        else
                        {
                            charStack.Push(value[i]);
                            posStack.Push(i);
                        }
                    }
                }

                // Replace swaps every copy of a placeholder, so each key needs only one entry.
                // Placeholders with no slot value stay in the text as written.
                foreach (var item in posKeyValue)
                {
                    paramedString = paramedString.Replace(item.Key, item.Value);
                }
            }

            return paramedString;
        }

        public List<string> GetSlotsValuesFromIntent(string Intent)
        {
            List<CommandSemantic> semantics = GetSemanticsByIntent(Intent);
            List<string> slotvalues = new List<string>();
            if (semantics != null && semantics.Count > 0)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    string[] values = semantics[i].GetSlotValues();
                    for (int j = 0; j < values.Length; j++)
                    {
                        string slotvalue = GetParamedvalue(values[j]);
                        slotvalues.Add(slotvalue);
                    }
                }
            }

            return slotvalues;
        }

        public List<string> GetSlotsKeysFromIntent(string Intent)
        {
            List<CommandSemantic> semantics = GetSemanticsByIntent(Intent);
            List<string> slotkeys = new List<string>();
            if (semantics != null && semantics.Count > 0)
            {
                for (int i = 0; i < semantics.Count; i++)
                {
                    string[] keys = semantics[i].GetSlotKeys();
                    for (int j = 0; j < keys.Length; j++)
                    {
                        string slotkey = GetParamedvalue(keys[j]);
                        slotkeys.Add(slotkey);
                    }
                }
            }

            return slotkeys;
        }

        /// <summary>
        /// Only the first semantic for the intent is checked. valueName has to match a slot
        /// normValue exactly, braces included, and the same string is then looked up in Param,
        /// which strips the braces.
        /// </summary>
        public string GetSlotValueFromParamsByIntent(string Intent, string valueName)
        {
            string slotValue = string.Empty;
            List<CommandSemantic> semantics = GetSemanticsByIntent(Intent);
            if (semantics != null && semantics.Count > 0)
            {
                if (semantics[0].ContainsValue(valueName))
                {
                    slotValue = Param.GetSlotValue(valueName);
                }
            }

            return slotValue;
        }

        /// <summary>
        /// Reads the value from the first semantic only and then fills its placeholders. Returns an
        /// empty string when the intent or key is missing.
        /// </summary>
        public string GetValueByKey(string intent, string key)
        {
            String value = string.Empty;
            List<CommandSemantic> semantics = GetSemanticsByIntent(intent);
            if (semantics != null && semantics.Count > 0)
            {
                value = semantics[0].GetValueByKey(key);
                value = GetParamedvalue(value);
            }

            return value;
        }
    }

    public class CommandParam
    {
        public string Intent;

        private List<CommandSlot> SlotSet;

        public CommandParam()
        {
            SlotSet = new List<CommandSlot>();
        }

        public void Parse(JObject content)
        {
            if (content == null)
            {
                return;
            }

            Intent = JsonHelper.GetJObjStrValByKey(content, "intent");

            // jarry slots
            JArray jarrayslots = JArray.Parse(content["slots"].ToString());
            for (int i = 0; i < jarrayslots.Count; i++)
            {
                // extreme each slot
                JObject jobjslot = JObject.Parse(jarrayslots[i].ToString());
                CommandSlot slot = new CommandSlot();
                // Param slot keys keep their case, while semantic slot keys are lowercased, so
                // GetSlotValue lookups are case-sensitive.
                slot.Parse(jobjslot, false);

                // add to list
                SlotSet.Add(slot);
            }
        }

        public string GetSlotValue(string key)
        {
            string va = string.Empty;
            // Every brace is stripped, so "{name}" and "name" find the same slot. Returns an empty
            // string when no slot matches.
            string strKey = key.Replace("{", "");
            strKey = strKey.Replace("}", "");
            CommandSlot slot = SlotSet.Find(s => s.Key.Equals(strKey));
            if(slot != null)
            {
                va = slot.NormalValue;
            }

            return va;
        }
    }

    public class CommandSemantic
    {
        public string Intent;
        public List<CommandSlot> SlotSet;
        public string strPriority;
        public string strPrioritySlots;
        /// <summary>
        /// Because this starts true and Parse never clears it, the priority always comes from the
        /// slots and the semantic-level "priority" branch is never reached.
        /// </summary>
        public bool bPriorityInSlots = true; // 目前看到的semantic里面的priority有些都放在slots里面，如果没有再到semantic里面取
        public bool bPriorityInSlotsDifferent = false; // 是否存在一个semantic里面的slots priority不一致的时候

        public CommandSemantic()
        {
            SlotSet = new List<CommandSlot>();
        }

        public void Parse(JObject content)
        {
            Intent = JsonHelper.GetJObjStrValByKey(content, "intent");
            Debug.Log("## Uni Rowe ## intent val " + Intent);

            JArray jarrayslots = JArray.Parse(content["slots"].ToString());
            for (int i = 0; i < jarrayslots.Count; i++)
            {
                // extreme each slot
                JObject jobjslot = JObject.Parse(jarrayslots[i].ToString());
                CommandSlot slot = new CommandSlot();
                slot.Parse(jobjslot, true);

                if (bPriorityInSlots)
                {
                    string currentSlotPriority = slot.Priority;
                    // The first non-empty slot priority becomes the reference. Later slots are
                    // compared with it, and any mismatch sets bPriorityInSlotsDifferent and keeps
                    // the first value.
                    if(string.IsNullOrEmpty( strPrioritySlots))
                    {
                        strPrioritySlots = currentSlotPriority;
                    }
                    else
                    {
                        if (!string.Equals(strPrioritySlots, currentSlotPriority))
                        {
                            bPriorityInSlotsDifferent = true;
                            Debug.Log("CommandSemantic::Parse Priority Error!!!");
                        }
                    }
                     
                }

                // add to list
                SlotSet.Add(slot);
            }

            if (bPriorityInSlots)
            {
                // When no slot carries a priority, strPriority stays null.
                this.strPriority = this.strPrioritySlots;
            }
            else
            {
                try
                {
                    this.strPriority = JsonHelper.GetJObjStrValByKey(content, "priority");
                }
                catch (Exception ) {
                    this.strPriority = "";
                }
            }
        }

        public List<CommandSlot> GetSlotSet()
        {
            return SlotSet;
        }

        public string[] GetStates()
        {
            string[] states = new string[SlotSet.Count];
            for(int i = 0; i < SlotSet.Count; i++)
            {
                states[i] = SlotSet[i].Key;
                Debug.Log("## Uni Output ## cls:CommandMessage func:GetStates info: state " + states[i]);
            }

            return states;
        }

        public string[] GetFaceTypes()
        {
            string[] faceType = new string[SlotSet.Count];
            for (int i = 0; i < SlotSet.Count; i++)
            {
                faceType[i] = SlotSet[i].Key;
                Debug.Log("## Uni Output ## cls:CommandMessage func:GetStates info: face " + faceType[i]);
            }

            return faceType;
        }

        public string[] GetSays()
        {
            string[] saying = new string[SlotSet.Count];
            for (int i = 0; i < SlotSet.Count; i++)
            {
                saying[i] = SlotSet[i].NormalValue;
                Debug.Log("## Uni Output ## cls:CommandMessage func:GetSays info: saying " + saying[i]);
            }

            return saying;
        }

        /// <summary>
        /// A normValue that cannot be parsed as an int is added as 0, so entries stay aligned with
        /// the slots.
        /// </summary>
        public List<int> GetRoleID()
        {
            List<int> sayings = new List<int>();
            for (int i = 0; i < SlotSet.Count; i++)
            {
                int tempID = 0;
                int.TryParse(SlotSet[i].NormalValue, out tempID);
                sayings.Add(tempID);

                Debug.Log("## Uni Output ## cls:CommandMessage func:GetSays info: saying " + sayings[i]);
            }

            return sayings;
        }

        public List<string> GetMenuJson()
        {
            List<string> menujsons = new List<string>();
            for (int i = 0; i < SlotSet.Count; i++)
            {
                menujsons.Add(SlotSet[i].NormalValue);

                Debug.Log("## Uni Output ## cls:CommandMessage func:GetMenuJson info: MenuJson " + menujsons[i]);
            }

            return menujsons;
        }

        public bool ContainRoleID()
        {
            bool bContain = false;
            for (int i = 0; i < SlotSet.Count; i++)
            {
                // A slot with a null normValue makes Equals throw. The same holds in
                // ContainRoleSwitch and ContainsValue.
                if (SlotSet[i].NormalValue.Equals("{name}"))
                {
                    bContain = true;
                    break;
                }
            }

            return bContain;
        }

        public bool ContainRoleSwitch()
        {
            bool bContain = false;
            for (int i = 0; i < SlotSet.Count; i++)
            {
                if (SlotSet[i].NormalValue.Equals("{3dmodel}"))
                {
                    bContain = true;
                    break;
                }
            }

            return bContain;
        }

        public string[] GetSlotKeys()
        {
            string[] slotkeys = new string[SlotSet.Count];
            for (int i = 0; i < SlotSet.Count; i++)
            {
                slotkeys[i] = SlotSet[i].Key;
            }

            return slotkeys;
        }

        public string[] GetSlotValues()
        {
            string[] slotvalues = new string[SlotSet.Count];
            for (int i = 0; i < SlotSet.Count; i++)
            {
                slotvalues[i] = SlotSet[i].NormalValue;
            }

            return slotvalues;
        }

        public bool ContainsValue(string valueName)
        {
            bool bContains = false;
            for (int i = 0; i < SlotSet.Count; i++)
            {
                if (SlotSet[i].NormalValue.Equals(valueName))
                {
                    bContains = true;
                    break;
                }
            }

            return bContains;
        }

        public string GetValueByKey(string key)
        {
            // The key is lowercased to match semantic slot keys, which Parse lowercases.
            key = key.ToLower();
            string value = string.Empty;
            for (int i = 0; i < SlotSet.Count; i++)
            {
                if(SlotSet[i].Key == key)
                {
                    value = SlotSet[i].NormalValue;
                    break;
                }   
            }

            return value;
        }

        public string GetPriority()
        {
            return this.strPriority;
        }
    }

    public class CommandSlot
    {
        public string Key;
        public string NormalValue;
        public string Intput;
        public string Priority;

        public CommandSlot()
        {

        }

        /// <summary>
        /// Absent fields stay null, and needKeyToLower lowercases only the key. Param passes false
        /// and semantics pass true.
        /// </summary>
        public void Parse(JObject content, bool needKeyToLower)
        {
            JToken key;
            if (content.TryGetValue("key", out key))
            {
                Key = content["key"].ToString();
                if (needKeyToLower)
                {
                    Key = Key.ToLower();
                }
            }

            JToken normValue;
            if (content.TryGetValue("normValue", out normValue))
            {
                NormalValue = content["normValue"].ToString();
            }

            JToken input;
            if (content.TryGetValue("input", out input))
            {
                Intput = content["input"].ToString();
            }

            JToken priorityToken;
            string tempStr = "priority";
            if (content.TryGetValue(tempStr, out priorityToken))
            {
                Priority = content[tempStr].ToString();
            }
        }
    }

    // just for test.
    public class CommandTester : MonoBehaviour
    {
        /// <summary>
        /// The later steps read CurrentCommand, so the file parse has to run first.
        /// </summary>
        private void Start()
        {
            CommandManager.Instance.Init();

            ParseFromFileTestFunc();
            GetStatesTestFunc();
            GetRoleNameTestFunc();
            GetSaysTestFunc();
        }

        private void ParseFromFileTestFunc()
        {
            CommandManager.Instance.CreateCommmand();
            CommandManager.Instance.CurrentCommand.CreateFromFile("AI-Json.txt");
        }

        private void ParseFromMemoryTestFunc()
        {
            CommandManager.Instance.CreateCommmand();
            CommandManager.Instance.CurrentCommand.CreateFromMemory((string.Empty));
        }

        private void GetStatesTestFunc()
        {
            CommandManager.Instance.CurrentCommand.GetStates();
        }

        private void GetRoleNameTestFunc()
        {
            CommandManager.Instance.CurrentCommand.GetRoleName();
        }

        private void GetSaysTestFunc()
        {
            CommandManager.Instance.CurrentCommand.GetSayings();
        }
    }

    // Built from MessageCommandManager.cs (Interruption, OrderedList, Intelligent: the types CommandQueue runs); this older copy is left out.
#if MESSAGE_COMMAND_OLD_EXECUTE_TYPE
    public enum CommandExecuteType
    {
        /// <summary>
        /// Exclusive: a new command that arrives while one is running is dropped, and for a
        /// VoiceInd it must report the failure by TTS. Interruption: the running action is stopped
        /// and the new command runs.
        /// </summary>
        Exclusive,//排量，当一个指令正在执行时，如果有新指令来临，新指令不会执行，如果是VoiceInd需要TTS反馈此次失败
        Interruption,//中断，当一个指令正在执行时，如果有新指令来临，终止动作，执行新指令。
        Intelligent,//智能，特殊处理。
    }
#endif

    public interface IAction
    {
        void Do();
        void OnCancel();
        void BuildCommand(ref MessageCommand command);
        void AbortAction(object param);
    }
    public interface IActionCoroutine
    {
        System.Collections.IEnumerator DoCoroutine();
        void OnCancel();
        void BuildCommand(ref MessageCommand command);
        void AbortAction(object param);
    }
}
