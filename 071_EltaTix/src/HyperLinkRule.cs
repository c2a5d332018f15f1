/*
 * Finds, describes and runs hyperlinks attached to slide items, using one lazily created shared
 * instance. For an item under the mouse, it picks either the link on the character under the
 * pointer (text and form items) or the item's own link. It decides whether a click may fire a link
 * while editing, and builds a tooltip string that also decides whether the cursor changes.
 * Instance_OnGetHyperlinkControllerEvent wraps link data in a controller for its kind and wires
 * logging, error dialogs and the hyperlinkStart event; switch-page controllers get
 * GetPageIndexFunc and SwitchPageAction, which turn a link into a page index of the current file
 * and then move there. GetHyperlinkInstance chooses what a new link would be set on: the single
 * selected item, or a character range of it while its text is being edited.
 */
using System.Collections.Generic;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;
using System;
using PriviZo.Hyperlink;
using PriviZo.FlyingText3D;
using PriviZo.Form;
using GalroRo;
using PriviZo.PPTPage;
using PriviZo.PPTFile;
using PriviZo.DataProvider.BaseData;
using SylaTec;
using Autofac;
using EltaTix.ImportItem;

namespace EltaTix
{
    /// <summary>
    /// Only one object exists, reached through Instance; the private constructor keeps other code
    /// from creating more.
    /// </summary>
    public class HyperLinkRule
    {
        /// <summary>
        /// Signature for hyperlinkStart listeners; they receive the link data that a controller is
        /// about to run.
        /// </summary>
        public delegate void HyperlinkStart(IHyperlinkData data);

        /// <summary>
        /// 超链接启动
        /// </summary>
        public event HyperlinkStart hyperlinkStart;

        private static HyperLinkRule instance = null;
        private static object locker = new object();
        public static HyperLinkRule Instance
        {
            get
            {
                if (instance == null)
                {
                    // Double-checked locking: the outer test skips the lock once the object
                    // exists, and the inner test stops two threads that both saw null from each
                    // creating one.
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new HyperLinkRule();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Link owners mapped to lists of link data; the shown code of this class only exposes the
        /// map through DicItemHyperlinkData and never fills or reads it.
        /// </summary>
        private Dictionary<IHyperlinkInstance, List<IHyperlinkData>> dicItemHyperlinkData = new Dictionary<IHyperlinkInstance, List<IHyperlinkData>>();
        public Dictionary<IHyperlinkInstance, List<IHyperlinkData>> DicItemHyperlinkData
        {
            get { return dicItemHyperlinkData; }
        }

        /// <summary>
        /// Per-owner integer, exposed through DicItemHyperlinkDataIndex; as with the map above,
        /// this class itself never writes it.
        /// </summary>
        private Dictionary<IHyperlinkInstance, int> dicItemHyperlinkDataIndex = new Dictionary<IHyperlinkInstance, int>();
        public Dictionary<IHyperlinkInstance, int> DicItemHyperlinkDataIndex
        {
            get { return dicItemHyperlinkDataIndex; }
        }

        private HyperLinkRule()
        {

        }

        /// <summary>
        /// Returns null for a null item or one that is not an IHyperlinkInstance. Text and form
        /// items first ask for the link on the character under the pointer, and only when that
        /// gives null does the item's own GetHyperlinkData supply the result.
        /// </summary>
        public IHyperlinkData GetItemHyperlinkDataOnMousePos(BaseInstance item)
        {
            IHyperlinkData hyperlinkData = null;
            if (item != null)
            {
                if (item is IHyperlinkInstance)
                {
                    IHyperlinkInstance obj = item as IHyperlinkInstance;
                    bool isRootHyperlinkData = true;
                    if (item is ItemText)
                    {
                        CharInfo charInfo = (item as ItemText).GetMousePositionCharHyperlink(out hyperlinkData);
                        if (hyperlinkData != null)
                            isRootHyperlinkData = false;
                    }
                    else if (item is ItemFormComp)
                    {
                        CharInfo charInfo = (item as ItemFormComp).GetMousePositionCharHyperlink(out hyperlinkData);
                        if (hyperlinkData != null)
                            isRootHyperlinkData = false;
                    }
                    // Example: in a text box that has its own link and a second link on one word,
                    // pointing at that word returns the word's link, while pointing at plain text
                    // returns the box's link.
                    if (isRootHyperlinkData)
                        hyperlinkData = obj.GetHyperlinkData();
                }
            }
            return hyperlinkData;
        }

        /// <summary>
        /// Decides whether clicking a link item in edit state should run its link rather than edit
        /// it. Items that are not link items, and null, give false. An item whose root is not in
        /// the selection list may always fire; a selected one passes only the character checks
        /// below.
        /// </summary>
        public bool CheckCanInvokeHyperlinkInEditState(BaseInstance item)
        {
            bool isCanInvokeHyperlinkInEditState = false;
            if (item != null)
            {
                if (item is IHyperlinkInstance)
                {
                    List<UnityEngine.GameObject> list = BasicOperation.SelectionManager.Instance.SelectedGameObjectList;
                    if (list != null)
                    {
                        // When the selection list is null the flag stays false, so the item goes
                        // through the detailed checks as if it were selected.
                        isCanInvokeHyperlinkInEditState = !list.Contains(item.Root);
                    }
                    if (isCanInvokeHyperlinkInEditState == false)
                    {
                        if (item is ItemText)
                        {
                            UnityEngine.GameObject root = item.Root;
                            PriviZo.FlyingText3D.FlyingText3DInput input = root?.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                            // While the text input has focus, a link fires only when the pointer
                            // is over a linked character that is outside the current selection;
                            // clicking inside the selection keeps editing it.
                            if (input != null && input.IsFocus)
                            {
                                IHyperlinkData hyperlinkData = null;
                                PriviZo.FlyingText3D.CharInfo charInfo = (item as ItemText).GetMousePositionCharHyperlink(out hyperlinkData);
                                if (hyperlinkData != null)
                                {
                                    if (input.hasSelection)
                                    {
                                        // GetRangeCharInfos gives the characters between anchor
                                        // and focus, and the character under the pointer is tested
                                        // for membership in that list.
                                        List<PriviZo.FlyingText3D.CharInfo> charInfos = PriviZo.FlyingText3D.ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition);
                                        if (!charInfos.Contains(charInfo))
                                            isCanInvokeHyperlinkInEditState = true;
                                    }
                                    else
                                    {
                                        isCanInvokeHyperlinkInEditState = true;
                                    }
                                }
                            }
                            else
                            {
                                // Without focus, a pointer over a character fires only if that
                                // character carries a link; a pointer over no character (charInfo
                                // null) fires, so the item-level link can run.
                                IHyperlinkData hyperlinkData = null;
                                PriviZo.FlyingText3D.CharInfo charInfo = (item as ItemText).GetMousePositionCharHyperlink(out hyperlinkData);
                                if (charInfo != null)
                                {
                                    if (hyperlinkData != null)
                                        isCanInvokeHyperlinkInEditState = true;
                                }
                                else
                                {
                                    isCanInvokeHyperlinkInEditState = true;
                                }
                            }
                        }
                        else if (item is ItemFormComp)
                        {
                            UnityEngine.GameObject root = item.Root;
                            PriviZo.FlyingText3D.FlyingText3DInput input = root?.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                            if (input != null && input.IsFocus)
                            {
                                IHyperlinkData hyperlinkData = null;
                                PriviZo.FlyingText3D.CharInfo charInfo = (item as ItemFormComp).GetMousePositionCharHyperlink(out hyperlinkData);
                                if (hyperlinkData != null)
                                {
                                    if (input.hasSelection)
                                    {
                                        List<PriviZo.FlyingText3D.CharInfo> charInfos = PriviZo.FlyingText3D.ParagraphHelper.GetRangeCharInfos(input.ParagraphInfo, input.selectionAnchorPosition, input.selectionFocusPosition);
                                        if (!charInfos.Contains(charInfo))
                                            isCanInvokeHyperlinkInEditState = true;
                                    }
                                    else
                                    {
                                        isCanInvokeHyperlinkInEditState = true;
                                    }
                                }
                            }
                            else
                            {
                                // Form items without focus fire only for a character-level link;
                                // unlike text items, a pointer over no character does not allow
                                // it.
                                IHyperlinkData hyperlinkData = null;
                                (item as ItemFormComp).GetMousePositionCharHyperlink(out hyperlinkData);
                                if (hyperlinkData != null)
                                    isCanInvokeHyperlinkInEditState = true;
                            }
                        }
                        else
                        {
                            // Selected link items that are neither text nor form items may always
                            // fire.
                            isCanInvokeHyperlinkInEditState = true;
                        }
                    }
                }
            }

            return isCanInvokeHyperlinkInEditState;
        }

        /// <summary>
        /// Null data gives an empty string. Custom tip text is used when present, with one
        /// exception below; without it, the tip is built from the link's target.
        /// </summary>
        public string GetHyperlinkTip(IHyperlinkData hyperlinkData)
        {
            string hyperlinkTip = string.Empty;
            if (hyperlinkData != null)
            {
                if (!string.IsNullOrEmpty(hyperlinkData.HyperlinkTipText))
                {
                    // In Play state, a switch-page link of any type other than a titled page shows
                    // no tip even when tip text is set; in other states, or for titled-page links,
                    // the text is shown.
                    if (hyperlinkData is HyperlinkSwitchPageData && (hyperlinkData as HyperlinkSwitchPageData).SwitchPageType != HyperlinkSwitchPageType.SwitchTitlePage && SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play)
                    {
                        hyperlinkTip = string.Empty;
                    }
                    else
                    {
                        hyperlinkTip = hyperlinkData.HyperlinkTipText;
                    }
                }
                else
                {
                    // URL links show the URL and file links show the path. Only titled-page links
                    // get a page label; first, last, next, previous and none links give an empty
                    // tip.
                    if (hyperlinkData is HyperlinkOpenURLData)
                    {
                        hyperlinkTip = (hyperlinkData as HyperlinkOpenURLData).Url;
                    }
                    else if (hyperlinkData is HyperlinkOpenFileData)
                    {
                        hyperlinkTip = (hyperlinkData as HyperlinkOpenFileData).FilePath;
                    }
                    else if (hyperlinkData is HyperlinkSwitchPageData)
                    {
                        HyperlinkSwitchPageData switchPageHyperlinkData = hyperlinkData as HyperlinkSwitchPageData;
                        if (switchPageHyperlinkData.SwitchPageType == HyperlinkSwitchPageType.SwitchTitlePage)
                        {
                            // The lookup by PageId gives the page's current position, so the label
                            // follows the page when pages are reordered; a page at index 2 shows
                            // the label with 3.
                            PageInstance page = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, switchPageHyperlinkData.PageId);
                            if (page != null && GalroRo.FileManager.Instance.CurrentFile.ContainPage( page))
                            {
                                hyperlinkTip = string.Format("{0}{1}", "幻灯片", GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(page) + 1);
                            }
                            else
                            {
                                // If the page is not found by id, the stored PageIndex is used
                                // instead, and an index past the last page shows the label with 0;
                                // in a 4-page file, PageIndex 5 gives 0 and PageIndex 1 gives 2.
                                if (switchPageHyperlinkData.PageIndex > GalroRo.FileManager.Instance.CurrentFile.PageCount - 1)
                                    hyperlinkTip = string.Format("{0}0", "幻灯片");
                                else
                                    hyperlinkTip = string.Format("{0}{1}", "幻灯片", switchPageHyperlinkData.PageIndex + 1);
                            }
                        }
                    }
                }
            }
            return hyperlinkTip;
        }

        /// <summary>
        /// The cursor changes when there is a tip or when the link is not a none-link, so only a
        /// none-link without tip text keeps the normal cursor. Null data gives true, because null
        /// is not a HyperlinkNoneData.
        /// </summary>
        public bool GetHyperlinkChangeCursorPermit(IHyperlinkData hyperlinkData)
        {
            bool isPermit = false;
            string tipText = GetHyperlinkTip(hyperlinkData);
            if (!string.IsNullOrEmpty(tipText) || !(hyperlinkData is HyperlinkNoneData))
            {
                isPermit = true;
            }
            return isPermit;
        }

        /// <summary>
        /// Gets the link copy data from a link item; null for a null item or one that is not an
        /// IHyperlinkInstance.
        /// </summary>
        public IHyperlinkCopyData CopyHyperLinkData(BaseInstance item)
        {
            IHyperlinkCopyData hyperlinkCopyData = null;
            if (item != null)
            {
                if (item is IHyperlinkInstance)
                {
                    hyperlinkCopyData = (item as IHyperlinkInstance).GetCopyHyperlinkData();
                }
            }
            return hyperlinkCopyData;
        }

        /// <summary>
        /// Replaces the passed controller with one for the link's kind. When the data matches none
        /// of the four interfaces, the incoming controller is returned unchanged. Each callback
        /// closes over hyperlinkData, so logs and events name the link being run.
        /// </summary>
        public IHyperlinkController Instance_OnGetHyperlinkControllerEvent(IHyperlinkController controller, IHyperlinkData hyperlinkData)
        {
            if (hyperlinkData is IHyperlinkOpenFileData)
            {
                controller = new HyperlinkOpenFileController(hyperlinkData)
                {
                    OnHyperlinkStart = () =>
                    {
                        LogHelper.Log("开始执行文件超链接 " + hyperlinkData.HyperlinkName);
                        // Every link kind raises hyperlinkStart when it starts, so subscribers
                        // hear of each link run, whatever its kind.
                        hyperlinkStart(hyperlinkData);
                    },
                    OnHyperlinkFail = () =>
                    {
                        LogHelper.Log("文件超链接对象不存在 " + hyperlinkData.HyperlinkName);

                        // A failed file link opens the hyperlink error dialog with a message about
                        // the file; URL links do the same with their own message, and page and
                        // none links only log.
                        DlgHyperlinkWrongWindow dlg = UIManager.Instance.Open<DlgHyperlinkWrongWindow>();
                        dlg.setText("无法打开指定文件");
                    },
                    OnHyperlinkSuccess = () =>
                    {
                        LogHelper.Log("执行文件超链接成功 " + hyperlinkData.HyperlinkName);

                        //重新获取一下主窗口焦点
                        WindowsAPI.SetWindowPos(AppManager.MainWindowHandle, -2, 0, 0, 0, 0, 0x0002 | 0x0001);
                    }
                };
            }
            else if (hyperlinkData is IHyperlinkOpenURLData)
            {
                controller = new HyperlinkOpenURLController(hyperlinkData)
                {
                    OnHyperlinkStart = () =>
                    {
                        LogHelper.Log("开始执行网址超链接 " + hyperlinkData.HyperlinkName);
                        hyperlinkStart(hyperlinkData);
                    },
                    OnHyperlinkFail = () =>
                    {
                        LogHelper.Log("执行网址超链接失败 " + hyperlinkData.HyperlinkName);

                        DlgHyperlinkWrongWindow dlg = UIManager.Instance.Open<DlgHyperlinkWrongWindow>();
                        dlg.setText("找不到Internet服务器或代理服务器");
                    },
                    OnHyperlinkSuccess = () =>
                    {
                        LogHelper.Log("执行网址超链接成功 " + hyperlinkData.HyperlinkName);
                    }
                };
            }
            else if (hyperlinkData is IHyperlinkSwitchPageData)
            {
                // The page controller gets two delegates: one resolves the target index and the
                // other performs the switch. A negative index from the first makes the second do
                // nothing.
                HyperlinkSwitchPageController hyperlinkSwitchPageController = new HyperlinkSwitchPageController(hyperlinkData);
                hyperlinkSwitchPageController.GetPageIndexFunc = GetPageIndexFunc;
                hyperlinkSwitchPageController.SwitchPageAction = SwitchPageAction;
                hyperlinkSwitchPageController.OnHyperlinkStart = () =>
                {
                    LogHelper.Log("开始执行切页超链接 " + hyperlinkData.HyperlinkName);
                    hyperlinkStart(hyperlinkData);
                };
                hyperlinkSwitchPageController.OnHyperlinkFail = () =>
                {
                    LogHelper.Log("执行切页超链接失败 " + hyperlinkData.HyperlinkName);
                };
                hyperlinkSwitchPageController.OnHyperlinkSuccess = () =>
                {
                    LogHelper.Log("执行切页超链接成功 " + hyperlinkData.HyperlinkName);
                };
                controller = hyperlinkSwitchPageController;
            }
            else if (hyperlinkData is IHyperlinkNoneData)
            {
                controller = new HyperlinkNoneController(hyperlinkData)
                {
                    OnHyperlinkStart = () =>
                    {
                        LogHelper.Log("开始执行空超链接 " + hyperlinkData.HyperlinkName);
                        hyperlinkStart(hyperlinkData);
                    },
                    OnHyperlinkFail = () =>
                    {
                        LogHelper.Log("执行空超链接失败 " + hyperlinkData.HyperlinkName);
                    },
                    OnHyperlinkSuccess = () =>
                    {
                        LogHelper.Log("执行空超链接成功 " + hyperlinkData.HyperlinkName);
                    }
                };
            }

            return controller;
        }
        /// <summary>
        /// Maps the switch type to a page index of the current file, or -1 when there is no valid
        /// target. First page is always 0. Next from the last page stays -1: with 5 pages, current
        /// index 4 gives -1 and index 2 gives 3. Previous from index 0 also gives -1.
        /// </summary>
        private int GetPageIndexFunc(IHyperlinkSwitchPageData hyperlinkSwitchPageData)
        {
            int pageIndex = -1;
            switch (hyperlinkSwitchPageData.SwitchPageType)
            {
                case HyperlinkSwitchPageType.SwitchFirstPage:
                    pageIndex = 0;
                    break;
                case HyperlinkSwitchPageType.SwitchLastPage:
                    if (GalroRo.FileManager.Instance.CurrentFile != null)
                        pageIndex = GalroRo.FileManager.Instance.CurrentFile.PageCount - 1;
                    break;
                case HyperlinkSwitchPageType.SwitchNextPage:
                    if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        int curPageIndex = GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                        if (curPageIndex < GalroRo.FileManager.Instance.CurrentFile.PageCount - 1)
                            pageIndex = curPageIndex + 1;
                    }
                    break;
                case HyperlinkSwitchPageType.SwitchPreviousPage:
                    if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        int curPageIndex = GalroRo.FileManager.Instance.CurrentFile.GetPageIndex(GalroRo.FileManager.Instance.CurrentFile.CurrentPage);
                        if (curPageIndex > 0)
                            pageIndex = curPageIndex - 1;
                    }
                    break;
                // A titled page is looked up by id first; otherwise the stored PageIndex is used
                // when it is not past the last page. In a 3-page file, PageIndex 3 gives -1.
                case HyperlinkSwitchPageType.SwitchTitlePage:
                    if (GalroRo.FileManager.Instance.CurrentFile != null)
                    {
                        PageInstance hyperlinkTargetPage = GalroRo.FileManager.Instance.GetPage(GalroRo.FileManager.Instance.CurrentFile, hyperlinkSwitchPageData.PageId);
                        if (hyperlinkTargetPage != null)
                        {
                            pageIndex = GalroRo.FileManager.Instance.GetPageIndex(GalroRo.FileManager.Instance.CurrentFile, hyperlinkTargetPage);
                        }
                        else
                        {
                            if (hyperlinkSwitchPageData.PageIndex <= GalroRo.FileManager.Instance.CurrentFile.PageCount - 1)
                                pageIndex = hyperlinkSwitchPageData.PageIndex;
                        }
                    }
                    break;
            }
            return pageIndex;
        }
        /// <summary>
        /// Negative indices mean no target and are ignored, so the current page stays.
        /// </summary>
        private static void SwitchPageAction(int toPageIndex)
        {
            if (toPageIndex >= 0)
                GalroRo.FileManager.Instance.SwitchCurrentPage(GalroRo.FileManager.Instance.CurrentFile, toPageIndex);
        }
        /// <summary>
        /// Chooses what a new link would be attached to. It needs an open page and exactly one
        /// selected item that is a link item, and returns null otherwise. While text input has
        /// focus, the result is a CharInfoHyperlinkHelper over a character range; otherwise it is
        /// the item itself, but only when CanSetHyperlink is true.
        /// </summary>
        public virtual IHyperlinkInstance GetHyperlinkInstance()
        {
            IHyperlinkInstance hyperlinkInstance = null;
            if (GalroRo.FileManager.Instance.CurrentFile != null && GalroRo.FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                var selectedItems = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selectedItems != null && selectedItems.Count == 1 && selectedItems[0] is IHyperlinkInstance)
                {
                    // The hover tip on the selected item is hidden before the target is chosen;
                    // the root must carry an ItemHyperlinkOperation component.
                    selectedItems[0].Root.GetComponent<EltaTix.ItemHyperlinkOperation>().HideTip();
                    if (Text3DInputUtility.Instance.isFocus)
                    {

                        ItemText itemText = null;
                        if (selectedItems[0] is ItemFormComp)
                        {
                            // For a form item, the text being edited comes from TextSelection,
                            // taking the first ItemText collected for this item.
                            var text2D = DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText();
                            if (text2D != null && text2D.Count > 0)
                                itemText = text2D[selectedItems[0]][0];
                        }
                        else if (selectedItems[0] is ItemText)
                            itemText = selectedItems[0] as ItemText;
                        CharInfoHyperlinkHelper charInfoHyperlinkHelp = null;
                        GameObject root = itemText?.Root;
                        var input = root?.GetComponent<PriviZo.FlyingText3D.FlyingText3DInput>();
                        if (input != null && input.IsFocus)
                        {
                            int anchorPosition;
                            int focusPosition;
                            // With a selection the range is anchor to focus; without one it runs
                            // from the caret to the end of the text. For example, with the caret
                            // at 4 in an 11-character text, the range is 4 to 11.
                            if (input.hasSelection)
                            {
                                anchorPosition = input.selectionAnchorPosition;
                                focusPosition = input.selectionFocusPosition;
                            }
                            else
                            {
                                anchorPosition = input.selectionFocusPosition;
                                focusPosition = input.text.Length;
                            }
                            charInfoHyperlinkHelp = new CharInfoHyperlinkHelper(itemText, anchorPosition, focusPosition);
                        }
                        // With no selection and a link already present in the range,
                        // GetCharInfoWithSameData supplies the target; otherwise the helper itself
                        // is returned, which is null when no focused input was found.
                        if (charInfoHyperlinkHelp != null && charInfoHyperlinkHelp.GetHyperlinkData() != null && !input.hasSelection)
                            hyperlinkInstance = charInfoHyperlinkHelp.GetCharInfoWithSameData();
                        else
                            hyperlinkInstance = charInfoHyperlinkHelp;
                    }
                    else
                    {
                        if ((selectedItems[0] as IHyperlinkInstance).CanSetHyperlink)
                            hyperlinkInstance = selectedItems[0] as IHyperlinkInstance;
                    }
                }
            }
            return hyperlinkInstance;
        }
    }
}
