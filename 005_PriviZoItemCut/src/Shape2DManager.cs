/*
 * Coordinates interactive creation and editing of SVG-based 2D shapes on a canvas. Shape2DManager
 * is a lazily created singleton. It loads SVG content into an SVGAssetNew, builds a property set
 * through Shape2DFactory, creates the item and tracks it as CurrentSelect. SvgDragEvent owns a
 * full-screen overlay rect, the drag start point, the scale, direction and centre derived from a
 * drag, and the cross cursor. Insertion opens the overlay and sets a pending flag; OnMouseClick,
 * or the sequence OnBeginDrag, OnDrag, OnEndDrag, finishes the shape and clears the flag, and
 * CancelCreatingShape aborts it. Progress is reported through ShapeModuleEvent callbacks, while
 * property and type edits go to CutShapeModule's currently selected item.
 */
using PriviZo.ShapeComponent;
using SVGImporter;
using SVGImporter.Rendering;
using UnityEngine;

namespace PriviZo.ItemCut
{
    public class Shape2DManager
    {
      
        /// <summary>
        /// Backing field for Instance, created on first access and never reset by this class.
        /// </summary>
        private static Shape2DManager _instance;
        public bool SupportFillTexture = true;

        private bool cammultisel;
        /// <summary>
        /// Point-placement and drag handler for inserted shapes, a ShapeDragBase that is given
        /// Camera.main once, at construction.
        /// </summary>
        private readonly IShapeInsertDrag currentdrag;
        /// <summary>
        /// Handler for gizmo drags on an existing shape, fed by the three Gizmos methods.
        /// </summary>
        private readonly IGizmosDrag currentGizmosdrag;
        private readonly SvgDragEvent _dragEvent;


        private readonly Shape2DFactory _shape2Shape2DFactory;
        /// <summary>
        /// True from InsertShape until the shape is finished by OnMouseClick or OnEndDrag or
        /// aborted by CancelCreatingShape; CancelCreatingShape does nothing while it is false.
        /// </summary>
        private bool _shapeInitButNotShow = false;
        private bool _isDrag = false;

        /// <summary>
        /// Constructing SvgDragEvent builds its overlay under CutShapeModule.Instance.MainCanvas,
        /// so CutShapeModule must be usable before the first Instance access.
        /// </summary>
        private Shape2DManager()
        {
            CurrentSelect = null;

            _shape2Shape2DFactory = new Shape2DFactory();
            _dragEvent = new SvgDragEvent();
            currentdrag = new ShapeDragBase();
            (currentdrag as ShapeDragBase)?.SetCamera(Camera.main);
            currentGizmosdrag = new SvgDragBase();
        }

        public static Shape2DManager Instance
        {
            // Sets anti-aliasing to 8 samples on every access, not only the first, then creates
            // the manager if needed.
            get
            {
                QualitySettings.antiAliasing = 8;
                return _instance ?? (_instance = new Shape2DManager());
            }
        }

        /// <summary>
        /// Set by AddItem during InsertShape and read by the click and drag handlers that finish
        /// that shape.
        /// </summary>
        public CutItemShape2D CurrentSelect { get; private set; }
        /// <summary>
        /// True only while InsertShape runs.
        /// </summary>
        public bool IsInsert { get; set; }

        public SvgDragEvent DragEvent
        {
            get { return _dragEvent; }
        }

        public bool IsDrag
        {
            get { return _isDrag; }
            set { _isDrag = value; }
        }

        public Shape2DFactory Shape2DFactory
        {
            get { return _shape2Shape2DFactory; }
        }
       

        /// <summary>
        /// 创建图形
        /// </summary>
        /// <param name="gGroup"></param>
        /// <param name="type"></param>
        /// <param name="svgcontent"></param>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        public GameObject InsertShape(ShapeTypeGroup gGroup, CutShapeBasicType type, string svgcontent, Transform parent, string name = "DefaultShape")
        {
            // Order matters: the overlay is fitted to the viewport, the SVG is loaded, bracket and
            // brace outlines are opened, the item is created and becomes CurrentSelect, and only
            // then is the overlay shown to wait for a click or drag. The Line group passes true as
            // RuntimeLoad's second argument and every other group passes false.
            IsInsert = true;
            DragEvent.ResetSize();
            var svg = new SVGAssetNew();
            // The drawer is used here only for the Line group, where it is attached to the new
            // item's transform and initiated.
            var draw = Shape2DFactory.FactoryGetInstance(type, gGroup);
            if (gGroup == ShapeTypeGroup.Line)
            {
                svg.RuntimeLoad(svgcontent, true);
            }
            else
            {
                svg.RuntimeLoad(svgcontent, false);
            }
            
            // For these six bracket and brace types, each path directly under the SVG root is
            // marked not closed before the properties are built from the SVG.
            if (type == CutShapeBasicType.leftSquareBracket || type == CutShapeBasicType.rightSquareBracket ||
                type == CutShapeBasicType.leftBrace || type == CutShapeBasicType.rightBrace ||
                type == CutShapeBasicType.doubleBrace || type == CutShapeBasicType.doubleBrace_Big)
            {
                for (var i = 0; i < svg.Document.rootElement.elementList.Count; i++)
                {
                    var element = svg.Document.rootElement.elementList[i];
                    if (element is SVGPathElement)
                        ((SVGPathElement)element).IsClosedShape = false;
                }
            }

            var property = Shape2DFactory.PackageProperty(type, gGroup, svg);
            var temData = new ItemDataShape2D(svg, property);
            temData.CurrentShape = type;
            temData.CurrentGroup = gGroup;
           
            // AddItem also sets CurrentSelect, which OnMouseClick, OnBeginDrag and OnEndDrag later
            // act on.
            GameObject newSvgShape = AddItem(temData, parent, name);

            // Clears leftover canvas selection and activates the drawing overlay.
            DealDragAndClick();
            if (gGroup == ShapeTypeGroup.Line)
            {
                ((ArrowsLineBaseItem)draw).ParentItem = newSvgShape.transform;
                ((ArrowsLineBaseItem)draw).Initiate();
            }
            DragEvent.ShowCrossCursor();
            IsInsert = false;
            // Raised with true here, after DealDragAndClick raised the same callback with false.
            ShapeModuleEvent.OnEditorObjectSelectionClearEventCallBack.Invoke(true);
            // Marks the shape as inserted but not yet placed, which enables CancelCreatingShape.
            _shapeInitButNotShow = true;
            
            return newSvgShape;
        }

        /// <summary>
        /// Builds a shape from a catalog Shape under a parent without user interaction. Undo
        /// recording is switched off while CutShapeModule creates the item and back on before
        /// returning. Width and Height start at 0, and the group id is "Shape2D=" plus parentID, so
        /// parentID "7" gives "Shape2D=7". Unlike InsertShape, bracket paths are not opened and
        /// CurrentSelect is not changed.
        /// </summary>
        public CutItemShape2D InsertShapeForCut(Shape shape, Transform parent, string parentID)
        {         
            ShapeModuleEvent.OnUndoRedoCanRecordEventCallBack.Invoke(false);
            var svg = new SVGAssetNew();
            var draw = Shape2DFactory.FactoryGetInstance(shape.ShapeType, shape.GroupType);
            if (shape.GroupType == ShapeTypeGroup.Line)
            {
                svg.RuntimeLoad(shape.SvgContent, true);
            }
            else
            {
                svg.RuntimeLoad(shape.SvgContent, false);
            }

            var property = Instance.Shape2DFactory.PackageProperty(shape.ShapeType, shape.GroupType, svg);
            
            var currentCompInfo = new ItemDataShape2D(svg, property);
            draw.Property = property;
            draw.SvgAssets = svg;
            currentCompInfo.CurrentShape = shape.ShapeType;
            currentCompInfo.Width = 0;
            currentCompInfo.Height = 0;
            currentCompInfo.CurrentGroup = shape.GroupType;
            string groupId = "Shape2D=" + parentID;
            GameObject shapeRoot = CutShapeModule.Instance.CreateShape(currentCompInfo, parent, groupId);
            CutItemShape2D shape2D = CutShapeModule.Instance.GetShape(shapeRoot);

            
            ShapeModuleEvent.OnUndoRedoCanRecordEventCallBack.Invoke(true);
            return shape2D;
        }
        
      /// <summary>
        /// 编辑过已有的图形 反解析生成对象
        /// </summary>
        /// <param name="itemShape2D"></param>
        public void CreatInstanceForParse(CutItemShape2D itemShape2D)
        {
            // Rebuilds the runtime drawer of an already edited item from its saved data.
            ItemDataShape2D temshape2d = itemShape2D.ItemDataShape2D;
            var svg = new SVGAssetNew();
            CutShapeBasicType shapeType = temshape2d.CurrentShape;
          
            // With no saved SVG document the catalog SVG for the shape type is used; ShapeInfo
            // returns an empty string for a type it does not list.
            if (string.IsNullOrEmpty(temshape2d.SvgDoc))
            {
                string svgContent = ShapeInfo.Instance.GetShapeSVGData(shapeType);
                if (temshape2d.CurrentGroup == ShapeTypeGroup.Line)
                {
                    svg.RuntimeLoad(svgContent, true);
                }
                else
                {
                    svg.RuntimeLoad(svgContent, false);
                }
                
            }
            else
            {
                if (temshape2d.CurrentGroup == ShapeTypeGroup.Line)
                {
                    svg.RuntimeLoad(temshape2d.SvgDoc, true);
                }
                else
                {
                    svg.RuntimeLoad(temshape2d.SvgDoc, false);
                }
                
            }
            // Same open-path rule as in InsertShape.
            if (shapeType == CutShapeBasicType.leftSquareBracket || shapeType == CutShapeBasicType.rightSquareBracket ||shapeType==CutShapeBasicType.leftBrace || shapeType == CutShapeBasicType.rightBrace ||
                shapeType == CutShapeBasicType.doubleBrace || shapeType == CutShapeBasicType.doubleBrace_Big)
            {
                for (var i = 0; i < svg.Document.rootElement.elementList.Count; i++)
                {
                    var element = svg.Document.rootElement.elementList[i];
                    if (element is SVGPathElement)
                        ((SVGPathElement)element).IsClosedShape = false;
                }
            }
            IItemShape draw = Shape2DFactory.FactoryGetInstance(temshape2d.CurrentShape, temshape2d.CurrentGroup);
            Shape2DProperty property = Shape2DFactory.PackageProperty(temshape2d.CurrentShape, temshape2d.CurrentGroup, svg);
            // Saved line and fill data replace the defaults only when both the default section and
            // the saved data exist.
            if (property.LineStyleProperty != null && temshape2d.LineData != null)
            {
                property.LineStyleProperty.LineData = temshape2d.LineData;
            }
            if (property.FillProperty != null && temshape2d.FillData != null)
            {
                property.FillProperty.FillData = temshape2d.FillData;
            }
            // The drawer gets a fresh property set and SVG on each call, replacing whatever
            // CurrentType held.
            itemShape2D.CurrentType = draw;
            itemShape2D.CurrentType.Property = property;
            itemShape2D.CurrentType.SvgAssets = svg;
            // ByParseFlag is set before Initiate, whereas InsertShape initiates the line drawer
            // without it.
            if (temshape2d.CurrentGroup == ShapeTypeGroup.Line)
            {
                ((ArrowsLineBaseItem)draw).ParentItem = itemShape2D.Root.transform;
                ((ArrowsLineBaseItem)draw).ByParseFlag = true;
                ((ArrowsLineBaseItem)draw).Initiate();
            }
        }
      
        /// <summary>
        /// When ShapeModuleEvent.AddItemFunc is registered, creation is delegated to it and the
        /// item is looked up in CutShapeItemManager. Otherwise a CutItemShape2D is built directly,
        /// with no parent object when parent is null. Both branches set CurrentSelect, and the name
        /// argument is applied only in the direct branch.
        /// </summary>
        private GameObject AddItem(ItemDataShape2D temData, Transform parent, string name = "DefaultShape")
        {
            if (ShapeModuleEvent.AddItemFunc != null)
            {
                GameObject shapeRoot=ShapeModuleEvent.AddItemFunc(temData,parent);
                CurrentSelect = CutShapeItemManager.Instance.GetItemShape(shapeRoot);
                return shapeRoot;
            }
            else
            {
                CutItemShape2D itemShape2D = new CutItemShape2D(temData);
                itemShape2D.Create(parent == null ? null : parent.gameObject, null);
                itemShape2D.Root.name = name;
                CurrentSelect = itemShape2D;
                return itemShape2D.Root;
            }
        }


        /// <summary>
        /// 编辑状态下创建图形
        /// </summary>
        private void DealDragAndClick()
        {
            //先处理画布遗留
            ShapeModuleEvent.OnEditorObjectSelectionClearEventCallBack.Invoke(false);
            // Passing true activates the overlay and moves it to the last sibling.
            DragEvent.StartDragOrClick(true);
        }





        /// <summary>
        /// GetProperty
        /// </summary>
        /// <returns></returns>
        public Shape2DProperty GetProperty()
        {
            // Reads CutShapeModule's current selection, not CurrentSelect, and returns null when
            // nothing is selected.
            var temComp = CutShapeModule.Instance.CurrentSelectedItemInstance;
            if (temComp != null)
            {
                return temComp.CurrentType.Property.Clone();
            }
            return null;
        }
        
        /// <summary>
        /// 更新属性
        /// </summary>
        /// <param name="data"></param>
        public void SetProperty(Shape2DProperty data, bool needRecord = true, int shapeStyleId = -1)
        {
            // Does nothing when nothing is selected; needRecord and shapeStyleId, -1 by default,
            // are passed on to OnUpdateProperty.
            var temComp = CutShapeModule.Instance.CurrentSelectedItemInstance;
            if (temComp != null)
            {
                temComp.OnUpdateProperty(data, shapeStyleId, needRecord, true);
            }
        }

        /// <summary>
        /// Replaces the selected item's SVG and shape type, and does nothing when nothing is
        /// selected.
        /// </summary>
        public void ChangeShapeType(string svgcontent,CutShapeBasicType shapetype)
        {
            var temComp = CutShapeModule.Instance.CurrentSelectedItemInstance;
            if (temComp != null)
            {
                temComp.OnUpdateSvgFile(svgcontent,shapetype, true, true);
            }
        }

        /// <summary>
        /// Applies the brush properties with SetProperty's defaults: needRecord true and style id
        /// -1.
        /// </summary>
        public void Brush(Shape2DProperty data)
        {
            SetProperty(data);
        }

        /// <summary>
        /// Finishes an inserted shape that was placed with a single click. The drag handler places
        /// it, the overlay closes, listeners get the shape and point, and the pending flag is
        /// cleared so a later cancel does nothing. It expects InsertShape to have set
        /// CurrentSelect.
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
           
            // Listeners are told before DragEvent stores the start point that OnDrag measures
            // from.
            ShapeModuleEvent.OnBeginDragEventCallBack.Invoke(CurrentSelect, startpoint);
            DragEvent.OnBeginDrag(startpoint);
            currentdrag.OnBeginDrag(startpoint);
        }

        public void OnEndDrag()
        {
            // DragEvent is reset first, which returns Start and Svgscare to their defaults and
            // restores the cursor before the shape's data is synced and listeners are notified.
            DragEvent.OnEndDrag();
            currentdrag.OnEndDrag();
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

            // DragEvent's scale, direction and centre are updated for this point before the drag
            // handler moves to it.
            _dragEvent.CalculateVector2Offset(endPoint);
            currentdrag.OnDrag(endPoint);
        }

        public void GizmosDragBegin(Vector3 mousePosition)
        {
            if (currentGizmosdrag != null)
            {
                currentGizmosdrag.BeginDrag(mousePosition);
            }
        }

        public void GizmosOnDrag(Vector3 mousePosition, GizmoOpDirection curScaleBallIndex, Vector3 reverseGizmo,
            Vector3 dragGizmo)
        {
            if (currentGizmosdrag!=null)
            {
                currentGizmosdrag.OnDrag(mousePosition, curScaleBallIndex, reverseGizmo, dragGizmo);
            }
        }

        public void GizmosOnEndDrag(GizmoOpDirection curScaleBallIndex)
        {
            if (currentGizmosdrag!=null)
            {
                currentGizmosdrag.OnEndDrag(curScaleBallIndex);
            }
        }

        #region 取消创建图形事件


        /// <summary>
        /// Aborts a shape that was inserted but never clicked or dragged: it restores the cursor,
        /// closes the overlay and hands CurrentSelect to the cancel listeners.
        /// </summary>
        public void CancelCreatingShape()
        {
            if (!_shapeInitButNotShow)
                return;
            DragEvent.ResetCursor();
            DragEvent.StartDragOrClick(false);
            ShapeModuleEvent.OnCancelCreatingShapeEventCallBack.Invoke(CurrentSelect);
            _shapeInitButNotShow = false;
        }

        #endregion
        
    }


     /// <summary>
     /// Owns the overlay rect used while drawing and the values derived from a single drag.
     /// </summary>
     public class SvgDragEvent
    {
        /// <summary>
        /// Multiplies the raw drag delta in CalculateVector2Offset, so a drag of 200 units gives a
        /// scale of 100.
        /// </summary>
        public float ScaleFactor = 0.5f;
        public Vector3 Start = Vector3.zero;
        /// <summary>
        /// Scaled drag size from CalculateVector2Offset, with y positive when the end point lies
        /// below the start; it returns to one after OnEndDrag.
        /// </summary>
        public Vector2 Svgscare = Vector2.one;
        /// <summary>
        /// Per-axis sign: 1 when the start lies beyond the end point on that axis, otherwise -1.
        /// </summary>
        private Vector2 _svgtranslate = Vector3.zero;
        private Texture2D _cursorTexture;

        public SvgDragEvent()
        {
            InitCanvas();
        }

        public RectTransform CurrentRect { get; set; }
        public Vector2 Center { get; set; }

        public Vector2 SvgTranslate
        {
            get { return _svgtranslate; }
            set { _svgtranslate = value; }
        }

        /// <summary>
        /// Fetched from CutShapeModule on first use and cached once it is non-null.
        /// </summary>
        private Texture2D CursorTexture
        {
            get
            {
                if (_cursorTexture == null)
                {
                    _cursorTexture = CutShapeModule.Instance.CursorTexture;
                }

                return _cursorTexture;
            }
        }

        /// <summary>
        /// Builds an inactive "DrawCanvas" stretched across MainCanvas, with a white image of alpha
        /// 1 out of 255 and a MonoSvgDragOrClick component, then fits it to the viewport with
        /// ResetSize. Making it the last sibling puts it above its siblings in UI draw order.
        /// </summary>
        private void InitCanvas()
        {
            GameObject drawCanvas = new GameObject("DrawCanvas");
            drawCanvas.SetActive(false);
            CurrentRect = drawCanvas.AddComponent<RectTransform>();
            UnityEngine.UI.Image img = CurrentRect.gameObject.AddComponent<UnityEngine.UI.Image>();
            img.color = new Color32(255, 255, 255, 1);
            img.material = UnityEngine.UI.Image.defaultGraphicMaterial;
            drawCanvas.transform.SetParent(CutShapeModule.Instance.MainCanvas, false);
            CurrentRect.offsetMin = new Vector2(0, 0);
            CurrentRect.anchorMin = new Vector2(0, 0);
            CurrentRect.anchorMax = new Vector2(1, 1);
            drawCanvas.transform.localPosition = Vector3.zero;
            var dragClick = CurrentRect.gameObject.AddComponent<MonoSvgDragOrClick>();
            dragClick.Init(CurrentRect);
            ResetSize();
            CurrentRect.gameObject.SetActive(false);
            drawCanvas.transform.SetAsLastSibling();
        }

        // start dragging
        public void OnBeginDrag(Vector3 startpoint)
        {
            ShowCrossCursor();
            // Stored so that CalculateVector2Offset measures from it.
            Start = startpoint;
        }

        //  end dragging
        public void OnEndDrag()
        {
            Start = Vector3.zero;
            Svgscare = Vector2.one;
            ResetCursor();
        }

        /// <summary>
        /// Example: Start (100,200), end (300,50) and scale 0.5 give Svgscare (100,75) and
        /// translate (-1,1), since 100 &lt; 300 and 200 &gt; 50; Center is the midpoint (200,125).
        /// An end point equal to Start leaves the previous values.
        /// </summary>
        public void CalculateVector2Offset(Vector3 endpoint)
        {
            if (Start == endpoint)
                return;
      
            Svgscare = new Vector2(-Start.x + endpoint.x, Start.y - endpoint.y) * ScaleFactor;
            var x = Start.x > endpoint.x ? 1 : -1;
            var y = Start.y > endpoint.y ? 1 : -1;
            _svgtranslate = new Vector2(x, y);

            ///这里以开始的点和结束点的坐标计算得到的值来定行
            var center = Start + endpoint;
            Center = new Vector2(center.x, center.y)/2;
        }

        #region 框选界面重置

        /// <summary>
        /// Pins the overlay to the viewport. Entry 0 of CornerViewPort becomes the lower-left
        /// offset, and entry 2 is measured against the screen's top-right, so on a 1920x1080 screen
        /// an entry 2 of (1800,1000) gives offsetMax (-120,-80). It is skipped while the overlay
        /// does not exist yet.
        /// </summary>
        public void ResetSize()
        {
            if (CurrentRect != null)
            {
                var temsize = CutShapeModule.Instance.CornerViewPort;
                CurrentRect.offsetMin = temsize[0]; //attention: Only for the UI.
                CurrentRect.offsetMax = new Vector2(temsize[2].x - Screen.width, temsize[2].y - Screen.height);
            }
        }

        #endregion

        #region Open/Close PaintCanvas

        /// <summary>
        /// Moves the overlay to the last sibling on every call, keeping it above UI added since it
        /// was built.
        /// </summary>
        public void StartDragOrClick(bool isopen)
        {
            CurrentRect.gameObject.SetActive(isopen);
            CurrentRect.transform.SetAsLastSibling();
        }

        #endregion


        #region cursor

        /// <summary>
        /// The hotspot is the texture centre, for example (16,16) for a 32x32 texture; nothing
        /// happens when no texture is available.
        /// </summary>
        public void ShowCrossCursor()
        {
            if (CursorTexture != null)
            {
                ShapeModuleEvent.onShowCursorRightNowEventCallBack.Invoke(ShapeCursorType.TextCrossLine, CursorTexture,
                    new Vector2(CursorTexture.width*0.5f, CursorTexture.height*0.5f));
            }
        }

        public void ResetCursor()
        {
            ShapeModuleEvent.OnResetCursorEventCallBack.Invoke(ShapeCursorType.TextCrossLine);
        }

        #endregion
    }
}
