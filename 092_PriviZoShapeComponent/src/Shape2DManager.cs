/*
 * Coordinates creating, placing, restoring and editing 2D shapes. InsertShape loads the SVG text
 * into an SVGAssetNew and builds an ItemDataShape2D with packaged properties. It then adds the
 * item as CurrentSelect, shows the full-screen drag overlay and cross cursor, and sets
 * _shapeInitButNotShow. MonoSvgDragOrClick on that overlay then calls OnMouseClick, or the
 * OnBeginDrag/OnDrag/OnEndDrag sequence. These forward to ShapeDragBase and SvgDragEvent and
 * finish the item with GenerateComplete. A press off the overlay calls CancelCreatingShape
 * instead. CreatInstanceForParse rebuilds runtime objects for restored records. Property methods
 * act on ShapeModule's selected item, and gizmo methods forward to SvgDragBase.
 */
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;
using PriviZo;
using NSVGImporter;
using NSVGImporter.Data;

namespace PriviZo.ShapeComponent
{
    public class Shape2DManager
    {
        private static Shape2DManager _instance;

        /// <summary>
        /// Every access sets QualitySettings.antiAliasing to 8, then creates the single instance on
        /// first use.
        /// </summary>
        public static Shape2DManager Instance
        {
            get
            {
                QualitySettings.antiAliasing = 8;
                return _instance ?? (_instance = new Shape2DManager());
            }
        }

        private bool cammultisel;

        /// <summary>
        /// Set by AddItem during InsertShape. The click and drag handlers act on it, and only
        /// OnDrag checks it for null.
        /// </summary>
        public ItemShape2D CurrentSelect { get; private set; }

        /// <summary>
        /// True only while InsertShape runs.
        /// </summary>
        public bool IsInsert
        {
            get;
            set;
        }

        private readonly IShapeInsertDrag currentdrag;

        private readonly IGizmosDrag currentGizmosdrag;

        /// <summary>
        /// SvgDragEvent builds its overlay under ShapeModule.Instance.MainCanvas, so ShapeModule
        /// must be usable before the first Instance access. Camera.main is read once here and kept
        /// by the drag handler.
        /// </summary>
        private Shape2DManager()
        {
            CurrentSelect = null;
            _shape2Shape2DFactory = new Shape2DFactory();
            _dragEvent = new SvgDragEvent();
            currentdrag = new ShapeDragBase();
            (currentdrag as ShapeDragBase).SetCamera(Camera.main);

            currentGizmosdrag = new SvgDragBase();
        }

        private readonly SvgDragEvent _dragEvent;

        public SvgDragEvent DragEvent { get { return _dragEvent; } }

        private bool _isDrag = false;

        public bool IsDrag
        {
            get
            {
                return _isDrag;
            }
            set
            {
                _isDrag = value;
            }
        }


        public bool SupportFillTexture = true;

        private readonly Shape2DFactory _shape2Shape2DFactory;

        public Shape2DFactory Shape2DFactory
        {
            get
            {
                return _shape2Shape2DFactory;
            }
        }

        public GameObject InsertShape(ShapeTypeGroup gGroup, ShapeBasicType type, string svgcontent, Transform parent, string name = "DefaultShape")
        {
            IsInsert = true;

            // Fits the overlay to the current viewport before it is shown.
            DragEvent.ResetSize();
            var _svgasset = new SVGAssetNew();
            var item = Shape2DFactory.FactoryGetInstance(type, gGroup);
            // The second RuntimeLoad argument is true only for the LINE group. The same choice is
            // made in InsertShapeForCut and CreatInstanceForParse.
            if (gGroup == ShapeTypeGroup.LINE)
            {
                _svgasset.RuntimeLoad(svgcontent, true);
            }
            else
            {
                _svgasset.RuntimeLoad(svgcontent, false);
            }

            // For bracket and brace shapes, every SVGPathElement directly under the root is marked
            // not closed. Nested elements are not visited. This must run before PackageProperty
            // reads the asset.
            if (ShapeBasicType.leftSquareBracket == type || ShapeBasicType.rightSquareBracket == type
                                                         || ShapeBasicType.leftBrace == type || ShapeBasicType.rightBrace == type
                                                         || ShapeBasicType.doubleBrace == type || ShapeBasicType.doubleBrace_Big == type)
            {
                for (int i = 0; i < _svgasset.Document.rootElement.elementList.Count; i++)
                {
                    var temItem = _svgasset.Document.rootElement.elementList[i] as SVGImporter.Rendering.SVGPathElement;
                    if (temItem != null)
                    {
                        temItem.IsClosedShape = false;
                    }
                }
            }

            Shape2DProperty shape2DProperty = Shape2DFactory.PackageProperty(type, gGroup, _svgasset);
            ItemDataShape2D temData = new ItemDataShape2D(_svgasset, shape2DProperty);
            temData.CurrentShape = type;
            temData.CurrentGroup = gGroup;
            // AddItem also sets CurrentSelect, which the later click and drag handlers use.
            var go = AddItem(temData, parent, name);
            DealDragAndClick();

            // For lines, the factory item is taken to be an ArrowsLineBaseItem. It is parented to
            // the new root before Initiate runs.
            if (gGroup == ShapeTypeGroup.LINE)
            {
                (item as ArrowsLineBaseItem).ParentItem = go.transform;
                (item as ArrowsLineBaseItem).Initiate();
            }
            DragEvent.ShowCrossCursor();

            IsInsert = false;

            // The callback gets true here, after DealDragAndClick sent false. Setting the flag
            // lets a press off the overlay cancel the shape that was just added.
            ShapeModuleEvent.OnEditorObjectSelectionClearEventCallBack.Invoke(true);
            _shapeInitButNotShow = true;
            return go;
        }

        /// <summary>
        /// Builds an ItemShape2D from a Shape without creating a GameObject, selecting it or
        /// showing the overlay. Undo recording is turned off for the build and back on before
        /// returning.
        /// </summary>
        public ItemShape2D InsertShapeForCut(Shape shape)
        {
            ShapeModuleEvent.OnUndoRedoCanRecordEventCallBack.Invoke(false);
            var _svgasset = new SVGAssetNew();
            var item = Shape2DFactory.FactoryGetInstance(shape.ShapeType, shape.GroupType);
            if (shape.GroupType == ShapeTypeGroup.LINE)
            {
                _svgasset.RuntimeLoad(shape.SvgContent, true);
            }
            else
            {
                _svgasset.RuntimeLoad(shape.SvgContent, false);
            }

            Shape2DProperty shape2DProperty = Shape2DFactory.PackageProperty(shape.ShapeType, shape.GroupType, _svgasset);
            ItemDataShape2D temData = new ItemDataShape2D(_svgasset, shape2DProperty);

            ItemShape2D itemShape2DData = new ItemShape2D(temData);

            ShapeModuleEvent.OnUndoRedoCanRecordEventCallBack.Invoke(true);
            return itemShape2DData;
        }

        /// <summary>
        /// 由于记录只记录ItemDataShape2D数据
        /// 还原ItemShape2D不包含camvoid之类的操作
        /// </summary>
        /// <param name="itemShape2D"></param>
        public void CreatInstanceForParse(ItemShape2D itemShape2D)
        {
            // SvgDoc empty means no SVG text was stored, so the default SVG for CurrentShape is
            // fetched from ShapeInfo.
            ItemDataShape2D itemData = itemShape2D.ItemDataShape2D;
            SVGAssetNew _svgasset = new SVGAssetNew();

            var basicType = itemData.CurrentShape;
            //这里不拿数据是防止数据量大时传输的数据太大
            if (string.IsNullOrEmpty(itemData.SvgDoc))
            {
                // GetShapeSVGData returns an empty string when the type has no entry in
                // Shape.json.
                var svgcontent = ShapeInfo.Instance.GetShapeSVGData(basicType);
                if (itemData.CurrentGroup == ShapeTypeGroup.LINE)
                {
                    _svgasset.RuntimeLoad(svgcontent, true);
                }
                else
                {
                    _svgasset.RuntimeLoad(svgcontent, false);
                }
            }
            else
            {
                if (itemData.CurrentGroup == ShapeTypeGroup.LINE)
                {
                    _svgasset.RuntimeLoad(itemData.SvgDoc, true);
                }
                else
                {
                    _svgasset.RuntimeLoad(itemData.SvgDoc, false);
                }
            }

            // Same open-path step as in InsertShape, applied to the restored asset.
            if (ShapeBasicType.leftSquareBracket == basicType || ShapeBasicType.rightSquareBracket == basicType
                                                              || ShapeBasicType.leftBrace == basicType || ShapeBasicType.rightBrace == basicType
                                                              || ShapeBasicType.doubleBrace == basicType
                                                              || ShapeBasicType.doubleBrace_Big == basicType)
            {
                for (int i = 0; i < _svgasset.Document.rootElement.elementList.Count; i++)
                {
                    var temItem = _svgasset.Document.rootElement.elementList[i] as SVGImporter.Rendering.SVGPathElement;
                    if (temItem != null)
                    {
                        temItem.IsClosedShape = false;
                    }
                }
            }
            var item = Shape2DFactory.FactoryGetInstance(itemData.CurrentShape, itemData.CurrentGroup);

            Shape2DProperty shape2DProperty = Shape2DFactory.PackageProperty(itemData.CurrentShape, itemData.CurrentGroup,
                _svgasset);
            // Saved line and fill data replace the defaults from PackageProperty, only where both
            // the property part and the saved data exist.
            if (shape2DProperty.LineStyleProperty != null&&itemData.LineData != null)
            {
                shape2DProperty.LineStyleProperty.LineData = itemData.LineData;
            }
            if (shape2DProperty.FillProperty != null && itemData.FillData != null)
            {
                shape2DProperty.FillProperty.FillData = itemData.FillData;
            }

            // CurrentType must be assigned first, since the next two lines set Property and
            // SvgAssets on it.
            itemShape2D.CurrentType = item;
            itemShape2D.CurrentType.Property = shape2DProperty;
            itemShape2D.CurrentType.SvgAssets = _svgasset;

            // ByParseFlag is set before Initiate so that the line item knows it is being restored,
            // not newly drawn.
            if (itemData.CurrentGroup == ShapeTypeGroup.LINE)
            {
                (item as ArrowsLineBaseItem).ParentItem = itemShape2D.Root.transform;
                (item as ArrowsLineBaseItem).ByParseFlag = true;
                (item as ArrowsLineBaseItem).Initiate();
            }
        }

        /// <summary>
        /// If AddItemFunc is registered, it creates the GameObject and CurrentSelect is looked up
        /// from it through ShapeItemManager. The name argument is used only in the fallback path,
        /// which creates the ItemShape2D directly.
        /// </summary>
        private GameObject AddItem(ItemDataShape2D temData, Transform parent, string name = "DefaultShape")
        {
            if (ShapeModuleEvent.AddItemFunc != null)
            {
                var go = ShapeModuleEvent.AddItemFunc(temData, parent);
                CurrentSelect = ShapeItemManager.Instance.GetItemShape(go);
                return go;
            }

            ItemShape2D temDataShape2D = new ItemShape2D(temData);
            temDataShape2D.Create(parent == null ? null : parent.gameObject, null);
            temDataShape2D.Root.name = name;
            CurrentSelect = temDataShape2D;
            return temDataShape2D.Root;
        }

        /// <summary>
        /// Sends false to the selection-clear callback, then shows the overlay as the topmost
        /// sibling so it receives the next click or drag.
        /// </summary>
        private void DealDragAndClick()
        {
            ShapeModuleEvent.OnEditorObjectSelectionClearEventCallBack.Invoke(false);
            DragEvent.StartDragOrClick(true);
        }

        /// <summary>
        /// Returns a clone, so changes to the result do not reach the live item until passed to
        /// SetProperty. Returns null when nothing is selected.
        /// </summary>
        public Shape2DProperty GetProperty()
        {
            var item = ShapeModule.Instance.CurrentSelectedItemInstance;
            if (item != null)
            {
                return item.CurrentType.Property.Clone();
            }

            return null;
        }

        /// <summary>
        /// shapeStyleId -1 is the default passed on when no style id is given.
        /// </summary>
        public void SetProperty(Shape2DProperty data, bool needRecord = true, int shapeStyleId = -1)
        {
            var item = ShapeModule.Instance.CurrentSelectedItemInstance;
            if (item != null)
            {
                item.OnUpdateProperty(data, shapeStyleId, needRecord);
            }
        }

        public void ChangeShapeType(string svgcontent, ShapeBasicType shapetype)
        {
            var item = ShapeModule.Instance.CurrentSelectedItemInstance;
            if (item != null)
            {
                item.OnUpdateSvgFile(svgcontent, shapetype, true, true);
            }
        }

        /// <summary>
        /// Same as SetProperty with recording on and style id -1.
        /// </summary>
        public void Brush(Shape2DProperty data)
        {
            SetProperty(data);
        }


        /// <summary>
        /// Order: the drag handler places the shape at the click, then it is refreshed and
        /// selection is activated. The overlay is hidden and listeners are told, the pending flag
        /// is cleared, and GenerateComplete runs last.
        /// </summary>
        public void OnMouseClick(Vector3 insertpoint)
        {
            currentdrag.OnMouseClick(insertpoint);

            CurrentSelect.Fresh(true);

            ShapeModuleEvent.OnEditorObjectSelectionActive.Invoke();

            DragEvent.StartDragOrClick(false);

            ShapeModuleEvent.OnMouseClickEventCallBack.Invoke(CurrentSelect, insertpoint);

            _shapeInitButNotShow = false;

            CurrentSelect.GenerateComplete();
        }

        public void OnBeginDrag(Vector3 startpoint)
        {
            // Listeners are told before SvgDragEvent records Start and shows the cursor.
            ShapeModuleEvent.OnBeginDragEventCallBack.Invoke(CurrentSelect, startpoint);

            DragEvent.OnBeginDrag(startpoint);

            currentdrag.OnBeginDrag(startpoint);
        }

        public void OnEndDrag()
        {
            // SvgDragEvent resets Start and Svgscare and restores the cursor before the drag
            // handler ends. The overlay was already hidden by MonoSvgDragOrClick.
            DragEvent.OnEndDrag();

            currentdrag.OnEndDrag();

            //拖拽后清除所有选中状态
            ShapeModuleEvent.OnEndDragEventClearSelectionCallBack.Invoke();

            CurrentSelect.SyncData();

            ShapeModuleEvent.OnEndDragEventCallBack.Invoke(CurrentSelect);

            _shapeInitButNotShow = false;

            CurrentSelect.GenerateComplete();
        }

        public void OnDrag(Vector3 endPoint)
        {
            if (CurrentSelect == null)
            {
                Debug.LogError("CurrentSelect: is null");
                return;
            }

            // Svgscare, SvgTranslate and Center are updated from Start to this point before the
            // drag handler uses the new point.
            _dragEvent.CalculateVector2Offset(endPoint);

            currentdrag.OnDrag(endPoint);
        }


        public void GizmosDragBegin(Vector3 mousePosition)
        {
            // currentGizmosdrag is always set in the constructor. The check only guards against it
            // being null.
            if (currentGizmosdrag != null)
            {
                currentGizmosdrag.BeginDrag(mousePosition);
            }
        }

        public void GizmosOnDrag(Vector3 mousePosition, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo,
            Vector3 dragGizmo)
        {
            if (currentGizmosdrag != null)
            {
                currentGizmosdrag.OnDrag(mousePosition, curScaleBallIndex, reverseGizmo, dragGizmo);
            }
        }

        public void GizmosOnEndDrag(GizmoOpDirection curScaleBallIndex)
        {
            if (currentGizmosdrag != null)
            {
                currentGizmosdrag.OnEndDrag(curScaleBallIndex);
            }
        }

        /// <summary>
        /// True from the end of InsertShape until the shape is placed by a click or drag, or cancelled.
        /// </summary>
        private bool _shapeInitButNotShow = false;

        /// <summary>
        /// Mouse click drag
        /// </summary>
        public void CancelCreatingShape()
        {
            if (!_shapeInitButNotShow)
            {
                return;
            }

            DragEvent.ResetCursor();

            DragEvent.StartDragOrClick(false);

            ShapeModuleEvent.OnCancelCreatingShapeEventCallBack.Invoke(CurrentSelect);

            _shapeInitButNotShow = false;
        }
    }
}
