/*
 * Drives the AI assistant's dialogue-editing dialog, keeping a tree list in step with the shared
 * talk list held by AITalkingDataManager. OnEnter wires the UI once: size fitters, the tree and
 * its item template, the buttons and the localized texts. OnEnable rebuilds the tree and
 * subscribes to manager events, and OnDisable stops the AI, clears the tree and unsubscribes. The
 * add button and drag reordering change the talk list themselves and push undo/redo operations,
 * while the manager's add, delete and move events rebuild or prune the tree. While focused, the
 * dialog maps undo/redo shortcuts, and the add button stays enabled only while fewer than 50 lines
 * exist.
 */
using AIAssistant;
using AIAssistantComponent;
using MultiLanguage;
using PriviZo.DataProvider.BaseData;
using static PriviZo.InputEvent.KeyboardManager;
using PriviZo.UIFitter;
using PriviZo.UndoRedo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GalroRo;
using SylaTec;
using EltaTix.UndoRedoOperations;

namespace EltaTix
{
    /// <summary>
    /// AI助手编辑弹窗
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaiassistantedit.ab")]
    public class DlgAIAssistantEdit : DlgFocusable
    {
        private Transform _container; //弹窗容器
        /// <summary>
        /// Centre of the preview area; OnCharacterCompleted turns its world position into a
        /// viewport point to place the character.
        /// </summary>
        private Transform _preview; //预览Model根节点、中心点

        private Button _addBtn; //添加台词按钮
        private Button _closeBtn; //窗口关闭按钮
        private Button _finishBtn; //完成按钮
        private Button _lastBtn; //上一步按钮

        private GameObject _itemPrefab; //列表Prefab

        private AIAssistantTalkTree _talkTree; //树列表组件
        private UIFitterGroup _UIFitterGroup;

        private Text _title; //标题
        private Text _talkTitle; //台词区标题
        private Text _btnAddTalkText; //添加台词按钮
        private Text _btnPreviewText; //预览台词按钮
        private Text _btnFinishText; //完成按钮

        /// <summary>
        /// TalkList indexes of the dragged entries, filled by OnBeginDrag and read by OnEndDrag, so
        /// a drag must begin before it ends; listDragEndIndex holds their tree indexes after the
        /// drop.
        /// </summary>
        private List<int> listDragBeginIndex = new List<int>();
        private List<int> listDragEndIndex = new List<int>();

        protected override void OnEnter()
        {
            base.OnEnter();

            _container = this.transform.Find("Container");
            _container.gameObject.AddComponent<UIMiddleCenterAdapter>();
            _UIFitterGroup = _container.AddComponent<UIFitterGroup>();
            var heightFitter = _container.GetComponent<UIVerticalFitter>();
            var widthFitter = _container.GetComponent<UIHorizontalFitter>();
            // Minimums scale with the resolution ratio, e.g. a ratio of 1.5 gives a minimum height
            // of 720 and width of 1155; maximums are the container's authored size, so the dialog
            // can shrink but never grow past the prefab.
            heightFitter.MinValue = (float)(480 * ScreenResolutionHelper.ScaleRatio);
            heightFitter.MaxValue = (_container.transform as RectTransform).sizeDelta.y;
            widthFitter.MinValue = (float)(770 * ScreenResolutionHelper.ScaleRatio);
            widthFitter.MaxValue = (_container.transform as RectTransform).sizeDelta.x;
            _preview = _container.Find("Top/Middle/Preview/Center");
            _container.Find("Top/Middle/Edit/EnterExit/Enter").gameObject.AddComponent<AIAssistantEnterExitItem>();
            _container.Find("Top/Middle/Edit/EnterExit/Exit").gameObject.AddComponent<AIAssistantEnterExitItem>();

            //初始化树形列表
            _talkTree = _container.Find("Top/Middle/Edit/Talk/Scroll View").gameObject.AddComponent<AIAssistantTalkTree>();
            // The prefab row becomes the tree's item template and is then hidden so it never shows
            // as a row itself.
            _itemPrefab = _container.Find("Top/Middle/Edit/Talk/Scroll View/Viewport/Content/ItemPrefab").gameObject;
            _itemPrefab.AddComponent<AIAssistantTalkItem>();
            _talkTree.AddItemTemplate<AIAssistantTalkItem>(_itemPrefab.gameObject);
            _itemPrefab.SetActive(false);
            // The drag handlers record indexes before and after the drop, which OnEndDrag needs to
            // build the move and its undo entry.
            _talkTree.onBeginDrag.AddListener(OnBeginDrag);
            _talkTree.onEndDrag.AddListener(OnEndDrag);

            //添加台词按钮
            _addBtn = TransformHelper.FindComponent<Button>(_container, "Top/Middle/Edit/Talk/Scroll View/Viewport/Content/AddButton/Button", OnAddButtonClick);

            //关闭按钮
            _closeBtn = TransformHelper.FindComponent<Button>(_container, "Window/CloseButton", OnCloseButtonClick);

            //完成按钮
            _finishBtn = TransformHelper.FindComponent<Button>(_container, "Top/Bottom/FinishButton", OnFinishButtonClick);

            //上一步按钮
            _lastBtn = TransformHelper.FindComponent<Button>(_container, "Top/Bottom/LastButton", OnLastBtnClick);

            //标题
            this._title = _container.Find("Window/Title").GetComponent<Text>();

            //台词区标题
            this._talkTitle = _container.Find("Top/Middle/Edit/Talk/Tip/Text").GetComponent<Text>();

            //添加台词按钮
            this._btnAddTalkText = _addBtn.transform.Find("Text").GetComponent<Text>();

            //预览台词按钮
            this._btnPreviewText = _lastBtn.transform.Find("Text").GetComponent<Text>();

            //完成按钮
            this._btnFinishText = _finishBtn.transform.Find("Text").GetComponent<Text>();

            // Must run after the Text lookups above, since it writes into all five of them.
            SetLanguage();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // The tree is cleared in OnDisable, so each showing rebuilds it from the current talk
            // list.
            UpdateTalkList();

            // With an empty list, one blank talk entry is seeded so the user has a row to edit;
            // unlike the add button, this records no undo operation.
            if (AITalkingDataManager.Instance.TalkList?.Count < 1)
            {
                var data = new AITalkingData(null, AITalkingDataType.Talk, true);
                AITalkingDataManager.Instance.TalkList.Add(data);
                _talkTree.AddItem<AIAssistantTalkItem>(null, data);
                _talkTree.Refresh(true);
            }

            //数字人为空，不可以立即生成
            if (AIManager.Instance.CurrentAI?.character == null)
            {
                // Only OnGenerateCompleted turns the finish button back on.
                _finishBtn.interactable = false;
            }

            //添加台词按钮
            if (AITalkingDataManager.Instance.TalkList.Count >= 50)
            {
                // Same 50-entry cap that CheckAddButton applies later.
                _addBtn.interactable = false;
            }

            // Each subscription here is removed in OnDisable with the same handler, so a hidden
            // dialog gets no manager callbacks.
            AIManager.Instance.OnGenerateCompleted += OnGenerateCompleted;
            AITalkingDataManager.Instance.OnTalkListDeleted += OnTalkListDeleted;
            AITalkingDataManager.Instance.OnTalkListAdded += OnTalkListAdded;
            AITalkingDataManager.Instance.OnTalkListMoved += OnTalkListMoved;
            PPTStateManager.Instance.OnBeforeStateTransition += Instance_OnBeforeStateTransition;
            UIFitterGroupManager.Instance.AddGroup(_UIFitterGroup);
            AIAssistant.CharacterModuleHelper.OnGenerateCharacterCompleted += OnCharacterCompleted;

            // A character that finished loading before this dialog opened won't raise the event
            // again, so it is positioned at once.
            if (AIManager.Instance.CurrentAI?.character != null)
            {
                OnCharacterCompleted(AIManager.Instance.CurrentAI.character);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            //数据发生变化
            OnDataChanged();
            // Paired with UpdateTalkList in OnEnable, so the tree never carries rows from an
            // earlier showing.
            _talkTree.ClearItems();

            AITalkingDataManager.Instance.OnTalkListDeleted -= OnTalkListDeleted;
            AITalkingDataManager.Instance.OnTalkListAdded -= OnTalkListAdded;
            AITalkingDataManager.Instance.OnTalkListMoved -= OnTalkListMoved;
            AIManager.Instance.OnGenerateCompleted -= OnGenerateCompleted;
            PPTStateManager.Instance.OnBeforeStateTransition -= Instance_OnBeforeStateTransition;
            UIFitterGroupManager.Instance.RemoveGroup(_UIFitterGroup);
            AIAssistant.CharacterModuleHelper.OnGenerateCharacterCompleted -= OnCharacterCompleted;
        }

        public override void GotFocus()
        {
            base.GotFocus();
            // Keyboard shortcuts reach this dialog only while it has focus; LostFocus removes the
            // target again.
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyboardEventListener);
        }

        public override void LostFocus()
        {
            base.LostFocus();
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
        }

        /// <summary>
        /// 更新台词列表
        /// </summary>
        private void UpdateTalkList()
        {
            // A full rebuild: every row is recreated from TalkList in order, then the tree is
            // refreshed once and the add button cap is checked again.
            _talkTree.ClearItems();
            for (int i = 0; i < AITalkingDataManager.Instance.TalkList.Count; i++)
            {
                _talkTree.AddItem<AIAssistantTalkItem>(null, AITalkingDataManager.Instance.TalkList[i]);
            }
            _talkTree.Refresh(false);

            CheckAddButton();
        }

        private void CheckAddButton()
        {
            // E.g. 49 entries leave the button enabled; at 50 it is disabled.
            if (AITalkingDataManager.Instance.TalkList.Count < 50)
            {
                _addBtn.interactable = true;
            }
            else
            {
                _addBtn.interactable = false;
            }
        }

        protected override void CloseSelf()
        {
            // Focus is dropped before the base close runs.
            FocusControl.Instance.LostFocus(this);
            base.CloseSelf();
        }

        //设置界面多语言变化
        protected override void SetLanguage()
        {
            this._title.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_Title");
            this._talkTitle.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AITalkTitle");
            this._btnAddTalkText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_BtnAddAITalkText");
            this._btnPreviewText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_BtnLast");
            this._btnFinishText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_BtnFinish");
        }

        private void OnEndDrag(List<UTreeData> datas, UTreeData willReplaceTreeData, UIListTreeCtrl.DragItemStatus status)
        {
            // Dragged entries are gathered in drag order together with their new tree positions;
            // entries whose tree data is not an AITalkingData are skipped.
            listDragEndIndex.Clear();

            List<AITalkingData> listData = new List<AITalkingData>();
            if (datas != null && datas.Count >= 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    if (datas[i].data != null && datas[i].data is AITalkingData data)
                    {
                        listData.Add(data);

                        var endIndex = _talkTree.GetTreeItemIndexByTreeData(data);
                        if (endIndex >= 0)
                        {
                            listDragEndIndex.Add(endIndex);
                        }
                    }
                }
            }

            if (listData.Count > 0)
            {
                // MoveData applies the reorder on the current page; only when it reports a move is
                // an undo operation added and the tree refreshed, so a rejected drag leaves no
                // history.
                bool isMove = AITalkingDataManager.Instance.MoveData(FileManager.Instance.CurrentFile.CurrentPage.PageID, listData, listDragBeginIndex, listDragEndIndex);
                if (isMove)
                {
                    var undoredoOperation = new UndoRedoAITalkDataMove(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, listData, listDragBeginIndex, listDragEndIndex);
                    UndoRedoManager.Instance.AddOperation(undoredoOperation);
                    _talkTree.Refresh(false);
                }
            }
        }

        private void OnBeginDrag(List<UTreeData> datas)
        {
            listDragBeginIndex.Clear();
            //设置树形列表拖动数据起始位置
            if (datas != null && datas.Count > 0)
            {
                for (int i = 0; i < datas.Count; i++)
                {
                    // Indexes come from TalkList, not the tree; an entry not found there returns
                    // -1 and is dropped.
                    int beginIndex = AITalkingDataManager.Instance.TalkList.IndexOf(datas[i].data as AITalkingData);

                    if (beginIndex >= 0)
                    {
                        listDragBeginIndex.Add(beginIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 添加台词数据
        /// </summary>
        private void OnAddButtonClick()
        {
            //数据发生变化
            OnDataChanged();
            // OnDataChanged above stops the AI first; the blank entry is appended to the end of
            // both TalkList and the tree before the scroll position is reset.
            var data = new AITalkingData(null, AITalkingDataType.Talk, true);
            AITalkingDataManager.Instance.TalkList.Add(data);
            _talkTree.AddItem<AIAssistantTalkItem>(null, data);
            _talkTree.Refresh(true);
            _talkTree.SetScrollBarValue(0);

            // The undo operation keeps the added data object so undoing can remove that same
            // entry.
            var undoredoOperation = new UndoRedoAITalkDataAdd(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, data);
            UndoRedoManager.Instance.AddOperation(undoredoOperation);

            // Re-checks the cap, e.g. adding the 50th entry disables the button.
            CheckAddButton();
        }

        private void OnLastBtnClick()
        {            
            // Each navigation button closes the dialog first and then hands control to AIManager:
            // back to the choose step here, finishing the preview below, or leaving edit mode on
            // close.
            CloseSelf();
            AIManager.Instance.EnterChoose(false);
        }

        private void OnFinishButtonClick()
        {
            CloseSelf();
            AIManager.Instance.FinishPreview();
        }

        private void OnCloseButtonClick()
        {
            CloseSelf();
            AIManager.Instance.ExitEdit(true);
        }

        /// <summary>
        /// 删除台词
        /// </summary>
        /// <param name="data"></param>        
        private void OnTalkListDeleted(AITalkingData data)
        {
            //数据发生变化
            OnDataChanged();

            //添加台词按钮状态更新
            CheckAddButton();

            //树形列表操作，可能会出现一个数据对应多个item
            List<UTreeData> treeDatas = new List<UTreeData>();
            // Matches are gathered first and removed afterwards, so removing rows does not shift
            // TreeRootList while it is being scanned; matching is by reference.
            for (int i = 0; i < _talkTree.TreeRootList.Count; i++)
            {
                if (_talkTree.TreeRootList[i].data as AITalkingData == data)
                {
                    treeDatas.Add(_talkTree.TreeRootList[i]);
                }
            }

            for (int i = 0; i < treeDatas.Count; i++)
            {
                _talkTree.RemoveItem(treeDatas[i]);
            }

            _talkTree.Refresh(false);
        }

        /// <summary>
        /// 添加台词数据
        /// </summary>
        /// <param name="data"></param>
        private void OnTalkListAdded(AITalkingData data)
        {
            // Added entries rebuild the whole tree rather than inserting one row.
            UpdateTalkList();
        }

        /// <summary>
        /// 移动台词
        /// </summary>
        private void OnTalkListMoved()
        {
            //数据发生变化
            OnDataChanged();
            UpdateTalkList();
        }

        /// <summary>
        /// 生成结束调用
        /// </summary>
        private void OnGenerateCompleted()
        {
            //可点击  完成按钮
            _finishBtn.interactable = true;
        }

        /// <summary>
        /// 数据发生变化
        /// </summary>
        private void OnDataChanged()
        {
            // Every data change (disable, add, delete, move) stops the AI by this call.
            AIManager.Instance.AIStop(true);
        }

        private void OnKeyboardEventListener(ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // Undo is tested before redo, so a key event matching both runs undo only; a null
                // event is ignored.
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    UndoRedoManager.Instance.Undo();
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    UndoRedoManager.Instance.Redo();
                }
            }
        }

        private void Instance_OnBeforeStateTransition(object sender, StateBeforeTransitionEventArgs e)
        {
            // Switching from edit to play closes the dialog exactly as the close button does,
            // which also exits AI edit mode.
            if (e.TargetState == FSMStateEnum.Play && e.CurState == FSMStateEnum.Edit)
            {
                OnCloseButtonClick();
            }
        }

        /// <summary>
        /// 数字人加载完成后
        /// </summary>
        /// <param name="cha"></param>
        private void OnCharacterCompleted(CharacterEx cha)
        {
            if (_preview != null)
            {
                Vector3 screenPos = _preview.transform.position;
                // Viewport coordinates run 0 to 1, so a preview centred on the UI camera's view
                // gives (0.5, 0.5) for the AI root's screen position.
                Vector3 point = CameraManager.UICamera.WorldToViewportPoint(screenPos);
                AIManager.Instance.SetScreenPosition(new Vector2(point.x, point.y), AIManager.Instance.CurrentAI?.Root, false);
            }
        }
    }
}
