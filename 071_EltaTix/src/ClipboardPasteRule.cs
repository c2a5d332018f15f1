/*
 * Makes repeated pastes of an object cascade instead of stacking. Items are grouped by near-equal
 * local position, rotation, scale, width and height, with a list per page. Each paste into a page
 * that already holds the group gets a growing offset, cached and applied when the pasted item is
 * created. FileManager events, hooked by Init and unhooked by Release, keep the groups in step as
 * items and pages change, and a closing file clears them. The offset is applied only if
 * AddPasteItem runs before the created event for the pasted data.
 */
using DG.Tweening;
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using GalroRo;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace EltaTix
{
    public class ClipboardPasteRule
    {
        private static ClipboardPasteRule instance = null;

        private static readonly object locker = new object();

        public static ClipboardPasteRule Instance
        {
            get
            {
                if (instance == null)
                {

                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ClipboardPasteRule();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Maps each group's reference transform to its per-page entries, each holding that page's
        /// items, paste index and z offset.
        /// </summary>
        private Dictionary<PasteGroup, Dictionary<string, PagePasteItems>> dicPasteInfos = new Dictionary<PasteGroup, Dictionary<string, PagePasteItems>>();

        /// <summary>
        /// Pasted data waiting for its created event, mapped to exactly two vectors: the group's
        /// local start position and the offset to apply.
        /// </summary>
        private Dictionary<BaseData, List<Vector3>> dicPasteCaches = new Dictionary<BaseData, List<Vector3>>();

        private ClipboardPasteRule()
        {

        }
        /// <summary>
        /// Nothing is tracked until this runs, and Release must be called to unhook the same
        /// handlers.
        /// </summary>
        public void Init()
        {
            FileManager.Instance.OnFileCloseStart += OnFileCloseStart;

            FileManager.Instance.OnItemAdded += Instance_OnItemAdded;
            FileManager.Instance.OnItemCreated += Instance_OnItemCreated;
            FileManager.Instance.OnItemRemoved += Instance_OnItemRemoved;

            FileManager.Instance.OnPageAdded += Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved += Instance_OnPageRemoved;
        }

        public void Release()
        {
            FileManager.Instance.OnFileCloseStart -= OnFileCloseStart;

            FileManager.Instance.OnItemAdded -= Instance_OnItemAdded;
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;
            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;

            FileManager.Instance.OnPageAdded -= Instance_OnPageAdded;
            FileManager.Instance.OnPageRemoved -= Instance_OnPageRemoved;
        }
        #region FileManager事件监听

        /// <summary>
        /// Unregisters every item on each removed page through the same per-item path as single
        /// removals.
        /// </summary>
        private void Instance_OnPageRemoved(object sender, PageRemoveEventArgs e)
        {
            if (e.Pages != null && e.Pages.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    PageInstance page = e.Pages[i];
                    if (page != null)
                    {
                        for (int j = 0; j < page.ListItems.Count; j++)
                        {
                            if (page.ListItems[j] != null)
                            {
                                BaseData BaseData = page.ListItems[j].Data;
                                if (BaseData != null)
                                {
                                    removePasteItem(page.PageID, BaseData);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers each item's data as it stands; unlike the item-added path, SyncData is not
        /// called first.
        /// </summary>
        private void Instance_OnPageAdded(object sender, PageAddEventArgs e)
        {
            if (e.Pages != null && e.Pages.Count > 0)
            {
                for (int i = 0; i < e.Pages.Count; i++)
                {
                    PageInstance page = e.Pages[i];
                    if (page != null)
                    {
                        for (int j = 0; j < page.ListItems.Count; j++)
                        {
                            if (page.ListItems[j] != null)
                            {
                                BaseData BaseData = page.ListItems[j].Data;
                                if (BaseData != null)
                                {
                                    addPasteGroup(page.PageID, BaseData);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null items are skipped; removePasteItem ignores items whose data is null.
        /// </summary>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            if (e.Page != null && e.Items != null && e.Items.Count > 0)
            {
                var pageID = e.Page.PageID;
                for (int i = 0; i < e.Items.Count; i++)
                {
                    BaseInstance item = e.Items[i];
                    if (item != null)
                    {
                        removePasteItem(pageID, item.Data);
                    }
                }
            }
        }

        private void Instance_OnItemAdded(object sender, ItemAddEventArgs e)
        {
            if (e.Page != null && e.Items != null && e.Items.Count > 0)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    BaseInstance item = e.Items[i];
                    if (item != null)
                    {
                        // Syncs first so the data holds the item's current transform before it is
                        // matched against groups.
                        item.SyncData();
                        addPasteGroup(e.Page.PageID, item.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a cached paste offset to a newly created item. The offset is moved along the
        /// item's own axes, with each component flipped when that axis points against the parent's.
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            if (e.Page != null && e.Items != null && e.Items.Count > 0)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    var item = e.Items[i];
                    if (item != null)
                    {
                        var listPosition = GetPasteItemCache(item.Data);
                        if (listPosition != null)
                        {
                            // The cache entry is removed before use, so each offset is applied at
                            // most once even if the created event repeats.
                            RemovePasteItemCache(item.Data);
                            if (listPosition.Count == 2 && item.Root != null && item.Data != null)
                            {
                                var startPos = listPosition[0];
                                var offset = listPosition[1];

                                var rootTran = item.Root.transform;
                                var oldRoattion = rootTran.localRotation;
                                var oldPosition = rootTran.localPosition;
                                var oldRight = rootTran.right;
                                var oldUp = rootTran.up;
                                var oldForward = rootTran.forward;
                                // With zero local position and rotation, right, up and forward
                                // equal the parent's axes, which are compared with the saved ones
                                // below.
                                rootTran.localPosition = Vector3.zero;
                                rootTran.localRotation = Quaternion.Euler(Vector3.zero);
                                var TemRight = rootTran.right;

                                bool isLloalXReser = false; //判断局部X轴方向是否反向翻转  
                                // An axis more than 90 degrees from the parent's has its offset
                                // component negated. For an item turned 180 degrees about Y, right
                                // is reversed, x becomes -10 and -10 times -parentRight moves it
                                // +10 along the parent's right, as for an unrotated item.
                                if (Mathf.Abs(Vector3.Angle(oldRight, rootTran.right)) > 90f)
                                {
                                    isLloalXReser = true;
                                }
                                bool isLloalYReser = false;
                                if (Mathf.Abs(Vector3.Angle(oldUp, rootTran.up)) > 90f)
                                {
                                    isLloalYReser = true;
                                }
                                bool isLloalZReser = false;
                                if (Mathf.Abs(Vector3.Angle(oldForward, rootTran.forward)) > 90f)
                                {
                                    isLloalZReser = true;
                                }
                                if (isLloalXReser)
                                {
                                    offset.x = -offset.x;
                                }
                                if (isLloalYReser)
                                {
                                    offset.y = -offset.y;
                                }
                                if (isLloalZReser)
                                {
                                    offset.z = -offset.z;
                                }

                                rootTran.localRotation = oldRoattion;
                                // Restores the rotation and starts from the group's reference
                                // position, not from where the item was created.
                                rootTran.localPosition = startPos;

                                // Each component is scaled by the parent's lossyScale. Positive x
                                // moves along right, while positive y and z move against up and
                                // forward. The parent must exist.
                                Vector3 offsetVectorX = rootTran.right.normalized * offset.x * rootTran.parent.lossyScale.x;
                                rootTran.position = rootTran.position + offsetVectorX;
                                Vector3 offsetVectorY = rootTran.up.normalized * offset.y * rootTran.parent.lossyScale.y;
                                rootTran.position = rootTran.position - offsetVectorY;
                                Vector3 offsetVectorZ = rootTran.forward.normalized * offset.z * rootTran.parent.lossyScale.z;
                                rootTran.position = rootTran.position - offsetVectorZ;

                                //进入编辑状态的时候manager中只保存data，数据不会刷新,这个地方需要刷新
                                item.SyncData();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups refer to the closing file's data, so they are dropped before another file is
        /// loaded.
        /// </summary>
        private void OnFileCloseStart(object sender, FileCloseEventArgs arg)
        {
            dicPasteInfos.Clear();
        }
        #endregion

        #region 粘贴规则
        /// <summary>
        /// 判断两个数据是否相等
        /// </summary>
        private bool Vector3Approximately(Vector3 position1, Vector3 rotation1, Vector3 sacle1, float width1, float height1, Vector3 position2, Vector3 rotation2, Vector3 sacle2, float width2, float height2)
        {
            // All eleven values must match within Mathf.Approximately's tolerance; any single
            // difference puts the data in another group.
            if (Mathf.Approximately(width1, width2) && Mathf.Approximately(height1, height2) &&
                Mathf.Approximately(position1.x, position2.x) && Mathf.Approximately(position1.y, position2.y) && Mathf.Approximately(position1.z, position2.z) &&
                Mathf.Approximately(rotation1.x, rotation2.x) && Mathf.Approximately(rotation1.y, rotation2.y) && Mathf.Approximately(rotation1.z, rotation2.z) &&
                Mathf.Approximately(sacle1.x, sacle2.x) && Mathf.Approximately(sacle1.y, sacle2.y) && Mathf.Approximately(sacle1.z, sacle2.z))
            { return true; }
            else return false;
        }
        /// <summary>
        /// 判断两组变换数据是否相等
        /// </summary>
        private bool BaseDataCompare(Vector3 position1, Vector3 rotation1, Vector3 sacle1, float width1, float height1, Vector3 position2, Vector3 rotation2, Vector3 sacle2, float width2, float height2)
        {
            return Vector3Approximately(position1, rotation1, sacle1, width1, height1, position2, rotation2, sacle2, width2, height2);
        }
        /// <summary>
        /// 判断两个basedata是否相等
        /// </summary>
        private bool BaseDataCompare(BaseData BaseData1, BaseData BaseData2)
        {
            // Compares the stored local transform fields only, not object identity, so two
            // distinct items at the same place count as equal.
            return BaseDataCompare(BaseData1.LocalPosition, BaseData1.LocalRotation, BaseData1.LocalScale, BaseData1.Width, BaseData1.Height, BaseData2.LocalPosition, BaseData2.LocalRotation, BaseData2.LocalScale, BaseData2.Width, BaseData2.Height);


        }
        /// <summary>
        /// 判断是否相等 basedata
        /// </summary>
        private bool BaseDataCompare(PasteGroup pasteGroup, BaseData BaseData2)
        {
            return BaseDataCompare(pasteGroup.LocalPosition, pasteGroup.LocalRotation, pasteGroup.LocalScale, pasteGroup.Width, pasteGroup.Height, BaseData2.LocalPosition, BaseData2.LocalRotation, BaseData2.LocalScale, BaseData2.Width, BaseData2.Height);
        }

        /// <summary>
        /// Re-registers items whose transform changed. Each item is removed while its data still
        /// holds the old transform, then synced and added again. Syncing first would look it up by
        /// the new transform and miss the old entry. Entries must not be null.
        /// </summary>
        public void AddPasteGroup(string pageId, List<BaseInstance> listItems)
        {
            if (string.IsNullOrEmpty(pageId) == false && listItems != null)
            {
                foreach (var item in listItems)
                {
                    removePasteItem(pageId, item.Data);
                    item.SyncData();
                    addPasteGroup(pageId, item.Data);
                }
            }
        }


        /// <summary>
        /// 生成粘贴组
        /// </summary>
        private void addPasteGroup(string pageID, BaseData BaseData)
        {
            // Adds data under an existing matching group or creates a new one.
            if (BaseData != null)
            {
                var PasteGroup = getPasteGroup(BaseData, pageID);
                if (PasteGroup != null)
                {
                    Dictionary<string, PagePasteItems> dicPastePointToPasteNum = null;
                    if (dicPasteInfos.TryGetValue(PasteGroup, out dicPastePointToPasteNum))
                    {
                        PagePasteItems pastePointToPasteNum = null;
                        // If the page already has an entry for the group, nothing is added; only a
                        // page without one gets a new entry starting with this data.
                        if (dicPastePointToPasteNum.TryGetValue(pageID, out pastePointToPasteNum) == false)
                        {
                            pastePointToPasteNum = new PagePasteItems();
                            pastePointToPasteNum.list.Add(BaseData);
                            dicPastePointToPasteNum.Add(pageID, pastePointToPasteNum);
                        }
                    }
                }
                else
                {
                    // A new group copies the data's current transform as its reference, which
                    // later matches compare against.
                    PasteGroup = new PasteGroup();
                    PasteGroup.LocalPosition = BaseData.LocalPosition;
                    PasteGroup.LocalRotation = BaseData.LocalRotation;
                    PasteGroup.LocalScale = BaseData.LocalScale;
                    PasteGroup.Width = BaseData.Width;
                    PasteGroup.Height = BaseData.Height;
                    Dictionary<string, PagePasteItems> dicPastePointToPasteNum = new Dictionary<string, PagePasteItems>();
                    PagePasteItems pastePointToPasteNum = new PagePasteItems();
                    pastePointToPasteNum.list.Add(BaseData);
                    dicPastePointToPasteNum.Add(pageID, pastePointToPasteNum);
                    dicPasteInfos.Add(PasteGroup, dicPastePointToPasteNum);
                }
            }
        }
        /// <summary>
        /// 找组
        /// </summary>
        private PasteGroup getPasteGroup(BaseData BaseData, string pageID)
        {
            // Returns the first group, in dictionary order, whose reference transform matches the
            // data. A group also matches when any item already listed for that page matches, which
            // lets a pasted copy find its group. Returns null for null data or no match.
            if (BaseData != null)
            {
                var enumeratorPasteGroup = dicPasteInfos.GetEnumerator();
                while (enumeratorPasteGroup.MoveNext())
                {
                    var currPasteGroup = enumeratorPasteGroup.Current.Key;
                    if (BaseDataCompare(currPasteGroup, BaseData))
                    {
                        return currPasteGroup;
                    }
                    else
                    {
                        Dictionary<string, PagePasteItems> dicPasteinfo = enumeratorPasteGroup.Current.Value;
                        PagePasteItems pastePointToPasteNum = null;
                        if (dicPasteinfo.TryGetValue(pageID, out pastePointToPasteNum))
                        {
                            foreach (BaseData item in pastePointToPasteNum.list)
                            {
                                if (BaseDataCompare(item, BaseData))
                                {
                                    return currPasteGroup;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// 计算偏移量。
        /// </summary>
        private void doCalculateOffset(PasteGroup pasteGroup, PagePasteItems pagePasteItems, BaseData pasteBaseData)
        {
            // A non-empty list means this is a repeat paste: the index and z offset both advance,
            // and the copy is inserted at the new index.
            if (pagePasteItems.list.Count > 0)
            {
                pagePasteItems.pasteIndex++;
                pagePasteItems.pasteZOffset++;
                // Starting from index 0 and z offset 0, the first repeat gets (10, 10, 1), the
                // next (20, 20, 2).
                var offset = new Vector3(10 * pagePasteItems.pasteIndex, 10 * pagePasteItems.pasteIndex, pagePasteItems.pasteZOffset);
                // List.Insert requires pasteIndex to be at most the list count, or it throws.
                pagePasteItems.list.Insert(pagePasteItems.pasteIndex, pasteBaseData);
                AddPasteItemCache(pasteBaseData, pasteGroup.LocalPosition, offset);
            }
            else
            {
                // An empty list takes the item without an offset or cache, so it stays where it
                // was created and the z offset restarts at 0.
                pagePasteItems.pasteIndex++;
                pagePasteItems.pasteZOffset = 0;
                pagePasteItems.list.Add(pasteBaseData);
            }
        }

        private Vector3 Vector3Round(Vector3 v, int digits = 1)
        {
            Vector3 returnPos = new Vector3(FloatRound(v.x, digits), FloatRound(v.y, digits), FloatRound(v.z, digits));
            return returnPos;
        }

        /// <summary>
        /// Math.Round rounds halves to even by default, so 0.25 with one digit gives 0.2.
        /// </summary>
        private float FloatRound(float v, int digits = 1)
        {
            return (float)System.Math.Round(v, digits);
        }


        /// <summary>
        /// 移除粘贴对象
        /// </summary>
        private void removePasteItem(string pageID, BaseData BaseData)
        {
            // Finds the group by transform, then removes the exact data object by reference from
            // that page's list.
            if (BaseData != null)
            {
                var PasteGroup = getPasteGroup(BaseData, pageID);
                if (PasteGroup != null)
                {
                    Dictionary<string, PagePasteItems> dicPastePointToPasteNum = null;
                    if (dicPasteInfos.TryGetValue(PasteGroup, out dicPastePointToPasteNum))
                    {
                        PagePasteItems pastePointToPasteNum = null;
                        if (dicPastePointToPasteNum.TryGetValue(pageID, out pastePointToPasteNum))
                        {
                            int count = pastePointToPasteNum.list.Count;
                            for (int j = 0; j < count; j++)
                            {
                                if (BaseData == pastePointToPasteNum.list[j])
                                {
                                    pastePointToPasteNum.list.RemoveAt(j);
                                    // The index drops to just before the removed slot, so the next
                                    // paste fills the gap. Removing B from A, B, C sets it to 0,
                                    // and the next paste gets index 1 and offset (10, 10, z).
                                    pastePointToPasteNum.pasteIndex = j - 1;
                                    break;
                                }
                            }
                            // A page whose list becomes empty loses its entry, so the next paste
                            // there starts a fresh list.
                            if (pastePointToPasteNum.list.Count == 0)
                            {
                                dicPastePointToPasteNum.Remove(pageID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs sources and pasted copies by position; if either list is null or their counts
        /// differ, nothing is recorded.
        /// </summary>
        public void AddPasteItems(List<BaseInstance> items, string pastePageID, List<BaseInstance> pasteItems)
        {
            if (items != null && pasteItems != null && items.Count == pasteItems.Count)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    AddPasteItem(items[i].Data, pastePageID, pasteItems[i].Data);
                }
            }
        }

        /// <summary>
        /// 通知粘贴规则粘贴了对象
        /// </summary>
        public void AddPasteItem(BaseData BaseData, string pastePageID, BaseData pasteBaseData)
        {
            // Finds the source's group as seen on the target page. Only a page that already has an
            // entry for it gets a cascading offset; otherwise the pasted data is registered as it
            // is.
            if (BaseData != null && pasteBaseData != null)
            {
                var PasteGroup = getPasteGroup(BaseData, pastePageID);
                if (PasteGroup != null)
                {
                    Dictionary<string, PagePasteItems> dicPastePointToPasteNum = null;
                    if (dicPasteInfos.TryGetValue(PasteGroup, out dicPastePointToPasteNum))
                    {
                        PagePasteItems pastePointToPasteNum = null;
                        if (dicPastePointToPasteNum.TryGetValue(pastePageID, out pastePointToPasteNum))
                        {
                            doCalculateOffset(PasteGroup, pastePointToPasteNum, pasteBaseData);
                        }
                        else
                        {
                            // The first paste onto another page only registers the copy, so it
                            // keeps its position; a second paste onto that page then cascades.
                            addPasteGroup(pastePageID, pasteBaseData);
                        }
                    }
                }
                else
                {
                    addPasteGroup(pastePageID, pasteBaseData);
                }
            }
        }

        /// <summary>
        /// 将数据刷新为原始数据
        /// </summary>
        public void RefreshPasteGroup()
        {
            // Resets each group's reference transform to the first item of a non-empty page list;
            // with several pages, whichever is enumerated last wins.
            BaseData BaseData = null;
            foreach (var item in dicPasteInfos)
            {
                foreach (var data in item.Value)
                {
                    if (data.Value.list.Count > 0)
                    {
                        BaseData = data.Value.list[0];
                        if (BaseData != null)
                        {
                            item.Key.LocalPosition = BaseData.LocalPosition;
                            item.Key.LocalRotation = BaseData.LocalRotation;
                            item.Key.LocalScale = BaseData.LocalScale;
                            item.Key.Width = BaseData.Width;
                            item.Key.Height = BaseData.Height;
                        }
                    }
                }
            }
        }

        private void AddPasteItemCache(BaseData itemData, Vector3 startPos, Vector3 offset)
        {
            if (itemData != null)
            {
                // Overwrites any earlier entry for the same data, so only the latest start
                // position and offset are kept.
                dicPasteCaches[itemData] = new List<Vector3>() { startPos, offset };
            }
        }

        private void RemovePasteItemCache(BaseData itemData)
        {
            if (itemData != null)
            {
                if (dicPasteCaches.ContainsKey(itemData))
                {
                    dicPasteCaches.Remove(itemData);
                }
            }
        }

        /// <summary>
        /// Returns null when the data is null or has no pending paste offset.
        /// </summary>
        private List<Vector3> GetPasteItemCache(BaseData itemData)
        {
            List<Vector3> result = null;
            if (itemData != null)
            {
                if (dicPasteCaches.ContainsKey(itemData))
                {
                    result = dicPasteCaches[itemData];
                }
            }
            return result;
        }

        #endregion


    }
}
