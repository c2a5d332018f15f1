/*
 * Builds a straight line shape with optional end arrows out of SVG pieces loaded at runtime, and
 * lays it out under a parent UI transform. Initiate loads one default SVG and splits it into three
 * single-element assets: a start arrow polyline, a line and an end arrow polyline. It then creates
 * a line GameObject whose children are the two arrows and four small triangle objects, and trims
 * the shape's own SvgAssets document down to its line element. UpdateChildProperty pushes the
 * current LineData (width, colour, dashes, opacity, arrow types) into those assets and resizes the
 * pieces. Update then positions the pieces along the parent rect's diagonal, either in the initial
 * 135-degree pose or in a refreshed pose, and Fresh runs those two steps in that order. Property
 * must be set before Initiate, and ParentItem before Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using Newtonsoft.Json;
using SVGImporter.Document;
using NSVGImporter.Data;
using Debug = UnityEngine.Debug;

namespace PriviZo.ShapeComponent
{
    // Also the line shape of the image cut's fork (005), whose IItemShape has the same members.
    public class ArrowsLineBaseItem : IItemShape, IVertexEdit, PriviZo.ItemCut.IItemShape
    {
        /// <summary>
        /// Describes one arrow head as returned by the shape factory's GetArrowSVGInfoByType.
        /// UpdateChildProperty loads _svgContent into an arrow asset and checks _arrowType to
        /// decide whether the CurveArrows_Arrow rotation reset applies.
        /// </summary>
        public class ArrowSVGInfo
        {
            /// <summary>
            /// Raw SVG markup, passed to RuntimeLoad as it is.
            /// </summary>
            public string _svgContent;
            public string _svgName;
            /// <summary>
            /// Compared against ShapeArrowType.CurveArrows_Arrow when the arrow is applied.
            /// </summary>
            public NSVGImporter.Data.ShapeArrowType _arrowType;
        }
        // parameters
        private LineData _lineData;

        /// <summary>
        /// Name of the default SVG text that Initiate loads with SVGAssetLoader.LoadText. All three
        /// pieces are cut from it, so the code expects a polyline at index 0, a line at index 1 and
        /// a polyline at index 2.
        /// </summary>
        private readonly string _defaultSVGFile = "形状图标-03";

        //代表箭头的三个顶点
        private readonly Vector2[] _bottomArrow = new Vector2[3];
        /// <summary>
        /// Set to a 100-unit horizontal segment in Initiate, matching the initial end points of the
        /// line element.
        /// </summary>
        private readonly Vector2[] _line = new Vector2[2];
        /// <summary>
        /// Original three polyline points of the end arrow, captured in Initiate before they are
        /// shifted to the origin; _bottomArrow holds the same for the start arrow.
        /// </summary>
        private readonly Vector2[] _topArrow = new Vector2[3];
        //底部箭头物体
        private GameObject _bottomArrowObj = null;
        /// <summary>
        /// Width and height of the start arrow's point bounds, found in Initiate.
        /// UpdateChildProperty uses this as the base size and multiplies it by the line width and a
        /// scale ratio.
        /// </summary>
        private Rect _bottomArrowSize;
        private float _bottomRotAngle = 0.0f;
        /// <summary>
        /// Single-polyline asset for the start ("back") arrow. UpdateChildProperty reloads its
        /// document with the factory SVG for _arrowTypeOfBack whenever the factory has one.
        /// </summary>
        private ISvg _bottomArrowAssets = null;
        /// <summary>
        /// Renderer on _bottomArrowObj that receives the rebuilt SvgAsset after every restyle.
        /// </summary>
        private ISVGRenderer _bottomArrowRender;

        /// <summary>
        /// Filled from _triangleSvgPath at the end of Initiate, and reloaded into each triangle
        /// asset of a side whenever that side uses Triangle_Arrows.
        /// </summary>
        private string _triangleSvgContent = "";
        private readonly string _triangleSvgPath = "05 等腰直角三角形";
        // 头部箭头
        private GameObject _topArrowObj = null;
        /// <summary>
        /// Renderer, base size and asset for the end ("front") arrow, mirroring the bottom arrow
        /// fields.
        /// </summary>
        private ISVGRenderer _topArrowRender;
        /// <summary>
        /// Base size of the end arrow, playing the same role that _bottomArrowSize plays for the
        /// start arrow.
        /// </summary>
        private Rect _topArrowSize;
        private ISvg _topArrowAssets = null;

        // 线段
        private ISvg _lineAssets = null;
        private Rect _lineSize;
        private ISVGRenderer _lineRender;
        /// <summary>
        /// Line element of _lineAssets. Initiate and UpdateChildProperty rewrite its end points so
        /// that it runs along +x from the origin.
        /// </summary>
        private SVGLineElement line = null;

        //三角形箭头
        private GameObject[] _frontTriangleObjs = new GameObject[2];
        /// <summary>
        /// Two triangles are kept per end, each a child of the line object with its renderer and
        /// asset at the same index. The front pair goes with _arrowTypeOfFront and is shown only
        /// when that side is Triangle_Arrows and the dash type is not Circle.
        /// </summary>
        private ISVGRenderer[] _frontTriangleRender = new ISVGRenderer[2];
        private SVGAssetNew[] _frontTriangleAssets = new SVGAssetNew[2];

        /// <summary>
        /// Back pair, tied to _arrowTypeOfBack in the same way as the front pair.
        /// </summary>
        private GameObject[] _backTriangleObjs = new GameObject[2];
        private ISVGRenderer[] _backTriangleRender = new ISVGRenderer[2];
        private SVGAssetNew[] _backTriangleAssets = new SVGAssetNew[2];

        /// <summary>
        /// Stored by PreUpdate together with the two gizmo vectors below.
        /// </summary>
        private eQuadrant _DragEndQuadrant = eQuadrant.eQuadrantThird;
        private Vector3 _reverseGizmo = new Vector3(0, 0, 0);
        private Vector3 _dragGizmo = new Vector3(0, 0, 0);

        /// <summary>
        /// Line rect size as last computed by UpdateChildProperty.
        /// </summary>
        private Vector2 _curLineRectTransformSize = new Vector2();

        private readonly float _decayScaleRatioArrow = 0.43f;
        /// <summary>
        /// Multiplier applied to the arrow base size when the line width is below 1 and not
        /// approximately 1. For example, width 0.5 gives base * 0.5 * 1.23 = base * 0.615.
        /// </summary>
        private readonly float _amplyScaleRatioArrow = 1.23f;

        /// <summary>
        /// The shape's own SVG document. Initiate reads its element count to pick default arrow
        /// types, then removes its arrow elements so that the line is left at index 0.
        /// </summary>
        public ISvg SvgAssets { get; set; }

        /// <summary>
        /// Source of LineStyleProperty.LineData, which Initiate and every UpdateChildProperty call
        /// read again.
        /// </summary>
        public Shape2DProperty Property { get; set; }

        private bool isByParse = false;
        /// <summary>
        /// When true, the next Update first re-attaches the line to ParentItem with an identity
        /// local pose. Initiate also keeps the arrow types already in LineData instead of deriving
        /// them from SvgAssets. Update clears the flag on every exit, including its early return.
        /// </summary>
        public bool ByParseFlag 
        {
            get{return isByParse;}
            set{isByParse = value;}
        }
        
        private Transform _parentItem = null;
        /// <summary>
        /// Transform that the line object hangs under. Update reads its rect to get the diagonal
        /// length and angle, so it must be set before Update.
        /// </summary>
        public Transform ParentItem
        {
            get { return _parentItem; }
            set { _parentItem = value; }
        }
        
        private GameObject _lineObj = null;
        /// <summary>
        /// Root of the line hierarchy, with the arrows and triangles as its children. It is null
        /// until Initiate runs.
        /// </summary>
        public GameObject LineObj
        {
            get
            {
                return _lineObj;
            }
        }
        private Vector2 _startScreenPos = new Vector2();
        /// <summary>
        /// Current drag start position, set by PreUpdate; the refresh pass of Update reads its
        /// difference with NewEndScreenPos.
        /// </summary>
        public Vector2 NewStartScreenPos
        {
            get { return _startScreenPos; }
            set { _startScreenPos = value; }
        }

        private Vector2 _endScreenPos = new Vector2();
        /// <summary>
        /// Current drag end position, set by PreUpdate alongside the start position.
        /// </summary>
        public Vector2 NewEndScreenPos
        {
            get { return _endScreenPos; }
            set { _endScreenPos = value; }
        }

        private Vector2 _startScreenPoslast = new Vector2();
        /// <summary>
        /// Start position as it stood at the end of the last drag, copied by OnEndDrag.
        /// </summary>
        public Vector2 OldStartScreenPos
        {
            get { return _startScreenPoslast; }
            set { _startScreenPoslast = value; }
        }

        private Vector2 _endScreenPoslast = new Vector2();
        /// <summary>
        /// End position as it stood at the end of the last drag, copied by OnEndDrag.
        /// </summary>
        public Vector2 OldEndScreenPos
        {
            get { return _endScreenPoslast; }
            set { _endScreenPoslast = value; }
        }

        /// <summary>
        /// Maps a stroke width to a shrink factor for arrow heads, so arrows grow more slowly than
        /// the line widens. Ranges include their upper bound: width 3 gives 0.42 and 3.01 gives
        /// 0.39. Negative widths and widths up to 1 give 1, and any width that misses every listed
        /// range falls through to 0.25. For example, a 10 x 10 arrow at width 4 becomes 10 * 4 *
        /// 0.39 = 15.6 per side.
        /// </summary>
        private float ArrowdecayScaleRatio(float strokeWidth)
        {
            if(strokeWidth < 0f)
            {
                return 1f;
            }
            else if(0 <= strokeWidth && strokeWidth <= 1)
            {
                return 1f;
            }
            else if(1 < strokeWidth && strokeWidth <= 2)
            {
                return 0.49f;
            }
            else if(2 < strokeWidth && strokeWidth <= 3)
            {
                return 0.42f;
            }
            else if(3 < strokeWidth && strokeWidth <= 4)
            {
                return 0.39f;
            }
            else if(4 < strokeWidth && strokeWidth <= 5)
            {
                return 0.36f;
            }
            else if(5 < strokeWidth && strokeWidth <= 9)
            {
                return 0.33f;
            }
            else if(9 < strokeWidth && strokeWidth <= 10)
            {
                return 0.30f;
            }
            else if(11 < strokeWidth && strokeWidth <= 12)
            {
                return 0.29f;
            }
            else if(12 < strokeWidth && strokeWidth <= 15)
            {
                return 0.27f;
            }
            else if(15 < strokeWidth && strokeWidth <= 20)
            {
                return 0.26f;
            }
            else 
            {
                return 0.25f;
            }
        }

        /// <summary>
        /// Commits the current drag positions as the old ones, so that the next drag starts from
        /// where this one ended.
        /// </summary>
        public void OnEndDrag()
        {
            _startScreenPoslast = _startScreenPos;
            _endScreenPoslast = _endScreenPos;
        }

        /// <summary>
        /// Records drag inputs ahead of a layout pass; it moves nothing itself.
        /// </summary>
        public void PreUpdate(eQuadrant quadrant, Vector2 startScreenPos, Vector2 endScreenPos,
                 Vector3 reverseGizmo, Vector3 dragGizmo)
        {
            _DragEndQuadrant = quadrant;
            _startScreenPos = startScreenPos;
            _endScreenPos = endScreenPos;
            _reverseGizmo = reverseGizmo;
            _dragGizmo = dragGizmo;
        }

        #pragma warning disable 0219
        /// <summary>
        /// Pushes the current LineData into the SVG assets and resizes their rects, without
        /// positioning them. The line is handled first because its resulting size is used by the
        /// arrow steps. The back type then fills the bottom-arrow asset and the front type fills
        /// the top-arrow asset. The objects built by Initiate must already exist, and Update does
        /// the placement afterwards.
        /// </summary>
        public void UpdateChildProperty()
        {
            var propertyStyle = Property.LineStyleProperty;
            // _lineData is re-read from Property on each call, so edits made to Property's line
            // data since the last call take effect here.
            this._lineData = propertyStyle.LineData;
            Vector2 lineSizeDelta = new Vector2(0f, 0f);
            // The line is restyled only when its asset is an SVGAssetNew; otherwise lineSizeDelta
            // stays zero for the arrow steps below.
            if (this._lineAssets is SVGAssetNew)
            {
                (this._lineAssets as SVGAssetNew).Document.rootElement.paintable.strokeWidth = this._lineData.Width;
                (this._lineAssets as SVGAssetNew).Document.rootElement.paintable.strokeColor = this._lineData.Color;
                // Index 0 holds the line element because Initiate moved it there.
                this.line = (this._lineAssets as SVGAssetNew).Document.rootElement.elementList[0] as SVGLineElement;
                // A width of 0 becomes 1 on the element itself, while the root paintable set above
                // keeps the raw 0.
                this.line.paintable.strokeWidth = this._lineData.Width == 0 ?1 : this._lineData.Width;
                this.line.paintable.strokeColor = this._lineData.Color;
                this.line.paintable.dashArray = this._lineData.DashedArray;
                this.line.paintable.strokeOpacity = this._lineData.Opacity;
                // Round caps are the default. Circle dashes switch to square caps with a dash and
                // gap both equal to the stroke width, so width 4 gives the dash array {4, 4}.
                this.line.paintable.strokeLineCap = SVGStrokeLineCapMethod.Round;
                if (this._lineData.DashedType == DashedLineType.Circle)
                {
                    this.line.paintable.strokeLineCap = SVGStrokeLineCapMethod.Square;
                    this.line.paintable.dashArray = new float[]{this.line.paintable.strokeWidth, this.line.paintable.strokeWidth};
                }
                // OnUpdate runs after all paint changes and before the renderer is given SvgAsset
                // and its bounds are read.
                this._lineAssets.OnUpdate(true);

                if (this._lineRender == null)
                {
                    // A renderer is added only when none is stored; Initiate normally creates one.
                    this._lineRender = this._lineObj.AddComponent<SVGImage>();
                }

                (this._lineRender as SVGImage).vectorGraphics = this._lineAssets.SvgAsset;
                
                var bounds = this._lineRender.StrokeShapeBounds;
                var lineRectTransform = this._lineObj.transform.GetComponent<RectTransform>();
                var lineRect = lineRectTransform.rect;

                double hypotenuse = Math.Sqrt((double)lineRect.width * lineRect.width +
                                             (double)lineRect.height * lineRect.height);
                var aspectRatio = hypotenuse / (float)bounds.size.x * (float)bounds.size.y;
                //将画框非均匀拉伸成均匀拉伸，直线宽度变画画框高度变了。针对于极小宽度精度不够还是变粗了。这里取真实的线宽覆盖一次。
                lineRectTransform.sizeDelta = new Vector2((float)hypotenuse, (float)(hypotenuse) / (float)bounds.size.x * (float)bounds.size.y);
                // Unless that scaled height equals the line width exactly, the height is replaced
                // by the width. In the example above, a width of 3 yields a 500 x 3 rect.
                if(aspectRatio > this._lineData.Width || aspectRatio < this._lineData.Width)
                {
                    lineRectTransform.sizeDelta = new Vector2((float)hypotenuse, (float)(this._lineData.Width));
                }
                 
                lineSizeDelta = lineRectTransform.sizeDelta;
                // The result is saved in _curLineRectTransformSize and carried to the arrow steps
                // through lineSizeDelta.
                _curLineRectTransformSize = lineSizeDelta;

                // The element is redrawn from the origin along +x, with a length equal to the
                // magnitude of the rect size (about 500.009 for 500 x 3).
                this.line.x1 = new SVGLength(0f);
                this.line.y1 = new SVGLength(0f);

                this.line.x2 = new SVGLength((float)lineRectTransform.sizeDelta.magnitude);
                this.line.y2 = new SVGLength(0f);
            }

            bool isVertical = false;
            Vector2 ArrangeHalfSize = new Vector2(0f, 0f);
            // For the back arrow, nothing happens when its type is LineArrows_None. Otherwise the
            // back triangles are restyled for Triangle_Arrows, and the bottom-arrow asset is
            // reloaded, coloured, rendered and sized.
            if (this._bottomArrowAssets is SVGAssetNew)
            {
                if(this._lineData._arrowTypeOfBack != ShapeArrowType.LineArrows_None)
                {
                    //箭头类型为三角箭头，初始化三角箭头
                    if(this._lineData._arrowTypeOfBack == ShapeArrowType.Triangle_Arrows)
                    {
                        // Each triangle is reloaded from _triangleSvgContent and filled with the
                        // line colour with zero stroke. Opacity is set on its inner element only
                        // when that element is a polygon.
                        for (int i = 0; i < 2; ++i)
                        {
                            this._backTriangleAssets[i].RuntimeLoad(this._triangleSvgContent, true);
                            this._backTriangleAssets[i].Document.rootElement.paintable.strokeWidth = 0;
                            this._backTriangleAssets[i].Document.rootElement.paintable.strokeColor = this._lineData.Color;
                            this._backTriangleAssets[i].Document.rootElement.paintable.fillColor = this._lineData.Color;
                            this._backTriangleAssets[i].Document.rootElement.paintable.dashArray = this._lineData.DashedArray;
                            this._backTriangleAssets[i].Document.rootElement.paintable.strokeOpacity = this._lineData.Opacity;
                            SVGElement triangleEle = this._backTriangleAssets[i].Document.rootElement.elementList[0] as SVGElement;
                            if(triangleEle != null)
                            {
                                triangleEle.paintable.strokeWidth = 0;
                                triangleEle.paintable.strokeColor = this._lineData.Color;
                                triangleEle.paintable.fillColor = this._lineData.Color;
                                SVGPolygonElement polygon =  triangleEle.elementList[0] as SVGPolygonElement;
                                if (polygon != null)
                                {
                                    polygon.paintable.strokeWidth = 0;
                                    polygon.paintable.strokeColor = this._lineData.Color;
                                    polygon.paintable.fillColor = this._lineData.Color;
                                    polygon.paintable.strokeOpacity = this._lineData.Opacity;
                                    polygon.paintable.fillOpacity = this._lineData.Opacity;
                                }
                            }
                            this._backTriangleAssets[i].OnUpdate(true);
                            if (this._backTriangleRender[i] == null)
                            {
                                this._backTriangleRender[i] = this._backTriangleObjs[i].AddComponent<SVGImage>();
                            }
                            
                            this._backTriangleRender[i].vectorGraphics = this._backTriangleAssets[i].SvgAsset;
                        }
                    }
                    // When the factory returns no entry for the type, the asset keeps its previous
                    // document and is only restyled.
                    var propertyTopArrow = Shape2DManager.Instance.Shape2DFactory.GetArrowSVGInfoByType(this._lineData._arrowTypeOfBack);
                    if(propertyTopArrow != null)
                    {
                        this._bottomArrowAssets.RuntimeLoad(propertyTopArrow._svgContent, true);
                    }
                    // The back arrow's root gets the line width as its stroke width, while the
                    // child paint below is set to 0.
                    this._bottomArrowAssets.Document.rootElement.paintable.strokeWidth = this._lineData.Width;
                    this._bottomArrowAssets.Document.rootElement.paintable.strokeColor = this._lineData.Color;
                    this._bottomArrowAssets.Document.rootElement.paintable.fillColor = this._lineData.Color;
                    this._bottomArrowAssets.Document.rootElement.paintable.dashArray = this._lineData.DashedArray;
                    this._bottomArrowAssets.Document.rootElement.paintable.strokeOpacity = this._lineData.Opacity;
                    // A CurveArrows_Arrow back arrow is reset to zero local rotation here; the
                    // initial Update pass later sets 225 degrees, and the refresh pass leaves the
                    // rotation alone.
                    if(propertyTopArrow != null && propertyTopArrow._arrowType == ShapeArrowType.CurveArrows_Arrow)
                    {
                        this._bottomArrowObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    }
                    // Paint is applied to the first child, and also to that child's first child
                    // when it is a path. Stroke width is 0 at both levels, so the head is drawn by
                    // its fill.
                    SVGElement bottomArrowElement = this._bottomArrowAssets.Document.rootElement.elementList[0] as SVGElement;
                    if(bottomArrowElement != null)
                    {
                        bottomArrowElement.paintable.strokeWidth = 0;
                        bottomArrowElement.paintable.strokeColor = this._lineData.Color;
                        bottomArrowElement.paintable.fillColor = this._lineData.Color;
                        SVGPathElement polygon =  bottomArrowElement.elementList[0] as SVGPathElement;
                        if (polygon != null)
                        {
                            polygon.paintable.strokeWidth = 0;
                            polygon.paintable.strokeColor = this._lineData.Color;
                            polygon.paintable.fillColor = this._lineData.Color;
                            polygon.paintable.strokeOpacity = this._lineData.Opacity;
                            polygon.paintable.fillOpacity = this._lineData.Opacity;
                        }
                    }
                    this._bottomArrowAssets.OnUpdate(true);

                    if (this._bottomArrowRender == null)
                    {
                        this._bottomArrowRender = this._bottomArrowObj.AddComponent<SVGImage>();
                    }

                    (this._bottomArrowRender as SVGImage).vectorGraphics = this._bottomArrowAssets.SvgAsset;

                    
                    // Sizing depends on width. At approximately 1 the base size is kept; above 1
                    // it is multiplied by width times the decay factor; below 1 by width times
                    // 1.23. For example, base 10 x 8 at width 2 gives 10 * 2 * 0.49 = 9.8 by 8 * 2
                    // * 0.49 = 7.84.
                    var arrowBottomRectTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();
                    var arrowBottomRect = arrowBottomRectTransform.rect;
                    if(Mathf.Approximately(this._lineData.Width, 1f))
                    {
                        arrowBottomRectTransform.sizeDelta = new Vector2(((float)this._bottomArrowSize.width * this._lineData.Width), (float)this._bottomArrowSize.height * this._lineData.Width);
                    }
                    else 
                    {
                        if(this._lineData.Width > 1f)
                        {
                            arrowBottomRectTransform.sizeDelta = new Vector2(((float)this._bottomArrowSize.width * this._lineData.Width * (ArrowdecayScaleRatio(this._lineData.Width))), (float)this._bottomArrowSize.height * this._lineData.Width * (ArrowdecayScaleRatio(this._lineData.Width)));
                        }
                        else
                        {
                            arrowBottomRectTransform.sizeDelta = new Vector2(((float)this._bottomArrowSize.width * this._lineData.Width * (_amplyScaleRatioArrow)), (float)this._bottomArrowSize.height * this._lineData.Width * (_amplyScaleRatioArrow));
                        }
                        // This holds only when the line step left lineSizeDelta at zero, so the
                        // arrow ends up at local x 0.
                        if(Mathf.Approximately(lineSizeDelta.x, 0f) && Mathf.Approximately(lineSizeDelta.y, 0f))
                        {
                            this._bottomArrowObj.transform.localPosition = new Vector3(lineSizeDelta.x * 0.5f, 0f, 0f);
                        }   
                    }
                }
            }
            
            // The front arrow goes through the same steps with the top-arrow asset and the front
            // triangles. It differs in a root stroke width of 0 and a 180-degree rotation for
            // CurveArrows_Arrow.
            if (this._topArrowAssets is SVGAssetNew)
            {
                if(this._lineData._arrowTypeOfFront != ShapeArrowType.LineArrows_None)
                {
                    if(this._lineData._arrowTypeOfFront == ShapeArrowType.Triangle_Arrows)
                    {//箭头类型为三角箭头，初始化三角箭头
                        for (int i = 0; i < 2; ++i)
                        {
                            this._frontTriangleAssets[i].RuntimeLoad(this._triangleSvgContent, true);
                            this._frontTriangleAssets[i].Document.rootElement.paintable.strokeWidth = 0;
                            this._frontTriangleAssets[i].Document.rootElement.paintable.strokeColor = this._lineData.Color;
                            this._frontTriangleAssets[i].Document.rootElement.paintable.fillColor = this._lineData.Color;
                            this._frontTriangleAssets[i].Document.rootElement.paintable.dashArray = this._lineData.DashedArray;
                            this._frontTriangleAssets[i].Document.rootElement.paintable.strokeOpacity = this._lineData.Opacity;
                            SVGElement triangleEle = this._frontTriangleAssets[i].Document.rootElement.elementList[0] as SVGElement;
                            if(triangleEle != null)
                            {
                                triangleEle.paintable.strokeWidth = 0;
                                triangleEle.paintable.strokeColor = this._lineData.Color;
                                triangleEle.paintable.fillColor = this._lineData.Color;
                                SVGPolygonElement polygon =  triangleEle.elementList[0] as SVGPolygonElement;
                                if (polygon != null)
                                {
                                    polygon.paintable.strokeWidth = 0;
                                    polygon.paintable.strokeColor = this._lineData.Color;
                                    polygon.paintable.fillColor = this._lineData.Color;
                                    polygon.paintable.strokeOpacity = this._lineData.Opacity;
                                    polygon.paintable.fillOpacity = this._lineData.Opacity;
                                }
                            }
                            this._frontTriangleAssets[i].OnUpdate(true);
                            if (this._frontTriangleRender[i] == null)
                            {
                                this._frontTriangleRender[i] = this._frontTriangleObjs[i].AddComponent<SVGImage>();
                            }
                            this._frontTriangleRender[i].vectorGraphics = this._frontTriangleAssets[i].SvgAsset;
                        }
                    }
                    
                    // Looked up by the front arrow type; a null result leaves the current document
                    // in place.
                    var propertyBottomArrow = Shape2DManager.Instance.Shape2DFactory.GetArrowSVGInfoByType(this._lineData._arrowTypeOfFront);
                    if(propertyBottomArrow != null)
                    {
                        this._topArrowAssets.RuntimeLoad(propertyBottomArrow._svgContent, true);
                    }
                    // Unlike the back arrow, the front arrow's root stroke width is 0.
                    this._topArrowAssets.Document.rootElement.paintable.strokeWidth = 0;
                    this._topArrowAssets.Document.rootElement.paintable.strokeColor = this._lineData.Color;
                    this._topArrowAssets.Document.rootElement.paintable.fillColor = this._lineData.Color;
                    this._topArrowAssets.Document.rootElement.paintable.dashArray = this._lineData.DashedArray;
                    this._topArrowAssets.Document.rootElement.paintable.strokeOpacity = this._lineData.Opacity;
                    if(propertyBottomArrow != null && propertyBottomArrow._arrowType == ShapeArrowType.CurveArrows_Arrow)
                    {
                        this._topArrowObj.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                    }
                    var topArrowElement = this._topArrowAssets.Document.rootElement.elementList[0] as SVGElement;
                    if(topArrowElement != null)
                    {
                        topArrowElement.paintable.strokeWidth = 0;
                        topArrowElement.paintable.strokeColor = this._lineData.Color;
                        topArrowElement.paintable.fillColor = this._lineData.Color;
                        SVGPathElement polygon =  topArrowElement.elementList[0] as SVGPathElement;
                        if (polygon != null)
                        {
                            polygon.paintable.strokeWidth = 0;
                            polygon.paintable.strokeColor = this._lineData.Color;
                            polygon.paintable.fillColor = this._lineData.Color;
                            polygon.paintable.strokeOpacity = this._lineData.Opacity;
                            polygon.paintable.fillOpacity = this._lineData.Opacity;
                        }
                    }

                    this._topArrowAssets.OnUpdate(true);

                    if (this._topArrowRender == null)
                    {
                        this._topArrowRender = this._topArrowObj.AddComponent<SVGImage>();
                    }

                    (this._topArrowRender as SVGImage).vectorGraphics = this._topArrowAssets.SvgAsset;
                    var arrowTopRectTransform = this._topArrowObj.transform.GetComponent<RectTransform>();
                    var arrowTopRect = arrowTopRectTransform.rect;
                    // Same width-based sizing as the back arrow, using _topArrowSize as the base.
                    if(Mathf.Approximately(this._lineData.Width, 1f))
                    {
                        arrowTopRectTransform.sizeDelta = new Vector2(((float)this._topArrowSize.width * this._lineData.Width), (float)this._topArrowSize.height * this._lineData.Width);
                    }
                    else 
                    {
                        if(this._lineData.Width > 1f)
                        {
                            arrowTopRectTransform.sizeDelta = new Vector2(((float)this._topArrowSize.width * this._lineData.Width * (ArrowdecayScaleRatio(this._lineData.Width))), (float)this._topArrowSize.height * this._lineData.Width * (ArrowdecayScaleRatio(this._lineData.Width)));
                        }
                        else
                        {
                            arrowTopRectTransform.sizeDelta = new Vector2(((float)this._topArrowSize.width * this._lineData.Width * (_amplyScaleRatioArrow)), (float)this._topArrowSize.height * this._lineData.Width * (_amplyScaleRatioArrow));
                        }
                        // As on the back side, this holds only when the line step left
                        // lineSizeDelta at zero.
                        if(Mathf.Approximately(lineSizeDelta.x, 0f) && Mathf.Approximately(lineSizeDelta.y, 0f))
                        {
                            this._topArrowObj.transform.localPosition = new Vector3(lineSizeDelta.x * 0.5f, 0f, 0f);
                        }
                            
                    }
                    
                }
            }
        }
        #pragma warning restore 0219

        /// <summary>
        /// Places the line and its arrows under ParentItem along the diagonal of the parent's rect.
        /// With isInitiate true it sets the initial pose; with false it refreshes the layout for
        /// the current arrow types and shortens the line so the arrows fit. When bHideAll is false
        /// it also activates the pieces that should show; when true it leaves their active state
        /// alone except for hiding unused ones. Arrow sizes read here are whatever Initiate or
        /// UpdateChildProperty last set.
        /// </summary>
        public void Update(bool isInitiate = true, bool bHideAll = true)
        {
             // A parsed shape gets its line re-attached to the parent with zero rotation and unit
             // scale before the layout runs.
             if(isByParse)
            {
                this._lineObj.transform.SetParent(this._parentItem);
                this._lineObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                this._lineObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                this._lineObj.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            
            var parentRect = this._parentItem.transform.GetComponent<RectTransform>();
            var Size = parentRect.rect;
            // curParentWidth is the diagonal of the parent rect, for example 500 for 400 x 300;
            // every layout length below is measured against it.
            float curParentWidth = (float)Math.Sqrt(Size.width * Size.width + Size.height * Size.height);
            
            //Init
            if(isInitiate)
            {
                // Initial pose: the line is centred on the parent and turned to 135 degrees.
                this._lineObj.transform.SetParent(this._parentItem);
                this._lineObj.transform.localPosition = new Vector3(0f, 0f, 0f);
                this._lineObj.transform.localEulerAngles = new Vector3(0f, 0f, 135f);
                this._lineObj.transform.localScale = new Vector3(1f, 1f, 1f);

                // The line is shown only when bHideAll is false; with true it keeps its current
                // active state.
                if(!bHideAll)
                    this._lineObj.SetActive(true);

                // The width is the parent diagonal, and the height is that diagonal scaled by the
                // stroke bounds' height-to-width ratio.
                var lineRectTransform = this._lineObj.transform.GetComponent<RectTransform>();
                var lineRect = lineRectTransform.rect;
                var bounds = this._lineRender.StrokeShapeBounds;

                float hypotenuse = (float)Math.Sqrt((float)Size.width * Size.width +
                                             (float)Size.height * Size.height);
                lineRectTransform.sizeDelta = new Vector2(hypotenuse, (hypotenuse) / (float)bounds.size.x * (float)bounds.size.y);

                // Each arrow sits just beyond its end of the line, at 225 degrees. The start
                // arrow's centre is at +(diagonal/2 + its width/2) and the end arrow's at the
                // negative of that, so diagonal 500 and arrow width 20 give x = 260 and -260.
                if(this._bottomArrowObj != null && this._lineData._arrowTypeOfBack != ShapeArrowType.LineArrows_None)
                {
                    RectTransform arrowTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();

                    this._bottomArrowObj.transform.localPosition = new Vector3(curParentWidth * 0.5f + arrowTransform.sizeDelta.x / 2f, 0f, 0f);
                    this._bottomArrowObj.transform.localEulerAngles = new Vector3(0f, 0f, 225f);
                    this._bottomArrowObj.transform.localScale = new Vector3(1f, 1f, 1f);
                    
                    if(!bHideAll)
                    {
                        // Triangles are shown only for Triangle_Arrows, and only when the dashes
                        // are not Circle.
                        if(this._lineData._arrowTypeOfBack == ShapeArrowType.Triangle_Arrows &&
                        this._lineData.DashedType != DashedLineType.Circle)
                        {
                            for (int i = 0; i < 2; ++i)
                                this._backTriangleObjs[i].SetActive(true);
                        }
                        this._bottomArrowObj.SetActive(true);
                    }
                }
                else
                {
                    // A LineArrows_None side hides its triangles and its arrow.
                    for (int i = 0; i < 2; ++i)
                        this._backTriangleObjs[i].SetActive(false);
                    this._bottomArrowObj.SetActive(false);
                }
                //头部箭头
                if(this._topArrowObj != null && this._lineData._arrowTypeOfFront != ShapeArrowType.LineArrows_None)
                {
                    var arrowTopTransform = this._topArrowObj.transform.GetComponent<RectTransform>();

                    // The end arrow mirrors the start arrow to the negative x side.
                    this._topArrowObj.transform.localPosition = new Vector3(-(curParentWidth * 0.5f + arrowTopTransform.sizeDelta.x / 2f), 0f, 0f);
                    this._topArrowObj.transform.localEulerAngles = new Vector3(0f, 0f, 225f);
                    this._topArrowObj.transform.localScale = new Vector3(1f, 1f, 1f);

                    if(!bHideAll)
                    {
                        if(this._lineData._arrowTypeOfFront == ShapeArrowType.Triangle_Arrows && 
                        this._lineData.DashedType != DashedLineType.Circle)
                        {
                            for (int i = 0; i < 2; ++i)
                                this._frontTriangleObjs[i].SetActive(true);
                        }
                        this._topArrowObj.SetActive(true);
                    }
                    
                }
                else
                {
                    for (int i = 0; i < 2; ++i)
                        this._frontTriangleObjs[i].SetActive(false);
                    this._topArrowObj.SetActive(false);
                }
            }
            //Fresh
            else
            {
                // The parent's rotation is cleared during layout so positions are computed in an
                // unrotated frame, then restored before returning. The early return for the None
                // line type restores it as well.
                Vector3 parentlocalEulerAngles = this._parentItem.localEulerAngles;
                Quaternion parentLocalRotation = this._parentItem.localRotation;
                var parentInverseQue = Quaternion.Inverse(parentLocalRotation);

                this._parentItem.localEulerAngles = new Vector3(0f, 0f, 0f);

                // These flags record which arrows are active and select one of the four layouts
                // below.
                bool topArrowActive = false;
                bool bottomArrowActive = false;
                Vector2 arrowSizeDelta = new Vector2(0f, 0f);
                
                // A PropertyLineType of None hides the whole line and returns early, also clearing
                // isByParse.
                if(this._lineData.PropertyLineType == PropertyLineType.None)
                {
                    if(this._lineObj != null)
                        this._lineObj.SetActive(false);
                    this._parentItem.localEulerAngles = parentlocalEulerAngles;
                    this.isByParse = false;
                    return;
                }
                if(this._lineObj != null)
                    this._lineObj.SetActive(true);

                // These hold the size of the parent rect, not of the screen.
                float screenWidth = (float)Size.width;
                float screenHeight = (float)Size.height;

                //求解Vector（自身坐标系)方向 换成单位向量
                var lineUnitVector = new Vector2(0f, 0f);
                // The vector runs from the rect's lower-left corner to its upper-right corner, so
                // its direction is the rect diagonal.
                var lineStartScreenPosLeftBottom = new Vector2(0f, 0f);
                var lineEndScreenPosRightTop = new Vector2(screenWidth, screenHeight);
                lineUnitVector = lineEndScreenPosRightTop - lineStartScreenPosLeftBottom;
                lineUnitVector.Normalize();
                
                double angle0 = 0;
                double curAngle = 0;
                double maxAngle = 0;
                // angle0 is the diagonal's angle from the x axis: 400 x 300 gives atan(0.75),
                // about 0.6435 rad (36.87 degrees), and a zero-width rect gives pi/2.
                if(!Mathf.Approximately(lineUnitVector.x, (float)0))
                {
                    Vector3 uitVector = (Vector3)(this._endScreenPos - this._startScreenPos);
                    uitVector.Normalize();
                    curAngle = Math.Atan(Math.Abs(uitVector.y) / Math.Abs((float)uitVector.x));
                    maxAngle = Math.Atan((float)Math.Abs((float)screenHeight) / Math.Abs((float)screenWidth));
                    angle0 = Math.Atan(Math.Abs(lineUnitVector.y)/ Math.Abs(lineUnitVector.x));
                }
                else
                {
                    angle0 = Math.PI * 0.5;
                }

                //线物体
                var lineTransform = this._lineObj.transform.GetComponent<RectTransform>();
                var lineRect = lineTransform.rect;
                
                //创建底部箭头
                if(this._bottomArrowObj != null && this._lineData._arrowTypeOfBack != ShapeArrowType.LineArrows_None)
                {
                    // The start arrow's visibility follows the same rule as in the initial pass,
                    // and its rect size is recorded in arrowSizeDelta.
                    RectTransform arrowTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();
                    
                    if(!bHideAll)
                    {
                        if(this._lineData._arrowTypeOfBack == ShapeArrowType.Triangle_Arrows && 
                        this._lineData.DashedType != DashedLineType.Circle)
                        {
                            for (int i = 0; i < 2; ++i)
                                this._backTriangleObjs[i].SetActive(true);
                        }
                        else
                        {
                            for (int i = 0; i < 2; ++i)
                                this._backTriangleObjs[i].SetActive(false);
                        } 
                        this._bottomArrowObj.SetActive(true);
                    }
                    
                    bottomArrowActive = true;
                    // When both arrows are active, the end arrow below overwrites arrowSizeDelta,
                    // so the two-arrow layout uses the end arrow's width for both ends.
                    arrowSizeDelta = arrowTransform.sizeDelta;
                }
                else
                {
                    // An inactive start side hides both back triangles and the bottom arrow.
                    for (int i = 0; i < 2; ++i)
                        this._backTriangleObjs[i].SetActive(false);
                    this._bottomArrowObj.SetActive(false);
                }
                
                //创建头部箭头
                if(this._topArrowObj != null && this._lineData._arrowTypeOfFront != ShapeArrowType.LineArrows_None)
                {
                    RectTransform arrowTransform = this._topArrowObj.transform.GetComponent<RectTransform>();
                    
                    if(!bHideAll)
                    {
                        if(this._lineData._arrowTypeOfFront == ShapeArrowType.Triangle_Arrows && 
                        this._lineData.DashedType != DashedLineType.Circle)
                        {
                            for (int i = 0; i < 2; ++i)
                                this._frontTriangleObjs[i].SetActive(true);
                        }
                        else
                        {
                            for (int i = 0; i < 2; ++i)
                                this._frontTriangleObjs[i].SetActive(false);
                        }
                        this._topArrowObj.SetActive(true);
                    }
                    topArrowActive = true;
                    // The end arrow's size is recorded here, replacing any start arrow value.
                    arrowSizeDelta = arrowTransform.sizeDelta;
                }
                else
                {
                    for (int i = 0; i < 2; ++i)
                        this._frontTriangleObjs[i].SetActive(false);
                    this._topArrowObj.SetActive(false);
                }
                //两箭头
                if (bottomArrowActive && topArrowActive)
                {
                    // With both arrows, the line is centred and shortened by two arrow widths, for
                    // example 500 - 2 * 20 = 460. The start arrow's centre goes to -(250 - its
                    // width/2) and the end arrow's to +(250 - its width/2), so each arrow lies
                    // inside the diagonal at its end.
                    lineTransform.sizeDelta = new Vector2((float)(curParentWidth - 2f * arrowSizeDelta.x), lineTransform.sizeDelta.y);
                    lineTransform.localPosition = new Vector3(0f, 0f, lineTransform.localPosition.z);
                    
                    RectTransform arrowTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();
                    this._bottomArrowObj.transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f - arrowTransform.sizeDelta.x / 2f), 0f, 0f);
                    //头部箭头是三角箭头
                    if(this._lineData._arrowTypeOfFront == ShapeArrowType.Triangle_Arrows)
                    {
                        // Each front triangle is a square half the line rect's height on a side.
                        // Index 0 sits half its height above the axis, rotated 180 degrees, and
                        // index 1 sits below, rotated 270. Both are near the +x end, offset by the
                        // start arrow width held in arrowTransform.
                        for (int i = 0; i < 2; ++i)
                        {
                            var curTraingle =  this._frontTriangleObjs[i].transform as RectTransform;
                            curTraingle.sizeDelta = new Vector2(lineTransform.sizeDelta.y * 0.5f, lineTransform.sizeDelta.y * 0.5f);
                            if(i == 0)
                            {
                                this._frontTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                                this._frontTriangleObjs[i].transform.localPosition = new Vector3((float)curParentWidth * 0.5f - arrowTransform.sizeDelta.x + curTraingle.sizeDelta.x / 2f, curTraingle.sizeDelta.y / 2f, 0f);
                            }
                            else
                            {
                                this._frontTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 270f);
                                this._frontTriangleObjs[i].transform.localPosition = new Vector3((float)curParentWidth * 0.5f - arrowTransform.sizeDelta.x + curTraingle.sizeDelta.x / 2f, -curTraingle.sizeDelta.y / 2f, 0f);
                            }
                        }
                    }

                    // The end arrow's width, read here, also sets the x offset of the back
                    // triangles below.
                    RectTransform topArrowTransform = this._topArrowObj.transform.GetComponent<RectTransform>();
                    this._topArrowObj.transform.localPosition = new Vector3((float)(curParentWidth * 0.5f - topArrowTransform.sizeDelta.x / 2f), 0f, 0f);
                    if(this._lineData._arrowTypeOfBack == ShapeArrowType.Triangle_Arrows)
                    {
                        // Back triangles sit near the -x end: index 0 half its height below the
                        // axis with its rotation left as is, and index 1 above at 90 degrees.
                        for (int i = 0; i < 2; ++i)
                        {
                            var curTraingle =  this._backTriangleObjs[i].transform as RectTransform;
                            curTraingle.sizeDelta = new Vector2(lineTransform.sizeDelta.y * 0.5f, lineTransform.sizeDelta.y * 0.5f);
                            if(i == 0)
                            {
                                this._backTriangleObjs[i].transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f - topArrowTransform.sizeDelta.x + curTraingle.sizeDelta.x / 2f), -curTraingle.sizeDelta.y / 2f, 0f);
                            }
                            else
                            {
                                this._backTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                                this._backTriangleObjs[i].transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f - topArrowTransform.sizeDelta.x + curTraingle.sizeDelta.x / 2f), curTraingle.sizeDelta.y / 2f, 0f);
                            }
                        }
                    }
                }       
                //左箭头
                else if (bottomArrowActive &&!topArrowActive)
                {
                    // With the start arrow only, the line loses one arrow width and slides half an
                    // arrow width along the direction its +x axis will have after the final 180 -
                    // angle0 rotation. For example, width 20 with angle0 36.87 degrees gives an
                    // offset of (-8, 6), so with centred pivots the shortened line ends where the
                    // arrow begins.
                    lineTransform.sizeDelta = new Vector2(curParentWidth - (float)arrowSizeDelta.x, lineTransform.sizeDelta.y);
                    float x = ((float)arrowSizeDelta.x * 0.5f * (float)Math.Cos(angle0));
                    float y = ((float)arrowSizeDelta.x * 0.5f * (float)Math.Sin(angle0));
                    lineTransform.localPosition = new Vector3(-(float)x, (float)y, lineTransform.localPosition.z);

                    RectTransform arrowTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();
                    // The arrow's centre goes to -diagonal/2 in the line's local frame, which
                    // fills the gap left by the slide.
                    this._bottomArrowObj.transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f), 0f, 0f);
                    // Back triangles are offset from the -x end by half the arrow width, one below
                    // the axis and one above at 90 degrees.
                    if(this._lineData._arrowTypeOfBack == ShapeArrowType.Triangle_Arrows)
                    {
                        for (int i = 0; i < 2; ++i)
                        {
                            var curTraingle =  this._backTriangleObjs[i].transform as RectTransform;
                            curTraingle.sizeDelta = new Vector2(lineTransform.sizeDelta.y * 0.5f, lineTransform.sizeDelta.y * 0.5f);
                            if(i == 0)
                            {
                                this._backTriangleObjs[i].transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f - arrowTransform.sizeDelta.x / 2f + curTraingle.sizeDelta.x / 2f), -curTraingle.sizeDelta.y / 2f, 0f);
                            }
                            else
                            {
                                this._backTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                                this._backTriangleObjs[i].transform.localPosition = new Vector3((float)-(curParentWidth * 0.5f - arrowTransform.sizeDelta.x / 2f + curTraingle.sizeDelta.x / 2f), curTraingle.sizeDelta.y / 2f, 0f);
                            }
                        }
                    }
                }
                //右箭头
                else if(!bottomArrowActive && topArrowActive)
                {
                    // The end-arrow-only case mirrors the start-arrow case. The line slides the
                    // other way, for example by (8, -6), and the arrow goes to +diagonal/2.
                    lineTransform.sizeDelta = new Vector2(curParentWidth - (float)arrowSizeDelta.x, lineTransform.sizeDelta.y);
                    float x = ((float)arrowSizeDelta.x * 0.5f * (float)Math.Cos(angle0));
                    float y = ((float)arrowSizeDelta.x * 0.5f * (float)Math.Sin(angle0));
                    lineTransform.localPosition = new Vector3((float)x, -(float)y, lineTransform.localPosition.z);

                    RectTransform arrowTransform = this._topArrowObj.transform.GetComponent<RectTransform>();
                    this._topArrowObj.transform.localPosition = new Vector3((float)(curParentWidth * 0.5f), 0f, 0f);
                    // Front triangles here are at 270 degrees below the axis (index 0) and 180
                    // degrees above it (index 1).
                    if(this._lineData._arrowTypeOfFront == ShapeArrowType.Triangle_Arrows)
                    {
                        for (int i = 0; i < 2; ++i)
                        {
                            var curTraingle =  this._frontTriangleObjs[i].transform as RectTransform;
                            curTraingle.sizeDelta = new Vector2(lineTransform.sizeDelta.y * 0.5f, lineTransform.sizeDelta.y * 0.5f);
                            if(i == 0)
                            {
                                this._frontTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 270f);
                                this._frontTriangleObjs[i].transform.localPosition = new Vector3((float)(curParentWidth * 0.5f - arrowTransform.sizeDelta.x / 2f + curTraingle.sizeDelta.x / 2f), -curTraingle.sizeDelta.y / 2f, 0f);
                            }
                            else
                            {
                                this._frontTriangleObjs[i].transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                                this._frontTriangleObjs[i].transform.localPosition = new Vector3((float)(curParentWidth * 0.5f - arrowTransform.sizeDelta.x / 2f + curTraingle.sizeDelta.x / 2f), curTraingle.sizeDelta.y / 2f, 0f);
                            }
                        }
                    }
                }
                //无箭头
                else
                {
                    // Without arrows the line spans the full diagonal and is centred.
                    lineTransform.sizeDelta = new Vector2(curParentWidth , lineTransform.sizeDelta.y);
                    lineTransform.localPosition = new Vector3(0f,0f, lineTransform.localPosition.z);
                }
                
                // Turning the line to 180 - angle0 degrees lays it along the parent diagonal, so
                // 36.87 degrees gives 143.13.
                this._lineObj.transform.localEulerAngles = new Vector3(0f, 0f, 180f - (float)angle0/ 3.1415927f *180f);
                this._parentItem.localEulerAngles = parentlocalEulerAngles;
            } 
            // The parse flag is one-shot and is cleared after either pass.
            this.isByParse = false;
        }

        /// <summary>
        /// Builds every child object and asset from scratch: the start arrow, the end arrow, the
        /// line, then the two triangle pairs, each hidden until Update shows it. It returns without
        /// doing anything when Property is null. Each call creates new GameObjects rather than
        /// reusing earlier ones.
        /// </summary>
        public void Initiate()
        {
            if(this.Property == null)
            {
                return;
            }
            
            // One SVG text feeds all three pieces, each loaded into its own asset and cut down to
            // a single element.
            string assetsContext = SVGAssetLoader.LoadText(this._defaultSVGFile);
            _bottomRotAngle = 0f;

            this._lineData = this.Property.LineStyleProperty.LineData;

            // default arrows type
            if(!this.ByParseFlag)
            {
                // Without parsed data, the arrow types follow the element count of SvgAssets. A
                // count of 1 means no arrows, 2 means a back arrow only, and 3 means both, with
                // arrows of type CurveArrows_Arrow. Any other count keeps the existing values.
                switch (this.SvgAssets.Document.rootElement.elementList.Count)
                {
                    case 1:
                        this._lineData.ArrowType = ArrowType.LineArrows_None;
                        this._lineData._arrowTypeOfFront = ShapeArrowType.LineArrows_None;
                        this._lineData._arrowTypeOfBack = ShapeArrowType.LineArrows_None;
                        break;
                    case 2:
                        this._lineData.ArrowType = ArrowType.LineArrows_OneSides;
                        this._lineData._arrowTypeOfFront = ShapeArrowType.LineArrows_None;
                        this._lineData._arrowTypeOfBack = ShapeArrowType.CurveArrows_Arrow;
                        break;
                    case 3:
                        this._lineData.ArrowType = ArrowType.LineArrows_TwoSides;
                        this._lineData._arrowTypeOfFront = ShapeArrowType.CurveArrows_Arrow;
                        this._lineData._arrowTypeOfBack = ShapeArrowType.CurveArrows_Arrow;
                        break;
                }
            }
            
            // For the start arrow, the polyline at index 0 is kept and the next two elements are
            // removed; the second RemoveAt hits what was index 2.
            this._bottomArrowObj = new GameObject("bottomArrow");
            this._bottomArrowRender = this._bottomArrowObj.AddComponent<SVGImage>();  
            this._bottomArrowAssets = new SVGImporter.SVGAssetNew();
            (this._bottomArrowAssets as SVGAssetNew).RuntimeLoad(assetsContext, true);
            SVGPolylineElement bottomArrow = (this._bottomArrowAssets.Document.rootElement.elementList[0] as SVGPolylineElement);
            bottomArrow.paintable.strokeWidth = this._lineData.Width;
            this._bottomArrow[0] = bottomArrow.listPoints[0];
            this._bottomArrow[1] = bottomArrow.listPoints[1];
            this._bottomArrow[2] = bottomArrow.listPoints[2];
            this._bottomArrowAssets.Document.rootElement.elementList.RemoveAt(1);
            this._bottomArrowAssets.Document.rootElement.elementList.RemoveAt(1);
            
            (this._bottomArrowAssets as SVGAssetNew).OnUpdate(true);
            (this._bottomArrowRender as SVGImage).vectorGraphics = this._bottomArrowAssets.SvgAsset;
            // The three points' bounds give the arrow's base size, and the points are shifted so
            // that the lower-left corner becomes the origin. For example, points (5,2), (15,7),
            // (5,12) become (0,0), (10,5), (0,10), with a size of 10 x 10.
            var bottomMinX = float.MaxValue;
            var bottomMinY = float.MaxValue;
            var bottomMaxX = float.MinValue;
            var bottomMaxY = float.MinValue;
            for (int i = 0; i < this._bottomArrow.Length; i++)
            {
                bottomMinX = Math.Min(bottomMinX, this._bottomArrow[i].x);
                bottomMinY = Math.Min(bottomMinY, this._bottomArrow[i].y);
                bottomMaxX = Math.Max(bottomMaxX, this._bottomArrow[i].x);
                bottomMaxY = Math.Max(bottomMaxY, this._bottomArrow[i].y);
            }
            bottomArrow.listPoints[0] = new Vector2(this._bottomArrow[0].x - bottomMinX, this._bottomArrow[0].y - bottomMinY);
            bottomArrow.listPoints[1] = new Vector2(this._bottomArrow[1].x - bottomMinX, this._bottomArrow[1].y - bottomMinY);
            bottomArrow.listPoints[2] = new Vector2(this._bottomArrow[2].x - bottomMinX, this._bottomArrow[2].y - bottomMinY);

            // The same rect serves as the viewport of the polyline and of the root, and as the
            // object's initial rect size.
            this._bottomArrowSize = new Rect(0f, 0f, Math.Abs(bottomMaxX - bottomMinX), Math.Abs(bottomMaxY - bottomMinY));
            (this._bottomArrowAssets.Document.rootElement.elementList[0] as SVGPolylineElement).paintable.viewport = this._bottomArrowSize;
            (this._bottomArrowAssets.Document.rootElement.paintable).viewport = this._bottomArrowSize;
      
            var bottomArrowTransform = this._bottomArrowObj.transform.GetComponent<RectTransform>();
            // The rect starts at the base size; UpdateChildProperty later scales it by the line
            // width.
            bottomArrowTransform.sizeDelta = this._bottomArrowSize.size;
            this._bottomArrowObj.SetActive(false);

            // The end arrow is built the same way from a fresh load of the same text.
            this._topArrowObj = new GameObject("topArrow");
            this._topArrowRender = this._topArrowObj.AddComponent<SVGImage>();
            this._topArrowAssets = new SVGImporter.SVGAssetNew();
            (this._topArrowAssets as SVGAssetNew).RuntimeLoad(assetsContext, true);


            var topArrow = (this._topArrowAssets.Document.rootElement.elementList[2]) as SVGPolylineElement;
            topArrow.paintable.strokeWidth = this._lineData.Width;
            this._topArrow[0] = topArrow.listPoints[0];
            this._topArrow[1] = topArrow.listPoints[1];
            this._topArrow[2] = topArrow.listPoints[2];
            // The polyline at index 2 is copied into slot 0, and index 1 is removed twice, leaving
            // only that polyline.
            this._topArrowAssets.Document.rootElement.elementList[0] = this._topArrowAssets.Document.rootElement.elementList[2];
            this._topArrowAssets.Document.rootElement.elementList.RemoveAt(1);
            this._topArrowAssets.Document.rootElement.elementList.RemoveAt(1);
            
            (this._topArrowAssets as SVGAssetNew).OnUpdate(true);
            (this._topArrowRender as SVGImage).vectorGraphics = this._topArrowAssets.SvgAsset;
            var topMinX = float.MaxValue;
            var topMinY = float.MaxValue;
            var topMaxX = float.MinValue;
            var topMaxY = float.MinValue;
            for (int i = 0; i < this._topArrow.Length; i++)
            {
                topMinX = Math.Min(topMinX, this._topArrow[i].x);
                topMinY = Math.Min(topMinY, this._topArrow[i].y);
                topMaxX = Math.Max(topMaxX, this._topArrow[i].x);
                topMaxY = Math.Max(topMaxY, this._topArrow[i].y);
            }
            // Same origin shift and size calculation as for the start arrow.
            topArrow.listPoints[0] = new Vector2(this._topArrow[0].x - topMinX, this._topArrow[0].y - topMinY);
            topArrow.listPoints[1] = new Vector2(this._topArrow[1].x - topMinX, this._topArrow[1].y - topMinY);
            topArrow.listPoints[2] = new Vector2(this._topArrow[2].x - topMinX, this._topArrow[2].y - topMinY);

            this._topArrowSize = new Rect(0f, 0f, Math.Abs(topMaxX - topMinX), Math.Abs(topMaxY - topMinY));
            // Removes the arrow elements from the shape's own document so only its line remains at
            // index 0. Two elements [arrow, line] become [line]. Three elements [arrow, line,
            // arrow] also become [line] after the extra removal for TwoSides. With LineArrows_None
            // the document is left as it is.
            if(this._lineData.ArrowType != ArrowType.LineArrows_None)
            {
                this.SvgAssets.Document.rootElement.elementList[0] = this.SvgAssets.Document.rootElement.elementList[1];
            }
            (this._topArrowAssets.Document.rootElement.elementList[0] as SVGPolylineElement).paintable.viewport = this._topArrowSize;
            (this._topArrowAssets.Document.rootElement.paintable).viewport = this._topArrowSize;
            
            var topArrowTransform = this._topArrowObj.transform.GetComponent<RectTransform>();
            topArrowTransform.sizeDelta = this._topArrowSize.size;
            this._topArrowObj.SetActive(false);
            if(this._lineData.ArrowType != ArrowType.LineArrows_None)
            {
                this.SvgAssets.Document.rootElement.elementList.RemoveAt(1);
            }
            // This second removal drops the element that was at index 2.
            if(this._lineData.ArrowType == ArrowType.LineArrows_TwoSides)
            {
                this.SvgAssets.Document.rootElement.elementList.RemoveAt(1);
            }

            this._line[0] = new Vector2(0f, 0f);
            this._line[1] = new Vector2(100f, 0f);

            // The line object gets a RectTransform added explicitly before its rect is sized.
            this._lineObj = new GameObject("line");
            this._lineObj.transform.gameObject.AddComponent<RectTransform>();
            var lineTransform = this._lineObj.transform.GetComponent<RectTransform>();
            // Initial 100 x 10 rect, which UpdateChildProperty and Update later replace.
            lineTransform.sizeDelta = new Vector2(100f, 10);
            this._lineRender = this._lineObj.AddComponent<SVGImage>();

            // The line asset keeps only the element at index 1, moved to slot 0.
            this._lineAssets = new SVGAssetNew();
            (this._lineAssets as SVGAssetNew).RuntimeLoad(assetsContext, true);

            this._lineAssets.Document.rootElement.elementList[0] = this._lineAssets.Document.rootElement.elementList[1];
            this._lineAssets.Document.rootElement.elementList.RemoveAt(1);
            this._lineAssets.Document.rootElement.elementList.RemoveAt(1);

            // The line is redrawn from (0,0) to (100,0), matching the initial rect width.
            this.line = this._lineAssets.Document.rootElement.elementList[0] as SVGLineElement;
            this.line.x1 = new SVGLength(0f);
            this.line.y1 = new SVGLength(0f);

            this.line.x2 = new SVGLength(100f);
            this.line.y2 = new SVGLength(0f);

            (this._lineAssets as SVGAssetNew).OnUpdate(true);
            (this._lineRender as SVGImage).vectorGraphics = this._lineAssets.SvgAsset;
            // The line stays hidden until Update shows it with bHideAll false.
            this._lineObj.SetActive(false);

            // Both arrows become children of the line, so Update positions them in the line's
            // rotated local frame.
            this._topArrowObj.transform.SetParent(this._lineObj.transform);

            
            this._bottomArrowObj.transform.SetParent(this._lineObj.transform);

            // The triangle SVG is loaded once here and kept for the recolouring in
            // UpdateChildProperty.
            this._triangleSvgContent = SVGAssetLoader.LoadText(this._triangleSvgPath);
            for (int i = 0; i < 2; ++i)
            {
                this._frontTriangleObjs[i] = new GameObject("frontTraingle" + i);
                this._frontTriangleRender[i] = this._frontTriangleObjs[i].AddComponent<SVGImage>();
                this._frontTriangleAssets[i] = new SVGImporter.SVGAssetNew();
                this._frontTriangleAssets[i].RuntimeLoad(this._triangleSvgContent, true);
                var polygon = (this._frontTriangleAssets[0].Document.rootElement.elementList[0] as SVGElement).elementList[0] as SVGPolygonElement;
                polygon.paintable.strokeWidth = this._lineData.Width;
                this._frontTriangleAssets[i].OnUpdate(true);
                this._frontTriangleRender[i].vectorGraphics = this._frontTriangleAssets[i].SvgAsset;
                var curTraingle =  this._frontTriangleObjs[i].transform.GetComponent<RectTransform>();
                // Triangles start at 18 x 18; the refresh pass of Update resizes them to half the
                // line rect height.
                curTraingle.sizeDelta = new Vector2(18f, 18f);
                this._frontTriangleObjs[i].SetActive(false);
                this._frontTriangleObjs[i].transform.SetParent(this._lineObj.transform);
            }

            // The back triangles are built the same way, also hidden and parented to the line.
            for (int i = 0; i < 2; ++i)
            {
                this._backTriangleObjs[i] = new GameObject("backTraingle" + i);
                this._backTriangleRender[i] = this._backTriangleObjs[i].AddComponent<SVGImage>();
                this._backTriangleAssets[i] = new SVGImporter.SVGAssetNew();
                this._backTriangleAssets[i].RuntimeLoad(this._triangleSvgContent, true);
                var polygon = (this._backTriangleAssets[0].Document.rootElement.elementList[0] as SVGElement).elementList[0] as SVGPolygonElement;
                polygon.paintable.strokeWidth = this._lineData.Width;
                this._backTriangleAssets[i].OnUpdate(true);
                this._backTriangleRender[i].vectorGraphics = this._backTriangleAssets[i].SvgAsset;
                var curTraingle =  this._backTriangleObjs[i].transform.GetComponent<RectTransform>();
                curTraingle.sizeDelta = new Vector2(18f, 18f);
                this._backTriangleObjs[i].SetActive(false);
                this._backTriangleObjs[i].transform.SetParent(this._lineObj.transform);
            }
        }

        /// <summary>
        /// Logs the call and casts SvgAssets; the shape's geometry does not change here.
        /// </summary>
        public void OnGizmosDrag(Vector3 endPoint, Vector2 scale)
        {
            Debug.Log("ArrowLine OnGizmosDrag");
            var _svg = this.SvgAssets as SVGAssetNew;
         }

        #pragma warning disable 0219
        /// <summary>
        /// Returns at once without using its arguments.
        /// </summary>
        public void OnDrag(Vector2 startScreenPos, Vector2 endScreenPos, Vector2 scale)
        {
            return;
        }
        #pragma warning restore 0219

        /// <summary>
        /// 刷新
        /// </summary>
        public void Fresh()
        {
            // UpdateChildProperty runs first because it sets the arrow sizes and line height that
            // the refresh pass of Update (isInitiate false, bHideAll false) reads for layout.
            this.UpdateChildProperty();
            this.Update(false, false);
        }

    }
}
