/*
 * DragCreateShape adds a new 2D shape to the current page by pressing and dragging, or clicking,
 * on a DragRect GameObject that Init creates. Init saves and turns off box-line drawing, gizmo
 * interaction, object dragging and object selection while creation is active; Release puts them
 * back. A mouse down builds the item through CreateShape and fixes the plane point and parent
 * scale. Later drag, end-drag and click events use these to turn screen points into a position and
 * sizeDelta in ScaleShape. End-drag and click fall back to a 100-pixel default box and then pass
 * the item to onEndCreateShape. ShapeIcon and ShapeStyleIcon are empty.
 */
using PriviZo.ActionComponent;
using PriviZo.DataProvider;
using PriviZo.ShapeComponent;
using NSVGImporter.Data;
using SVGImporter;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using DG.Tweening;
using System;
using BasicOperation;
using GalroRo;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using CameraManager = SylaTec.CameraManager;
using MathfHelper = BasicOperation.MathfHelper;

namespace EltaTix
{
    /// <summary>
    /// 形状图标类
    /// </summary>
	internal class ShapeIcon
	{

    }

    /// <summary>
    /// 形状样式图标
    /// </summary>
	internal class ShapeStyleIcon
	{

    }

    /// <summary>
    /// 创建形状
    /// </summary>
    internal class DragCreateShape : IDragCreate
    {

        /// <summary>
        /// Raised with the created item after an end-drag or a click; Release clears it.
        /// </summary>
        public Action<ItemShape2D> onEndCreateShape;
        public Action onMouseDownAction;
        public Action onCancel;

        /// <summary>
        /// Its mouse-down, drag, end-drag and click events drive the whole creation; Init creates
        /// it and Release destroys it.
        /// </summary>
        private DragRect _dragRect;
        private ItemShape2D _itemShape2D;
        private Shape _shape;
        /// <summary>
        /// World position of the new item right after CreateShape; every screen-to-plane conversion
        /// intersects a plane through this point.
        /// </summary>
        private Vector3 _panelPoint;
        /// <summary>
        /// Parent lossyScale, used to turn world distances on the plane into local sizeDelta units.
        /// </summary>
        private Vector3 _parentScale;
        private float _mouseDownTime;

        /// <summary>
        /// Values read before Init turns these settings off, so RestoreGizmo can write back the
        /// earlier state instead of forcing true.
        /// </summary>
        private bool _gizmoISDrawBoxLineEnabled;
        private bool _gizmoDragEnabled;

        /// <summary>
        /// Lets Release run only once, whether it is called directly or from the finalizer.
        /// </summary>
        private bool _released = false;
        #region 属性

        public ItemShape2D itemShape
        {
            get
            {
                return _itemShape2D;
            }
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Falls back to Release; after an explicit Release the _released flag makes this do
        /// nothing.
        /// </summary>
        ~DragCreateShape()
        {
            Release();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="shape"></param>
        public void Init(Shape shape)
        {
            // Reset so an instance set up again by Init can be released again.
            _released = false;

            Regeist();

            _shape = shape;
            // A fresh GameObject that carries a DragRect component; the four handlers below are
            // unhooked in Release before it is destroyed.
            _dragRect = new GameObject("DragRect", new Type[] { typeof(DragRect) }).GetComponent<DragRect>();
            _dragRect.onMouseDown += OnMouseDown;
            _dragRect.onDrag += OnDrag;
            _dragRect.onEndDrag += OnEndDrag;
            _dragRect.onMouseClick += OnMouseClick;

            // Each setting is saved before it is switched off. Gizmo interaction and object
            // selection are not saved, and RestoreGizmo turns them back on unconditionally.
            _gizmoISDrawBoxLineEnabled = SelectionManager.Instance.ISDrawBoxLineEnabled;
            SelectionManager.Instance.ISDrawBoxLineEnabled = false;
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(false);
            _gizmoDragEnabled = OperationManager.Instance.DragEnabled;
            OperationManager.Instance.DragEnabled = false;
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(false);
        }

        public void Regeist()
        {
            DragCreateUtility.Regeist(this);
        }

        public void Unregesit()
        {
            DragCreateUtility.Unregeist(this);
        }

        /// <summary>
        /// Only raises onCancel; it does not call Release, so teardown is left to the subscriber.
        /// </summary>
        public void Cancel()
        {
            if (onCancel != null)
            {
                onCancel.Invoke();
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 鼠标按下操作(新创建一个图形)
        /// </summary>
        /// <param name="point"></param>
        private void OnMouseDown(Vector2 point)
        {
            _mouseDownTime = Time.realtimeSinceStartup;

            // CreateShape sets _itemShape2D; the lines below read its transform.
            CreateShape(_shape);

            _parentScale = _itemShape2D.Root.transform.parent.lossyScale;
            // Read after CreateShape has run ItemHelper.AdaptionPosition, so the plane depth comes
            // from wherever that call placed the item, even though its position is overwritten
            // just below.
            _panelPoint = _itemShape2D.Root.transform.position;

            Vector2 mousePoint = point;
            Camera mainCamera = CameraManager.MainCamera;
            if (mainCamera != null)
            {
                // If the main camera has a ViewCanvasComp, the raw point is remapped by
                // GetMousePosByCurView using the screen size; otherwise it is used unchanged. The
                // same step repeats in every handler.
                CanvasPlugin.ViewCanvasComp viewCanvasComp = mainCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                if (viewCanvasComp != null)
                {
                    mousePoint = viewCanvasComp.GetMousePosByCurView(mousePoint.x, mousePoint.y, Screen.width, Screen.height);
                }
            }

            // Moves the new item to where the pointer ray meets the plane.
            _itemShape2D.Root.transform.position = GetShapePanelPoint(mousePoint);

            if (onMouseDownAction != null)
            {
                onMouseDownAction.Invoke();
            }
        }

        //拖动旋转图形
        private void OnDrag(Vector2 startPoint, Vector2 curPoint)
        {
            Vector2 startPos = startPoint;
            Vector2 curPos = curPoint;
            Camera mainCamera = CameraManager.MainCamera;
            if (mainCamera != null)
            {
                CanvasPlugin.ViewCanvasComp viewCanvasComp = mainCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                if (viewCanvasComp != null)
                {
                    startPos = viewCanvasComp.GetMousePosByCurView(startPos.x, startPos.y, Screen.width, Screen.height);
                    curPos = viewCanvasComp.GetMousePosByCurView(curPos.x, curPos.y, Screen.width, Screen.height);
                }
            }

            // fitSize is false, so the rect follows the drag exactly, with no per-type height
            // factor.
            ScaleShape(startPos, curPos, false);

        }

        /// <summary>
        /// 拖动结束图片缩放初始化
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="curPoint"></param>
        private void OnEndDrag(Vector2 startPoint, Vector2 curPoint)
        {

            // A drag that left either side at 1 unit or less gets the default-size box, the same
            // one a click makes.
            RectTransform rectTransform = _itemShape2D.Root.transform as RectTransform;
            //拖动的时候形状太小
            if (rectTransform.sizeDelta.x <= 1.0f || rectTransform.sizeDelta.y <= 1.0f)
            {
                Vector2 mousePoint = curPoint;
                Camera mainCamera = CameraManager.MainCamera;
                if (mainCamera != null)
                {
                    CanvasPlugin.ViewCanvasComp viewCanvasComp = mainCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                    if (viewCanvasComp != null)
                    {
                        mousePoint = viewCanvasComp.GetMousePosByCurView(mousePoint.x, mousePoint.y, Screen.width, Screen.height);
                    }
                }

                // Default box corner: 100 screen pixels along +x and 100 along -y from the
                // pointer.
                ScaleShape(mousePoint, new Vector2(mousePoint.x + 100, mousePoint.y - 100), true);
            }

            OnCreatedShape();

        }

        /// <summary>
        /// 鼠标点击创建默认大小的形状
        /// </summary>
        /// <param name="point"></param>
        private void OnMouseClick(Vector2 point)
        {
            Vector2 mousePoint = point;
            Camera mainCamera = CameraManager.MainCamera;
            if (mainCamera != null)
            {
                CanvasPlugin.ViewCanvasComp viewCanvasComp = mainCamera.gameObject.GetComponent<CanvasPlugin.ViewCanvasComp>();
                if (viewCanvasComp != null)
                {
                    mousePoint = viewCanvasComp.GetMousePosByCurView(mousePoint.x, mousePoint.y, Screen.width, Screen.height);
                }

            }


            // With end = (x+100, y-100), neither of the first three direction checks in ScaleShape
            // matches, so both scale signs come out positive.
            ScaleShape(mousePoint, new Vector2(mousePoint.x + 100, mousePoint.y - 100), true);


            OnCreatedShape();

        }

        /// <summary>
        /// 根据缩放图形
        /// 参考图像拖动缩略图算法
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        private void ScaleShape(Vector2 startScreenPoint, Vector2 endScreenPoint, bool fitSize)
        {
            // Does nothing until CreateShape has produced an item.
            if (_itemShape2D != null)
            {
                Vector3 startPanelPoint = GetShapePanelPoint(startScreenPoint);
                Vector3 endPanelPoint = GetShapePanelPoint(endScreenPoint);

                // Puts the item's origin at the midpoint of the two plane points.
                _itemShape2D.Root.transform.position = (startPanelPoint + endPanelPoint) / 2.0f;

                // This third corner shares start.x and end.y. Its plane distances to the end and
                // start points give the width and height along the screen axes. For example, with
                // parent scale 2 and points 200 apart horizontally, the width is 100.
                var mousePoint = new Vector2(startScreenPoint.x, endScreenPoint.y);
                var cornerPoint = GetShapePanelPoint(mousePoint);

                Vector2 worldScale = new Vector2(
                    Vector3.Distance(endPanelPoint, cornerPoint) / _parentScale.x,
                    Vector3.Distance(startPanelPoint, cornerPoint) / _parentScale.y);

                Vector2 sizeDelta = worldScale;


                RectTransform targetRect = _itemShape2D.Root.transform as RectTransform;

                // Per-type defaults: ThreeSquareU, TipS and ThreeArrowTag scale the height by 0.7,
                // 0.2125 and 0.88, so a 100×100 box becomes 100×21.25 for TipS. The Fresh,
                // CurveLeftUp and RollInside types instead get an x localScale of 0.08 and keep
                // sizeDelta.
                if (fitSize)
                {

                    if (_itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.ThreeSquareU)
                    {
                        sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y * 0.7f);
                    }
                    else if (_itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.TipS)
                    {
                        sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y * 0.2125f);
                    }
                    else if (_itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.ThreeArrowTag)
                    {
                        sizeDelta = new Vector2(sizeDelta.x, sizeDelta.y * 0.88f);
                    }

                    else if (_itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.GeneralFresh ||
                            _itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.ProfessionFresh)
                    {
                        targetRect.localScale = new Vector3(0.08f, 1f, 1f);
                    }
                    else if (_itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.CurveLeftUp ||
                            _itemShape2D.ItemDataShape2D.CurrentShape == ShapeBasicType.RollInside)
                    {
                        targetRect.localScale = new Vector3(0.08f, 1f, 1f);
                    }
                }



                targetRect.sizeDelta = sizeDelta;
                // The x term is always zero. The y term moves the rect by half the height removed
                // above, e.g. (100 - 21.25) / 2 = 39.375 for TipS, and it is zero when no factor
                // was applied.
                targetRect.anchoredPosition += new Vector2(-worldScale.x + sizeDelta.x, worldScale.y - sizeDelta.y) * 0.5f;

                Vector3 localScale = targetRect.localScale;
                // Only the signs change, so magnitudes such as the 0.08 x scale stay. When end.x ≥
                // start.x and end.y > start.y, x stays positive and y is flipped. The mixed < and
                // <= send equal coordinates to exactly one branch, and equal points fall through
                // to the last one.
                if (startScreenPoint.x <= endScreenPoint.x && startScreenPoint.y < endScreenPoint.y) //右下
                {
                    localScale.x = Mathf.Abs(localScale.x);
                    localScale.y = -Mathf.Abs(localScale.y);
                }
                else if (startScreenPoint.x > endScreenPoint.x && startScreenPoint.y <= endScreenPoint.y)//左下
                {
                    localScale.x = -Mathf.Abs(localScale.x);
                    localScale.y = -Mathf.Abs(localScale.y);
                }
                else if (startScreenPoint.x >= endScreenPoint.x && startScreenPoint.y > endScreenPoint.y) //左上
                {
                    localScale.x = -Mathf.Abs(localScale.x);
                    localScale.y = Mathf.Abs(localScale.y);
                }


                else //右上
                {
                    localScale.x = Mathf.Abs(localScale.x);
                    localScale.y = Mathf.Abs(localScale.y);
                }

                targetRect.localScale = localScale;

                //刷新
                _itemShape2D.Fresh(false);
            }
        }

        /// <summary>
        /// 形状创建函数
        /// </summary>
        private void OnCreatedShape()
        {
            // Passes _itemShape2D as it is now; it is null when no shape was created.
            if (onEndCreateShape != null)
            {
                onEndCreateShape.Invoke(_itemShape2D);
            }
        }

        public void Release()
        {
            if (_released == false)
            {
                // Settings are restored before the drag rect goes away.
                RestoreGizmo();

                if (_dragRect != null)
                {
                    _dragRect.onMouseDown -= OnMouseDown;
                    _dragRect.onDrag -= OnDrag;
                    _dragRect.onEndDrag -= OnEndDrag;
                    _dragRect.onMouseClick -= OnMouseClick;
                    UnityEngine.Object.Destroy(_dragRect.gameObject);

                }
                _dragRect = null;
                // Only the reference is dropped; the created item stays on the page it was added
                // to.
                _itemShape2D = null;
                onEndCreateShape = null;
                onMouseDownAction = null;

                _released = true;
                // Unregistering comes last, after all other teardown.
                Unregesit();
            }
        }

        private void RestoreGizmo()
        {
            // Only these two settings go back to their saved values; the other two calls switch
            // interaction back on whatever it was before.
            SelectionManager.Instance.ISDrawBoxLineEnabled = _gizmoISDrawBoxLineEnabled;
            OperationManager.Instance.DragEnabled = _gizmoDragEnabled;
            MonoSingletonBase<EasyGizmoManager>.Instance.InteractableAllGizmo2D(true);
            MonoSingletonBase<EditorObjectSelection>.Instance.SetEnabled(true);

        }

        #endregion

        #region 坐标计算

        /// <summary>
        /// 通过屏幕坐标获取形状坐标系对应的坐标
        /// </summary>
        /// <param name="screenPoint"></param>
        /// <returns></returns>
        private Vector3 GetShapePanelPoint(Vector2 screenPoint)
        {
            // Casts a ray from the main camera through the screen point and intersects it with the
            // plane through _panelPoint whose normal is the camera forward axis. All points
            // therefore lie on one plane parallel to the view.
            Vector3 itemPanelPoint = new Vector3();
            Ray ray = CameraManager.MainCamera.ScreenPointToRay(screenPoint);
            MathfHelper.CalPlaneLineIntersectPoint(CameraManager.MainCamera.transform.forward, _panelPoint, ray.direction, ray.origin, out itemPanelPoint);
            return itemPanelPoint;
        }

        #endregion

       

        #region  创建形状
        /// <summary>
        /// 创建形状
        /// </summary>
        /// 创建形状，这里只需要关注两个参数
        /// ShapeBasicType 形状的类型编号 参考ShapeBasicType定义的变量
        private ItemShape2D CreateShape(Shape shape)
        {
            // Cleared first, so a null shape returns null.
            _itemShape2D = null;
            if (shape != null)
            {
                SVGAssetNew sourceSvgAsset = new SVGAssetNew();
                IItemShape itemShape = Shape2DManager.Instance.Shape2DFactory.FactoryGetInstance(shape.ShapeType,shape.GroupType);

                // RuntimeLoad gets true as its second argument only for group
                // ShapeTypeGroup.鲜花线不抠色.
                if (shape.GroupType == ShapeTypeGroup.鲜花线不抠色)
                {
                    sourceSvgAsset.RuntimeLoad(shape.SvgContent, true, null);
                }
                else
                {
                    sourceSvgAsset.RuntimeLoad(shape.SvgContent, false, null);
                }

                // For CurveLeftUp, RollInside, GeneralFresh, ProfessionFresh, Bubble and Branch,
                // every SVGPathElement in the root's elementList is marked open. The item's fill
                // type is later set to None.
                bool bClosedTag = true;
                if (ShapeBasicType.CurveLeftUp == shape.ShapeType || ShapeBasicType.RollInside == shape.ShapeType || ShapeBasicType.GeneralFresh == shape.ShapeType
                    || ShapeBasicType.ProfessionFresh == shape.ShapeType || ShapeBasicType.Bubble == shape.ShapeType || ShapeBasicType.Branch == shape.ShapeType)
                {
                    bClosedTag = false;

                    var listElements = sourceSvgAsset.Document.rootElement.elementList;

                    for (int index = 0; index < listElements.Count; index++)
                    {
                        SVGPathElement path = listElements[index] as SVGPathElement;
                        if (path != null)
                        {
                            path.IsClosedShape = false;
                        }
                    }

                }    

                // One property object is shared by the item data and the factory instance.
                SVGImporter.Shape2DProperty prop = Shape2DManager.Instance.Shape2DFactory.PackageProperty(shape.ShapeType, shape.GroupType, sourceSvgAsset);
                var itemData = new ItemDataShape2D(sourceSvgAsset, prop);
                itemShape.Property = prop;
                itemShape.SvgAssets = sourceSvgAsset;
                itemData.CurrentShape = shape.ShapeType;
                // Width and height start at zero; ScaleShape sets the real size later through
                // sizeDelta.
                itemData.Width = 0f;
                itemData.Height = 0f;
                itemData.CurrentGroup = shape.GroupType;

                var go = ShapeModule.Instance.CreateShape(itemData, null);
                _itemShape2D = ShapeModule.Instance.GetShape(go);
                if (bClosedTag == false)
                {
                    _itemShape2D.CurrentType.Property.FillProperty.FillData.FillType = NSVGImporter.Data.FillType.None;
                }

                // Added to the current file's current page before AdaptionPosition, which is given
                // that page's item list.
                FileManager.Instance.AddItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, _itemShape2D);

                ItemHelper.AdaptionPosition(_itemShape2D, FileManager.Instance.CurrentFile.CurrentPage.ListItems);
            }
            return _itemShape2D;
        }

        #endregion
    }
}
