/*
 * Sets up characters and plays their animations. CharacterAnimationData loads a table of
 * per-character animation GUIDs from an ini file, and can merge an online object store response
 * into it. CharacterEx uses that table to set a default idle clip and to pick entrance, talk, exit
 * and idle clips. It sends playback either to the CharacterAnimOnline component, which runs clips
 * through an AnimationBlender and times repeats from a measured first pass, or to
 * CharacterAnimationManager with a CharacterAnimationBehaviour. Lookups need the table loaded, so
 * CharacterEx waits for the load event when it is not yet there.
 */
namespace AIAssistant
{
    using System.Collections.Generic;

    using CharacterComponent;

    using Common;

    using Newtonsoft.Json.Linq;

    using UnityEngine;

    using AIWebComponent;

    using UniRx;


    using System;

    /// <summary>
    /// Holds, for the whole process, the text and animation names used when a character enters or
    /// leaves. It is created lazily under a lock so that concurrent first reads share one instance.
    /// </summary>
    public class CharacterAllConfig
    {
        private static CharacterAllConfig _instance;

        public static CharacterAllConfig Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists, and
                // the inner test stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterAllConfig();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// The speech defaults come from StrConfig text; the two animation names start empty until
        /// a caller sets them.
        /// </summary>
        private string _Character_Entrance_Speek = StrConfig.Txt_CharacterSwitch_Greet;
        private string _Character_Entrance_Animation = "";
        private string _Character_Exeunt_Speek = StrConfig.Txt_Hide;
        private string _Character_Exeunt_Animation = "";
        private CharacterAllConfig()
        {
        }

        public string CharacterEntranceSpeek
        {
            get
            {
                return _Character_Entrance_Speek;
            }
            set
            {
                _Character_Entrance_Speek = value;
            }
        }

        public string CharacterEntranceAnimation
        {
            get
            {
                return _Character_Entrance_Animation;
            }
            set
            {
                _Character_Entrance_Animation = value;
            }
        }

        public string CharacterExeuntSpeek
        {
            get
            {
                return _Character_Exeunt_Speek;
            }
            set
            {
                _Character_Exeunt_Speek = value;
            }
        }

        public string CharacterExeuntAnimation
        {
            get
            {
                return _Character_Exeunt_Animation;
            }
            set
            {
                _Character_Exeunt_Animation = value;
            }
        }

        private static object _locker = new object();
    }
    
    /// <summary>
    /// Describes one animation entry; the four-argument constructor leaves id unset, so callers
    /// assign it separately.
    /// </summary>
    public class AnimationDataEx
    {
        public string id;
        public int indexInType;
        public string type;
        public string name;
        public string alias;

        public AnimationDataEx(int indexInType, string type, string name, string alias)
        {
            this.indexInType = indexInType;
            this.type = type;
            this.name = name;
            this.alias = alias;
        }

        public AnimationDataEx()
        {
        }

    }

    /// <summary>
    /// Singleton table of animation GUIDs. The outer key is a character key (CharacterEx tries its
    /// Url first, then its numeric ID), the inner key is an animation type such as Idle or Talk,
    /// and the value is the GUID handed to the blender.
    /// </summary>
    public class CharacterAnimationData
    {
        private static CharacterAnimationData _instance;

        /// <summary>
        /// Raised after Initialize stores the loaded table; CharacterEx subscribes here when it is
        /// built before the table exists.
        /// </summary>
        public System.Action onAnimationIniLoadComplete;
        public static CharacterAnimationData Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterAnimationData();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Component and object ids written into the shared ObjectStoreManager before each online
        /// request.
        /// </summary>
        string strObjectStoreComponentId = "6";
        string strObjectStoreObjectId = "role_action";

        private CharacterAnimationData()
        { }


        /// <summary>
        /// Stays null until the Initialize callback runs, which is how callers tell whether the
        /// table is ready.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> _dtCtAni;
        public Dictionary<string, Dictionary<string, string>> DtAnimation
        {
            get { return _dtCtAni; }
        }

        /// <summary>
        /// Loading is asynchronous: the table is assigned inside the callback, and the completion
        /// event fires only after that, so handlers see the new data.
        /// </summary>
        public void Initialize()
        {
            IniManager.GetIniParam(StrConfig.PATH_CharacterAnimation, (Dictionary<string, Dictionary<string, string>> dtParam) => {
                _dtCtAni = dtParam;
                if (onAnimationIniLoadComplete != null)
                {
                    onAnimationIniLoadComplete();
                }
            });
        }

        public void Release()
        {
            // Empties the dictionary but keeps the reference, so DtAnimation stays non-null after
            // Release and CharacterEx will not wait for another load.
            _dtCtAni.Clear(); 
        }

        /// <summary>
        /// The manager is shared, so its ids are overwritten just before subscribing and sending;
        /// the response arrives through OnGetMessage.
        /// </summary>
        public void DoOnlineDataRequest()
        {
            ObjectStoreManager.Instance._ComponentId = strObjectStoreComponentId;
            ObjectStoreManager.Instance._ObjectId = strObjectStoreObjectId;
            ObjectStoreManager.Instance.onGetMessage += OnGetMessage;
            ObjectStoreManager.Instance.DoRequest();
        }

        /// <summary>
        /// Merges the online response into the same table Initialize filled, so it should run only
        /// after that load has delivered the table.
        /// </summary>
        public void OnGetMessage(string strJson)
        {
            ParseParamByObjectStore(strJson, ref _dtCtAni);
        }

        /// <summary>
        /// Expects an object with a non-empty "count" (only checked for presence) and an "items"
        /// array of {key, value} entries. Each value is a loose brace-wrapped list of name:guid
        /// pairs, merged into the entry for key and overwriting names that already exist.
        /// </summary>
        private void ParseParamByObjectStore(string strJson,ref Dictionary<string, Dictionary<string, string>> dtParm)
        {
            if (string.IsNullOrEmpty(strJson))
                return;

            JObject o;
            if (JsonHelperUtility.LoadJsonFromString(strJson, out o))
            {
                //count, key, value
                //count
                string strCount = JsonHelperUtility.GetJObjStrValByKey(o, "count");
                if (string.IsNullOrEmpty(strCount))
                    return;

                JArray ja_items = JsonHelperUtility.GetJArrayByKey(o, "items");
                if (ja_items == null)
                    return;

                //items
                foreach (var item in ja_items)
                {
                    // An item with no "key" leaves dtData null, so its pairs are parsed but
                    // dropped.
                    string strKey = "";
                    string strValue;
                    JToken jt;
                    Dictionary<string, string> dtData = null;
                    //key
                    jt = item["key"];
                    if (jt != null)
                    {
                        strKey = jt.ToString();
                        if (string.IsNullOrEmpty(strKey))
                        {
                            continue;
                        }

                        // A new key gets an empty inner table; an existing one is reused, so
                        // online pairs add to or replace the ini values.
                        if (!dtParm.ContainsKey(strKey))
                        {
                            Dictionary<string, string> dtNew = new Dictionary<string, string>();
                            dtParm.Add(strKey, dtNew);
                        }
                        dtData = dtParm[strKey];
                    }

                    //value
                    jt = item["value"];
                    if (jt != null)
                    {
                        strValue = jt.ToString();
                        if (string.IsNullOrEmpty(strValue))
                        {
                            continue;
                        }

                        //value pro
                        strValue = strValue.Trim(new char[] { '{' });
                        strValue = strValue.Trim(new char[] { '}' });

                        strValue = strValue.Trim(new char[] { ' ' });
                        strValue = strValue.Trim();
                        strValue = strValue.Replace("\r", "");
                        strValue = strValue.Replace("\t", "");
                        strValue = strValue.Replace("\"", "");
                        strValue = strValue.Replace(" ", "");

                        string[] ps = strValue.Split(',');
                        foreach (var it in ps)
                        {
                            if (string.IsNullOrEmpty(it))
                            {
                                continue;
                            }
                            // A pair must split into exactly two parts; text with no colon, or
                            // with an extra one such as a:b:c, is skipped.
                            string[] pd = it.Split(':');
                            if (pd.Length == 2)
                            {
                                string strPKey = pd[0];
                                string strPValue = pd[1];
                                if (dtData == null)
                                    continue;
                                if (dtData.ContainsKey(strPKey))
                                {
                                    dtData[strPKey] = strPValue;
                                }
                                else
                                {
                                    dtData.Add(strPKey, strPValue);
                                }
                            }
                        }
                    }
                }

            }


        }

        private static object _locker = new object();
    }

    /// <summary>
    /// MonoBehaviour that drives body animations through an AnimationBlender and facial (morph)
    /// clips through an override slot on the Animator; the body-animation calls are gated on
    /// useBlender.
    /// </summary>
    public class CharacterAnimOnline : MonoBehaviour
    {
        /// <summary>
        /// Read once from the launch parameters when the component is created. When it is false,
        /// Awake builds no blender and the body play methods do nothing.
        /// </summary>
        public bool useBlender = AIAssistantManager.Instance.LaunchParams.useBlender;

        private Animator animator = null;
        private string defaultAnimGUID;
        public bool IsDefaultSet = false;
        private AnimationBlender animBlender = null;
        private string defaultAnimTag = "idle";

        /// <summary>
        /// Per-frame subscription that watches a morph clip finish; it is kept so a newer clip can
        /// cancel the previous watch.
        /// </summary>
        private IDisposable trackTask = null;


        /// <summary>
        /// The GUID is stored even when no blender exists yet, but it is forwarded only to a
        /// blender that is already present.
        /// </summary>
        public void SetDefaultAnimGuid(string strDefAnimGuid)
        {
            this.defaultAnimGUID = strDefAnimGuid;
            if (useBlender)
            {
                if(animBlender != null)
                    animBlender.SetDefaultAnimation(strDefAnimGuid);
            }
        }



        public void SetAnimationBlender(AnimationBlender blender)
        {
            this.animBlender = blender;
        }

        /// <summary>
        /// Passes the character URL to the blender's own initialization; skipped when blending is
        /// off or no blender is set.
        /// </summary>
        public void Initialize(string strCharacterUrl)
        {

            if (useBlender && animBlender != null)
            {
                animBlender.Initialize(strCharacterUrl, null);
            }
        }


        /// <summary>
        /// Finds the first Animator on this object or its children and wraps it in a new blender;
        /// SetAnimationBlender can later replace that blender.
        /// </summary>
        void Awake()
        {
            animator = this.GetComponentInChildren<Animator>();
            if (useBlender)
            {
                animBlender = new AnimationBlender(animator);
            }
        }


        /// <summary>
        /// Re-reads the Animator, for example after the model under this object has changed, and
        /// points the existing blender at it.
        /// </summary>
        public void SetAnimator()
        {
            animator = this.GetComponentInChildren<Animator>();
            if (useBlender)
            {
                animBlender.SetAnimator(animator);
            }
            
        }

        /// <summary>
        /// Lets the blender advance its tracking every frame; this runs whenever a blender exists,
        /// whatever useBlender says.
        /// </summary>
        void Update()
        {
            if (animBlender != null)
            {
                animBlender.TrackAnim();
            }
        }

        public void Pause()
        {
            if (useBlender)
            {
                animBlender.Pause();
            }
        }

        public void UnPause()
        {
            if (useBlender)
            {
                animBlender.UnPause();
            }
        }

        public void Reset()
        {
            if (useBlender)
            {
                animBlender.ResetCount();
            }
        }


        /// <summary>
        /// Plays guid nPlayCount times through the blender, which reports the end through onEnd. It
        /// only logs when blending is on but no blender exists.
        /// </summary>
        public void PlayBodyAnim(string tag, string guid, int nPlayCount = 1, Action<AnimationEndType> onEnd = null, Action<string> error = null)
        {

            if (useBlender)
            {
                if (animBlender != null)
                {
                    animBlender.Play(guid, nPlayCount, onEnd);
                }
                else
                {
                    Debug.LogError("CharacterAnimOnline PlayBodyAnim animBlender is null!");
                }
            }
        }

        /// <summary>
        /// Fills fPlayDuration seconds by playing the clip once, timing that pass, then repeating
        /// it. Example: a 10 s duration with a 3 s first pass leaves 7 s, and 7/3 = 2.33 gives 3
        /// more plays with bCelling (about 12 s in total) or 2 with floor (about 9 s). With floor
        /// and a 4 s duration the result is 0, so onEnd fires at once. A duration of 0, or one
        /// shorter than the first pass, ends after that pass.
        /// </summary>
        public void PlayBodyAnimTalk(string tag, string guid, float fPlayDuration = 0, Action<AnimationEndType> onEnd = null, Action<string> error = null, bool bCelling = true)
        {

            if (useBlender)
            {
                if (animBlender != null)
                {
                    // Real time since startup is used, so the measured length does not depend on
                    // Time.timeScale.
                    float fTime = Time.realtimeSinceStartup;
                    animBlender.Play(guid, 1, (AnimationEndType endType) => {
                        if (endType == AnimationEndType.complete)//得到初始动画播放时间，确定循环次数
                        {
                            // fTime now holds the measured length of one pass, used both to get
                            // the remaining time and as the divisor.
                            fTime = Time.realtimeSinceStartup - fTime;
                            if (fPlayDuration > fTime)
                            {
                                int nRecycle = 0;
                                if (bCelling)
                                {
                                    nRecycle = Mathf.CeilToInt((fPlayDuration - fTime) / fTime);
                                }
                                else
                                {
                                    nRecycle = Mathf.FloorToInt((fPlayDuration - fTime) / fTime);
                                    if (nRecycle == 0)
                                    {
                                        if (onEnd != null)
                                        {
                                            onEnd(endType);
                                        }
                                        return;
                                    }
                                }
                                // The repeat plays go through PlayBodyAnim, so the blender reports
                                // onEnd after the last of them.
                                PlayBodyAnim(tag, guid, nRecycle, onEnd);

                            }
                            else
                            {
                                if (onEnd != null)
                                {
                                    onEnd(endType);
                                }
                            }
                        }
                    });

                }
                else
                {
                    Debug.LogError("CharacterAnimOnline PlayBodyAnim animBlender is null!");
                }
            }



        }

        /// <summary>
        /// Plays the entrance clip once, then hands the rest of fPlayDuration to PlayBodyAnimTalk
        /// with talkGuid. Example: an 8 s duration and a 2 s entrance leave 6 s of talk. An
        /// entrance that runs past the duration, or ends other than complete, calls onEnd directly.
        /// </summary>
        public void PlayBodyAnimEntrance(string tag, string guid, string talkGuid, float fPlayDuration = 0, Action<AnimationEndType> onEnd = null, Action<string> error = null) {

            
            if (useBlender)
            {
                if (animBlender != null)
                {
                    float fTime = Time.realtimeSinceStartup;
                    animBlender.Play(guid, 1, (AnimationEndType endType) => {
                        if (endType == AnimationEndType.complete)//得到初始动画播放时间，确定循环次数
                        {
                            fTime = Time.realtimeSinceStartup - fTime;
                            if (fPlayDuration > fTime)
                            {
                                float fNewPlayDuration = fPlayDuration - fTime;
                                PlayBodyAnimTalk(talkGuid, talkGuid, fNewPlayDuration, onEnd, null);

                            }
                            else
                            {
                                if (onEnd != null)
                                {
                                    onEnd(endType);
                                }
                            }
                        }
                        else
                        {
                            if (onEnd != null)
                            {
                                onEnd(endType);
                            }
                        }
                    });

                }
                else
                {
                    Debug.LogError("CharacterAnimOnline PlayBodyAnim animBlender is null!");
                }
            }
           
        }

        /// <summary>
        /// Reverses the entrance order: talk first for fPlayDuration with floor rounding, so it
        /// does not run past the duration, then the exit clip once, whose end reaches onEnd. The
        /// exit clip starts only when the talk phase ends complete.
        /// </summary>
        public void PlayBodyAnimExeunt(string tag, string guid, string talkGuid, float fPlayDuration = 0, Action<AnimationEndType> onEnd = null, Action<string> error = null) {

            PlayBodyAnimTalk(talkGuid, talkGuid, fPlayDuration, (AnimationEndType animType) => {
                if (useBlender)
                {
                    if (animBlender != null)
                    {
                        if (animType == AnimationEndType.complete)
                        {
                            animBlender.Play(guid, 1, onEnd);
                        }
                    }
                    else
                    {
                        Debug.LogError("CharacterAnimOnline PlayBodyAnim animBlender is null!");
                    }
                }
            },null, false);
        }


        /// <summary>
        /// Works in two asynchronous steps: fetch the asset file for guid to a local path, then
        /// load it as an AnimationClip. callback receives the clip before it plays. A failure at
        /// either step is only logged, so onEnd is not called then.
        /// </summary>
        public void PlayMorphAnim(string guid, Action<AnimationClip> callback, Action<AnimationEndType> onEnd = null, Action<string> error = null) {

            Action<string> load = (path) =>
            {
                GarreLor.ResFactory.Instance.LoadResByPath(GarreLor.LoaderResType.Animation, path, (GarreLor.ResLoaderData data) => {
                    if (string.IsNullOrEmpty(data.errorMsg))
                    {
                        AnimationClip ac = data.Get() as AnimationClip;
                        if (callback != null)
                        {
                            callback.Invoke(ac);
                        }
                        PlayMorphAnim(ac, onEnd);
                    }
                    else
                    {
                        Debug.LogError(data.errorMsg + "--- load clip: " + guid);
                    }
                }, null, false);
            };

            GarreLor.ResFactory.Instance.GetAssetFile(guid, (GarreLor.DownloadData fileInfo) =>
            {
                if (string.IsNullOrEmpty(fileInfo.Error))
                {
                    load(fileInfo.LocalPath);
                }
                else
                {
                    Debug.LogError(fileInfo.Error + "--- download clip: " + guid);
                }
            }, null, false, "");

        }

        /// <summary>
        /// Swaps the clip into the override slot named "Character2.0CommonAnim"; the runtime
        /// controller must be an AnimatorOverrideController or the call returns after logging.
        /// </summary>
        private void PlayMorphAnim(AnimationClip animClip, Action<AnimationEndType> callback)
        {
            AnimatorOverrideController aniController = (animator.runtimeAnimatorController as AnimatorOverrideController);
            if (aniController == null)
            {
                Debug.LogError("animatorcontroller is not overrideController.");
                return;
            }
            // The controller is detached before the slot changes and reattached after it.
            animator.runtimeAnimatorController = null;
            aniController["Character2.0CommonAnim"] = animClip;
            animator.runtimeAnimatorController = aniController;

            // Disposing the earlier watch means a morph clip replaced before it finishes never
            // reports its end.
            if (trackTask != null) { trackTask.Dispose(); }
            trackTask = Observable.EveryUpdate().Subscribe(_ =>
            {
                // normalizedTime on layer 0 reaches 1 once the current state has played through.
                // The callback then fires a single time and the subscription ends itself.
                if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
                {
                    if (callback != null)
                    {
                        callback(AnimationEndType.complete);
                    }
                    if (trackTask != null) { trackTask.Dispose(); }
                }
            });
        }
    }

    /// <summary>
    /// Plain holder for a character choice (GUID, name, sex, plugin type) with getter and setter
    /// pairs and no checks.
    /// </summary>
    public class CharacterSwitchData
    {
        protected string strGuid;
        protected int nPluginType;
        protected int nSex;
        protected string strName;

        public void SetGuid(string strSetGuid)
        {
            strGuid = strSetGuid;
        }
        public string GetGuid()
        {
            return strGuid;
        }

        public void SetName(string strSetName)
        {
            strName = strSetName;
        }
        public string GetName()
        {
            return strName;
        }

        public void SetSex(int nSetSex)
        {
            nSex = nSetSex;
        }

        public int GetSex()
        {
            return nSex;
        }

        public void SetPluginType(int nSetPluginType)
        {
            nPluginType = nSetPluginType;
        }

        public int GetPluginType()
        {
            return nPluginType;
        }


    }

    public class CharacterDataEx : CharacterData
    {
        public int ID;
        public string Name;
        public string MultiLan;
        public int VoiceType;
        public int Sex;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public Vector3 ColiderCenter;
        public Vector3 ColiderSize;
        public string AnimatorName;
        public bool enablePostProcessing;

        /// <summary>
        /// Copies each listed field from dataCharacter into this instance, including the base Url
        /// and CharacterPluginType; Vector3 and Quaternion are structs, so they are copied by
        /// value.
        /// </summary>
        public void Clone(CharacterDataEx dataCharacter) {
            ID = dataCharacter.ID;
            Name = dataCharacter.Name;
            MultiLan = dataCharacter.MultiLan;
            VoiceType = dataCharacter.VoiceType;
            Sex = dataCharacter.Sex;
            Position = dataCharacter.Position;
            Rotation = dataCharacter.Rotation;
            Scale = dataCharacter.Scale;
            ColiderCenter = dataCharacter.ColiderCenter;
            ColiderSize = dataCharacter.ColiderSize;
            AnimatorName = dataCharacter.AnimatorName;

            Url = dataCharacter.Url;

            CharacterPluginType = dataCharacter.CharacterPluginType;
            enablePostProcessing = dataCharacter.enablePostProcessing;
        }
    }

    /// <summary>
    /// Character wrapper that picks animations either from the per-character ini table through
    /// CharacterAnimOnline or through CharacterAnimationManager and a CharacterAnimationBehaviour.
    /// </summary>
    public class CharacterEx : Character
    {
        private CharacterDataEx _characterData;
        private CharacterAnimationBehaviour _animBehaviour;
        private CharacterAnimOnline _characterAnimOnline = null;

        
        public CharacterAnimOnline CharacterAnimOnline
        {
            get { return _characterAnimOnline; }
        }

        /// <summary>
        /// Fallback GUIDs by sex: the idle ones feed SetDefaultAnimGuidBySex, the others
        /// GetSpecialDefaultAnimGuidBySex.
        /// </summary>
        private string _strMaleDefIdleAnimGuid = "d78260a2-19e2-49bb-b6e0-77ef325a8043";
        private string _strMaleDefEntranceAnimGuid = "e1270ad7-4cd5-45ec-b253-47c8a7bebabd";
        private string _strMaleDefExeuntAnimGuid = "4203dc7a-dbf2-4323-b617-06045eeac164";
        private string _strMaleDefSpeekAnimGuid = "ee4c7128-a3e0-477d-ba5e-db6d2993ec3c";

        private string _strFemalDefIdleAnimGuid = "cca511d4-7682-4f1a-991f-b2f5aa3652d1";
        private string _strFemalDefEntranceAnimGuid = "3e960f90-1bf3-48b4-8f09-bc570f52eff6";
        private string _strFemalDefExeuntAnimGuid = "94e2b8ba-d47d-4f4f-9c24-86c4c258a3e8";
        private string _strFemaleDefSpeekAnimGuid = "dc3dc94e-41fa-485b-b5e5-71f43d995cdb";
        /// <summary>
        /// Key under which the ini table stores the idle animation GUID.
        /// </summary>
        private string idleName = "Idle";

        private bool _beShown = true;

        /// <summary>
        /// Reuses a CharacterAnimOnline already on obj or adds one, then looks up the default idle
        /// clip with the data's Url, falling back to its ID.
        /// </summary>
        public CharacterEx(CharacterDataEx data, GameObject obj) : base (data, obj)
        {
            _characterData = data;
            _characterObj = obj;
            _characterAnimOnline = obj.GetComponent<CharacterAnimOnline>();
            if (_characterAnimOnline == null) {
                _characterAnimOnline = obj.AddComponent<CharacterAnimOnline>();
            }
            SetDefaultAnimGuidByIni(data.Url, data.ID.ToString());
        }

        /// <summary>
        /// The Url entry wins over the ID entry even when it has no Idle value; in that case no
        /// default is set and the ID entry is not checked.
        /// </summary>
        public void SetDefaultAnimGuidByIni_GetConfig(string strUid, string strBaseId) {
            var data = CharacterAnimationData.Instance.DtAnimation;
            if (data != null)
            {
                Dictionary<string, string> dtValue = null;
                if (data.ContainsKey(strUid))
                {
                    dtValue = data[strUid];
                }
                else if (data.ContainsKey(strBaseId))
                {
                    dtValue = data[strBaseId];
                }

                if (dtValue != null)
                {
                    if (dtValue.ContainsKey(idleName))
                    {
                        string strDefIdleAnimGuid = dtValue[idleName];
                        _characterAnimOnline.SetDefaultAnimGuid(strDefIdleAnimGuid);
                    }
                }
            }
        }
        /// <summary>
        /// When the table is not loaded yet, the lookup is deferred to the load-complete event; the
        /// handler stays subscribed on the shared singleton.
        /// </summary>
        public void SetDefaultAnimGuidByIni(string strUid, string strBaseId) {
            if (CharacterAnimationData.Instance.DtAnimation != null)
            {
                SetDefaultAnimGuidByIni_GetConfig(strUid, strBaseId);
            }
            else {
                CharacterAnimationData.Instance.onAnimationIniLoadComplete += () => {
                    SetDefaultAnimGuidByIni_GetConfig(strUid, strBaseId); };
            }

        }

        /// <summary>
        /// 1 selects the male idle, 2 the female idle, and any other value falls back to male.
        /// </summary>
        public void SetDefaultAnimGuidBySex(int nSex) {
            if (_characterAnimOnline == null) return;
            string strDefIdleAnimGuid = "";
            switch (nSex) {
                case 1:
                    strDefIdleAnimGuid = _strMaleDefIdleAnimGuid;
                    break;
                case 2:
                    strDefIdleAnimGuid = _strFemalDefIdleAnimGuid;
                    break;
                default:
                    strDefIdleAnimGuid = _strMaleDefIdleAnimGuid;
                    break;
            }
            _characterAnimOnline.SetDefaultAnimGuid(strDefIdleAnimGuid);
        }



        /// <summary>
        /// Builds a new wrapper over the same data object and GameObject, and returns null unless
        /// the source has CharacterDataEx data. The constructor reuses the CharacterAnimOnline
        /// already on that object.
        /// </summary>
        public static CharacterEx Clone(Character character)
        {
            CharacterEx characterEx = null;
            if (character != null && character.Data is CharacterDataEx)
            {
                characterEx = new CharacterEx(character.Data as CharacterDataEx, character.CharacterObj);
            }
            return characterEx;
        }

        public CharacterDataEx DataEx
        {
            get { return _characterData; }
        }

        public CharacterAnimationBehaviour AnimBehaviour
        {
            get { return _animBehaviour; }
            set { this._animBehaviour = value; }
        }

        public bool BeShown
        {
            get
            {
                return _beShown;
            }
        }

        /// <summary>
        /// nSpecialType 0 is entrance, 1 is exit and 2 is talk; an unknown sex or type returns an
        /// empty string.
        /// </summary>
        public string GetSpecialDefaultAnimGuidBySex(int nSex, int nSpecialType) {
            string strDefAnimGuid = "";
            switch (nSex)
            {
                case 1:
                    if (nSpecialType == 0)
                        strDefAnimGuid = _strMaleDefEntranceAnimGuid;
                    else if (nSpecialType == 1)
                        strDefAnimGuid = _strMaleDefExeuntAnimGuid;
                    else if (nSpecialType == 2)
                        strDefAnimGuid = _strMaleDefSpeekAnimGuid;
                    break;
                case 2:
                    if (nSpecialType == 0)
                        strDefAnimGuid = _strFemalDefEntranceAnimGuid;
                    else if (nSpecialType == 1)
                        strDefAnimGuid = _strFemalDefExeuntAnimGuid;
                    else if (nSpecialType == 2)
                        strDefAnimGuid = _strFemaleDefSpeekAnimGuid;
                    break;
            }
            return strDefAnimGuid;
        }

        /// <summary>
        /// Returns true whenever type is entrance, exit or talk, even when the sex has no GUID and
        /// nothing plays.
        /// </summary>
        public bool PlayAnimationSpecial(string type, string idx = "0", int loopTime = 0, Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null) {
            if (_characterAnimOnline == null) return false;
            if (_characterData == null) return false;

            bool isSpecial = false;
            string strDefAnimGuid = "";
            if (type == AnimationUtility.AnimType_Entrance)
            {
                strDefAnimGuid = GetSpecialDefaultAnimGuidBySex(_characterData.Sex, 0);
                isSpecial = true;
            }
            else if (type == AnimationUtility.AnimType_Exeunt)
            {
                strDefAnimGuid = GetSpecialDefaultAnimGuidBySex(_characterData.Sex, 1);
                isSpecial = true;
            }
            else if (type == AnimationUtility.AnimType_Talk)
            {
                strDefAnimGuid = GetSpecialDefaultAnimGuidBySex(_characterData.Sex, 2);
                isSpecial = true;
            }

            // Each special clip plays once here, whatever loopTime says.
            if (isSpecial && !string.IsNullOrEmpty(strDefAnimGuid))
            {
                _characterAnimOnline.PlayBodyAnim(strDefAnimGuid, strDefAnimGuid, 1, onEnd, error);
            }

            return isSpecial;
        }

        /// <summary>
        /// Looks up strUid, then strBaseId, in the ini table and plays the GUID stored under type.
        /// It returns false when the table or entry is missing, which lets PlayAnimation report
        /// completion itself, and true when type exists even if its GUID is empty.
        /// </summary>
        public bool PlayAnimationSpecialByIni(string strUid, string strBaseId, string type, string idx = "0", int loopTime = 0, float loopDuration = 0f, Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null, bool force = false) {
            if (_characterAnimOnline == null) return false;
            if (_characterData == null) return false;

            var data = CharacterAnimationData.Instance.DtAnimation;
            if (data == null) return false;
            bool isSpecial = false;
            string strAnimGuid = "";
            Dictionary<string, string> dtValue = null;
            if (data.ContainsKey(strUid))
            {
                dtValue = data[strUid];
            }
            else if (data.ContainsKey(strBaseId))
            {
                dtValue = data[strBaseId];
            }
            if (dtValue != null)
            {
                if (dtValue.ContainsKey(type))
                {
                    strAnimGuid = dtValue[type];
                    isSpecial = true;
                }
            }
            if (isSpecial && !string.IsNullOrEmpty(strAnimGuid))
            {
                // Talk fills loopDuration seconds. Entrance and exit pair the clip with the
                // entry's Talk GUID (empty if absent), unless force plays the clip alone once.
                // Idle passes -1 as the play count, and other types use loopTime.
                if (type == AnimationUtility.AnimType_Talk)
                {
                    _characterAnimOnline.PlayBodyAnimTalk(strAnimGuid, strAnimGuid, loopDuration, onEnd, error);
                }
                else if (type == AnimationUtility.AnimType_Entrance)
                {
                    string strTalkGuid = "";
                    if (dtValue != null)
                    {
                        if (dtValue.ContainsKey(AnimationUtility.AnimType_Talk))
                        {
                            strTalkGuid = dtValue[AnimationUtility.AnimType_Talk];
                        }

                    }
                    if (force)
                    {
                        _characterAnimOnline.PlayBodyAnim(strAnimGuid, strAnimGuid, 1, onEnd, error);
                    }
                    else {
                        _characterAnimOnline.PlayBodyAnimEntrance(strAnimGuid, strAnimGuid, strTalkGuid, loopDuration, onEnd, error);
                    }
                }
                else if (type == AnimationUtility.AnimType_Exeunt)
                {
                    string strTalkGuid = "";
                    if (dtValue != null)
                    {
                        if (dtValue.ContainsKey(AnimationUtility.AnimType_Talk))
                        {
                            strTalkGuid = dtValue[AnimationUtility.AnimType_Talk];
                        }

                    }
                    if (force)
                    {
                        _characterAnimOnline.PlayBodyAnim(strAnimGuid, strAnimGuid, 1, onEnd, error);
                    }
                    else {
                        _characterAnimOnline.PlayBodyAnimExeunt(strAnimGuid, strAnimGuid, strTalkGuid, loopDuration, onEnd, error);
                    }

                }
                else if (type == AnimationUtility.AnimType_Idle)
                {
                    _characterAnimOnline.PlayBodyAnim(strAnimGuid, strAnimGuid, -1, onEnd, error);
                }
                else
                {
                    _characterAnimOnline.PlayBodyAnim(strAnimGuid, strAnimGuid, loopTime, onEnd, error);
                }
                
               
            }

            return isSpecial;
        }

        public void StopAnimation(string type) {
            if (type == StrConfig.Character_Animation_Extend)
            {
                if (_characterAnimOnline != null) { }
            }
        }

        /// <summary>
        /// Returns the length in seconds of the first controller clip whose name equals clip, or 0
        /// when the animator, controller, name or a match is missing.
        /// </summary>
        public static float GetClipLength(Animator animator, string clip)
        {
            if (null == animator || string.IsNullOrEmpty(clip) || null == animator.runtimeAnimatorController) return 0;
            var ac = animator.runtimeAnimatorController;// 动画控制器
            var tAnies = ac.animationClips;// 动画
            if (null == tAnies || tAnies.Length == 0) return 0;
            foreach (var tAnim in tAnies)
            {
                if (null != tAnim && tAnim.name == clip) return tAnim.length;
            }
            return 0;
        }

        /// <summary>
        /// The null-conditional calls make these no-ops when no CharacterAnimOnline exists.
        /// </summary>
        public void PauseAnimation() {
            _characterAnimOnline?.Pause();
        }

        public void UnPauseAnimation() {
            _characterAnimOnline?.UnPause();
        }

        /// <summary>
        /// Takes one of three routes. The extend type treats idx as a GUID and plays it once.
        /// Characters of the plugin type checked below, except the one excluded Url, use the ini
        /// table. All others use CharacterAnimationManager with the behaviour component.
        /// </summary>
        public void PlayAnimation(string type, string idx = "0", int loopTime = 1, float loopDuration = 0, Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error =null, bool force=false)
        {
            if (type == StrConfig.Character_Animation_Extend) {
                if (_characterAnimOnline != null)
                    _characterAnimOnline.PlayBodyAnim(idx, idx, 1, onEnd, error);
                return;
            }

            // On this route onEnd is invoked with complete at once when the ini table has no
            // entry, so callers waiting for the end still go on.
            if (_characterData.CharacterPluginType == CharacterPluginEnum.NeteaseVCloudPlugin && !_characterData.Url.Equals("60b10226-6ad4-4c42-87fd-0476426782b8")) {

                bool flag_special = PlayAnimationSpecialByIni(_characterData.Url, _characterData.ID.ToString(), type, idx, loopTime, loopDuration, onStart, onEnd, error, force);
                
                if (flag_special)
                {
                    return;
                }
                else {
                    if (onEnd != null) {
                        onEnd(AnimationEndType.complete);
                    }
                    return;
                }
                
            }

            if (_animBehaviour != null)
            {
                string curID = "";
                if (_animBehaviour.CurAnimation != null)
                {
                    curID = _animBehaviour.CurAnimation.ID;
                }
                string animationID = CharacterAnimationManager.Instance.GetAnimationOfType(DataEx.ID.ToString(), type, idx, curID);
                // Entrance without force plays the entrance once, then the talk animation for
                // loopTime plays. onEnd is attached only to the talk step, so an entrance that
                // ends other than complete never reaches onEnd.
                if (type.Equals(AnimationUtility.AnimType_Entrance) && !force)
                {
                    _animBehaviour.PlayAniamtion(animationID, onStart, 1, (AnimationEndType endType) =>
                    {
                        if (endType == AnimationEndType.complete)
                        {
                            string talkAnimationId = CharacterAnimationManager.Instance.GetAnimationOfType(DataEx.ID.ToString(), AnimationUtility.AnimType_Talk, idx, curID);
                            _animBehaviour.PlayAniamtion(talkAnimationId, onStart, loopTime, onEnd, error);
                        }
                    }, error);


                }
                else if (type.Equals(AnimationUtility.AnimType_Exeunt) && !force)
                {
                    // Exit without force plays only the talk animation, with -1 as the loop count,
                    // instead of the animation resolved for exit.
                    string talkAnimationId = CharacterAnimationManager.Instance.GetAnimationOfType(DataEx.ID.ToString(), AnimationUtility.AnimType_Talk, idx, curID);
                    _animBehaviour.PlayAniamtion(talkAnimationId, onStart, -1, onEnd, error);
                }
                else
                {
                    _animBehaviour.PlayAniamtion(animationID, onStart, loopTime, onEnd, error);
                    
                }
            }
            else
            {
                DebugLog.Error("CharacterEx :: PlayAnimation : animationBehaviour is null!");
            }
        }

        /// <summary>
        /// Only the extend type does anything: idx is the GUID of a morph clip, and the clip
        /// callback is empty, so the clip just plays.
        /// </summary>
        public void PlayExpression(string type, string idx = "0", Action onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null)
        {
            if (type == StrConfig.Character_Animation_Extend)
            {
                if (_characterAnimOnline != null)
                    _characterAnimOnline.PlayMorphAnim(idx, (AnimationClip ac) => {

                    }, onEnd, error);
            }
           
        }

        
        /// <summary>
        /// The list comes from CharacterAnimationManager, keyed by the character ID as a string.
        /// </summary>
        public List<AnimationDataEx> GetAnimationInfo()
        {
            return CharacterAnimationManager.Instance.GetAllAnimations(DataEx.ID.ToString());
        }
        
        /// <summary>
        /// GetAnimationID is called with -1, and the chosen animation plays with a loop count of 0.
        /// </summary>
        public void PlayRandomAnimation(Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null)
        {
            if (_animBehaviour != null)
            {
                string animationID = CharacterAnimationManager.Instance.GetAnimationID(DataEx.ID.ToString(), -1);
                _animBehaviour.PlayAniamtion(animationID, onStart, 0, onEnd, error);
            }
            else
            {
                DebugLog.Error("CharacterEx :: PlayAnimation : animationBehaviour is null!");
            }
        }
        

        /// <summary>
        /// BeShown changes only when the GameObject exists, so it keeps matching the object's
        /// active state.
        /// </summary>
        public void SetActive(bool bActive)
        {
            if (_characterObj != null)
            {
                _beShown = bActive;
                _characterObj.SetActive(bActive);
            }
        }

    }
}
