/*
 * Handles the clipboard manager's paste event and turns each clipboard object into content for the
 * current file. Objects are sorted by kind into pages, items, actions, hyperlink text, plain or
 * rich text, images and file lists. The ClipboardPaste singleton subscribes in its private
 * constructor, so pasting is live once Instance is first read. Items, pages and hyperlinks are
 * inserted after the loop, and only if the dealTotalCount counter equals the number of clipboard
 * objects. Images finish later through a resource-cache callback and queued main-thread work. Page
 * pastes raise OnPagePaste, switch to the first new page and add one undo record.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using _3DPPT_IMAGE;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using GarreLor;
using Autofac;
using ND3DPPTCommon;
using Autofac.Core;
using System.IO;
using PriviZo.Hyperlink;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.Clipboard;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using DataConvertHelper = SylaTec.DataConvertHelper;

namespace EltaTix
{
    //用来记录因粘贴造成的conditon实例的属性值修改
    class PasteGroup
    {
        //粘贴的元素所在的组位置信息
        public Vector3 LocalPosition = Vector3.zero;
        /// <summary>
        /// PasteGroup holds a local transform and size. Rotation starts at zero and scale at one,
        /// so a fresh instance describes an identity transform at the origin.
        /// </summary>
        public Vector3 LocalRotation = Vector3.zero;
        public Vector3 LocalScale = Vector3.one;
        //宽高数据
        public float Width = 0;
        /// <summary>
        /// Width and Height both start at zero until a caller assigns them.
        /// </summary>
        public float Height = 0;
    }

    /// <summary> 元素列表定义 </summary>
    //粘贴页/复制页前选中的元素
    class PagePasteItems
    {
        /// <summary>
        /// PagePasteItems pairs a list of item data with an ordering index and a z offset. The list
        /// is created with the object, so it starts empty rather than null.
        /// </summary>
        public int pasteIndex; //排序序号
        public float pasteZOffset; //z轴偏移量
        public List<BaseData> list = new List<BaseData>();
    }

    /// <summary> 剪贴板粘贴功能类 </summary>
    //剪贴板粘贴功能类内容
    internal class ClipboardPaste
    {
        /// <summary> 临时目录 </summary>
        public string TempDirctory
        {
            get
            {
                // Read when a clipboard image is written out. Each image becomes a new GUID-named
                // .bmp file directly under this directory.
                return tempDirctory;
            }

            set
            {
                tempDirctory = value;
            }
        }

        #region 单例定义
        /// <summary>
        /// Created lazily on the first read of Instance. The constructor subscribes to the
        /// clipboard manager, so a second instance would also handle every paste.
        /// </summary>
        private static ClipboardPaste instance = null;
        private static object locker = new object();
        ///<summary>
        ///ClipboardPaste的实例
        ///</summary>
        public static ClipboardPaste Instance
        {
            get
            {
                // Double-checked locking. The outer test avoids taking the lock once the instance
                // exists. The inner test stops two threads that both saw null from each building
                // an instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ClipboardPaste();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion
        
        /// <summary>
        /// Handlers are kept in weakEventOnPagePaste. It is raised only from PastePages, after the
        /// pasted pages and their items have been added.
        /// </summary>
        public event EventHandler<PagePasteEventArgs> OnPagePaste
        {
            add
            {
                weakEventOnPagePaste.Add(value);
            }
            remove
            {
                weakEventOnPagePaste.Remove(value);
            }
        }
        //临时目录
        private string tempDirctory = string.Empty;
        //页粘贴事件
        private ND3DPPTCommon.WeakEvent<EventHandler<PagePasteEventArgs>> weakEventOnPagePaste = new ND3DPPTCommon.WeakEvent<EventHandler<PagePasteEventArgs>>();
        /// <summary> Initializes a new instance of the <see cref="ClipboardPaste" /> class. </summary>
        // 私有构造函数
        private ClipboardPaste()
        {
            // The class never removes this subscription, so the handler stays attached for as long
            // as the singleton exists.
            var instance = PriviZo.Clipboard.ClipboardManager.Instance;
            instance.OnPaste += Instance_OnPaste;
        }

        /// <summary> 剪贴板粘贴事件 </summary>
        private void Instance_OnPaste(object sender, PriviZo.Clipboard.ClipboardPasteEventArgs e)
        {
            // A null or empty clipboard object list makes the handler do nothing at all.
            if (e.ClipboardObjects != null && e.ClipboardObjects.Count > 0)
            {
                List<BaseData> listItemDatas = new List<BaseData>();
                List<BaseData> fakeItemTextDatas = new List<BaseData>();
                List<PageData> listPageDatas = new List<PageData>();
                List<HyperlinkCopyData> listHyperlinkCopyData = new List<HyperlinkCopyData>();
                List<ActionData> listActions = new List<ActionData>();
                // Counts objects that are fully handled. The final paste runs only if it matches
                // ClipboardObjects.Count. Example: with three objects, one of them an image that
                // fails to save, the counter ends at 2. Nothing after the loop is pasted, and that
                // image's own callback check also fails.
                int dealTotalCount = 0;
                //记录粘贴文本是否为单个
                bool cachePasteText = false;
                for (int i = 0; i < e.ClipboardObjects.Count; i++)
                {
                    // Incremented before the null check, so null entries still count toward the
                    // matching total.
                    dealTotalCount++;
                    var obj = e.ClipboardObjects[i];
                    if (obj == null)
                        continue;
                    // The order of these type checks decides which list an object joins. An object
                    // matching more than one type takes the first branch that fits.
                    if (obj is PageData)
                    {
                        PageData pageData = DataConvertHelper.CopyTargetObject(obj) as PageData;
                        // Pages and base items are added only when the conversion gives a non-null
                        // result.
                        if (pageData != null)
                            listPageDatas.Add(pageData);
                    }
                    else if (obj is BaseData)
                    {
                        BaseData baseData = DataConvertHelper.CopyTargetObject(obj) as BaseData;
                        if (baseData != null)
                            listItemDatas.Add(baseData);
                    }
                    else if (obj is ActionData)
                    {
                        ActionData actionData = DataConvertHelper.CopyTargetObject(obj) as ActionData;
                        listActions.Add(actionData);
                    }
                    else if (obj is HyperlinkCopyData)
                    {
                        HyperlinkCopyData hyperlinkCopyData = DataConvertHelper.CopyTargetObject(obj) as HyperlinkCopyData;
                        listHyperlinkCopyData.Add(hyperlinkCopyData);
                    }
                    else if (obj is ClipboardData)
                    {
                        //文字为粘贴优先级1
                        if (obj is ClipboardTextData || obj is ClipboardPasteTextRichData)
                        {
                            //优化发生在是文本包含纯文本 并当前选中了单个文字对象的时候
                            //尝试让该对象直接获取文本
                            List<BaseInstance> selecetedItems = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                            // Fast path: when exactly one item is selected and no text input has
                            // focus, that item's FocusItemText may take the clipboard text itself.
                            // Success skips creating a new text item.
                            bool isSuccess = false;
                            if (selecetedItems != null && selecetedItems.Count == 1)
                            {
                                // While the text input has focus, this shortcut is skipped and the
                                // text becomes a new item below.
                                if (!Text3DInputUtility.Instance.isFocus)
                                {
                                    FocusItemText target = selecetedItems[0].Root.GetComponent<FocusItemText>();
                                    if (target != null)
                                    {
                                        isSuccess = target.PasteNoneEditText();
                                    }
                                }
                            }
                            if (!isSuccess)
                            {
                                //如果文本是普通文本，则获取段落信息解析文本进行添加文本
                                string currentText;
                                List<Paragraph> pargraphInfo;
                                TextClipboard.GetClipboard(out currentText, out pargraphInfo);
                                // No paragraph info means plain text. Such text goes to
                                // fakeItemTextDatas, and an empty string adds nothing.
                                if (pargraphInfo == null)
												{
													if (!string.IsNullOrEmpty(currentText))
													{
														TextInfo textInfo = TextInfo.DefaultTextInfo();
														textInfo.text = currentText;
														ItemDataText itemDataText = new ItemDataText();
														itemDataText.CopyFrom(textInfo);
														// Plain-text items are pasted only when no other
														// item data was collected, and they skip the
														// paste-rule recording.
														fakeItemTextDatas.Add(itemDataText);
													}
												}
                                else
                                {
                                    //文本是富文本，获取段落信息，生成对应的AItemText并添加进当前页面
                                    TextInfo textInfo = TextInfo.DefaultTextInfo();
                                    // Rich text keeps its paragraphs. The plain text is rebuilt
                                    // from them so both fields agree, and it is pasted as a normal
                                    // item.
                                    textInfo.paragraphInfo = pargraphInfo;
                                    textInfo.text = ParagraphHelper.GetText(textInfo.paragraphInfo);
                                    ItemDataText itemDataText = new ItemDataText();
												itemDataText.CopyFrom(textInfo);
                                    listItemDatas.Add(itemDataText);
                                }
                                // True only when this text is the sole clipboard object. After
                                // pasting, a single resulting instance then opens in the text
                                // editor.
                                cachePasteText = e.ClipboardObjects.Count == 1;
                            }
                        }
                        //粘贴图片
                        else if (obj is ClipboardImageData)
                        {
                            // The image is not counted until it has been written to disk. If
                            // decoding or saving fails, the counter stays one short.
                            dealTotalCount--;
                            ClipboardImageData clipboardImageData = obj as ClipboardImageData;
                            if (clipboardImageData.Content != null && clipboardImageData.Content.Length > 0)
                            {
                                // A fresh GUID file name keeps repeated pastes from overwriting
                                // each other's temporary files.
                                string imgPath = Path.Combine(TempDirctory, string.Format("{0}.bmp", System.Guid.NewGuid().ToString()));
                                using (MemoryStream ms = new System.IO.MemoryStream(clipboardImageData.Content))
                                {
                                    try
                                    {
                                        // The bytes are decoded with System.Drawing and re-saved
                                        // as BMP. Any exception clears the path and is logged, so
                                        // the file is treated as missing.
                                        using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                                        {
                                            img.Save(imgPath, System.Drawing.Imaging.ImageFormat.Bmp);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        imgPath = string.Empty;
                                        LogHelper.LogError(ex, "");
                                    }
                                }
                                // The counter is restored only when the bitmap really exists on
                                // disk.
                                if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
                                {
                                    dealTotalCount++;
                                    // Images rejected by IsValid are still counted but produce no
                                    // item.
                                    if (DependencyInjection.Container.Resolve<InsertItemImage>().IsValid(imgPath))
                                    {
                                        string resspotGuid = Guid.NewGuid().ToString();
                                        // A resource spot is registered under a new GUID for the
                                        // file and page current at paste time. The cache callback
                                        // looks that spot up by GUID and clears it.
                                        ResFactorySync.Instance.AddResSpot(resspotGuid, new List<string>() { imgPath }, FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage);
                                        ResFactory.Instance.SaveLocalResourceToCache(imgPath, (Dictionary<string, string> dicRes, string errMsg) =>
                                        {
                                            ResSpot resSpot = ResFactorySync.Instance.GetResSpot(resspotGuid);
                                            ResFactorySync.Instance.ClearResSpot(resspotGuid);
                                            if (resSpot != null)
                                            {
                                                ItemDataImage itemDataImage = null;
                                                // Uses the first cache entry whose value is an
                                                // existing file. The key becomes ResFile and the
                                                // value becomes AbsolutePath, and later entries are
                                                // ignored.
                                                foreach (string key in dicRes.Keys)
                                                {
                                                    if (!string.IsNullOrEmpty(dicRes[key]) && File.Exists(dicRes[key]))
                                                    {
                                                        itemDataImage = new ItemDataImage();
                                                        itemDataImage.AbsolutePath = dicRes[key];
                                                        itemDataImage.LocalPosition = new Vector3(0, 0, 0);
                                                        itemDataImage.LocalRotation = Vector3.zero;
                                                        itemDataImage.LocalScale = Vector3.one;
                                                        // Every pasted image starts at the origin with a
                                                        // fixed 400 by 400 size and no frame id.
                                                        itemDataImage.Height = 400;
                                                        itemDataImage.Width = 400;
                                                        itemDataImage.Frameid = string.Empty;
                                                        itemDataImage.ResFile = key;
                                                        break;
                                                    }
                                                }
                                                if (itemDataImage != null)
                                                {
                                                    // Insertion is queued to the main thread. The check
                                                    // reads the handler's captured counter when the
                                                    // queued action runs, so the image is inserted only
                                                    // if the counter then equals the object count.
                                                    ND3DPPTCommon.Loom.QueueOnMainThread(() =>
                                                    {
                                                        if (dealTotalCount == e.ClipboardObjects.Count)
                                                        {
                                                            DependencyInjection.Container.Resolve<InsertItemImage>().Insert(itemDataImage, resSpot);
                                                        }
                                                    });
                                                }
                                            }
                                        });
                                    }
                                }
                            }
                        }
                        //文件数据
                        else if (obj is ClipboardFileData)
                        {
                            ClipboardFileData fileData = obj as ClipboardFileData;
                            if (fileData.Content != null && fileData.Content.Count > 0)
                            {
                                List<string> fileList = new List<string>();
                                for (int j = 0; j < fileData.Content.Count; j++)
                                {
                                    string filePath = fileData.Content[j];
                                    if (string.IsNullOrEmpty(fileData.Content[j]))
                                        continue;
                                    // The extension is lowercased first, so ".PPTX" is skipped as
                                    // well.
                                    string ext = Path.GetExtension(filePath).ToLower();
                                    if (ext == ".pptx" || ext == ".3dpx")
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        fileList.Add(filePath);
                                    }
                                }
                                if (fileList.Count > 0)
                                {
                                    // All remaining paths are handed over together in one call,
                                    // not one insert per file.
                                    InsertMultiFiles.Instance.Insert(fileList);
                                }
                            }
                        }
                    }
                }
                // Items, pages and hyperlinks are pasted only when every object was counted. An
                // image that failed to save blocks the whole batch.
                if (dealTotalCount == e.ClipboardObjects.Count)
                {
                    List<BaseInstance> instanceList = null;
                    //判断文字优先级2
                    if (listItemDatas.Count > 0)
                    {
                        // Plain-text items are used only when there is no other item data, and
                        // they are passed with recordPasteRule false.
                        instanceList = PasteItems(listItemDatas, listActions);
                    }
                    else
                    {
                        instanceList = PasteItems(fakeItemTextDatas, listActions, false);
                    }
                    // Pages and hyperlink text are pasted after the items, whatever the item paste
                    // returned.
                    PastePages(listPageDatas);
                    PasteHyperlinkData(listHyperlinkCopyData);
                    // The editor opens only for a lone pasted text that produced exactly one
                    // instance.
                    if (cachePasteText && instanceList != null && instanceList.Count == 1)
                    {
                        Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(instanceList[0] as ItemText);
                    }
                }
            }
        }

        /// <summary> 执行粘贴元素 </summary>
        private List<BaseInstance> PasteItems(List<BaseData> listItemDatas, List<ActionData> listActions, bool recordPasteRule = true)
        {
            // Needs a current file and page. Otherwise, or with no data, the method returns null
            // instead of a list.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                int count = listItemDatas.Count;
                if (listItemDatas != null && count > 0)
                {
                    ProfilerLog.StartRecord("粘贴元素");
                    List<BaseInstance> itemList = new List<BaseInstance>();
                    //创建TempItem列表
                    for (int i = 0; i < count; i++)
                    {
                        //按键粘贴和右键菜单粘贴需要记录不同粘贴规则
                        if (recordPasteRule)
                            ClipboardPasteRule.Instance.AddPasteItem(listItemDatas[i], FileManager.Instance.CurrentFile.CurrentPage.PageID, listItemDatas[i]);
                        // The batch size is passed to the factory with each item. Items for which
                        // the factory returns null are dropped.
                        BaseInstance itemInstance = ItemInstanceFactory.CreateItemInstanceByItemData(listItemDatas[i], count, false);
                        if (itemInstance != null)
                            itemList.Add(itemInstance);
                    }
                    if (itemList.Count > 0)
                    {
                        // The new items are added together with the pasted actions. The page
                        // snapshot is then scheduled with a 0.1 delay, and the additions are
                        // reported to the operation log.
                        FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemList, listActions);
                        //延迟生成页面快照
                        SnapshotHelper.SnapshotPageDelay(FileManager.Instance.CurrentFile.CurrentPage, 0.1f);
                        //人工操作日志记录
                        DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemList);
                    }
                    ProfilerLog.EndRecord();
                    // The list can be empty if the factory created no instances. Callers check its
                    // count.
                    return itemList;
                }
            }
            return null;
        }

        /// <summary> 执行粘贴页 </summary>
        private void PastePages(List<PageData> listPageDatas)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                if (listPageDatas != null && listPageDatas.Count > 0)
                {
                    ProfilerLog.StartRecord("粘贴页");
                    List<PageInstance> pageList = new List<PageInstance>();
                    List<int> pageIndexList = new List<int>();
                    // Pages go right after the current page. Example: with current index 2 and
                    // three pasted pages, the indexes are 3, 4 and 5.
                    var pageIndex = FileManager.Instance.CurrentFile.CurrentPageIndex + 1;
                    // Keeps the insert index from going negative when the current page index is
                    // below -1.
                    if (pageIndex < 0)
                        pageIndex = 0;
                    for (int i = 0; i < listPageDatas.Count; i++)
                    {
                        PageInstance pageInstance = new PageInstance(listPageDatas[i]);
                        pageList.Add(pageInstance);
                        pageIndexList.Add(pageIndex++);
                    }
                    if (pageList.Count > 0)
                    {
                        // Pages are inserted into the file first, so each AddItem below targets a
                        // page that is already part of the file.
                        FileManager.Instance.InsertPage(FileManager.Instance.CurrentFile, pageList, pageIndexList);
                        for (int i = 0; i < pageList.Count; i++)
                        {
                            PageInstance pageInstance = pageList[i];
                            // Each page's own item count is passed to the factory as the batch
                            // size for that page.
                            int count = pageInstance.pageData.ItemDatas.Count;
                            if (pageInstance.pageData.ItemDatas != null && count > 0)
                            {
                                List<BaseInstance> tempList = new List<BaseInstance>();
                                //创建TempItem列表
                                for (int j = 0; j < count; j++)
                                {
                                    BaseInstance baseInstance = ItemInstanceFactory.CreateItemInstanceByItemData(pageInstance.pageData.ItemDatas[j], count, false);
                                    if (baseInstance != null)
                                        tempList.Add(baseInstance);
                                }
                                // Actions are looked up per pasted page and added together with
                                // that page's items.
                                var actions = FileManager.Instance.GetActions(FileManager.Instance.CurrentFile, pageInstance);
                                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, pageInstance, tempList, actions);
                                //延迟生成页面快照
                                SnapshotHelper.SnapshotPageDelay(pageInstance, 0.1f);
                            }
                        }
                        // The event fires once, after every page has its items, with the full list
                        // of new pages.
                        PagePasteEventArgs pagePasteEventArgs = new PagePasteEventArgs();
                        pagePasteEventArgs.Pages = pageList;
                        weakEventOnPagePaste.Raise(this, pagePasteEventArgs);
                        //跳转到第一个粘贴的页面
                        FileManager.Instance.SwitchCurrentPage(FileManager.Instance.CurrentFile, pageList[0]);
                        //添加撤销粘贴页记录
                        UndoRedoPageAdd undoRedoPageAdd = new UndoRedoPageAdd(FileManager.Instance.CurrentFile, pageList);
                        // A single undo record covers the whole batch of pasted pages.
                        UndoRedoManager.Instance.AddOperation(undoRedoPageAdd);
                    }
                    ProfilerLog.EndRecord();
                }
            }
        }

        /// <summary> 执行粘贴超链接 </summary>
        private void PasteHyperlinkData(List<HyperlinkCopyData> listHyperlinkCopyData)
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                if (listHyperlinkCopyData != null && listHyperlinkCopyData.Count > 0)
                {
                    ProfilerLog.StartRecord("粘贴超链接");
                    // Starts true. It is cleared only when the text is pasted straight into a
                    // focused text editor.
                    bool isInsert = true;
                    List<BaseInstance> selectItems = DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
                    if (selectItems != null)
                    {
                        // Direct pasting needs exactly one selected ItemText whose
                        // FlyingText3DInput has focus.
                        if (selectItems.Count == 1 && selectItems[0] is ItemText)
                        {
                            FlyingText3DInput input = selectItems[0].Root?.GetComponent<FlyingText3DInput>();
                            if (input != null && input.IsFocus)
                            {
                                isInsert = false;
                                for (int i = 0; i < listHyperlinkCopyData.Count; i++)
                                {
                                    // Each entry is parsed into characters carrying hyperlink data
                                    // and pasted into the focused input, in clipboard order.
                                    input.DoPaste(AnalysisUtility.ParseTextWithHyperlink(listHyperlinkCopyData[i].Content, listHyperlinkCopyData[i].HyperlinkData));
                                }
                            }
                        }
                    }

                    if (isInsert)
                    {
                        //如果没有文本编辑 则插入文本元素
                        List<BaseInstance> itemList = new List<BaseInstance>();
                        // Without a focused editor, each entry becomes its own new text item.
                        // Entries that parse to no characters are skipped.
                        for (int i = 0; i < listHyperlinkCopyData.Count; i++)
                        {
                            List<CharInfo> charInfoList = AnalysisUtility.ParseTextWithHyperlink(listHyperlinkCopyData[i].Content, listHyperlinkCopyData[i].HyperlinkData);
                            if (charInfoList != null && charInfoList.Count > 0)
                            {
                                ItemText itemText = CreateItemText(charInfoList);
                                if (itemText != null)
                                    itemList.Add(itemText);
                            }
                        }
                        if (itemList.Count > 0)
                        {
                            // Hyperlink text items are added with an empty action list, then
                            // snapshotted and logged like other pasted items.
                            FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemList, new List<ActionData>());
                            SnapshotHelper.SnapshotPageDelay(FileManager.Instance.CurrentFile.CurrentPage, 0.1f);
                            DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemList);
                        }

                    }
                    ProfilerLog.EndRecord();
                }
            }
        }

        /// <summary>
        /// Builds a text item from parsed characters. It splits them into paragraphs, lays them out
        /// once with unbounded width, then chooses wrapping and width from the result. Returns null
        /// for a null or empty character list.
        /// </summary>
        private ItemText CreateItemText(List<CharInfo> charInfoList)
        {
            ItemText itemText = null;
            if (charInfoList != null && charInfoList.Count > 0)
            {
                // Each group returned by SplitParagraph becomes one Paragraph, indexed in order.
                List<List<CharInfo>> charInfoGroupList = ParagraphHelper.SplitParagraph(charInfoList);
                List<Paragraph> paragraphList = new List<Paragraph>(charInfoGroupList.Count);
                for (int i = 0; i < charInfoGroupList.Count; i++)
                {
                    Paragraph paragraph = new Paragraph();
                    paragraph.index = i;
                    // Every paragraph takes the default justify and line spacing from
                    // Text3DSetting, with numbering turned off.
                    paragraph.paragraphExtend.justify = Text3DSetting.Justify;
                    paragraph.paragraphExtend.lineSpacing = Text3DSetting.LineSpacing;
                    paragraph.textNumberInfo.NumberType = TextNumberType.None;
                    paragraph.paragraphExtend.numberType = TextNumberType.None;
                    paragraph.InsertCharInfo(charInfoGroupList[i]);
                    paragraphList.Add(paragraph);
                }

                itemText = new ItemText();
                itemText.Text = ParagraphHelper.GetText(paragraphList);
                itemText.TextAdaption = TextAdaption.NoAdaption;
                // Width zero with infinite line width lets the first layout measure the text
                // without wrapping.
                itemText.Width = 0;
                itemText.IsInfinityLineWidth = true;
                itemText.ParagraphInfo = paragraphList;
                itemText.UpdateText(false);
                var textObject = itemText.TransModel.GetComponentInChildren<TextObjectInfo>();
                // If the laid-out text has two or more lines, infinite line width is switched off.
                // Otherwise it stays on.
                if (textObject != null && textObject.lineInfos.Count >= 2)
                {
                    itemText.IsInfinityLineWidth = false;
                }
                else
                {
                    itemText.IsInfinityLineWidth = true;
                }
                // When the measured width is about zero, the width is set to MaxWidth and the text
                // is laid out again.
                if (Mathf.Approximately(textObject.realWidth, 0))
                {
                    itemText.Width = itemText.MaxWidth;
                    itemText.UpdateText(false);
                }
                // MaxWidth is cleared only after its value may have been copied into Width.
                itemText.MaxWidth = 0;
            }

            return itemText;
        }
    }

    /// <summary> 页粘贴事件参数 </summary>
    internal class PagePasteEventArgs : EventArgs
    {
        /// <summary>
        /// Backing field for Pages. It holds the PageInstance list passed to OnPagePaste handlers.
        /// </summary>
        private List<PageInstance> listPages;

        /// <summary> 粘贴的页列表 </summary>
        public List<PageInstance> Pages
        {
            get
            {
                return this.listPages;
            }

            set
            {
                this.listPages = value;
            }
        }
    }
}
