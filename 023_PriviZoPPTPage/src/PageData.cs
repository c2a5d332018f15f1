/*
 * Holds one presentation page both as data and as a runtime object. PageData stores the page's
 * switch settings, display template layout, note, visibility, item data and actions, and its Clone
 * copies items and actions one by one. PageInstance wraps a PageData and passes most of its
 * properties straight through to it. It also keeps a runtime item list whose Data objects it
 * mirrors into pageData.ItemDatas on add and remove. Actions belong to items only through
 * ActionData.itemId matching an item's Data.Id, so removing an item first removes its actions.
 * Create builds the Root GameObject once, and SetActive does nothing before then.
 */
using UnityEngine;
using System;

using PriviZo.DataProvider.BaseData;
using System.Collections.Generic;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DataProvider;
using PriviZo.ActionComponent;

namespace PriviZo.PPTPage
{
    /// <summary>
    /// 页面数据
    /// </summary>
    public class PageData : BaseData
    {
        /// <summary>
        /// Page key; PageInstance.Create puts it into the Root name as "Page" + PageID.
        /// </summary>
        public string PageID = string.Empty;

        /// <summary>
        /// 切页效果类型 
        /// </summary>
        public int EffectType = -1;

        public float SwitchTime = 1f;

        /// <summary>
        /// Item data of the page. PageInstance.AddItem and RemoveItem keep it matched to the
        /// runtime item list, and ForwardAdapt and BackwardAdapt walk it while holding a lock on
        /// this list object itself.
        /// </summary>
        public List<BaseData> ItemDatas = new List<BaseData>();

        /// <summary>
        /// Order matters here, because AddAction, MoveAction and GetActionIndex all work with
        /// positions in this list. Each action points at its item only through itemId.
        /// </summary>
        public List<ActionData> ActionDatas = new List<ActionData>();

        public string panoramaKey = string.Empty;

        public int trackIndex = -1;

        public string imageScenePath = string.Empty;

        public string soundEffectPath = string.Empty;

        public string DisplayTemplateId = string.Empty;

        public int DisplayTemplatePageSize = 0;

        public float DisplayTemplatePageSizeValue = 1.0f;

        public int DisplayTemplatePlaceType = 0;

        /// <summary>
        /// Vector3 is a struct, so Clone and the PageInstance properties copy these values rather
        /// than sharing them.
        /// </summary>
        public Vector3 DisplayTemplatePosition = Vector3.zero;

        public Vector3 DisplayTemplateRotation = Vector3.zero;

        public Vector3 DisplayTemplateScale = Vector3.one;
		
		public int DisplayTemplateIndex = -1;

        public string NoteContent = string.Empty;

        public bool IsShow = true;

        /// <summary>
        /// Builds a copy in which scalar and template settings are copied by value. Each item and
        /// action is added as the result of DataConvertHelper.CopyTargetObject instead of the
        /// original reference.
        /// </summary>
        public override object Clone()
        {
            // If base.Clone returns null or an object that is not a PageData, the as-cast gives
            // null and the fallback below builds the copy.
            var clone = base.Clone() as PageData;
            if (clone==null)
            {
                // Fallback copy: only the base fields listed here are carried over before the page
                // fields below are set.
                clone = new PageData();

                clone.AbsolutePath = AbsolutePath;
                clone.Width = Width;
                clone.Height = Height;
                clone.Id = Id;
                clone.LocalPosition = LocalPosition;
                clone.LocalRotation = LocalRotation;
                clone.LocalScale = LocalScale;
                clone.ResFile = ResFile;
                
            }

            // These assignments run on both paths, so the page fields always come from this
            // instance even when base.Clone has already copied them.
            clone.EffectType = EffectType;
            clone.SwitchTime = SwitchTime;

            clone.panoramaKey = panoramaKey;
            clone.trackIndex = trackIndex;
            clone.imageScenePath = imageScenePath;
            clone.soundEffectPath = soundEffectPath;

            clone.DisplayTemplateId = DisplayTemplateId;
            clone.DisplayTemplatePageSize = DisplayTemplatePageSize;
            clone.DisplayTemplatePageSizeValue = DisplayTemplatePageSizeValue;
            clone.DisplayTemplatePlaceType = DisplayTemplatePlaceType;
            clone.DisplayTemplatePosition = DisplayTemplatePosition;
            clone.DisplayTemplateRotation = DisplayTemplateRotation;
            clone.DisplayTemplateScale = DisplayTemplateScale;
			clone.DisplayTemplateIndex =DisplayTemplateIndex;
            clone.IsShow = IsShow;

            clone.NoteContent = NoteContent;

            // New dictionary with the same keys; the values are the same objects, not copies.
            clone.ExtraPropDic = new Dictionary<string, object>(ExtraPropDic);

            // A null ItemDatas leaves the clone's list as it came from base.Clone or from the new
            // PageData.
            if (ItemDatas != null)
            {
                for (int i = 0; i < ItemDatas.Count; ++i)
                {
                    // An entry for which CopyTargetObject returns null, or something that is not a
                    // BaseData, is skipped. The clone can therefore hold fewer items than this
                    // page: three items where one cannot be copied give a clone with two.
                    var item = DataConvertHelper.CopyTargetObject(ItemDatas[i]) as BaseData;
                    if (item != null)
                    {
                        clone.ItemDatas.Add(item);
                    }
                }
            }
			
            if (ActionDatas != null)
            {
                for (int i = 0; i < ActionDatas.Count; ++i)
                {
                    // Same rule for actions: entries that do not copy to an ActionData are left
                    // out, and the rest keep their relative order.
                    var item = DataConvertHelper.CopyTargetObject(ActionDatas[i]) as ActionData;
                    if (item != null)
                    {
                        clone.ActionDatas.Add(item);
                    }
                }
            }

            clone.ResFile = ResFile;

            return clone;
        }

        /// <summary>
        /// Runs the base adaptation first, then each item's ForwardAdapt in list order while
        /// holding a lock on ItemDatas. An exception from one item, including a null entry, is
        /// caught, so the remaining items still adapt.
        /// </summary>
        public override void ForwardAdapt()
        {
            base.ForwardAdapt();

            lock (ItemDatas)
            {
                for (int i = 0; i < ItemDatas.Count; ++i)
                {
                    try
                    {
                        ItemDatas[i].ForwardAdapt();
                    }
                    catch (Exception e)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Mirror of ForwardAdapt using BackwardAdapt: base first, then every item under the same
        /// lock, with each item's exception caught.
        /// </summary>
        public override void BackwardAdapt()
        {
            base.BackwardAdapt();

            lock (ItemDatas)
            {
                for (int i = 0; i < ItemDatas.Count; ++i)
                {
                    try
                    {
                        ItemDatas[i].BackwardAdapt();
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

    }

    /// <summary>
    /// 页面数据封装类
    /// </summary>
    public class PageInstance : BaseInstance
    {
        /// <summary>
        /// Runtime items of the page, and also the lock object for item access. AddItem and
        /// RemoveItem keep it aligned with pageData.ItemDatas.
        /// </summary>
        List<BaseInstance> listItems = new List<BaseInstance>();

        /// <summary>
        /// The direction, previous position and offset flag are only stored for callers; no method
        /// of this class reads them. The direction starts at (1, -1).
        /// </summary>
        Vector2 _positionDirection = new Vector2(1, -1);
        Vector2 _prevPosition;

        bool _isOffsetDirection;


        public List<BaseInstance> ListItems
        {
            get { return listItems; }
        }


        /// <summary>
        /// The constructors point Data at this same object. Assigning this property afterwards
        /// changes only pageData, and the pass-through properties below follow the new value.
        /// </summary>
        public PageData pageData { get; set; }

        public Vector2 PositionDirection
        {
            get { return _positionDirection; }

            set {
                _positionDirection = value;
            }
        }

        public Vector2 PrevPosition
        {
            get { return _prevPosition; }

            set {
                _prevPosition = value;
            }
        }

        public bool IsOffsetDirection
        {
            get { return _isOffsetDirection; }

            set {
                _isOffsetDirection = value;
            }
        }

        /// <summary>
        /// This and the following properties have no backing field of their own: every get and set
        /// goes to pageData, so pageData must be non-null before they are used.
        /// </summary>
        public string PageID
        {
            get { return pageData.PageID; }
            set { pageData.PageID = value; }
        }

        /// <summary>
        /// 每壹页上的角色轨道，的索引
        /// </summary>
        public int TrackIndex
        {
            get { return pageData.trackIndex; }
            set { pageData.trackIndex = value; }
        }

        /// <summary>
        /// 全景3VC key
        /// </summary>
        public string PanoramaKey
        {
            get { return pageData.panoramaKey; }
            set { pageData.panoramaKey = value; }
        }

        /// <summary>
        /// 场景图 路径,key(将场景图文件，的相对路径作为key进行存储)    2014-2-10
        /// </summary>
        public string ImageScenePath
        {
            get { return pageData.imageScenePath; }
            set { pageData.imageScenePath = value; }
        }

        /// <summary>
        /// page action  
        /// </summary>
        public List<ActionData> Actions
        {
            // The list returned here is also the lock object for the action methods, and the
            // setter swaps out the whole list.
            get { return pageData.ActionDatas; }
            set { pageData.ActionDatas = value; }
        }

        /// <summary>
        /// 样式模板布局信息 2014-05-06
        /// </summary>
        public int DisplayTemplateIndex
        {
            get { return pageData.DisplayTemplateIndex; }
            set { pageData.DisplayTemplateIndex = value; }
        }
        /// <summary>
        /// 模板ID
        /// </summary>
        public string DisplayTemplateId
        {
            get { return pageData.DisplayTemplateId; }
            set { pageData.DisplayTemplateId = value; }
        }
		
		/// <summary>
        /// 模板页面尺寸,代表PageSize中的某个Size  0代表表示按播放器的实际尺寸播放
        /// </summary>
        public int DisplayTemplatePageSize
        {
            get { return pageData.DisplayTemplatePageSize; }
            set { pageData.DisplayTemplatePageSize = value; }
        }
		
		/// <summary>
        /// 模板页面尺寸  暂不使用,待定(作为扩展使用)
        /// </summary>
        public float DisplayTemplatePageSizeValue
        {
            get { return pageData.DisplayTemplatePageSizeValue; }
            set { pageData.DisplayTemplatePageSizeValue = value; }
        }

        /// <summary>
        /// 模板放置方式
        /// </summary>
        public int DisplayTemplatePlaceType
        {
            get { return pageData.DisplayTemplatePlaceType; }
            set { pageData.DisplayTemplatePlaceType = value; }
        }

        /// <summary>
        /// 模板放置位置
        /// </summary>
        public Vector3 DisplayTemplatePosition
        {
            get { return pageData.DisplayTemplatePosition; }
            set { pageData.DisplayTemplatePosition = value; }
        }

        /// <summary>
        /// 模板旋转角度
        /// </summary>
        public Vector3 DisplayTemplateRotation
        {
            get { return pageData.DisplayTemplateRotation; }
            set { pageData.DisplayTemplateRotation = value; }
        }

        /// <summary>
        /// 模板缩放尺寸
        /// </summary>
        public Vector3 DisplayTemplateScale
        {
            get { return pageData.DisplayTemplateScale; }
            set { pageData.DisplayTemplateScale = value; }
        }

        public bool IsShow
        {
            get {
                return pageData.IsShow;
            }

            set {
                pageData.IsShow = value;
            }
        }

        public string NoteContent
        {
            get
            {
                return pageData.NoteContent;
            }
            set
            {
                pageData.NoteContent = value;
            }
        }

        /// <summary>
        /// Creates an empty PageData and makes it both pageData and the base Data, so item and
        /// action edits land in that one object.
        /// </summary>
        public PageInstance()
        {
            pageData = new PageData();
            Data = pageData;
        }

        /// <summary>
        /// Wraps an existing page without copying it, so changes made through this instance are
        /// visible to anyone holding the same PageData.
        /// </summary>
        public PageInstance(PageData page)
        {
            pageData = page;
            Data = pageData;
        }

        /// <summary>
        /// Shows or hides the whole page; does nothing until Create has made Root.
        /// </summary>
        virtual public void SetActive(bool active)
        {
            if (Root != null)
            {
                Root.SetActive(active);
            }
        }

        public override void SyncData()
        {
            base.SyncData(); 

            // Items are snapshotted under the lock and synced outside it. An item that adds or
            // removes page items during its SyncData therefore does not change the list being
            // walked, and the lock is not held while item code runs.
            List<BaseInstance> cacheItems = new List<BaseInstance>();

            lock (listItems)
            {
                for (int i = 0; i < listItems.Count; ++i)
                {
                    if (listItems[i]!=null)
                    {
                        cacheItems.Add(listItems[i]);
                    }
                }
            }

            for (int i = 0; i < cacheItems.Count; i++)
            {
                // An exception from one item is caught, so the rest still sync.
                try
                {
                    cacheItems[i].SyncData();
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Builds the page root only once. When Root already exists the call does nothing, and the
        /// callback is not invoked.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            if (Root == null)
            {
                Root = new GameObject();

                // Root is made and named before base.Create runs, so base.Create sees a non-null
                // Root.
                Root.name = "Page" + PageID;

                base.Create(parent, callback);

                //修改相对信息
                Root.transform.localPosition = Data.LocalPosition;
                // The transform comes from Data, which both constructors make the same object as
                // pageData, and is applied after base.Create.
                Root.transform.localEulerAngles = Data.LocalRotation;
                Root.transform.localScale = Data.LocalScale;

                // The callback runs only after the transform has been set.
                if (callback!=null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// 删除页面
        /// </summary>
        public override void Destroy()
        {
            // Destroys each non-null item under the lock, then the page itself; listItems and
            // pageData.ItemDatas keep their entries.
            lock (listItems)
            {
                for (int i = 0; i < listItems.Count ; i++)
                {
                    if (listItems[i]!=null)
                    {
                        listItems[i].Destroy();
                    }
                }
            }

            base.Destroy();

            // Unity call that unloads assets no longer referenced; it runs after all items and the
            // page have been destroyed.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 添加 页面元素
        /// </summary>
        /// <param name="itemInstance"></param>
        public void AddItem(BaseInstance itemInstance, string id = "")
        {
            // Exceptions inside are caught and ignored.
            try
            {
                if (itemInstance != null)
                {
                    if (itemInstance.Data != null)
                    {
                        // Id rules: a non-empty id that differs from Data.Id replaces it;
                        // otherwise an empty Data.Id gets a new GUID. For example, id "a" with
                        // Data.Id "b" sets "a"; id "" with Data.Id "" sets a GUID; id "a" with
                        // Data.Id "a" keeps "a".
                        if (!string.IsNullOrEmpty(id) && itemInstance.Data.Id != id)
                        {
                            itemInstance.Data.Id = id;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(itemInstance.Data.Id))
                                itemInstance.Data.Id = Guid.NewGuid().ToString();
                        }
                    }

                    // Both lists are updated under the same lock, and the Contains checks keep
                    // duplicates out, so adding the same instance twice leaves one entry in each.
                    // An instance with null Data still joins listItems but adds nothing to
                    // ItemDatas.
                    lock (listItems)
                    {
                        if (!listItems.Contains(itemInstance))
                        {
                            listItems.Add(itemInstance);
                        }

                        if (itemInstance.Data != null && !pageData.ItemDatas.Contains(itemInstance.Data))
                        {
                            pageData.ItemDatas.Add(itemInstance.Data);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 删除 页面元素
        /// </summary>
        /// <param name="itemInstance"></param>
        public void RemoveItem(BaseInstance itemInstance)
        {
            // A null item is ignored.
            if (itemInstance != null)
            { 
                // RemoveAction takes a list of items, so the single item is wrapped in a
                // one-element list.
                List<BaseInstance> listCurItems = new List<BaseInstance>();
                listCurItems.Add(itemInstance);
                 
                // Actions whose itemId matches the item's Data.Id are removed first, before the
                // lock on listItems is taken.
                RemoveAction(listCurItems);

                lock (listItems)
                {
                    if (listItems.Contains(itemInstance))
                    {
                        listItems.Remove(itemInstance);
                    }

                    // The item's data is removed from pageData.ItemDatas as well, keeping both
                    // lists matched.
                    if (itemInstance.Data != null && pageData.ItemDatas.Contains(itemInstance.Data))
                    {
                        pageData.ItemDatas.Remove(itemInstance.Data);
                    }
                }
            }
        }

        /// <summary>
        /// 获取页面元素
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BaseInstance GetItem(int index)
        {
            BaseInstance result = null;

            lock (listItems)
            {
                // An index outside 0..Count-1 returns null rather than throwing.
                if (index >= 0 && index < listItems.Count)
                {
                    result = listItems[index];
                }
            }
            return result;
        }

        public BaseInstance GetItemByID(string ID)
        {
            BaseInstance result = null;
            lock (listItems)
            {
                for (int i = 0; i < listItems.Count; i++)
                {
                    // Returns the first item whose Data.Id equals ID by ordinal string comparison,
                    // or null when none does. Unlike ContainItem(string), this loop does not skip
                    // items with null Data.
                    if (listItems[i].Data.Id == ID)
                    {
                        result = listItems[i];
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the item an action targets by its itemId; a null action gives null.
        /// </summary>
        public BaseInstance GetItemByAction(ActionData actionData)
        {
            BaseInstance result = null;
            if (actionData!=null)
            {
                result=GetItemByID(actionData.itemId );                
            }            
            return result;
        }

        /// <summary>
        /// 是否包含该页面元素
        /// </summary>
        /// <param name="itemInstance"></param>
        /// <returns></returns>
        public bool ContainItem(string itemId)
        {
            bool bResult = false;
            // A null or empty itemId gives false without taking the lock; items with null Data are
            // skipped.
            if (!string.IsNullOrEmpty(itemId))
            {
                lock (listItems)
                {
                    for (int i = 0; i < listItems.Count; i++)
                    {
                        if (listItems[i].Data != null && listItems[i].Data.Id == itemId)
                        {
                            bResult = true;
                            break;
                        }
                    }


                }
            }

            return bResult;

        }

        /// <summary>
        /// 是否包含该页面元素
        /// </summary>
        /// <param name="itemInstance"></param>
        /// <returns></returns>
        public bool ContainItem(BaseInstance item)
        {
            bool bResult = false;

            lock (listItems)
            {
                // Matches the instance object itself through List.Contains, not by Id.
                bResult = listItems.Contains(item);
            }

            return bResult;
        }

        /// <summary>
        /// Matches the data object itself with == rather than by Id; null items and null Data are
        /// skipped.
        /// </summary>
        public bool ContainItem(BaseData itemData)
        {
            bool bResult = false;

            lock (listItems)
            {
                for (int i = 0; i < listItems.Count; i++)
                {
                    BaseInstance itemInstance = listItems[i];
                    if (itemInstance!=null
                        && itemInstance.Data!=null
                        &&itemInstance.Data==itemData)
                    {
                        bResult = true;
                        break;
                    }
                }
            }

            return bResult;
        }



        /// <summary>
        /// 添加新动作
        /// </summary>
        /// <param name="listAction"></param>
        public List<ActionData> AddAction(List<ActionData> listActions )
        {
            List<ActionData> listCurActions = new List<ActionData>();
            try
            {
                // Appends each action not already present to the end of Actions and returns only
                // the ones added, in input order. For example, adding [A, B] when A is present
                // appends B and returns [B]. A null or empty input returns an empty list.
                if (listActions != null && listActions.Count > 0)
                {
                    for (int i = 0; i < listActions.Count; i++)
                    {
                        // The lock is taken once per action, so another thread can change Actions
                        // between two additions.
                        lock (Actions)
                        {
                            if (!Actions.Contains(listActions[i]))
                            {
                                Actions.Add(listActions[i]);
                                listCurActions.Add(listActions[i]);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return listCurActions;
        }

        /// <summary>
        /// 添加新动作
        /// </summary>
        /// <param name="listAction"></param>
        public List<ActionData> AddAction(List<ActionData> listActions, List<int> listAddActionIndexs)
        {
            List<ActionData> listCurActions = new List<ActionData>();
            try
            {
                if (listActions != null && listActions.Count > 0)
                {
                    for (int i = 0; i < listActions.Count; i++)
                    {
                        lock (Actions)
                        {
                            if (!Actions.Contains(listActions[i]))
                            {
                                // Each action uses the index at the same position in
                                // listAddActionIndexs, applied to the list as it stands after
                                // earlier inserts; actions past the end of the index list are
                                // appended. For example, Actions [A, B] with input [X, Y] and
                                // indexes [0] gives [X, A, B, Y].
                                if (listAddActionIndexs.Count > i)
                                {
                                    // An index above Actions.Count throws. The catch below then
                                    // ends the loop, so the returned list holds only the actions
                                    // added before that point.
                                    Actions.Insert(listAddActionIndexs[i], listActions[i]);
                                }
                                else
                                {
                                    Actions.Add(listActions[i]);
                                }

                                listCurActions.Add(listActions[i]);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return listCurActions;
        }

        /// <summary>
        /// 删除动作
        /// </summary>
        /// <param name="actionData"></param>
        public List<ActionData> RemoveAction(List<ActionData> listActions)
        {
            List<ActionData> listCurActions = new List<ActionData>();
            try
            {
                if (listActions != null && listActions.Count > 0)
                {
                    for (int i = 0; i < listActions.Count; i++)
                    {
                        lock (Actions)
                        {
                            // Actions not in the list are skipped, so the returned list holds only
                            // those actually removed.
                            if (Actions.Contains(listActions[i]))
                            {
                                Actions.Remove(listActions[i]);
                                listCurActions.Add(listActions[i]);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return listCurActions;
        }

        /// <summary>
        /// Removes every action whose itemId equals the Data.Id of one of the given items and
        /// returns those actions, each once. Null items are skipped.
        /// </summary>
        public List<ActionData> RemoveAction(List<BaseInstance> listItems)
        {
            List<ActionData> listRemoveActions = new List<ActionData>();

            try
            {
                if (listItems != null && listItems.Count > 0)
                {
                    // Held across the nested RemoveAction call. C# locks are re-entrant on the
                    // same thread, so the inner lock on Actions does not block.
                    lock (Actions)
                    {
                        for (int i = 0; i < listItems.Count; i++)
                        {
                            BaseInstance itemInstance = listItems[i];
                            if (itemInstance != null)
                            {
                                List<ActionData> listCurActions = new List<ActionData>();

                                //提取出属于当前对象的动作列表
                                 
                                for (int j = 0; j < Actions.Count ; j++)
                                {
                                    // Matches are collected first and removed afterwards, so this
                                    // loop over Actions never sees the list shrink.
                                    if (Actions[j].itemId == itemInstance.Data.Id)
                                    {
                                        listCurActions.Add(Actions[j]);
                                    }
                                }

                                if (listCurActions!=null && listCurActions.Count>0)
                                {
                                    listCurActions = RemoveAction(listCurActions);
                                    if (listCurActions != null && listCurActions.Count > 0)
                                    {
                                        for (int j = 0; j < listCurActions.Count; j++)
                                        {
                                            // Gathers the removed actions from all items into one
                                            // result, each action once.
                                            if (!listRemoveActions.Contains(listCurActions[j]))
                                            {
                                                listRemoveActions.Add(listCurActions[j]);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return listRemoveActions;
        }

        /// <summary>
        /// 某元素拥有的动作集
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public List<ActionData> GetActions(BaseInstance item)
        {
            List<ActionData> listCurActions = new List<ActionData>();
            if (item != null)
            {

                //提取出属于当前对象的动作列表
                lock (Actions)
                {
                    for (int j = 0; j < Actions.Count; j++)
                    {
                        // Returns the actions whose itemId equals item.Data.Id, in their order
                        // within Actions; a null item gives an empty list.
                        if (Actions[j].itemId == item.Data.Id)
                        {
                            listCurActions.Add(Actions[j]);
                        }
                    }
                }

            }
            return listCurActions;
        }


        /// <summary>
        /// 返回动作索引
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public int GetActionIndex(ActionData action)
        {
            int result = -1;
            lock (Actions)
            {
                // Returns -1 when the action is not in the list.
                if (Actions.Contains(action))
                {
                    result = Actions.IndexOf(action);
                }
            }

            return result;
        }

        /// <summary>
        /// addAction的自动添加
        /// 判断某动作 作用到的 元素是否存在
        /// </summary>
        /// <param name="actionData"></param>
        /// <returns></returns>
        public bool ContainActionAttchItem(ActionData actionData)
        {
            bool bResult = false;
            if (actionData != null)
            {
                lock (listItems)
                {
                    for (int i = 0; i < ListItems.Count; ++i)
                    {
                        // True when any page item has a Data.Id equal to the action's itemId,
                        // meaning the action has a target on this page; a null action gives false.
                        if (actionData.itemId == ListItems[i].Data.Id)
                        {
                            bResult = true;
                            break;
                        }
                    }
                }
            }

            return bResult;
        }

        /// <summary>
        /// 是否包含动作
        /// </summary>
        /// <param name="actionData"></param>
        /// <returns></returns>
        public bool ContainAction(ActionData actionData)
        {
            bool bResult = false;
            if (actionData != null)
            {
                lock (Actions)
                {
                    // Checks the action object itself with List.Contains; a null action gives
                    // false.
                    bResult = Actions.Contains(actionData);
                }
            }

            return bResult;
        }


        /// <summary>
        /// 移动动作位置
        /// </summary>
        /// <param name="listMoveActions">要移动的动作列表</param>
        /// <param name="listTargetIndexs">移动的 目标索引列表</param>
        public bool MoveAction(List<ActionData> listMoveActions, List<int> listTargetIndexs)
        {
            bool bResult = false;

            // Runs only when both lists are non-empty and of equal length; the i-th action goes to
            // the i-th index. Returns true only if at least one action was not already at its
            // target.
            if (listMoveActions != null && listMoveActions.Count > 0 && listTargetIndexs != null && listTargetIndexs.Count > 0 && listMoveActions.Count == listTargetIndexs.Count)
            {
                List<ActionData> listCurMoveActions = new List<ActionData>();
                List<int> listCurTargetIndexs = new List<int>();
                int targetIndex = -1;
                for (int i = 0; i < listMoveActions.Count; ++i)
                {
                    var action = listMoveActions[i];

                    var index = Actions.IndexOf(action);
                    targetIndex = listTargetIndexs[i];

                    // An action already at its target is left in place. An action not in Actions
                    // has index -1, so it counts as moving and is inserted.
                    if (index != targetIndex)
                    {
                        listCurMoveActions.Add(action);
                        listCurTargetIndexs.Add(targetIndex);
                    }
                }

                if (listCurMoveActions.Count > 0)
                {
                    // All moving actions are removed before any is inserted, so each target is an
                    // index in the list as it stands after the earlier inserts. For example,
                    // moving A and B of [A, B, C, D] to 2 and 3: removal gives [C, D], inserting A
                    // at 2 gives [C, D, A], and inserting B at 3 gives [C, D, A, B].
                    for (int i = 0; i < listCurMoveActions.Count; i++)
                    {
                        ActionData moveAction = listCurMoveActions[i];
                        Actions.Remove(moveAction);
                    }

                    for (int i = 0; i < listCurMoveActions.Count; i++)
                    {
                        ActionData moveAction = listCurMoveActions[i];
                        targetIndex = listCurTargetIndexs[i];

                        // Runs without a lock; a target greater than the current count puts the
                        // action at the end of the list.
                        Actions.Insert(Math.Min(targetIndex, Actions.Count), moveAction);
                    }

                    bResult = true;
                }

            }

            return bResult;
        }
    }
}
