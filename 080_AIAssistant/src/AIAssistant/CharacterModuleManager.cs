/*
 * Lazily created singleton that owns the live characters and the current one, and drives switching
 * and background downloading between them. Initialization waits for settings, then starts
 * CharacterModule and CharacterAnimationManager and raises onCharacterModuleInitComplete. A switch
 * resolves the target's data by URL, falling back to a template chosen by plugin type and sex. It
 * then reuses an instance from _characterDic or generates one through an AnimationBlender, a
 * download and CharacterModuleHelper, hides the other characters and records the target as
 * current. CharacterDownloadManager marks identifiers in flight, so background downloads are not
 * repeated and SwitchCharacter(targetData) ignores an identifier that is still downloading.
 */
using CharacterComponent;
using ND3DPPTCommon;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AIAssistant
{
    public class CharacterModuleManager
    {
        private static CharacterModuleManager _instance;
        private static object _locker = new object();

        private CharacterModuleManager()
        {

        }

        public static CharacterModuleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new CharacterModuleManager();
                        }
                    }
                }
                return _instance;
            }
        }

        //角色初始化完成事件
        public Action<bool> onCharacterModuleInitComplete;
        //角色变化事件 参数(目标角色EX 切换后角色EX 切换前角色EX)
        public event UnityEngine.Events.UnityAction<CharacterEx, CharacterDataEx, CharacterEx> onCharacterSwitchBegin;
        //角色切换事件 参数(目标角色EX 切换前角色EX)
        public event UnityEngine.Events.UnityAction<CharacterEx, CharacterEx> onCharacterSwitchEnd;
        //角色下载进度事件 
        public event UnityEngine.Events.UnityAction<string, float> onCharacterDownloadProcess;
        //角色下载完成事件(角色唯一标识名（URL）
        public event UnityEngine.Events.UnityAction<string> onCharacterDownloadFinish;

        /// <summary>
        /// Keys are DataEx.Url values, the same identifiers that CharacterSwitchData requests carry
        /// as guids.
        /// </summary>
        public Dictionary<string, CharacterEx> _characterDic = new Dictionary<string, CharacterEx>();
        private string _currentAnimType;//当前播放动作类型
        /// <summary>
        /// Can be null before the first switch and after a failed generation, because the private
        /// SwitchCharacter assigns its target even when it is null.
        /// </summary>
        private CharacterEx _currentCharacter;
        public CharacterEx CurCharacter
        {
            get { return _currentCharacter; }
            set { _currentCharacter = value; }
        }

        /// <summary>
        /// Set to true only by OnCharacterInitComp, whether or not initialization succeeded, and
        /// cleared by Release. It decides whether default-character settings are applied at once or
        /// wait for the init event.
        /// </summary>
        private bool _isCharacaterMoudleInitComplete = false;

        //初始化    
        public void Initialize()
        {
            // If settings are already loaded the character module starts now; otherwise it starts
            // on the settings-loaded event. Either way it never starts before SettingData exists.
            TimerDebugger.Instance.LogTimeSinceStart("CharacterModule Initialize");
            if (ConfigManager.Instance.SettingData != null)
            {
                InitCharacterWhenLoadSettingData();
            }
            else
            {
                ConfigManager.Instance.onSettingDataLoadComplete += InitCharacterWhenLoadSettingData;
            }
        }

        //清理
        public void Release()
        {
            // Releases both modules and forgets the live characters, but leaves _currentCharacter
            // and the local data set as they are.
            CharacterComponent.CharacterModule.Instance.Release();
            CharacterAnimationManager.Instance.Release();
            _isCharacaterMoudleInitComplete = false;
            _characterDic?.Clear();
        }

        //--------------方法---------------
        //根据设置参数初始化角色(仅第一次启动时)
        private void InitCharacterWhenLoadSettingData()
        {
            DebugLog.Info("CharacterModuleManager::InitCharacterWhenLoadSettingData: Init CharacterMoudle begin!");
            // The InitCharacterModule setting is handed to CharacterModule.Initialize, which
            // reports completion to OnCharacterInitComp.
            bool bDownLoadThirdParty = ConfigManager.Instance.SettingData.InitCharacterModule;
            CharacterComponent.CharacterModule.Instance.Initialize(bDownLoadThirdParty, OnCharacterInitComp);
            CharacterAnimationManager.Instance.Initialize();
        }

        /// <summary>
        /// Pending default-character override recorded by SetSwitchParama. The init-complete
        /// handler queued in GetLocalDataAndCreateDefaultCharacter consumes it once.
        /// </summary>
        private bool _isNeedChangeDefSetting = false;
        private string _strChaDefId;
        private string _strChaDefName;
        private string _strChaDefUrl;

        /// <summary>
        /// Acts only when the local data set has not yet been created, so if LocalCharacterDataSet
        /// was read earlier it does nothing. The default character comes from the configured ID.
        /// After module init it is switched to immediately; otherwise a handler is queued on
        /// onCharacterModuleInitComplete. An ID missing from the data set shows nothing.
        /// </summary>
        private void GetLocalDataAndCreateDefaultCharacter()
        {
            if (_localCharacterDataSets == null)
            {
                _localCharacterDataSets = new CharacterDataSet();
                if (_localCharacterDataSets != null)
                {
                    int defaultRoleId = ConfigManager.Instance.SettingData.DefaultCharacterID;
                    string strDefUrl = ConfigManager.Instance.SettingData.DefaultCharacterUrl;
                    string strDefName = ConfigManager.Instance.SettingData.DefaultCharacterName;

                    CharacterDataEx characterItemData = _localCharacterDataSets.GetItem(defaultRoleId);
                    if (characterItemData != null)
                    {
                        // The immediate path uses the item's own URL and name. It ignores both the
                        // SetSwitchParama override and the IsUsedId check that the deferred path
                        // applies.
                        if (_isCharacaterMoudleInitComplete)
                        {
                            TimerDebugger.Instance.LogTimeSinceStart("CharacterModule Start generate character:" + characterItemData.Name);
                            CharacterSwitchData targetCharaterRes = new CharacterSwitchData();
                            targetCharaterRes.SetGuid(characterItemData.Url);
                            targetCharaterRes.SetPluginType((int)characterItemData.CharacterPluginType);
                            targetCharaterRes.SetSex(characterItemData.Sex);
                            targetCharaterRes.SetName(characterItemData.Name);

                            CharacterSwitchData resCharaterRes = new CharacterSwitchData();
                            SwitchCharacter(targetCharaterRes, resCharaterRes, false);
                            
                        }
                        else
                        {
                            // The captured locals are overwritten in this handler, so a
                            // SetSwitchParama call made before init completes replaces the
                            // configured default. The override flag is cleared after one use.
                            onCharacterModuleInitComplete += (bool success) =>
                            {
                                //更新默认角色id
                                if (_isNeedChangeDefSetting)
                                {
                                    int newDefaultRoleId= 0;
                                    if (!string.IsNullOrEmpty(_strChaDefId))
                                    {
                                        // _strChaDefId must be integer text, such as 2001 from
                                        // SetSwitchParama, or int.Parse throws FormatException. An
                                        // ID missing from the data set keeps the old item but
                                        // still adopts the new URL and name.
                                        newDefaultRoleId = int.Parse(_strChaDefId);
                                        defaultRoleId = newDefaultRoleId;
                                        strDefUrl = _strChaDefUrl;
                                        strDefName = _strChaDefName;
                                        CharacterDataEx newCharacterItemData = _localCharacterDataSets.GetItem(defaultRoleId);
                                        if (newCharacterItemData != null)
                                            characterItemData = newCharacterItemData;
                                    }
                                    _isNeedChangeDefSetting = false;
                                }
                                TimerDebugger.Instance.LogTimeSinceStart("CharacterModule Start generate character:" + characterItemData.Name);
                                CharacterSwitchData targetCharaterRes = new CharacterSwitchData();
                                targetCharaterRes.SetPluginType((int)characterItemData.CharacterPluginType);
                                targetCharaterRes.SetSex(characterItemData.Sex);
                                // When CharacterAttributeManager reports the ID as used, the
                                // item's own URL and name are sent. Otherwise the configured or
                                // overridden default URL and name are sent. Plugin type and sex
                                // always come from the item.
                                if (CharacterAttributeManager.Instance.IsUsedId(defaultRoleId))
                                {
                                    targetCharaterRes.SetGuid(characterItemData.Url);
                                    targetCharaterRes.SetName(characterItemData.Name);
                                }
                                else
                                {
                                    targetCharaterRes.SetGuid(strDefUrl);
                                    targetCharaterRes.SetName(strDefName);
                                }
                                CharacterSwitchData resCharaterRes = new CharacterSwitchData();
                                SwitchCharacter(targetCharaterRes, resCharaterRes,false);
                                
                            };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the module initialized even when success is false, then raises
        /// onCharacterModuleInitComplete with the result.
        /// </summary>
        private void OnCharacterInitComp(bool success)
        {
            TimerDebugger.Instance.LogTimeSinceStart("CharacterMoudle :: OnCharacterInitComp : init moudle result is " + success);
            _isCharacaterMoudleInitComplete = true;
            if (onCharacterModuleInitComplete != null)
            {
                onCharacterModuleInitComplete(success);
            }
        }

        /// <summary>
        /// Linear search by GameObject reference over the live characters. Returns null for a null
        /// or unregistered object.
        /// </summary>
        public CharacterEx GetCharacter(GameObject characterObj)
        {
            CharacterEx character = null;
            if (characterObj != null)
            {
                foreach (KeyValuePair<string, CharacterEx> item in _characterDic)
                {
                    if (characterObj == item.Value.CharacterObj)
                    {
                        character = item.Value;
                        break;
                    }
                }
            }
            return character;
        }

        public void RevertCurCharacterFace()
        {
            if (_currentCharacter != null)
            {
            }
        }

        /// <summary>
        /// This and the following play and pause calls are silently ignored while no character is
        /// current.
        /// </summary>
        public void PauseCurrentCharacter()
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.PauseAnimation();
            }
        }

        public void UnPauseCurrentCharacter()
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.UnPauseAnimation();
            }
        }

        public void PlayAnimCurrenCharacter(string type, string idx = "0", int loopTime = 1, float loopDuration = 0, Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null, bool force = false)
        {
            if (_currentCharacter != null)
            {
                _currentAnimType = type;
                _currentCharacter.PlayAnimation(type,idx,loopTime,loopDuration,onStart,onEnd,error,force);
            }
        }

        public void PlayExpressionCurrenCharacter(string type, string idx = "0", Action onStart = null, Action<AnimationEndType> onEnd = null, Action<string> error = null)
        {
            if (_currentCharacter != null)
            {
                _currentCharacter.PlayExpression(type, idx, onStart, onEnd, error);
            }
        }

        /// <summary>
        /// False whenever there is no current character, animation behaviour or current animation.
        /// </summary>
        public bool IsAnimationLoopCurrentCharacter()
        {
            bool isLoop = false;
            if (_currentCharacter != null && _currentCharacter.AnimBehaviour != null)
            {
                if (_currentCharacter.AnimBehaviour.CurAnimation != null)
                {
                    isLoop = _currentCharacter.AnimBehaviour.CurAnimation.IsLoop();
                }
            }
            return isLoop;
        }


        /// <summary>
        /// Affects only registered characters and skips null entries.
        /// </summary>
        public void SetAllCharacterActive(bool bactive)
        {
            foreach (KeyValuePair<string, CharacterEx> item in _characterDic)
            {
                if (item.Value != null)
                {
                    item.Value.SetActive(bactive);
                }
            }
        }

        private CharacterDataSet _localCharacterDataSets;
        /// <summary>
        /// Creates the data set on first read. SwitchCharacter, GetCharacterDataEx and
        /// SwitchCharacterByAppFork use the _localCharacterDataSets field directly, so it must
        /// already have been created here or in GetLocalDataAndCreateDefaultCharacter.
        /// </summary>
        public CharacterDataSet LocalCharacterDataSet
        {
            get
            {
                if (_localCharacterDataSets == null)
                {
                    _localCharacterDataSets = new CharacterDataSet();
                }
                return _localCharacterDataSets;
            }
        }
        /// <summary>
        /// Maps a plugin-type-2 request's sex code, 1 to 6, to the URL key of a template character;
        /// plugin type 2 with sex 3 gives common_character20_cartoon_male. Other plugin types or
        /// codes give an empty string, which callers still look up as a URL.
        /// </summary>
        public string GetCharacterCommonUrl(CharacterSwitchData dataCharacter)
        {
            string strUrl = "";
            int pluginType = dataCharacter.GetPluginType();
            if (pluginType == (int)CharacterPluginEnum.CHARACTERPLUGIN_2)
            {
                if (dataCharacter.GetSex() == 1)
                    strUrl = "common_character20_male";
                else if (dataCharacter.GetSex() == 2)
                    strUrl = "common_character20_female";
                else if (dataCharacter.GetSex() == 3)
                    strUrl = "common_character20_cartoon_male";
                else if (dataCharacter.GetSex() == 4)
                    strUrl = "common_character20_cartoon_female";
                else if (dataCharacter.GetSex() == 5)
                    strUrl = "common_character20_cartoon_midmale";
                else if (dataCharacter.GetSex() == 6)
                    strUrl = "common_character20_cartoon_youngfemale";
            }
            return strUrl;
        }

        //切换角色 top层接口
        public void SwitchCharacter(CharacterSwitchData targetCharacterRes, CharacterSwitchData resCharacterRes,bool bShow = true)
        {
            // Top-level switch. Data is found by target URL. If it is absent, the template from
            // GetCharacterCommonUrl is cloned, given the requested name and URL, and added to the
            // local set so later requests find it directly. Without a template, the method returns
            // without raising any event.
            CharacterEx targetCharacter = null;
            CharacterEx resCharacter = null;
            CharacterDataEx targetCharcterData = null;
            string strGuidTarget = targetCharacterRes.GetGuid();
            string strGuidRes = resCharacterRes.GetGuid();
            // An empty previous identifier, as in a freshly created CharacterSwitchData, leaves
            // resCharacter null.
            if (!string.IsNullOrEmpty(strGuidRes))
            {
                if (!_characterDic.TryGetValue(strGuidRes, out resCharacter))
                {
                }
            }
            targetCharcterData= _localCharacterDataSets.GetCharacterDataByUrl(strGuidTarget);
            if (targetCharcterData == null)
            {
                string strCommonUrl = GetCharacterCommonUrl(targetCharacterRes);
                CharacterDataEx dataEx = _localCharacterDataSets.GetCharacterDataByUrl(strCommonUrl);
                if (dataEx == null)
                {
                    return;
                }
                targetCharcterData = new CharacterDataEx();
                targetCharcterData.Clone(dataEx);
                targetCharcterData.Name = targetCharacterRes.GetName();
                targetCharcterData.Url = strGuidTarget;

                _localCharacterDataSets.AddItem(targetCharcterData);
            }
            
            // onCharacterSwitchBegin receives the existing instance, or null when the target must
            // still be generated, together with its data and the previous character.
            _characterDic.TryGetValue(strGuidTarget, out targetCharacter);            
            
            if (onCharacterSwitchBegin != null)
            {
                onCharacterSwitchBegin(targetCharacter, targetCharcterData, resCharacter);
            }

            if (targetCharacter == null)
            {
                if (targetCharcterData != null)
                {
                    // Generation is asynchronous. On success the download-finish event fires
                    // before the private switch. On failure the private switch runs with a null
                    // target, so the current character becomes null and onCharacterSwitchEnd still
                    // fires.
                    GenerateCharacter(targetCharacterRes, CharacterContainer.Instance.Container, (CharacterEx cha) =>
                    {
                        if (onCharacterDownloadFinish != null)
                        {
                            onCharacterDownloadFinish(targetCharacterRes.GetGuid());
                        }
                        targetCharacter = cha;
                        SwitchCharacter(targetCharacter, resCharacter, bShow);
                    },
                    () =>
                    {
                        SwitchCharacter((CharacterEx)null, resCharacter, bShow);
                    }
                    );
                }
            }
            else
            {
                SwitchCharacter(targetCharacter, resCharacter, bShow);
            }
        }

        //切换角色 具体切换逻辑 1.隐藏其他角色   2.显示目标角色并登记到角色表   
        private void SwitchCharacter(CharacterEx targetCharacter, CharacterEx resCharacter,bool bShow)
        {
            // Hides every registered character except the target, then shows the previous
            // character again only if the target's BeShown was true on entry. The target is
            // registered under its URL, its EditorRole child is reset to the local origin, and it
            // is shown. Whatever the target, including null, it becomes current and
            // onCharacterSwitchEnd is raised.
            if (targetCharacter != null)
            {
                bool beShow = targetCharacter.BeShown;
                
                //1.处理当前角色
                foreach (CharacterEx item in _characterDic.Values)
                {
                    if (item != null&&item!= targetCharacter)
                    {
                        item.SetActive(false);
                    }
                }

                if (resCharacter != null && resCharacter !=targetCharacter)
                {
                    if (beShow)
                    {
                        resCharacter.SetActive(true);
                    }
                    else
                    {
                        resCharacter.SetActive(false);
                    }
                }

                //2.处理目标角色
                if (!_characterDic.ContainsValue(targetCharacter) && !_characterDic.ContainsKey(targetCharacter.DataEx.Url))
                {
                    _characterDic.Add(targetCharacter.DataEx.Url, targetCharacter);
                }

                // After this block the target's URL key always maps to the target. A different
                // instance stored under that key is hidden and replaced.
                if (!_characterDic.ContainsKey(targetCharacter.DataEx.Url))
                {
                    _characterDic.Add(targetCharacter.DataEx.Url, targetCharacter);
                }
                else
                {
                    CharacterEx c = _characterDic[targetCharacter.DataEx.Url];
                    if (c != targetCharacter)
                    {
                        c.SetActive(false);
                        _characterDic[targetCharacter.DataEx.Url] = targetCharacter;
                    }
                }
                string action = (resCharacter == null) ? "generate" : "Switch to";
                // Relies on the EditorRole child that CharacterModuleHelper sets up on generated
                // characters. Resetting it to zero undoes the offset applied during generation.
                Transform trans = targetCharacter.CharacterObj.transform.Find("EditorRole");
                trans.localPosition = Vector3.zero;
                targetCharacter.SetActive(true);
            }

            _currentCharacter = targetCharacter;
            if (onCharacterSwitchEnd != null)
            {
                onCharacterSwitchEnd(targetCharacter, resCharacter);
            }
        }

        //产生角色
        public void GenerateCharacter(CharacterSwitchData targetCharacterRes, Transform parent, UnityEngine.Events.UnityAction<CharacterEx> callBack = null, UnityEngine.Events.UnityAction failureAct = null)
        {
            // An AnimationBlender is initialized for the identifier first, and the download starts
            // only when that completes. A successful download is generated under parent with that
            // blender, and progress is forwarded with the identifier. A non-empty info string
            // calls neither callBack nor failureAct, and nothing is called when DownloadCharacter
            // returns early for unresolved data.
            var blender = new AnimationBlender(null);
            blender.Initialize(targetCharacterRes.GetGuid(), () =>
            {
                DownloadCharacter(targetCharacterRes, (CharacterComponent.Character cha, string info) =>
                {
                    if (string.IsNullOrEmpty(info))
                    {
                        CharacterModuleHelper.GenerateCharacter(cha, parent, callBack, failureAct, blender);
                        CharacterEx targetCharacter = CharacterEx.Clone(cha);
                       
                        
                    }
                },
            (float fProcess) =>
            {
                if (onCharacterDownloadProcess != null)
                {
                    onCharacterDownloadProcess(targetCharacterRes.GetGuid(), fProcess);
                }
            });
            });
        }
        
        //根据命令生成角色数据
        public CharacterDataEx GetCharacterDataEx(CharacterSwitchData switchData)
        {
            // Looks up the requested name first and returns the stored item itself if found.
            // Otherwise it clones the sex and plugin-type template, sets the name and a null URL,
            // and returns the clone without adding it to the local set. Returns null when no
            // template matches.
            string curName = switchData.GetName();
            CharacterDataEx targetData = _localCharacterDataSets.GetCharacterDataByName(curName);
            if (targetData != null)
            {
                return targetData;
            }

            CharacterDataEx item = null;
            string strCommonUrl = GetCharacterCommonUrl(switchData);
            CharacterDataEx dataEx= _localCharacterDataSets.GetCharacterDataByUrl(strCommonUrl);
            if (dataEx == null)
            {
                return null;
            }
            item = new CharacterDataEx();
            item.Clone(dataEx);
            item.Name = switchData.GetName();
            item.Url = null;
            return item;
        }



        /// <summary>
        /// True only for characters already generated and registered in _characterDic; entries that
        /// exist only in the local data set do not count.
        /// </summary>
        public bool IsCharacterExist(string strGuid)
        {
            bool bExist = false;
            CharacterEx characterEx;
            if (_characterDic.TryGetValue(strGuid,out characterEx))
            {
                bExist = true;
            }

            return bExist;
        }

        /// <summary>
        /// Returns without invoking callback or cbProcess when neither stored data nor a template
        /// resolves for the request.
        /// </summary>
        public void DownloadCharacter(CharacterSwitchData targetCharacterRes, System.Action<CharacterComponent.Character, string> callback, System.Action<float> cbProcess)
        {
            CharacterDataEx targetDataEx = GetCharacterDataEx(targetCharacterRes);
            if (targetDataEx == null)
                return;
            CharacterModuleHelper.DownloadCharacter(targetDataEx, callback, cbProcess);
        }

        /// <summary>
        /// Generates the downloaded character under the shared container and registers it under its
        /// URL; Dictionary.Add throws if that URL is already registered. A null character generates
        /// nothing. The data item is then added to the local set whether or not generation
        /// succeeded.
        /// </summary>
        public void CharacterDownloadFinish(CharacterSwitchData targetCharacterRes, CharacterComponent.Character dataCharacter)
        {
            CharacterModuleHelper.GenerateCharacter(dataCharacter, CharacterContainer.Instance.Container,
                (CharacterEx cha) =>
                {
                    _characterDic.Add(cha.DataEx.Url, cha);
                    if (onCharacterDownloadFinish != null)
                        onCharacterDownloadFinish(cha.DataEx.Url);
                }, () =>
                {
                });

            CharacterDataEx targetCharcterData = GetCharacterDataEx(targetCharacterRes);
            if (targetCharcterData == null)
            {
                return;
            }
            LocalCharacterDataSet.AddItem(targetCharcterData);
        }

        //下载切换相关//
        public void GenerateCharacter(CharacterSwitchData targetData)
        {
            // Downloads in the background without switching. Identifiers that are already live,
            // already downloading, or have no data or template are only logged. Otherwise the
            // identifier is marked, downloaded, generated in the completion callback, and then
            // unmarked. The mark is cleared only after CharacterDownloadFinish returns, so an
            // exception there leaves the identifier marked.
            DebugLog.Info(string.Format("RoleDownloadTest start <{0}>!", targetData.GetGuid()));
            if (IsCharacterExist(targetData.GetGuid())==true)
            {
                DebugLog.Info(string.Format("RoleDownloadTest Exist <{0}>!", targetData.GetGuid()));
            }
            else if (CharacterDownloadManager.Instance.IsCharacterDownloading(targetData.GetGuid()) == true)
            {
                DebugLog.Info(string.Format("RoleDownloadTest Downloading <{0}>!", targetData.GetGuid()));
            }
            else if (GetCharacterDataEx(targetData) == null)
            {
                DebugLog.Info(string.Format("RoleDownloadTest no data <{0}>!", targetData.GetGuid()));
            }
            else
            {
                // The identifier is marked before the download begins, so repeated requests and
                // SwitchCharacter(targetData) for it are ignored until the completion callback
                // clears the mark.
                CharacterDownloadManager.Instance.AddCharacterDownloading(targetData.GetGuid());
                DownloadCharacter(targetData, (CharacterComponent.Character ch, string info) =>
                {
                    DebugLog.Info(string.Format("RoleDownloadTest finish <{0}>!", targetData.GetGuid()));
                    CharacterDownloadFinish(targetData, ch);
                    CharacterDownloadManager.Instance.RemoveCharacterDownloading(targetData.GetGuid());
                },
                        (float fProecss) =>
                        {
                        //消息处理下载中
                        DebugLog.Info(string.Format("RoleDownloadTest process <{0}> <{1}>!", targetData.GetGuid(), fProecss));
                            if (onCharacterDownloadProcess != null)
                            {
                                onCharacterDownloadProcess(targetData.GetGuid(), fProecss);
                            }
                        });
            }
        }


        /// <summary>
        /// Ignores identifiers still downloading. The current character's URL, or an empty string
        /// when none is current, becomes the previous identifier, and the top-level switch runs
        /// with bShow true.
        /// </summary>
        public void SwitchCharacter(CharacterSwitchData targetData)
        {
            if (CharacterDownloadManager.Instance.IsCharacterDownloading(targetData.GetGuid()) == true)
            {
                DebugLog.Info(string.Format("SwitchCharacter downloading <{0}>!", targetData.GetGuid()));
            }
            else
            {
                CharacterSwitchData resData = new CharacterSwitchData();
                string strCurUrl = "";
                if (this.CurCharacter != null)
                {
                    strCurUrl = this.CurCharacter.DataEx.Url;
                }
                resData.SetGuid(strCurUrl);
                DebugLog.Info(string.Format("RoleSwitchTest start <{0}> !", targetData.GetGuid()));
                SwitchCharacter(targetData, resData);
            }
        }

        /// <summary>
        /// Records a default-character override for the init-complete handler. After init has
        /// completed, only the flag is set and the stored values are not updated. Before init,
        /// plugin type 2 keeps the guid as URL and maps sex 1 to 6 to ID 2001, 2002, 3001, 3002,
        /// 3003 or 3004, so sex 4 gives 3002. An unmatched sex leaves the previous ID. Other plugin
        /// types store the guid as the ID with an empty URL.
        /// </summary>
        public void SetSwitchParama(string strGuid,string strName, string strSex,string strPluginType)
        {
            if (_isCharacaterMoudleInitComplete)
            {
                _isNeedChangeDefSetting = true;
            }
            else
            {
                _strChaDefName = strName;
                if (strPluginType == "2")
                {
                    _strChaDefUrl = strGuid;
                    if (strSex == "1")
                        _strChaDefId = "2001";
                    else if (strSex == "2")
                        _strChaDefId = "2002";
                    else if (strSex == "3")
                        _strChaDefId = "3001";
                    else if (strSex == "4")
                        _strChaDefId = "3002";
                    else if (strSex == "5")
                        _strChaDefId = "3003";
                    else if (strSex == "6")
                        _strChaDefId = "3004";
                }
                else
                {
                    _strChaDefId = strGuid;
                    _strChaDefUrl = "";
                }
                _isNeedChangeDefSetting = true;
            }
        }

        public bool IsCharacaterMoudleInitComplete()
        {
            return _isCharacaterMoudleInitComplete;
        }

        /// <summary>
        /// Picks the configured fork or normal default character by bFork and switches to it
        /// visibly, using the same IsUsedId rule as the deferred default path. An ID absent from
        /// the local data set does nothing.
        /// </summary>
        public void SwitchCharacterByAppFork(bool bFork)
        {
            int defaultRoleId = ConfigManager.Instance.SettingData.DefaultCharacterID;
            string strDefUrl = ConfigManager.Instance.SettingData.DefaultCharacterUrl;
            string strDefName = ConfigManager.Instance.SettingData.DefaultCharacterName;

            if(bFork)
            {
                defaultRoleId = ConfigManager.Instance.SettingData.DefaultForkCharacterID;
                strDefUrl = ConfigManager.Instance.SettingData.DefaultForkCharacterUrl;
                strDefName = ConfigManager.Instance.SettingData.DefaultForkCharacterName;
            }

            CharacterDataEx characterItemData = _localCharacterDataSets.GetItem(defaultRoleId);
            if (characterItemData != null)
            {
                CharacterSwitchData targetCharaterRes = new CharacterSwitchData();
                targetCharaterRes.SetPluginType((int)characterItemData.CharacterPluginType);
                targetCharaterRes.SetSex(characterItemData.Sex);
                if (CharacterAttributeManager.Instance.IsUsedId(defaultRoleId))
                {
                    targetCharaterRes.SetGuid(characterItemData.Url);
                    targetCharaterRes.SetName(characterItemData.Name);
                }
                else
                {
                    targetCharaterRes.SetGuid(strDefUrl);
                    targetCharaterRes.SetName(strDefName);
                }

                CharacterSwitchData resCharaterRes = new CharacterSwitchData();
                SwitchCharacter(targetCharaterRes, resCharaterRes, true);
            }
        }
    }
}
