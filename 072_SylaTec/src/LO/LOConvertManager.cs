/*
 * Converts one slide page into render tasks on a thread-pool thread. The constructor sets up an
 * item factory with the file and page IDs, page indices, file path, hyperlink handler and page
 * data. DoConvert queues ConvertFactory, which takes one of two paths. If the page carries a
 * serialized string, it parses that string into item and action data, queues a render task per
 * item and copies page-wide settings onto the page. Otherwise it walks the parsed slide item list
 * through the factory's callback. Both paths report the item count to the per-file render progress
 * manager and then notify LOParseManager that the page is done.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.PPTFile;
using PriviZo.PPTParse;
using PriviZo.PPTPage;
using ND3DPPTCommon;
using GalroRo;
using System;
using System.Collections.Generic;
using System.Threading;
using LitJson;

namespace SylaTec.LO
{
    public class LOConvertManager
    {
        /// <summary>
        /// Input bundle for one page. file and page are dereferenced without checks, and pageData
        /// is expected to be an LOSlidePageData.
        /// </summary>
        public class ConvertModel
        {
            public FileInstance file;
            public PageInstance page;
            public int pageIndex;
            public int prevPageIndex;
            public string filePath;
            public SlidePageData pageData;
        }

        private ConvertModel _convertModel;

        public LOItemInstanceFactory ItemFactory { get; private set; }

        public LOConvertManager(ConvertModel convertModel)
        {
            _convertModel = convertModel;

            string fileId = convertModel.file.Data.Id;
            string pageId = convertModel.page.PageID;
            ItemFactory = new LOItemInstanceFactory(fileId, pageId);
            ItemFactory.PageIndex = convertModel.pageIndex;
            ItemFactory.FilePath = convertModel.filePath;
            ItemFactory.PrevPageIndex = convertModel.prevPageIndex;
            ItemFactory.HyperlinkParseRehandler = new HyperlinkParseRehandler(fileId);

            // The as cast gives null for any other page data type. ConvertFactory then throws when
            // it reads PageData, and that exception is caught and logged.
            ItemFactory.PageData = convertModel.pageData as LOSlidePageData;
        }

        /// <summary>
        /// Step function of the counted item total. Below 100 gives -0.2, 100 to 249 gives -0.03,
        /// 250 to 499 gives -0.025, and 500 or more gives -0.02. For example, 300 items give
        /// -0.025.
        /// </summary>
        private float GetOffsetZValueByCount(int count)
        {
            float offsetZ = -0.2f;
            if (count >= 100 && count < 250)
            {
                offsetZ = -0.03f;
            }
            else if (count >= 250 && count < 500)
            {
                offsetZ = -0.025f;
            }
            else if (count >= 500)
            {
                offsetZ = -0.02f;
            }
            return offsetZ;
        }

        /// <summary>
        /// Sums the factory's parse-result count for each LOSlideItemData, so one slide item may
        /// count as several results or none. Null entries and other item types add nothing, and a
        /// null list gives 0.
        /// </summary>
        private int GetRealPageItemCount(List<SlideItemData> pageItemList)
        {
            int pageItemCount = 0;
            if (pageItemList != null)
            {
                for (int i = 0; i < pageItemList.Count; i++)
                {
                    SlideItemData itemData = pageItemList[i];
                    if (itemData != null)
                    {
                        if (itemData is LOSlideItemData)
                        {
                            pageItemCount += ItemFactory.GetSlideItemParseResultCount(itemData as LOSlideItemData);
                        }
                    }
                }
            }
            return pageItemCount;
        }

        /// <summary>
        /// Returns at once. Completion is signalled only through
        /// LOParseManager.ConvertModelCompeleted, and errors surface only in the log.
        /// </summary>
        public void DoConvert()
        {
            ThreadPool.QueueUserWorkItem((state) =>
           {
                ConvertFactory();
           });
        }

        private void ConvertFactory()
        {
            try
            {
                string fileId = _convertModel.file.Data.Id;
                string pageId = _convertModel.page.PageID;
                //数据
                if (!string.IsNullOrEmpty(ItemFactory.PageData.NdE3dStr))
                {
                    // Serialized path. Item, action and page settings all come from the parsed
                    // JSON model rather than from pageItemList.
                    var jsonModel = LOParseManager.Instance.ConvertStr2PageData(ItemFactory.PageData.NdE3dStr);
                    int objCount = jsonModel.ItemDatas != null ? jsonModel.ItemDatas.Count : 0;
                    // When ItemDatas is null, no item count and no RenderComplete are reported for
                    // the page, but the page settings below are still copied.
                    if (jsonModel.ItemDatas != null)
                    {
                        LOOpenFileProgressManager.GetInstance(fileId).RenderMgr.SetPageItemCount(pageId, objCount);
                        // With zero items no render task is queued, so the page is marked complete
                        // directly.
                        if (objCount == 0)
                        {
                            LOOpenFileProgressManager.GetInstance(fileId).RenderMgr.RenderComplete(pageId);
                        }
                        else
                        {
                            var actionDatas = jsonModel.ActionDatas;
                            for (int j = 0; j < objCount; j++)
                            {
                                //场景物件转化
                                var item = ItemFactory.CreateItemInstanceByItemData(jsonModel.ItemDatas[j], objCount, true);

                                if (item != null)
                                {
                                    LORenderManager.Instance.AddRenderTask(fileId, pageId, null, item, null, null);
                                    // Items are registered by data ID so that the dictionary
                                    // passed at the next step can resolve every item. This
                                    // registration must finish before the action task is queued.
                                    ItemFactory.AddActionDataId(item.Data.Id, item);
                                }
                            }
                            // Queued once, after all items, with the page's whole action list.
                            LORenderManager.Instance.AddActionRenderTask(fileId, pageId, actionDatas, ItemFactory.GetActionDataDic());
                        }
                    }
                    // The note text and page-wide settings are copied whatever the item count.
                    _convertModel.page.NoteContent = jsonModel.NoteContent;
                    //页共用属性
                    _convertModel.page.pageData.EffectType = jsonModel.EffectType;
                    _convertModel.page.pageData.DisplayTemplateScale = jsonModel.DisplayTemplateScale;
                    _convertModel.page.pageData.DisplayTemplateRotation = jsonModel.DisplayTemplateRotation;
                    _convertModel.page.pageData.DisplayTemplatePosition = jsonModel.DisplayTemplatePosition;
                    _convertModel.page.pageData.DisplayTemplatePlaceType = jsonModel.DisplayTemplatePlaceType;
                    _convertModel.page.pageData.DisplayTemplatePageSizeValue = jsonModel.DisplayTemplatePageSizeValue;
                    _convertModel.page.pageData.DisplayTemplatePageSize = jsonModel.DisplayTemplatePageSize;
                    _convertModel.page.pageData.imageScenePath = jsonModel.imageScenePath;
                    _convertModel.page.pageData.DisplayTemplateId = jsonModel.DisplayTemplateId;
                    _convertModel.page.pageData.Height = jsonModel.Height;
                    _convertModel.page.pageData.LocalPosition = jsonModel.LocalPosition;
                    _convertModel.page.pageData.LocalRotation = jsonModel.LocalRotation;
                    _convertModel.page.pageData.LocalScale = jsonModel.LocalScale;
                    _convertModel.page.pageData.OriginRotation = jsonModel.OriginRotation;
                    _convertModel.page.pageData.panoramaKey = jsonModel.panoramaKey;
                    _convertModel.page.pageData.trackIndex = jsonModel.trackIndex;
                    _convertModel.page.pageData.Width = jsonModel.Width;
                    _convertModel.page.pageData.ExtraPropDic = jsonModel.ExtraPropDic;
                    _convertModel.page.pageData.SwitchTime = jsonModel.SwitchTime;
                    _convertModel.page.pageData.soundEffectPath = jsonModel.soundEffectPath;
                    // The hide state and SyncData run later on the main thread through the queued
                    // closure. They may therefore run after ConvertModelCompeleted has been
                    // called.
                    Loom.QueueOnMainThread(()=> {
                        List<PageInstance> pageData = new List<PageInstance>();
                        pageData.Add(_convertModel.page);
                        FileManager.Instance.SetPageDisplayHide(pageData, jsonModel.IsShow);
                        _convertModel.page.SyncData();
                    });
                }
                else
                {
                    var convertPageData = _convertModel.pageData;
                    // The count comes from parse results, not from the list length. It sets both
                    // the z offset and the total that the progress manager expects.
                    int objCount = GetRealPageItemCount(convertPageData.pageItemList);
                    // Must be set before any ParseSlideItem call so that every item sees the same
                    // value.
                    ItemFactory.OffsetZValue = GetOffsetZValueByCount(objCount);
                    LOOpenFileProgressManager.GetInstance(fileId).RenderMgr.SetPageItemCount(pageId, objCount);
                    if (objCount == 0)
                    {
                        LOOpenFileProgressManager.GetInstance(fileId).RenderMgr.RenderComplete(pageId);
                    }
                    else
                    {
                        // The same animation list is passed to the render task of every item on
                        // the page.
                        List<AnimData> animList = convertPageData.animDataList;
                        for (int j = 0; j < convertPageData.pageItemList.Count; j++)
                        {
                            LOSlideItemData itemData = convertPageData.pageItemList[j] as LOSlideItemData;

                            if (itemData == null)
                            {
                                // Items that are not LOSlideItemData add nothing to the counted
                                // results, so they are skipped and the conversion goes on.
                                continue;
                            }
                            //场景物件转化
                            ItemFactory.ParseSlideItem(itemData, (item, slideItem) =>
                            {

                                // A presentation note only sets the page's NoteContent and never
                                // becomes a render task.
                                if (itemData is LOSlidePresentationNoteData)
                                {
                                    //讲稿特殊处理
                                    _convertModel.page.NoteContent = (itemData as LOSlidePresentationNoteData).TextInfo.textContent;
                                }
                                else
                                {
                                    // A null item from the factory queues nothing for that slide
                                    // item.
                                    if (item == null)
                                    {
                                        return;
                                    }
                                    string xmlId = null;
                                    // For a shape whose first text paragraph has a non-empty
                                    // xmlId, that paragraph ID is used. Otherwise the item's own
                                    // xmlId is used, which may be null.
                                    if(slideItem is LOSlideShapeData && (slideItem as LOSlideShapeData).TextInfo.textParagraphInfoList.Count>0 && !string.IsNullOrEmpty((slideItem as LOSlideShapeData).TextInfo.textParagraphInfoList[0].xmlId))
                                    {
                                        xmlId = (slideItem as LOSlideShapeData).TextInfo.textParagraphInfoList[0].xmlId;
                                    }
                                    else
                                    {
                                        xmlId = slideItem.xmlId;
                                    }
                                    // Action items become action render tasks. Their NdE3dStr is
                                    // read as a JSON array of action objects, and an empty string
                                    // queues nothing.
                                    if (slideItem is LOSlideActionData)
                                    {
                                        if (!string.IsNullOrEmpty(slideItem.NdE3dStr))
                                        {
                                            JsonData dataJson = JsonMapper.ToObject(slideItem.NdE3dStr);
                                            List<PriviZo.ActionComponent.ActionData> actionDatas = new List<PriviZo.ActionComponent.ActionData>();
                                            // Each array element is serialized back to JSON text
                                            // and converted on its own into an ActionData.
                                            foreach (JsonData jsonData in dataJson)
                                            {
                                                var actionData = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertJsonStringToInstance<PriviZo.ActionComponent.ActionData>(jsonData.ToJson());
                                                actionDatas.Add(actionData);
                                            }
                                            LORenderManager.Instance.AddActionRenderTask(fileId, pageId, actionDatas, ItemFactory.GetActionDataDic());
                                        }
                                    }
                                    else
                                    {
                                        LORenderManager.Instance.AddRenderTask(fileId, pageId, xmlId, item, animList, slideItem);
                                    }
                                }
                            });
                        }
                    }
                }
                // Called after both branches finish queuing their work. It is skipped if anything
                // above throws.
                LOParseManager.Instance.ConvertModelCompeleted(_convertModel.file, _convertModel.page, _convertModel.pageIndex);
            }
            catch (System.Exception e)
            {
                // The exception is logged with the page index and then swallowed, so callers never
                // see it.
                LogHelper.Log(string.Format("## Uni Error ## Cls:{0} Func:{1} PageIndex:{2} Info:{3}", "LOConvertManager", "ConvertFactory", _convertModel.pageIndex, e), LogHelper.LogType.Error);
            }
        }
    }
}
