/*
 * Keeps the numbered action badges next to each item on the current page of the open file in step
 * with the page's action list, the selection and the layout. It builds one badge column (an
 * ActionList) per item id and one ActionItem toggle per action, numbering the toggles in play
 * order. Selection flows both ways: toggling a badge selects or deselects in ActionSelection, and
 * ActionSelection and ItemSelection events set the toggles. FileManager, drag, gizmo, playback,
 * undo/redo, page scale and resolution events trigger a rebuild, a renumbering or a repositioning.
 * Instance must be fetched and Initialize called before any of this runs; Release undoes it.
 */
using Autofac;
using BasicOperation;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.UndoRedo;
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.UndoRedoOperations;
using EltaTix.UndoRedoOperations;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace EltaTix
{
    /// <summary>
    /// Single shared instance obtained through Instance. Initialize and Release toggle
    /// ShowActionItem, so calling either one twice does not subscribe or unsubscribe handlers
    /// twice.
    /// </summary>
    public class ActionItemManager
    {
        /// <summary>
        /// Template for one badge column per item. It stays null when the asset bundle load does
        /// not return both prefabs.
        /// </summary>
        private readonly GameObject _prefabActionNumList;
        /// <summary>
        /// Template for a single numbered toggle. It is instantiated once per action inside its
        /// item's column.
        /// </summary>
        private readonly GameObject _prefabActionNum;
        /// <summary>
        /// Running display number used while badges are created or renumbered. It starts at -1 so
        /// that the first action always gets 0.
        /// </summary>
        private int _curIndex;
        /// <summary>
        /// Gap, in the local units of the UI follow canvas, between the right edge of a badge
        /// column and the left edge of its item's bounds.
        /// </summary>
        private const int SPACE_DISTANCE = 10;
        /// <summary>
        /// One column per item id. Every action of the same item places its toggle under the same
        /// Root.
        /// </summary>
        private readonly Dictionary<String, ActionList> _listDict;
        /// <summary>
        /// Toggles in the same order as the page's action list. Move events index into it by
        /// PreIndex, and ResetIndex relies on this order for numbering.
        /// </summary>
        private readonly List<ActionItem> _actionItems;
        /// <summary>
        /// The toggles currently shown as on through AddSelectedItem. This can differ from isOn set
        /// directly by OnActionSelect and OnActionDeselect.
        /// </summary>
        private readonly List<ActionItem> _selectedActionItems;

        /// <summary>
        /// Item ids with an action currently playing. Their columns stay hidden, and
        /// AdjustActionNumListPos will not re-show them until the id is removed.
        /// </summary>
        private readonly List<string> _itemPlaying;

        /// <summary>
        /// Raised around batch Select calls so that IsMultiSelect reports true and
        /// OnActionsSelected does not clear earlier picks in the same batch.
        /// </summary>
        private bool _isMultiSelect;

        //onToggleValueChanged通知
        public Action<bool, ActionData> onToggleValueChanged;

        /// <summary>
        /// Private so that only Instance creates the manager. Construction loads both prefabs from
        /// a bundle under streamingAssetsPath.
        /// </summary>
        private ActionItemManager()
        {
            _prefabActionNumList = null;
            _prefabActionNum = null;
            _curIndex = -1;
            _listDict = new Dictionary<string, ActionList>();
            _actionItems = new List<ActionItem>();
            _selectedActionItems = new List<ActionItem>();
            _itemPlaying = new List<string>();
            // A non-empty directory suffix here redirects the bundle to a sibling folder. A
            // non-empty manifest path is combined with streamingAssetsPath before loading.
            string szFold = ScreenResolutionHelper.AddDirExtension;
            string szManifestPath = ScreenResolutionHelper.ManifestPath;

            string szAssetBundlePath = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, @"ThirdPlugins/3DPPTEditor/actionitem.ab");
            // The suffix is appended to the directory name, not added as a subfolder. With suffix
            // "_x", ".../3DPPTEditor/actionitem.ab" becomes ".../3DPPTEditor_x/actionitem.ab".
            if (!string.IsNullOrEmpty(szFold))
                szAssetBundlePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(szAssetBundlePath) + szFold, System.IO.Path.GetFileName(szAssetBundlePath));
            List<string> list = new List<string>() { "ActionNumList", "ActionNum" };
            List<GameObject> values = new List<GameObject>();
            // An empty manifest string is passed when no manifest path is configured.
            ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetListAndAutoUnload(szAssetBundlePath, list, ref values, false, string.IsNullOrEmpty(szManifestPath) ? string.Empty : System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, szManifestPath));
            // The prefabs are assigned by position, matching the order of the names list. Any
            // other count leaves both prefabs null.
            if (values.Count == 2)
            {
                _prefabActionNumList = values[0];
                _prefabActionNum = values[1];
            }
        }

        //初始化动作栏节点
        public void Initialize()
        {
            // Subscriptions happen only on the first call after construction or Release. Later
            // calls only rebuild the badges.
            if (ShowActionItem == false)
            {
                ShowActionItem = true;
                // These handlers and the ones added in AddListener are attached to the same
                // ActionSelection events, so both sets run. These set isOn only; the AddListener
                // ones also maintain _selectedActionItems.
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect += OnActionSelect;
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionDeselect += OnActionDeselect;
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionClear += OnActionClear;
                AddListener();
            }
            RefreshActionItems();
        }

        public void Release()
        {
            // Only an initialized manager tears down. It unsubscribes both handler sets and
            // destroys every badge object.
            if (ShowActionItem == true)
            {
                ShowActionItem = false;
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionSelect -= OnActionSelect;
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionDeselect -= OnActionDeselect;
                DependencyInjection.Container.Resolve<ActionSelection>().OnActionClear -= OnActionClear;
                RemoveListener();
                RemoveActionItems();
            }
        }

        /// <summary>
        /// Wires every event source the badges depend on. RemoveListener detaches the same handlers
        /// from the same sources.
        /// </summary>
        private void AddListener()
        {
            // 注册
            var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            // ItemSelection or ActionSelection may resolve to null; each is wired only when it is
            // present.
            if (itemSelection != null) itemSelection.onSelectedItemsChanged += OnSelectedItemsChanged;

            var actionSelection = DependencyInjection.Container.Resolve<ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionSelect += OnActionsSelected;
                actionSelection.OnActionDeselect += OnActionsDeselected;
                actionSelection.OnActionClear += OnActionsClear;
            }

            // Item and file lifecycle events. Page or file changes rebuild everything, while item,
            // action add, remove and move events patch the lists in place.
            FileManager.Instance.OnItemRemoveStart += Instance_OnItemRemoveStart;
            FileManager.Instance.OnItemRemoved += Instance_OnItemRemoved;
            FileManager.Instance.OnFileCloseStart += Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
            FileManager.Instance.OnSwitchPage += Instance_OnSwitchPage;

            FileManager.Instance.OnItemAdded += Instance_OnItemAdded;
            FileManager.Instance.OnActionAdded += Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved += Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved += Instance_OnActionMoved;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;

            // A drag hides the columns of the selected items, and its end repositions all columns,
            // mirroring the gizmo BeginOper and EndOper events.
            BasicOperationModule.Instance.OnMouseDragStart += OnBeginDrag;
            BasicOperationModule.Instance.OnMouseDragEnd += OnEndDrag;
            //gizmo2d
            BasicOperation.OperationManager.Instance.AddGizmo2DEventListener(OnGizmo2DEvent);

            //ActionModule
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionCompleteEvent).AddListener(OnActionCompeleted);
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionRevertEvent).AddListener(OnActionRevert);
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionStartEvent).AddListener(OnActionStart);
            // After undo or redo, columns of items touched by modify operations are repositioned.
            UndoRedoManager.Instance.OnRedoCompeleted += OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted += OnUndoCompeleted;
            PageScaleController.Instance.OnPageScaleChanged += Instance_OnPageScaleChanged;

            SylaTec.ActionHelper.OnActionDataChanged += ActionDataChangedEvent;

            UIResolutionViewer.Instance.OnResolutionChanged += OnResolutionChangedEvent;

            ResetItemManager.Instance.OnResetItemCompleted += Instance_OnResetItemCompleted;

            // The width callback is registered only if the page view list dialog already exists
            // when listening starts.
            PageViewList plv = UIManager.Instance.GetExistDlg<PageViewList>();
            if (plv != null)
            {
                plv.RegisterPgViewListWidthChanged((size)=> { RefreshActionNumListPos(); });
            }
        }

        private void RemoveListener()
        {
            // 注销
            var itemSelection = DependencyInjection.Container.Resolve<ItemSelection>();
            if (itemSelection != null) itemSelection.onSelectedItemsChanged -= OnSelectedItemsChanged;

            var actionSelection = DependencyInjection.Container.Resolve<ActionSelection>();
            if (actionSelection != null)
            {
                actionSelection.OnActionSelect -= OnActionsSelected;
                actionSelection.OnActionDeselect -= OnActionsDeselected;
                actionSelection.OnActionClear -= OnActionsClear;
            }

            FileManager.Instance.OnItemRemoveStart -= Instance_OnItemRemoveStart;
            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;
            FileManager.Instance.OnFileCloseStart -= Instance_OnFileCloseStart;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
            FileManager.Instance.OnSwitchPage -= Instance_OnSwitchPage;

            FileManager.Instance.OnItemAdded -= Instance_OnItemAdded;
            FileManager.Instance.OnActionAdded -= Instance_OnActionAdded;
            FileManager.Instance.OnActionRemoved -= Instance_OnActionRemoved;
            FileManager.Instance.OnActionMoved -= Instance_OnActionMoved;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;

            BasicOperationModule.Instance.OnMouseDragStart -= OnBeginDrag;
            BasicOperationModule.Instance.OnMouseDragEnd -= OnEndDrag;
            //gizmo2d
            BasicOperation.OperationManager.Instance.RemoveGizmo2DEventListener(OnGizmo2DEvent);

            //ActionModule
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionCompleteEvent).RemoveListener(OnActionCompeleted);
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionRevertEvent).RemoveListener(OnActionRevert);
            ((UnityEvent<ActionData>)ActionModuleEvent.OnActionStartEvent).RemoveListener(OnActionStart);
            UndoRedoManager.Instance.OnRedoCompeleted -= OnRedoCompeleted;
            UndoRedoManager.Instance.OnUndoCompeleted -= OnUndoCompeleted;
            PageScaleController.Instance.OnPageScaleChanged -= Instance_OnPageScaleChanged;

            SylaTec.ActionHelper.OnActionDataChanged -= ActionDataChangedEvent;

            UIResolutionViewer.Instance.OnResolutionChanged -= OnResolutionChangedEvent;

            ResetItemManager.Instance.OnResetItemCompleted -= Instance_OnResetItemCompleted;
        }
        #region prefab 操作
        /// <summary>
        /// Owns the GameObject root of one item's badge column. Dispose destroys that root together
        /// with all toggles parented under it.
        /// </summary>
        private class ActionList : IDisposable
        {
            public GameObject Root { get; set; }

            public void Dispose()
            {
                // DestroyImmediate removes the root within this call, so a rebuild in the same
                // frame does not see stale columns.
                UnityEngine.Object.DestroyImmediate(Root);
            }
        }

        /// <summary>
        /// Sets every toggle off but leaves _selectedActionItems untouched. OnActionsClear, which
        /// runs on the same event, empties that list.
        /// </summary>
        private void OnActionClear(object sender, ActionSelectionEventArgs e)//动作清空的监听（不是时间动作预制体)
        {
			Debug.Log(" ## Uni Output ## cls:ActionItemMgr func:OnActionsClear info: Start ++ ");
			if(_actionItems!=null)
			{
				_actionItems.ForEach(item => {
					if (item != null) item.isOn=false;
				});
			}
			Debug.Log(" ## Uni Output ## cls:ActionItemMgr func:OnActionsClear info: End ++ ");
		}

        /// <summary>
        /// Turns off the toggles whose action is in the event's list. An event with a null list
        /// changes nothing.
        /// </summary>
        private void OnActionDeselect(object sender, ActionSelectionEventArgs e)//动作时间预制体取消选择
        {
            if (_actionItems != null && e.Actions != null)
            {
                _actionItems.ForEach(item => {
                    if (e.Actions.Contains(item.Data))
                    {
                        item.isOn = false;
                    }
                });
            }
        }

        /// <summary>
        /// Turns on the toggles whose action is in the event's list. item?.Data lets null entries
        /// in _actionItems pass the check.
        /// </summary>
        private void OnActionSelect(object sender, ActionSelectionEventArgs e)//动作时间预制体选择
        {
            if (_actionItems != null && e.Actions != null)
            {
                _actionItems.ForEach(item => {
                    if (e.Actions.Contains(item?.Data)){
                        item.isOn = true;
                    }
                });
            }
        }

        /// <summary>
        /// Full rebuild: it destroys every column and toggle, then recreates one per action of the
        /// current page, in list order.
        /// </summary>
        private void RefreshActionItems()
        {
            RemoveActionItems();
            // With no open file or page, only the teardown happens, which leaves no badges.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
            List<ActionData> actions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
            if (actions == null) return;
            foreach (var list in _listDict.Values)
            {
                list.Root.SetActive(false);
            }
            // The loop index is the insert position into _actionItems, so the toggles follow the
            // order of GetActions.
            for (int i = 0; i < actions.Count; i++)
            {
                AddActionNumList(actions[i], i);
            }
            // Selection is restored after all toggles exist, and positioning is scheduled last so
            // that it sees the final columns.
            RefreshSelectedActions();
            RefreshActionNumListPos();
        }

        /// <summary>
        /// Schedules a deferred reposition for every column. Each column becomes visible only if
        /// its item is active and not playing.
        /// </summary>
        public void RefreshActionNumListPos()
        {
            foreach (var itemId in _listDict.Keys)
            {
                Task.CreateTask(AdjustActionNumListPosCoroutine(itemId), true);
            }
        }

        /// <summary>
        /// Destroys all toggles and columns and clears every list. It resets _curIndex so the next
        /// build starts numbering at 0.
        /// </summary>
        private void RemoveActionItems()
        {
            _curIndex = -1;
            if(_actionItems!= null)
                _actionItems.ForEach(item =>
                {
                    // This uses Unity's object truth test, so entries that are null or already
                    // destroyed are skipped.
                    if (item)
                    {
                        item.Dispose();
                    }
                });
            foreach (var pair in _listDict)
            {
                pair.Value?.Dispose();
            }
            _listDict.Clear();
            _selectedActionItems.Clear();
            if(_actionItems!=null)
                _actionItems.Clear();
            _itemPlaying.Clear();
        }

        /// <summary>
        /// Finds or creates the column for the action's item, then adds the action's toggle to it
        /// at the given list position.
        /// </summary>
        private void AddActionNumList(ActionData actionData, int index)
        {
            if (actionData == null) return;
            if (_listDict == null) return;

            ActionList actionList;
            if (!_listDict.ContainsKey(actionData.itemId))
            {
                // A new column is named after the item id, parented to the UI follow root and
                // hidden. Its top-centre pivot is what the layout formula in
                // AdjustActionNumListPos assumes.
                GameObject obj = UnityEngine.Object.Instantiate(_prefabActionNumList);
                obj.name = actionData.itemId;
                obj.transform.SetParent(MediaResources.UIFollow.transform, false);
                obj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1);
                obj.SetActive(false);
                actionList = new ActionList { Root = obj };
                _listDict.Add(actionData.itemId, actionList);

                // A freshly created column is shown only once this deferred layout runs, which
                // avoids a visible jump from the default position.
                Task.CreateTask(AdjustActionNumListPosCoroutine(actionData.itemId), true);
            }
            else
            {
                actionList = _listDict[actionData.itemId];
            }
            AddActionNum(actionList, actionData, index);
        }

        /// <summary>
        /// Numbering example: startTypes [SingleClick, other, SingleClick] get indices 0, 0, 1. A
        /// non-SingleClick action shares the number of the one before it, except the first action,
        /// which always gets 0.
        /// </summary>
        private void AddActionNum(ActionList actionList, ActionData actionData, int index)
        {
            if (actionList == null || actionData == null) return;
            if (_curIndex < 0 || actionData.startType == ActionStartType.SingleClick) _curIndex++;
            var obj = UnityEngine.Object.Instantiate(_prefabActionNum);
            obj.transform.SetParent(actionList.Root.transform, false);
            obj.transform.name = _curIndex.ToString();
            var item = obj.GetComponent<ActionItem>();
            if (item != null)
            {
                item.Data = actionData;
                item.isOn = false;

                // Pressing a badge reports a click to ActionSelection and clears the item
                // selection before any toggle change is handled.
                item.OnPointDown.AddListener(()=> {

                    //鼠标按下跳到清空当前图元选中状态
                    DependencyInjection.Container.Resolve<ActionSelection>().Click();
                    SelectionManager.Instance.ClearSelection();
                });
                // The closure captures this toggle, so OnToggleValueChanged knows which action
                // flipped.
                item.onValueChanged.AddListener((value) => OnToggleValueChanged(value, item));

                //v_0.2.26修复 动作排序删除修改总和后的index不统一的问题
                item.SetIndex(_curIndex);
            }
            //v_0.2.010添加的list执行栏items集合.
            if(_actionItems  != null)
                _actionItems.Insert(index, item);
        }

        /// <summary>
        /// Drops the column of a removed item along with its playing flag. Ids that have no column
        /// are ignored.
        /// </summary>
        private void RemoveActionNumList(BaseInstance instance)
        {
            if (instance == null || !_listDict.ContainsKey(instance.Data.Id)) return;
            var actionList = _listDict[instance.Data.Id];
            _listDict.Remove(instance.Data.Id);
            _itemPlaying.Remove(instance.Data.Id);
            actionList.Dispose();
        }

        /// <summary>
        /// Destroys the toggle of one action and undoes the counter step AddActionNum took for
        /// SingleClick. The callers run ResetIndex afterwards to renumber everything.
        /// </summary>
        private void RemoveActionItem(ActionData actionData)
        {
            if (actionData == null) return;
            if (actionData.startType == ActionStartType.SingleClick) _curIndex--;
            if (_actionItems != null)
            {
                // Every toggle bound to this action is removed from both lists and destroyed
                // inside the RemoveAll predicate.
                _actionItems.RemoveAll(item =>
                {
                    if (item.Data != actionData) return false;

                    if (_selectedActionItems.Contains(item)) _selectedActionItems.Remove(item);

                    item.isOn = false;
                    item.Dispose();
                    return true;
                });
            }
        }

        /// <summary>
        /// Renumbers all toggles from list order using the same rule as AddActionNum. It then
        /// reorders each column's children to match, because a move or delete can leave the sibling
        /// order stale.
        /// </summary>
        private void ResetIndex()
        {
            if (_actionItems==null) return;
            Dictionary<string , List<ActionItem>> dict = new Dictionary<string, List<ActionItem>>();
            _curIndex = -1;
            for (int i = 0; i < _actionItems.Count; i++)
            {
                ActionItem item = _actionItems[i];
                if (item == null)
                {
                    continue;
                }
                // Example: after deleting the first of [SingleClick, SingleClick, other], the rest
                // renumber to 0, 0 instead of keeping 1, 1.
                if (_curIndex < 0 || item.Data.startType == ActionStartType.SingleClick) _curIndex++;
                item.SetIndex(_curIndex);
                if (dict.ContainsKey(item.Data.itemId))
                {
                    dict[item.Data.itemId].Add(item);
                }
                else
                {
					var list = new System.Collections.Generic.List<ActionItem>();
					list.Add(item);
					dict.Add(item.Data.itemId, list);
                }
            }
            //v_0.2.138删除后的重新选中动作对应的排序关系排序处理
            foreach (List<ActionItem> itemList in dict.Values)
            {
                // A column holding a single toggle needs no reordering.
                if (itemList.Count <= 1)
                {
                    continue;
                }
                // Orders by display index, then breaks ties by position in _actionItems, so
                // toggles sharing a number keep their list order.
                itemList.Sort((a, b) =>
                {
                    if (a.Index == b.Index)
                    {
                        int posA = _actionItems.IndexOf(a);
                        int posB = _actionItems.IndexOf(b);
                        if (posA > posB)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                    else
                    {
                        if (a.Index > b.Index)
                        {
                            return 1;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                });
                //重置下Item 的SetSiblingIndex
                for (int i = 0; i < itemList.Count; i++)
                {
                    // Sibling order inside the column follows the sorted order, so numbers appear
                    // top to bottom in ascending order.
                    itemList[i].transform.SetSiblingIndex(i);
                }
            }
        }

        /// <summary>
        /// Works on an array copy, so handlers reached through the isOn change may alter
        /// _selectedActionItems without disturbing the loop.
        /// </summary>
        private void ClearAllSelectedItems()
        {
            if (_selectedActionItems == null) return;
            var actionArray = _selectedActionItems.ToArray();
            for (int i = 0; i < actionArray.Length; i++)
            {
                actionArray[i].isOn = false;
            }
            _selectedActionItems.Clear();
        }

        /// <summary>
        /// Turns the toggle off and forgets it as selected. A toggle that was not in the list is
        /// only turned off.
        /// </summary>
        private void ClearSelectedItem(ActionItem item)
        {
            item.isOn = false;
            if (_selectedActionItems.Contains(item)) _selectedActionItems.Remove(item);
        }

        /// <summary>
        /// Null toggles are ignored. Duplicates are not added twice.
        /// </summary>
        private void AddSelectedItem(ActionItem item)
        {
            if (item != null)
            {
                item.isOn = true;
                if (!_selectedActionItems.Contains(item)) _selectedActionItems.Add(item);
            }
        }

        /// <summary>
        /// Mirrors ActionSelection onto the toggles after a rebuild: all toggles go off, then those
        /// whose action is currently selected go on.
        /// </summary>
        private void RefreshSelectedActions()
        {
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
            var actions = DependencyInjection.Container.Resolve<ActionSelection>().GetSelectActions();
            ClearAllSelectedItems();
            if (actions != null)
            {
                _actionItems?.FindAll(item => actions.Contains(item?.Data)).ForEach(AddSelectedItem);
            }
        }

        /// <summary>
        /// Multi-select is active while Shift or Ctrl is held, during batch selects flagged by
        /// _isMultiSelect, and while DlgActionWindow.firstStart is set.
        /// </summary>
        private bool IsMultiSelect()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ||
                   Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ||
				   _isMultiSelect || DlgActionWindow.firstStart;
        }

        private void OnResolutionChangedEvent(object sender, ResolutionArgs e)
        {
            // 更新动作数字角标
            RefreshActionNumListPos();
        }

        /// <summary>
        /// v_00b.1001修改动作排序后监听事件重置动作list.
        /// </summary>
        /// <param name="list"></param>
        private void ActionDataChangedEvent(List<ActionData> list)
        {
            // A null or empty change list does not renumber.
            if(list != null && list.Count>0)
            {
                ResetIndex();
            }
        }
        #endregion

        #region 注册的基础事件
        /// <summary>
        /// A single selection replaces the earlier one unless multi-select is active; the event's
        /// actions are then added as selected.
        /// </summary>
        private void OnActionsSelected(object sender, ActionSelectionEventArgs e)//动作选中
        {
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
            if (!IsMultiSelect()) ClearAllSelectedItems();
            var actions = e.Actions;
            if (actions != null)
            {
                _actionItems?.FindAll(item => actions.Contains(item?.Data)).ForEach(AddSelectedItem);
            }
        }

        /// <summary>
        /// Without multi-select this clears every selected toggle, not only the deselected ones.
        /// </summary>
        private void OnActionsDeselected(object sender, ActionSelectionEventArgs e)//动作取消选中
        {
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
            if (!IsMultiSelect()) ClearAllSelectedItems();
            var actions = e.Actions;
            if (actions != null)
            {
                _actionItems?.FindAll(item => actions.Contains(item.Data)).ForEach(ClearSelectedItem);
            }
        }

        /// <summary>
        /// Clears the manager's selection list. OnActionClear, on the same event, turns off every
        /// toggle.
        /// </summary>
        private void OnActionsClear(object sender, ActionSelectionEventArgs e)//空白区域取消动作.
        {
			Debug.Log(" ## Uni Output ## cls:AnimationMenuBar func:OnActionsClear info: Start ++ ");
			if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
			ClearAllSelectedItems();
			Debug.Log(" ## Uni Output ## cls:AnimationMenuBar func:OnActionsClear info: End ++ ");
		}

        /// <summary>
        /// Keeps action selection in step with item selection: it collects every action of the
        /// newly selected items and selects each one in ActionSelection.
        /// </summary>
        private void OnSelectedItemsChanged(List<BaseInstance> list)
        {
            if (!IsMultiSelect())
            {
                // Without a modifier key, the selection of actions belonging to previously
                // selected items is dropped first.
                DependencyInjection.Container.Resolve<ActionSelection>().Clear();
            }
            var selectedAction = new List<ActionData>();
            list?.ForEach(instance =>
            {
                //单选 多选action列表.
                var actions = FileManager.Instance.CurrentFile.CurrentPage.GetActions(instance);
                actions?.ForEach(action => { selectedAction.Add(action); });
            });
            // The flag makes each Select add to the selection instead of replacing it. It is
            // lowered again once all actions are selected.
            _isMultiSelect = true;
            foreach (var actionData in selectedAction)
            {
                DependencyInjection.Container.Resolve<ActionSelection>().Select(actionData);
            }
            _isMultiSelect = false;
        }

        /// <summary>
        /// Turning a toggle on selects its action. Turning it off normally deselects it, except in
        /// the case handled below.
        /// </summary>
        private void OnToggleValueChanged(bool arg0, ActionItem actionItem)
        {
            if (arg0)
            {
                actionItem.isPressed = false;
                DependencyInjection.Container.Resolve<ActionSelection>().Select(actionItem.Data);
                onToggleValueChanged?.Invoke(arg0, actionItem.Data);
            }
            else
            {
                // A plain click on one toggle of a multi-selection (more than one selected, no
                // modifier, isPressed set) collapses the selection to that toggle. Listeners are
                // told it is on rather than deselecting it.
                if (_selectedActionItems.Count > 1 && !IsMultiSelect() && actionItem.isPressed)
                {
                    ClearAllSelectedItems();
                    onToggleValueChanged?.Invoke(!arg0, actionItem.Data);
                    AddSelectedItem(actionItem);
                }
                else
                {
                    DependencyInjection.Container.Resolve<ActionSelection>().Deselect(actionItem.Data);
                    onToggleValueChanged?.Invoke(arg0, actionItem.Data);
                }

                // isPressed is cleared after every change, so it only affects the change that
                // follows a press.
                actionItem.isPressed = false;
            }
        }

        private void Instance_OnPageScaleChanged(object sender, EventArgs e)
        {
            //刷新下动作数字角标
            RefreshActionNumListPos();
        }
        #endregion

        #region 3d相关
        /// <summary>
        /// Only the begin and end of a gizmo operation matter here. Select and scale-related kinds
        /// are accepted and ignored.
        /// </summary>
        private void OnGizmo2DEvent(GizmoKind kind, GizmoEventType type)
        {
            switch (type)
            {
                case GizmoEventType.Select:
                case GizmoEventType.Deselect:
                    break;
                case GizmoEventType.BeginOper:
                    OnStartOper();
                    break;
                case GizmoEventType.EndOper:
                    OnEndOper();
                    break;
                case GizmoEventType.OperAddSelection:
                    break;
                case GizmoEventType.OperRemoveSelection:
                    break;
                case GizmoEventType.ChangeScale:
                    break;
                case GizmoEventType.ChangeRotationY:
                    break;
                default:
                    // Any event type not listed here throws.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
        #endregion

        //文本背景编辑的时候需要调一下监听函数，修改角标位置
        public void OnTextBgChange(string itemId)
        {
            // Only items that already have a column are repositioned, after a text background
            // edit.
            if (!_listDict.ContainsKey(itemId))
                return;

            Task.CreateTask(AdjustActionNumListPosCoroutine(itemId), true);
        }

        #region 集成基础事件
        private void OnBeginDrag(object sender, EventArgs e)
        {
            OnStartOper();
        }

        private void OnEndDrag(object sender, EventArgs e)
        {
            OnEndOper();
        }

        /// <summary>
        /// Hides the item's column when one of its actions starts playing and records the item as
        /// playing. Items without a column are ignored.
        /// </summary>
        private void OnActionStart(ActionData action)
        {
            if (!_listDict.ContainsKey(action.itemId)) return;
            _listDict[action.itemId].Root.SetActive(false);
            if (!_itemPlaying.Contains(action.itemId))
            {
                _itemPlaying.Add(action.itemId);
            }
        }

        /// <summary>
        /// When an action completes, the item's column stays hidden while any of its actions still
        /// reports Playing. Once none does, the flag is removed and the deferred layout shows the
        /// column again.
        /// </summary>
        private void OnActionCompeleted(ActionData actionData)
        {
            if (actionData != null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (_itemPlaying.Contains(actionData.itemId))
                    {
                        bool playing = false;
                        var item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                        var tmpActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);
                        if (tmpActions != null)
                        {
                            foreach (var action in tmpActions)
                            {
                                var playData = EditActionControl.Instance.GetPlayActionData(action);
                                if (playData != null && playData.PlayStatus == PlayActionStatus.Playing)
                                {
                                    playing = true;
                                    break;
                                }
                            }
                        }

                        if (!playing)
                        {
                            _itemPlaying.Remove(actionData.itemId);
                            Task.CreateTask(AdjustActionNumListPosCoroutine(actionData.itemId), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same check as completion: a reverted action frees the item's column only when no other
        /// action of that item is still playing.
        /// </summary>
        private void OnActionRevert(ActionData actionData)
        {
            if (actionData != null)
            {
                if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                {
                    if (_itemPlaying.Contains(actionData.itemId))
                    {
                        bool playing = false;
                        var item = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, actionData.itemId);
                        var tmpActions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, item);
                        if (tmpActions != null)
                        {
                            foreach (var action in tmpActions)
                            {
                                var playData = EditActionControl.Instance.GetPlayActionData(action);
                                if (playData != null && playData.PlayStatus == PlayActionStatus.Playing)
                                {
                                    playing = true;
                                    break;
                                }
                            }
                        }

                        if (!playing)
                        {
                            _itemPlaying.Remove(actionData.itemId);
                            Task.CreateTask(AdjustActionNumListPosCoroutine(actionData.itemId), true);
                        }
                    }
                }
            }
        }
        #endregion

        #region 基础操作的代码
        /// <summary>
        /// Hides the columns of the selected items while they are being moved or transformed.
        /// OnEndOper repositions and re-shows them.
        /// </summary>
        private void OnStartOper()
        {
            var selectItems = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            selectItems?.ForEach(ins =>
            {
                if (!_listDict.ContainsKey(ins.Data.Id)) return;
                _listDict[ins.Data.Id].Root.SetActive(false);
            });
        }

        //移动修改的操作结束刷新一波
        private void OnEndOper()
        {
            RefreshActionNumListPos();
        }
        #endregion

        #region Instance 只有主元素对应的动作栏.
        /// <summary>
        /// Switching files, closing a file, or removing or switching pages all rebuild the badges
        /// from scratch.
        /// </summary>
        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshActionItems();
        }

        private void Instance_OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            RefreshActionItems();
        }

        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            RefreshActionItems();
        }

        private void Instance_OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            RefreshActionItems();
        }

        /// <summary>
        /// Runs before removal, while the items' actions can still be looked up, and destroys their
        /// toggles.
        /// </summary>
        private void Instance_OnItemRemoveStart(object sender, ItemRemoveEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null && e?.Items != null)
            {
                List<ActionData> actions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, e.Items);
                actions.ForEach(RemoveActionItem);
            }
        }

        /// <summary>
        /// After removal, the items' columns are destroyed and the remaining toggles renumbered.
        /// </summary>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            e?.Items.ForEach(RemoveActionNumList);
            //重置动作角标.
            ResetIndex();
        }

        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            RefreshActionItems();
        }

        /// <summary>
        /// Events for other files or pages are ignored. Otherwise the new toggles are inserted at
        /// the given action indices and then selected.
        /// </summary>
        private void Instance_OnActionAdded(object sender, ActionAddEventArgs e)
        {
            if (e.File != FileManager.Instance.CurrentFile || e.Page != FileManager.Instance.CurrentFile.CurrentPage) return;
            ClearAllSelectedItems();
            List<ActionData> actions = e?.Actions;
            // Nothing further happens on a null or empty action list, but the clearing of selected
            // toggles above has already taken place.
            if (actions == null || ( actions != null && !(actions.Count > 0) ))
            {
                return;
            }
            for (int i = 0; i < actions.Count; i++)
            {
                // ActionIndexs is read in parallel with Actions, so entry i gives the list
                // position of action i.
                AddActionNumList(actions[i], e.ActionIndexs[i]);
            }

            //重置动作角标.
            ResetIndex();
            // The item selection is cleared before the new toggles are selected, so a rebuild of
            // the item selection does not replace them.
            SelectionManager.Instance.ClearSelection();

            //默认添加动作后自动选中当前添加的动作栏.
            _isMultiSelect = true;
            //暂时解决动作栏第一次添加动作 找不到listactiveitem报错的异常使用..
            _actionItems?.FindAll(item => actions.Contains(item?.Data)).ForEach(AddSelectedItem);
            _isMultiSelect = false;
        }

        /// <summary>
        /// Destroys the toggles of removed actions, then renumbers the rest. A null or empty list
        /// is ignored.
        /// </summary>
        private void Instance_OnActionRemoved(object sender, ActionRemovedEventArgs e)
        {
            List<ActionData> actions = e?.Actions;
            if (actions == null || actions.Count == 0) return;
            actions.ForEach(RemoveActionItem);

            //重置动作角标.
            ResetIndex();
        }

        /// <summary>
        /// Applies a move in three passes: it takes each moved toggle by its old index, removes
        /// them all, then inserts each at its target. Example: moving index 0 to 2 in [A,B,C] gives
        /// [B,C,A] after renumbering.
        /// </summary>
        private void Instance_OnActionMoved(object sender, ActionMoveEventArgs e)
        {
            List<ActionMoveInfo> actionMoveInfos = e?.ActionMoveInfos;
            if (actionMoveInfos == null || actionMoveInfos.Count == 0) return;
            List<ActionItem> items = new List<ActionItem>();
            List<int> indexs = new List<int>();
            for (int i = 0; i < actionMoveInfos.Count; i++)
            {
                // All toggles are taken before any removal, so the old indices still point at the
                // right entries.
                items.Add(_actionItems[actionMoveInfos[i].PreIndex]);
                indexs.Add(actionMoveInfos[i].TargetIndex);
            }
            for (int i = 0; i < items.Count; i++)
            {
                ActionItem item = items[i];
                _actionItems.Remove(item);
            }
            for (int i = 0; i < items.Count; i++)
            {
                _actionItems.Insert(indexs[i], items[i]);
            }
            //重置动作角标.
            ResetIndex();
        }
        #endregion

        #region 撤销/重做回调
        private void OnRedoCompeleted(object sender, RedoEventArgs e)
        {
            FreshUndoRedoPos(e.Operations);
        }

        private void OnUndoCompeleted(object sender, UndoEventArgs e)
        {
            FreshUndoRedoPos(e.Operations);
        }

        /// <summary>
        /// Repositions columns of items touched by undo or redo. Multi-operations are walked
        /// recursively, and other operation kinds are ignored.
        /// </summary>
        private void FreshUndoRedoPos(List<UndoRedoOperation> operations)
        {
            operations?.ForEach(operation =>
            {
                if (operation is UndoRedoMultiOperations)
                {
                    FreshUndoRedoPos((operation as UndoRedoMultiOperations).Operations);
                }
                else if (operation is UndoRedoItemModify)
                {
                    //如果是缩放的时候 会有这个.过滤下缩放的操作
                    Task.CreateTask(AdjustActionNumListPosCoroutine((operation as UndoRedoItemModify).ItemInstance.Data.Id), true);
                }
                else if (operation is UndoRedoItemTextModify)
                {
                    (operation as UndoRedoItemTextModify).ItemInstances.ForEach(instance =>
                    {
                        Task.CreateTask(AdjustActionNumListPosCoroutine(instance.Data.Id), true);
                    });
                }
            });
        }
        #endregion 撤销/重做回调

        #region 切换单元的回调
        /// <summary>
        /// After items are reset, only those that still have a column are repositioned.
        /// </summary>
        private void Instance_OnResetItemCompleted(System.Collections.Generic.List<ResetItemCompletedArgs> args)
        {
            if (args != null && args.Count > 0)
            {
                for (int i = 0; i < args.Count; i++)
                {
                    if (args[i].Item != null && _listDict.ContainsKey(args[i].Item.Data.Id))
                    {
                        Task.CreateTask(AdjustActionNumListPosCoroutine(args[i].Item.Data.Id), true);
                    }
                }
            }
        }
        #endregion 切换单元的回调

        #region 基础计算和方法

        /// <summary>
        /// 重置所有角标的位置.
        /// </summary>
        /// <param name="instanceId"></param>
        /// <returns></returns>
        private IEnumerator AdjustActionNumListPosCoroutine(string instanceId)
        {
            // The layout waits for the enumerator to be resumed once more, so it reads bounds
            // after the current changes are applied.
            yield return null;
            AdjustActionNumListPos(instanceId);
        }

        /// <summary>
        /// 调整排版.
        /// </summary>
        /// <param name="instanceId"></param>
        private void AdjustActionNumListPos(string instanceId)
        {
            // Positions one column beside its item. Missing files, pages, columns or inactive
            // items leave the column unmoved and hidden.
            if (FileManager.Instance.CurrentFile == null || FileManager.Instance.CurrentFile.CurrentPage == null) return;
            if (!_listDict.ContainsKey(instanceId)) return;
            GameObject go = _listDict[instanceId].Root;
            BaseInstance instance = FileManager.Instance.CurrentFile.CurrentPage.GetItemByID(instanceId);
            if (instance != null && instance.Root != null && instance.Root.activeInHierarchy)//判断Root激活状态
            {
                Vector2 leftUpPoint = GetObjLeftUpPoint(instance.Root);
                RectTransform actionListTf = go.transform as RectTransform;
                if (actionListTf == null) return;
                float actionListWidth = actionListTf.sizeDelta.x;
                float actionListHeight = actionListTf.sizeDelta.y;
                Vector2 actionListPivot = actionListTf.pivot;
                // With the top-centre pivot, width 40 and left-top (-200, 150): x = -200 - 20 - 10
                // = -230, so the right edge lands at -210, 10 units left of the item. y = 150,
                // aligning the tops.
                actionListTf.localPosition = new Vector2(
                    leftUpPoint.x - actionListWidth * actionListPivot.x - SPACE_DISTANCE,
                    leftUpPoint.y - actionListHeight * (1 - actionListPivot.y));

                // Columns of playing items are positioned but stay hidden until playback ends.
                if (!_itemPlaying.Contains(instanceId))
                {
                    go.SetActive(true); //v_0.2.137刷新角标再设置显示
                }
            }
        }

        /// <summary>
        /// 获取对象框的左上角坐标.
        /// </summary>
        /// <param name="itenGameObject"></param>
        /// <returns></returns>
        private Vector2 GetObjLeftUpPoint(GameObject itenGameObject)
        {
            // Finds the top-left of the item's 2D gizmo bounds in local coordinates of the UI
            // follow rectangle.
            Vector3 topPoint = Vector3.zero;
            Vector3 botPoint = Vector3.zero;
            Vector3 lefPoint = Vector3.zero;
            Vector3 rigPoint = Vector3.zero;

            Vector3[] tmpArray = new Vector3[4];
            Vector2 topPoint2 = Vector2.zero, botPoint2 = Vector2.zero, lefPoint2 = Vector2.zero, rigPoint2 = Vector2.zero;//转换屏幕点到本地坐标点
            List<GameObject> list = new List<GameObject>();
            list.Add(itenGameObject);
            GizmoControlBounds bounds = GizmoGeneral.GetGizmo2DBounds(list);
            tmpArray[0] = bounds.upperLeft;
            tmpArray[1] = bounds.upperRight;
            tmpArray[2] = bounds.lowerLeft;
            tmpArray[3] = bounds.lowerRight;

            // Picks the corners that are highest, lowest, rightmost and leftmost among the four,
            // using a zero vector to mean not yet set.
            for (int i = 0; i < tmpArray.Length; i++)
            {
                var item = tmpArray[i];
                if (topPoint == Vector3.zero || item.y >= topPoint.y)
                {
                    topPoint = item;
                }
                if (botPoint == Vector3.zero || item.y <= botPoint.y)
                {
                    botPoint = item;
                }
                if (rigPoint == Vector3.zero || item.x >= rigPoint.x)
                {
                    rigPoint = item;
                }
                if (lefPoint == Vector3.zero || item.x <= lefPoint.x)
                {
                    lefPoint = item;
                }
            }

            // The chosen corners are treated as screen points and converted into local points of
            // the follow rectangle through its UI camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, topPoint, UIFollow.Instance.uiCamera, out topPoint2);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, botPoint, UIFollow.Instance.uiCamera, out botPoint2);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, lefPoint, UIFollow.Instance.uiCamera, out lefPoint2);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFollow.Instance.rect, rigPoint, UIFollow.Instance.uiCamera, out rigPoint2);

            List<Vector2> vec2List = new List<Vector2>() { topPoint2, botPoint2, lefPoint2, rigPoint2 };

            // The result is the smallest local x and largest local y among the four points. For
            // example, (10,5), (10,-5), (-8,0) and (12,0) give (-8,5).
            float x = 0, y = 0;
            for (int i = 0; i < vec2List.Count; i++)
            {
                if (i == 0)
                {
                    x = vec2List[i].x;
                    y = vec2List[i].y;
                }
                if (x > vec2List[i].x)
                {
                    x = vec2List[i].x;
                }
                if (y < vec2List[i].y)
                {
                    y = vec2List[i].y;
                }
            }
            var resultPoint = new Vector2(x, y);
            return resultPoint;
        }
        #endregion 基础计算和方法

        #region single
        /// <summary>
        /// Double-checked locking creates the manager at most once, even on first access from
        /// several threads.
        /// </summary>
        private static readonly object Locker = new object();
        public static ActionItemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ActionItemManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private static ActionItemManager _instance;

        /// <summary>
        /// True between Initialize and Release. It guards against subscribing or tearing down
        /// twice.
        /// </summary>
        public bool ShowActionItem { get; private set; }
        #endregion
    }
}
