/*
 * Manages the talk data of the assistant that AIManager currently holds: a list of click-triggered
 * talks plus one enter talk and one exit talk, all read from and written to the current AI's
 * itemAIAAssistantData. StoreData takes a snapshot before a page is edited and RevertData restores
 * it, so StoreData must run first for a revert to mean anything. Add, remove, move and change
 * calls edit the live data and raise the matching events. File-type content is also registered as
 * a resource with FileManager and with the AI: StoreAudio does this once an asynchronous cache
 * save finishes, and ChangeData and DeleteAudio do it straight away.
 */
using AIAssistantComponent;
using GalroRo;
using SylaTec;
using System.Collections.Generic;
using System.IO;
using GarreLor;

using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    public class AITalkingDataManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static AITalkingDataManager _instance;
        public static AITalkingDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AITalkingDataManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Snapshot written by StoreData and read by RevertData; it holds its own objects, never
        /// the live list items.
        /// </summary>
        private List<AITalkingData> _preTalkList = new List<AITalkingData>();
        /// <summary>
        /// The enter and exit snapshots are created once and then updated in place by Clone, so
        /// references handed out by PreEnterTalk and PreExitTalk stay the same objects.
        /// </summary>
        private AITalkingData _preEnterTalk = new AITalkingData(null, AITalkingDataType.Enter);
        private AITalkingData _preExitTalk = new AITalkingData(null, AITalkingDataType.Exit);

        #region properties

        /// <summary>
        /// 修改页面之前的点击触发数据
        /// </summary>
        public List<AITalkingData> PreTalkList { get { return _preTalkList; } }
        /// <summary>
        /// 修改页面之前的页面进入数据
        /// </summary>
        public AITalkingData PreEnterTalk { get { return _preEnterTalk; } }
        /// <summary>
        /// 修改页面之前的页面退出数据
        /// </summary>
        public AITalkingData PreExitTalk { get { return _preExitTalk; } }

        /// <summary>
        /// Returns the current AI's own list, not a copy, so Add, Insert and swaps below change the
        /// AI's data directly; it is null with no current AI, and the methods below use it without
        /// a null check, so they need a current AI.
        /// </summary>
        public List<AITalkingData> TalkList
        {
            get
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    return AIManager.Instance.CurrentAI.itemAIAAssistantData.talkList;
                }
                return null;
            }
            // Replaces the list reference; ignored when there is no current AI.
            set
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    AIManager.Instance.CurrentAI.itemAIAAssistantData.talkList = value;
                }
            }
        }

        public AITalkingData EnterTalk
        {
            get
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    return AIManager.Instance.CurrentAI.itemAIAAssistantData.enterTalk;
                }
                return null;
            }
            // Calls Clone on the existing enterTalk object instead of swapping the reference, so
            // that object keeps its identity; ignored when there is no current AI.
            set
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    AIManager.Instance.CurrentAI.itemAIAAssistantData.enterTalk.Clone(value);
                }
            }
        }

        public AITalkingData ExitTalk
        {
            get
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    return AIManager.Instance.CurrentAI.itemAIAAssistantData.exitTalk;
                }
                return null;
            }
            // Same as EnterTalk: Clone is called on the existing exitTalk object and nothing
            // happens without a current AI.
            set
            {
                if (AIManager.Instance.CurrentAI != null)
                {
                    AIManager.Instance.CurrentAI.itemAIAAssistantData.exitTalk.Clone(value);
                }
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by RemoveTalkData, only for Talk entries that were found in the list.
        /// </summary>
        public System.Action<AITalkingData> OnTalkListDeleted;
        /// <summary>
        /// Raised by AddTalkData for Talk entries only; setting the enter or exit talk raises
        /// nothing.
        /// </summary>
        public System.Action<AITalkingData> OnTalkListAdded;
        /// <summary>
        /// Raised by both ChangeData overloads after the data has been updated.
        /// </summary>
        public System.Action<AITalkingData> OnDataChanged;
        /// <summary>
        /// Raised by MoveData whenever the page matches, even if every pair was skipped.
        /// </summary>
        public System.Action OnTalkListMoved;
        #endregion

        /// <summary>
        /// 移动触发数据数据
        /// </summary>
        /// <param name="pageId"></param>
        /// <param name="datas"></param>
        /// <param name="preIndex"></param>
        /// <param name="targetIndex"></param>
        public bool MoveData(string pageId, List<AITalkingData> datas, List<int> preIndex, List<int> targetIndex)
        {
            // True once at least one pair has been swapped.
            bool result = false;
            //修改操作 当前页面和操作数据的页面一致
            if (pageId.Equals(FileManager.Instance.CurrentFile.CurrentPage.PageID))
            {
                AITalkingData temp;
                // preIndex and targetIndex need at least datas.Count entries; pairs run in order,
                // so each pair sees the list as earlier swaps left it.
                for (int i = 0; i < datas.Count; i++)
                {
                    // A pair is skipped when either index is past the end, when the item at
                    // preIndex is not datas[i], or when it would not move.
                    if (preIndex[i] >= TalkList.Count || targetIndex[i] >= TalkList.Count || datas[i] != TalkList[preIndex[i]]
                        || preIndex[i] == targetIndex[i])
                    {
                        continue;
                    }
                    result = true;
                    // Swaps the two slots instead of shifting: with [A,B,C], datas [A], pre [0],
                    // target [2], the list becomes [C,B,A].
                    temp = TalkList[targetIndex[i]];
                    TalkList[targetIndex[i]] = datas[i];
                    TalkList[preIndex[i]] = temp;
                }
                OnTalkListMoved?.Invoke();
            }
            return result;
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public AITalkingData GetData(AITalkingDataType type)
        {
            // Talk-type data is not one item, so that type and any other type return null.
            if (type == AITalkingDataType.Enter)
            {
                return EnterTalk;
            }
            else if (type == AITalkingDataType.Exit)
            {
                return ExitTalk;
            }
            return null;
        }

        /// <summary>
        /// 添加触发数据
        /// </summary>
        /// <param name="data"></param>
        public void AddTalkData(AITalkingData data, int index = -1)
        {
            switch (data.Type)
            {
                case AITalkingDataType.Talk:
                    // An index of -1 appends; any other index inserts there and must lie between 0
                    // and the list count.
                    if (index == -1)
                    {
                        TalkList.Add(data);
                    }
                    else
                    {
                        TalkList.Insert(index, data);
                    }
                    OnTalkListAdded?.Invoke(data);
                    break;
                case AITalkingDataType.Enter:
                    // Goes through the EnterTalk setter, so the existing enter object takes data's
                    // contents instead of being replaced.
                    EnterTalk = data;
                    break;
                case AITalkingDataType.Exit:
                    ExitTalk = data;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 删除触发数据
        /// </summary>
        /// <param name="data"></param>
        public void RemoveTalkData(AITalkingData data, int index = -1)
        {
            switch (data.Type)
            {
                case AITalkingDataType.Talk:
                    // Data that is not in the list is ignored and raises no event.
                    if (TalkList.Contains(data))
                    {
                        if (index == -1)
                        {
                            TalkList.Remove(data);
                        }
                        else
                        {
                            // With an index, whatever sits at that index is removed; Contains only
                            // checks that data is somewhere in the list.
                            TalkList.RemoveAt(index);
                        }
                        OnTalkListDeleted?.Invoke(data);
                    }
                    break;
                case AITalkingDataType.Enter:
                    // Enter and exit talks are never set to null; a new AITalkingData is passed to
                    // the setter and cloned into the existing object.
                    EnterTalk = new AITalkingData();
                    break;
                case AITalkingDataType.Exit:
                    ExitTalk = new AITalkingData();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 保留一份修改页面之前的数据
        /// </summary>
        public void StoreData()
        {
            // The list is cleared first, so only the most recent snapshot is kept.
            _preTalkList.Clear();
            _preEnterTalk.Clone(EnterTalk);
            _preExitTalk.Clone(ExitTalk);
            for (int i = 0; i < TalkList.Count; i++)
            {
                // A new object per item, filled by Clone, so the snapshot list never shares item
                // objects with the live list.
                var tempData = new AITalkingData();
                tempData.Clone(TalkList[i]);
                _preTalkList.Add(tempData);
            }
        }

        /// <summary>
        /// 恢复修改页面之前的数据
        /// </summary>
        public void RevertData()
        {
            // New objects are built from the snapshot instead of handing it over, so _preTalkList
            // stays available for another revert.
            List<AITalkingData> content = new List<AITalkingData>();
            for (int i = 0; i < _preTalkList.Count; i++)
            {
                var tempData = new AITalkingData();
                tempData.Clone(_preTalkList[i]);
                content.Add(tempData);
            }
            // The setters clone into the live enter and exit objects, so the snapshot objects are
            // not given to the AI; no events are raised on revert.
            EnterTalk = _preEnterTalk;
            ExitTalk = _preExitTalk;
            TalkList = content;
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="data"></param>
        public void ChangeData(AITalkingData data, string content)
        {
            // A null data is ignored.
            if (data != null)
            {
                data.UpdateContent(content);
                OnDataChanged?.Invoke(data);
            }
        }

        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="data"></param>
        public void ChangeData(AIAssistantComponent.ItemAIAssistant ai, AITalkingData data, AITalkingData afterData)
        {
            // afterData must not be null when data is set; with a null data nothing happens.
            if (data != null)
            {
                // The old file resource is dropped from FileManager and from the AI's resource ids
                // before the new one is registered.
                if(data.ContentType == AIContentType.File)
                {
                    FileManager.Instance.RemoveRes(ai, data.Content);
                    ai.RemoveResId(data);
                }
                if(afterData.ContentType == AIContentType.File)
                {
                    FileManager.Instance.AddRes(ai, afterData.Content);
                    // The new resource id is turned into a file path, which is registered on the
                    // AI against data, the object that keeps its identity.
                    var audioPath = ResFactory.Instance.GetFilePathByResourceId(afterData.Content, "", "", "");
                    ai.AddResId(audioPath, data);
                }
                // data takes afterData's contents in place, so references held by the list or UI
                // still point at the changed item.
                data.Clone(afterData);
                OnDataChanged?.Invoke(data);
            }
        }

        /// <summary>
        /// 保存资源文件
        /// </summary>
        /// <param name="data"></param>
        /// <param name="filePath"></param>
        public void StoreAudio(AITalkingData data, string filePath, System.Action<string, string> callback = null)
        {
            // A fresh GUID keys a resource spot tied to the current file and page; the spot is
            // registered before the save starts so the callback can find it.
            var resspotGuid = System.Guid.NewGuid().ToString();
            ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { filePath}, 
            FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);

            // The callback runs later; it reads CurrentAI at that time, not when StoreAudio was
            // called.
            ResFactory.Instance.SaveLocalResourceToCache(filePath, (Dictionary<string, string> dicRes, string errMsg) =>
            {
                var resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                // The spot is cleared on every callback, and the results are used only if the spot
                // still existed when it was looked up.
                ResFactorySync.Instance.ClearResSpot(resspotGuid);
                if (resSpot != null)
                {
                    // Each entry maps a resource id key to a cached path; only entries whose path
                    // is non-empty and exists on disk are registered, so callback may run once per
                    // entry or not at all.
                    foreach (var key in dicRes.Keys)
                    {
                        if (!string.IsNullOrEmpty(dicRes[key]) && File.Exists(dicRes[key]))
                        {
                            FileManager.Instance.AddRes(AIManager.Instance.CurrentAI, key);
                            AIManager.Instance.CurrentAI?.AddResId(dicRes[key], data);
                            callback?.Invoke(dicRes[key], key);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// 删除音频资源
        /// </summary>
        /// <param name="data"></param>
        public void DeleteAudio(AITalkingData data)
        {
            // Empty content means there is no resource to drop.
            if (string.IsNullOrEmpty(data.Content))
            {
                return;
            }
            var audioFile = ResFactory.Instance.GetFilePathByResourceId(data.Content, "", "", "");
            // Resources are removed only when ResFactory can resolve the id to a non-empty path.
            if (!string.IsNullOrEmpty(audioFile))
            {
                FileManager.Instance.RemoveRes(AIManager.Instance.CurrentAI, data.Content);
                AIManager.Instance.CurrentAI?.RemoveResId(data);
            }
        }

        /// <summary>
        /// 角色是否执行对话
        /// </summary>
        /// <returns></returns>
        public bool IsPerformTalk(AITalkingDataType type)
        {
            // Any type other than Enter or Exit returns true with no checks.
            AITalkingData data;
            if (type == AITalkingDataType.Enter)
            {
                data = EnterTalk;
            }
            else if (type == AITalkingDataType.Exit)
            {
                data = ExitTalk;
            }
            else
            {
                return true;
            }
            // An enter or exit talk runs only if it exists, is active and has non-empty content.
            if (data != null && data.IsActive && !string.IsNullOrEmpty(data.Content))
            {
                return true;
            }
            return false;
        }
    }
}
