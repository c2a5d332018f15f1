/*
 * Records an original state for scene items, held in one map for edit mode and one for play mode,
 * both keyed by item. It reports through CanResetItem whether the selected items differ from their
 * recorded state. Init hooks selection, page-track, state-transition, video-resize and
 * model-import events, and Release undoes them and drops the singleton. ResetSeletedItemsPosition
 * restores the selected items, groups the real changes into one undo step, snapshots the current
 * page and raises OnResetItemCompleted with the values from before the reset. Several events
 * instead call ResetInfo on a recorded info and then recompute the flag for that item.
 */
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using PriviZo.MediaComponent;
using PriviZo.Model;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using PriviZo.UndoRedo;
using GalroRo;
using SylaTec.UndoRedoOperations;
using System.Collections.Generic;
using UnityEngine;

namespace SylaTec
{
    public class ResetItemManager
    {
        /// <summary>
        /// 当是否可以以还原操作状态发生变化时
        /// </summary>
        /// <param name="canUse"></param>
        public delegate void UseStateChanged(bool canUse);
        /// <summary>
        /// Raised only from the CanResetItem setter, and only when the value actually flips.
        /// </summary>
        public event UseStateChanged OnResetItemStateChanged;

        /// <summary>
        /// 当还原操作完成之后
        /// </summary>
        /// <param name="args"></param>
        public delegate void ResetItemCompleted(List<ResetItemCompletedArgs> args);
        /// <summary>
        /// Raised once per ResetItemPosition call whose info list is not empty, even when no item
        /// actually changed.
        /// </summary>
        public event ResetItemCompleted OnResetItemCompleted;

        /// <summary>
        /// Release sets this back to null, so the next access builds a fresh manager with empty
        /// maps that needs Init again.
        /// </summary>
        private static ResetItemManager _instance = null;
        private static readonly object _locker = new object();
        public static ResetItemManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ResetItemManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 当前模式下的原始状态信息
        /// </summary>
        private readonly Dictionary<BaseInstance, ResetItemInfo> OriginEditItemInfos = new Dictionary<BaseInstance, ResetItemInfo>();

        /// <summary>
        /// 播放模式下的原始状态信息
        /// </summary>
        private readonly Dictionary<BaseInstance, ResetItemInfo> OriginPlayItemInfos = new Dictionary<BaseInstance, ResetItemInfo>();

        /// <summary>
        /// Starts false, so no reset is offered until a refresh finds a changed item.
        /// </summary>
        private bool _canResetItem = false;

        private ResetItemManager() { }

        /// <summary>
        /// 是否可以重设状态
        /// </summary>
        public bool CanResetItem
        {
            get { return _canResetItem; }
            set
            {
                // Comparing first means repeated refreshes with the same result raise no event.
                if (_canResetItem != value)
                {
                    _canResetItem = value;

                    if (OnResetItemStateChanged != null)
                    {
                        OnResetItemStateChanged(_canResetItem);
                    }
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            //获取选取的对象组
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += SelectedItemChanged;

            // Each handler added here has a matching removal in Release; the video event uses
            // AddListener and RemoveListener instead of +=.
            SceneTrackController.Instance.OnPageTrackChanged += Instance_OnPageTrackChanged;
            PPTStateManager.Instance.OnStateTransitionChanged += Instance_OnStateTransitionChanged;
            MediaModuleEvent.VideoSizeChangedCompletedEvent.AddListener(Instance_OnVideoCompeleted);

            ModelEventManager.Instance.OnModelEventImport += Instance_OnModelEventImport;

        }

        private void Instance_OnModelEventImport(object sender, ModelEventArgs e)
        {
            // Only a successful import counts, and only the edit-mode info is refreshed; a
            // play-mode info for the same item is left as it was.
            if (e.ImportType == ImportTypeEnum.Success)
            {
                if (e.Item != null)
                {
                    if (OriginEditItemInfos.ContainsKey(e.Item))
                    {
                        ResetTheItemInfo(OriginEditItemInfos[e.Item]);
                    }
                }
            }
        }


        private void Instance_OnVideoCompeleted(ItemVideo video)
        {
            if (video != null)
            {
                // As with model import, only the edit-mode map is consulted.
                if (OriginEditItemInfos.ContainsKey(video))
                {
                    ResetTheItemInfo(OriginEditItemInfos[video]);
                }
            }
        }

        private void Instance_OnStateTransitionChanged(object sender, StateTransitionEventArgs e)
        {
            // Play-mode infos live only for one play session. Returning from Play to Edit discards
            // them all, while edit-mode infos are kept.
            if (e.PreState == FSMStateEnum.Play && e.CurState == FSMStateEnum.Edit)
            {
                if (OriginPlayItemInfos != null && OriginPlayItemInfos.Count > 0)
                {
                    OriginPlayItemInfos.Clear();
                }
            }
        }

        /// <summary>
        /// 当页切换时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnPageTrackChanged(object sender, SceneTrackChangedEvent e)
        {
            // Every item on the new page that has a Root gets the info for the current state
            // refreshed through ResetInfo.
            if (e.SceneTrackChanged && e.Target != null && e.Target.ListItems != null && e.Target.ListItems.Count > 0)
            {
                foreach (var item in e.Target.ListItems)
                {
                    if (item != null && item.Root != null)
                    {
                        ResetTheItemInfo(item, PPTStateManager.Instance.CurState);
                    }
                }
            }
        }

        /// <summary>
        /// 选取对象发生变化时
        /// </summary>
        private void SelectedItemChanged(List<BaseInstance> SelectedItems)
        {
            // The current state decides which map is checked against the new selection.
            RefreshCanResetItemState(PPTStateManager.Instance.CurState, SelectedItems);
        }

        /// <summary>
        /// 还原元素操作主动发起还原动作之后
        /// </summary>
        /// <param name="file"></param>
        /// <param name="page"></param>
        /// <param name="Items"></param>
        public void ResetItemOriginInfoByArtificialOperationItem(FileInstance file, PageInstance page, List<BaseInstance> Items)
        {
            // Each non-null item is refreshed in the map for the current state; items with no
            // recorded info are skipped.
            if (Items != null && Items.Count > 0)
            {
                foreach (var item in Items)
                {
                    if (item != null)
                    {
                        ResetTheItemInfo(item, PPTStateManager.Instance.CurState);
                    }
                }
            }
        }

        /// <summary>
        /// 刷新元素大小
        /// </summary>
        /// <param name="item"></param>
        public void RefreshItemMath(BaseInstance item)
        {
            if (item != null)
            {
                // Only Edit mode updates anything: the recorded Size takes the root
                // RectTransform's current sizeDelta. Play mode and roots without a RectTransform
                // change nothing, and item.Root must be non-null.
                switch (PPTStateManager.Instance.CurState)
                {
                    case FSMStateEnum.Edit:
                        if (OriginEditItemInfos.ContainsKey(item))
                        {
                            if (item.Root.transform is RectTransform)
                            {
                                OriginEditItemInfos[item].Size = (item.Root.transform as RectTransform).sizeDelta;
                            }
                        }
                        break;
                    case FSMStateEnum.Play:
                        break;
                }
            }
        }

        public void RefreshStateByItemTextValueChanged(Transform trans, string value)
        {
            List<BaseInstance> items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // The flag is refreshed only when exactly one item is selected and it is an ItemText
            // whose root is the GameObject of trans.
            if (items != null && items.Count == 1)
            {
                ItemText text = items[0] as ItemText;
                if (text != null && (text as BaseInstance).Root == trans.gameObject)
                {
                    RefreshCanResetItemState(PPTStateManager.Instance.CurState, items);
                }
            }
        }

        /// <summary>
        /// 获取当前对象的信息
        /// </summary>
        /// <param name="curState"></param>
        /// <param name="Item"></param>
        /// <returns></returns>
        public ResetItemInfo GetResetItemInfo(FSMStateEnum curState, BaseInstance Item)
        {
            ResetItemInfo Info = null;
            // Returns null for a null item, an item with no info, or any state other than Edit or
            // Play.
            if (Item != null)
            {
                switch (curState)
                {
                    case FSMStateEnum.Edit:
                        OriginEditItemInfos.TryGetValue(Item, out Info);
                        break;
                    case FSMStateEnum.Play:
                        OriginPlayItemInfos.TryGetValue(Item, out Info);
                        break;
                    default:
                        break;
                }
            }
            return Info;
        }

        /// <summary>
        /// 添加注册
        /// </summary>
        /// <param name="State"></param>
        /// <param name="Info"></param>
        public void AddInfos(FSMStateEnum State, ResetItemInfo Info)
        {
            if (Info != null)
            {
                switch (State)
                {
                    case FSMStateEnum.Edit:
                        // ContainsValue scans every stored info. If the same info object is not
                        // already stored, the indexer adds it or overwrites any earlier info for
                        // the same item, so the latest info wins here; Info.Item must be non-null
                        // because it becomes the key.
                        if (!OriginEditItemInfos.ContainsValue(Info))
                        {
                            OriginEditItemInfos[Info.Item] = Info;
                        }
                        break;
                    case FSMStateEnum.Play:
                        if (!OriginPlayItemInfos.ContainsValue(Info))
                        {
                            OriginPlayItemInfos[Info.Item] = Info;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a new list, so changing the list does not touch the map, though the infos in it
        /// are the same objects.
        /// </summary>
        public List<ResetItemInfo> GetAllEditInfos()
        {
            var infos = new List<ResetItemInfo>();
            foreach (var info in OriginEditItemInfos.Values)
            {
                infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// 刷新是否可以重设
        /// </summary>
        /// <param name="state"></param>
        public void RefreshCanResetItemState(FSMStateEnum state, List<BaseInstance> SelectedItems)
        {
            // In None or any other state CanResetItem is left as it is.
            switch (state)
            {
                case FSMStateEnum.Edit:
                    ResetItemStateChangedInvoke(OriginEditItemInfos, SelectedItems);
                    break;
                case FSMStateEnum.Play:
                    ResetItemStateChangedInvoke(OriginPlayItemInfos, SelectedItems);
                    break;
                case FSMStateEnum.None:
                    break;
                default:
                    break;
            }
        }




        /// <summary>
        /// 重置当前选中对象的初始信息
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="PPTState"></param>
        public void ResetTheItemInfo(BaseInstance Item, FSMStateEnum PPTState)
        {
            ResetItemInfo info = null;
            switch (PPTState)
            {
                case FSMStateEnum.Edit:
                    // Item must be non-null, since a dictionary lookup with a null key throws
                    // ArgumentNullException.
                    if (OriginEditItemInfos.TryGetValue(Item, out info))
                    {
                        if (info != null)
                        {
                            ResetTheItemInfo(info);
                        }
                    }
                    break;
                case FSMStateEnum.Play:
                    if (OriginPlayItemInfos.TryGetValue(Item, out info))
                    {
                        if (info != null)
                        {
                            ResetTheItemInfo(info);
                        }
                    }
                    break;
                case FSMStateEnum.None:
                    break;
            }
        }


        /// <summary>
        /// 重置对象信息
        /// </summary>
        /// <param name="info"></param>
        private void ResetTheItemInfo(ResetItemInfo info)
        {
            if (info != null && info.Item != null)
            {
                // After the info is refreshed, the flag is recomputed as if only this item were
                // selected, not from the actual selection.
                info.ResetInfo();

                //更新状态
                FSMStateEnum PPTState = PPTStateManager.Instance.CurState;
                List<BaseInstance> SelectedItems = new List<BaseInstance>();
                SelectedItems.Add(info.Item);
                RefreshCanResetItemState(PPTState, SelectedItems);
            }
        }

        /// <summary>
        /// 重置所有对象
        /// </summary>
        private void ResetAllItemInfo()
        {
            // Edit infos are processed first, then play infos. Each call recomputes CanResetItem
            // for a single item, so the final flag reflects the last info processed.
            if (OriginEditItemInfos != null && OriginEditItemInfos.Count > 0)
            {
                foreach (var info in OriginEditItemInfos.Values)
                {
                    ResetTheItemInfo(info);
                }
            }
            if (OriginPlayItemInfos != null && OriginPlayItemInfos.Count > 0)
            {
                foreach (var info in OriginPlayItemInfos.Values)
                {
                    ResetTheItemInfo(info);
                }
            }
        }

        /// <summary>
        /// 重设元素的位置信息
        /// </summary>
        /// <param name="Items"></param>
        /// <param name="state"></param>
        private void ResetItemPosition(List<BaseInstance> Items, FSMStateEnum state)
        {
            // Collects the infos that exist in the map for the given state; selected items with no
            // info are skipped without notice.
            if (Items != null && Items.Count > 0)
            {
                List<ResetItemInfo> NewResetItemInfos = new List<ResetItemInfo>();
                switch (state)
                {
                    case FSMStateEnum.Edit:
                        foreach (var item in Items)
                        {
                            ResetItemInfo info = null;
                            if (OriginEditItemInfos.TryGetValue(item, out info))
                            {
                                if (info != null)
                                {
                                    NewResetItemInfos.Add(info);
                                }
                            }
                        }
                        break;
                    case FSMStateEnum.Play:
                        foreach (var item in Items)
                        {
                            ResetItemInfo info = null;
                            if (OriginPlayItemInfos.TryGetValue(item, out info))
                            {
                                if (info != null)
                                {
                                    NewResetItemInfos.Add(info);
                                }
                            }
                        }
                        break;
                    case FSMStateEnum.None:
                        break;
                }
                ResetItemPosition(NewResetItemInfos);
            }
        }

        private void ResetItemPosition(List<ResetItemInfo> Infos)
        {
            if (Infos != null && Infos.Count > 0)
            {
                List<UndoRedoOperation> operations = new List<UndoRedoOperation>();
                List<ResetItemCompletedArgs> args = new List<ResetItemCompletedArgs>();
                // For each info with a root, the values before and after ResetItem are captured.
                // Size comes from the item data, or from rect width and height when the root is a
                // RectTransform.
                foreach (var info in Infos)
                {
                    if (info.Item != null && info.Item.Root != null)
                    {
                        Vector3 oldPosition = info.Item.Root.transform.localPosition;
                        Vector3 oldRotation = info.Item.Root.transform.localRotation.eulerAngles;
                        Vector3 oldScale = info.Item.Root.transform.localScale;

                        float oldSizeX = info.Item.Data.Width;
                        float oldSizeY = info.Item.Data.Height;

                        if (info.Item.Root.transform is RectTransform)
                        {
                            oldSizeX = (info.Item.Root.transform as RectTransform).rect.width;
                            oldSizeY = (info.Item.Root.transform as RectTransform).rect.height;
                        }

                        // Restores the item; every "new" value below is read after this call, so
                        // the order matters.
                        info.ResetItem();

                        float newSizeX = info.Item.Data.Width;
                        float newSizeY = info.Item.Data.Height;

                        if (info.Item.Root.transform is RectTransform)
                        {
                            newSizeX = (info.Item.Root.transform as RectTransform).rect.width;
                            newSizeY = (info.Item.Root.transform as RectTransform).rect.height;
                        }


                        // The size is passed as a Vector2 into a Vector3 parameter, so z is 0 and
                        // is dropped again when stored. Arguments are added for every processed
                        // item, changed or not.
                        ResetItemCompletedArgs temp = new ResetItemCompletedArgs(oldPosition, Quaternion.Euler(oldRotation), oldScale, new Vector2(oldSizeX, oldSizeY), info.Item);
                        args.Add(temp);                       


                        // The undo record is tied to the current file and its current page, with
                        // the old and new transform and size values.
                        UndoRedoItemModify modify = new UndoRedoItemModify(FileManager.Instance.CurrentFile
                                                                            , FileManager.Instance.CurrentFile.CurrentPage
                                                                            , info.Item
                                , oldPosition, oldRotation, oldScale
                                , oldSizeX, oldSizeY
                                , info.Item.Root.transform.localPosition, info.Item.Root.transform.localRotation.eulerAngles, info.Item.Root.transform.localScale
                                , newSizeX, newSizeY
                                );

                        // Only operations that report a change are kept, so an item that was
                        // already at its origin adds no undo step.
                        if (modify.HaveChange())
                        {
                            operations.Add(modify);
                        }
                    }
                }

                if (operations.Count > 0)
                {
                    // All changes become one undo step, so a single undo reverts the whole reset.
                    // The page snapshot is taken only when at least one item changed.
                    UndoRedoMultiOperations b = new UndoRedoMultiOperations(operations);
                    UndoRedoManager.Instance.AddOperation(b);

                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }

                if (OnResetItemCompleted != null)
                {
                    OnResetItemCompleted(args);
                }
            }
        }

        /// <summary>
        /// 还原当前选中对象的位置信息
        /// </summary>
        public void ResetSeletedItemsPosition()
        {
            List<BaseInstance> Items = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            if (Items != null && Items.Count > 0)
            {
                // The reset runs first so that the flag refresh below sees the restored
                // transforms.
                ResetItemPosition(Items, PPTStateManager.Instance.CurState);
                RefreshCanResetItemState(PPTStateManager.Instance.CurState, Items);
            }
        }

        /// <summary>
        /// 设置数组
        /// </summary>
        /// <param name="info"></param>
        /// <param name="state"></param>
        private void SetOriginItemInfos(ResetItemInfo info, FSMStateEnum state)
        {
            if (info != null && info.Item != null)
            {
                switch (state)
                {
                    case FSMStateEnum.Edit:
                        // Unlike AddInfos, an existing entry is kept here, so the first info
                        // recorded for an item wins.
                        if (!OriginEditItemInfos.ContainsKey(info.Item))
                        {
                            OriginEditItemInfos.Add(info.Item, info);
                        }
                        break;
                    case FSMStateEnum.Play:
                        if (!OriginPlayItemInfos.ContainsKey(info.Item))
                        {
                            OriginPlayItemInfos.Add(info.Item, info);
                        }
                        break;
                    case FSMStateEnum.None:
                        break;
                }

                //更新状态
                FSMStateEnum PPTState = PPTStateManager.Instance.CurState;
                List<BaseInstance> SelectedItems = new List<BaseInstance>();
                SelectedItems.Add(info.Item);
                RefreshCanResetItemState(PPTState, SelectedItems);
            }
        }

        /// <summary>
        /// 当重到操作状态时发出状态修改的信息
        /// </summary>
        /// <param name="originInfos"></param>
        private void ResetItemStateChangedInvoke(Dictionary<BaseInstance, ResetItemInfo> originInfos, List<BaseInstance> SelectedItems)
        {
            bool canUse = false;
            // CanResetItem becomes true if any selected item has a stored info whose IsChanged is
            // true; the loop stops at the first one. A null or empty selection gives false.
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                foreach (var temp in SelectedItems)
                {
                    ResetItemInfo info = null;
                    if (temp != null && originInfos.TryGetValue(temp, out info))
                    {
                        if (info != null)
                        {
                            if (info.IsChanged)
                            {
                                canUse = true;
                                break;
                            }
                        }
                    }
                }
            }
            // Set through the property, so listeners hear only a real change.
            CanResetItem = canUse;
        }

        public void Release()
        {
            // Both maps are emptied before the handlers are removed; afterwards Instance builds a
            // new manager.
            OriginEditItemInfos.Clear();
            OriginPlayItemInfos.Clear();

            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= SelectedItemChanged;
            SceneTrackController.Instance.OnPageTrackChanged -= Instance_OnPageTrackChanged;
            PPTStateManager.Instance.OnStateTransitionChanged -= Instance_OnStateTransitionChanged;

            MediaModuleEvent.VideoSizeChangedCompletedEvent.RemoveListener(Instance_OnVideoCompeleted);
            ModelEventManager.Instance.OnModelEventImport -= Instance_OnModelEventImport;

            _instance = null;
        }
    }

    /// <summary>
    /// Carries the state of one item from before a reset, so listeners can compare it with the
    /// restored state.
    /// </summary>
    public class ResetItemCompletedArgs
    {
        public Vector3 OriginLocalPosition;

        public Quaternion OriginLocalRotation;

        public Vector3 OriginLocalScale;

        public Vector2 Size;

        public BaseInstance Item;

        /// <summary>
        /// oldSize arrives as a Vector3, and assigning it to the Vector2 Size keeps only x and y.
        /// </summary>
        public ResetItemCompletedArgs(Vector3 oldPosition, Quaternion oldRotation, Vector3 oldScale, Vector3 oldSize, BaseInstance item)
        {
            OriginLocalPosition = oldPosition;
            OriginLocalRotation = oldRotation;
            OriginLocalScale = oldScale;
            Size = oldSize;

            if(item!=null) Item = item;
        }

    }
}
