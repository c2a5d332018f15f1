/*
 * Dialog that lets the user pick a background effect for the 3D text items being edited, across
 * three tabs: static, dynamic and particle backgrounds. OnEnter binds the UI fields, subscribes to
 * selection, state-transition and undo/redo events, fills the category dropdowns and item lists
 * through ReshItemList, and calls ReshPanel(true) so tabs, highlight and slider match the current
 * selection. Hovering a list entry schedules a preview 0.25 s later, which either inserts an
 * unrecorded text item or applies the effect to the edited texts; leaving the entry rolls this
 * back through the snapshot held in _tempRecordInfo. Clicking commits the effect, either by
 * adopting the preview item as a real item or by applying it to the edited texts inside an undo
 * record. The hover and click paths share currentClickItem, selectedEffectType, _previewTask,
 * _previewItemText and _tempRecordInfo, and OnExit undoes every subscription made in OnEnter and
 * removes any leftover preview item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using DG.Tweening;
using EffectBackGround;
using MultiLanguage;
using PriviZo.DataProvider.BaseData;
using PriviZo.DynamicNumber;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.Statistic;
using ND3DPPTCommon;
using ND3DPPTCommon.Extension;
using EltaTix.CursorSystem;
using EltaTix.UndoRedoOperations;
using SylaTec;
using GalroRo;
using PriviZo.UndoRedo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgtextbackground.ab")]
    public class DlgTextBackground : DlgModelBase
    {
        [TransformBind("Root/Title/BtnClose")] private Button _closeBtn;
        [TransformBind("Root/Title/BtnClose")] private RectTransform rootRect;
        /// <summary>
        /// The Toggle and Text fields bind to the same transform path; AutoSetField in OnEnter
        /// fills them, so none of these fields may be used before that call.
        /// </summary>
        [TransformBind("Root/Tab/StaticBack")] private Toggle _staticTog;
        [TransformBind("Root/Tab/StaticBack")] private Text _staticTogText;
        [TransformBind("Root/Tab/DynamicBack")] private Toggle _dynamicTog;
        [TransformBind("Root/Tab/DynamicBack")] private Text _dynamicTogText;
        [TransformBind("Root/Tab/ParticlesBack")] private Toggle _particlesTog;
        [TransformBind("Root/Tab/ParticlesBack")] private Text _particlesTogText;

        [TransformBind("Root/TabPage/Bottom/BtnClear")] private Button _clearBackBtn;
        [TransformBind("Root/TabPage/Bottom/BtnClear/Text")] private Text _clearBtnText;

        [TransformBind("Root/TabPage/StaticPage")] private Transform _staticPage;
        [TransformBind("Root/TabPage/StaticPage/Image/Dropdown")] private Dropdown _staticDropdown;
        [TransformBind("Root/TabPage/StaticPage/ScrollView")] private ScrollRect _staticScrollView;
        /// <summary>
        /// Pool of list entries for the static tab. ReshItemList reuses entries by position,
        /// creates more when the pool is short and hides the surplus, and OnClickItem looks entries
        /// up here by the index given to Init.
        /// </summary>
        private List<TextBackgroundItem> _staticobjs = new List<TextBackgroundItem>();

        [TransformBind("Root/TabPage/DynamicPage")] private Transform _dynamicPage;
        [TransformBind("Root/TabPage/DynamicPage/Image/Dropdown")] private Dropdown _dynamicDropdown;
        [TransformBind("Root/TabPage/DynamicPage/ScrollView")] private ScrollRect _dynamicScrollView;
        private List<TextBackgroundItem> _dynamicobjs = new List<TextBackgroundItem>();

        [TransformBind("Root/TabPage/ParticlesPage")] private Transform _particlesPage;
        [TransformBind("Root/TabPage/ParticlesPage/ScrollView")] private ScrollRect _particlesScrollView;
        [TransformBind("Root/TabPage/ParticlesPage/Bottom/Slider")] private Slider _particlesSlider;
        private List<TextBackgroundItem> _particlesobjs = new List<TextBackgroundItem>();

        /// <summary>
        /// Backing field for currentClickItem; every write in this class goes through the property
        /// so that selectedEffectType stays in step with it.
        /// </summary>
        internal TextBackgroundItem _currentClickItem = null;

        /// <summary>
        /// Effect type of the highlighted entry, or None when nothing is highlighted. OnClickItem
        /// and OnIsHoverCall compare against it to ignore a click or hover-exit on the type that is
        /// already applied.
        /// </summary>
        private EffectBackGround.EffectBackTypeEnum selectedEffectType = EffectBackGround.EffectBackTypeEnum.None;

        internal TextBackgroundItem currentClickItem
        {
            get { return _currentClickItem; }
            // The setter derives selectedEffectType from the item's data, so assigning null resets
            // it to None.
            set
            {
                _currentClickItem = value;
                if (value == null)
                {
                    selectedEffectType = EffectBackGround.EffectBackTypeEnum.None;
                }
                else
                {
                    selectedEffectType = _currentClickItem._data.EffectBackTypeEnum;
                }
            }
        }

        /// <summary>
        /// Handle for the delayed preview coroutine started by OnIsHoverCall; cleared when the
        /// coroutine finishes or when StopWaitPreviewTextBackground stops it.
        /// </summary>
        private Task _previewTask = null;
        /// <summary>
        /// Text item inserted by a hover preview while nothing is being edited. OnClickItem adopts
        /// it as a real item; DeletePreviewItemText removes it on hover exit or on dialog exit.
        /// </summary>
        private ItemText _previewItemText = null;

        /// <summary>
        /// Snapshot from TextPreviewHelper.RecordPreviewText, passed to RestorePreviewText to roll
        /// back a hover preview. It is reset to null on hover enter and in ReshPanel, and
        /// re-recorded after each click.
        /// </summary>
        private List<TextPreviewHelper.RecordInfo> _tempRecordInfo = null;

        protected override void OnEnter()
        {
            // Must run before any TransformBind field is touched below.
            this.AutoSetField(transform);
            base.OnEnter();
            // Each subscription made here has a matching removal in OnExit; a new subscription
            // needs its removal added there too.
            ItemSelection instance = DependencyInjection.Container.Resolve<ItemSelection>();
            instance.onSelectedItemsChanged += OnSelectedItemsChange;

            //注册状态转换事件
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            UndoRedoManager.Instance.OnRedoCompeleted += OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear += OnOperationClear;
            _closeBtn.onClick.AddListener(OnCloseSelf);
            //*************静态背景*************
            _staticDropdown.ClearOptions();
            // Option 0 means all categories and maps to id -1. Each later option maps to a key of
            // StaticBackDrops in enumeration order, so _staticDropdownIds[i] turns a dropdown
            // index into a category key. For example, keys 3 and 7 give options [All, name(3),
            // name(7)] and ids [-1, 3, 7], and picking index 2 selects category 7.
            List<string> staticOptionNames = new List<string>();
            staticOptionNames.Add(MultiLanguageManager.Instance.GetStringByID("Transition_All"));
            _staticDropdownIds = new List<int>() { -1 };
            foreach (var e in EffectCommon.Instance.StaticBackDrops)
            {
                staticOptionNames.Add(
                    MultiLanguageManager.Instance.GetStringByID(EffectCommon.Instance.ClassiFicationConf[e.Key]));
                _staticDropdownIds.Add(e.Key);
            }

            _staticDropdown.AddOptions(staticOptionNames);
            // The second argument is cast to BackAnimStyleEnum in ReshItemList, so 1, 2 and 3 here
            // must equal the numeric values of StaticBack, DynamicBack and ParticlesBack.
            _staticDropdown.onValueChanged.AddListener((int value) => { OnCategoryChange(value, 1); });
            _staticDropdown.value = 0;
            // Fills the list directly, so it does not depend on whether the value assignment above
            // raises onValueChanged.
            ReshItemList(0, 1);
            //*************动态背景*************
            _dynamicDropdown.ClearOptions();
            List<string> dynamicDropdownList = new List<string>();
            dynamicDropdownList.Add(MultiLanguageManager.Instance.GetStringByID("Transition_All"));
            // Built the same way as the static ids; -1 at index 0 stands for all dynamic
            // backgrounds.
            _dynamicDropdownIds = new List<int>() { -1 };
            foreach (var e in EffectCommon.Instance.DynamicBackDrops)
            {
                dynamicDropdownList
                    .Add(MultiLanguageManager.Instance.GetStringByID(EffectCommon.Instance.ClassiFicationConf[e.Key]));
                _dynamicDropdownIds.Add(e.Key);
            }

            _dynamicDropdown.AddOptions(dynamicDropdownList);
            _dynamicDropdown.onValueChanged.AddListener((int value) => { OnCategoryChange(value, 2); });
            _dynamicDropdown.value = 0;
            ReshItemList(0, 2);

            //*************粒子背景*************
            ReshItemList(0,3);


            // Toggles fire with false when switched off as well; OnToogleClick only acts on true.
            _staticTog.onValueChanged.AddListener((bool value) =>
            {
                OnToogleClick(value, BackAnimStyleEnum.StaticBack);
            });
            _dynamicTog.onValueChanged.AddListener((bool value) =>
            {
                OnToogleClick(value, BackAnimStyleEnum.DynamicBack);
            });
            _particlesTog.onValueChanged.AddListener((bool value) => { OnToogleClick(value, BackAnimStyleEnum.ParticlesBack); });
            _clearBackBtn.onClick.AddListener(OnClearTextBackground);
            //*************滑块*************
            EventTrigger trigger = _particlesSlider.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.Drag;
            UnityAction<BaseEventData> callBack = OnSliderValue;
            entry.callback.AddListener(callBack);
            trigger.triggers.Add(entry);
            entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(callBack);
            trigger.triggers.Add(entry);
            // isInit lets ReshPanel open the static tab when nothing, or no single background
            // type, is selected.
            ReshPanel(true);
        }

        


        /// <summary>
        /// Static hook that finds the open dialog, if there is one, copies the item's particleValue
        /// into the slider and enables it. It does nothing when itemText is null or the dialog is
        /// not open.
        /// </summary>
        public static void OnEndUpdate(ItemText itemText)
        {
            if (itemText != null)
            {
                DlgTextBackground dlg =
                    UIManager.Instance.GetExistDlg<DlgTextBackground>();
                if (dlg != null)
                {
                    dlg._particlesSlider.value = itemText.itemDataText.particleValue;
                    dlg._particlesSlider.interactable = true;
                }
            }
        }

        /// <summary>
        /// Docks the dialog in DlgMain's right container when DlgMain implements IRightContainer;
        /// OnExit removes it again.
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null && dlgMain is IRightContainer dlg)
            {
                dlg.ShowInRightContainer(this);
            }
        }

        /// <summary>
        /// Writes the slider value into every edited text's particleValue. Where the text's effect
        /// item has a current effect, it also updates that effect using the root's lossyScale. All
        /// changes sit between OnStartChangeTextProperty and OnEndChangeTextPropertyAndAdjustBorder
        /// so they form one undo step, and nothing happens when no text is being edited.
        /// </summary>
        public void OnSliderValue(BaseEventData baseEventData)
        {
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = GetEditItemTexts();
            if (editItemTexts != null && editItemTexts.Count > 0)
            {
                UndoRedoItemTextModify undo = OnStartChangeTextProperty(editItemTexts);

                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    List<ItemText> items = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < items.Count; j++)
                    {
                        ItemText item = items[j];
                        item.itemDataText.particleValue = _particlesSlider.value;
                        if (item.effectBackItem != null)
                        {
                            EffectBackItem temEffectBackItem = item.effectBackItem as EffectBackItem;
                            if (temEffectBackItem.CurrentEffectBack != null)
                            {
                                temEffectBackItem.CurrentEffectBack
                                    .ChangeParticlesSlider(item.Root.transform.lossyScale, _particlesSlider.value);
                            }
                        }
                    }
                }

                OnEndChangeTextPropertyAndAdjustBorder(editItemTexts, undo);
            }
        }

        /// <summary>
        /// 当前编辑的文本控件中是否含有背景
        /// </summary>
        /// <param name="editItemTexts"></param>
        private void AutoSetClearBGInteractable(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            // Only the first text of each group is inspected. For example, a single group [None,
            // Wave] leaves the Clear button disabled, while groups [None] and [Wave] enable it.
            bool haveBGItemText = false;
            if (editItemTexts != null)
            {
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    if (editItemTexts.ElementAt(i).Value[0].effectBackTypeEnum != (int)EffectBackTypeEnum.None)
                    {
                        haveBGItemText = true;
                        break;
                    }
                }
            }

            SetClearBtnInteractable(haveBGItemText);
        }

        private void SetClearBtnInteractable(bool canClick)
        {
            if (canClick)
            {
                _clearBackBtn.interactable = true;
                _clearBtnText.color = UnityEngine.Color.white;
            }
            else
            {
                _clearBackBtn.interactable = false;
                // Greyed label colour used while the Clear button is disabled.
                _clearBtnText.color = new Color(0.6784314f, 0.6784314f, 0.67058825f, 1);
            }
        }

        /// <summary>
        /// The statistic event is logged only for the toggle that turns on, not for the ones
        /// switched off by the same change.
        /// </summary>
        public void OnToogleClick(bool value, BackAnimStyleEnum backAnimStyleEnum)
        {
            ChangeTextBackStyle(value, backAnimStyleEnum);
            if (value)
            {
                StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgTextBack_SelectBack),  new Dictionary<string, string>() { { "BackType", backAnimStyleEnum.ToString() }});
            }
        }


        /// <summary>
        /// Shows the page for the chosen style and restyles the three toggles, using
        /// _staticTog.colors as the template. The chosen toggle gets its pressed colour as both
        /// normal and highlight, while the others get white and a fixed yellow highlight. A
        /// coroutine then scrolls the page so the highlighted entry is visible. Passing false does
        /// nothing.
        /// </summary>
        public void ChangeTextBackStyle(bool value, BackAnimStyleEnum backAnimStyleEnum)
        {
            if (value)
            {
                ColorBlock srcColorBlock = _staticTog.colors;
                switch (backAnimStyleEnum)
                {
                    case BackAnimStyleEnum.ParticlesBack:
                        _particlesPage.gameObject.SetActive(true);
                        _staticDropdown.Hide();
                        _staticPage.gameObject.SetActive(false);
                        _dynamicPage.gameObject.SetActive(false);
                        srcColorBlock.highlightedColor = srcColorBlock.pressedColor;
                        srcColorBlock.normalColor = srcColorBlock.pressedColor;
                        _particlesTog.colors = srcColorBlock;
                        // ColorBlock is a struct, so _particlesTog already holds its own copy and
                        // editing srcColorBlock from here on affects only the toggles assigned
                        // next.
                        srcColorBlock.normalColor = UnityEngine.Color.white;
                        srcColorBlock.highlightedColor = new Color32(255, 220, 115, 255);
                        _staticTog.colors = srcColorBlock;
                        _dynamicTog.colors = srcColorBlock;
                        StartCoroutine(ScrollToShowSelectFX(_particlesScrollView, _particlesobjs));
                        break;
                    case BackAnimStyleEnum.DynamicBack:
                        _particlesPage.gameObject.SetActive(false);
                        _staticPage.gameObject.SetActive(false);
                        _dynamicPage.gameObject.SetActive(true);
                        _staticDropdown.Hide();
                        _dynamicDropdown.Hide();
                        srcColorBlock.highlightedColor = srcColorBlock.pressedColor;
                        srcColorBlock.normalColor = srcColorBlock.pressedColor;
                        _dynamicTog.colors = srcColorBlock;
                        srcColorBlock.normalColor = UnityEngine.Color.white;
                        srcColorBlock.highlightedColor = new Color32(255, 220, 115, 255);
                        _staticTog.colors = srcColorBlock;
                        _particlesTog.colors = srcColorBlock;
                        StartCoroutine(ScrollToShowSelectFX(_dynamicScrollView, _dynamicobjs));
                        break;
                    default:
                        _particlesPage.gameObject.SetActive(false);
                        _staticPage.gameObject.SetActive(true);
                        _dynamicPage.gameObject.SetActive(false);
                        _dynamicDropdown.Hide();
                        srcColorBlock.highlightedColor = srcColorBlock.pressedColor;
                        srcColorBlock.normalColor = srcColorBlock.pressedColor;
                        _staticTog.colors = srcColorBlock;
                        srcColorBlock.normalColor = UnityEngine.Color.white;
                        srcColorBlock.highlightedColor = new Color32(255, 220, 115, 255);
                        _dynamicTog.colors = srcColorBlock;
                        _particlesTog.colors = srcColorBlock;
                        StartCoroutine(ScrollToShowSelectFX(_staticScrollView, _staticobjs));
                        break;
                }
            }
        }

        private void OnCategoryChange(int categoryIndex, int backAnimStyleEnum)
        {
            ReshItemList(categoryIndex, backAnimStyleEnum);
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgTextBack_SelectStyleBack), new Dictionary<string, string>() { { "categoryIndex", categoryIndex.ToString() } });
        }

        /// <summary>
        /// Rebuilds one tab's list. The template prefab is loaded from the dialog's asset bundle; a
        /// non-empty dirExtension is appended to the bundle's directory name, giving
        /// ".../3DPPTEditor" + extension + "/dlgtextbackground.ab". The dropdown index is
        /// translated to a category key, and -1 selects the full configuration list. The method
        /// then works out the single background type shared by all edited texts and highlights the
        /// entry with that type.
        /// </summary>
        private void ReshItemList(int categoryIndex, int backAnimStyleEnum)
        {
            string dirExtension = ScreenResolutionHelper.AddDirExtension;
            string manifestPath = ScreenResolutionHelper.ManifestPath;
            string assetPath = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgtextbackground.ab");
            if (!string.IsNullOrEmpty(dirExtension))
            {
                assetPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assetPath) + dirExtension,
                    System.IO.Path.GetFileName(assetPath));
            }

            GameObject tmiTemplate = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(assetPath,
                "TextBackgroundItem", false,
                string.IsNullOrEmpty(manifestPath) ? string.Empty :
                System.IO.Path.Combine(Application.streamingAssetsPath, manifestPath));
            List<TextBackgroundItem> objs = new List<TextBackgroundItem>();
            List<EffectBackGround.EffectBackData> backgrounds = new List<EffectBackData>();
            switch ((BackAnimStyleEnum)backAnimStyleEnum)
            {
                case BackAnimStyleEnum.StaticBack:
                    // categoryIndex changes meaning here, from dropdown option index to category
                    // key.
                    categoryIndex = _staticDropdownIds[categoryIndex];
                    if (categoryIndex == -1)
                    {
                        backgrounds = EffectCommon.Instance.StaticBackConf;
                    }
                    else
                    {
                        backgrounds = EffectCommon.Instance.StaticBackDrops[categoryIndex];
                    }

                    objs = _staticobjs;
                    break;
                case BackAnimStyleEnum.DynamicBack:
                    categoryIndex = _dynamicDropdownIds[categoryIndex];
                    if (categoryIndex == -1)
                    {
                        backgrounds = EffectCommon.Instance.DynamicBackConf;
                    }
                    else
                    {
                        backgrounds = EffectCommon.Instance.DynamicBackDrops[categoryIndex];
                    }

                    objs = _dynamicobjs;
                    break;
                case BackAnimStyleEnum.ParticlesBack:
                    backgrounds = EffectCommon.Instance.ParticlesBackConf;
                    objs = _particlesobjs;
                    break;
            }

            // Surplus pool entries are hidden, not destroyed. For example, a pool of 12 shown
            // against a category of 5 backgrounds hides entries 5 to 11 and keeps them for later
            // reuse.
            if (objs.Count > backgrounds.Count)
            {
                for (int i = backgrounds.Count; i < objs.Count; i++)
                {
                    objs[i].gameObject.SetActive(false);
                }
            }

            // Shared type of all edited texts, or None if they differ. [Wave, Wave] yields Wave;
            // [Wave, Glow] turns it to None at the second item, and both loops stop.
            EffectBackGround.EffectBackTypeEnum index = EffectBackGround.EffectBackTypeEnum.None;
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = GetEditItemTexts();
            if (editItemTexts != null)
            {
                bool caculatedIndex = false;
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    List<ItemText> items = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < items.Count; j++)
                    {
                        EffectBackGround.EffectBackTypeEnum temp =
                            (EffectBackGround.EffectBackTypeEnum)items[j].effectBackTypeEnum;
                        if (i == 0 && j == 0)
                        {
                            index = temp;
                        }
                        else
                        {
                            if (index != temp)
                            {
                                index = EffectBackGround.EffectBackTypeEnum.None;
                                caculatedIndex = true;
                                break;
                            }
                        }
                    }

                    if (caculatedIndex)
                    {
                        break;
                    }
                }
            }

            for (int i = 0; i < backgrounds.Count; i++)
            {
                EffectBackData effectBackData = backgrounds[i];
                TextBackgroundItem ti = null;
                if (i >= objs.Count)
                {
                    // New entries are parented with worldPositionStays false so they keep the
                    // prefab's local layout under the scroll content.
                    GameObject obj = Instantiate(tmiTemplate);
                    switch ((BackAnimStyleEnum)backAnimStyleEnum)
                    {
                        case BackAnimStyleEnum.StaticBack:
                            obj.transform.SetParent(_staticScrollView.content, false);
                            break;
                        case BackAnimStyleEnum.DynamicBack:
                            obj.transform.SetParent(_dynamicScrollView.content, false);
                            break;
                        case BackAnimStyleEnum.ParticlesBack:
                            obj.transform.SetParent(_particlesScrollView.content, false);
                            break;
                    }

                    ti = obj.AddComponent<TextBackgroundItem>();
                    objs.Add(ti);
                }
                else
                {
                    ti = objs[i];
                }

                ti.gameObject.SetActive(true);
                // The index i handed to Init is what OnClickItem uses to look the entry up in the
                // pool, so pool order must follow the order of backgrounds.
                ti.Init((BackAnimStyleEnum)backAnimStyleEnum, effectBackData, i, OnClickItem, OnIsHoverCall);

                // Only entries whose type equals the shared type receive true; with a mixed
                // selection the shared type is None.
                ti.OnClickBtn(index == effectBackData.EffectBackTypeEnum);
            }
        }

        /// <summary>
        /// Commits a background choice. Any hover snapshot is restored first, even when the click
        /// then returns early because this type is already selected. Otherwise the previous entry
        /// is cleared and the clicked entry becomes current. With no edited texts, or when a
        /// preview item exists, the result is a new text item; otherwise the edited texts are
        /// changed as one undo step.
        /// </summary>
        public void OnClickItem(BackAnimStyleEnum backAnimStyleEnum, EffectBackData effectBackData, int index,
            bool ison)
        {
            TextPreviewHelper.RestorePreviewText(_tempRecordInfo, false);
            if (currentClickItem != null)
            {
                if (selectedEffectType == effectBackData.EffectBackTypeEnum)
                {
                    return;
                }

                currentClickItem.OnClickBtn(false);
            }

            switch (backAnimStyleEnum)
            {
                case BackAnimStyleEnum.StaticBack:
                    currentClickItem = _staticobjs[index];
                    break;
                case BackAnimStyleEnum.DynamicBack:
                    currentClickItem = _dynamicobjs[index];
                    break;
                case BackAnimStyleEnum.ParticlesBack:
                    currentClickItem = _particlesobjs[index];
                    break;
                default:
                    currentClickItem = null;
                    break;
            }

            StopWaitPreviewTextBackground();
            Dictionary<global::PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts =
                GetEditItemTexts();
            // A preview item only exists if the hover happened while nothing was edited. It was
            // inserted unrecorded, so it is registered here through
            // ArtificialOperationItem.OnAddItem; without a preview item, a text is created with
            // record set to true.
            if (editItemTexts.Count == 0 || _previewItemText != null)
            {
                ItemText item = null;
                if (_previewItemText == null)
                {
                    item = CreateTextBackground(effectBackData, true);
                }
                else
                {
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, _previewItemText) ;
                    item = _previewItemText;
                    _previewItemText = null;
                }

                OnCreatedText(item);
            }
            else
            {
                ProfilerLog.StartRecord("文本-设置背景");
                UndoRedoItemTextModify undo = OnStartChangeTextProperty(editItemTexts);
                // Input fields are deactivated before the change, and the undo record is started
                // before that, so the recorded state comes before both.
                DeactivateInputField(editItemTexts);
                SetTextBackground(effectBackData, editItemTexts);
                AutoSetClearBGInteractable(editItemTexts);
                OnEndChangeTextPropertyAndAdjustBorder(editItemTexts, undo);
                ProfilerLog.EndRecord();
                ReshPanel();
                
            }
            // After the choice is stored, a new snapshot is taken, so a later restore returns to
            // this committed state rather than the state before it.
            TextBackgroundJson.WriteJson((int)effectBackData.EffectBackTypeEnum);
            _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
        }

        /// <summary>
        /// On hover enter, any pending preview is cancelled, the gizmo is hidden, the old snapshot
        /// is dropped and a new preview is scheduled with a hand cursor. On hover exit, an entry
        /// whose type is already selected is left alone. Any other entry has its snapshot restored
        /// and any preview item deleted, and the Clear button is refreshed.
        /// </summary>
        public void OnIsHoverCall(BackAnimStyleEnum backAnimStyleEnum, EffectBackData effectBackData, int index,
            bool ison)
        {
            StopWaitPreviewTextBackground();
            BasicOperation.EasyGizmoManager.Instance.ShowGizmo(!ison);
            if (ison)
            {
                _tempRecordInfo = null;
                _previewTask = Task.CreateTask(WaitPreviewTextBackground(backAnimStyleEnum, effectBackData), true);
                ShowHandCursor();
            }
            else
            {
                HideHandCursor();

                if (selectedEffectType == effectBackData.EffectBackTypeEnum)
                {
                    return;
                }

                TextPreviewHelper.RestorePreviewText(_tempRecordInfo, true);
                _tempRecordInfo = null;

                DeletePreviewItemText();
                AutoSetClearBGInteractable(GetEditItemTexts());
            }
        }

        /// <summary>
        /// Mirrors OnEnter: closes open dropdowns, removes an uncommitted preview item,
        /// unsubscribes every handler and undocks from DlgMain.
        /// </summary>
        protected override void OnExit()
        {
            _staticDropdown.Hide();
            _dynamicDropdown.Hide();
            base.OnExit();
            DeletePreviewItemText();
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
            //状态转换事件
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
            UndoRedoManager.Instance.OnRedoCompeleted -= OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= OnUndoCompeleted;
            UndoRedoManager.Instance.OnOperationClear -= OnOperationClear;
            DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
            if (dlgMain != null && dlgMain is IRightContainer dlg)
            {
                dlg.RemoveFromRightContainer(this);
            }
        }

        /// <summary>
        /// Switches DlgMain to the format menu bar with its text sub-bar, then opens text input on
        /// the new item so the user can type at once.
        /// </summary>
        private void OnCreatedText(ItemText itemText)
        {
            if (itemText != null)
            {
                DlgMain dlgMain = UIManager.Instance.GetExistDlg<DlgMain>();
                if (dlgMain != null)
                {
                    FormatMenuBar formatMenuBar = dlgMain.OnSwitchToMenuBar(typeof(FormatMenuBar)) as FormatMenuBar;
                    formatMenuBar.ShowChildMenuBar<TextFormatMenuBar>();
                }

                Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(itemText);
            }
        }

        /// <summary>
        /// Resets every edited text to no background with default vertical alignment. A text that
        /// still holds the STR_INPUT_TIP placeholder, which SetTextBackground inserts into empty
        /// texts, is emptied again. Each text's effect item is restyled to None with a callback
        /// that updates the text. The undo step ends without border adjustment, and the highlighted
        /// entry, the Clear button and the action number positions are refreshed afterwards.
        /// </summary>
        private void OnClearTextBackground()
        {
            ProfilerLog.StartRecord("文本-清除文字背景");
            Dictionary<global::PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts =
                GetEditItemTexts();

            UndoRedoItemTextModify undo = OnStartChangeTextProperty(editItemTexts);
            for (int i = 0; i < editItemTexts.Count; i++)
            {
                List<ItemText> items = editItemTexts.ElementAt(i).Value;
                for (int j = 0; j < items.Count; j++)
                {
                    ItemText item = items[j];
                    item.itemDataText.effectBackTypeEnum = (int)EffectBackGround.EffectBackTypeEnum.None;
                    item.TextAdaption = TextAdaption.IndentWhenOverflowed;
                    item.VerticalAlign = Text3DSetting.VerticalAlign;
                    if (item.Text == MultiLanguageDef.STR_INPUT_TIP)
                    {
                        item.Text = string.Empty;
                        item.ParagraphInfo = new List<Paragraph>();
                    }

                    TextInfo textInfo = TextInfo.ParseTextInfo(item);
                    (item.effectBackItem as EffectBackItem).ChangeStyle(EffectBackTypeEnum.None,
                        item.effectBackItem as EffectBackItem, ref textInfo, item.Root, () => { item.UpdateText(false); });
                    item.SetTextInfo(textInfo);
                }
            }

            OnEndChangeTextProperty(editItemTexts, undo);

            ProfilerLog.EndRecord();
            if (currentClickItem != null)
            {
                currentClickItem.OnClickBtn(false);
                currentClickItem = null;
            }

            AutoSetClearBGInteractable(GetEditItemTexts());
            OnTextBackGroundChanged();
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgTextBack_ClearTextBack));
        }

        private void OnTextBackGroundChanged()
        {
            ActionItemManager.Instance.RefreshActionNumListPos();
        }

        private void OnCloseSelf()
        {
            UIManager.Instance.Close(this);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgTextBack_CloseBackDlg));
        }

        /// <summary>
        /// The 0.25 s wait means a quick pass over entries triggers nothing, because hover exit
        /// stops the task first. The snapshot is taken before the change in both branches, so
        /// RestorePreviewText can undo it. The preview text is inserted with record false, and
        /// edited texts are changed without an undo record.
        /// </summary>
        IEnumerator WaitPreviewTextBackground(BackAnimStyleEnum backAnimStyleEnum, EffectBackData effectBackData)
        {
            yield return new WaitForSeconds(0.25f);
            Dictionary<global::PriviZo.DataProvider.BaseData.BaseInstance, List<ItemText>> editItemTexts =
                GetEditItemTexts();
            if (editItemTexts.Count == 0)
            {
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                _previewItemText = CreateTextBackground(effectBackData, false);
            }
            else
            {
                // Input fields are deactivated before the snapshot, so the restore does not bring
                // back a focused input state.
                DeactivateInputField(editItemTexts);
                _tempRecordInfo = TextPreviewHelper.RecordPreviewText();
                SetTextBackground(effectBackData, editItemTexts);
                DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            }

            _previewTask = null;
        }

        void StopWaitPreviewTextBackground()
        {
            if (_previewTask != null)
            {
                _previewTask.Stop();
                _previewTask = null;
            }
        }

        void DeletePreviewItemText()
        {
            if (_previewItemText != null)
            {
                FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage,
                    new List<BaseInstance>() { _previewItemText });
                _previewItemText = null;
            }
        }
        /// <summary>
        /// The hand cursor is queued at priority 50 and bound to this dialog's game object;
        /// HideHandCursor removes it by style.
        /// </summary>
        void ShowHandCursor()
        {
            CursorManager.Enqueue(new CursorInfo()
            {
                cursorStyle = CursorStyle.Hand,
                bindObj = this.gameObject,
                priority = 50,
            });
        }

        void HideHandCursor()
        {
            CursorManager.Dequeue(CursorStyle.Hand);
        }

        /// <summary>
        /// Must be called before any property changes, because the record captures the state at
        /// this point. Pair it with one of the two OnEnd methods below.
        /// </summary>
        UndoRedoItemTextModify OnStartChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            UndoRedoItemTextModify disposableUndoRedoItem = new UndoRedoItemTextModify();
            disposableUndoRedoItem.StartRecord(editItemTexts);
            return disposableUndoRedoItem;
        }

        /// <summary>
        /// Refreshes the text containers with automatic border adjustment, then closes the record.
        /// Only a record that reports IsVaild is pushed to the undo stack and followed by a page
        /// snapshot.
        /// </summary>
        void OnEndChangeTextPropertyAndAdjustBorder(Dictionary<BaseInstance, List<ItemText>> editItemTexts,
            UndoRedoItemTextModify undoRedo)
        {
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainterAndAutoAdjustBorder(editItemTexts);
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
            }
        }

        /// <summary>
        /// Same as the method above but without border adjustment; OnClearTextBackground uses this
        /// one.
        /// </summary>
        void OnEndChangeTextProperty(Dictionary<BaseInstance, List<ItemText>> editItemTexts,
            UndoRedoItemTextModify undoRedo)
        {
            DependencyInjection.Container.Resolve<TextSelection>().UpdateItemTextConainter(editItemTexts);
            if (undoRedo != null)
            {
                undoRedo.EndRecord();
                if (undoRedo.IsVaild())
                {
                    UndoRedoManager.Instance.AddOperation(undoRedo);
                    if (FileManager.Instance.CurrentFile != null)
                    {
                        SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                    }
                }
            }
        }

        /// <summary>
        /// record is false for hover previews and true for committed clicks, so only the committed
        /// item enters undo history through InsertDefaultText.
        /// </summary>
        private ItemText CreateTextBackground(EffectBackData effectBackData, bool record)
        {
            TextInfo textInfo = GetDefaultTextBackgroundTextInfo(effectBackData);
            return DependencyInjection.Container.Resolve<InsertItemText>()
                .InsertDefaultText(textInfo, record);
        }

        /// <summary>
        /// Starts from the default text info with a centred 500 by 84 box and finite line width;
        /// ItemTextFitTextBackground then adjusts it through ref for the chosen effect type.
        /// </summary>
        private TextInfo GetDefaultTextBackgroundTextInfo(EffectBackData effectBackData)
        {
            TextInfo textInfo = TextInfo.DefaultTextInfo();
            textInfo.effectBackTypeEnum = (int)effectBackData.EffectBackTypeEnum;
            textInfo.textAdaption = TextAdaption.IndentWhenOverflowed;
            textInfo.paragraphExtend.justify = Justify.Center;
            textInfo.verticalAlign = VerticalAlign.MiddleCenter;
            textInfo.isInfinityLineWidth = false;
            textInfo.textWidth = 500f;
            textInfo.textHeight = 84f;
            //修改文本的位置
            IEffectBackControl.ItemTextFitTextBackground(ref textInfo, effectBackData.EffectBackTypeEnum);
            return textInfo;
        }

        void DeactivateInputField(Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            for (int i = 0; i < editItemTexts.Count; i++)
            {
                List<ItemText> items = editItemTexts.ElementAt(i).Value;
                for (int j = 0; j < items.Count; j++)
                {
                    ItemText item = items[j];
                    // Root may be null, so the lookup is null-conditional and such texts are
                    // skipped.
                    FlyingText3DInput input = item.Root?.GetComponent<FlyingText3DInput>();
                    if (input != null && input.IsFocus)
                    {
                        input.DeactivateInputField();
                    }
                }
            }
        }

        /// <summary>
        /// Texts that are empty while a real effect is applied receive the STR_INPUT_TIP
        /// placeholder, with fresh paragraphs rebuilt through ParseTextInfo and AssembleParagraphs.
        /// Every text then gets the effect type, a fully transparent back colour that keeps its
        /// RGB, middle-centre alignment and finite line width.
        /// </summary>
        private void SetTextBackground(EffectBackData effectBackData,
            Dictionary<BaseInstance, List<ItemText>> editItemTexts)
        {
            for (int i = 0; i < editItemTexts.Count; i++)
            {
                List<ItemText> items = editItemTexts.ElementAt(i).Value;
                for (int j = 0; j < items.Count; j++)
                {
                    ItemText item = items[j];
                    if (string.IsNullOrEmpty(item.Text) && effectBackData.EffectBackTypeEnum !=
                        EffectBackTypeEnum.None)
                    {
                        item.Text = MultiLanguageDef.STR_INPUT_TIP;
                        item.ParagraphInfo = new List<Paragraph>();
                        TextInfo textInfo = TextInfo.ParseTextInfo(item);
                        TextDataConversionUtility.AssembleParagraphs(ref textInfo);
                        item.SetTextInfo(textInfo);
                    }

                    item.itemDataText.effectBackTypeEnum = (int)effectBackData.EffectBackTypeEnum;
                    item.BackColor = new Color32(item.BackColor.r, item.BackColor.g, item.BackColor.b, 0);
                    item.TextAdaption = TextAdaption.IndentWhenOverflowed;
                    item.VerticalAlign = VerticalAlign.MiddleCenter;
                    item.IsInfinityLineWidth = false;
                }
            }

            OnTextBackGroundChanged();
        }

        /// <summary>
        /// Filters the collected dictionary in place, keeping keys that are ItemText or
        /// ItemDynamicNumber. i only advances when a key is kept, because a removal shifts the
        /// later entries down. For example, keys [text, shape, number] keep text at 0, remove shape
        /// at 1, then keep number, which has moved to index 1.
        /// </summary>
        private Dictionary<BaseInstance, List<ItemText>> GetEditItemTexts()
        {
            var itemTexts = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
            int i = 0;
            while (i < itemTexts.Count)
            {
                var item = itemTexts.ElementAt(i);
                if (item.Key is ItemText || item.Key is ItemDynamicNumber)
                {
                    i++;
                    continue;
                }
                itemTexts.Remove(item.Key);
            }

            return itemTexts;
        }

        private void OnSelectedItemsChange(List<BaseInstance> items)
        {
            ReshPanel();
        }


        /// <summary>
        /// Undo, redo and clear events from other stacks are ignored; the panel refreshes only when
        /// the stack belongs to the current file.
        /// </summary>
        private void OnRedoCompeleted(object sender, RedoEventArgs arg)
        {
            System.Object obj = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (obj == FileManager.Instance.CurrentFile)
            {
                ReshPanel();
            }
        }

        private void OnUndoCompeleted(object sender, UndoEventArgs arg)
        {
            System.Object obj = UndoRedoManager.Instance.GetStackMappingObject(arg.Stack);
            if (obj == FileManager.Instance.CurrentFile)
            {
                ReshPanel();
            }
        }

        private void OnOperationClear(object sender, UndoRedoOpeationClearEventArgs e)
        {
            System.Object obj = UndoRedoManager.Instance.GetStackMappingObject(e.Stack);
            if (obj == FileManager.Instance.CurrentFile)
            {
                ReshPanel();
            }
        }

        /// <summary>
        /// Syncs the dialog with the edited texts. Nothing edited, mixed types, or a single type of
        /// None all clear the highlight and reset the slider to 0.5, disabled, and on init open the
        /// static tab. A single real type selects its tab, highlights the matching entry and loads
        /// the slider. Each call drops any hover snapshot.
        /// </summary>
        public void ReshPanel(bool isInit = false)
        {
            _tempRecordInfo = null;
            Dictionary<BaseInstance, List<ItemText>> editItemTexts = GetEditItemTexts();
            editItemTexts = GetEditItemTexts();
            AutoSetClearBGInteractable(editItemTexts);
            List<EffectBackTypeEnum> results = new List<EffectBackTypeEnum>();
            if (editItemTexts.Count == 0 || editItemTexts == null)
            {
                if (currentClickItem != null)
                {
                    currentClickItem.OnClickBtn(false);
                    currentClickItem = null;
                }

                if (isInit)
                {
                    ChangeTextBackStyle(true, BackAnimStyleEnum.StaticBack);
                }

                _particlesSlider.value = 0.5f;
                _particlesSlider.interactable = false;
            }
            else
            {
                ItemText lastParticleItemText = null;
                for (int i = 0; i < editItemTexts.Count; i++)
                {
                    List<ItemText> items = editItemTexts.ElementAt(i).Value;
                    for (int j = 0; j < items.Count; j++)
                    {
                        ItemText item = items[j];
                        EffectBackGround.EffectBackTypeEnum temp =
                            (EffectBackGround.EffectBackTypeEnum)item.itemDataText.effectBackTypeEnum;
                        // results collects distinct types in first-seen order, and
                        // lastParticleItemText is the text that introduced the newest one. Once
                        // only one type is found, that text is the first edited text.
                        if (!results.Contains(temp))
                        {
                            lastParticleItemText = item;
                            results.Add(temp);
                        }

                        // A second distinct type means the selection is mixed, so the method
                        // returns here without showing any type.
                        if (results.Count >= 2)
                        {
                            if (currentClickItem != null)
                            {
                                currentClickItem.OnClickBtn(false);
                                currentClickItem = null;
                            }

                            if (isInit)
                            {
                                ChangeTextBackStyle(true, BackAnimStyleEnum.StaticBack);
                            }
                            _particlesSlider.value = 0.5f;
                            _particlesSlider.interactable = false;
                            return;
                        }
                    }
                }

                if (results[0] == EffectBackGround.EffectBackTypeEnum.None)
                {
                    if (currentClickItem != null)
                    {
                        currentClickItem.OnClickBtn(false);
                        currentClickItem = null;
                    }

                    if (isInit)
                    {
                        ChangeTextBackStyle(true, BackAnimStyleEnum.StaticBack);
                    }

                    _particlesSlider.value = 0.5f;
                    _particlesSlider.interactable = false;
                }
                else
                {
                    if (currentClickItem != null)
                    {
                        if (currentClickItem._data.EffectBackTypeEnum != results[0])
                        {
                            currentClickItem.OnClickBtn(false);
                            currentClickItem = null;
                        }
                    }

                    // EffectBackTypeEnumForStyles maps the effect type to the tab it belongs to.
                    EffectBackGround.BackAnimStyleEnum index =
                        EffectBackGround.EffectCommon.Instance.EffectBackTypeEnumForStyles[results[0]];
                    List<TextBackgroundItem> objs = new List<TextBackgroundItem>();
                    switch (index)
                    {
                        case EffectBackGround.BackAnimStyleEnum.StaticBack:
                            objs = _staticobjs;
                            // Setting isOn raises onValueChanged only when the state changes,
                            // which runs OnToogleClick and logs a statistic. ChangeTextBackStyle
                            // is then called directly, so the page switches even when the toggle
                            // was already on.
                            _staticTog.isOn = true;
                            _dynamicTog.isOn = false;
                            _particlesTog.isOn = false;
                            break;
                        case EffectBackGround.BackAnimStyleEnum.DynamicBack:
                            objs = _dynamicobjs;
                            _staticTog.isOn = false;
                            _dynamicTog.isOn = true;
                            _particlesTog.isOn = false;
                            break;
                        case EffectBackGround.BackAnimStyleEnum.ParticlesBack:
                            objs = _particlesobjs;
                            _staticTog.isOn = false;
                            _dynamicTog.isOn = false;
                            _particlesTog.isOn = true;
                            break;
                    }

                    ChangeTextBackStyle(true, index);
                    // Only entries in the tab's current category are searched, so if the type is
                    // not in the shown category, nothing is highlighted.
                    for (int i = 0; i < objs.Count; i++)
                    {
                        TextBackgroundItem obj = objs[i];
                        if (obj._data.EffectBackTypeEnum == results[0])
                        {
                            obj.OnClickBtn(true);
                            currentClickItem = obj;
                            if (lastParticleItemText != null)
                            {
                                _particlesSlider.value =
                                    lastParticleItemText.itemDataText.particleValue;
                            }

                            break;
                        }
                    }

                    // results holds a single type at this point, so the slider is enabled only
                    // when that type is Particles_Handwriting or Dynamic_Particle.
                    bool isCanModify = true;
                    for (int i = 0; i < results.Count; i++)
                    {
                        if (!(results[i] == EffectBackGround.EffectBackTypeEnum.Particles_Handwriting
                        || results[i] == EffectBackGround.EffectBackTypeEnum.Dynamic_Particle))
                        {
                            isCanModify = false;
                            break;
                        }
                    }

                    _particlesSlider.interactable = isCanModify;
                }
            }
        }

        /// <summary>
        /// Any state transition closes the dialog; OnExit then does the cleanup.
        /// </summary>
        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Leaves focus alone when a text item already has it; otherwise, when exactly one object
        /// is being edited, focus moves to that object's FocusItem.
        /// </summary>
        public override void GotFocus()
        {
            base.GotFocus();
            if (FocusControl.Instance.CurrentFocus is FocusItemText)
            {
                return;
            }

            Dictionary<BaseInstance, List<ItemText>> editItemTexts = GetEditItemTexts();
            if (editItemTexts.Count == 1)
            {
                FocusControl.Instance.SetFocus(editItemTexts.ElementAt(0).Key.Root.GetComponent<FocusItem>());
            }
        }

        /// <summary>
        /// Waits for the end of the frame so the freshly shown page has been laid out, then scrolls
        /// to the first highlighted entry, or to the top if there is none. Each entry is placed at
        /// index times (cellSize.y + spacing.y). For example, a 400 viewport with 10 top and 10
        /// bottom padding shows 380; with content 1000 and position 1, the view spans 0 to 380. A
        /// cell of 100 with spacing 20 puts index 4 at 480 to 580, which lies outside, so pos = 480
        /// / 620 ≈ 0.774 and the normalized position becomes 0.226.
        /// </summary>
        IEnumerator ScrollToShowSelectFX(ScrollRect scrollRect, List<TextBackgroundItem> items)
        {
            yield return new WaitForEndOfFrame();
            int index = -1;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].IsHighlight)
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index >= 0)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.transform as RectTransform);
                GridLayoutGroup layoutGroup = scrollRect.content.GetComponent<GridLayoutGroup>();
                float showHeight = scrollRect.viewport.rect.height - layoutGroup.padding.top - layoutGroup.padding.bottom;
                float contentLength = scrollRect.content.rect.height;
                float overflowWidth = contentLength - showHeight;
                float seekViewportTopPos = (1 - scrollRect.verticalNormalizedPosition) * (contentLength < showHeight ? 0 : overflowWidth);
                float seekViewportBottomPos = seekViewportTopPos + showHeight;
                float itemHeight = layoutGroup.cellSize.y;
                float itemTopPos = (itemHeight + layoutGroup.spacing.y) * index;
                float itemBottomPos = itemTopPos + itemHeight;
                if (itemTopPos < seekViewportTopPos || itemBottomPos > seekViewportBottomPos)
                {
                    float pos = itemTopPos / (contentLength - showHeight);
                    scrollRect.verticalNormalizedPosition = 1 - Mathf.Clamp01(pos);
                }
            }
            else
            {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        /// <summary>
        /// Relabels the dropdowns only once OnEnter has built them, checked through the option
        /// count being categories + 1. Labels are reapplied in the same enumeration order OnEnter
        /// used. The caption is set explicitly because changing an option's text does not refresh
        /// the caption shown.
        /// </summary>
        protected override void SetLanguage()
        {
            if (_staticDropdown != null && _staticDropdown.options != null &&
                _staticDropdown.options.Count == EffectCommon.Instance.StaticBackDrops.Count + 1)
            {
                _staticDropdown.options[0].text =
                    MultiLanguageManager.Instance.GetStringByID("Transition_All");
                int i = 1;
                foreach (var e in EffectCommon.Instance.StaticBackDrops)
                {
                    _staticDropdown.options[i].text = MultiLanguageManager.Instance
                        .GetStringByID(EffectCommon.Instance.ClassiFicationConf[e.Key]);
                    i++;
                }

                _staticDropdown.captionText.text = _staticDropdown.options[_staticDropdown.value].text;
            }

            if (_dynamicDropdown != null && _dynamicDropdown.options != null &&
                _dynamicDropdown.options.Count == EffectCommon.Instance.DynamicBackDrops.Count + 1)
            {
                _dynamicDropdown.options[0].text =
                    MultiLanguageManager.Instance.GetStringByID("Transition_All");
                int i = 1;
                foreach (var e in EffectCommon.Instance.DynamicBackDrops)
                {
                    _dynamicDropdown.options[i].text = MultiLanguageManager.Instance
                        .GetStringByID(EffectCommon.Instance.ClassiFicationConf[e.Key]);
                    i++;
                }

                _dynamicDropdown.captionText.text = _dynamicDropdown.options[_dynamicDropdown.value].text;
            }
        }


        /// <summary>
        /// Index is the dropdown option index and value is the category key, or -1 for all; both
        /// lists are rebuilt in OnEnter and read by ReshItemList.
        /// </summary>
        public List<int> _staticDropdownIds = new List<int>();
        public List<int> _dynamicDropdownIds = new List<int>();
    }
}
