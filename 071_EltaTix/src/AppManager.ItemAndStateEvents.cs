/*
 * Sets up newly created slide items and keeps page snapshots, item controls and dialogs in step
 * with the Edit/Play state machine. When items are created, each one gets layers, a box collider
 * and handler components chosen by its concrete type, plus an optional bounds component, hyperlink
 * and event listeners; the page is then snapshotted once. Photo wall finish and render events and
 * effect updates also re-snapshot the current page. Before a switch to Play, visible model dialogs
 * are hidden and remembered in _dlgModelBaseUIs so the later switch to Edit can show them again;
 * after each switch, every item's control quits the previous state and enters the new one. A
 * general keyboard listener handles a forced-close shortcut and a test-crash shortcut.
 */
namespace EltaTix {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;
    using DG.Tweening;
    using PriviZo.DragFile;
    using PriviZo.DynamicNumber;
    using PriviZo.ExtendFileData;
    using PriviZo.Form;
    using PriviZo.FlyingText3D;
    using PriviZo.FlyingText3D.ItemText;
    using PriviZo.InputEvent;
    using PriviZo.MediaComponent;
    using PriviZo.PPTFile;
    using PriviZo.PPTPage;
    using PriviZo.ShapeComponent;
    using PriviZo.Snapshot;
    using PriviZo.ThreeDChart;
    using PriviZo.WordCloud;
    using ND3DPPTCommon;
    using GalroRo;
    using EltaTix;
    using EltaTix.UI;
    using EltaTix.UI.PhotoWall;
    using AIAssistantComponent;
    using HeadFoot;
    using PriviZo.DataProvider.BaseData;
    using PriviZo.Model;
    using PriviZo.Hyperlink;
    using SylaTec;
    using EltaTix.ItemEvent;
    using EltaTix.PlayerUI;
    using Event = UnityEngine.Event;
    using BasicOperation;
    using ItemDataMath = _3DPPT_IMAGE.ItemDataMath;
    using ItemImageComp = _3DPPT_IMAGE.ItemImageComp;
    using ItemMathComp = _3DPPT_IMAGE.ItemMathComp;
    using PhotoWallComp = _3DPPT_IMAGE.PhotoWallComp;
    using PhotoWallEventArgs = _3DPPT_IMAGE.PhotoWallEventArgs;

#pragma warning disable 0649

    public partial class AppManager : MonoBehaviour, IFocusable, IKeyboardResponser, IClipboardResponser {
        
        /// <summary>
        /// Handles item creation for a page. It attaches components to each created item according
        /// to its type and then snapshots e.Page once. When e.Items is null or empty it does
        /// nothing, and no snapshot is taken.
        /// </summary>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e) {
            if(e.Items != null && e.Items.Count > 0) {
                // The items are copied into a local list first, so the setup loop works over the
                // set as it stood when the event arrived.
                var items = new List<BaseInstance>();
                for(int index = 0; index < e.Items.Count; index++) {
                    items.Add(e.Items[index]);
                }
                for(int index = 0; index < items.Count; index++) {
                    var item = items[index];

                    // Each item has its own try block. An exception for one item is logged, the
                    // remaining items are still set up, and the page is still snapshotted
                    // afterwards.
                    try {
                        // Starts the SetItemParentScale coroutine. It resets a non-unit parent
                        // scale one frame later and then re-snapshots the page.
                        Task.CreateTask(this.SetItemParentScale(item,e.Page),true);

                        LayerUtility.SetLayer(item.Root.transform, LayerId.PPTItem, true);
                        LayerUtility.SetLayer(item.Root.transform, LayerId.Selectable, false);
                        // The existing BoxCollider is reused when present and a new one is added
                        // only when it is missing, so a root never ends up with two from this
                        // step.
                        BoxCollider boxCollider2D = item.Root.GetComponent<BoxCollider>();
                        if (boxCollider2D == null) {
                            boxCollider2D = item.Root.AddComponent<BoxCollider>();
                        }
                        // operationEnable decides whether ItemBounds is added further down.
                        // Several type branches clear it, and models clear it after the chain.
                        // Audio sets it true explicitly, and images, photo walls, extend files,
                        // the fallback branch, real charts and real math items leave it true.
                        bool operationEnable = true;
                        // Only the real-form branch in normal play sets this. While it stays null,
                        // the generic ItemMouseCursor is added after the type chain.
                        ItemMouseCursor itemMouseCursor = null;
                        // The type tests form an else-if chain, so only the first matching branch
                        // runs, and a type that matched two tests would get only the earlier
                        // branch's components.
                        if (item is ItemVideo) {
                            VideoHandler handler = item.Root.GetOrAddComponent<VideoHandler>();
                            handler.itemVideo = (ItemVideo)item;
                            operationEnable = false;
                        }
                        else if (item is ItemAudio) {
                            AudioHandler handler = item.Root.GetOrAddComponent<AudioHandler>();
                            handler.itemAudio = (ItemAudio)item;
                            operationEnable = true;
                        }
                        else if (item is ItemText) {
                            (item as ItemText).LocalScale = Vector3.one;
                            // Text items have their local scale reset to Vector3.one and then get
                            // text handling, focus, auto-delete and hyperlink components. They are
                            // excluded from bounds.
                            item.Root.GetOrAddComponent<TextHandler>();
                            item.Root.GetOrAddComponent<FocusItemText>();
                            item.Root.GetOrAddComponent<AutoDeleteText>();
                            item.Root.GetOrAddComponent<ItemTextHyperlinkOperation>();
                            operationEnable = false;
                        }
                        else if (item is ItemImageComp) {
                            ItemImageComp itemImage = item as ItemImageComp;
                            // For images, the index of the file's current page is compared with
                            // the index of e.Page. A match is only logged; otherwise a GIF image
                            // is paused. For example, if the current page index is 2 and the item
                            // is created on page 5, its GIF is paused.
                            FileInstance currentFile = FileManager.Instance.CurrentFile;
                            if (currentFile != null) {
                                var curPage = currentFile.CurrentPage;
                                int curPageIndex = FileManager.Instance.GetPageIndex(currentFile, curPage);
                                int pageIndex = FileManager.Instance.GetPageIndex(currentFile, e.Page);
                                if (curPageIndex == pageIndex) {
                                    LogHelper.Log(" ## Uni Output ## cls:" + nameof(AppManager) + " func:" + nameof(Instance_OnItemCreated) + " info: current Page Index " + curPageIndex);
                                }
                                else if (itemImage != null && itemImage.IsGifImage()) {
                                    itemImage.GifCompl.Pause();
                                }
                            }
                            else {
                                // With no current file nothing is paused, but the image event
                                // handler below is still attached.
                                LogHelper.Log(" ## Uni Output ## cls:" + nameof(AppManager) + " func:" + nameof(Instance_OnItemCreated) + " info: current File is not Created ! ");
                            }
                            item.Root.GetOrAddComponent<ItemImageEventHandler>();
                        }
                        else if (item is ItemShape2D) {
                            item.Root.GetOrAddComponent<Shape2DHandler>();
                            operationEnable = false;
                        }
                        else if (item is PhotoWallComp) {
                            // Photo walls get a handler and a controller attached under their own
                            // root, and they subscribe to OnPhotoWallFinish, which removes itself
                            // on the first finish.
                            item.Root.GetOrAddComponent<PhotoWallHandler>();
                            var parent = item.Root.transform;
                            var photoWallComp = item as PhotoWallComp;
                            var photoWallController = PhotoWallController.AddComponnetIn(parent, photoWallComp);
                            photoWallComp.EventOnPhotoWallFinish += this.OnPhotoWallFinish;
                        }
                        else if (item is ItemFormComp) {
                            var itemDataForm = (item as ItemFormComp).itemDataForm;
                            // Forms whose data is not a real item only get the SVG handler. Real
                            // forms get handler, focus and hyperlink components, plus a
                            // FormMouseCursor in normal play mode that stands in for the generic
                            // cursor. Either way, forms get no bounds.
                            if(!itemDataForm.IsRealItem) {
                                item.Root.GetOrAddComponent<FormSVGHandler>();
                            }
                            else {
                                item.Root.GetOrAddComponent<FormHandler>();
                                item.Root.GetOrAddComponent<FocusItemForm>();
                                item.Root.GetOrAddComponent<ItemFormHyperlinkOperation>();
                                if (RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY) {
                                    var formMouseCursor = item.Root.GetOrAddComponent<FormMouseCursor>();
                                    formMouseCursor.Init(item as ItemFormComp);
                                    itemMouseCursor = formMouseCursor;
                                }
                            }
                            operationEnable = false;
                        }
                        else if (item is ItemChart) {
                            var itemDataChart = (item as ItemChart).ItemDataChart;
                            // A chart keeps operationEnable only when its data is a real item. The
                            // edit listener, handler and focus components are attached in both
                            // cases.
                            if(!itemDataChart.IsRealItem) {
                                operationEnable = false;
                            }
                            item.Root.AddComponent<ChartEditListener>();
                            item.Root.GetOrAddComponent<ChartHandler>();
                            item.Root.GetOrAddComponent<FocusChart3D>();
                        }
                        else if (item is ItemExtendFile) {
                            item.Root.GetOrAddComponent<ExternalFileHandler>();
                        }
                        else if (item is ItemWordCloud) {
                            item.Root.GetOrAddComponent<WordCloudHandler>();
                            item.Root.GetOrAddComponent<WordCloudPlayControl>();
                            // Word clouds get a handler and a play control, skip bounds, and
                            // refresh their transform after the components are attached.
                            operationEnable = false;
                            (item as ItemWordCloud).RefreshTransfrom();
                        }
                        else if( item is ItemHeadFoot ) {
                            // Head/foot items get no type-specific handler, only the shared steps
                            // below, and never ItemBounds.
                            operationEnable = false;
                        }
                        else if (item is ItemDynamicNumber) {
                            item.Root.GetOrAddComponent<DynamicNumberHandler>();
                            item.Root.GetOrAddComponent<DynamicNumberPlayControl>();
                            operationEnable = false;
                        }
                        else if (item is ItemMathComp) {
                            // The math data is cast to ItemDataMath. Non-real math items get
                            // ItemMathHandler and no bounds; real ones get the generic ItemHandler
                            // and keep bounds.
                            var itemDataMath = (item as ItemMathComp).itemDataMath as ItemDataMath;
                            if (!itemDataMath.IsRealItem) {
                                item.Root.GetOrAddComponent<ItemMathHandler>();
                                operationEnable = false;
                            }
                            else item.Root.GetOrAddComponent<ItemHandler>();
                        }
                        else if (item is ItemAIAssistant) {
                            // AI assistant items sync their data before the focus and handler
                            // components are attached.
                            item.SyncData();
                            operationEnable = false;
                            item.Root.GetOrAddComponent<FocusAIAssistant>();
                            item.Root.GetOrAddComponent<AIAssistantHandler>();
                        }
                        else {
                            // Any type not matched above falls back to the generic ItemHandler and
                            // keeps operationEnable true.
                            item.Root.GetOrAddComponent<ItemHandler>();
                        }
                        // ItemMouseCursor is called through ExtensionMethod, and the call is
                        // skipped only when a form cursor was set above.
                        if (itemMouseCursor == null) {
                            ExtensionMethod.GetOrAddComponent<ItemMouseCursor>(item.Root);
                        }
                        // Models are excluded from bounds after the chain whatever branch matched.
                        // For example, an ItemModel that reached the fallback branch gets
                        // ItemHandler but no ItemBounds.
                        if (item is ItemModel) {
                            operationEnable = false;
                        }
                        if (operationEnable) {
                            //Handler添加Bounds减帧
                            item.Root.AddComponent<ItemBounds>();
                        }

                        // Every item implementing IHyperlinkInstance also gets the generic
                        // hyperlink operation, in addition to any text- or form-specific hyperlink
                        // component added earlier.
                        if(item is IHyperlinkInstance) {
                            item.Root.GetOrAddComponent<ItemHyperlinkOperation>();
                        }

                        object itemEventDatas;
                        // Item events are read from the item's extra property dictionary under the
                        // "ItemEvent" key. An EventListener is added only when that value is a
                        // List<EventData>; a missing dictionary, a missing key or any other value
                        // type adds nothing.
                        if (item.Data.ExtraPropDic != null &&  item.Data.ExtraPropDic.TryGetValue("ItemEvent", out itemEventDatas)) {
                            var eventDatas = itemEventDatas as List<EventData>;
                            if(eventDatas != null) {
                                var eventListener = item.Root.AddComponent<EventListener>();
                                eventListener.SetData(eventDatas);
                            }
                        }
                    }
                    catch (Exception exception) {
                        LogHelper.LogError(exception);
                    }
                    
                }
                // One snapshot is taken after every item has been processed, not one per item, and
                // it is taken even if some items threw.
                SnapshotHelper.SnapshotPage(e.Page);
            }
        }

        /// <summary>
        /// Runs when a photo wall finishes. It first unsubscribes from that wall, so each
        /// subscription fires this once. It then snapshots the current file's current page, which
        /// is not necessarily the page holding the wall.
        /// </summary>
        private void OnPhotoWallFinish(object sender, PhotoWallEventArgs e) {
            if(e.PhotoWall != null) {
                e.PhotoWall.EventOnPhotoWallFinish -= this.OnPhotoWallFinish;
                var file = FileManager.Instance.GetFileByItem(e.PhotoWall);
                if(FileManager.Instance.CurrentFile != null) {
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
        }

        /// <summary>
        /// Re-snapshots the current file's current page on every render event. Unlike
        /// OnPhotoWallFinish, it stays subscribed.
        /// </summary>
        private void OnPhotoWallRender(object sender, PhotoWallEventArgs e) {
            if (e.PhotoWall != null) {
                var file = FileManager.Instance.GetFileByItem(e.PhotoWall);
                if (FileManager.Instance.CurrentFile != null) {
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
        }

        /// <summary>
        /// Re-snapshots the current page on effect updates only while the state machine is in Edit.
        /// In Play or any other state the update is ignored.
        /// </summary>
        private void OnEffectUpdateRender() {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit) {
                if(FileManager.Instance.CurrentFile != null) {
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
        }
        
        /// <summary>
        /// Resolves a resource id to a file path through the resource factory, passing three empty
        /// extra arguments. When the lookup returns null or empty, the input is returned unchanged.
        /// </summary>
        private string TextConvertPath(string path) {
            string result = GarreLor.ResFactory.Instance.GetFilePathByResourceId(path,"","","");
            if(string.IsNullOrEmpty(result)) {
                return path;
            }
            else return result;
        }

        /// <summary>
        /// Coroutine that waits one frame, then checks the item's parent. If the parent's local
        /// scale is not one, for example (2,2,2), it is set to Vector3.one, another frame passes,
        /// and the page is snapshotted so the image shows the corrected scale. If the scale is
        /// already one, no extra snapshot is taken.
        /// </summary>
        private IEnumerator SetItemParentScale(BaseInstance item,PageInstance page)
        {

            yield return null;

            // The item or its root may be gone by the time the coroutine resumes, so both are
            // checked after the yield.
            if (item != null && item.Root != null)
            { 
                if (item.Root.transform.parent != null && item.Root.transform.parent.localScale != Vector3.one)
                {
                    item.Root.transform.parent.localScale = Vector3.one;

                    yield return null;

                    if (page != null)
                    {
                        SnapshotHelper.SnapshotPage(page);
                    }
                } 
            }


        }

        /// <summary>
        /// Runs before a state change and deals only with model dialogs. Exceptions are logged so
        /// they do not escape into the state machine call.
        /// </summary>
        private void OnBeforeStateTransition(object sender, StateBeforeTransitionEventArgs e) {
            try {
                switch (e.TargetState) {
                    case FSMStateEnum.None:

                        break;
                    case FSMStateEnum.Play:

                        // On the way to Play the list is cleared and then refilled with every
                        // existing DlgModelBase whose GameObject is active, and each one is
                        // hidden. Only dialogs that were visible at the switch are restored later.
                        _dlgModelBaseUIs.Clear();
                        var dlgs = UIManager.Instance.GetExistDlgs();
                        if(dlgs != null && dlgs.Count > 0) {
                            foreach(var dlg in dlgs) {
                                if(dlg is DlgModelBase && dlg.gameObject.activeSelf) {
                                    var modelbaseUI = dlg as DlgModelBase;
                                    _dlgModelBaseUIs.Add(modelbaseUI);
                                    UIManager.Instance.ShowDlg(modelbaseUI, false);
                                }
                            }
                        }

                        break;
                    case FSMStateEnum.Edit:
                        // On the way to Edit the remembered dialogs are shown again. The list is
                        // not cleared here; it keeps them until the next switch to Play clears it.
                        if(_dlgModelBaseUIs != null && _dlgModelBaseUIs.Count > 0) {
                            foreach(var modelbaseUI in _dlgModelBaseUIs) {
                                UIManager.Instance.ShowDlg(modelbaseUI, true);
                            }
                        }
                        break;
                    default:
                     
                        break;
                }
            }
            catch(Exception exception) {
                LogHelper.LogError(exception);
            }
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e) {
            // Runs after the state has changed and moves every item and control into the new
            // state. Each branch has its own try block, so a failure is logged and the rest of
            // that branch is skipped.
            switch (e.CurState) {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Play:
                    try {
                        // Entering Play turns chart editing off, clears the selection and hides
                        // the selection gizmo before any item changes state.
                        ChartConfig.IsEdit = false;
                        //释放所有选择项
                        SelectionManager.Instance.ClearSelection();
                        OperationManager.Instance.ShowSelectionGizmo = false;

                        //设置Item状态
                        if(FileManager.Instance.CurrentFile != null) {
                            // Every page of the current file is walked, not just the shown page.
                            // Each item with an IBaseControl on its root quits e.PreState and then
                            // enters Play. A photo wall without a control first gets a
                            // PhotoWallControl added and then goes through the same quit and
                            // enter.
                            for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++) {
                                var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                                if (page != null && page.ListItems != null) {
                                    for (int d = 0; d < page.ListItems.Count; d ++) {
                                        var item = page.GetItem(d);
                                        if(item != null) {
                                            var control = item.Root?.GetComponent<IBaseControl>();
                                            if(control != null) {
                                                control.Quit(e.PreState);
                                                control.Enter(FSMStateEnum.Play);
                                            }
                                            else {
                                                //其他待退出的Item
                                                if(item is PhotoWallComp) {
                                                    ControlHelper.AddControl<PhotoWallControl>(item);
                                                    control = item.Root?.GetComponent<PhotoWallControl>();
                                                    control.Quit(e.PreState);
                                                    control.Enter(FSMStateEnum.Play);
                                                }
                                            }
                                            
                                        }
                                    }
                                }
                            }
                        }

                        // The edit control is exited only in normal play mode, while the play
                        // control is always entered and the play mode dialog is always opened.
                        if(RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY) {
                            EditControl.Instance.ExitControl();
                        }

                        PlayControl.Instance.EnterControl();
                        
                        var dlgPlayMode = UIManager.Instance.Open<DlgPlayMode>();

                        // In simple player mode, when edit mode was not entered, the top bar
                        // dialog is opened and immediately hidden.
                        if (RunEnvironment.Instance.PlayModeType == PlayModeType.SIMPLEPLAYER) {
                            if (!EditControl.Instance.isEnterEdit)
                            {
                                DlgTopBar dlgPlayTopbar = UIManager.Instance.Open<DlgTopBar>();
                                dlgPlayTopbar.ShowTopBar(false);
                            }
                        }


                        // On Windows, file drag and drop is turned off in Play and turned back on
                        // when Edit is entered.
                        if (global::PlatformUtility.IsWindows) {
                            DragFileManager.Instance.SetDragState(false);
                        }
                    }
                    catch(Exception exception) {
                        LogHelper.LogError(exception);
                    }
                    break;
                case FSMStateEnum.Edit:
                    try {
                        // Entering Edit mirrors the Play branch: chart editing is turned on, the
                        // selection is cleared, the gizmo is shown and every item quits e.PreState
                        // and enters Edit.
                        ChartConfig.IsEdit = true;
                        //释放所有选择项
                        SelectionManager.Instance.ClearSelection();
                        OperationManager.Instance.ShowSelectionGizmo = true;

                        //设置Item状态
                        if(FileManager.Instance.CurrentFile != null) {
                            for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++) {
                                var page = FileManager.Instance.GetPage(FileManager.Instance.CurrentFile, i);
                                if (page != null) {
                                    for (int d = 0; d < page.ListItems.Count; d++) {
                                        var item = page.GetItem(d);
                                        if (item != null) {
                                            var control = item.Root?.GetComponent<IBaseControl>();
                                            if(control != null) {
                                                control.Quit(e.PreState);
                                                control.Enter(FSMStateEnum.Edit);
                                            }
                                            else {
                                                //其他待退出的Item
                                                if(item is PhotoWallComp) {
                                                    ControlHelper.AddControl<PhotoWallControl>(item);
                                                    control = item.Root?.GetComponent<PhotoWallControl>();
                                                    control.Quit(e.PreState);
                                                    control.Enter(FSMStateEnum.Edit);
                                                }
                                            }
                                            
                                        }
                                    }
                                }
                            }
                        }

                        if (global::PlatformUtility.IsWindows) {
                            DragFileManager.Instance.SetDragState(true);
                        }

                        // The play control is exited first, then the edit control is entered in
                        // normal play mode only, and finally the default UI type is opened.
                        PlayControl.Instance.ExitControl();

                        if(RunEnvironment.Instance.PlayModeType == PlayModeType.NORMALPLAY) {
                            EditControl.Instance.EnterControl();
                        }
                        
                        UIManager.Instance.Open(AppManager.DefaultUIType);
                    }
                    catch(Exception exception) {
                        LogHelper.LogError(exception);
                    }
                    break;
                default:

                    break;
            }
        } 
        
        /// <summary>
        /// Handles general keyboard events, where the first matching shortcut wins. The log viewer
        /// shortcut is matched but does nothing here, beyond stopping the later checks.
        /// </summary>
        void GeneralKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo) {

            if(eventinfo != null) {
                if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ShowLogViewer, eventinfo)) {
                    
                }
                else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.ImmediatelyClose, eventinfo)) {
                    // Besides matching the close shortcut, the combination keys must also be
                    // pressed. The close log is then uploaded before any process is killed.
                    if(ShortcutKeysManager.Instance.GetShortcutCombinationKeysPressed(eventinfo)) {
                        LogHelper.Log("## Cs:AppManager | Func:GeneralKeyboardEventListener | Info:组合按键关闭并上传关闭日志");

                        CrashManager.Instance.UploadCloseFile();
                        //先上传日志，然后要结束掉进程

                        List<string> clearProcessNames = new List<string>();
                        // A fixed list of helper process names; every running process with one of
                        // these names is killed below.
                        clearProcessNames.Add("YanYi");
                        clearProcessNames.Add("Lo");
                        clearProcessNames.Add("LoSdkServer");
                        clearProcessNames.Add("soffice");
                        clearProcessNames.Add("launcher");
                        clearProcessNames.Add("GifPlayer");

                        clearProcessNames.Add("NDVLCPlayer");
                        clearProcessNames.Add("Node");
                        clearProcessNames.Add("NatureLanProcess");
                        // The try wraps the whole loop, so one failing lookup or kill silently
                        // skips every remaining process and name.
                        try
                        {
                            for(int i = 0; i < clearProcessNames.Count; i++)
                            {
                                // For each name, all matching processes are fetched and killed
                                // from last to first, skipping any that have already exited.
                                Process[] processes = Process.GetProcessesByName(clearProcessNames[i]);
                                
                                if (processes != null && processes.Length != 0)
                                {

                                    for (int j = processes.Length - 1; j >= 0; j--)
                                    {
                                        if (processes[j] != null && !processes[j].HasExited)
                                        {
                                            processes[j].Kill();
                                        }
                                    }

                                }



                            }
                        }
                        catch
                        {

                        }
                        


                    }
                }
                else if(((eventinfo.keys.Contains(KeyCode.LeftControl) || eventinfo.keys.Contains(KeyCode.RightControl))
                && (eventinfo.keys.Contains(KeyCode.LeftAlt) || eventinfo.keys.Contains(KeyCode.RightAlt)) && eventinfo.keys.Contains(KeyCode.K))) {
                    // Ctrl (left or right) plus Alt plus K triggers CrashManager's test exception,
                    // but only outside the Unity editor.
                    if(!UnityEngine.Application.isEditor) {
                        CrashManager.ThrowExceptionTest();
                    }
                }
            }
        }

    }
    
#pragma warning restore 0649
}
