/*
 * Defines the shared base for playable actions: each concrete subclass is created by reflection
 * from a short name and carries an optional nested Param object that holds its settings. An action
 * runs through Prepare, Start, per-frame Update, then Complete or Revert. Complete and Revert
 * switch the target's active state, control sound through VoicePlayerManager and raise
 * ActionModuleEvent events. Serialization walks the Param fields by reflection: it writes nested
 * actions and action lists recursively, complex values as JsonUtility strings and simple values as
 * text, and parsing reverses the same rules. A static cache maps each action type to the dotted
 * member paths of its Param.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using UnityEngine;
using LitJson;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// Subclasses supply their settings by declaring a nested class named exactly "Param" that
    /// derives from ParamBase; the constructor finds it by that name.
    /// </summary>
    public abstract class ActionBase
    {
        /// <summary>
        /// Raw duration value read by GetTotalPlayTime, which clamps it into the range above 0 and
        /// up to 20.
        /// </summary>
        private float actionSpeedValue = 0;
        private string actionSoundPath = null;
        private Vector3 actionMoveEndPostion = Vector3.zero;

        public float ActionSpeedValue
        {
            get { return actionSpeedValue; }
            set { actionSpeedValue = value; }
        }

        public string ActionSoundPath
        {
            get { return actionSoundPath; }
            set { actionSoundPath = value; }
        }

        public Vector3 ActionMoveEndPostion
        {
            get { return actionMoveEndPostion; }
            set { actionMoveEndPostion = value; }
        }

        /// <summary>
        /// Stays -1 until a caller assigns an index.
        /// </summary>
        private int paragraphInfoIndex = -1;

        public int ParagraphInfoIndex
        {
            get { return paragraphInfoIndex; }
            set { paragraphInfoIndex = value; }
        }

        /// <summary>
        /// Instantiates the subclass's nested Param type with its parameterless constructor. A
        /// subclass without one leaves Parameter null, and Name and ActionInstID then fall back to
        /// their defaults. Any exception is logged and also leaves Parameter null.
        /// </summary>
        public ActionBase()
        {
            try
            {


                if (!m_dictParamProperty.ContainsKey(GetType().FullName))
                {
                    GetParamAllProperty();
                    param = null;
                }

                Type thisType = this.GetType();
                // GetNestedType with only a name searches public nested types for that exact name,
                // so a class named differently or not public is not found.
                Type nestedType = thisType.GetNestedType("Param");
                if (nestedType != null)
                {
                    param = Activator.CreateInstance(nestedType) as ParamBase;
                }
            }
            catch (Exception ex)
            {
                param = null;
                Debug.LogError(ex);
            }
        }

        ~ActionBase()
        {
        }

        private Transform m_target = null;

        /// <summary>
        /// 目标对象
        /// </summary>
        public Transform Target
        {
            get { return m_target; }
            set { m_target = value; }
        }

        private ParamBase param = null;
        public ParamBase Parameter
        {
            get => param;
            set => param = value;
        }
        private List<ActionEffectType> ignoreTypes = null;
        public List<ActionEffectType> IgnoreTypes
        {
            get { return ignoreTypes; }
            set { ignoreTypes = value; }
        }

        /// <summary>
        /// Set true by Start and false by Complete or Revert; ActionCompeleted relies on it to
        /// avoid completing twice.
        /// </summary>
        private bool isRunning = false;
        public bool IsRunning
        {
            get => isRunning;
            private set => isRunning = value;
        }

        /// <summary>
        /// Name lives inside the Param object, so it reads empty and ignores writes when the action
        /// has no Param; CreateAction stores the short type name here.
        /// </summary>
        public string Name
        {
            get
            {
                if (param != null)
                {
                    return param.strName;
                }
                return string.Empty;
            }
            set
            {
                if (param != null)
                    param.strName = value;
            }
        }

        /// <summary>
        /// Like Name, it reads -1 and ignores writes when there is no Param.
        /// </summary>
        public int ActionInstID
        {
            get
            {
                if (param != null)
                {
                    return param.ActionInstId;
                }
                return -1;
            }
            set
            {
                if (param != null)
                {
                    param.ActionInstId = value;
                }
            }
        }

        private ActionData actionData = null;
        public ActionData ActionData
        {
            get { return actionData; }
            internal set { actionData = value; }
        }



        /// <summary>
        /// Prefixes "PriviZo.ActionComponent.Action" to the short name and instantiates that class
        /// from this assembly, e.g. "SwingText" becomes PriviZo.ActionComponent.ActionSwingText. An
        /// unknown name makes Activator.CreateInstance throw, while a class that does not derive
        /// from ActionBase yields null. SaveToJsonData strips the same prefix, so saved names
        /// round-trip.
        /// </summary>
        public static ActionBase CreateAction(string typename)
        {
            ActionBase ret = null;
            string assemblyName = typeof(ActionBase).Assembly.GetName().Name;
            string fullname = typename;
            var type = typeof(ActionBase).Assembly.GetType(typename);
            fullname = "PriviZo.ActionComponent.Action" + typename; ;
            ObjectHandle obj = Activator.CreateInstance(assemblyName, fullname);
            if (null != obj)
            {
                ret = obj.Unwrap() as ActionBase;
                if (null != ret)
                {
                    ret.Name = typename;
                }
            }

            return ret;
        }
        /// <summary>
        /// Active state of the target captured before the action runs; Revert restores it.
        /// </summary>
        bool targetOriActive = false;
        /// <summary>
        /// Stores the target and the effect types to skip; it reads target.gameObject, so target
        /// must not be null here.
        /// </summary>
        internal virtual void Prepare(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            m_target = target;
            IgnoreTypes = ignoreTypes;
            targetOriActive = target.gameObject.activeSelf;
        }
        /// <summary>
        /// Calls Prepare first, so any override of Prepare also runs on every Start.
        /// </summary>
        internal virtual void Start(Transform target, List<ActionEffectType> ignoreTypes = null)
        {
            Prepare(target, ignoreTypes);
            if (m_target != null)
            {
                targetOriActive = m_target.gameObject.activeSelf;
            }
            IsRunning = true;
            // Sound playback is skipped when no VoicePlayerManager instance exists.
            if (VoicePlayerManager.Instance != null)
                VoicePlayerManager.Instance.PlaySound(actionData);


            // Appear actions show the target as they begin, after its original active state has
            // been recorded above.
            if (actionData != null && actionData.groupId == ActionGroup.Appear && m_target != null)
            {
                m_target.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Undoes the action: stops its sound, returns the target to the active state recorded at
        /// Start, and raises the revert event even when ActionData is null.
        /// </summary>
        internal virtual void Revert()
        {
            IsRunning = false;
            if (VoicePlayerManager.Instance != null)
                VoicePlayerManager.Instance.StopSound(actionData);
            if (m_target != null)
            {
                m_target.gameObject.SetActive(targetOriActive);
            }
            ActionModuleEvent.OnActionRevertEvent.Invoke(actionData);
        }
        /// <summary>
        /// Ends the action: Quit actions and actions flagged isPlayOverHide leave the target
        /// hidden, Appear actions leave it visible, and all others leave it as is. The complete
        /// event fires only when ActionData is set.
        /// </summary>
        internal virtual void Complete()
        {
            IsRunning = false;
            if (actionData != null && m_target != null)
            {
                if (actionData.groupId == ActionGroup.Quit || actionData.isPlayOverHide)
                {
                    m_target.gameObject.SetActive(false);
                }
                else if (actionData.groupId == ActionGroup.Appear || actionData.isPlayOverHide)
                {
                    m_target.gameObject.SetActive(true);
                }
            }
            
            
            if (this.ActionData != null)
            {
                ActionModuleEvent.OnActionCompleteEvent.Invoke( this.ActionData );
            }
        }
        internal virtual void SyncActionData()
        {
        }

        internal virtual void Update()
        {
        }


        /// <summary>
        /// Subclasses call this when their animation ends; the IsRunning check makes repeated calls
        /// complete only once.
        /// </summary>
        protected virtual void ActionCompeleted()
        {
            if (IsRunning)
            {
                Complete();
            }
        }

        /// <summary>
        /// The base reports only ActionEffectType.None; subclasses override it to name the effect
        /// kinds they use, which ignore lists are matched against.
        /// </summary>
        public virtual List<ActionEffectType> GetActionEffectTypes()
        {
            List<ActionEffectType> list = new List<ActionEffectType>();
            list.Add(ActionEffectType.None);
            return list;
        }

        /// <summary>
        /// Returns false when Prepare received no ignore list.
        /// </summary>
        protected bool CheckIsContainIgnoreType(ActionEffectType ActionEffectType)
        {
            bool result = false;
            if (ignoreTypes != null)
            {
                result = ignoreTypes.Contains(ActionEffectType);
            }

            return result;
        }


        #region Serialize
        /// <summary>
        /// Parses the text with LitJson and hands the tree to ParseFromJsonData.
        /// </summary>
        public static ActionBase ParseFromJson(string json)
        {
            JsonData jsonData = JsonMapper.ToObject(json);
            ActionBase actionObj = ParseFromJsonData(jsonData);
            return actionObj;
        }

        /// <summary>
        /// Expects an object with an "ActionName" key holding the short type name and a "Param"
        /// object. A Param field absent from the JSON keeps the value the Param constructor gave
        /// it.
        /// </summary>
        public static ActionBase ParseFromJsonData(JsonData jsondata)
        {
            string actionName = jsondata["ActionName"].AsString();

            ActionBase actionObj = ActionBase.CreateAction(actionName);
            if (actionObj != null)
            {
                ParamBase paramObj = actionObj.param;
                JsonData jsonParamData = jsondata["Param"];

                if (paramObj != null && jsonParamData != null)
                {
                    Type pType = paramObj.GetType();
                    // Reads both public and private instance fields, the same set that
                    // SaveToJsonData writes.
                    FieldInfo[] fielInfos = pType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    //同步成员
                    foreach (FieldInfo fieldInfo in fielInfos)
                    {
                        Type type = fieldInfo.FieldType;

                        // Fields of any IList type are treated as lists of nested actions; each
                        // element is parsed recursively from its own JSON object.
                        if (typeof(IList).IsAssignableFrom(type))
                        {
                            //同步集合
                            if (jsonParamData.ContainsKey(fieldInfo.Name))
                            {
                                JsonData fieldJsonData = jsonParamData[fieldInfo.Name];

                                var defalutValue = fieldInfo.GetValue(paramObj) as IList;

                                // An empty JSON array keeps the field's existing list instead of
                                // replacing it.
                                if (fieldJsonData.Count == 0)
                                {
                                    continue;
                                }

                                //创建新的值
                                defalutValue = Activator.CreateInstance(type) as IList;
                                // A fresh list of the field's declared type replaces whatever the
                                // constructor set, so defaults are not merged with saved entries.
                                fieldInfo.SetValue(paramObj, defalutValue);

                                for (int i = 0; i < fieldJsonData.Count; i++)
                                {
                                    JsonData jsonEleData = fieldJsonData[i];
                                    ActionBase sub_actionObj = ParseFromJsonData(jsonEleData);
                                    // Elements that produce no action are dropped, so the list may
                                    // end up shorter than the JSON array.
                                    if (sub_actionObj == null)
                                    {
                                        continue;
                                    }

                                    defalutValue.Add(sub_actionObj);

                                }
                            }
                        }
                        else if (typeof(ActionBase).IsAssignableFrom(type))
                        {
                            //同步ACtion
                            if (jsonParamData.ContainsKey(fieldInfo.Name))
                            {
                                JsonData jsonEleData = jsonParamData[fieldInfo.Name];
                                ActionBase sub_actionObj = ParseFromJsonData(jsonEleData);
                                fieldInfo.SetValue(paramObj, sub_actionObj);
                            }

                        }
                        else
                        {
                            //同步其他

                            if (jsonParamData.ContainsKey(fieldInfo.Name))
                            {
                                string val = jsonParamData[fieldInfo.Name].AsString();

                                //旋转
                                object v = null;
                                if (type.IsEnum)
                                {
                                    // Enums are stored as their integer text, matching how
                                    // SaveToJsonData writes them.
                                    v = int.Parse(val);
                                }
                                else if (type != typeof(string) && ((type.IsClass) || (!type.IsPrimitive && type.IsValueType)))
                                {
                                    // Classes and structs other than string, such as Vector3, were
                                    // saved as a JsonUtility string, so that text is parsed back
                                    // into the field type.
                                    v = JsonUtility.FromJson(val, type);
                                }
                                else
                                {
                                    // Primitives and strings go through ActionUtility.Format,
                                    // which turns the stored text into the field type.
                                    v = ActionUtility.Format(val, type);
                                }


                                fieldInfo.SetValue(paramObj, v);
                            }
                        }
                    }
                }
            }
            return actionObj;
        }

        /// <summary>
        /// Returns null for an action without a Param, so nothing is written for it.
        /// </summary>
        public JsonData SaveToJsonData()
        {
            if (param==null)
            {
                //这个Action没有Param，存档没有意义
                return null;
            }
            JsonData jRoot = new JsonData();
            string typeName = GetType().Name;

            // Drops the "Action" prefix from the class name, e.g. ActionSwingText is saved as
            // "SwingText", which CreateAction expands back.
            typeName = typeName.Substring("Action".Length);
            jRoot["ActionName"] = typeName;


            JsonData jParam = new JsonData();
            jRoot["Param"] = jParam;

            Type pType = param.GetType();
            FieldInfo[] fielInfos = pType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (FieldInfo fieldInfo in fielInfos)
            {
                Type type = fieldInfo.FieldType;
                //使用fieldInfo.GetValue(paramObj)将会copy一份

                if (typeof(IList).IsAssignableFrom(type))
                {
                    IList defalutValue = fieldInfo.GetValue(param) as IList;
                    if (defalutValue == null || defalutValue.Count == 0)
                    {
                        continue;
                    }
                    // The element type is judged from the first item alone; lists whose first item
                    // is not an action are not saved.
                    Type firstType = defalutValue[0].GetType();
                    if (typeof(ActionBase).IsAssignableFrom(firstType))
                    {
                        //保存集合
                        JsonData jData1 = new JsonData();
                        jParam[fieldInfo.Name] = jData1;
                        for (int i = 0; i < defalutValue.Count; i++)
                        {
                            ActionBase subActionObj = defalutValue[i] as ActionBase;
                            if (subActionObj == null)
                            {
                                continue;
                            }
                            // Each nested action is saved through this same method, so the nesting
                            // depth follows the data.
                            JsonData jData = subActionObj.SaveToJsonData();
                            jData1.Add(jData);
                        }
                    }
                    else
                    {


                        //不支持
                        continue;
                    }
                }
                else if (typeof(ActionBase).IsAssignableFrom(type))
                {
                    //保存ACtion
                    ActionBase subActionObj = fieldInfo.GetValue(param) as ActionBase;
                    if (subActionObj != null)
                    {
                        JsonData jData = subActionObj.SaveToJsonData();
                        jParam[fieldInfo.Name] = jData;
                    }
                }
                else
                {
                    //保存字段
                    object val = fieldInfo.GetValue(param);

                    // Enums are excluded here so they fall to the numeric branch below. Other
                    // classes and structs are stored as a JsonUtility string inside the JSON, e.g.
                    // a Vector3 becomes the text {"x":1.0,"y":2.0,"z":3.0}.
                    if (type != typeof(string) && !type.IsEnum && (type.IsClass || (!type.IsPrimitive && type.IsValueType)))
                    {
                        //旋转
                        string sVal = JsonUtility.ToJson(val);
                        jParam[fieldInfo.Name] = sVal;
                    }
                    else
                    {
                        // Enums are written with the "D" format, so a member whose value is 2 is
                        // saved as "2"; all other simple values are converted to text through
                        // ConvertSimpleType.
                        string strVal = type.IsEnum ? ((Enum)val).ToString("D") : ActionUtility.ConvertSimpleType(val, typeof(string)) as string;
                        jParam[fieldInfo.Name] = strVal;
                    }
                }

            }


            return jRoot;
        }

        /// <summary>
        /// Returns an empty string rather than null when there is nothing to save.
        /// </summary>
        public string SaveToJson()
        {
            JsonData jRoot = SaveToJsonData();
            if (jRoot == null)
                return string.Empty;
            string json = jRoot.ToJson();

            return json;
        }
        #endregion
        /// <summary>
        /// Static cache shared by all instances: it maps each concrete type's full name to the
        /// dotted member paths of its Param and is filled by GetParamAllProperty.
        /// </summary>
        static Dictionary<string, List<string>> m_dictParamProperty = new Dictionary<string, List<string>>();
        /// <summary>
        /// Serializes the Param with JsonUtility, reads it back with LitJson and collects every
        /// member path. The result is cached per type only when a Param exists; otherwise an empty
        /// list is returned uncached. Callers receive the cached list itself, so changes to it
        /// affect later calls.
        /// </summary>
        public List<string> GetParamAllProperty()
        {
            string typeName = GetType().FullName;
            List<string> accessStringList;
            if (!m_dictParamProperty.TryGetValue(typeName, out accessStringList))
            {
                accessStringList = new List<string>();

                if (param == null)
                {
                    return accessStringList;
                }

                string jsonStr = JsonUtility.ToJson(param);

                JsonData jRoot = JsonMapper.ToObject(jsonStr);

                GetMemberName(jRoot, string.Empty, ref accessStringList);

                m_dictParamProperty[typeName] = accessStringList;
            }

            return accessStringList;
        }

        /// <summary>
        /// Adds each key as a path, joining nested keys with dots, and recurses into objects;
        /// arrays are listed but not entered. For a Param with a Vector3 field named offset, this
        /// yields offset, offset.x, offset.y and offset.z.
        /// </summary>
        private void GetMemberName(JsonData objData, string strParentName, ref List<string> listMemberName)
        {
            foreach (var item in objData.ObjectList())
            {
                string strNodePath = string.Empty;
                if (string.IsNullOrEmpty(strParentName))
                {
                    strNodePath = item.Key;
                }
                else
                {
                    strNodePath = strParentName + '.' + item.Key;
                }

                JsonData jData = item.Value;
                if (jData.GetJsonType() == JsonType.Object)
                {
                    listMemberName.Add(strNodePath);
                    GetMemberName(jData, strNodePath, ref listMemberName);
                }
                else if (jData.GetJsonType() == JsonType.Array)
                {
                    //有集合不支持读取
                    listMemberName.Add(strNodePath);
                }
                else
                {
                    listMemberName.Add(strNodePath);
                    continue;
                }
            }
        }


        /// <summary>
        /// Caps ActionSpeedValue at 20 and replaces zero or negative values with 1, e.g. 35 gives
        /// 20, 0 gives 1 and 2.5 stays 2.5.
        /// </summary>
        protected float GetTotalPlayTime()
        {
            float totalPlayTime = ActionSpeedValue > 20f ? 20f : ActionSpeedValue;

            if (totalPlayTime <= 0)
            {
                totalPlayTime = 1;
            }
            return totalPlayTime;
        }
    }
}
