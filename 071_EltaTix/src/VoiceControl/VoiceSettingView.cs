/*
 * Drives the voice settings dialog on two levels. The left list shows one toggle per config type,
 * and picking a type fills the right level-1 grid with that type's commands. Picking a command
 * switches to level 2, which lists the command's operations with edit, delete and add-custom
 * controls. OnEnter binds the fields and loads the item prefabs, and Init must be called
 * afterwards with the proxy, because every list is built from proxy queries. After each successful
 * add, edit or delete, the operation list is destroyed and rebuilt from fresh proxy data, which
 * also recounts custom operations against the limit.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon.Extension;
using GalroRo;
using EltaTix.VoiceControl.DataModel;
using SylaTec;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EltaTix.VoiceControl
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/voicesetting.ab", ResName = "VoiceSettingView.prefab")]
    public class VoiceSettingView : DlgModelBase
    {
        /// <summary>
        /// Set by the proxy and invoked by the close button; if it is unset, the button does
        /// nothing.
        /// </summary>
        public Action OnCloseAction { private get; set; }

        [TransformBind("bg/title/close", typeof(Button))]
        private Button _closeBtn;

        /// <summary>
        /// The same transform is bound twice: as the parent of the type items and as the
        /// ToggleGroup that their toggles join.
        /// </summary>
        [TransformBind("bg/bottom/left/panel/Viewport/Content", typeof(RectTransform))]
        private RectTransform _leftPanel;

        [TransformBind("bg/bottom/left/panel/Viewport/Content", typeof(ToggleGroup))]
        private ToggleGroup _leftTogglePanel;

        [TransformBind("bg/bottom/right1", typeof(RectTransform))]
        private RectTransform _rightPanelLevel1;

        [TransformBind("bg/bottom/right1", typeof(GridLayoutGroup))]
        private GridLayoutGroup _rightPanelLevel1Grid;

        [TransformBind("bg/bottom/right2", typeof(RectTransform))]
        private RectTransform _rightPanelLevel2;

        /// <summary>
        /// Clicking this title returns from level 2 to level 1, as wired in OnEnter.
        /// </summary>
        [TransformBind("bg/bottom/right2/title", typeof(Text))]
        private Text _level2Back;

        [TransformBind("bg/bottom/right2/commandpanel/Viewport/Content", typeof(RectTransform))]
        private RectTransform _operationContent;

        [TransformBind("bg/bottom/right2/infopanel/info", typeof(Text))]
        private Text _infoTxt;

        [TransformBind("bg/bottom/right2/custombtn", typeof(Button))]
        private Button _customBtn;

        [TransformBind("audio", typeof(AudioSource))]
        private AudioSource _audio;

        private Object _voiceConfigTypeItem;

        private Object _voiceCommandItem;

        private Object _voiceOperationItem;

        private Object _voiceAddCustorm;

        private Object _voiceAddCustormJump;

        /// <summary>
        /// Frame names for the speaking animation on a command item while its audio preview plays;
        /// the first entry is passed separately as the starting frame.
        /// </summary>
        private readonly string[] soundGifs = { "sound_00000", "sound_00001", "sound_00002", "sound_00003", "sound_00004", "sound_00005", "sound_00006", "sound_00007", "sound_00008", "sound_00009" };
        /// <summary>
        /// The add/edit panel currently open, kept so that its own callbacks and successful edits
        /// can destroy it.
        /// </summary>
        private GameObject voideCustomObj = null;

        private VoiceSettingProxy _proxy;

        Object _voiceDialogInfo;

        private VoiceConfigType _currentType;

        private string _currentKeyword;

        /// <summary>
        /// Upper bound on custom operations per keyword, checked against _customCount before the
        /// add panel opens.
        /// </summary>
        private const int CustomMaxCount = 20;

        /// <summary>
        /// Recounted on each rebuild of the operation list, so it reflects the list last shown.
        /// </summary>
        private int _customCount;

        private GameObject _voiceDialogInfoObj;

        protected override void OnEnter()
        {
            var trans = transform.Find("bg")?.GetComponent<Transform>(); 
            trans.AddComponent<UIMiddleCenterAdapter>();
            base.OnEnter();
            // Fills the TransformBind fields from this transform; the listeners below use those
            // fields, so this must come first.
            this.AutoSetField(transform);
            // Templates for later Instantiate calls, loaded from the panel's bundle through the
            // proxy's static helper.
            _voiceConfigTypeItem = VoiceSettingProxy.LoadAsset<Object>("voiceconfigtypeitem.prefab");
            _voiceCommandItem = VoiceSettingProxy.LoadAsset<Object>("voiceconfigcommonditem.prefab");
            _voiceOperationItem = VoiceSettingProxy.LoadAsset<Object>("voiceconfigoperationitem.prefab");
            _voiceAddCustorm = VoiceSettingProxy.LoadAsset<Object>("VoiceAddCustorm.prefab");
            _voiceAddCustormJump = VoiceSettingProxy.LoadAsset<Object>("VoiceAddCustormJump.prefab");
            _voiceDialogInfo = VoiceSettingProxy.LoadAsset<Object>("VoiceDialog.prefab");

            UIEventListen.Get(_level2Back.gameObject).onClick = data =>
            {
                _rightPanelLevel1.gameObject.SetActive(true);
                _rightPanelLevel2.gameObject.SetActive(false);
            };
            _customBtn.onClick.AddListener(AddItemOnClick);

            _closeBtn.onClick.AddListener(() =>
            {
                OnCloseAction?.Invoke();
            });
        }

        public void Init(VoiceSettingProxy proxy)
        {
            _proxy = proxy;
            CreateConfigTypeItems();
        }

        private void CreateConfigTypeItems()
        {
            var index = 0;
            // Only the first item created is selected initially, because index advances only after
            // an item is actually instantiated.
            foreach (var voiceControlConfig in _proxy.GetCurrentConfig)
            {
                var item = Instantiate(_voiceConfigTypeItem) as GameObject;
                if (item == null)
                {
                    continue;
                }

                item.transform.SetParent(_leftPanel, false);
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                var itemCom = item.AddComponent<VoiceConfigTypeItem>();
                itemCom.InitData(voiceControlConfig.Title, voiceControlConfig.Type, _leftTogglePanel, index == 0, OnConfigTypeSelect);
                index++;
            }
        }

        private void OnConfigTypeSelect(string title, VoiceConfigType type)
        {
            // Selecting a type always returns to level 1 and hides the audio preview object.
            _rightPanelLevel1.gameObject.SetActive(true);
            _rightPanelLevel2.gameObject.SetActive(false);
            _audio.gameObject.SetActive(false);
            _currentType = type;
            var size = _rightPanelLevel1Grid.cellSize;
            // Sound and effect player operation types get 100-unit tall cells and all other types
            // 80, while the grid's cell width is kept.
            float height = type != VoiceConfigType.SoundPlayerOperation && type != VoiceConfigType.EffectPlayerOperation ? 80 : 100;
            _rightPanelLevel1Grid.cellSize = new Vector2(size.x, height);
            var results = _proxy.GetCurrentCommands(type);
            // Clears the previous type's commands, because each selection rebuilds the grid from
            // scratch.
            VoiceSettingProxy.RemoveAllChild(_rightPanelLevel1);
            foreach (var result in results)
            {
                var item = Instantiate(_voiceCommandItem) as GameObject;
                if (item == null)
                {
                    continue;
                }
                item.transform.SetParent(_rightPanelLevel1, false);
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                var itemCom = item.AddComponent<VoiceConfigCommondItem>();
                // Each command item reports a click to ChangeToLevel2 and a preview request to
                // EnterPreview.
                itemCom.InitData(result.KeyWord, result.AssetName, result.AssetType, ChangeToLevel2, EnterPreview);
            }
        }

        private void ChangeToLevel2(string keyword)
        {
            _rightPanelLevel1.gameObject.SetActive(false);
            _audio.gameObject.SetActive(false);
            _rightPanelLevel2.gameObject.SetActive(true);
            _currentKeyword = keyword;
            var results = _proxy.GetCurrentOperations(keyword);
            VoiceSettingProxy.RemoveAllChild(_operationContent);
            // The example line shows the first operation's voice phrase, so the keyword is
            // expected to have at least one operation.
            _infoTxt.text = $"示例：{keyword},你可以这么喊\r\n<color=#94a7b9>小志同学（唤醒指令）,{results[0].VoiceCommond}（语音指令）</color>";
            UpdateOperationDats(results);
        }

        private void UpdateOperationDats(List<VoiceControlOperation> results)
        {
            // Reset here because every caller rebuilds the whole list; only operations of type
            // Custom count toward the limit.
            _customCount = 0;
            foreach (var result in results)
            {
                var item = Instantiate(_voiceOperationItem) as GameObject;
                if (item == null)
                {
                    continue;
                }

                if (result.Type == VoiceOperationType.Custom)
                {
                    _customCount++;
                }

                var trans = item.transform;
                trans.localScale = Vector3.one;
                trans.localRotation = Quaternion.identity;
                trans.SetParent(_operationContent, false);
                var itemCom = item.AddComponent<VoiceConfigOperationItem>();
                itemCom.InitData(result, EditClick, DeleteClick);
            }
        }

        private void EditClick(string guid)
        {
            var result = _proxy.FindCommandByGuid(guid);
            // Opens the edit panel prefilled from the stored operation. The callback receives the
            // edited operation, whose Guid identifies the entry to update.
            ShowVoiceCustomPanel(_currentKeyword, result.Guid, result.WakeupCommond, result.VoiceCommond, result.JumpPageIndex, (keyword, oper) =>
            {

                var isSuccess = _proxy.EditorCommond(oper.Guid, oper.WakeupCommond, oper.VoiceCommond,oper.JumpPageIndex);
                // Only on success is a tip shown, the list rebuilt and the panel destroyed; on
                // failure the panel stays open.
                if (isSuccess)
                {
                    DlgTip.ShowTip("修改成功", 2, Input.mousePosition);
                    var results = _proxy.GetCurrentOperations(_currentKeyword);
                    VoiceSettingProxy.RemoveAllChild(_operationContent);
                    UpdateOperationDats(results);
                    DestroyImmediate(voideCustomObj);
                    voideCustomObj = null;
                }
            });
        }

        private void DeleteClick(string guid)
        {
            // Destroys any confirmation dialog already shown, so only one is open at a time.
            if (_voiceDialogInfoObj != null)
            {
                DestroyImmediate(_voiceDialogInfoObj);
                _voiceDialogInfoObj = null;
            }
            string delGuid = guid;
            _voiceDialogInfoObj = VoiceDialog.ShowDialog(_voiceDialogInfo, transform.parent, "提示", "是否删除这条指令", () =>
             {
                 // On confirm, removes the operation by guid and rebuilds the list, or shows an
                 // error toast. The dialog is destroyed either way, and cancel only destroys it.
                 var isSuccess = _proxy.RemoveCommand(delGuid);
                 if (isSuccess)
                 {
                     var results = _proxy.GetCurrentOperations(_currentKeyword);
                     VoiceSettingProxy.RemoveAllChild(_operationContent);
                     UpdateOperationDats(results);

                 }
                 else
                 {
                     DlgToast.ShowToast("删除错误");
                 }
                 DestroyImmediate(_voiceDialogInfoObj);
                 _voiceDialogInfoObj = null;
             }, () =>
             {
                 DestroyImmediate(_voiceDialogInfoObj);
                 _voiceDialogInfoObj = null;
             });
        }

        private void AddItemOnClick()
        {
            // Example: with 20 custom operations listed, 20 >= 20 holds, so a tip is shown instead
            // of the panel.
            if (_customCount >= CustomMaxCount)
            {
                DlgTip.ShowTip($"这个操作项已经创建{CustomMaxCount}条指令了", 1, Input.mousePosition);
                return;
            }
            // A new operation opens with a blank guid and voice phrase, the default wake-up phrase
            // and page index -1.
            ShowVoiceCustomPanel(_currentKeyword, "", "小志同学", "", -1,(keyword, operation) =>
            {
                // The entered voice phrase is also passed as the title. The panel is destroyed
                // only on success, so a failed add leaves it open and logs the type, keyword and
                // phrases.
                var isSuccess = _proxy.AdddCommond(_currentType, keyword, operation.VoiceCommond,operation.WakeupCommond, operation.VoiceCommond,operation.JumpPageIndex);
                if (isSuccess)
                {
                    DestroyImmediate(voideCustomObj);
                    voideCustomObj = null;
                    var results = _proxy.GetCurrentOperations(keyword);
                    VoiceSettingProxy.RemoveAllChild(_operationContent);
                    UpdateOperationDats(results);
                }
                else
                {
                    Debug.LogError($"添加指令出错:{_currentType},keyword:{keyword},voice:{operation.VoiceCommond},wakeup:{operation.WakeupCommond}");
                }
            });
        }

        private void ShowVoiceCustomPanel(string currentKeyword, string guid, string wakeupCommondl, string defaultVoiceCommond, int jumpPageIndex, Action<string, VoiceControlOperation> completeClick)
        {
            // Only the page-jump keyword gets the jump panel, which also needs the current file's
            // page count; every other keyword gets the plain add panel.
            if (currentKeyword== "跳转到指定页")
            {
                int pageCount =  FileManager.Instance.CurrentFile.PageCount;
                // With one page or fewer there is no other page to jump to, so a notice dialog
                // appears instead, and either of its buttons closes it.
                if (pageCount <= 1)
                {
                    if (_voiceDialogInfoObj != null)
                    {
                        DestroyImmediate(_voiceDialogInfoObj);
                        _voiceDialogInfoObj = null;
                    }
                    _voiceDialogInfoObj = VoiceDialog.ShowDialog(_voiceDialogInfo, transform.parent, "提示", "当前幻灯片数量只有1页，无法设置指令", () =>
                    {

                        DestroyImmediate(_voiceDialogInfoObj);
                        _voiceDialogInfoObj = null;
                    }, () =>
                    {
                        DestroyImmediate(_voiceDialogInfoObj);
                        _voiceDialogInfoObj = null;
                    });

                    return;
                }
                voideCustomObj = Instantiate(_voiceAddCustormJump) as GameObject;
                if (voideCustomObj != null)
                {
                    voideCustomObj.transform.SetParent(transform.parent, false);
                    voideCustomObj.transform.localScale = Vector3.one;
                    voideCustomObj.transform.localRotation = Quaternion.identity;
                    var customCom = voideCustomObj.AddComponent<VoiceAddCustormJump>();
                    // The first callback destroys the panel on cancel, and completeClick is passed
                    // through so the caller handles the result.
                    customCom.Init(_proxy,pageCount, currentKeyword, guid, wakeupCommondl, defaultVoiceCommond, jumpPageIndex, () =>
                    {
                        DestroyImmediate(voideCustomObj);
                        voideCustomObj = null;
                    }, completeClick);
                }
            }
            else
            {
                voideCustomObj = Instantiate(_voiceAddCustorm) as GameObject;
                if (voideCustomObj != null)
                {
                    voideCustomObj.transform.SetParent(transform.parent, false);
                    voideCustomObj.transform.localScale = Vector3.one;
                    voideCustomObj.transform.localRotation = Quaternion.identity;
                    var customCom = voideCustomObj.AddComponent<VoiceAddCustorm>();
                    customCom.Init(_proxy, currentKeyword, guid, wakeupCommondl, defaultVoiceCommond, () =>
                    {
                        DestroyImmediate(voideCustomObj);
                        voideCustomObj = null;
                    }, completeClick);
                }
            }
        }

        private void EnterPreview(string assetName, string assetType, VoiceConfigCommondItem item)
        {
            switch (assetType)
            {
                // The clip is loaded by asset name and played once, and the item's sound animation
                // runs for the clip's length in seconds.
                case VoiceControlAssetType.AssetAudio:
                    _audio.gameObject.SetActive(true);
                    var clip = VoiceSettingProxy.LoadAsset<AudioClip>(assetName);
                    _audio.loop = false;
                    _audio.PlayOneShot(clip);
                    item.PlaySoundGif(clip.length, soundGifs[0], soundGifs);
                    break;
                // Opens the animation panel and hands it the asset name; any other asset type
                // shows no preview.
                case VoiceControlAssetType.AssetAnimation:
                    var result = UIManager.Instance.Open<VoiceAnimationPanel>();
                    if (result != null)
                    {
                        result.InitData(assetName);
                    }                    
                    break;
            }
        }
    }
}
