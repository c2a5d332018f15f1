/*
 * Drives pointer interaction for 3D text items in the editor. Every hit counts as a selection,
 * each gesture decides whether a drag moves the item or is left to text editing, and the
 * text-input cursor changes as the pointer crosses the text area. Editing is enabled on pointer
 * enter or on a transition to the Edit state, but only while box-line drawing is on. The input
 * field opens on pointer down inside the text. Gizmo scaling writes the item's width and height
 * and resets its scale to unit size; on release it enforces a minimum box size and moves the item.
 * A helper gizmo child object exists only while this item is in the current selection.
 */
using System.Collections;
using System.Collections.Generic;
using Autofac;
using BasicOperation;
using GalroRo;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using EltaTix.CursorSystem;
using SylaTec;
using UnityEngine;
using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
using PrevScaleInfo = PriviZo.ShapeComponent.PrevScaleInfo;
using CursorManager = EltaTix.CursorSystem.CursorManager;

namespace EltaTix {
    public sealed class TextHandler : PPTMouseEventHandler {
        #region Property

        /// <summary>
        /// Decided again at each drag start. DragMove passes to the base class only while this is
        /// true.
        /// </summary>
        private bool _isCanDragMove = true;
        /// <summary>
        /// True only while the pointer is over the item, box-line drawing is on and the editor is
        /// not in Play state. It gates opening the input, cursor tracking and drag blocking.
        /// </summary>
        private bool _isCanEditText = false;
        /// <summary>
        /// This flag and the next are kept opposite. Together they make the cursor queue once on
        /// entering the text area and release once on leaving, instead of every frame.
        /// </summary>
        private bool _isPrevMouseEnterEditArea = false;
        private bool _isPrevMouseOutEditArea = true;
        private ItemText _itemText = null;
        private TextObjectInfo _textInfo = null;
        /// <summary>
        /// Static, so all text handlers share it. It holds each item's TextAdaption from its first
        /// scaling step until scaling ends; then the value is restored and the entry removed.
        /// </summary>
        private static Dictionary<ItemText, TextAdaption> _dicScalingText = new Dictionary<ItemText, TextAdaption>();

        private ItemText thisItemText {
            get {
                // A null lookup result is not cached, so the lookup runs again on each access
                // until the item is found.
                return _itemText ??  (_itemText = FileManager.Instance.GetItem(gameObject) as ItemText);
            }
        }

        #endregion

        #region Unity Method

        protected override void OnEnable() {
            base.OnEnable();
            // Paired with the removals in OnDisable, so a disabled handler gets no selection or
            // state events.
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
        }

        protected override void OnDisable() {
            base.OnDisable();
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
            PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
        }

        public override bool IsGameObjectSelected(Vector3 screenPoint, Camera selectCam, out Vector3 selectionWorldPoint, bool bPreciseInterSect = false) {
            // Every hit routed to this handler counts as selected, and the world point is reported
            // as zero.
            selectionWorldPoint = Vector3.zero;
            return true;
        }

        public override bool IsGameObjectSelectedInBox(Vector2 rectStart, Vector2 rectEnd, Camera cam) {
            return true;
        }

        public override OperateGizmoTypes GetOperateGizmoType() {
            return OperateGizmoTypes.All;
        }

        public override ObjectType GetObjectType() {
            return ObjectType.none;
        }

        #endregion

        public override void OnPointerDownPrecisely(UnityEngine.EventSystems.PointerEventData eventData) {
            base.OnPointerDownPrecisely(eventData);

            if (_isCanEditText) {
                var textInfo = GetTextObjectInfo();
                if (textInfo != null && textInfo.MouseIsInText()) {
                    var input = GetComponent<FlyingText3DInput>();
                    if (input == null) {
                        SelectThisItemText();
                        // The input is created only when this object has none. Its end-edit
                        // listener checks the cursor again after editing ends.
                        input = Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(FileManager.Instance.GetItem(gameObject) as ItemText);
                        input.onEndEdit.AddListener(OnEndEditText);
                        // MouseIsInText is queried again after the input is shown. If the text
                        // fills its box and the pointer now counts as outside, the edit-area
                        // cursor is released.
                        if (textInfo.fillFull && !textInfo.MouseIsInText()) {
                            OnMouseExitEditArea(textInfo);
                        }
                    } else if (!input.IsFocus) {
                        SelectThisItemText();
                        input.enabled = true;
                    }
                }
            }
        }

        public override void OnBeginDragPrecisely(UnityEngine.EventSystems.PointerEventData eventData) {
            base.OnBeginDragPrecisely(eventData);

            // Reset at every drag start, so a block from the last gesture does not carry over.
            _isCanDragMove = true;
            if (_isCanEditText) {
                var input = GetComponent<FlyingText3DInput>();
                if (input != null) {
                    // A focused input blocks moving. Otherwise, a drag that starts inside the text
                    // area also does not move the item.
                    _isCanDragMove = !input.IsFocus;
                }
                if (_isCanDragMove) {
                    var textInfo = GetTextObjectInfo();
                    if (textInfo != null) {
                        _isCanDragMove = !textInfo.MouseIsInText();
                    }
                }
            }
        }

        public override void DragMove() {
            if (_isCanDragMove) {
                base.DragMove();
            }
        }

        public override void OnPointerEnterPrecisely(UnityEngine.EventSystems.PointerEventData eventData) {
            base.OnPointerEnterPrecisely(eventData);
            // Editing is possible only with box-line drawing on and the editor outside Play state.
            _isCanEditText = SelectionManager.Instance.ISDrawBoxLineEnabled && PPTStateManager.Instance.CurState != FSMStateEnum.Play;
        }

        public override void OnPointerExitPrecisely(UnityEngine.EventSystems.PointerEventData eventData) {
            base.OnPointerExitPrecisely(eventData);

            _isCanEditText = false;
            // Releases the input cursor if the pointer left while over the text area, because
            // Update stops tracking once editing is off.
            if (_isPrevMouseEnterEditArea) {
                OnMouseExitEditArea(GetTextObjectInfo());
            }
        }

        protected override void Update() {
            base.Update();
            // Polls the pointer every frame while editing is possible and no input has focus. The
            // previous-state flags turn this polling into one enqueue on entry and one dequeue on
            // exit.
            if (_isCanEditText) {
                var input = GetComponent<FlyingText3DInput>();
                if (input == null || !input.IsFocus) {
                    var textInfo = GetTextObjectInfo();
                    if (textInfo != null) {
                        bool inText = textInfo.MouseIsInText();
                        if (inText) {
                            if (!_isPrevMouseEnterEditArea) {
                                OnMouseEnterEditArea(textInfo);
                            }
                        } else {
                            if (!_isPrevMouseOutEditArea) {
                                OnMouseExitEditArea(textInfo);
                            }
                        }
                    }
                }
            }
        }

        private void OnMouseEnterEditArea(TextObjectInfo textInfo) {
            _isPrevMouseEnterEditArea = true;
            _isPrevMouseOutEditArea = false;

            // Vertical text directions get the vertical input cursor, and horizontal ones get the
            // horizontal cursor. The entry is bound to this object with priority 1.
            CursorStyle cursor = FlyingText.IsVertical( textInfo.textDirection) ? CursorStyle.Input_V : CursorStyle.Input_H;
            CursorManager.Enqueue(new CursorInfo() { cursorStyle = cursor, bindObj = gameObject, priority = 1, enterUIAction = OnEditAreaCursorEnterUI });
        }

        private void OnMouseExitEditArea(TextObjectInfo textInfo) {
            _isPrevMouseOutEditArea = true;
            _isPrevMouseEnterEditArea = false;

            CursorStyle cursor = FlyingText.IsVertical( textInfo.textDirection) ? CursorStyle.Input_V : CursorStyle.Input_H;
            // Dequeues the style computed from the text direction, so entry and exit need the same
            // direction for the styles to match.
            CursorManager.Dequeue(cursor);
        }

        /// <summary>
        /// Passed as the enter-UI callback of the queued cursor. It reports the arrow style and
        /// returns true.
        /// </summary>
        private bool OnEditAreaCursorEnterUI(out CursorStyle cursorStyle) {
            cursorStyle = CursorStyle.Arrow;
            return true;
        }

        private void SelectThisItemText() {
            List<PriviZo.DataProvider.BaseData.BaseInstance> selections = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
            // With zero or one item selected, the selection is left as it is. Otherwise it is
            // narrowed to this text item alone.
            if (selections == null || selections.Count <= 1) {
                return;
            }

            ItemText itemText = FileManager.Instance.GetItem(gameObject) as ItemText;
            if (itemText == null) {
                return;
            }

            ItemSelection selection = DependencyInjection.Container.Resolve<ItemSelection>();
            List<PriviZo.DataProvider.BaseData.BaseInstance> select = new List<PriviZo.DataProvider.BaseData.BaseInstance>();
            select.Add(itemText);
            selection.Select(select);
        }

        /// <summary>
        /// Sealed with an empty body, so the base behaviour of this hook is skipped for text items.
        /// </summary>
        protected sealed override void AutoDealDynamicModel() { }

        public override PrevScaleInfo OnPrevScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection dragDirection) {
            PrevScaleInfo prevScaleInfo = new PrevScaleInfo();
            var itemText = item as ItemText;
            if (itemText != null) {
                // Text without a minimum size gets a default PrevScaleInfo that sets no limits.
                if (itemText.MinSize != Vector2.zero) {
                    prevScaleInfo.minSize = itemText.MinSize;
                    // 文本不允许翻转缩放
                    prevScaleInfo.isForbiddenFlip = true;
                }
            }
            return prevScaleInfo;
        }

        public override void OnScalingObject(PriviZo.DataProvider.BaseData.BaseInstance item,Vector2 prevScale, Vector2 afterScale, GizmoOperateDirection operateDirection) {
            ItemText itemText = item as ItemText;
            if (itemText != null) {
                var trans = itemText.TransModel;
                // The item gets a fixed line width taken from the scaled collider size.
                itemText.IsInfinityLineWidth = false;
                var boxCollider = trans.GetComponent<BoxCollider>();
                // Collider size times the absolute scale gives the box size. For example, a
                // collider 2 wide at scale x -3 gives a width of 6.
                float colliderW = boxCollider.size.x * Mathf.Abs(trans.localScale.x);
                float colliderH = boxCollider.size.y * Mathf.Abs(trans.localScale.y);
                var width = colliderW;
                var height = colliderH;
                if (width <= 0) {
                    // When the collider width is zero, the local x scale is used as the width. The
                    // height below follows the same rule.
                    if (Mathf.Approximately(colliderW, 0)) {
                        width = trans.localScale.x;
                    } else {
                        width = colliderW;
                    }
                }
                if (height <= 0) {
                    if (Mathf.Approximately(colliderH, 0)) {
                        height = trans.localScale.y;
                    } else {
                        height = colliderH;
                    }
                }
                itemText.Width = width;
                itemText.Height = height;

                // 恢复缩放翻转值
                var scaleFlipX = trans.localScale.x >= 0 ? 1 : -1;
                // The size now lives in Width and Height, so the scale keeps only its sign. For
                // example, local scale (-3, 2, 1) becomes (-1, 1, 1).
                var scaleFlipY = trans.localScale.y >= 0 ? 1 : -1;
                trans.localScale = new Vector3(scaleFlipX, scaleFlipY, 1);

                // Only the first step of a scaling gesture stores the adaption. This way the value
                // restored at the end is the item's own setting, not IndentWhenOverflowed.
                if (!_dicScalingText.ContainsKey(itemText)) {
                    _dicScalingText[itemText] = itemText.TextAdaption;
                }
                itemText.TextAdaption = TextAdaption.IndentWhenOverflowed;
                itemText.UpdateText(true);
            }
        }

        public override void OnScalingOver(PriviZo.DataProvider.BaseData.BaseInstance item, GizmoOperateDirection operateDirection) {
            if (item is ItemText) {
                var itemText = item as ItemText;
                var textObjectInfo = itemText.TransModel.GetComponentInChildren<TextObjectInfo>();
                // The widest line's minimum width, raised below to the item's minimum size less
                // padding, is the smallest text extent the box may shrink to.
                float maxLineLength = textObjectInfo.GetLineMinWidth();
                float boxWidthOrHei = 0; // 当向正方向拉伸的 边框要缩小到最小的那个长度 计算之前长度相减的差值 向正方向拉空间应增加此差值的一半
                int fix = 1; // 修正固定边(另一边不变) 向负方向拉伸 给旧的本地坐标 增加向正方向期望的偏移量
                bool isX = true;
                if (FlyingText.IsVertical(itemText.TextDirection)) {
                    if (maxLineLength < itemText.MinSize.y - itemText.Padding.Vertical) {
                        maxLineLength = itemText.MinSize.y - itemText.Padding.Vertical;
                    }
                    // isX is false only for the LowerCenter handle on vertical text and the
                    // MiddleLeft handle on horizontal text. It is passed to AutoAdjustBorder.
                    isX = operateDirection != GizmoOperateDirection.LowerCenter;
                    // A box smaller than the minimum is enlarged to the minimum plus padding, and
                    // the growth is kept in boxWidthOrHei. Upper handles set fix to -1.
                    if (textObjectInfo.GetTextBoxHeight() < maxLineLength) {
                        textObjectInfo.height = maxLineLength + itemText.Padding.Vertical;
                        boxWidthOrHei = textObjectInfo.height - itemText.Height;
                        itemText.Height = textObjectInfo.height;
                        if (operateDirection == GizmoOperateDirection.UpperCenter ||
                            operateDirection == GizmoOperateDirection.UpperLeft ||
                            operateDirection == GizmoOperateDirection.UpperRight) {
                            fix = -1;
                        }
                    }
                } else {
                    if (maxLineLength < itemText.MinSize.x - itemText.Padding.Horizontal) {
                        maxLineLength = itemText.MinSize.x - itemText.Padding.Horizontal;
                    }
                    isX = operateDirection != GizmoOperateDirection.MiddleLeft;
                    // Example: a minimum line width of 80 with horizontal padding 10 gives a box
                    // width of 90. If the item was 60 wide, boxWidthOrHei is 30.
                    if (textObjectInfo.GetTextBoxWidth() < maxLineLength) {
                        textObjectInfo.width = maxLineLength + itemText.Padding.Horizontal;
                        boxWidthOrHei = textObjectInfo.width - itemText.Width;
                        itemText.Width = textObjectInfo.width;
                        if (operateDirection == GizmoOperateDirection.MiddleRight ||
                            operateDirection == GizmoOperateDirection.UpperRight ||
                            operateDirection == GizmoOperateDirection.LowerRight) {
                            fix = -1;
                        }
                    }
                }
                Vector3 newPos;
                textObjectInfo.AutoAdjustBorder(out newPos, isX);

                // The position from AutoAdjustBorder moves by half the growth along the item's
                // right or up axis, scaled by its lossy scale. With growth 30, scale 1 and fix -1,
                // the shift is 15 units in the negative direction.
                if (boxWidthOrHei > 0) {
                    if (FlyingText.IsVertical(textObjectInfo.textDirection)) {
                        newPos = newPos + itemText.TransModel.up * itemText.TransModel.lossyScale.y * boxWidthOrHei * 0.5f * fix;
                    } else {
                        newPos = newPos + itemText.TransModel.right * itemText.TransModel.lossyScale.x * boxWidthOrHei * 0.5f * fix;
                    }
                }

                // The stored adaption is restored before UpdateText, so the final layout and the
                // check below use the item's own setting.
                TextAdaption textAdaption;
                if (_dicScalingText.TryGetValue(itemText, out textAdaption)) {
                    itemText.TextAdaption = textAdaption;
                    _dicScalingText.Remove(itemText);
                }
                itemText.Position = newPos;
                // The size captured before the update is passed by ref to AdjustBorder for the
                // font-size pass.
                Vector3 preTextSize = Text3DUtility.GetTextSize(textObjectInfo, textObjectInfo.transform);
                itemText.UpdateText(false);
                if (itemText.TextAdaption != TextAdaption.IndentWhenOverflowed) { // 调整边框后再次缩放字号 因为底层设定自动调整字号时 垂直方向变换方式是BoundsAlignment.Up
                    var verticalAlign = textObjectInfo.verticalAlign;
                    // Middle alignment is set only while AdjustBorder runs, and the item's own
                    // alignment is put back afterwards.
                    textObjectInfo.verticalAlign = VerticalAlign.Middle;
                    FlyingText3DInput.AdjustBorder(textObjectInfo, textObjectInfo.transform, ref preTextSize);
                    textObjectInfo.verticalAlign = verticalAlign;
                }

                // Fits the gizmo to the item's new size and position.
                EasyGizmoManager.Instance.AdjustHandler(itemText.TransModel.gameObject);
            }
        }

        #region 文本gizmo调整显示的位置和大小

        private GameObject textAdjustGizmo;

        private void OnSelectedItemsChange(List<PriviZo.DataProvider.BaseData.BaseInstance> items) {
            TextAdjustGizmoHandle(items);
        }

        private void TextAdjustGizmoHandle(List<PriviZo.DataProvider.BaseData.BaseInstance> items) {
            // The gizmo exists only while this item is among the selected items. Any other
            // selection destroys it.
            if (items != null && thisItemText != null && items.Contains(thisItemText)) {
                if (textAdjustGizmo == null) {
                    // Created once with a BoxCollider, on the same layer and with the same tag as
                    // this object.
                    textAdjustGizmo = new GameObject("TextAdjustGizmo", typeof(BoxCollider));
                    textAdjustGizmo.layer = gameObject.layer;
                    textAdjustGizmo.tag = gameObject.tag;
                }
                // Parenting keeps local values. The adjust component is added only if it is
                // missing, and it is told to follow this transform.
                textAdjustGizmo.transform.SetParent(transform, false);
                if (textAdjustGizmo.GetComponent<ItemSelectAdjustGizmo>() == null) {
                    ItemSelectAdjustGizmo itemSelectAdjustGizmo = textAdjustGizmo.AddComponent<ItemSelectAdjustGizmo>();
                    itemSelectAdjustGizmo.SetItemTran(transform);
                }
            } else {
                DestroyAdjustGizmo();
            }
        }

        private void DestroyAdjustGizmo() {
            if (textAdjustGizmo != null) {
                Destroy(textAdjustGizmo);
                textAdjustGizmo = null;
            }
        }

        #endregion

        #region 状态切换的处理

        private void OnStateTransition(object sender, StateTransitionEventArgs e) {
            // Entering Edit restores editing from the box-line setting. Every other state turns
            // editing off.
            if (e.CurState == FSMStateEnum.Edit) {
                _isCanEditText = SelectionManager.Instance.ISDrawBoxLineEnabled;
            } else {
                _isCanEditText = false;
            }
        }

        #endregion

        #region 编辑文本处理

        private void OnEndEditText(string text) {
            var textInfo = GetTextObjectInfo();
            // Only text that fills its box checks the cursor again after editing. The pointer
            // state at the end of the edit is passed along.
            if (textInfo != null && textInfo.fillFull) {
                StartCoroutine(WaitDealEndEditText(textInfo.MouseOverText(false)));
            }
        }

        private IEnumerator WaitDealEndEditText(bool mouseOverText) {
            // Deferred to the end of the frame before the pointer is tested again.
            yield return new WaitForEndOfFrame();
            var textInfo = GetTextObjectInfo();
            if (textInfo != null) {
                // If the pointer is still over the text, the cursor follows whether it is inside
                // the edit area. If it is no longer over the text but was when editing ended, the
                // cursor is released and pointer enter/exit is checked again at the current mouse
                // position.
                if (textInfo.MouseOverText()) {
                    if (textInfo.MouseIsInText()) {
                        OnMouseEnterEditArea(textInfo);
                    } else {
                        OnMouseExitEditArea(textInfo);
                    }
                } else if (mouseOverText) {
                    OnMouseExitEditArea(textInfo);
                    var pointData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                    pointData.position = Input.mousePosition;
                    PreciseMouseEventManager.Instance.CheckPointerEnterAndExit(pointData);
                }
            }
        }

        #endregion

        #region 提升性能 缓存

        private TextObjectInfo GetTextObjectInfo() {
            // A missing component is not cached, so GetComponent runs again on the next call.
            if (_textInfo == null) {
                _textInfo = GetComponent<TextObjectInfo>();
            }
            return _textInfo;
        }

        #endregion
    }
}
