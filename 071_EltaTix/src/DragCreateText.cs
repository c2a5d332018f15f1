/*
 * Runs one drag-or-click session that creates a floating text item on the current page. Init
 * registers the session and spawns a DragRect whose mouse events drive it. It saves and switches
 * off box drawing, gizmo dragging and object selection, cancels through onCancel on any selection
 * or state change, and queues an inverted-cross cursor. A drag draws an outline rectangle. Ending
 * the drag or a click calls Release to undo this setup, and CreateText then builds the item from
 * the screen rectangle and opens text input for it.
 */
using System.IO;
using Autofac;
using BasicOperation;
using GalroRo;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using Vectrosity;
using ND3DPPTCommon;
using EltaTix.CursorSystem;
using SylaTec;
using UnityEngine;
using CameraManager = SylaTec.CameraManager;
using CursorManager = EltaTix.CursorSystem.CursorManager;
using MathfHelper = BasicOperation.MathfHelper;

namespace EltaTix
{
    internal sealed class DragCreateText : IDragCreate
    {
        public TextDirection TextDirection
        {
            get
            {
                return _textInfo.textDirection;
            }
        }

        /// <summary>
        /// Called with the new item at the end of CreateText, only when a current file and page
        /// exist.
        /// </summary>
        public System.Action<ItemText> onCreateText;

        /// <summary>
        /// Raised by Cancel, and by any selection change or state transition while the session is
        /// listening.
        /// </summary>
        public System.Action onCancel;

        /// <summary>
        /// Copied into every created item; also supplies the direction and font used for the
        /// minimum size.
        /// </summary>
        private TextInfo _textInfo;

        private DragRect _dragRect;

        /// <summary>
        /// Value before Init, restored by RestoreGizmo.
        /// </summary>
        private bool _gizmoISDrawBoxLineEnabled;

        /// <summary>
        /// Value before Init, restored by RestoreGizmo.
        /// </summary>
        private bool _gizmoDragEnabled;

        private VectorLine _vectorLine;

        private bool _isRelease = false;


        public void Init(TextInfo textInfo)
        {
            // Registered first; Release unregisters it as its last step.
            Regeist();
            this._textInfo = textInfo;
            _isRelease = false;

            // Each Init spawns a new DragRect object; Release destroys it.
            _dragRect = new GameObject("DragRect", typeof(DragRect)).GetComponent<DragRect>();
            _dragRect.onMouseDown += OnMouseDown;
            _dragRect.onBeginDrag += OnBeginDrag;
            _dragRect.onDrag += OnDrag;
            _dragRect.onEndDrag += OnEndDrag;
            _dragRect.onMouseClick += OnMouseClick;

            // The previous value is saved before it is switched off, so it can be put back as it
            // was.
            _gizmoISDrawBoxLineEnabled = SelectionManager.Instance.ISDrawBoxLineEnabled;
            SelectionManager.Instance.ISDrawBoxLineEnabled = false;
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(false);

            _gizmoDragEnabled = OperationManager.Instance.DragEnabled;
            OperationManager.Instance.DragEnabled = false;
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(false);

            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
            // enterUIAction supplies Arrow as the style to use over UI.
            CursorManager.Enqueue(new CursorInfo() { cursorStyle = CursorStyle.Inverted_Cross, priority = 51, enterUIAction = OnMouseEnterUI });
        }

        public void Release()
        {
            if (!(_isRelease))
            {
                // 因为销毁Dest对象并不会立即销毁，期间可能存在多次调用Release现象，
                // 所以增加_isRelease标记，防止多次调用Release。
                _isRelease = true;
                RestoreGizmo();
                if (_dragRect != null)
                {
                    _dragRect.onMouseDown -= OnMouseDown;
                    _dragRect.onDrag -= OnDrag;
                    _dragRect.onEndDrag -= OnEndDrag;
                    _dragRect.onMouseClick -= OnMouseClick;
                    Object.Destroy(_dragRect.gameObject);
                }
                _dragRect = null;
                CursorManager.Dequeue(CursorStyle.Inverted_Cross);
                // Both styles are dequeued because the session can end before a drag, with only
                // the inverted cross queued, or after one, with the cross queued.
                CursorManager.Dequeue(CursorStyle.Cross);

                DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
                PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
                DestroyVectorLine();
                Unregesit();
            }
        }

        public void Regeist()
        {
            DragCreateUtility.Regeist(this);
        }

        public void Unregesit()
        {
            DragCreateUtility.Unregeist((this));
        }

        public void Cancel()
        {
            if (onCancel != null)
            {
                onCancel();
            }
        }

        private void OnMouseDown(Vector2 point)
        {

        }

        /// <summary>
        /// 开始拖拽
        /// </summary>
        private void OnBeginDrag(Vector2 startPoint, Vector2 curPoint)
        {
            // The cross replaces the inverted cross while the drag lasts.
            CursorManager.Enqueue(new CursorInfo() { cursorStyle = CursorStyle.Cross, priority = 51 });
            CursorManager.Dequeue(CursorStyle.Inverted_Cross);
            string assetPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/selectboxmat.ab");
            Material mat = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Material>(assetPath, "SelectBoxLine");
            // Five points let MakeRect close the rectangle back to its first corner.
            _vectorLine = new VectorLine("Selection", new Vector2[5], mat, 1.0f, LineType.Continuous, Joins.Fill);
            _vectorLine.textureScale = 4.0f;

        }

        private void OnDrag(Vector2 startPoint, Vector2 curPoint)
        {
            // Start and current screen points are opposite corners; redrawn on every drag event.
            _vectorLine.MakeRect(startPoint, curPoint);
            _vectorLine.Draw();
        }


        private void OnEndDrag(Vector2 startPoint, Vector2 curPoint)
        {
            // Release comes before creation, so settings are restored and the selection listener
            // is gone; a selection change during creation can then not raise onCancel.
            Release();
            Vector3 pos1 = startPoint;
            Vector3 pos2 = curPoint;
            Camera camera = CameraManager.MainCamera;
            if (camera != null)
            {
                var viewCanvasComp = camera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                if (viewCanvasComp != null)
                {
                    // Both corners are mapped into the current view using the main window's size.
                    var rect = BasicOperation.Win32.GetWndRectByUnityRect(AppManager.MainWindowHandle);
                    pos1 = viewCanvasComp.GetMousePosByCurView(pos1.x, pos1.y, rect.width, rect.height);
                    pos2 = viewCanvasComp.GetMousePosByCurView(pos2.x, pos2.y, rect.width, rect.height);
                }
            }
            CreateText(pos1, pos2);
        }

        private void OnMouseClick(Vector2 point)
        {
            Release();
            // A click gives a zero-size rectangle; CreateText then falls back to the minimum size.
            Vector2 center = point;
            Camera camera = CameraManager.MainCamera;
            if (camera != null)
            {
                var viewCanvasComp = camera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                if (viewCanvasComp != null)
                {
                    center = viewCanvasComp.GetMousePosByCurView(center.x, center.y, Screen.width, Screen.height);
                }
            }

            CreateText(center, center);
        }

        private void CreateText(Vector2 startPoint, Vector2 endPoint)
        {
            // Without a current file and page nothing is created and onCreateText is not called.
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                ProfilerLog.StartRecord("文本-创建文本");
                ItemDataText itemData = new ItemDataText();
                itemData.CopyFrom(this._textInfo);

                ItemText itemText = new ItemText(itemData);

                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);
                ItemHelper.AdaptionPosition(itemText, FileManager.Instance.CurrentFile.CurrentPage.ListItems);

                //文本框缩放处理
                float fontSize = Mathf.RoundToInt(Text3DScreenHelper.ConvertScreenSizeToWord(FileManager.Instance.CurrentFile.CurrentPage, itemText, 23 * ScreenResolutionHelper.ScaleRatio));
                itemText.RichInfo.size = fontSize;
                // Applies the size to the whole text, from index 0 to its length.
                SelectionRichEffect.SetSelectionRichEffect(itemText.ParagraphInfo, RichTextTagType.Size, fontSize.ToString(), 0, itemText.Text.Length);
                //调整漂浮文字位置
                float width = Mathf.Abs(startPoint.x - endPoint.x);
                float height = Mathf.Abs(startPoint.y - endPoint.y);

                // dis1 is the screen diagonal and dis2 is the same diagonal on the plane through
                // the item root, so their ratio is pixels per world unit. Example: corners
                // (100,100) and (400,500) give width 300, height 400 and dis1 500. If dis2 is 5,
                // the ratio is 100, giving a world size of 3 by 4 before division by the page
                // scale.
                float dis1 = Vector2.Distance(startPoint, endPoint);
                Vector3 tempPoint1 = GetTextPanelPoint(startPoint, itemText.Root.transform.position);
                Vector3 tempPoint2 = GetTextPanelPoint(endPoint, itemText.Root.transform.position);
                float dis2 = Vector3.Distance(tempPoint1, tempPoint2);

                float worldWidth = 0;
                float worldHeight = 0;
                // For a click dis2 is 0, so width and height stay 0 and the minimums below apply.
                if (!Mathf.Approximately(dis2, 0))
                {
                    float ratio = dis1 / dis2;
                    worldWidth = width / ratio;
                    worldHeight = height / ratio;
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                    {
                        worldWidth /= FileManager.Instance.CurrentFile.CurrentPage.Root.transform.localScale.x;
                        worldHeight /= FileManager.Instance.CurrentFile.CurrentPage.Root.transform.localScale.y;
                    }
                }
                float charWidth;
                float charHeight;
                // Largest glyph size for the session font at its size and character spacing.
                FlyingText.GetFontMaxCharWidthAndHeight(_textInfo.fontFamilyName, _textInfo.size, _textInfo.characterSpacing, out charWidth,out charHeight);

                // 应用最小宽高;
                bool infinityLineWidth;
                // Unlimited line width is set only when the side along the reading direction was
                // too small. So a click always gives one glyph plus padding with unlimited line
                // width.
                if (FlyingText.IsVertical(_textInfo.textDirection))
                {
                    // 如果文本为竖向，高度为最小控制手柄，宽度为文本宽高
                    if (worldWidth < charWidth)
                    {
                        worldWidth = charWidth + Text3DSetting.PaddingWidth * 2;
                    }

                    infinityLineWidth = false;
                    if (worldHeight < charHeight)
                    {
                        worldHeight = charHeight + Text3DSetting.PaddingHeight * 2;
                        infinityLineWidth = true;
                    }
                }
                else
                {
                    // 如果文本为横向，宽度为最小控制手柄，高度为文本宽高
                    if (worldHeight < charHeight)
                    {
                        worldHeight = charHeight + Text3DSetting.PaddingHeight * 2;
                    }

                    infinityLineWidth = false;
                    if (worldWidth < charWidth)
                    {
                        worldWidth = charWidth + Text3DSetting.PaddingWidth * 2;
                        infinityLineWidth = true;
                    }
                }
                

                itemText.IsInfinityLineWidth = infinityLineWidth;
                itemText.Width = worldWidth;
                itemText.Height = worldHeight;
                // Chosen from the background in the copied data: none fits the box to the words,
                // any other value wraps inside a fixed box.
                itemText.TextAdaption = itemText.itemDataText.effectBackTypeEnum == (int)EffectBackGround.EffectBackTypeEnum.None ? TextAdaption.AdaptionByWord : TextAdaption.NoAdaptionButWrapText;

                // Centres the item on the midpoint of the two screen points, at the root's current
                // depth.
                itemText.Root.transform.position = GetTextPanelPoint((startPoint + endPoint) * 0.5f, itemText.Root.transform.position);
                //赋予默认数据
                itemText.effectBackTypeEnum = TextBackgroundJson.ReadJson();
                // A fixed box (NoAdaptionButWrapText) is forced when the default background read from JSON is not None.
                // Otherwise the adaption chosen from the copied data stays.
                if (itemText.effectBackTypeEnum != (int)EffectBackGround.EffectBackTypeEnum.None)
                {
                    itemText.TextAdaption = TextAdaption.NoAdaptionButWrapText;
                }
                // Called after all size, adaption and background fields are set.
                itemText.UpdateText();
                itemText.SyncData();

                DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnAddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemText);

                Text3DInputUtility.Instance.ShowInput<FlyingText3DInput>(itemText);
                ProfilerLog.EndRecord();
                if (onCreateText != null)
                {
                    onCreateText(itemText);
                }
            }
        }

        /// <summary>
        /// Casts a camera ray through the screen point and intersects it with a plane through
        /// textPanelPoint whose normal is the camera forward, a plane parallel to the screen at the
        /// item's depth. The DrawRay call only shows in the editor's Scene view.
        /// </summary>
        private Vector3 GetTextPanelPoint(Vector2 screenPoint, Vector3 textPanelPoint)
        {
            Vector3 posInPlane = new Vector3();
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(screenPoint);
            Debug.DrawRay(ray.origin, ray.direction * 300, Color.blue);
            MathfHelper.CalPlaneLineIntersectPoint(CameraManager.MainCamera.transform.forward, textPanelPoint, ray.direction, ray.origin, out posInPlane);
            return posInPlane;
        }

        /// <summary>
        /// Box drawing and dragging return to their saved values, while 2D gizmo interaction and
        /// object selection are set back to enabled.
        /// </summary>
        private void RestoreGizmo()
        {
            SelectionManager.Instance.ISDrawBoxLineEnabled = _gizmoISDrawBoxLineEnabled;
            OperationManager.Instance.DragEnabled = _gizmoDragEnabled;
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(true);
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(true);
        }


        private void DestroyVectorLine()
        {
            if (_vectorLine != null)
            {
                // Destroy takes the field by ref; the field is also set to null afterwards.
                VectorLine.Destroy(ref _vectorLine);
            }
            _vectorLine = null;
        }

        private void OnSelectedItemsChange(System.Collections.Generic.List<BaseInstance> items)
        {
            // Any selection change during the session cancels it through onCancel.
            onCancel();
        }

        private void OnStateTransition(object sender, StateTransitionEventArgs e)
        {
            // Any state transition during the session cancels it through onCancel.
            onCancel();
        }

        /// <summary>
        /// Gives Arrow as the cursor over UI and returns true.
        /// </summary>
        private bool OnMouseEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.Arrow;
            return true;
        }
    }
}
