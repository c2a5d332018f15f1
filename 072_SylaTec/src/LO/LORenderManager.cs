/*
 * Singleton that turns parsed slide items and animations into page content on a frame-stepped work
 * loop. Init loads the render SDK, points it at its converter and log folders, and subscribes
 * AddAction to the page-item-added event. DoParse starts one task around the RenderWorkTask
 * enumerator. Callers feed that loop through AddRenderTask, which queues single items, and
 * AddActionRenderTask, which lists action batches; each collection is locked on itself by both
 * sides. Each pass renders items until about 1000 ms of work has built up, then moves at most 10
 * action batches before yielding. StopRenderTask drops pending work and ends the loop, and
 * ReleaseRenderSdk unloads the SDK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.IO;
using UnityEngine;
using GalroRo;
using ND3DPPTCommon;
using BasicOperation;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.PPTParse;
using Autofac;
using _3DPPT_IMAGE;
using AIAssistantComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.ActionComponent;
using PriviZo.MediaComponent;
using System.Diagnostics;

namespace SylaTec.LO
{
    public class LORenderManager
    {

        public static LORenderManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new LORenderManager();
                        }
                    }
                }
                return _instance;
            }
        }
        private static readonly object _locker = new object();

        private static LORenderManager _instance;

        private Task _renderItemTask;

        public void Init()
        {
            // Load runs before Init and SetLogDirectory; ReleaseRenderSdk undoes this in reverse,
            // calling UnInit and then UnLoad.
            RenderSdkApi.Load();

            //初始化转换接口
            String svmPath = string.Format("{0}/../LO/ConvertSvm", Application.dataPath);
            // The converter folder is a sibling of the Unity data folder: with dataPath
            // "/app/Data", Init receives "/app/Data/../LO/ConvertSvm".
            RenderSdkApi.Init(svmPath);

            // The log folder hangs off the parent of TempDirectory: for "/work/x/temp" it becomes
            // "/work/x/Log/lo/RenderSdk".
            string logPath = string.Format("{0}/Log/lo/RenderSdk", Path.GetDirectoryName(LOParseManager.Instance.TempDirectory));
            RenderSdkApi.SetLogDirectory(logPath);

            // Each Init call adds one more subscription, and with two, AddAction runs twice for
            // every event.
            LOOpenFileProgressManager.OnPageItemAddCompleted += AddAction;
        }

        public void DoParse()
        {
            // Only one work task exists at a time. Calling DoParse again while it runs only
            // re-sets the flags. The loop clears _renderItemTask when it exits, so a later DoParse
            // starts a fresh one.
            if (_renderItemTask == null)
            {
                _renderItemTask = Task.CreateTask(RenderWorkTask(), true);
            }
            SvmRenderHelper.Running = true;
            // The loop tests _renderFlag after every yield and breaks when it is false, so it must
            // be set for the task to keep running.
            _renderFlag = true;
        }

        public void StopRenderTask()
        {
            // Pending items and action batches are discarded, not rendered. Clearing _renderFlag
            // makes the loop break at its next resume, and the task is also stopped directly.
            _itemRenderList?.Clear();
            _actionRenderList?.Clear();
            _renderFlag = false;
            SvmRenderHelper.Running = false;
            RenderSdkApi.StopAsyncTask();
            _renderItemTask?.Stop();
            _renderItemTask = null;
        }

        public void ReleaseRenderSdk()
        {
            RenderSdkApi.UnInit();
            RenderSdkApi.UnLoad();
        }

        public void AddRenderTask(string fileId, string pageId, string xmlId, BaseInstance item, List<AnimData> animList, LOSlideItemData slideItem)
        {
            var inst = new RenderItemInstance()
            {
                fileId = fileId,
                pageId = pageId,
                xmlId = xmlId,
                item = item,
                animList = animList,
                slideItem = slideItem
            };

            if (_itemRenderList != null)
            {
                // The work loop takes the same lock before Dequeue, so producers and the loop
                // never change the queue at the same time.
                lock(_itemRenderList)
                {
                    _itemRenderList.Enqueue(inst);
                }
            }
        }

        public void AddActionRenderTask(string fileId, string pageId, List<ActionData> actions, Dictionary<string, BaseInstance> keyValues)
        {
            var inst = new RenderActionInstance()
            {
                fileId = fileId,
                pageId = pageId,
                actions = actions,
                actionId = keyValues
            };

            if (_actionRenderList != null)
            {
                // Action batches go into a list rather than a queue so the loop can take the first
                // ten in order under one lock.
                lock(_actionRenderList)
                {
                    _actionRenderList.Add(inst);
                }
            }
        }

        /// <summary>
        /// One queued item. xmlId is the element's id in the parsed slide and is matched against
        /// animation targets, while item.Data.Id is the id of the added instance. Public because
        /// lists of these are passed to AddAction through the page-item-added event.
        /// </summary>
        public class RenderItemInstance
        {
            public string fileId;
            public string pageId;
            public string xmlId;
            public List<AnimData> animList;

            public BaseInstance item;

            public LOSlideItemData slideItem;

        }

        /// <summary>
        /// actionId maps item ids to instances and is used to point each action's itemId at the
        /// added instance's Data.Id.
        /// </summary>
        private class RenderActionInstance
        {
            public string fileId;
            public string pageId;
            public List<ActionData> actions;
            public Dictionary<string, BaseInstance> actionId;
        }

        //渲染item
        private long RenderItem(RenderItemInstance item)
        {
            // Returns the milliseconds spent adding the item, which the work loop adds to its
            // per-frame budget. Every early exit returns 1, so a skipped item still counts as 1
            // ms.
            if (item == null)
            {
                return 1;
            }
            var fileId = item.fileId;
            if (string.IsNullOrEmpty(fileId))
            {
                return 1;
            }

            var fileMgr = FileManager.Instance;
            FileInstance fileIns = fileMgr.GetFileById(fileId);
            if (fileIns == null)
            {
                LogHelper.Log("OnParseCurrentFileNULL!", LogHelper.LogType.Info);
                // The file is gone, so its open-progress tracking is removed as well.
                LOOpenFileProgressManager.RemoveInstance(fileId);
                return 1;
            }

            PageInstance pageInstance = fileMgr.GetPage(fileIns, item.pageId);
            if (pageInstance == null)
            {
                return 1;
            }

            // Only AddItem and the completion notice are timed; the file and page lookups are not.
            _stopWatch.Reset();
            _stopWatch.Start();


            fileMgr.AddItem(fileIns, pageInstance, item.item, null);
         
            // Tells this file's progress tracker that the item is done.
            LOOpenFileProgressManager.GetInstance(fileId).RenderMgr.RenderComplete(item);

            _stopWatch.Stop();


            return _stopWatch.ElapsedMilliseconds;
        }

        //处理动效
        private void AddAction(string fileId, string pageId, List<RenderItemInstance> itemList)
        {
            // Handles the page-item-added event. For each animation on the page it finds the items
            // whose xmlId equals the animation's target id, builds an action aimed at that item's
            // new Data.Id, and adds the action to the page. An empty list, missing file, missing
            // page or missing animation list ends it early.
            if (itemList == null || itemList.Count == 0)
            {
                return;
            }
            var fileMgr = FileManager.Instance;
            FileInstance fileIns = fileMgr.GetFileById(fileId);
            if (fileIns == null)
            {
                return;
            }

            PageInstance pageInstance = fileMgr.GetPage(fileIns, pageId);
            if (pageInstance == null)
            {
                return;
            }

            // Only the first entry's animList is read; it is treated as the animation list for
            // every item in itemList.
            var list = itemList[0].animList;
            if (list == null)
            {
                return;
            }

            var fm = FileManager.Instance;
            // Gets the per-file tracker of unsupported animations, which receives the animation
            // and its built action further down.
            var unsupportedManager = LOOpenFileProgressManager.GetInstance(fileId).UnsupportedMgr;

            for (var i = 0; i < list.Count; i++)
            {
                var anim = list[i];
                if (anim == null)
                {
                    continue;
                }

                bool isNotSupport;
                // Animations whose type maps to None have no equivalent and are skipped.
                var actionTypeId = _loActionDataFactory.GetActionIdByType(anim.AnimPresetId, anim.AnimType, out isNotSupport);
                if (actionTypeId == ActionTypeID.None)
                {
                    continue;
                }
                // Tracks, for this one animation, whether an earlier matching item already
                // received an action.
                var hasAddedAction = false;

                for (int j = 0; j < itemList.Count; j++)
                {
                    var item = itemList[j];
                    if (item == null || item.item == null || item.item.Data == null)
                    {
                        continue;
                    }
                    string id = item.xmlId;
                    var currentItemId = item.item.Data.Id;
                    if (anim.AnimTargetId == id)
                    {
                        var actionData = _loActionDataFactory.CreateActionData(anim, actionTypeId, currentItemId);

                        if (actionData == null)
                        {
                            continue;
                        }

                        //解决双击播放动画回掉函数被调用两次的问题
                        if (hasAddedAction)
                        {
                            // If two items share the target id, the first keeps its built start
                            // type and the second is set to SingleClick.
                            actionData.startType = ActionStartType.SingleClick;
                        }
                        hasAddedAction = true;

                        // The effect template may be swapped for ActionAppear or ActionDisappear
                        // before the action is stored.
                        ShildPartAction(itemList[j], ref actionData);

                        // Each action is added to the page on its own as soon as it is built.
                        fm.AddAction(fileIns, pageInstance, new List<ActionData>() { actionData });

                        if (!isNotSupport)
                        {
                            unsupportedManager.AddUnsupportedAnim(anim, actionData);
                        }
                    }
                }
            }
        }

        //屏蔽部分动作，使用代替动作替换
        private void ShildPartAction(RenderItemInstance renderItem, ref ActionData actionData)
        {
            // Swaps the six entry effects listed in GetUnsupportAnimationType for ActionAppear and
            // the six exit effects for ActionDisappear. An ItemImageComp keeps its effect unless
            // its slide data is LOSlideShapeData or ITexter. Example: ActionWheelIn on an
            // ItemImageComp made from shape data becomes ActionAppear, but on an ItemImageComp
            // made from other slide data it stays ActionWheelIn.
            if (actionData == null)
            {
                return;
            }

            var actionTemplateId = actionData.actionTemplateId;
            var _3DPPTItem = renderItem.item;
            var slideItem = renderItem.slideItem;

            // Both the instance and the slide data are needed for the type tests below, so without
            // either the template is left as it is.
            if (_3DPPTItem == null || slideItem == null)
            {
                return;
            }

            var unsupportType = GetUnsupportAnimationType(actionTemplateId);

            switch(unsupportType)
            {
                case -1:
                    break;
                case 1:
                    //图片类型保持不变，其他动作替代成出现动画, 形状和文本替换
                    if (_3DPPTItem is ItemImageComp)
                    {
                        if (slideItem is LOSlideShapeData || slideItem is ITexter)
                        {
                            actionData.actionTemplateId = "ActionAppear";
                        }
                    }else
                    {
                        actionData.actionTemplateId = "ActionAppear";
                    }
                    
                    break;
                case 2:
                    //图片类型保持不变，其他动作替代成消失动画， 形状和文本替换
                    if (_3DPPTItem is ItemImageComp)
                    {
                        if (slideItem is LOSlideShapeData || slideItem is ITexter)
                        {
                            actionData.actionTemplateId = "ActionDisappear";
                        }
                    }
                    else
                    {
                        actionData.actionTemplateId = "ActionDisappear";
                    }
                    break;
            }
        }

        private int GetUnsupportAnimationType(string actionTemplateId)
        {
            // Returns 1 for the six listed In templates, 2 for the six listed Out templates, and
            // -1 for null, empty or any other id. For example, "ActionBoxOut" gives 2 and
            // "ActionFlyIn" gives -1. No id matches both tests, so the second test never overrides
            // the first.
            var result = -1;

            if (!string.IsNullOrEmpty(actionTemplateId))
            {
                if (actionTemplateId == "ActionBlindsIn" || actionTemplateId == "ActionWheelIn" || actionTemplateId == "ActionRhombusIn" || actionTemplateId == "ActionCircleIn"||actionTemplateId == "ActionBoxIn"
                    || actionTemplateId == "ActionFadeIn")
                {
                    result = 1;
                }

                if (actionTemplateId == "ActionBlindsOut" || actionTemplateId == "ActionWheelOut" || actionTemplateId == "ActionRhombusOut" || actionTemplateId == "ActionCircleOut" || actionTemplateId == "ActionBoxOut"
                    || actionTemplateId == "ActionFadeOut")
                {
                    result = 2;
                }
            }

            return result;

        }

        IEnumerator RenderWorkTask()
        {
            // Main loop. The item branch renders one item per iteration and uses continue to skip
            // the yield while the running total stays under MaxRenderTimePerFrame. Once the queue
            // is empty or the budget is spent, it moves on to action batches and yields. totalTime
            // carries across yields unless it is reset.
            float totalTime = 0;
            while (true)
            {
                // Count is read outside the lock as a quick check and re-read inside it before
                // dequeuing.
                if (_itemRenderList.Count > 0)
                {

                    RenderItemInstance renderItem = null;

                    lock (_itemRenderList)
                    {
                        if (_itemRenderList.Count > 0)
                        {
                            renderItem = _itemRenderList.Dequeue();
                        }
                        else
                        {
                            totalTime = 0;
                        }
                    }

                    if (renderItem != null)
                    {
                        totalTime+= RenderItem(renderItem);
                        // Example with items of 300 ms each: totals 300, 600 and 900 continue
                        // without yielding; the fourth item brings it to 1200, which resets the
                        // total and falls through to the actions and the yield. If the queue
                        // empties at 900, that 900 carries into the next pass.
                        if (totalTime < MaxRenderTimePerFrame)
                        {
                            continue;
                        }
                        totalTime = 0;
                    }
                    renderItem = null;
                }

                if (_actionRenderList.Count > 0)
                {
                    List<RenderActionInstance> listRenderActions = null;

                    lock (_actionRenderList)
                    {
                        if (_actionRenderList.Count > 0)
                        {
                            listRenderActions = new List<RenderActionInstance>();
                            // At most MaxRenderItemPerFrame batches are moved per pass. With 25
                            // pending, three passes take 10, 10 and then 5.
                            if (_actionRenderList.Count > MaxRenderItemPerFrame)
                            {
                                for (int i = 0; i < MaxRenderItemPerFrame; i++)
                                {
                                    listRenderActions.Add(_actionRenderList[0]);
                                    _actionRenderList.RemoveAt(0);
                                }
                            }
                            else
                            {
                                listRenderActions.AddRange(_actionRenderList);
                                _actionRenderList.Clear();
                            }
                        }
                    }

                    if (listRenderActions != null)
                    {
                        for (int i = 0; i < listRenderActions.Count; ++i)
                        {
                            RenderActionInstance actionItem = listRenderActions[i];
                            for (int j = 0; j < actionItem.actions.Count; ++j)
                            {
                                ActionData actionData = actionItem.actions[j];
                                // When an action's itemId is a key in the batch's map, it is
                                // replaced by the mapped instance's Data.Id, so the action targets
                                // the instance actually added to the page.
                                if (actionItem.actionId.ContainsKey(actionData.itemId))
                                {
                                    var targetId = actionItem.actionId[actionData.itemId].Data.Id;
                                    actionItem.actionId.Remove(targetId);
                                    actionData.itemId = targetId;
                                }
                            }

                            FileInstance file = FileManager.Instance.GetFileById(listRenderActions[i].fileId);
                            // A batch whose file has been closed is dropped.
                            if (file == null)
                            {
                                continue;
                            }
                            PageInstance page = file.GetPageById(listRenderActions[i].pageId);
                            FileManager.Instance.AddAction(file, page, listRenderActions[i].actions);
                        }
                    }

                    listRenderActions = null;
                }

                // Each yield ends one pass. The stop flag is read only after the yield, so
                // StopRenderTask takes effect when the loop next resumes.
                yield return null;
                if (!_renderFlag)
                {
                    break;
                }
            }
            // Clearing the field lets the next DoParse create a new task.
            _renderItemTask = null;
        }

        //获取渲染时该对象内存大小估算值
        public long GetRenderOccupy(BaseInstance item)
        {
          
            return 0;
        }

        /// <summary>
        /// Handoff between producers and the work loop; every change to it is made under a lock on
        /// the queue itself.
        /// </summary>
        private Queue<RenderItemInstance> _itemRenderList = new Queue<RenderItemInstance>();

        private List<RenderActionInstance> _actionRenderList = new List<RenderActionInstance>();


        private bool _renderFlag = false;

        /// <summary>
        /// Maps animation preset and type to action type ids and builds the ActionData used in
        /// AddAction.
        /// </summary>
        private LOActionDataFactory _loActionDataFactory = new LOActionDataFactory();

        /// <summary>
        /// Shared by RenderItem, whose only caller is the work loop, so timings do not overlap.
        /// </summary>
        private Stopwatch _stopWatch = new Stopwatch();

        //每一帧渲染item最多个数
        private static readonly int MaxRenderItemPerFrame = 10;

        //渲染item占用内存最大值 byte
        private static readonly long MaxRenderOccupy = 30000 * 16;

        /// <summary>
        /// Budget in milliseconds, compared with the summed return values of RenderItem.
        /// </summary>
        private static readonly long MaxRenderTimePerFrame = 1000;
    }
}
