/*
 * Runs the image-crop editing mode for image items. A request builds an ItemImgCutData snapshot of
 * the image's geometry, and CreateCutInstance turns it into an ImageCutInstance, reusing the
 * manager's existing instance for that item when there is one. ImageCutManager then begins,
 * confirms or exits the cut, and ConfirmCut writes the result into the item's CutImageData as
 * base64 BinaryFormatter data. Several dictionaries keyed by item Id carry scale deltas, drag
 * offsets, rotations, pre-cut geometry and a history of confirmed cuts between sessions. Keyboard,
 * click, selection, save and action events mostly end in ConfirmCut or ExitImageCutting, and both
 * do nothing unless isImageCutMode is set. Init must run first to subscribe the handlers, and
 * Release undoes it.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.ItemCut;
using _3DPPT_IMAGE;
using SylaTec;
using BasicOperation;
using UnityEngine.UI;
using GalroRo;
using ND3DPPTCommon;
using PriviZo.InputEvent;
using Autofac;
using UndoRedo = PriviZo.UndoRedo;
using UndoRedoMultiOperations = SylaTec.UndoRedoOperations.UndoRedoMultiOperations;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
using GizmoKind = BasicOperation.GizmoKind;

namespace EltaTix
{
    using SylaTec;
    /// <summary>
    /// The Singleton flag is set on the registration attribute. All of the edit state below is
    /// keyed by item Id strings and covers every image this controller has touched until Release or
    /// file close prunes it.
    /// </summary>
    [RegisterAttribute(Singleton = true)]
    public class ImageCutEditController
    {
        /// <summary>
        /// Used by SaveCutData(ItemCutSaveData) to snap saved x/y offsets whose magnitude is below
        /// 1e-5 to exactly 0, so tiny float noise is not written out.
        /// </summary>
        public const float PRECISION = 0.00001f;
        /// <summary>
        /// Image items that have entered cutting, keyed by Data.Id and added in ItemCutInvoke.
        /// WriteCutDataToItem, OnStartRecordData, UpdateCutInstanceInfo and IsFileContainItem only
        /// act on items found here, so an item missing from this map gets no saved data and no undo
        /// record.
        /// </summary>
        Dictionary<string, ItemImageComp> dicCutInstance = new Dictionary<string, ItemImageComp>();
        /// <summary>
        /// Drag offset of a cut image accumulated since its last confirm.
        /// SaveImageLocalPosAfterDrag and CutImageForParse add to it, CreateCutInstance shifts
        /// ImgoriginLocalPosition by it, and a normal (non-undo) confirm removes the entry because
        /// the offset is then part of the saved data.
        /// </summary>
        public Dictionary<string, Vector3> dicAfaterDragCutImagePosDelta = new Dictionary<string, Vector3>();
        /// <summary>
        /// Last local euler rotation recorded for a cut image by reset, undo and redo handlers.
        /// RebackCutImageScaleSize reapplies it, but skips a zero vector.
        /// </summary>
        public Dictionary<string, Vector3> dicCutImageRotAngle = new Dictionary<string, Vector3>();
        /// <summary>
        /// Running size change of a cut image (later size minus earlier size) since its last
        /// confirm. The presence of a key sends CreateCutInstance into its scale branch, and a
        /// nonzero value triggers ScaleImageCutLogic. ConfirmCut removes the key unless it is
        /// called with isExit.
        /// </summary>
        public Dictionary<string, Vector2> dicImageScalePosDeta = new Dictionary<string, Vector2>();
        /// <summary>
        /// sizeDelta of a cut image captured in OnGameObjectsStartScale when a gizmo scale gesture
        /// begins.
        /// </summary>
        public Vector2 startPreScaleSize = Vector2.zero;
        /// <summary>
        /// Ordered record of image resize ratios (after / before). Redo and normal resizes append,
        /// undo removes the matching entry, and CalculateScaleArea folds every entry in order and
        /// then clears the list.
        /// </summary>
        public List<CutScaleValue> listScaleRatio = new List<CutScaleValue>();
        /// <summary>
        /// Pairs an item Id with one resize ratio. CalculateScaleArea reads only scaleRatio, so
        /// entries from any item are folded together.
        /// </summary>
        public struct CutScaleValue
        {
            public string itemId;
            public Vector2 scaleRatio;
        }
        /// <summary>
        /// Cut-shape size recorded per item by ScaleImageCutLogic, or seeded from parsed data in
        /// CutImageForParse. RebackCutImageScaleSize restores the image size from it on a non-exit
        /// revert, and ParseCutData exposes it as AfaterImageScaleSize, looked up by
        /// ImgoriginCutId.
        /// </summary>
        Dictionary<string, Vector2> diCutImageScaleSize = new Dictionary<string, Vector2>();
        /// <summary>
        /// Image local position taken before a scale-driven recut (ScaleImageCutLogic) or seeded
        /// from parsed data. ParseCutData exposes it as AfaterImageScaleLocalPos.
        /// </summary>
        Dictionary<string, Vector3> dicCutScaleImageOriPos = new Dictionary<string, Vector3>();
        /// <summary>
        /// Cut-frame local position stored after a scale-driven recut. A nonzero entry makes
        /// CreateCutInstance reuse it as LocalPos instead of rescaling again. ConfirmCut clears it
        /// when not exiting.
        /// </summary>
        Dictionary<string, Vector3> dicCutShapeLocalPos = new Dictionary<string, Vector3>();
        /// <summary>
        /// Image local position captured by SaveBeforeCutImageInfo just before a scale-correlated
        /// recut. RebackCutImageScaleSize puts it back on exit, and treats a zero vector as
        /// "nothing recorded".
        /// </summary>
        Dictionary<string, Vector3> _dicBeforeCutImagePos = new Dictionary<string, Vector3>();
        /// <summary>
        /// Image sizeDelta captured together with the position above. It is also restored only on
        /// exit and only when nonzero.
        /// </summary>
        Dictionary<string, Vector2> _dicBeforeCutImageSize = new Dictionary<string, Vector2>();

        /// <summary>
        /// Undo record for the current cut session. OnStartRecordData creates it and
        /// CreateCutInstance resets it to null. ConfirmCut closes it and pushes it only for
        /// CutOperateType.None, ExitImageCutting pushes it on a manual exit, and both then null it.
        /// </summary>
        private UndoRedoOperations.UndoRedoItemImageCut imageCutUndoRedoOperation;
        /// <summary>
        /// 图片裁剪:撤销联动功能
        /// </summary>
        public  bool isUndoItemCut = false;
		
		/// <summary>
		/// Raised after a successful ConfirmCut with the image item and a flag. The flag is true
		/// when the cut size is within 0.6 of the original width and height on both axes, that is,
		/// when the cut covers essentially the whole image.
		/// </summary>
		public System.Action<ItemImageComp,bool> OnImageCutCompleted = null;
		
		/// <summary>
        /// 图片裁剪:图片裁剪事件响应
        /// </summary>
        public System.Action<ItemImageComp,bool> OnImageCutUndo = null;

        /// <summary>
        /// Frame-resize undo record. OnGMouseDown opens it when a cut gizmo handle is pressed, and
        /// OnScaleControlOver closes it with the final frame transform, pushes it and nulls it.
        /// </summary>
        public UndoRedoOperations.UndoRedoItemCutFrameOperation imageCutFrameOpertion = null;
        /// <summary>
        /// Frame-add undo record created by OnStartRecordData unless it is called with
        /// isHaveCutFrame. SetShapeItemInfo closes and pushes it when isRedoCutFrame is true.
        /// </summary>
        UndoRedoOperations.UndoRedoCutFrameAdd imageCutFrameAddOperation = null;

        /// <summary>
        /// Per item, clones of each confirmed non-undo cut in order. The last element is the state
        /// that ExitImageCutting and RevertBeforeCutResult rebuild. FirstCutImage clears the list
        /// on a fresh first cut, and RevertIndexCutState selects entries by index.
        /// </summary>
        public Dictionary<string, List<ImageCutInstance>> cutInstanceRankLists = new Dictionary<string, List<ImageCutInstance>>();
        /// <summary>
        /// 标志是否退出剪裁编辑
        /// </summary>
        bool isExit = false;

        /// <summary>
        /// Set on the first Init and reset by Release, so listeners are registered once per
        /// Init/Release pair.
        /// </summary>
        bool isInit = false;

        /// <summary>
        /// True while a cut frame is being edited. ConfirmCut and ExitImageCutting return at once
        /// when it is false, and ItemCutInvoke with None confirms instead of starting a new cut
        /// when it is true. The revert paths toggle it around their internal calls for exactly
        /// these reasons.
        /// </summary>
        private bool isImageCutMode = false;

        /// <summary>
        /// 开始编辑时预裁剪尺寸大小
        /// </summary>
        private Vector2 preScalesize = Vector2.zero;
        /// <summary>
        /// 裁剪操作类型：None默认，Create首次裁剪，Undo裁剪撤销操作，Redo裁剪重做操作
        /// </summary>
        public enum CutOperateType
        {
            /// <summary>
            /// None is a user-started cut and is the only type whose undo record ConfirmCut pushes.
            /// Create restores saved or parsed cuts and skips FirstCutImage's initial record. Undo
            /// and ExitUndo skip the history append and the MarkInstanceID increment in ConfirmCut.
            /// Redo leaves image recovery and repositioning out of CreateCutInstance.
            /// </summary>
            None,//默认操作
            Create,//裁剪创建
            Undo,//撤销
            Redo,//重做
            ExitUndo//退出编辑时撤销操作
        }
        /// <summary>
        /// 是否显示弹窗
        /// </summary>
        private bool isShowAlertBox = false;

        /// <summary>
        /// While true, Esc does not exit editing and left clicks do not confirm, so the alert
        /// dialog can be answered without side effects.
        /// </summary>
        public bool IsShowAlertBox
        {
            get { return isShowAlertBox; }
            set { isShowAlertBox = value; }
        }

        /// <summary>
        /// Also set from outside this class. ConfirmCut and ExitImageCutting test the backing field
        /// before doing any work.
        /// </summary>
        public bool IsImageCutMode
        {
            get { return isImageCutMode; }
            set { isImageCutMode = value; }
        }

        /// <summary>
        /// Holds no setup. Subscriptions and module initialization happen in Init, which must be
        /// called before any event reaches this controller.
        /// </summary>
        public ImageCutEditController()
        {

        }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // A second Init without a Release in between does nothing, so no handler is registered
            // twice.
            if (!isInit)
            {
                isInit = true;
                // The selection handler is removed before it is added, so an earlier registration
                // is never doubled. When the container yields null, selection changes are simply
                // not tracked.
                var itemSelection = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
                if(itemSelection != null)
                {
                    itemSelection.onSelectedItemsChanged -= OnSelectedItemChanged;
                    itemSelection.onSelectedItemsChanged += OnSelectedItemChanged;                    
                }
                // The cut module is initialized before AddListener, so its events exist when the
                // handlers are attached.
                ItemCutModule.Instance.Initialize();//初始化
                AddListener();//监听
            }
        }
        /// <summary>
        /// 监听
        /// </summary>
        private void AddListener()
        {
            // Every registration here has a matching removal in Release. The FileManager events
            // are removed before being added, while the other registrations rely on Init's isInit
            // guard to run only once.
            ImageCutModuleEvent.OnSnapShotEvent.AddListener(OnSnapShot);//剪裁：拍摄快照事件
            ImageCutModuleEvent.OnShowAlertEvent.AddListener(OnShowAlertBox);//剪裁：提示语事件
            // The scale-start handler records startPreScaleSize, and the scale handler below
            // clamps the cut frame to the image or refits the shape of an already-cut image.
            OperationManager.Instance.RegisterCustomGizmoEventObjectsScaleStartListener(OnGameObjectsStartScale);//物体开始缩放
            OperationManager.Instance.RegisterCustomGizmoEventObjectsScaleListener(OnScalingShapeObject);//物体缩放
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Down, EMouseKey.Left, this.OnMouseLeftClickDown);//鼠标左键按下

            // The control-over handler closes the frame undo record opened by OnGMouseDown, and
            // the move-end handler folds an image drag into its saved cut data.
            OperationManager.Instance.RegisterCustomGizmoEventObjectsControlOverListener(OnScaleControlOver);//缩放结束
            OperationManager.Instance.RegisterCustomGizmoEventObjectsMoveEndListener(OnGizmoObjMoveEnd);//物体移动结束
            // Pressing a cut gizmo handle opens the frame-resize undo record.
            GizmoEventHandler.OnGMouseDown -= OnGMouseDown;//鼠标按下
            GizmoEventHandler.OnGMouseDown += OnGMouseDown;


            // Removing an item purges all state kept for it. Creating an item replays its saved
            // cut.
            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;//移除监听
            FileManager.Instance.OnItemRemoved += Instance_OnItemRemoved;//文件管理器：移除物体

            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;//添加监听
            FileManager.Instance.OnItemCreated += Instance_OnItemCreated;//文件管理器：添加物体

            // Adding an animation action, saving the file, or starting to close it commits or
            // exits the pending cut first.
            FileManager.Instance.OnActionAdded -= Instance_OnActionAdd;
            FileManager.Instance.OnActionAdded += Instance_OnActionAdd;//文件管理器：添加动作

            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;
            FileManager.Instance.OnFileSaveStart += Instance_OnFileSaveStart;//文件管理器：页面保存

            FileManager.Instance.OnFileCloseStart -= OnFileCloseStart;
            FileManager.Instance.OnFileCloseStart += OnFileCloseStart;//文件管理器：文件关闭开始

            // Undo and redo of item resizes are mirrored onto the cut shape of already-cut images.
            UndoRedo.UndoRedoManager.Instance.OnRedoCompeleted += Instance_OnRedoCompeleted;//撤销重做管理器：重做完成
            UndoRedo.UndoRedoManager.Instance.OnUndoCompeleted += Instance_OnUndoCompeleted;//撤销重做管理器：撤销完成

            // After an element reset, the cut shape is refitted and the size or position change is
            // recorded.
            ResetItemManager.Instance.OnResetItemCompleted += Instance_OnResetItemCompleted;//元素重置

            // Routes Esc, Return and the save shortcut to exit or confirm.
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(OnKeyboardEventListener);//键盘输入控制器
        }
        private void Instance_OnUndoCompeleted(object sender, UndoRedo.UndoEventArgs e)
        {
            // Only UndoRedoItemModify entries nested inside an UndoRedoMultiOperations are
            // handled. A modify operation at the top level is skipped.
            if (e != null && e.Operations != null && e.Operations.Count > 0)
            {
                foreach (var op in e.Operations)
                {
                    if (op != null && op is UndoRedoMultiOperations)
                    {
                        if ((op as UndoRedoMultiOperations).Operations !=null && (op as UndoRedoMultiOperations).Operations.Count > 0)
                        {
                            foreach (var ops in (op as UndoRedoMultiOperations).Operations)
                            {
                                if (ops is UndoRedoItemModify)
                                {
                                    var undoRedoOp = ops as UndoRedoItemModify;
                                    // After undo the item is back at its Old size, so "before" is
                                    // New, "after" is Old, the position delta is Old minus New,
                                    // and isUndo is true. Example: undoing a 200x100 to 400x200
                                    // resize gives a ratio before/after of 2, which matches and
                                    // removes the entry of 2 that the original resize appended.
                                    RefreshShapeSize(undoRedoOp.ItemInstance, new Vector2(undoRedoOp.NewWidth, undoRedoOp.NewHeight),
                                        new Vector2(undoRedoOp.OldWidth, undoRedoOp.OldHeight),
                                        undoRedoOp.OldLocalPosition - undoRedoOp.NewLocalPosition, undoRedoOp.OldLocalRotation,true);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 元素重置完成
        /// </summary>
        /// <param name="e"></param>
        private void Instance_OnResetItemCompleted(List<ResetItemCompletedArgs> e)
        {
            // For each reset image that has saved cut data, the shape is refitted to the image.
            // The size change is then recorded, or the position change if the size did not change,
            // so the next CreateCutInstance can replay it.
            if (e != null && e.Count > 0)
            {
                foreach (var data in e)
                {
                    if (data.Item is ItemImageComp)
                    {
                        ItemImageComp Item = data.Item as ItemImageComp;
                        ItemDataImage imageData = Item.itemDataImage as ItemDataImage;
                        // Images without saved cut data have no cut shape or cut state to adjust.
                        if (!string.IsNullOrEmpty(imageData.CutImageData))
                        {
                            // Centers the Shape2D child on the image and gives it the image's
                            // current size.
                            ReviseCutShapeSize(Item);//修正裁剪形状

                            string imgageCutId = imageData.Id;
                            Vector2 afterImageSize = data.Size;
                            var currentImageSize = (Item.transformModel as RectTransform).sizeDelta;
                            // The delta is current size minus data.Size. Example: current 300x200
                            // and data.Size 200x200 give (100, 0).
                            Vector2 imageSizeDelta = new Vector2((currentImageSize - afterImageSize).x, (currentImageSize - afterImageSize).y);
                            // A zero size change means the reset only moved the image. The move is
                            // written into the saved AfaterDragPosDelta and the drag dictionary
                            // instead.
                            if (imageSizeDelta == Vector2.zero)
                            {
                                Vector3 oldPos = data.OriginLocalPosition;
                                Vector3 newPos = Item.transformModel.localPosition;
                                Vector3 imageLocalPosDelta = newPos - oldPos;

                                SaveImageLocalPosAfterDrag(imageData, imageLocalPosDelta);
                            }

                            // Accumulates, so several resizes between two confirms add up.
                            // Example: (100, 0) then (-20, 10) stores (80, 10).
                            if (dicImageScalePosDeta.ContainsKey(imgageCutId))
                            {
                                dicImageScalePosDeta[imgageCutId] += imageSizeDelta;
                            }
                            else
                            {
                                dicImageScalePosDeta.Add(imgageCutId, imageSizeDelta);
                            }

                            // Rotation is overwritten, not accumulated. Only the latest
                            // orientation matters to RebackCutImageScaleSize.
                            if (dicCutImageRotAngle.ContainsKey(imgageCutId))
                            {
                                dicCutImageRotAngle[imgageCutId] = Item.transformModel.localRotation.eulerAngles;
                            }
                            else
                            {
                                dicCutImageRotAngle.Add(imgageCutId, Item.transformModel.localRotation.eulerAngles);
                            }
                        }
                    }
                }
            }
        }

        private void Instance_OnRedoCompeleted(object sender, UndoRedo.RedoEventArgs e)
        {
            // Mirror of the undo handler. After redo the item is at its New size, so "before" is
            // Old, "after" is New, the position delta is New minus Old, and isUndo is false, which
            // appends the ratio after/before to listScaleRatio.
            foreach (var op in e.Operations)
            {
                if(op != null && op is UndoRedoMultiOperations)
                {
                    if((op as UndoRedoMultiOperations).Operations !=null && (op as UndoRedoMultiOperations).Operations.Count > 0)
                    {
                        foreach (var ops in (op as UndoRedoMultiOperations).Operations)
                        {
                            if (ops is UndoRedoItemModify)
                            {
                                var undoRedoOp = ops as UndoRedoItemModify;
                                // Redo passes NewLocalRotation, so the stored rotation follows the
                                // redone state.
                                RefreshShapeSize(undoRedoOp.ItemInstance, new Vector2(undoRedoOp.OldWidth, undoRedoOp.OldHeight),
                                    new Vector2(undoRedoOp.NewWidth, undoRedoOp.NewHeight),
                                    undoRedoOp.NewLocalPosition - undoRedoOp.OldLocalPosition, undoRedoOp.NewLocalRotation,false);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void Release()
        {
            // Resetting isInit first lets a later Init register everything again.
            isInit = false;

            // Unsubscribes each handler that Init and AddListener attached, in the same groups.
            ImageCutModuleEvent.OnSnapShotEvent.RemoveListener(OnSnapShot);//剪裁：拍摄快照事件
            ImageCutModuleEvent.OnShowAlertEvent.RemoveListener(OnShowAlertBox);//剪裁：提示语事件
            GizmoEventHandler.OnGMouseDown -= OnGMouseDown;//鼠标按下
            OperationManager.Instance.RemoveCustomGizmoEventObjectsScaleStartListener(OnGameObjectsStartScale);
            OperationManager.Instance.RemoveCustomGizmoEventObjectsScaleListener(OnScalingShapeObject);//物体缩放
            OperationManager.Instance.RemoveCustomGizmoEventObjectsControlOverListener(OnScaleControlOver);//缩放控制器
            OperationManager.Instance.RemoveCustomGizmoEventObjectsMoveEndListener(OnGizmoObjMoveEnd);//物体移动结束
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Down, EMouseKey.Left, this.OnMouseLeftClickDown);//鼠标左键按下

            FileManager.Instance.OnItemRemoved -= Instance_OnItemRemoved;//移除监听
            FileManager.Instance.OnItemCreated -= Instance_OnItemCreated;//添加监听
            FileManager.Instance.OnActionAdded -= Instance_OnActionAdd;
            FileManager.Instance.OnFileSaveStart -= Instance_OnFileSaveStart;//文件管理器：页面保存
            FileManager.Instance.OnFileCloseStart -= OnFileCloseStart;//文件管理器：文件关闭开始

            UndoRedo.UndoRedoManager.Instance.OnRedoCompeleted -= Instance_OnRedoCompeleted;//撤销重做管理器：重做完成
            UndoRedo.UndoRedoManager.Instance.OnUndoCompeleted -= Instance_OnUndoCompeleted;//撤销重做管理器：撤销完成

            ResetItemManager.Instance.OnResetItemCompleted -= Instance_OnResetItemCompleted;//元素重置

            // The selection handler is removed only when the container resolves an ItemSelection.
            var itemSelection = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>();
            if (itemSelection != null)
            {
                itemSelection.onSelectedItemsChanged -= OnSelectedItemChanged;//监听:选择物体
            }

            // Drops the per-item dictionaries and the cut history. listScaleRatio and
            // startPreScaleSize are not reset here.
            dicCutInstance.Clear();
            dicImageScalePosDeta.Clear();
            diCutImageScaleSize.Clear();
            dicCutScaleImageOriPos.Clear();
            dicCutShapeLocalPos.Clear();
            dicAfaterDragCutImagePosDelta.Clear();
            dicCutImageRotAngle.Clear();
            _dicBeforeCutImagePos.Clear();
            _dicBeforeCutImageSize.Clear();
            cutInstanceRankLists.Clear();
            // The cut module is released after this controller has stopped listening to its
            // events.
            ItemCutModule.Instance.Release();
        }

        private void OnSnapShot(string itemID)
        {
            // An empty or null Id cannot match a cut item, so no snapshot is taken.
            if (string.IsNullOrEmpty(itemID) || itemID == string.Empty)
                return;

            // The loop only acts as a non-empty check. The body tests itemID directly and breaks
            // after the first snapshot, so at most one page is snapshotted per call.
            if (dicCutInstance != null && dicCutInstance.Count > 0)
            {
                foreach (var kv in dicCutInstance)
                {
                    // Only items that went through ItemCutInvoke are known here. Snapshot events
                    // for other items are ignored.
                    if (dicCutInstance.ContainsKey(itemID))
                    {
                         if (FileManager.Instance.CurrentFile != null)
                        {
                            var page = FileManager.Instance.CurrentFile.GetPageByItem(dicCutInstance[itemID]);
                            SylaTec.SnapshotHelper.SnapshotPage(page);
                        }
                        break;
                    }
                }
            }
        }

        private void OnShowAlertBox(string itemId, bool isInitImage)
        {
            // Raised while the dialog is open, so Esc and UI clicks cannot exit or confirm behind
            // it. All three callbacks lower it again.
            isShowAlertBox = true;
            DlgAlertBox.Show(DlgAlertBox.AlertType.Yes,
                MultiLanguageDef.COMMON_NOTIFY,
                string.Format(MultiLanguageDef.COMMON_PHOTOCUT_SIZEMINIZESINGLEIMAGE),
                () =>
                {
                    isShowAlertBox = false;
                    // Only the confirming callback, and only for an initial-image alert, rolls the
                    // item back to its last confirmed cut. The other two callbacks just close the
                    // dialog.
                    if (isInitImage)
                    {
                        RevertBeforeCutResult(itemId);
                    }
                },
                () =>
                {
                    isShowAlertBox = false;
                },
                () =>
                {
                    isShowAlertBox = false;
                });
        }
        /// <summary>
        /// 还原编辑前裁剪状态
        /// </summary>
        /// <param name="itemId"></param>
        public void RevertBeforeCutResult(string itemId)
        {
            // Without any history there is no earlier confirmed cut to restore.
            if (cutInstanceRankLists.Count <= 0)
                return;

            // The item must be both registered and present in the history. Otherwise the call does
            // nothing.
            if (dicCutInstance.ContainsKey(itemId) && cutInstanceRankLists.ContainsKey(itemId))
            {
                List<ImageCutInstance> temImageCutInstanceList = cutInstanceRankLists[itemId];
                if (temImageCutInstanceList.Count > 0)
                {
                    // Works on a clone of the newest history entry, so rebuilding the cut does not
                    // alter the stored entry.
                    ImageCutInstance preImageCutInstance = temImageCutInstanceList[temImageCutInstanceList.Count - 1].Clone();
                    if (preImageCutInstance.CutData != null)
                    {
                        // Mode is forced off so ItemCutInvoke starts a cut instead of confirming a
                        // pending one. It is forced back on just before ConfirmCut, which returns
                        // at once otherwise, and turned off again afterwards.
                        isImageCutMode = false;
                        preImageCutInstance.RebackOriImageSize();
                        ItemCutInvoke(preImageCutInstance.CutData, dicCutInstance[itemId], CutOperateType.ExitUndo);

                        // Confirming as ExitUndo with isExit true keeps the history unchanged and
                        // lets WriteCutDataToItem reconcile scale data with what was already
                        // saved.
                        isImageCutMode = true;
                        ConfirmCut(CutOperateType.ExitUndo, false, true);
                        isImageCutMode = false;
                        // Ensures the image root has an enabled BoxCollider again once editing is
                        // over.
                        SetImageBoxColliderState(preImageCutInstance.CutData.TransModel, true);
                    }
                    // Places the Shape2D child into the non-editing state without adding gizmos.
                    // The default isRedoCutFrame also pushes any pending frame-add record.
                    if (dicCutInstance[itemId] != null)
                    {
                        SetShapeItemInfo(dicCutInstance[itemId], false);
                    }

                    // With isExit true, the image's size and position come back from the pre-cut
                    // snapshots, and its stored rotation is reapplied.
                    RebackCutImageScaleSize(preImageCutInstance, true);
                    isExit = false;
                }
            }

        }
        /// <summary>
        /// 撤销、重做快捷键操作
        /// </summary>
        /// <param name="eventinfo"></param>
        private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                // Checks run as an else-if chain, so a single event causes at most one action. Esc
                // is ignored while the alert box is open, and Return and the save shortcut both
                // commit.
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Esc, eventinfo) && !isShowAlertBox)
                {
                    ExitImageCutting(null);//退出编辑
                }//ESC退出编辑
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Return, eventinfo))
                {
                    ConfirmCut();//提交
                }//ENTER提交
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.SaveFile, eventinfo))
                {
                    ConfirmCut();//提交
                }//保存
            }
        }
        /// <summary>
        /// 文件管理器：添加物体事件，还原已保存的裁剪
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnItemCreated(object sender, ItemCreatedEventArgs e)
        {
            // Replays saved cuts on images created from file data. The saved data is decoded, the
            // image is put back to its uncut geometry, and the cut is rebuilt and confirmed with
            // Create so no undo step is recorded.
            if (e.Items != null && e.Items.Count > 0)
            {
                for (int i = 0; i < e.Items.Count; i++)
                {
                    var itemi = e.Items[i];
                    try
                    {
                        if (itemi is ItemImageComp)
                        {
                            ItemImageComp itemImage = itemi as ItemImageComp;
                            // Returns null when there is no saved cut data or it cannot be
                            // decoded, and such items are skipped.
                            ItemImgCutData cutData = GetCutDataFromItem(itemImage);
                            if (cutData != null)
                            {
                                // The uncut size, position and rotation must be in place first,
                                // because the replayed cut is measured against them.
                                SetOriImageInfo(itemImage, cutData);
                                // A failed replay is only logged, and the image keeps the uncut
                                // geometry that SetOriImageInfo just gave it.
                                if (!CutImageForParse(itemImage, cutData, CutOperateType.Create))
                                {
                                    Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:Instance_OnItemCreated info: The operate of Cutting parse image Fail, itemID:" + itemImage.Data.Id);
                                }
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Each item has its own try block, so one bad item does not stop the
                        // others from being restored.
                        LogHelper.LogError(ex, "");
                    }
                }
                // The page is snapshotted once after all items, whether or not any cut was
                // restored.
                SylaTec.SnapshotHelper.SnapshotPage(e.Page);
            }
        }
        /// <summary>
        /// 文件管理器：添加动作事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnActionAdd(object sender, ActionAddEventArgs e)
        {
            // Commits the pending cut. ConfirmCut does nothing outside cut mode.
            ConfirmCut();
        }
        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        /// <param name="eventinfo"></param>
        private void OnMouseLeftClickDown(MouseManager.ResonseInfo eventinfo)
        {
            // Only clicks that hit an object, and only while no alert is open, are considered.
            if (eventinfo.objTarget != null && !isShowAlertBox)
            {
                // Clicks on UI-layer objects commit the cut. Clicks in the scene are left to the
                // gizmo and selection handlers.
                if (eventinfo.objTarget.layer == LayerId.UI)
                {
                    Transform parentTrans = eventinfo.objTarget.transform.parent;
                    if (parentTrans != null)
                    {
                        // Clicks on the undo, redo and crop buttons must not commit the cut, or
                        // these buttons could not act on the pending edit. Any parent name
                        // containing "ImageCut" also matches the longer button names.
                        if (parentTrans.name.Contains("BtnUndo")
                            || parentTrans.name.Contains("BtnRedo")
                            || parentTrans.name.Contains("BtnMoreImageCut")
                            || parentTrans.name.Contains("ImageCut")
                            || parentTrans.name.Contains("BtnImageCut"))
                        {
                            return;
                        }
                    }
                    // Any other UI click commits the current cut.
                    ConfirmCut();
                }
            }
        }
        /// <summary>
        /// 鼠标按下裁剪框手柄：开始记录裁剪框
        /// </summary>
        /// <param name="eventInfo"></param>
        private void OnGMouseDown(GizmoEventInfo eventInfo)
        {
            // Only scale handles that belong to the crop gizmo open a frame record. Ordinary item
            // gizmos are ignored.
            if (eventInfo.gizmoKind == GizmoKind.Scale)
            {
                GameObject gizmoRoot = eventInfo.currentGizmo.transform.parent.gameObject;
                // The handle's parent object carries the crop gizmo's name, which SetShapeItemInfo
                // installs through the custom handle prefab.
                if (gizmoRoot.name.Contains("ImageCutGizmoHandles"))
                {
                    // Without an active cut instance there is no frame to record.
                    ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;
                    if (cutInstance != null)
                    {
                        Transform shapeTrans = cutInstance.CutShape.Root.transform;
                        if (shapeTrans != null)
                        {
                            // The record captures the frame's RectTransform at press time.
                            // OnScaleControlOver supplies the end state.
                            imageCutFrameOpertion = new UndoRedoOperations.UndoRedoItemCutFrameOperation(shapeTrans as RectTransform);
                            // Frame size at press time, kept alongside the record.
                            preScalesize = (shapeTrans as RectTransform).sizeDelta;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 缩放结束：提交裁剪框记录
        /// </summary>
        /// <param name="gizmoKind"></param>
        /// <param name="operateDirection"></param>
        /// <param name="objs"></param>
        private void OnScaleControlOver(GizmoKind gizmoKind, GizmoOperateDirection operateDirection, List<GameObject> objs)
        {
            // Handles only scale gestures. Each scaled object is resolved to an item directly, or
            // through the MouseEventHandler found in its parents.
            if (gizmoKind == GizmoKind.Scale)
            {
                foreach (var obj in objs)
                {
                    BaseInstance item = FileManager.Instance.GetItem(obj);
                    if (item == null)
                    {
                        // Objects such as the cut frame are children of the item, so the item is
                        // looked up through the handler's game object.
                        BasicOperation.MouseEventHandler handler = obj.GetComponentInParent<BasicOperation.MouseEventHandler>();
                        if (handler != null)
                        {
                            item = FileManager.Instance.GetItem(handler.gameObject);
                        }
                    }
                    if (item != null)
                    {
                        try
                        {
                            if (obj != null)
                            {
                                ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;
                                if (cutInstance != null)
                                {
                                    // The record is pushed once and then nulled, so a gesture that
                                    // scaled several objects still adds a single undo step.
                                    if (imageCutFrameOpertion != null)
                                    {
                                        // Closes the record with the transform of the object that
                                        // was actually scaled.
                                        imageCutFrameOpertion.EndRecord(obj.transform as RectTransform);
                                        UndoRedo.UndoRedoManager.Instance.AddOperation(imageCutFrameOpertion);
                                        imageCutFrameOpertion = null;
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Debug.LogError(string.Concat("## CS:ImageCutEditController Func:OnScaleControlOver Info:", ex));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 物体移动结束
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="preLocation"></param>
        /// <param name="afterLocation"></param>
        private void OnGizmoObjMoveEnd(GameObject obj, Vector3 preLocation, Vector3 afterLocation)
        {
            // A cut image that was moved has the move added to its saved drag offset, so a later
            // recut rebuilds at the new place.
            if (obj != null)
            {
                BaseInstance item = FileManager.Instance.GetItem(obj);
                if (item != null && item is ItemImageComp)
                {
                    ItemImageComp imageComp = item as ItemImageComp;
                    ItemDataImage imageData = imageComp.itemDataImage as ItemDataImage;
                    // Only images that carry saved cut data are tracked. Other images move without
                    // touching this state.
                    if (imageData != null && imageData.CutImageData != string.Empty)
                    {
                        // Example: preLocation (10, 0, 0) and afterLocation (25, -5, 0) give a
                        // delta of (15, -5, 0).
                        Vector3 dragDelta = afterLocation - preLocation;
                        SaveImageLocalPosAfterDrag(imageData, dragDelta);
                    }
                }
            }
        }
        /// <summary>
        /// 缩放前：计算裁剪框最小尺寸
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dragDirection"></param>
        /// <returns></returns>
        private PrevScaleInfo OnPrevScalingObject(GameObject obj, GizmoOperateDirection dragDirection)
        {
            // Returns a default PrevScaleInfo when obj is null or no cut is active, which applies
            // no minimum size.
            PrevScaleInfo scaleInfo = default(PrevScaleInfo);
            if (obj == null)
                return scaleInfo;

            Transform objTrans = obj.transform;
            ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;
            if (cutInstance != null && objTrans != null)
            {
                Vector2 minSize = Vector2.zero;
                // The base minimum is 30 screen pixels converted into the units of the frame's
                // parent.
                cutInstance.cutLimitWidth = CaculateMiniSize(objTrans.parent, 30f);
                // Proportional cuts get a minimum with the cut's aspect ratio. Free and shape cuts
                // get a square minimum.
                if (cutInstance.CutData.CutMode == ImageCutMode.InProportion)
                {
                    CutProportionType proportion = cutInstance.CutData.CutProportion;
                    // For 16:9 the shorter side gets a 36 pixel base. Example: a limit of 20 gives
                    // a minimum size of (35.6, 20).
                    if (proportion == CutProportionType.InSixteenByNine)
                    {
                        cutInstance.cutLimitWidth = CaculateMiniSize(objTrans.parent, 36f);
                        minSize = new Vector2(cutInstance.cutLimitWidth * 16f / 9f, cutInstance.cutLimitWidth);
                    }
                    // Original-image proportion uses a square minimum too. A proportional cut
                    // whose proportion is None keeps a zero minimum.
                    if (proportion == CutProportionType.InOneByOne || proportion == CutProportionType.InOriginImage)
                    {
                        minSize = new Vector2(cutInstance.cutLimitWidth, cutInstance.cutLimitWidth);
                    }
                    if (proportion == CutProportionType.InFourByThree)
                    {
                        minSize = new Vector2(cutInstance.cutLimitWidth * 4f / 3f, cutInstance.cutLimitWidth);
                    }
                }
                else
                {
                    // Example: a limit of 15 gives a minimum of (15, 15).
                    minSize = new Vector2(cutInstance.cutLimitWidth, cutInstance.cutLimitWidth);
                }
                // Flipping is forbidden, so dragging a handle past the opposite edge cannot invert
                // the frame.
                scaleInfo.isForbiddenFlip = true;
                scaleInfo.minSize = minSize;
            }
            return scaleInfo;
        }
        /// <summary>
        /// 物体开始缩放
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        /// <param name="dragDirection"></param>
        private void OnGameObjectsStartScale(GameObject obj, Vector3 prevScale, Vector3 afterScale, GizmoOperateDirection dragDirection)
        {
            if (obj != null)
            {
                // Only cut images record a start size. Other scaled objects are ignored.
                BaseInstance item = FileManager.Instance.GetItem(obj);
                if (item is ItemImageComp)
                {
                    ItemImageComp imageComp = item as ItemImageComp;
                    ItemDataImage imageData = imageComp.itemDataImage as ItemDataImage;
                    // Images without saved cut data have no cut shape, so their start size is not
                    // needed.
                    if (imageData != null && imageData.CutImageData != string.Empty)
                    {
                        RectTransform objRectTrans = obj.transform as RectTransform;
                        // Captured before any scaling step changes the RectTransform.
                        startPreScaleSize = new Vector2(objRectTrans.sizeDelta.x, objRectTrans.sizeDelta.y);
                    }
                }
            }
        }
        /// <summary>
        /// 物体缩放：裁剪框缩放或已裁剪图片缩放
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="prevScale"></param>
        /// <param name="afterScale"></param>
        /// <param name="dragDirection"></param>
        private void OnScalingShapeObject(GameObject obj, Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection dragDirection)
        {
            try
            {
                // While a cut is active, the scaled object is the cut frame. Otherwise it may be
                // an already-cut image whose shape must follow its new size.
                if (obj != null)
                {
                    ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;
                    Rect cutArea = Rect.zero;
                    // The frame is clipped to the image, held at its minimum size, applied, and
                    // then clamped inside the image. This order matters because each step works on
                    // the previous step's result.
                    if (cutInstance != null)
                    {
                        if (obj.transform.parent != null)
                        {
                            RectTransform selectObjTrans = obj.transform as RectTransform;
                            if (cutInstance.CutData != null)
                            {
                                // The bounds come from the image's recorded original size, not
                                // from its current RectTransform.
                                Vector2 parentSize = cutInstance.CutData.ImgOriSizeData;
                                // Clips the frame to the image edges on the dragged sides and
                                // keeps any fixed proportion.
                                cutArea = GetCutArea(parentSize, selectObjTrans, cutInstance.CutData, afterScale, dragDirection);
                                // Holds the frame at its previous size when it would shrink below
                                // the minimum.
                                AdjustCutFrameSize(selectObjTrans, prevScale, ref cutArea, dragDirection);
                                // Writes the resulting centre and size to the frame. A Rect.zero
                                // result leaves it unchanged.
                                RefreshShapeSize(selectObjTrans, cutArea);
                                // Pulls the frame centre back so that the whole frame stays inside
                                // the image.
                                AdjustShapeLocalPos(obj.transform);
                            }
                        }
                    }
                    else
                    {
                        // No cut is active, so the object may be a cut image being resized. Its
                        // Shape2D child is refitted to the image.
                        BaseInstance item = FileManager.Instance.GetItem(obj);
                        if (item is ItemImageComp)
                        {
                            ItemImageComp imageComp = item as ItemImageComp;
                            ItemDataImage imageData = imageComp.itemDataImage as ItemDataImage;
                            if (imageData != null && imageData.CutImageData != string.Empty)
                            {
                                RectTransform imageTrans = obj.transform as RectTransform;
                                if (imageTrans != null)
                                {
                                    // Only a direct child named with the image's own Id is
                                    // searched here, unlike the deep search with a fallback used
                                    // elsewhere.
                                    Transform tShapeObj = imageTrans.Find("Shape2D=" + imageData.Id);
                                    if (tShapeObj != null)
                                    {
                                        RectTransform shapeTrans = tShapeObj as RectTransform;
                                        if (shapeTrans != null)
                                        {
                                            // cutArea keeps x and y at zero, so the shape is
                                            // centred on the image while taking the image's full
                                            // size.
                                            cutArea.width = imageTrans.sizeDelta.x;
                                            cutArea.height = imageTrans.sizeDelta.y;
                                            RefreshShapeSize(shapeTrans, cutArea);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Concat("## CS:ImageCutEditController Func:OnScalingShapeObject Info:", ex));
            }
        }
        /// <summary>
        /// 文件管理器：文件保存开始事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnFileSaveStart(object sender, FileSaveStartEventArgs e)
        {
            // Commits the pending cut before saving, so the saved file contains it.
            ConfirmCut();
        }
        /// <summary>
        /// 文件管理器：文件关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFileCloseStart(object sender, FileCloseEventArgs e)
        {
            // Editing is exited first, so the active cut is rolled back or recorded before its
            // state is dropped below.
            ExitImageCutting(null);

            // Keys are copied into a list before removal, because removing entries while
            // enumerating a dictionary's keys would throw.
            List<string> allKeys = new List<string>(cutInstanceRankLists.Keys);

            for (int i = 0; i < allKeys.Count; i++)
            {
                // IsFileContainItem looks items up in dicCutInstance, so every other map is pruned
                // before dicCutInstance itself is pruned last.
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    cutInstanceRankLists.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(dicImageScalePosDeta.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    dicImageScalePosDeta.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(diCutImageScaleSize.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    diCutImageScaleSize.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(dicCutScaleImageOriPos.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    dicCutScaleImageOriPos.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(dicCutShapeLocalPos.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    dicCutShapeLocalPos.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(dicAfaterDragCutImagePosDelta.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    dicAfaterDragCutImagePosDelta.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(dicCutImageRotAngle.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    dicCutImageRotAngle.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(_dicBeforeCutImagePos.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    _dicBeforeCutImagePos.Remove(allKeys[i]);
                }
            }

            allKeys = new List<string>(_dicBeforeCutImageSize.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                if (IsFileContainItem(e.File, allKeys[i]))
                {
                    _dicBeforeCutImageSize.Remove(allKeys[i]);
                }
            }

            // dicCutInstance is pruned last, and the matching instance is also removed from
            // ImageCutManager.
            allKeys = new List<string>(dicCutInstance.Keys);
            for (int i = 0; i < allKeys.Count; i++)
            {
                var removeItem = dicCutInstance[allKeys[i]];
                var page = e.File.GetPageByItem(removeItem);
                if (page != null)
                {
                    // Only items that are still on a page of the closing file are removed.
                    if (GalroRo.FileManager.Instance.ContainItem(page, removeItem))
                    {
                        dicCutInstance.Remove(allKeys[i]);
                        ImageCutManager.Instance.RemoveCutInstance(allKeys[i]);
                    }
                }
            }
        }
        /// <summary>
        /// 选中物体完成
        /// </summary>
        /// <returns></returns>
        public static List<ItemImageComp> GetSelectItemList()
        {
            // Returns null rather than an empty list when nothing in the selection is an image.
            List<PriviZo.DataProvider.BaseData.BaseInstance> selectItems = Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().GetSelectedItems();
            List<ItemImageComp> originItems = new List<ItemImageComp>();
            if (selectItems != null && selectItems.Count > 0)
            {
                foreach (var itemi in selectItems)
                {
                    if (itemi is ItemImageComp)
                    {
                         ItemImageComp item = itemi as ItemImageComp;
                        # region 获取物体
                        if (item != null)
                        {
                            originItems.Add(item);
                        }
                        #endregion
                    }
                }
            }
            // Callers must test for null, because an empty result is never returned.
            if (originItems.Count == 0)
            {
                return null;
            }
            else
            {
                return originItems;
            }
        }

        private void OnSelectedItemChanged(System.Collections.Generic.List<PriviZo.DataProvider.BaseData.BaseInstance> obj)
        {
            // Reacts only while cutting is active and a cut instance exists.
            if(ImageCutManager.Instance.CurentCutInstance != null 
                && isImageCutMode)
            {
                // A cleared selection commits the cut.
                if(obj == null)
                {
                    ConfirmCut();
                }
                else
                {
                    // Selecting any item other than the one being cut commits the cut. An empty
                    // list commits nothing.
                    foreach (var i in obj)
                    {
                        if (i.Data.Id != ImageCutManager.Instance.CurentCutInstance.CutData.ItemId)
                        {
                            ConfirmCut();
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 移除物体事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instance_OnItemRemoved(object sender, ItemRemoveEventArgs e)
        {
            if (FileManager.Instance.CurrentFile != null)
            {
                // Removals from files other than the current one are ignored.
                if (e.File == FileManager.Instance.CurrentFile)
                {
                    if (e.Items != null)
                    {
                        foreach (var itemi in e.Items)
                        {
                            if (itemi is ItemImageComp)
                            {
                                // The manager forgets the removed item's cut instance before
                                // editing is exited.
                                ImageCutManager.Instance.RemoveCutInstance(itemi.Data.Id);

                                var curCutInstance = ImageCutManager.Instance.CurentCutInstance;
                                if (curCutInstance != null)
                                {
                                    // Whatever instance is being cut is exited, even if it belongs
                                    // to another removed or remaining image.
                                    ExitImageCutting(curCutInstance);
                                }
                                // Forced off so later events do not act on a cut that has just
                                // been torn down.
                                isImageCutMode = false;
                                if (dicCutInstance.ContainsKey(itemi.Data.Id))
                                {
                                    dicCutInstance.Remove(itemi.Data.Id);
                                }
                                if (dicImageScalePosDeta.ContainsKey(itemi.Data.Id))
                                {
                                    dicImageScalePosDeta.Remove(itemi.Data.Id);
                                }
                                if (diCutImageScaleSize.ContainsKey(itemi.Data.Id))
                                {
                                    diCutImageScaleSize.Remove(itemi.Data.Id);
                                }
                                if (dicCutScaleImageOriPos.ContainsKey(itemi.Data.Id))
                                {
                                    dicCutScaleImageOriPos.Remove(itemi.Data.Id);
                                }
                                if (dicCutShapeLocalPos.ContainsKey(itemi.Data.Id))
                                {
                                    dicCutShapeLocalPos.Remove(itemi.Data.Id);
                                }
                                if (dicAfaterDragCutImagePosDelta.ContainsKey(itemi.Data.Id))
                                {
                                    dicAfaterDragCutImagePosDelta.Remove(itemi.Data.Id);
                                }
                                if (dicCutImageRotAngle.ContainsKey(itemi.Data.Id))
                                {
                                    dicCutImageRotAngle.Remove(itemi.Data.Id);
                                }
                                if (_dicBeforeCutImagePos.ContainsKey(itemi.Data.Id))
                                {
                                    _dicBeforeCutImagePos.Remove(itemi.Data.Id);
                                }
                                if (_dicBeforeCutImageSize.ContainsKey(itemi.Data.Id))
                                {
                                    _dicBeforeCutImageSize.Remove(itemi.Data.Id);
                                }
                                if (cutInstanceRankLists.ContainsKey(itemi.Data.Id))
                                {
                                    cutInstanceRankLists.Remove(itemi.Data.Id);
                                }

                                // Walks backwards so removing an entry does not skip the one after
                                // it. Every ratio entry tagged with this Id is dropped.
                                if (listScaleRatio != null && listScaleRatio.Count > 0)
                                {
                                    for (int i = listScaleRatio.Count - 1; i >= 0; i--)
                                    {
                                        if (listScaleRatio[i].itemId == itemi.Data.Id)
                                        {
                                            listScaleRatio.Remove(listScaleRatio[i]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 图片剪裁响应
        /// </summary>
        /// <param name="imgItem"></param>
        /// <param name="shapeType"></param>
        /// <returns></returns>
        public bool ImageCutFunc(ItemImageComp imgItem, ImageCutMode cutMode = ImageCutMode.None, CutProportionType pType = CutProportionType.None, CutShapeBasicType shapeType = CutShapeBasicType.ellipse)
        {
            // Returns false for a null item, for ImageCutMode.None, and for a proportional cut
            // without a proportion. Otherwise it returns whether a cut instance was started.
            bool result = false;
            if (imgItem == null)
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ImageCutFunc info:imgItem is null ");
                return result;
            }

            // Each mode builds its own ItemImgCutData and passes it to ItemCutInvoke with
            // CutOperateType.None.
            switch (cutMode)
            {
                case ImageCutMode.Free:
                    result = ImageCutFreeFunc(imgItem);
                    break;
                case ImageCutMode.InProportion:
                    result = RaitoImageCut(imgItem, pType);
                    break;
                case ImageCutMode.ByShape:
                    result = CutForShape(imgItem, shapeType);
                    break;
            }
            return result;
        }
        /// <summary>
        /// 自由剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <returns></returns>
        public bool ImageCutFreeFunc(ItemImageComp imgItem)
        {
            bool result = false;
            // A free cut is registered with a null proportion and the default ellipse shape id.
            // InheritCutArea later compares those values.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.Free, CutProportionType.None, CutShapeBasicType.ellipse);
            try
            {
                // Exceptions are logged and turned into a false result.
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// 比例剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <param name="pType"></param>
        /// <returns></returns>
        public bool RaitoImageCut(ItemImageComp imgItem, CutProportionType pType = CutProportionType.None)
        {
            // A None proportion returns false without starting a cut.
            bool result = false;
            switch (pType)
            {
                case CutProportionType.None:
                    break;
                case CutProportionType.InOriginImage:
                    result = OriginalCut(imgItem);
                    break;
                case CutProportionType.InOneByOne:
                    result = CutFor1_1(imgItem);
                    break;
                case CutProportionType.InFourByThree:
                    result = CutFor4_3(imgItem);
                    break;
                case CutProportionType.InSixteenByNine:
                    result = CutFor16_9(imgItem);
                    break;
            }
            return result;
        }
        /// <summary>
        /// 原比例剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <returns></returns>
        private bool OriginalCut(ItemImageComp imgItem)
        {
            bool result = false;
            // Same flow as the other proportional cuts, with the frame ratio taken from the
            // image's original width and height.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.InProportion, CutProportionType.InOriginImage, CutShapeBasicType.ellipse);
            try
            {
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// 1:1剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <returns></returns>
        private bool CutFor1_1(ItemImageComp imgItem)
        {
            bool result = false;
            // Square frame. SetWidthHeightByProp later keeps the ratio at 1.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.InProportion, CutProportionType.InOneByOne, CutShapeBasicType.ellipse);
            try
            {
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// 4：3剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <returns></returns>
        private bool CutFor4_3(ItemImageComp imgItem)
        {
            bool result = false;
            // 4:3 frame. SetWidthHeightByProp later keeps width/height at 4/3 on corner drags.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.InProportion, CutProportionType.InFourByThree, CutShapeBasicType.ellipse);
            try
            {
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }
        /// <summary>
        /// 16：9剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <returns></returns>
        private bool CutFor16_9(ItemImageComp imgItem)
        {
            bool result = false;
            // 16:9 frame. SetWidthHeightByProp later keeps width/height at 16/9 on corner drags.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.InProportion, CutProportionType.InSixteenByNine, CutShapeBasicType.ellipse);
            try
            {
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }

        /// <summary>
        /// 基本形状剪裁
        /// </summary>
        /// <param name="imgItem"></param>
        /// <param name="shapeBasicType"></param>
        /// <returns></returns>
        private bool CutForShape(ItemImageComp imgItem, CutShapeBasicType shapeBasicType)
        {
            bool result = false;
            // Shape cuts record a 1:1 proportion next to the shape id. Switching shapes therefore
            // changes only CutShapeId when InheritCutArea compares settings.
            ItemImgCutData imageCutData = SetImageCutData(imgItem, ImageCutMode.ByShape, CutProportionType.InOneByOne, shapeBasicType);
            try
            {
                result = ItemCutInvoke(imageCutData, imgItem, CutOperateType.None);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex);
            }
            return result;
        }

        /// <summary>
        /// 装配ImageCut
        /// </summary>
        /// <param name="itemImage"></param>
        /// <param name="cutMode"></param>
        /// <param name="pType"></param>
        /// <param name="shapeType"></param>
        /// <returns></returns>
        private ItemImgCutData SetImageCutData(ItemImageComp itemImage, ImageCutMode cutMode = ImageCutMode.None, CutProportionType pType = CutProportionType.None, CutShapeBasicType shapeType = CutShapeBasicType.ellipse)
        {
            // Captures the image's current state as the starting point of a cut.
            ItemImgCutData imgCutData = new ItemImgCutData();
            imgCutData.CutMode = cutMode;
            imgCutData.CutProportion = pType;
            imgCutData.CutShapeId = shapeType;
            // ImgWidth and ImgHeight start as the item data size, the same size as the initial
            // CutSize, so the first frame covers the whole image.
            imgCutData.ImgWidth = itemImage.itemDataImage.Width;
            imgCutData.ImgHeight = itemImage.itemDataImage.Height;
            // Size and position come from the live RectTransform. Rotation comes from the item
            // data here, but CreateCutInstance replaces it with the transform's euler angles for
            // None and Create.
            imgCutData.ImgSizeData = (itemImage.transformModel as RectTransform).sizeDelta;
            imgCutData.ImgLocalPosition = (itemImage.transformModel as RectTransform).localPosition;
            imgCutData.ImgoriginLocalRot = itemImage.itemDataImage.LocalRotation;
            imgCutData.ResFile = itemImage.ImageFile;
            imgCutData.TransModel = itemImage.transformModel;
            // The frame starts at the image's data size.
            imgCutData.CutSize = new Vector2(itemImage.itemDataImage.Width, itemImage.itemDataImage.Height);
            imgCutData.ItemId = itemImage.Data.Id;
            // Records whether the image currently has a frame, and that flag is saved with the
            // cut.
            if (itemImage.frame !=null)
            {
                imgCutData.IsFrameExist = true;
            }else
            {
                imgCutData.IsFrameExist = false;
            }
            return imgCutData;
        }
        /// <summary>
        /// 剪裁调用
        /// </summary>
        /// <param name="imageCutData"></param>
        /// <param name="operateType"></param>
        public bool ItemCutInvoke(ItemImgCutData imageCutData, ItemImageComp item, CutOperateType operateType = CutOperateType.None)
        {
            // Order: reject null data, reject invalid data (no mode, no transform, no resource
            // path), reject a missing file, register the item, and only then build and begin the
            // cut.
            bool isSuccess = false;
            if (imageCutData == null)
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ItemCutInvoke info: imageCutData is null " );
                return false;
            }
            // Fails without side effects when the mode is None, the transform is missing or the
            // resource path is empty.
            if (IsValidity(imageCutData))
            {
                // The image resource must exist on disk as a file or directory.
                if (CheckFilePath(imageCutData.ResFile))
                {
                    
                    // Registration happens before the cut-mode check, so WriteCutDataToItem can
                    // still find the item when the current cut is confirmed.
                    if(item != null)
                    {
                         if (!dicCutInstance.ContainsKey(item.Data.Id))
                        {
                            dicCutInstance.Add(item.Data.Id, item);
                        }
                    }else
                    {
                        Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ItemCutInvoke info: item is null " );
                    }

                    // A new user request while a cut is open commits the open cut and starts
                    // nothing. Restore types (Create, Undo, Redo, ExitUndo) bypass this check.
                    if (isImageCutMode && operateType==CutOperateType.None)
                    {
                        ConfirmCut();
                        return false;
                    }
                    // Builds a new instance or reuses the manager's existing one for this item.
                    // Null means the data or item was null.
                    ImageCutInstance cutInstance = CreateCutInstance(imageCutData, item, operateType);
                    if (cutInstance != null)
                    {
                        // The instance is passed to the manager to begin cutting, and only that
                        // counts as success.
                        ImageCutManager.Instance.BeginCutImage(cutInstance);
                        isSuccess = true;
                    }
                }
                else
                {
                    Debug.Log(string.Format("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ItemCutInvoke info: ImageCut Failed, ResFlie Path Is not Exist! esFlie Path:{0}",imageCutData.ResFile));
                }
            }
            else
            {
                Debug.Log(string.Format("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ItemCutInvoke info: ImageCut Failed, ResFlie Path:{0}, CutMode:{1}", imageCutData.ResFile, imageCutData.CutMode));
            }
            return isSuccess;
        }
        /// <summary>
        /// 设定物体参数
        /// </summary>
        /// <param name="item"></param>
        public void SetShapeItemInfo(ItemImageComp item, bool isAddGiz = true, bool isRedoCutFrame = true)
        {
            if (item == null)
                return;

            // The Shape2D child is looked up first by the item's own Id and then by CutImageID,
            // which UpdateCutInstanceInfo or ExitImageCutting set when the item was first cut.
            Transform tShapeObj = item.Root.transform.FindDeepChild("Shape2D=" + item.Data.Id, true);
            if (tShapeObj == null)
            {
                // The fallback Id matters when the shape was named after the Id recorded at the
                // first cut rather than the current Data.Id.
                tShapeObj = item.Root.transform.FindDeepChild("Shape2D=" + (item.itemDataImage as ItemDataImage).CutImageID, true);
            }

            if (tShapeObj != null)
            {
                // With isAddGiz, the shape is put into the editable state: cut mode on, selectable
                // layer, event handler, selection, crop gizmo handles, and shadow suppression.
                if (isAddGiz)
                {
                    isImageCutMode = true;
                    LayerUtility.SetLayer(tShapeObj, LayerId.Selectable, true);

                    // A new handler is added on every call. RebackGizDefaultStyle destroys one
                    // handler when editing ends.
                    tShapeObj.gameObject.AddComponent<ImageCutEventHandler>();//添加剪裁物体事件

                    SelectionManager.Instance.Select(new List<GameObject>() { tShapeObj.gameObject });
                    // The crop handle prefab comes from an asset bundle under StreamingAssets. If
                    // it fails to load, the current handles stay in use.
                    GameObject giz = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/ItemCutComponent/imagecutgizmohandles.ab"),
                        "imagecutgizmohandles", false);
                    if (giz != null)
                    {
                        giz = GameObject.Instantiate(giz);
                        // The default handle prefab is set before the loaded copy is installed,
                        // and RebackGizDefaultStyle sets the default again on exit.
                        EasyGizmoManager.Instance.UseDefaultGizmoHandlePrefab();
                        EasyGizmoManager.Instance.UseNewGizmoHandlePrefab(giz);
                    }

                    // The image is registered to be drawn without shadow while cutting.
                    // RebackGizDefaultStyle removes that registration.
                    ItemShadowManager.Instance.SetUnShadowItem(item);
                }

                // Closes the frame-add record opened in OnStartRecordData with a clone of the
                // current instance, and pushes it.
                if (isRedoCutFrame)
                {
                    var imageCutInstance = ImageCutManager.Instance.CurentCutInstance;
                    if (imageCutInstance != null)
                    {
                        if (imageCutFrameAddOperation != null)
                        {
                            var carrayOrg = imageCutInstance.Clone();
                            // A clone is recorded, so later edits of the live instance do not
                            // change what undo restores.
                            imageCutFrameAddOperation.EndRecord(item, carrayOrg);
                            UndoRedo.UndoRedoManager.Instance.AddOperation(imageCutFrameAddOperation);
                        }
                    }
                }
            }
        }

		/// <summary>
        /// 返回当前剪裁的图片
        /// </summary>
        /// <param name="cutInstance"></param>
        /// <returns></returns>
        public ItemImageComp GetCutImageItem(ImageCutInstance cutInstance)
        {
            // Returns null for a null instance or when no matching image item is found.
            ItemImageComp result = null;
            if (cutInstance != null)
            {
                // Without a transform, every page is searched for an image whose CutImageID equals
                // the instance's ImgoriginCutId. The instance is then rebound to the item that is
                // found.
                if (cutInstance.CutData.TransModel == null)
                {
                    result = GetTransInfo(cutInstance);
                    if(result != null)
                    {
                        cutInstance.CutData.TransModel = result.transformModel;
                        cutInstance.CutData.ItemId = result.Data.Id;
                    }
                }
                else
                {
                    // With a transform, the item is looked up by ItemId in the current file only.
                    result = GetTransInfo(cutInstance, false);
                }
            }
            return result;
        }
        /// <summary>
        /// 退出编辑，提交剪
        /// </summary>
        /// <param name="isExit"></param>
        public bool ConfirmCut(CutOperateType operateType = CutOperateType.None, bool isSelectImage = false, bool isExit = false, bool isParseCut = false)
        {
            // Commits the active cut. It does nothing and returns false outside cut mode, so event
            // handlers can call it unconditionally.
            if (!isImageCutMode)
                return false;
            bool isConfirmSuccessed = false;
            var cutInstance = ImageCutManager.Instance.CurentCutInstance;
            if (cutInstance != null)
            {
                try
                {
                    ProfilerLog.StartRecord("图片-裁剪");
                    // A normal commit discards the stored frame position and scale delta, so the
                    // next edit starts from the new cut. An exit keeps them for the restore that
                    // follows.
                    if (!isExit)
                    {
                        if (dicCutShapeLocalPos.ContainsKey(cutInstance.CutData.ItemId))
                        {
                            dicCutShapeLocalPos.Remove(cutInstance.CutData.ItemId);
                        }
                        if (dicImageScalePosDeta.ContainsKey(cutInstance.CutData.ItemId))
                        {
                            dicImageScalePosDeta.Remove(cutInstance.CutData.ItemId);
                        }
                    }
                    // Opens a record just in time when a cut undo is chained and none is open yet.
                    if (isUndoItemCut && imageCutUndoRedoOperation == null)
                    {
                        OnStartRecordData(cutInstance.Clone(), false, true);
                    }
                    // Undo and ExitUndo count as undo operations: MarkInstanceID is not increased,
                    // history is not appended, and the image collider is not re-enabled.
                    bool isUndoOperate = (operateType == ImageCutEditController.CutOperateType.Undo) || (operateType == ImageCutEditController.CutOperateType.ExitUndo);
                    // For non-undo commits, MarkInstanceID is increased. The first None/Create
                    // commit of an item also sets its CutImageID.
                    UpdateCutInstanceInfo(cutInstance, operateType, isUndoOperate);
                    // ExitUndo is the only type for which true is passed to the manager.
                    bool isSuccess = ImageCutManager.Instance.ConfirmCutting(operateType == ImageCutEditController.CutOperateType.ExitUndo);
                    // The clone taken after the manager commit is what the undo record, the saved
                    // data and the history receive, so later edits to the live instance do not
                    // alter them.
                    ImageCutInstance cutInstanceClone = cutInstance.Clone();
                    if (isSuccess)
                    {
                        if (imageCutUndoRedoOperation != null)
                        {
                            // Closes the open record with the committed clone.
                            imageCutUndoRedoOperation.EndRecord(null, cutInstanceClone, false);
                            if (isUndoItemCut)
                            {
                                isUndoItemCut = false;
                            }
                        }
                        // Updates the clone's image position before its data is serialized.
                        cutInstanceClone.UpadateImagePosition();
                        // On exit or parse, WriteCutDataToItem may first reconcile scale data with
                        // what was already saved. A failed write is only logged.
                        if (!WriteCutDataToItem(cutInstanceClone.CutData, isExit, isParseCut))
                        {
                            Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ConfirmCut info: DataWrite Fail");
                        }

                        // Only a user commit (None) adds the record to the undo stack. Restores
                        // and replays discard it, so they do not create undo steps of their own.
                        if (imageCutUndoRedoOperation != null)
                        {
                            if (operateType == CutOperateType.None)
                            {
                                UndoRedo.UndoRedoManager.Instance.AddOperation(imageCutUndoRedoOperation);
                            }
                            //清除
                            imageCutUndoRedoOperation = null;
                        }
                        // For normal commits, the image collider is re-enabled, the image
                        // selected, default gizmos restored, and the selection cleared one frame
                        // later.
                        RebackGizDefaultStyle(cutInstanceClone,!isUndoOperate);

                        // History grows only on forward commits, so the last entry is always the
                        // latest confirmed cut.
                        if (!isUndoOperate)
                        {
                            if (cutInstanceRankLists.ContainsKey(cutInstanceClone.CutData.ItemId))
                            {
                                // A second clone goes into history, so the stored entry is
                                // separate from the clone used for the record and the saved data.
                                cutInstanceRankLists[cutInstanceClone.CutData.ItemId].Add(cutInstanceClone.Clone());
                            }
                            else
                            {
                                cutInstanceRankLists.Add(cutInstanceClone.CutData.ItemId, new List<ImageCutInstance>() { cutInstanceClone.Clone() });
                            }

                            // The drag offset is now part of the saved data, so it is removed to
                            // avoid applying it twice.
                            if (dicAfaterDragCutImagePosDelta.ContainsKey(cutInstance.CutData.ItemId))
                            {
                                dicAfaterDragCutImagePosDelta.Remove(cutInstance.CutData.ItemId);
                            }
                        }

                        //保证形状可选中
                        if (cutInstanceClone.CutShape != null && cutInstanceClone.CutShape.Root != null)
                        {
                            // After the commit, the shape root goes to the Default layer and its
                            // BoxCollider is disabled, so clicks reach the image rather than the
                            // shape.
                            LayerUtility.SetLayer(cutInstanceClone.CutShape.Root.transform, LayerId.Default, true);
                            BoxCollider boxClo = cutInstanceClone.CutShape.Root.GetComponent<BoxCollider>();
                            if (boxClo != null)
                            {
                                boxClo.enabled = false;
                            }
                        }
                        //保证选中图片
                        if (isSelectImage && cutInstance.CutData.TransModel != null)
                        {
                            SelectionManager.Instance.Select(new List<GameObject>() { (cutInstance.CutData.TransModel).gameObject });
                            SelectionManager.Instance.Attach2Target(new List<GameObject>() { (cutInstance.CutData.TransModel).gameObject }, true);
                        }

                        // The event is raised only when the committed transform still maps to an
                        // image item.
                        if(OnImageCutCompleted != null)
                        {
                            var item = FileManager.Instance.GetItem(cutInstance.CutData.TransModel.gameObject);
                            if(item != null && item is ItemImageComp)
                            {
                                bool isHave = false;
                                // Example: original 400x300 and cut 399.5x300 differ by 0.5 and 0,
                                // both under 0.6, so the flag is true.
                                if(Mathf.Abs(cutInstance.CutData.CutSize.x - cutInstance.CutData.ImgoriginWidth) < 0.6f
                                    && Mathf.Abs(cutInstance.CutData.CutSize.y - cutInstance.CutData.ImgoriginHeight) < 0.6f)
                                {
                                    isHave = true;
                                }
                                OnImageCutCompleted.Invoke(item as ItemImageComp,isHave);
                            }
                        }
                        isConfirmSuccessed = true;
                    }
                    else
                    {
                        // If the manager rejects the commit, editing is exited instead, which
                        // rolls back to the last confirmed cut.
                        ExitImageCutting(cutInstance);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception during the commit also exits editing before it is logged.
                    ExitImageCutting(cutInstance);
                    Debug.Log(ex);
                }
                finally
                {
                    // Runs on success, failure and exception: action number labels are
                    // repositioned and the profiler record is closed.
                    ActionItemManager.Instance.RefreshActionNumListPos();
                    ProfilerLog.EndRecord();
                }
            }
            else
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:ConfirmCut info: cutInstance is null ");
                return false;
            }
            return isConfirmSuccessed;
        }
        /// <summary>
        /// 退出图片编辑模式
        /// </summary>
        /// <param name="_cutInstance">退出Image编辑，传空时为手动退出</param>
        public void ExitImageCutting(ImageCutInstance _cutInstance=null, bool isExit = true)
        {
            // Cancels the current edit. It pushes any open undo record, ends cutting in the
            // manager, and rebuilds the last confirmed cut from history, or forgets the item when
            // there is none. It then restores default gizmos and snapshots the current page.
            if (!isImageCutMode)
                return;
            try
            {
                // A null argument means a manual exit of whatever instance the manager holds.
                ImageCutInstance cutInstance = null;
                if (_cutInstance != null)
                {
                    cutInstance = _cutInstance;
                }
                else
                {
                    cutInstance = ImageCutManager.Instance.CurentCutInstance;
                }

                if (cutInstance != null)
                {
                    string itemId = cutInstance.CutData.ItemId;
                    // The open record is pushed only when isExit is set. Otherwise it is dropped.
                    if (imageCutUndoRedoOperation != null)
                    {
                        if (isExit)
                        {
                            if (cutInstance.CutShape.Root != null)
                            {
                                ImageCutInstance cutClone = cutInstance.Clone();
                                // On a first cut, the clone records the live frame size and
                                // position. If the item has no saved cut yet, the item Id is
                                // stored as both ImgoriginCutId and CutImageID, so undo can find
                                // the shape again.
                                if (cutInstance.isFirstCut)
                                {
                                    GameObject cacheObj = cutClone.CutShape.Root;
                                    cutClone.CutData.CutSize = (cacheObj.transform as RectTransform).sizeDelta;
                                    cutClone.CutData.LocalPos = (cacheObj.transform as RectTransform).localPosition;

                                    if (dicCutInstance.ContainsKey(itemId))
                                    {
                                        ItemDataImage toImageData = dicCutInstance[itemId].itemDataImage as ItemDataImage;
                                        // Only images without saved cut data take the item Id as
                                        // their cut Id here.
                                        if (toImageData.CutImageData == string.Empty)
                                        {
                                            cutClone.CutData.ImgoriginCutId = itemId;
                                            toImageData.CutImageID = itemId;
                                        }
                                    }
                                }
                                // The record is closed with isInit true, marking it as ending an
                                // edit session.
                                imageCutUndoRedoOperation.EndRecord(null, cutClone, true);
                                UndoRedo.UndoRedoManager.Instance.AddOperation(imageCutUndoRedoOperation);
                            }

                        }
                        // Always cleared, so a later ConfirmCut cannot push the same record again.
                        imageCutUndoRedoOperation = null;
                    }

                    // The manager ends the cut before the last confirmed state is rebuilt on top
                    // of it.
                    ImageCutManager.Instance.ExitCutting(cutInstance);
                    // Without any history there is nothing to rebuild, and the else branch below
                    // only forgets the item.
                    if (cutInstanceRankLists.Count > 0)
                    {
                        if (dicCutInstance.ContainsKey(itemId) && cutInstanceRankLists.ContainsKey(itemId))
                        {
                            List<ImageCutInstance> temImageCutInstanceList = cutInstanceRankLists[itemId];
                            if (temImageCutInstanceList.Count > 0)
                            {
                                // Same toggling as in RevertBeforeCutResult: off so ItemCutInvoke
                                // starts a cut, on so ConfirmCut runs.
                                isImageCutMode = false;
                                ImageCutInstance preImageCutInstance = temImageCutInstanceList[temImageCutInstanceList.Count - 1].Clone();
                                // Copies the current origin position into the restored entry, so a
                                // drag made since the last commit is kept.
                                if (preImageCutInstance.CutData.ImgoriginLocalPosition != cutInstance.CutData.ImgoriginLocalPosition)
                                {
                                    preImageCutInstance.CutData.ImgoriginLocalPosition = cutInstance.CutData.ImgoriginLocalPosition;
                                }

                                // From here on, cutInstance refers to the rebuilt copy, which the
                                // sync and gizmo reset below use.
                                cutInstance = preImageCutInstance;
                                cutInstance.RebackOriImageSize();
                                // Rebuilt as ExitUndo, so no new undo record and no history entry
                                // are produced.
                                ItemCutInvoke(cutInstance.CutData, dicCutInstance[itemId], CutOperateType.ExitUndo);

                                // The image's BoxCollider is re-enabled so the image can be picked
                                // again.
                                isImageCutMode = true;
                                if (cutInstance.imgBoxCollider != null)
                                {
                                    cutInstance.imgBoxCollider.enabled = true;
                                }
                                // isExit is passed through, so a non-exit call keeps the frame
                                // position and scale delta cleared as in a normal commit.
                                ConfirmCut(CutOperateType.ExitUndo, false, isExit);
                                if (dicCutInstance[itemId] != null)
                                {
                                    SetShapeItemInfo(dicCutInstance[itemId], false);
                                }
                                // Restores pre-cut size and position on exit, or the recorded
                                // scaled size otherwise, and reapplies the rotation.
                                RebackCutImageScaleSize(cutInstance, isExit);
                            }
                        }
                    }
                    else
                    {
                        // The item is forgotten, so WriteCutDataToItem and IsFileContainItem no
                        // longer see it until it is cut again.
                        if (dicCutInstance != null && dicCutInstance.ContainsKey(itemId))
                        {
                            dicCutInstance.Remove(itemId);
                        }
                    }

                    // The manager's instance for this item gets the image's current position as
                    // ImgLocalPosition.
                    var cutInstances = ImageCutManager.Instance.CutImageInstances;
                    for (int i = 0; i < cutInstances.Count; i++)
                    {
                        if (cutInstances[i].CutData.ItemId == cutInstance.CutData.ItemId)
                        {
                            // Uses the transform's live position, which the rebuild above may have
                            // moved.
                            cutInstances[i].CutData.ImgLocalPosition = cutInstance.CutData.TransModel.localPosition;
                            if (dicAfaterDragCutImagePosDelta.ContainsKey(cutInstance.CutData.ItemId))
                            {
                                Vector3 afaterDragPosDelta = dicAfaterDragCutImagePosDelta[cutInstance.CutData.ItemId];
                                // A nonzero drag offset is dropped because the rebuilt cut already
                                // includes it.
                                if (afaterDragPosDelta != Vector3.zero)
                                {
                                    dicAfaterDragCutImagePosDelta.Remove(cutInstance.CutData.ItemId);
                                }
                            }
                            break;
                        }
                    }

                    // Passing true re-enables the image collider and schedules the delayed
                    // selection clear.
                    RebackGizDefaultStyle(cutInstance, true);
                    SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Concat("## CS:ImageCutEditController Func:ExitImageCutting Info:", ex));
            }
        }

        /// <summary>
        /// 还原镂空
        /// </summary>
        /// <param name="cutInstance"></param>
        public void RebackGizDefaultStyle(ImageCutInstance cutInstance,bool isExist = false,bool isUndo  = false)
        {
            // Ends the editing look of a cut: removes the shape's event handler, leaves cut mode,
            // optionally re-enables the image collider, reselects the image, restores default
            // gizmo handles and shadow, and clears the selection one frame later unless isUndo is
            // set.
            if (cutInstance == null)
                return;
            if (cutInstance.CutShape != null)
            {
                if (cutInstance.CutShape.Root != null)
                {
                    ImageCutEventHandler imageCutHandler = cutInstance.CutShape.Root.GetComponent<ImageCutEventHandler>();
                    if (imageCutHandler != null)
                    {
                        GameObject.DestroyImmediate(imageCutHandler);
                    }
                }
            }
            // Cut mode is switched off here, so ConfirmCut and ExitImageCutting return at once
            // until a new cut begins.
            isImageCutMode = false;
            // A recorded collider on the instance is enabled directly. Otherwise the image
            // transform gets an enabled BoxCollider, added if missing.
            if (isExist)
            {
                if (cutInstance.imgBoxCollider != null)
                {
                    cutInstance.imgBoxCollider.enabled = true;
                }
                else
                {
                    SetImageBoxColliderState(cutInstance.CutData.TransModel, true);
                }
            }
            // The image is selected and the gizmo attached, so the user sees the cut image as the
            // selection right after editing.
            if (cutInstance.CutData.TransModel != null)
            {
                SelectionManager.Instance.Select(new List<GameObject>() { (cutInstance.CutData.TransModel).gameObject });
                SelectionManager.Instance.Attach2Target(new List<GameObject>() { (cutInstance.CutData.TransModel).gameObject }, true);
            }

            // Undoes the handle prefab swap made in SetShapeItemInfo.
            EasyGizmoManager.Instance.UseDefaultGizmoHandlePrefab();

            // The item is looked up by Id in the current file, so shadow suppression ends for the
            // same image that SetShapeItemInfo marked.
            var item = GalroRo.FileManager.Instance.GetItem(GalroRo.FileManager.Instance.CurrentFile
                                                                   , cutInstance.CutData?.ItemId);
            ItemShadowManager.Instance.RemoveUnShadowItem(item);
            // The selection clear is deferred by one frame, so the image selection made above is
            // processed first.
            if(!isUndo)
            {
                Task.CreateTask(DoClearItemSelection());
            }            
        }
        
        /// <summary>
        /// Coroutine started through Task.CreateTask.
        /// </summary>
        private IEnumerator DoClearItemSelection()
        {
            // Waits one frame before deselecting everything.
            yield return null;
            Autofac.DependencyInjection.Container.Resolve<SylaTec.ItemSelection>().Select(null);
            
        }

        /// <summary>
        /// 移除历史List
        /// </summary>
        /// <param name="cutInstance"></param>
        public void RemoveCutInstanceFromList(ImageCutInstance cutInstance)
        {
            // Removes the history entry whose MarkInstanceID equals the given instance's. It then
            // lowers that id by one on the manager's instance for the same item and on the given
            // instance.
            if (cutInstance == null || cutInstanceRankLists == null)
                return;
            if (cutInstanceRankLists.ContainsKey(cutInstance.CutData.ItemId))
            {
                var items = cutInstanceRankLists[cutInstance.CutData.ItemId];
                ImageCutInstance cacheItem = null;
                foreach (var item in items)
                {
                    // Only the first entry with a matching id is removed.
                    if (item.CutData.MarkInstanceID == cutInstance.CutData.MarkInstanceID)
                    {
                        // Keeps the manager's copy in step with the history, so the next commit
                        // numbers on from the reduced id.
                        if (ImageCutManager.Instance.CutImageInstances.Count != 0)
                        {
                            for (int i = 0; i < ImageCutManager.Instance.CutImageInstances.Count; i++)
                            {
                                if (ImageCutManager.Instance.CutImageInstances[i].CutData.ItemId == cutInstance.CutData.ItemId)
                                {
                                    ImageCutManager.Instance.CutImageInstances[i].CutData.MarkInstanceID--;
                                    break;
                                }
                            }
                        }
                        // Example: entries marked 1, 2, 3 and an instance marked 3 leave entries 1
                        // and 2, with the instance now at 2.
                        cutInstance.CutData.MarkInstanceID--;
                        cacheItem = item;
                        break;
                    }
                }
                // The entry is removed after the loop, because removing it during the foreach
                // would invalidate the enumerator.
                if (cacheItem != null)
                {
                    items.Remove(cacheItem);
                }
                cutInstanceRankLists[cutInstance.CutData.ItemId] = items;
            }
        }

        /// <summary>
        /// 矫正物体位置
        /// </summary>
        /// <param name="selectObj">选择物体</param>
        public void AdjustShapeLocalPos(Transform selectObj)
        {
            // Keeps the cut frame inside the image by clamping its centre. Frame and image are
            // both centre-anchored in local space.
            if (selectObj == null)
                return;
            ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;
            if (selectObj.parent != null && cutInstance != null)
            {
                RectTransform selObjRectTrans = selectObj as RectTransform;//形状层
                RectTransform parentTrans = selectObj.parent as RectTransform;//图片层

                if (parentTrans != null)
                {
                    // boundWidth and boundLength are the largest vertical and horizontal centre
                    // offsets. Example: image 400x300 and frame 100x100 give boundLength 150 and
                    // boundWidth 100.
                    float boundWidth = 0.5f * parentTrans.sizeDelta.y - 0.5f * selObjRectTrans.sizeDelta.y;
                    float boundLength = 0.5f * parentTrans.sizeDelta.x - 0.5f * selObjRectTrans.sizeDelta.x;

                    Vector2 topLeft = new Vector2(-boundLength, boundWidth);//左上
                    Vector2 bottonLeft = new Vector2(-boundLength, -boundWidth);//左下
                    Vector2 bottonRight = new Vector2(boundLength, -boundWidth);//右下
                    Vector2 topRight = new Vector2(boundLength, boundWidth);//右上
                    Vector2 left = new Vector2(-boundLength, 0);//左
                    Vector2 bottem = new Vector2(0, -boundWidth);//下
                    Vector2 right = new Vector2(boundLength, 0);//右
                    Vector2 top = new Vector2(0, boundWidth);//上

                    // Past the left limit the frame snaps to the left edge, or to a left corner
                    // when y is also out of range. Example: (-180, 120) becomes (-150, 100).
                    if (selObjRectTrans.localPosition.x < -boundLength)
                    {
                        if (selObjRectTrans.localPosition.y < -boundWidth)
                        {
                            selObjRectTrans.localPosition = bottonLeft;
                        }
                        else if (selObjRectTrans.localPosition.y > boundWidth)
                        {
                            selObjRectTrans.localPosition = topLeft;
                        }
                        else
                        {
                            selObjRectTrans.localPosition = new Vector3(left.x, selObjRectTrans.localPosition.y);
                        }
                    }

                    // Same for the right side. Example: (180, -130) becomes (150, -100).
                    if (selObjRectTrans.localPosition.x > boundLength)
                    {
                        if (selObjRectTrans.localPosition.y < -boundWidth)
                        {
                            selObjRectTrans.localPosition = bottonRight;
                        }
                        else if (selObjRectTrans.localPosition.y > boundWidth)
                        {
                            selObjRectTrans.localPosition = topRight;
                        }
                        else
                        {
                            selObjRectTrans.localPosition = new Vector3(right.x, selObjRectTrans.localPosition.y);
                        }
                    }

                    // The inequalities are strict, so a centre already snapped to ±boundLength
                    // above is not handled here. Inside the horizontal range, only y is clamped.
                    if (selObjRectTrans.localPosition.x < boundLength && selObjRectTrans.localPosition.x > -boundLength)
                    {
                        if (selObjRectTrans.localPosition.y < -boundWidth)
                        {
                            selObjRectTrans.localPosition = new Vector3(selObjRectTrans.localPosition.x, bottem.y);
                        }
                        else if (selObjRectTrans.localPosition.y > boundWidth)
                        {
                            selObjRectTrans.localPosition = new Vector3(selObjRectTrans.localPosition.x, top.y);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 设置Image大小
        /// </summary>
        /// <param name="item"></param>
        public void RefreshShapeSize(BaseInstance item, Vector2 beforeImageSize, Vector2 afterImageSize,Vector3 localImagePosDelta,Vector3 imageRotAngle,bool isUndo)
        {
            // Mirrors an image resize onto its cut shape and records it. The shape takes the new
            // size, the size delta or position delta is accumulated, the rotation is stored, and
            // listScaleRatio is updated.
            if (item == null)
                return;

            if (item is ItemImageComp)
            {
                ItemImageComp comp = item as ItemImageComp;
                // Only images with saved cut data have a cut shape to follow.
                if ((comp.itemDataImage as ItemDataImage).CutImageData != string.Empty)
                {
                    // Shape lookup by item Id with CutImageID as fallback, as in SetShapeItemInfo.
                    Transform tShapeObj = comp.Root.transform.FindDeepChild("Shape2D=" + comp.Data.Id, true);
                    if (tShapeObj == null)
                    {
                        tShapeObj = comp.Root.transform.FindDeepChild("Shape2D=" + (comp.itemDataImage as ItemDataImage).CutImageID, true);
                    }
                    if (tShapeObj != null)
                    {
                        RectTransform rectTras = tShapeObj as RectTransform;
                        // The shape only takes the new size. Its local position is left as it was.
                        rectTras.sizeDelta = afterImageSize;
                    }

                    string current_imgageCutId = (comp.itemDataImage as ItemDataImage).Id;
                    // Example: 200x100 resized to 300x100 gives (100, 0), which is added to any
                    // earlier delta.
                    Vector2 afterImageSizeDelta = new Vector2((afterImageSize - beforeImageSize).x, (afterImageSize - beforeImageSize).y);
                    if (dicImageScalePosDeta.ContainsKey(current_imgageCutId))
                    {
                        dicImageScalePosDeta[current_imgageCutId] += afterImageSizeDelta;
                    }
                    else
                    {
                        dicImageScalePosDeta.Add(current_imgageCutId, afterImageSizeDelta);
                    }

                    // A zero size change is a move, so the position delta goes into the saved
                    // AfaterDragPosDelta and the drag dictionary.
                    if (afterImageSizeDelta == Vector2.zero)
                    {
                        SaveImageLocalPosAfterDrag(comp.itemDataImage as ItemDataImage, localImagePosDelta);
                    }

                    if (dicCutImageRotAngle.ContainsKey(current_imgageCutId))
                    {
                        dicCutImageRotAngle[current_imgageCutId] = imageRotAngle;
                    }
                    else
                    {
                        dicCutImageRotAngle.Add(current_imgageCutId, imageRotAngle);
                    }

                    // Undo removes the ratio that the undone resize had added. Redo and normal
                    // resizes append a new one.
                    if (isUndo)
                    {
                        // The undo ratio is before/after, which equals the after/before ratio the
                        // original resize stored. Example: undo 400 to 200 gives 2, as did the
                        // resize from 200 to 400.
                        Vector2 currRatio = new Vector2(beforeImageSize.x*1f/ afterImageSize.x, beforeImageSize.y*1f / afterImageSize.y);

                        if(listScaleRatio != null && listScaleRatio.Count>0)
                        {
                            for (int i = listScaleRatio.Count - 1; i >= 0; i--)
                            {
                                var value = listScaleRatio[i];
                                // Searches from the newest entry and removes only the first ratio
                                // that matches within 0.001 on both axes.
                                if (Mathf.Abs(currRatio.x - value.scaleRatio.x) < 0.001f && Mathf.Abs(currRatio.y - value.scaleRatio.y) < 0.001f)
                                {
                                    listScaleRatio.Remove(listScaleRatio[i]);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Example: 200x100 to 300x150 appends (1.5, 1.5) tagged with the image Id.
                        CutScaleValue sr;
                        sr.itemId = current_imgageCutId;
                        sr.scaleRatio = new Vector2(afterImageSize.x / beforeImageSize.x, afterImageSize.y / beforeImageSize.y);
                        listScaleRatio.Add(sr);
                    }
                }
            }
        }
        /// <summary>
        /// 保存拖动之后位置
        /// </summary>
        /// <param name="item"></param>
        public void SaveImageLocalPosAfterDrag(ItemDataImage itemImageData, Vector3 dragDelta)
        {
            // Adds a drag offset to the saved cut data. It decodes CutImageData, adds the delta to
            // AfaterDragPosDelta, also accumulates it in dicAfaterDragCutImagePosDelta, and
            // re-encodes the data. The shown callers only call it when CutImageData is non-empty.
            byte[] byts = System.Convert.FromBase64String(itemImageData.CutImageData);
            using (var stream = new System.IO.MemoryStream(byts))
            {
                // The binder limits decoding to the cut-data types. Any other type in the stream
                // throws.
                var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new CutSaveDataBinder() };
                ItemCutSaveData oldCutSaveData = deserializer.Deserialize(stream) as ItemCutSaveData;
                if (oldCutSaveData != null)
                {
                    // Example: a stored (5, 0, 0) plus a drag of (15, -5, 0) becomes (20, -5, 0).
                    oldCutSaveData.AfaterDragPosDelta = oldCutSaveData.AfaterDragPosDelta + new CutFloat3(dragDelta.x, dragDelta.y, dragDelta.z);
                }

                // The in-memory copy is accumulated as well, so CreateCutInstance can apply the
                // offset before the data is reloaded.
                if (dicAfaterDragCutImagePosDelta.ContainsKey(itemImageData.Id))
                {
                    dicAfaterDragCutImagePosDelta[itemImageData.Id] += dragDelta;
                }
                else
                {
                    dicAfaterDragCutImagePosDelta.Add(itemImageData.Id, dragDelta);
                }

                // The updated object is serialized back to base64 and replaces the item's
                // CutImageData.
                itemImageData.CutImageData = SerilizeSaveCutData(oldCutSaveData);
            }
        }
        /// <summary>
        /// 修正裁剪形状
        /// </summary>
        /// <param name="item"></param>
        public void ReviseCutShapeSize(ItemImageComp item)
        {
            // Refits the Shape2D child to the image after an external change such as a reset. The
            // child is centred and given the image's full size.
            ItemDataImage imageData = item.itemDataImage as ItemDataImage;
            if (imageData != null && imageData.CutImageData != string.Empty)
            {
                if (imageData.CutImageData != string.Empty)
                {
                    RectTransform rectTras = item.Root.transform as RectTransform;
                    if (rectTras != null)
                    {

                        // Only a direct child named with the image's own Id is searched. No deep
                        // search or CutImageID fallback is used.
                        Transform tShapeObj = rectTras.Find("Shape2D=" + imageData.Id);

                        if (tShapeObj != null)
                        {
                            RectTransform rectTras1 = tShapeObj as RectTransform;
                            if (rectTras1 != null)
                            {
                                // x and y stay zero, so RefreshShapeSize centres the shape.
                                var rec = new Rect();
                                rec.width = rectTras.sizeDelta.x;
                                rec.height = rectTras.sizeDelta.y;

                                RefreshShapeSize(rectTras1, rec);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 调整剪裁形状大小
        /// </summary>
        /// <param name="selectObjTrans">选择的裁剪形状</param>
        /// <param name="dragDirection">拖动方向</param>
        /// <param name="afterScaleArea">变换大小后的大小</param>
        public void AdjustCutFrameSize(RectTransform selectObjTrans, Vector2 prevScale, ref Rect afterScaleArea, GizmoOperateDirection dragDirection)
        {
            // Stops the frame from shrinking below its on-screen minimum. When the measured size
            // is under the limit, the frame keeps its previous size and moves by half the
            // attempted shrink on the dragged axis. Above the limit, afterScaleArea is left
            // untouched.
            if (selectObjTrans == null)
                return;
            Rect rectResult = Rect.zero;
            Vector2 scalSize = new Vector2(afterScaleArea.width, afterScaleArea.height);
            ImageCutInstance cutInstance = ImageCutManager.Instance.CurentCutInstance;

            if (cutInstance != null)
            {
                Vector2 size = Vector2.zero;

                // The frame's width and height in screen space come from BoundsManager and are
                // compared with the instance's limit fields.
                size.x = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { cutInstance.CutShape.Root.transform })[0];
                size.y = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { cutInstance.CutShape.Root.transform })[1];

                // Being under the limit on either axis is enough to hold the size.
                if (size.x < cutInstance.cutLimitWidth || size.y < cutInstance.cutLimitHeight)
                {
                    Vector3 localPos = selectObjTrans.localPosition;

                    rectResult.x = localPos.x;
                    rectResult.y = localPos.y;
                    // The frame falls back to its size before this scale step.
                    rectResult.width = prevScale.x;
                    rectResult.height = prevScale.y;

                    // Negative deltas mean the drag tried to shrink the frame. Only shrinking axes
                    // shift the centre.
                    float deltaX = scalSize.x - prevScale.x;
                    float deltaY = scalSize.y - prevScale.y;
                    // Example: MiddleLeft, previous width 100 and scaled 90 give a deltaX of -10,
                    // so x moves by -5 and the width stays 100.
                    switch (dragDirection)
                    {
                        case GizmoOperateDirection.UpperLeft:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x + 0.5f * deltaX;
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y - 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.UpperCenter:
                            {
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y - 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.UpperRight:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x - 0.5f * deltaX;
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y - 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.LowerLeft:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x + 0.5f * deltaX;
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y + 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.LowerCenter:
                            {
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y + 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.LowerRight:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x - 0.5f * deltaX;
                                if (deltaY < 0)
                                    rectResult.y = rectResult.y + 0.5f * deltaY;
                                break;
                            }
                        case GizmoOperateDirection.MiddleLeft:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x + 0.5f * deltaX;
                                break;
                            }
                        case GizmoOperateDirection.MiddleRight:
                            {
                                if (deltaX < 0)
                                    rectResult.x = rectResult.x - 0.5f * deltaX;
                                break;
                            }
                    }
                    // If the drag grows both axes, the scaled size is accepted even though the
                    // frame was under the limit.
                    if (deltaX > 0 && deltaY > 0)
                    {
                        rectResult.width = scalSize.x;
                        rectResult.height = scalSize.y;
                    }
                }
                else
                {
                    return;
                }
            }
            // A zero result means nothing was computed, so the clipped area passed in is kept.
            if (rectResult != Rect.zero)
                afterScaleArea = rectResult;
        }
        /// <summary>
        /// 重做Image
        /// </summary>
        private void RebackCutImageScaleSize(ImageCutInstance cutInstance, bool isExit)
        {
            // Puts the image back after a rollback. On exit it restores the pre-cut position and
            // size. Otherwise, if the original size differs from the current size data, it
            // restores the recorded scaled size. The stored rotation is then reapplied, and the
            // shape is refitted if a size was restored.
            if (cutInstance == null || cutInstance.CutData.TransModel == null)
                return;
            Transform oldTrans = cutInstance.CutData.TransModel;
            RectTransform rectTrans = oldTrans as RectTransform;
            if (rectTrans != null)
            {
                Vector2 diSize = Vector2.zero;
                Vector3 oldPos = Vector3.zero;

                string imageCutId = cutInstance.CutData.ItemId;
                // Exit restores come from SaveBeforeCutImageInfo's snapshots.
                if (isExit)
                {
                    if (_dicBeforeCutImagePos.ContainsKey(imageCutId))
                    {
                        oldPos = _dicBeforeCutImagePos[imageCutId];
                        // A zero vector is treated as unrecorded, so an image whose real position
                        // is the origin is not repositioned.
                        if (oldPos != Vector3.zero)
                        {
                            rectTrans.localPosition = oldPos;
                        }
                    }
                    if (_dicBeforeCutImageSize.ContainsKey(imageCutId))
                    {
                        diSize = _dicBeforeCutImageSize[imageCutId];
                        if (diSize != Vector2.zero)
                        {
                            rectTrans.sizeDelta = diSize;
                        }
                    }
                }
                else
                {
                    // When the size data differs from the recorded original, the size stored by
                    // ScaleImageCutLogic or the parsed data is used.
                    if (cutInstance.CutData.ImgOriSizeData != cutInstance.CutData.ImgSizeData)
                    {
                        if (diCutImageScaleSize.ContainsKey(cutInstance.CutData.ItemId))
                        {
                            diSize = diCutImageScaleSize[cutInstance.CutData.ItemId];
                            rectTrans.sizeDelta = diSize;
                        }
                    }
                }

                // A zero rotation is treated as unrecorded and not applied.
                if (dicCutImageRotAngle.ContainsKey(imageCutId))
                {
                    Vector3 imageRotAngle = dicCutImageRotAngle[imageCutId];
                    if (imageRotAngle != Vector3.zero)
                    {
                        rectTrans.localEulerAngles = imageRotAngle;
                    }
                }

                // The shape follows only when a size was actually restored. It is centred and
                // sized to the image.
                if (diSize != Vector2.zero)
                {
                    Transform tShapeObj = rectTrans.Find("Shape2D=" + cutInstance.CutData.ItemId);
                    if (tShapeObj != null)
                    {
                        RectTransform rectTras = tShapeObj as RectTransform;
                        if (rectTras != null)
                        {
                            var rec = new Rect();
                            rec.width = rectTrans.sizeDelta.x;
                            rec.height = rectTrans.sizeDelta.y;

                            RefreshShapeSize(rectTras, rec);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 创建图片剪裁实例
        /// </summary>
        /// <param name="imageCutData"></param>
        /// <param name="itemImage"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        private ImageCutInstance CreateCutInstance(ItemImgCutData imageCutData, ItemImageComp itemImage, CutOperateType operateType = CutOperateType.None)
        {
            // Builds the instance a cut begins with. If the manager already holds one for the
            // item, it is reused: its data is merged into the new ItemImgCutData with inherited
            // frame, rescale, drag offset and image reset as the operation type allows. Otherwise
            // FirstCutImage creates one.
            if (imageCutData == null || itemImage == null)
                return null;
            ImageCutInstance result = null;
            // Any open record is dropped. A new one is opened below for None/Redo reuse, or in
            // FirstCutImage.
            imageCutUndoRedoOperation = null;
            // User cuts and restores record the image's current on-screen size.
            if (operateType == CutOperateType.None || operateType == CutOperateType.Create)
            {
                Vector2 size = Vector2.zero;

                size.x = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { imageCutData.TransModel })[0];
                size.y = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { imageCutData.TransModel })[1];

                imageCutData.CutImageConvertSize = size;
            }
            // Here Undo, ExitUndo and Create count as restores that keep the image where it is.
            // None and Redo restore the instance's stored origin position and size.
            bool isFirstCut = (operateType == CutOperateType.Undo || operateType == CutOperateType.ExitUndo || operateType == CutOperateType.Create);
            // At most one instance per item is expected. The loop stops at the first match.
            foreach (var currentImageCutInstance in ImageCutManager.Instance.CutImageInstances)
            {
                #region 取得当前操作裁剪对象
                if (currentImageCutInstance.CutData.ItemId == imageCutData.ItemId)
                {
                    string currentImageCutId = imageCutData.ItemId;
                    // When the settings are compatible, the live frame size is copied and, for
                    // None/Create, the previous frame position.
                    bool isHeritCutArea = InheritCutArea(currentImageCutInstance, imageCutData, operateType);//保留裁剪区域

                    bool isScaleCorrelation = false;
                    // A stored size delta means the image was resized since the last cut.
                    if (dicImageScalePosDeta.ContainsKey(currentImageCutId))
                    {
                        // Before-cut geometry is snapshotted except on ExitUndo and Redo, whose
                        // rollback must keep the earlier snapshot.
                        if (operateType != CutOperateType.ExitUndo && operateType != CutOperateType.Redo)
                        {
                            SaveBeforeCutImageInfo(imageCutData);
                        }

                        // Reads the class-level isExit field.
                        if (!isExit)
                        {
                            bool isScreenCorrelate = false;
                            // A stored nonzero frame position is reused directly, and the rescale
                            // below is skipped.
                            if (dicCutShapeLocalPos.ContainsKey(currentImageCutId))
                            {
                                Vector2 vcObj = (Vector2)dicCutShapeLocalPos[currentImageCutId];
                                if (vcObj != Vector2.zero)
                                {
                                    imageCutData.LocalPos = vcObj;
                                    isScreenCorrelate = true;
                                }
                            }

                            if (!isScreenCorrelate)
                            {

                                // A nonzero delta rescales the original image to the resized state
                                // and marks the cut as scale-correlated.
                                if (dicImageScalePosDeta[currentImageCutId] != Vector2.zero)
                                {
                                    isScaleCorrelation = true;
                                    imageCutData.ImageScalePosDelta = dicImageScalePosDeta[currentImageCutId];

                                    // Redo skips the rescale because the redone data already
                                    // describes the scaled state.
                                    if (operateType != ImageCutEditController.CutOperateType.Redo)
                                    {
                                        ScaleImageCutLogic(currentImageCutInstance, imageCutData, operateType, isHeritCutArea);
                                    }
                                    // The existing instance takes the origin position that
                                    // ScaleImageCutLogic computed.
                                    currentImageCutInstance.CutData.ImgoriginLocalPosition = imageCutData.ImgoriginLocalPosition;
                                }
                            }
                        }
                    }
                    // Except on Redo, the manager restores the uncut image before the new cut is
                    // applied.
                    if (operateType != ImageCutEditController.CutOperateType.Redo)
                    {
                        ImageCutManager.Instance.RecoverImage(currentImageCutInstance);
                    }

                    var newRectTrans = currentImageCutInstance.CutData.TransModel as RectTransform;
                    // For None and Redo, the image goes back to its origin position and, unless it
                    // was rescaled, to its origin size.
                    if (!isFirstCut)
                    {
                        if (newRectTrans != null)
                        {
                            // A nonzero drag offset shifts the stored origin position. Redo only
                            // copies the current value.
                            if(dicAfaterDragCutImagePosDelta.ContainsKey(currentImageCutId))
                            {
                                Vector3 vdAftr = dicAfaterDragCutImagePosDelta[currentImageCutId];
                                if (vdAftr != Vector3.zero)
                                {
                                    // Example: origin (0, 0, 0) and drag (30, 10, 0) give a new
                                    // origin of (30, 10, 0).
                                    if (operateType != CutOperateType.Redo)
                                    {
                                        currentImageCutInstance.CutData.ImgoriginLocalPosition += vdAftr;
                                        imageCutData.ImgoriginLocalPosition = currentImageCutInstance.CutData.ImgoriginLocalPosition;
                                    }

                                    imageCutData.ImgoriginLocalPosition = currentImageCutInstance.CutData.ImgoriginLocalPosition;
                                }
                            }

                            // Redo leaves the image where it is.
                            if (operateType != ImageCutEditController.CutOperateType.Redo)
                            {
                                newRectTrans.localPosition = currentImageCutInstance.CutData.ImgoriginLocalPosition;
                            }
                                
                            // A rescaled image already has its new size. Otherwise it gets back
                            // the stored original size.
                            if (!isScaleCorrelation)
                            {
                                newRectTrans.sizeDelta = currentImageCutInstance.CutData.ImgOriSizeData;
                            }
                        }

                        // If the area was not inherited and the mode, proportion or shape changed,
                        // the frame resets to the whole image. Example: switching from 1:1 to 16:9
                        // on a 400x300 image gives a 400x300 frame.
                        if (!isHeritCutArea && operateType != ImageCutEditController.CutOperateType.Redo)
                        {
                            if (imageCutData.CutMode != currentImageCutInstance.CutData.CutMode
                                || imageCutData.CutProportion != currentImageCutInstance.CutData.CutProportion
                                || imageCutData.CutShapeId != currentImageCutInstance.CutData.CutShapeId)
                            {
                                if (isScaleCorrelation)
                                {
                                    imageCutData.CutSize = imageCutData.ImgOriSizeData;
                                }
                                else
                                {
                                    imageCutData.CutSize = currentImageCutInstance.CutData.ImgOriSizeData;
                                }
                                imageCutData.ImgWidth = imageCutData.CutSize.x;
                                imageCutData.ImgHeight = imageCutData.CutSize.y;
                            }
                        }
                        // Keeps MarkInstanceID continuous, so history matching and increments
                        // continue from the previous commit.
                        imageCutData.MarkInstanceID = currentImageCutInstance.CutData.MarkInstanceID;
                    }
                    // Without a rescale, the original dimensions come from the existing instance.
                    // With a rescale, ScaleImageCutLogic has already written them.
                    if (!isScaleCorrelation)
                    {
                        imageCutData.ImgoriginWidth = currentImageCutInstance.CutData.ImgoriginWidth;
                        imageCutData.ImgoriginHeight = currentImageCutInstance.CutData.ImgoriginHeight;
                        if (operateType == CutOperateType.None || operateType == CutOperateType.Create)
                        {
                            imageCutData.ImgoriginLocalPosition = currentImageCutInstance.CutData.ImgoriginLocalPosition;
                        }

                        // For restores, the stored original size is copied only when the isExit
                        // field is set.
                        if (!isFirstCut || isExit)
                        {
                            imageCutData.ImgOriSizeData = currentImageCutInstance.CutData.ImgOriSizeData;
                        }
                    }
                    // The first-cut Id is always carried over, so CutImageID lookups keep working
                    // across recuts.
                    imageCutData.ImgoriginCutId = currentImageCutInstance.CutData.ImgoriginCutId;
                    // The instance takes the new data, and its old shape reference is cleared.
                    currentImageCutInstance.CutData = imageCutData;
                    currentImageCutInstance.CutShape = null;

                    result = currentImageCutInstance;
                    // A reused instance is never treated as a first cut.
                    result.isFirstCut = false;

                    // Only None and Redo reuse open an undo record here, with the current
                    // selection box style kept on the instance.
                    if (!isFirstCut)
                    {
                        currentImageCutInstance.selectionBoxLineColor = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor;
                        currentImageCutInstance.selectionBoxStyle = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle;
                        OnStartRecordData(currentImageCutInstance.Clone());
                    }
                    break;
                }
                #endregion
            }

            // No existing instance means this is the item's first cut.
            if (result == null)
            {
                result = FirstCutImage(imageCutData, itemImage, operateType);
            }
            // The rotation saved with a new or replayed cut is the transform's actual euler
            // angles.
            if (operateType == CutOperateType.None || operateType == CutOperateType.Create)
            {
                result.CutData.ImgoriginLocalRot = result.CutData.TransModel.localEulerAngles;
            }
            // Stored as an int on the instance.
            result.operateType = (int)operateType;

            return result;
        }
        /// <summary>
        /// 保存镂空之前图片的信息
        /// </summary>
        /// <param name="imageCutData"></param>
        private void SaveBeforeCutImageInfo(ItemImgCutData imageCutData)
        {
            // Overwrites any earlier snapshot, so only the state just before the latest
            // scale-correlated recut is kept.
            if (imageCutData != null && imageCutData.TransModel != null)
            {
                RectTransform imageTrans = imageCutData.TransModel as RectTransform;
                if (_dicBeforeCutImagePos.ContainsKey(imageCutData.ItemId))
                {
                    _dicBeforeCutImagePos[imageCutData.ItemId] = imageTrans.localPosition;
                }
                else
                {
                    _dicBeforeCutImagePos.Add(imageCutData.ItemId, imageTrans.localPosition);
                }

                if (_dicBeforeCutImageSize.ContainsKey(imageCutData.ItemId))
                {
                    _dicBeforeCutImageSize[imageCutData.ItemId] = imageTrans.sizeDelta;
                }
                else
                {
                    _dicBeforeCutImageSize.Add(imageCutData.ItemId, imageTrans.sizeDelta);
                }
            }
        }
        /// <summary>
        /// 第一次裁剪图片
        /// </summary>
        /// <param name="cutData"></param>
        /// <param name="itemImage"></param>
        /// <param name="operateType"></param>
        private ImageCutInstance FirstCutImage(ItemImgCutData cutData, ItemImageComp itemImage, CutOperateType operateType = CutOperateType.None)
        {
            // Records the image's current geometry as its uncut origin and creates a new instance
            // with MarkInstanceID 0.
            ImageCutInstance result = null;
            RectTransform currTrans = itemImage.transformModel as RectTransform;
            cutData.ImgoriginWidth = currTrans.sizeDelta.x;
            cutData.ImgoriginHeight = currTrans.sizeDelta.y;
            cutData.ImgoriginLocalPosition = currTrans.localPosition;
            cutData.ImgOriSizeData = new Vector2(currTrans.sizeDelta.x, currTrans.sizeDelta.y);
            // Parsed or restored data may already carry a first-cut Id. Otherwise the item's own
            // Id is used.
            if (string.IsNullOrEmpty(cutData.ImgoriginCutId))
            {
                cutData.ImgoriginCutId = itemImage.Data.Id;
            }
            // Numbering restarts. UpdateCutInstanceInfo raises it to 1 on the first forward
            // commit.
            cutData.MarkInstanceID = 0;
            result = new ImageCutInstance(cutData);

            // Undo removes the matching history entry, and any other type starts a fresh history
            // for the item.
            if (operateType == CutOperateType.Undo)
            {
                RemoveCutInstanceFromList(result);
            }
            else
            {
                // A fresh first cut clears the previous chain, so revert indices refer only to the
                // new one.
                if (cutInstanceRankLists.ContainsKey(cutData.ItemId))
                {
                    cutInstanceRankLists[cutData.ItemId].Clear();
                }
            }

            // The current selection box style is stored on the instance.
            result.isFirstCut = true;
            result.selectionBoxLineColor = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxLineColor;
            result.selectionBoxStyle = EditorObjectSelection.Instance.ObjectSelectionSettings.ObjectSelectionBoxRenderSettings.SelectionBoxStyle;

            //图片操作记录
            if (operateType != CutOperateType.Create)
            {
                // Create, used for saved and parsed cuts, opens no record. Other first cuts open
                // both the cut and frame-add records with isInit true.
                OnStartRecordData(result.Clone(), true);
            }

            return result;
        }
        /// <summary>
        /// 数据是否有效
        /// </summary>
        /// <param name="imgCutData"></param>
        /// <returns></returns>
        private bool IsValidity(ItemImgCutData imgCutData)
        {
            // A cut needs a mode, a transform and a resource path. Any missing value rejects it.
            if (imgCutData.CutMode == ImageCutMode.None)
            {
                return false;
            }
            else if (imgCutData.TransModel == null)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(imgCutData.ResFile))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检测路径是否存在
        /// </summary>
        /// <param name="filepath"></param>
        private bool CheckFilePath(string filepath)
        {
            // Accepts a directory path as well as a file path.
            if ((File.Exists(filepath) || Directory.Exists(filepath)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 继承裁剪区域
        /// </summary>
        /// <param name="cutInstance"></param>
        /// <param name="imageCutData"></param>
        /// <returns></returns>
        private bool InheritCutArea(ImageCutInstance cutInstance, ItemImgCutData imageCutData, CutOperateType operateType = CutOperateType.None)
        {
            // Decides whether a new cut keeps the previous frame. It does when switching from a
            // proportional cut to a free one, or when mode, proportion and shape are all
            // unchanged.
            bool result = false;
            bool correlation = false;
            // Free cuts accept any size, so a proportional frame can carry over.
            if (cutInstance.CutData.CutMode == ImageCutMode.InProportion && imageCutData.CutMode == ImageCutMode.Free)
            {
                correlation = true;
            }
            // Identical settings always carry the frame over.
            if (imageCutData.CutMode == cutInstance.CutData.CutMode && imageCutData.CutProportion == cutInstance.CutData.CutProportion && imageCutData.CutShapeId == cutInstance.CutData.CutShapeId)
            {
                correlation = true;
            }
            if (correlation)
            {
                // The frame size is copied only from a live shape root, and only that sets the
                // result to true. Example: a 4:3 frame of 200x150 carries over to Free as 200x150.
                if (cutInstance.CutShape != null && cutInstance.CutShape.Root != null)
                {
                    RectTransform cutTrans = cutInstance.CutShape.Root.transform as RectTransform;
                    imageCutData.CutSize = cutTrans.sizeDelta;
                    imageCutData.ImgWidth = imageCutData.CutSize.x;
                    imageCutData.ImgHeight = imageCutData.CutSize.y;
                    result = true;
                }
                // The previous frame position is copied for None/Create even when no live shape
                // exists.
                if (operateType == CutOperateType.None || operateType == CutOperateType.Create)
                {
                    imageCutData.LocalPos = cutInstance.CutData.LocalPos;
                }
            }

            return result;
        }
        /// <summary>
        /// 缩放剪裁逻辑
        /// </summary>
        /// <param name="cutInstance"></param>
        /// <param name="imageCutData"></param>
        /// <param name="operateType"></param>
        /// <param name="isHeritCutArea"></param>
        private void ScaleImageCutLogic(ImageCutInstance cutInstance, ItemImgCutData imageCutData, CutOperateType operateType = CutOperateType.None, bool isHeritCutArea = true)
        {
            // Scales the uncut image by the factor by which the cut shape grew or shrank, and
            // offsets the image and frame so the cut stays aligned. Undo and ExitUndo skip the
            // transform changes.
            if (cutInstance.CutShape != null)
            {
                // The shape's recorded size is the fallback. A live root's sizeDelta takes
                // priority.
                float width = cutInstance.CutShape.Width;
                float height = cutInstance.CutShape.Height;
                // Live sizeDelta already includes any resize.
                if (cutInstance.CutShape.Root != null)
                {
                    var paretTrans = cutInstance.CutShape.Root.transform as RectTransform;
                    width = paretTrans.sizeDelta.x;
                    height = paretTrans.sizeDelta.y;
                }
                else
                {
                    // Without a live shape, the accumulated size delta is added to the recorded
                    // size.
                    width = width + imageCutData.ImageScalePosDelta.x;
                    height = height + imageCutData.ImageScalePosDelta.y;
                }

                float rateWidth = 1f;
                float rateHeight = 1f;
                // When the class-level isExit is set, the rate stays 1 and the image keeps its
                // size.
                if (!isExit)
                {
                    rateWidth = width / cutInstance.CutData.CutSize.x;
                    rateHeight = height / cutInstance.CutData.CutSize.y;
                }

                // Example: shape now 300x150, old CutSize 200x100 and original image 400x200 give
                // 1.5 on both axes and a new image size of 600x300.
                float imageWidth = cutInstance.CutData.ImgoriginWidth * rateWidth;
                float imageHeight = cutInstance.CutData.ImgoriginHeight * rateHeight;

                var imageRect = cutInstance.CutData.TransModel as RectTransform;
                // Undo and ExitUndo skip the rescale of the image transform.
                if (imageRect != null && (operateType != ImageCutEditController.CutOperateType.Undo && operateType != ImageCutEditController.CutOperateType.ExitUndo))
                {
                    Vector3 oldPos = imageCutData.ImgLocalPosition;
                    // The image position before rescaling is stored. ParseCutData exposes it as
                    // AfaterImageScaleLocalPos.
                    if (dicCutScaleImageOriPos.ContainsKey(imageCutData.ItemId))
                    {
                        dicCutScaleImageOriPos[imageCutData.ItemId] = oldPos;
                    }
                    else
                    {
                        dicCutScaleImageOriPos.Add(imageCutData.ItemId, oldPos);
                    }

                    Vector2 shapeLocalPos = Vector2.zero;
                    Vector2 imageLocalPos = Vector2.zero;
                    // Uses and then clears listScaleRatio, returning offsets for both the image
                    // and the frame.
                    CalculateScaleArea(cutInstance.CutData, ref imageLocalPos, ref shapeLocalPos);
                    imageRect.localPosition = imageRect.localPosition + new Vector3(imageLocalPos.x, imageLocalPos.y, 0);
                    imageRect.sizeDelta = new Vector2(imageWidth, imageHeight);

                    // The rescaled geometry becomes the new origin, so later recuts measure from
                    // it.
                    imageCutData.ImgoriginWidth = imageRect.sizeDelta.x;
                    imageCutData.ImgoriginHeight = imageRect.sizeDelta.y;
                    imageCutData.ImgoriginLocalPosition = imageRect.localPosition;
                    imageCutData.ImgOriSizeData = imageRect.sizeDelta;
                    // An inherited frame moves by the computed offset. On exit it takes the stored
                    // frame position instead.
                    if (isHeritCutArea)
                    {
                        if (!isExit)
                        {
                            imageCutData.LocalPos = imageCutData.LocalPos + new Vector3(shapeLocalPos.x, shapeLocalPos.y);
                        }
                        else
                        {
                            if (dicCutShapeLocalPos.ContainsKey(cutInstance.CutData.ItemId))
                            {
                                imageCutData.LocalPos = dicCutShapeLocalPos[cutInstance.CutData.ItemId];
                            }
                        }
                    }

                    // Stores the shape size used for the rescale. A later non-exit rollback
                    // restores the image to this size.
                    Vector2 prevSzie = new Vector2(width, height);
                    if (diCutImageScaleSize.ContainsKey(imageCutData.ItemId))
                    {
                        diCutImageScaleSize[imageCutData.ItemId] = prevSzie;
                    }
                    else
                    {
                        diCutImageScaleSize.Add(imageCutData.ItemId, prevSzie);
                    }

                    // Stores the new frame position. A later CreateCutInstance reuses it instead
                    // of rescaling again.
                    if (dicCutShapeLocalPos.ContainsKey(cutInstance.CutData.ItemId))
                    {
                        dicCutShapeLocalPos[cutInstance.CutData.ItemId] = imageCutData.LocalPos;
                    }
                    else
                    {
                        dicCutShapeLocalPos.Add(imageCutData.ItemId, imageCutData.LocalPos);
                    }
                }
            }
        }
        /// <summary>
        /// 计算图片缩放区域
        /// </summary>
        /// <param name="CutData"></param>
        /// <param name="imageLocalPos"></param>
        /// <param name="shapeLocalPos"></param>
        private void CalculateScaleArea(ItemImgCutData CutData, ref Vector2 imageLocalPos, ref Vector2 shapeLocalPos)
        {
            // Folds every recorded resize ratio, in order, into offsets for the image and the
            // frame. Each ratio scales the slack between image and frame, and the frame moves
            // toward the side it sits on. The list is emptied at the end.
            Vector2 cutLocalPos = new Vector2(CutData.LocalPos.x, CutData.LocalPos.y);
            Vector2 oriImageScale = CutData.ImgOriSizeData;
            Vector2 ratioScaleWH = CutData.CutSize;
            Vector2 imageDirection = Vector2.one;

            foreach (var sd in listScaleRatio)
            {
                CutScaleValue sv = sd;

                // A frame left of or below the image centre gives a negative direction on that
                // axis.
                if (cutLocalPos.x < 0)
                {
                    imageDirection.x = -1;
                }
                if (cutLocalPos.y < 0)
                {
                    imageDirection.y = -1;
                }

                Vector2 localPos = Vector2.zero;
                // The frame offset on each axis is half the slack times (ratio - 1). Example:
                // image 400, frame 200, frame x 50 and ratio 1.5 give 0.5 × 200 × 0.5 = 50.
                localPos.x = imageDirection.x * 0.5f * (oriImageScale.x - ratioScaleWH.x) * (sv.scaleRatio.x - 1);
                localPos.y = imageDirection.y * 0.5f * (oriImageScale.y - ratioScaleWH.y) * (sv.scaleRatio.y - 1);
                shapeLocalPos = shapeLocalPos + localPos;

                // The image offset uses the opposite direction to the frame.
                imageDirection.x = (cutLocalPos.x < 0) ? 1 : -1;
                imageDirection.y = (cutLocalPos.y < 0) ? 1 : -1;

                // Sizes are scaled before the image offset, so the offset uses the post-resize
                // slack.
                oriImageScale = new Vector2(oriImageScale.x * sv.scaleRatio.x, oriImageScale.y * sv.scaleRatio.y);
                ratioScaleWH = new Vector2(ratioScaleWH.x * sv.scaleRatio.x, ratioScaleWH.y * sv.scaleRatio.y);
                // Continuing the example: sizes become 600 and 300, so the image x changes by 0.5
                // × -1 × 300 = -150.
                imageLocalPos = imageLocalPos + 0.5f * (new Vector2(imageDirection.x * (oriImageScale.x - ratioScaleWH.x), imageDirection.y * (oriImageScale.y - ratioScaleWH.y)));
                cutLocalPos = cutLocalPos + localPos;
            }
            // Ratios are consumed once. GetCutImageOriLocalPos also calls this method and empties
            // the list.
            listScaleRatio.Clear();
        }
        /// <summary>
        /// 根据ImageCutInstance获取Image信息
        /// </summary>
        /// <param name="cutInstance"></param>
        private ItemImageComp GetTransInfo(ImageCutInstance itemCutInstance, bool isInit = true)
        {

            // Null for a missing instance or data, or when there is no current file.
            if (!(itemCutInstance != null && itemCutInstance.CutData != null))
                return null;

            var tFile = FileManager.Instance.CurrentFile;
            if (tFile != null)
            {
                // With isInit, every page of the current file is searched, and the first image
                // whose CutImageID equals ImgoriginCutId is returned.
                if (isInit)
                {
                    for (int i = 0; i < tFile.PageCount; i++)
                    {
                        var page = FileManager.Instance.GetPage(tFile, i);
                        if (page != null)
                        {
                            foreach (var iComp in page.ListItems)
                            {
                                if (iComp is ItemImageComp)
                                {
                                    ItemImageComp imageComp = iComp as ItemImageComp;
                                    ItemDataImage imageData = imageComp.itemDataImage as ItemDataImage;
                                    if (!string.IsNullOrEmpty(imageData.CutImageID))
                                    {
                                        if (imageData.CutImageID == itemCutInstance.CutData.ImgoriginCutId)
                                        {
                                            return imageComp;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Otherwise the item is looked up by ItemId in the current file. A non-image
                    // item gives null.
                    var item = FileManager.Instance.GetItem(tFile, itemCutInstance.CutData.ItemId);
                    if(item != null && item is ItemImageComp)
                    {
                        return item as ItemImageComp;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 刷新Image剪裁区域
        /// </summary>
        /// <param name="shapeTrans"></param>
        /// <param name="size"></param>
        private void RefreshShapeSize(RectTransform shapeTrans, Rect size)
        {
            // Rect.zero means "no change". Otherwise x and y become the shape's local centre, its
            // z is kept, and width and height become its sizeDelta.
            if (shapeTrans == null || size == Rect.zero)
                return;
            // Callers that leave x and y at 0 centre the shape on its parent.
            shapeTrans.localPosition = new Vector3(size.x, size.y, shapeTrans.localPosition.z);
            shapeTrans.sizeDelta = new Vector2(size.width, size.height);
        }
        /// <summary>
        /// 计算最小值
        /// </summary>
        /// <param name="objTras"></param>
        /// <returns></returns>
        private float CaculateMiniSize(Transform objTras, float limitSize = 30.0f)
        {
            // Converts a pixel minimum into page-local units at the item's depth. If the
            // camera-plane intersection fails, limitSize is returned unchanged.
            Vector3 vex = new Vector3();
            Vector3 itemPos = objTras.position;
            Transform cmeraTrans = SylaTec.CameraManager.MainCamera.transform;
            float result = limitSize;
            // The camera's forward ray is intersected with the plane through the item facing the
            // camera.
            if (BasicOperation.MathfHelper.CalPlaneLineIntersectPoint(cmeraTrans.forward, cmeraTrans.position, cmeraTrans.forward, itemPos, out vex))
            {
                // The distance from the intersection point to the item sets the depth at which the
                // view width is measured.
                float areaDistance = Vector3.Distance(vex, itemPos);
                Vector3[] fourCornersArray = SylaTec.Tools.GetCorners(cmeraTrans, SylaTec.CameraManager.MainCamera.fieldOfView,
                    SylaTec.CameraManager.MainCamera.aspect, areaDistance);
                // The width is taken as the distance between the first two corners returned by
                // GetCorners.
                float width = Vector3.Distance(fourCornersArray[0], fourCornersArray[1]);
                Vector3 scale = new Vector3(0.00182f, 0.00182f, 0.00182f);
                // The current page's lossy scale converts world units into page-local units.
                // Without a page, a fixed scale is used.
                PageInstance page = FileManager.Instance.CurrentFile.CurrentPage;
                if (page != null)
                    scale = page.Root.transform.lossyScale;

                // Example: a width of 10, scale 0.01, a screen 1920 wide and a limit of 30 give 10
                // / 0.01 × 30 / 1920 ≈ 15.6.
                result = width / scale.x * limitSize / Screen.width;
            }
            return result;
        }
        /// <summary>
        /// 计算Image裁剪区域
        /// </summary>
        /// <param name="parentSizeDel"></param>
        /// <param name="selectObjTrans"></param>       
        /// <param name="afterScale"></param>
        /// <param name="dragDirection"></param>
        private Rect GetCutArea(Vector2 parentSizeDel, RectTransform selectObjTrans, ItemImgCutData cutData, Vector2 afterScale, GizmoOperateDirection dragDirection)
        {
            // Clips the frame to the image on the dragged sides and then applies the fixed
            // proportion. It works in a space with the origin at the image's top-left corner,
            // where x grows right and y grows up.
            Rect rectResult = Rect.zero;
            Vector2 curSize = selectObjTrans.sizeDelta;
            // Half the horizontal and vertical slack between image and frame. It is clamped at 0
            // when the frame is larger than the image.
            float disSpan = 0.5f * (parentSizeDel.x - curSize.x);
            float heightSpan = 0.5f * (parentSizeDel.y - curSize.y);
            // Prevents negative spans when the frame is larger than the image.
            if (disSpan < 0)
                disSpan = 0;
            if (heightSpan < 0)
                heightSpan = 0;
            Vector3 localPos = selectObjTrans.localPosition;
            rectResult.x = localPos.x;
            rectResult.y = localPos.y;
            rectResult.width = curSize.x;
            rectResult.height = curSize.y;

            // startPos is the frame's top-left corner: x is the distance of its left edge from the
            // image's left edge, and y is its top edge relative to the image top (0 means flush).
            Vector3 startPos = selectObjTrans.localPosition + new Vector3(disSpan, -heightSpan, 0);
            // leftBottom.y is the frame's bottom edge, and RightTop.x is its right edge, in the
            // same space. The image spans x 0..width and y -height..0.
            Vector3 leftBottom = new Vector3(startPos.x, startPos.y - curSize.y, startPos.z);
            Vector3 RightTop = new Vector3(startPos.x + curSize.x, startPos.y, startPos.z);
            Vector3 leftBottomB = new Vector3(0, 0, 0);
            Vector3 leftTopB = new Vector3(0, -parentSizeDel.y, startPos.z);
            Vector3 rightBottomB = new Vector3(parentSizeDel.x, 0, startPos.z);

            // Overshoot on the left moves the centre right by the overshoot and narrows the frame
            // by twice that, so the right edge stays put.
            if (dragDirection == GizmoOperateDirection.UpperLeft || dragDirection == GizmoOperateDirection.MiddleLeft || dragDirection == GizmoOperateDirection.LowerLeft)
            {
                if (startPos.x < leftBottomB.x)
                {
                    float w = leftBottomB.x - startPos.x;
                    rectResult.x += w;
                    rectResult.width -= 2 * w;
                }
            }

            // Overshoot above the image lowers the centre by the overshoot and shortens the frame
            // by twice that, keeping the bottom edge.
            if (dragDirection == GizmoOperateDirection.UpperLeft || dragDirection == GizmoOperateDirection.UpperCenter || dragDirection == GizmoOperateDirection.UpperRight)
            {
                if (startPos.y > leftBottomB.y)
                {
                    float h = -leftBottomB.y + startPos.y;
                    rectResult.y -= h;
                    rectResult.height -= 2 * h;
                }
            }

            // Overshoot on the right trims the frame by the overshoot and shifts its centre left
            // by half, keeping the left edge. Example: image 400, frame 100 at x 170 gives a right
            // edge of 420, so w is 20, the new x 160 and the width 80.
            if (dragDirection == GizmoOperateDirection.UpperRight || dragDirection == GizmoOperateDirection.MiddleRight || dragDirection == GizmoOperateDirection.LowerRight)
            {
                if (RightTop.x > rightBottomB.x)
                {
                    float w = RightTop.x - rightBottomB.x;
                    rectResult.x = selectObjTrans.localPosition.x - 0.5f * w;
                    rectResult.width = curSize.x - w;
                }
            }

            // Overshoot below the image trims the height by the overshoot and raises the centre by
            // half, keeping the top edge.
            if (dragDirection == GizmoOperateDirection.LowerRight || dragDirection == GizmoOperateDirection.LowerCenter || dragDirection == GizmoOperateDirection.LowerLeft)
            {
                if (leftBottom.y < leftTopB.y)
                {
                    float h = -leftBottom.y + leftTopB.y;
                    rectResult.y = selectObjTrans.localPosition.y + 0.5f * h;
                    rectResult.height = curSize.y - h;
                }
            }
            // The proportion is applied after clipping, so the final frame is at most the clipped
            // size.
            SetWidthHeightByProp(cutData, dragDirection, ref rectResult);

            return rectResult;
        }
        /// <summary>
        /// 按照比例修正size
        /// </summary>
        /// <param name="cutData"></param>
        /// <param name="dragDirection"></param>
        /// <param name="rectArea"></param>
        private void SetWidthHeightByProp(ItemImgCutData cutData, GizmoOperateDirection dragDirection, ref Rect rectArea)
        {
            // A ratio of -1 means no fixed proportion, which applies to free and shape cuts and to
            // a proportion of None.
            float prop = -1;
            // Original-image proportion uses the original width/height. Example: 400x300 gives
            // 1.333.
            if (cutData.CutMode == ImageCutMode.InProportion)
            {
                switch (cutData.CutProportion)
                {
                    case CutProportionType.InOriginImage:
                        prop = cutData.ImgoriginWidth / cutData.ImgoriginHeight;
                        break;
                    case CutProportionType.InOneByOne:
                        prop = 1;
                        break;
                    case CutProportionType.InFourByThree:
                        prop = 4f / 3f;
                        break;
                    case CutProportionType.InSixteenByNine:
                        prop = 16f / 9f;
                        break;
                    default:
                        prop = -1;
                        break;
                }
            }
            // Only corner drags enforce the ratio. Edge drags change one side freely.
            if (dragDirection == GizmoOperateDirection.UpperRight ||
                dragDirection == GizmoOperateDirection.LowerRight ||
                dragDirection == GizmoOperateDirection.LowerLeft ||
                dragDirection == GizmoOperateDirection.UpperLeft)
            {
                if (prop != -1)
                {
                    float w = 0;
                    float h = 0;
                    // The shorter side is the base. Example: 300x200 at 16:9 gives a width of
                    // 355.6, which exceeds 300, so w becomes 300 and h 168.75.
                    float temp = Mathf.Min(rectArea.width, rectArea.height);
                    if (rectArea.width > rectArea.height)
                    {
                        w = temp * prop;
                        h = temp;
                        if (w > rectArea.width)
                        {
                            w = rectArea.width;
                            h = w * 1 / prop;
                        }
                    }
                    else
                    {
                        w = temp;
                        h = temp * 1 / prop;
                    }

                    // The trimmed width and height are split so the corner opposite the dragged
                    // one stays fixed.
                    float deltaW = rectArea.width - w;
                    float deltaH = rectArea.height - h;
                    // Left corners shift right and right corners shift left by half the trimmed
                    // width. Continuing the example, deltaW is 0.
                    if (dragDirection == GizmoOperateDirection.LowerLeft || dragDirection == GizmoOperateDirection.UpperLeft)
                    {
                        rectArea.x += 0.5f * deltaW;
                    }
                    else
                    {
                        rectArea.x -= 0.5f * deltaW;
                    }

                    // Lower corners shift up and upper corners down by half the trimmed height.
                    // Continuing the example, y moves by 15.6 for a lower corner.
                    if (dragDirection == GizmoOperateDirection.LowerLeft || dragDirection == GizmoOperateDirection.LowerRight)
                    {
                        rectArea.y += 0.5f * deltaH;
                    }
                    else
                    {
                        rectArea.y -= 0.5f * deltaH;
                    }

                    rectArea.width = w;
                    rectArea.height = h;
                }
            }
        }
        /// <summary>
        /// 检测文件是否有裁剪形状
        /// </summary>
        /// <param name="file"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private bool IsFileContainItem(FileInstance file, string itemId)
        {
            // True only when the item is registered in dicCutInstance and the given file holds it
            // on one of its pages.
            bool result = false;
            BaseInstance dataInstance = null;
            // Items not registered give false, so their entries in other maps are left alone on
            // file close.
            if (dicCutInstance.ContainsKey(itemId))
            {
                dataInstance = dicCutInstance[itemId];
            }

            if (dataInstance != null)
            {
                var page = file.GetPageByItem(dataInstance);
                if (page != null)
                {
                    result = GalroRo.FileManager.Instance.ContainItem(page, dataInstance);
                }
            }
            return result;
        }
        /// <summary>
        /// 开始剪裁，记录对象
        /// </summary>
        /// <param name="currentImageCutInstace"></param>
        private void OnStartRecordData(ImageCutInstance currentImageCutInstace, bool isInit = false, bool isHaveCutFrame = false)
        {
            // Opens the cut undo record, plus the frame-add record unless isHaveCutFrame is set,
            // for registered items only. For unregistered items no record is opened.
            if (currentImageCutInstace != null)
            {
                if (dicCutInstance.ContainsKey(currentImageCutInstace.CutData.ItemId))
                {
                    if (dicCutInstance[currentImageCutInstace.CutData.ItemId] != null)
                    {
                        var oldData = dicCutInstance[currentImageCutInstace.CutData.ItemId];
                        // The record pairs the live item with the instance clone passed in by the
                        // caller.
                        imageCutUndoRedoOperation = new UndoRedoOperations.UndoRedoItemImageCut(oldData, currentImageCutInstace, isInit);
                        // ConfirmCut's just-in-time record passes true here, so no frame-add
                        // record is opened there.
                        if (!isHaveCutFrame)
                        {
                            imageCutFrameAddOperation = new UndoRedoOperations.UndoRedoCutFrameAdd(oldData, currentImageCutInstace, isInit);
                        }
                    }
                }
            }
            else
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:OnStartRecordData info: imageCutInstace is null ");
            }
        }
        /// <summary>
        /// 修改裁剪数据
        /// </summary>
        /// <param name="imageCutInstace"></param>
        /// <param name="operateType"></param>
        /// <param name="isUndoOperate"></param>
        private void UpdateCutInstanceInfo(ImageCutInstance imageCutInstace, CutOperateType operateType, bool isUndoOperate)
        {
            // Advances the cut numbering on forward commits and sets the item's cut Id on its
            // first commit.
            if (imageCutInstace != null)
            {
                if (dicCutInstance.ContainsKey(imageCutInstace.CutData.ItemId))
                {
                    if (dicCutInstance[imageCutInstace.CutData.ItemId] != null)
                    {
                        var item = dicCutInstance[imageCutInstace.CutData.ItemId];
                        // Undo operations leave the numbering unchanged.
                        if (!isUndoOperate)
                        {
                            // The first forward None/Create commit (id 0) writes the item Id as
                            // both CutImageID and ImgoriginCutId.
                            if ((operateType == CutOperateType.None || operateType == CutOperateType.Create) && imageCutInstace.CutData.MarkInstanceID == 0)
                            {
                                (item.itemDataImage as ItemDataImage).CutImageID = item.Data.Id;
                                imageCutInstace.CutData.ImgoriginCutId = item.Data.Id;
                            }
                            // Example: the first commit goes from 0 to 1, and the next from 1 to
                            // 2.
                            imageCutInstace.CutData.MarkInstanceID += 1;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:UpdateCutInstanceInfo info: imageCutInstace is null ");
            }
        }
        /// <summary>
        /// 序列化保存裁剪数据
        /// </summary>
        /// <param name="cutData"></param>
        /// <returns></returns>
        public string SerilizeSaveCutData(ItemCutSaveData cutData)
        {
            // Serializes the save object with BinaryFormatter and returns it as base64. Readers in
            // this controller use CutSaveDataBinder to decode it.
            string result = string.Empty;
            using (var stream = new System.IO.MemoryStream())
            {
                // No binder is needed when writing. Only the decoding side restricts types.
                var serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                serializer.Serialize(stream, cutData);

                stream.Seek(0, System.IO.SeekOrigin.Begin);
                // The whole internal buffer of the stream is encoded.
                byte[] buffer = stream.GetBuffer();
                result = System.Convert.ToBase64String(buffer);
            }
            return result;
        }
        /// <summary>
        /// Admits only the types that saved cut data holds (ItemCutSaveData, its vectors and enums); any other throws.
        /// </summary>
        internal sealed class CutSaveDataBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// The types accepted when decoding saved cut data. A new field type added to
            /// ItemCutSaveData must also be listed here, or loading it throws.
            /// </summary>
            private static readonly Type[] CutTypes = { typeof(ItemCutSaveData), typeof(CutFloat2), typeof(CutFloat3), typeof(CutShapeBasicType), typeof(ImageCutMode), typeof(CutProportionType), typeof(ItemContentType) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Types are matched by full name alone. The assemblyName argument is not
                // consulted.
                Type type = Array.Find(CutTypes, t => t.FullName == typeName);
                if (type == null) throw new System.Runtime.Serialization.SerializationException("Unexpected type " + typeName + " in cut data.");
                return type;
            }
        }
        /// <summary>
        /// 清除当前剪裁数据
        /// </summary>
        /// <param name="cutData"></param>
        /// <returns></returns>
        public bool RemoveCutDataFromItem(ItemImgCutData cutData)
        {
            // Clears the saved cut string of the item in the current file. It returns true only
            // when an image item with data was found. Instances and history are left untouched.
            bool result = false;
            if (cutData != null)
            {
                var itemi = FileManager.Instance.GetItem(FileManager.Instance.CurrentFile, cutData.ItemId);
                if(itemi!=null && itemi is ItemImageComp)
                {
                    ItemImageComp itemImageComp = itemi as ItemImageComp;
                    ItemDataImage item = itemImageComp.itemDataImage as ItemDataImage;
                    if (item != null)
                    {
                        // Callers that test for an empty CutImageData will treat the item as uncut
                        // afterwards.
                        item.CutImageData = string.Empty;
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// PPTX解析中裁剪图片
        /// </summary>
        /// <param name="itemImage"></param>
        /// <param name="cutSize"></param>
        /// <param name="cutImagePos"></param>
        /// <param name="cutMode"></param>
        /// <param name="pType"></param>
        /// <param name="shapeType"></param>
        public void PPTXParseCutImage(ItemImageComp itemImage, Vector2 cutSize, Vector3 cutImagePos, ImageCutMode cutMode = ImageCutMode.Free, CutProportionType pType = CutProportionType.None, CutShapeBasicType shapeType = CutShapeBasicType.ellipse)
        {
            // Imports a crop from parsed presentation data. The image's current geometry becomes
            // the origin, the crop position becomes LocalPos, and the cut is replayed and
            // committed as Create.
            if (itemImage != null)
            {
                // Uses the default mode and proportion. Only CutMode is overwritten below.
                ItemImgCutData imageCutData = SetImageCutData(itemImage);
                imageCutData.CutMode = cutMode;


                // The origin comes from the item data size and the transform's current position
                // and rotation.
                imageCutData.ImgoriginWidth = itemImage.itemDataImage.Width;
                imageCutData.ImgoriginHeight = itemImage.itemDataImage.Height;
                imageCutData.ImgOriSizeData = (itemImage.transformModel as RectTransform).sizeDelta;
                imageCutData.ImgoriginLocalPosition = (itemImage.transformModel as RectTransform).localPosition;
                imageCutData.ImgoriginLocalRot = (itemImage.transformModel as RectTransform).localEulerAngles;

                // The frame takes the parsed crop size.
                imageCutData.CutSize = cutSize;
                Vector2 cutLocalPos = Vector2.one;
                // ImgWidth and ImgoriginWidth both come from itemDataImage.Width here, so the
                // half-size terms cancel and LocalPos becomes (cutImagePos.x, -cutImagePos.y).
                // SaveCutData(ItemCutSaveData) applies the inverse mapping.
                cutLocalPos.x = cutImagePos.x + imageCutData.ImgWidth * 0.5f - imageCutData.ImgoriginWidth * 0.5f;
                cutLocalPos.y = -imageCutData.ImgHeight * 0.5f + imageCutData.ImgoriginHeight * 0.5f - cutImagePos.y;
                imageCutData.LocalPos = cutLocalPos;
                // The result is ignored. Failure leaves the image uncut.
                CutImageForParse(itemImage, imageCutData, ImageCutEditController.CutOperateType.Create);
            }
        }
        /// <summary>
        /// PPTX解析中裁剪图片调用
        /// </summary>
        /// <param name="itemImage"></param>
        /// <param name="cutData"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        private bool CutImageForParse(ItemImageComp itemImage, ItemImgCutData cutData, CutOperateType operateType = CutOperateType.Create)
        {
            // Replays a cut as a restore: begins it, forces cut mode on, seeds scale state from
            // the data, commits with isParseCut, applies any saved resize or drag to the image,
            // and re-enables its collider.
            bool isSuccess = false;
            if (!ItemCutInvoke(cutData, itemImage, operateType))
                return isSuccess;
            // ItemCutInvoke does not turn cut mode on, and ConfirmCut returns at once without it.
            isImageCutMode = true;

            // Seeds the scaled size and position, so ParseCutData and a later
            // RebackCutImageScaleSize see them. A zero vector means none was saved.
            if (cutData.AfaterImageScaleSize != Vector2.zero)
            {
                diCutImageScaleSize.Add(cutData.ItemId, cutData.AfaterImageScaleSize);
            }
            if (cutData.AfaterImageScaleLocalPos != Vector2.zero)
            {
                dicCutScaleImageOriPos.Add(cutData.ItemId, cutData.AfaterImageScaleLocalPos);
            }

            // A Create commit pushes no undo step, and isParseCut lets the write reconcile with
            // the already saved scale data.
            isSuccess = ConfirmCut(operateType, false, false, true);
            if (itemImage != null && itemImage.itemDataImage != null)
            {
                ItemDataImage itemImageData = itemImage.itemDataImage as ItemDataImage;
                if (itemImageData != null)
                {
                    RectTransform currImageTrans = itemImage.transformModel as RectTransform;
                    if (currImageTrans != null)
                    {
                        // A saved after-scale size is reapplied to the image, and the shape is
                        // matched to it.
                        if (cutData.AfaterScaleSize != Vector2.zero)
                        {
                            currImageTrans.sizeDelta = new Vector2(cutData.AfaterScaleSize.x, cutData.AfaterScaleSize.y);
                            Transform tShapeObj = itemImage.Root.transform.FindDeepChild("Shape2D=" + itemImage.Data.Id, true);
                            if (tShapeObj == null)
                            {
                                tShapeObj = itemImage.Root.transform.FindDeepChild("Shape2D=" + (itemImage.itemDataImage as ItemDataImage).CutImageID, true);
                            }
                            if (tShapeObj != null)
                            {
                                RectTransform rectTras = tShapeObj as RectTransform;
                                rectTras.sizeDelta = currImageTrans.sizeDelta;
                            }
                        }

                        // The saved scale delta is added, so the next recut rescales from it.
                        if (dicImageScalePosDeta.ContainsKey(itemImage.Data.Id))
                        {
                            dicImageScalePosDeta[itemImage.Data.Id] += cutData.ImageScalePosDelta;
                        }
                        else
                        {
                            dicImageScalePosDeta.Add(itemImage.Data.Id, cutData.ImageScalePosDelta);
                        }

                        // A saved drag is reapplied only when there is no scale delta, and it is
                        // added to the in-memory offset.
                        if (cutData.AfaterDragPosDelta != Vector3.zero && cutData.ImageScalePosDelta == Vector2.zero)
                        {
                            if (dicAfaterDragCutImagePosDelta.ContainsKey(itemImage.Data.Id))
                            {
                                dicAfaterDragCutImagePosDelta[itemImage.Data.Id] += cutData.AfaterDragPosDelta;
                            }
                            else
                            {
                                dicAfaterDragCutImagePosDelta.Add(itemImage.Data.Id, cutData.AfaterDragPosDelta);
                            }

                            currImageTrans.localPosition = currImageTrans.localPosition + new Vector3(cutData.AfaterDragPosDelta.x, cutData.AfaterDragPosDelta.y, cutData.AfaterDragPosDelta.z);
                        }
                    }
                }
            }

            if (itemImage != null)
            {
                // The image root gets an enabled BoxCollider after the replay.
                SetImageBoxColliderState(itemImage.Root.transform, true);
            }

            return isSuccess;
        }
        /// <summary> 
        /// 设置碰撞体状态
        /// </summary>
        /// <param name="imageTrans"></param>
        /// <param name="isShow"></param>
        private void SetImageBoxColliderState(Transform imageTrans, bool isShow)
        {
            // A null transform is ignored.
            if (imageTrans == null)
                return;
            // Adds a BoxCollider if none exists and enables it.
            BoxCollider clod = imageTrans.GetOrAddComponent<BoxCollider>();//安装碰撞体
            if (clod != null)
            {
                clod.enabled = true;
            }
        }
        /// <summary>
        /// 获取物体裁剪信息
        /// </summary>
        /// <param name="itemImage"></param>
        /// <returns></returns>
        private ItemImgCutData GetCutDataFromItem(ItemImageComp itemImage)
        {
            // Decodes an item's saved cut into runtime data and rebinds the item Id, the resource
            // path and the transform. Any decoding error is logged and gives null.
            ItemImgCutData saveCutData = null;
            if (itemImage != null && itemImage.itemDataImage != null)
            {
                ItemDataImage itemImageData = itemImage.itemDataImage as ItemDataImage;
                if (itemImageData != null && itemImageData.CutImageData != string.Empty)
                {
                    try
                    {
                        byte[] byts = System.Convert.FromBase64String(itemImageData.CutImageData);
                        using (var stream = new System.IO.MemoryStream(byts))
                        {
                            // The binder rejects any type not listed in CutSaveDataBinder.
                            var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new CutSaveDataBinder() };

                            ItemCutSaveData cutSaveData = deserializer.Deserialize(stream) as ItemCutSaveData;
                            // A stream that does not hold ItemCutSaveData makes ParseCutData fail,
                            // and the catch below returns null.
                            saveCutData = ParseCutData(cutSaveData);
                            saveCutData.ItemId = itemImage.Data.Id;
                            saveCutData.ResFile = itemImage.ImageFile;
                            saveCutData.TransModel = itemImage.transformModel;
                            // Numbering restarts at 0 for the restored cut, and the data is
                            // flagged as belonging to a newly created element.
                            saveCutData.MarkInstanceID = 0;
                            saveCutData.IsNewCreateElementCut = true;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.Log(string.Format("## Uni Output ## module:3DPPTEditor cls:ImageCutEditController func:GetCutDataFromItem info: " + ex));
                    }
                }
            }
            return saveCutData;
        }
        /// <summary>
        /// 设置原始数据
        /// </summary>
        /// <param name="itemImage"></param>
        /// <param name="cutData"></param>
        /// <returns></returns>
        private bool SetOriImageInfo(ItemImageComp itemImage, ItemImgCutData cutData)
        {
            // Puts the image back to its uncut geometry from the saved data, on both the transform
            // and the item data. It returns false when the item has no saved cut or no
            // RectTransform.
            bool isSuccess = false;
            ItemDataImage itemImageData = itemImage.itemDataImage as ItemDataImage;
            if (itemImageData != null && itemImageData.CutImageData != string.Empty)
            {
                RectTransform currRTrans = itemImage.transformModel as RectTransform;
                if (currRTrans != null)
                {
                    // The position goes through anchoredPosition3D, unlike the localPosition
                    // writes used elsewhere in this controller.
                    currRTrans.sizeDelta = cutData.ImgOriSizeData;
                    // Rotation is rebuilt from the saved euler angles.
                    currRTrans.anchoredPosition3D = cutData.ImgoriginLocalPosition;
                    currRTrans.localRotation = Quaternion.Euler(cutData.ImgoriginLocalRot);

                    itemImage.itemDataImage.Width = cutData.ImgoriginWidth;
                    itemImage.itemDataImage.Height = cutData.ImgoriginHeight;
                    itemImage.itemDataImage.LocalPosition = cutData.ImgoriginLocalPosition;
                    itemImage.itemDataImage.LocalRotation = cutData.ImgoriginLocalRot;
                    isSuccess = true;
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// Serializes the committed data into the registered item. It returns true when the
        /// resulting string is non-empty.
        /// </summary>
        private bool WriteCutDataToItem(ItemImgCutData cutData, bool isExit = false, bool isParseCut = false)
        {
            bool write = false;
            if (cutData != null)
            {
                foreach (var item in dicCutInstance)
                {
                    // Acts only on the entry whose key matches the data's ItemId.
                    if (item.Key == cutData.ItemId)
                    {
                        ItemDataImage imageData = dicCutInstance[cutData.ItemId].itemDataImage as ItemDataImage;
                        if (imageData != null)
                        {
                            // On exit and parse commits, the data may be replaced by the already
                            // saved version, so restores do not overwrite saved scale data.
                            if (isExit || isParseCut)
                            {
                                ReviseScaleData(imageData, ref cutData);
                            }
                            // Two forms are written: a summary through SaveAsCutImageData and the
                            // full base64 CutImageData.
                            ItemCutSaveData itemCutSaveData = SaveCutData(cutData);
                            imageData.SaveAsCutImageData = SaveCutData(itemCutSaveData);
                            imageData.CutImageData = SerilizeSaveCutData(itemCutSaveData);
                            // Because the serialized object is never null here, the string is
                            // non-empty in practice.
                            if (imageData.CutImageData != string.Empty)
                                write = true;
                        }
                    }
                }
            }
            return write;
        }
        /// <summary>
        /// 微调缩放数据
        /// </summary>
        /// <param name="imageData"></param>
        /// <param name="cutSaveData"></param>
        private void ReviseScaleData(ItemDataImage imageData, ref ItemImgCutData cutSaveData)
        {
            // Replaces the incoming data with the saved data when the incoming data has no resize
            // and no drag while the saved data has both, or when both record the same after-scale
            // size. Only serialized fields come across, so runtime links such as TransModel are
            // not set on the replacement.
            if (imageData.CutImageData != string.Empty)
            {
                byte[] byts = System.Convert.FromBase64String(imageData.CutImageData);
                using (var stream = new System.IO.MemoryStream(byts))
                {
                    var deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new CutSaveDataBinder() };

                    ItemCutSaveData cutData = deserializer.Deserialize(stream) as ItemCutSaveData;
                    // Restores that carry no resize and no drag do not erase a saved state that
                    // has both.
                    if (cutSaveData.AfaterScaleSize == Vector2.zero && cutSaveData.AfaterDragPosDelta == Vector3.zero)
                    {
                        if (cutData.AfaterScaleSize != CutFloat2.zero && cutData.AfaterDragPosDelta != CutFloat3.zero)
                        {
                            cutSaveData = ParseCutData(cutData);
                        }
                    }

                    // Matching after-scale sizes mean the saved version already describes this
                    // state.
                    Vector2 temSize = new Vector2(cutData.AfaterScaleSize.x, cutData.AfaterScaleSize.y);
                    if (cutSaveData.AfaterScaleSize == temSize)
                    {
                        cutSaveData = ParseCutData(cutData);
                    }
                }
            }
        }
        /// <summary>
        /// 存储裁剪数据
        /// </summary>
        /// <param name="cutData"></param>
        /// <returns></returns>
        private CutImageSaveData SaveCutData(ItemCutSaveData cutData)
        {
            // Builds the summary form: the shape type name and the frame rectangle as x/y offsets
            // from the image's top-left corner, with y measured downward, plus the frame's width
            // and height.
            CutImageSaveData result = new CutImageSaveData();
            if (cutData != null)
            {
                Vector2 cutLocalPos = Vector2.one;
                // Converts the centre-relative frame position into a left-edge offset. Example:
                // original width 400, frame 200 and LocalPos.x 50 give 50 - 100 + 200 = 150.
                cutLocalPos.x = cutData.LocalPos.x - cutData.ImgWidth * 0.5f + cutData.ImgoriginWidth * 0.5f;
                cutLocalPos.y = -cutData.LocalPos.y - cutData.ImgHeight * 0.5f + cutData.ImgoriginHeight * 0.5f;
                // Offsets within 1e-5 of zero are written as exactly 0.
                if (Math.Abs((double)cutLocalPos.x) < PRECISION)
                {
                    cutLocalPos.x = 0;
                }
                if (Math.Abs((double)cutLocalPos.y) < PRECISION)
                {
                    cutLocalPos.y = 0;
                }
                // The shape id is stored by its enum name.
                result.type = cutData.CutShapeId.ToString();
                result.x = cutLocalPos.x;
                result.y = cutLocalPos.y;
                result.width = cutData.ImgWidth;
                result.height = cutData.ImgHeight;
            }
            return result;
        }
        /// <summary>
        /// Copies the runtime data field by field into the serializable type. Runtime-only fields
        /// such as TransModel, ResFile and the AfaterImageScale values are not stored.
        /// </summary>
        private ItemCutSaveData SaveCutData(ItemImgCutData cutData)
        {
            ItemCutSaveData result = new ItemCutSaveData();
            result.ImgoriginWidth = cutData.ImgoriginWidth;
            result.ImgoriginHeight = cutData.ImgoriginHeight;
            result.ImgoriginLocalPosition = new CutFloat3(cutData.ImgoriginLocalPosition.x, cutData.ImgoriginLocalPosition.y, cutData.ImgoriginLocalPosition.z);
            result.ImgoriginLocalRot = new CutFloat3(cutData.ImgoriginLocalRot.x, cutData.ImgoriginLocalRot.y, cutData.ImgoriginLocalRot.z);
            result.ImgoriginCutId = cutData.ImgoriginCutId;
            result.ImgOriSizeData = new CutFloat2(cutData.ImgOriSizeData.x, cutData.ImgOriSizeData.y);
            result.ImgWidth = cutData.ImgWidth;
            result.ImgHeight = cutData.ImgHeight;
            result.ImgSizeData = new CutFloat2(cutData.ImgSizeData.x, cutData.ImgSizeData.y);
            // ImgLocalPosition is stored in two components, so its z is dropped.
            result.ImgLocalPosition = new CutFloat2(cutData.ImgLocalPosition.x, cutData.ImgLocalPosition.y);
            result.ItemId = cutData.ItemId;
            result.CutImageConvertSize = new CutFloat2(cutData.CutImageConvertSize.x, cutData.CutImageConvertSize.y);
            result.CutSize = new CutFloat2(cutData.CutSize.x, cutData.CutSize.y);
            result.IsFrameExist = cutData.IsFrameExist;
            result.LocalPos = new CutFloat3(cutData.LocalPos.x, cutData.LocalPos.y, cutData.LocalPos.z);
            result.CutMode = cutData.CutMode;
            result.CutProportion = cutData.CutProportion;
            result.CutShapeId = cutData.CutShapeId;
            result.ContentType = cutData.ContentType;
            result.MarkInstanceID = cutData.MarkInstanceID;
            result.ImageScalePosDelta = new CutFloat2(cutData.ImageScalePosDelta.x, cutData.ImageScalePosDelta.y);
            result.AfaterScaleSize = new CutFloat2(cutData.AfaterScaleSize.x, cutData.AfaterScaleSize.y);
            result.AfaterDragPosDelta = new CutFloat3(cutData.AfaterDragPosDelta.x, cutData.AfaterDragPosDelta.y, cutData.AfaterDragPosDelta.z);
            result.ScreenItemSize = new CutFloat2(cutData.ScreenItemSize.x, cutData.ScreenItemSize.y);
            return result;
        }
        private ItemImgCutData ParseCutData(ItemCutSaveData saveData)
        {
            // Inverse of SaveCutData. It also takes the after-scale size and position from the
            // in-memory dictionaries, looked up by ImgoriginCutId rather than ItemId.
            ItemImgCutData result = new ItemImgCutData();
            result.ImgoriginWidth = saveData.ImgoriginWidth;
            result.ImgoriginHeight = saveData.ImgoriginHeight;
            result.ImgoriginLocalPosition = new Vector3(saveData.ImgoriginLocalPosition.x, saveData.ImgoriginLocalPosition.y, saveData.ImgoriginLocalPosition.z);
            result.ImgoriginLocalRot = new Vector3(saveData.ImgoriginLocalRot.x, saveData.ImgoriginLocalRot.y, saveData.ImgoriginLocalRot.z);
            result.ImgoriginCutId = saveData.ImgoriginCutId;
            result.ImgOriSizeData = new Vector2(saveData.ImgOriSizeData.x, saveData.ImgOriSizeData.y);
            result.ImgWidth = saveData.ImgWidth;
            result.ImgHeight = saveData.ImgHeight;
            result.ImgSizeData = new Vector2(saveData.ImgSizeData.x, saveData.ImgSizeData.y);
            result.ImgLocalPosition = new Vector2(saveData.ImgLocalPosition.x, saveData.ImgLocalPosition.y);
            result.ItemId = saveData.ItemId;
            result.CutSize = new Vector2(saveData.CutSize.x, saveData.CutSize.y);
            result.CutImageConvertSize = new Vector2(saveData.CutImageConvertSize.x, saveData.CutImageConvertSize.y);
            result.IsFrameExist = saveData.IsFrameExist;
            result.LocalPos = new Vector3(saveData.LocalPos.x, saveData.LocalPos.y, saveData.LocalPos.z);
            result.CutMode = saveData.CutMode;
            result.CutProportion = saveData.CutProportion;
            result.CutShapeId = saveData.CutShapeId;
            result.ContentType = saveData.ContentType;
            result.MarkInstanceID = saveData.MarkInstanceID;

            // These values exist only in memory, from ScaleImageCutLogic or CutImageForParse. They
            // are absent after Release or file close.
            if (diCutImageScaleSize.ContainsKey(result.ImgoriginCutId))
            {
                result.AfaterImageScaleSize = new Vector2(diCutImageScaleSize[result.ImgoriginCutId].x, diCutImageScaleSize[result.ImgoriginCutId].y);
            }
            if (dicCutScaleImageOriPos.ContainsKey(result.ImgoriginCutId))
            {
                result.AfaterImageScaleLocalPos = new Vector2(dicCutScaleImageOriPos[result.ImgoriginCutId].x, dicCutScaleImageOriPos[result.ImgoriginCutId].y);
            }

            result.ImageScalePosDelta = new Vector2(saveData.ImageScalePosDelta.x, saveData.ImageScalePosDelta.y);
            result.AfaterScaleSize = new Vector2(saveData.AfaterScaleSize.x, saveData.AfaterScaleSize.y);
            result.AfaterDragPosDelta = new Vector3(saveData.AfaterDragPosDelta.x, saveData.AfaterDragPosDelta.y, saveData.AfaterDragPosDelta.z);
            // ScreenItemSize is copied only when the saved object holds one. Otherwise the field
            // keeps its default value.
            if (saveData.ScreenItemSize != null)
            {
                result.ScreenItemSize = new Vector2(saveData.ScreenItemSize.x, saveData.ScreenItemSize.y);
            }
            return result;
        }
        /// <summary>
        /// 还原剪裁状态
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        public void RevertIndexCutState(ItemImageComp item, int index)
        {
            // Rolls an image back to an earlier confirmed cut from its history. Index -1 means
            // "uncut".
            if (item != null)
            {
                ItemDataImage itemData = item.itemDataImage as ItemDataImage;

                // Images without saved cut data are only logged and left unchanged.
                if (string.IsNullOrEmpty(itemData.CutImageData))
                {
                    LogHelper.Log("Func:RevertIndexCutState info:Current Image has not CutInfo!");
                    return;
                }
                if (dicCutInstance.ContainsKey(item.Data.Id) && cutInstanceRankLists.ContainsKey(item.Data.Id))
                {
                    var imageCutInstances = cutInstanceRankLists[item.Data.Id];
                    // Valid indices are below Count - 1, so the newest entry, which is the current
                    // state, cannot be selected. Example: a history of 3 accepts -1, 0 and 1.
                    if (!(index < imageCutInstances.Count-1))
                    {
                        LogHelper.Log("Func:RevertIndexCutState info:Index is not Valid!");
                        return;
                    }

                    string itemId = item.Data.Id;

                    if (imageCutInstances.Count > 0)
                    {
                        ImageCutInstance itemInstance = null;

                        // Index -1 recovers the image from the first entry, resets its size and
                        // position from the saved data, and clears the history. CutImageData
                        // itself is not cleared.
                        if (index == -1)
                        {
                            itemInstance = imageCutInstances[0];
                            ImageCutManager.Instance.RecoverImage(itemInstance);
                            ItemImgCutData itemImageData = GetCutDataFromItem(item);
                            if (itemImageData != null)
                            {
                                RectTransform cacheRect = itemInstance.CutData.TransModel as RectTransform;
                                if (cacheRect != null)
                                {
                                    cacheRect.sizeDelta = itemImageData.ImgOriSizeData;
                                    // The uncut position is the saved image position minus the
                                    // frame offset.
                                    cacheRect.localPosition = itemImageData.ImgLocalPosition - itemImageData.LocalPos;
                                }
                            }
                            // Returns early, so the rebuild below does not run for -1.
                            cutInstanceRankLists[item.Data.Id].Clear();
                            return;
                        }
                        else
                        {
                            // A clone keeps the history entry unchanged while it is rebuilt.
                            itemInstance = imageCutInstances[index].Clone();
                        }

                        if (itemInstance.CutData != null)
                        {
                            // Same toggling as in RevertBeforeCutResult, so ItemCutInvoke starts a
                            // cut and ConfirmCut runs.
                            isImageCutMode = false;
                            itemInstance.RebackOriImageSize();
                            ItemCutInvoke(itemInstance.CutData, dicCutInstance[itemId], ImageCutEditController.CutOperateType.ExitUndo);

                            isImageCutMode = true;
                            ConfirmCut(ImageCutEditController.CutOperateType.ExitUndo, false, true);
                            isImageCutMode = false;
                            SetImageBoxColliderState(itemInstance.CutData.TransModel, true);
                        }
                        if (dicCutInstance[itemId] != null)
                        {
                            SetShapeItemInfo(dicCutInstance[itemId], false);
                        }

                        // With isExit true, the pre-cut position and size snapshots are restored
                        // and the stored rotation is reapplied.
                        RebackCutImageScaleSize(itemInstance, true);
                        isExit = false;
                    }
                }
            }
        }
        /// <summary>
        /// 获取图片剪裁队列序号
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetImageCurCutInstanceIndex(ItemImageComp item)
        {
            // Returns the index of the current history entry, or -1 when the image has no saved
            // cut or no history. RevertIndexCutState accepts only indices below this value, down
            // to -1.
            int result = -1;
            if (item != null)
            {
                ItemDataImage itemData = item.itemDataImage as ItemDataImage;

                if (!string.IsNullOrEmpty(itemData.CutImageData))
                {
                    if (dicCutInstance.ContainsKey(item.Data.Id) && cutInstanceRankLists.ContainsKey(item.Data.Id))
                    {
                        // Example: three confirmed cuts give 2.
                        return result = cutInstanceRankLists[item.Data.Id].Count-1;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 返回图片的原始位置
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Vector3 GetCutImageOriLocalPos(ItemImageComp item)
        {
            // Works out the image's uncut origin position from its saved cut, with the scale
            // correction and any pending drag added. Without saved data, or without a manager
            // instance for the item, it returns the root's current local position.
            Vector3 result = Vector3.zero;
            if (item != null)
            {
                ItemImgCutData imgCutData = GetCutDataFromItem(item);
                // Fallback when no saved data or no matching instance is found.
                result = item.Root.transform.localPosition;
                foreach (var cutData in ImageCutManager.Instance.CutImageInstances)
                {
                    if (imgCutData != null && cutData.CutData.ItemId == imgCutData.ItemId)
                    {
                        string currentImageCutId = imgCutData.ItemId;
                        if (dicImageScalePosDeta.ContainsKey(currentImageCutId))
                        {
                            // Calling this also overwrites the before-cut snapshots for the item.
                            SaveBeforeCutImageInfo(imgCutData);
                            bool isScreenCorrelate = false;
                            if (dicCutShapeLocalPos.ContainsKey(currentImageCutId))
                            {
                                Vector2 vcObj = (Vector2)dicCutShapeLocalPos[currentImageCutId];
                                if (vcObj != Vector2.zero)
                                {
                                    isScreenCorrelate = true;
                                }
                            }

                            if (!isScreenCorrelate && dicImageScalePosDeta[currentImageCutId] != Vector2.zero)
                            {
                                imgCutData.ImageScalePosDelta = dicImageScalePosDeta[currentImageCutId];

                                Vector2 cView = Vector2.zero, vView = Vector2.zero;
                                // Folding the ratios here empties listScaleRatio, so a later
                                // rescale in CreateCutInstance has no ratios left to apply.
                                CalculateScaleArea(imgCutData, ref cView, ref vView);
                                imgCutData.ImageScalePosDelta = imgCutData.ImageScalePosDelta + new Vector2(cView.x, cView.y);
                            }
                        }

                        // A pending drag offset is added to the saved origin position.
                        if (dicAfaterDragCutImagePosDelta.ContainsKey(currentImageCutId))
                        {
                            Vector3 vdAftr = dicAfaterDragCutImagePosDelta[currentImageCutId];
                            if (vdAftr != Vector3.zero)
                            {
                                imgCutData.ImgoriginLocalPosition += vdAftr;
                            }
                        }

                        // The value comes from the saved origin plus the drag, so the first
                        // matching instance ends the search.
                        result = imgCutData.ImgoriginLocalPosition;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
