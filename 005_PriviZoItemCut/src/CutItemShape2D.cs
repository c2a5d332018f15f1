/*
 * Wraps one editable 2D vector shape in a UI GameObject and keeps it in step with its
 * ItemDataShape2D record. Create builds the root once, adds the renderers, collider, ItemBounds
 * and Canvas, gets CurrentType from Shape2DManager and registers the root with
 * CutShapeItemManager. Each Change* method clones CurrentType.Property, edits the clone and hands
 * it to OnUpdateProperty, which records the old state, assigns the clone, relinks the SVG asset
 * and repaints through Fresh. Shape swaps go through OnUpdateSvgFile, which loads a new
 * SVGAssetNew and rebinds it. SyncData copies transform, size, styles and SVG text back into the
 * record.
 */
using ItemBounds = PriviZo.ThreeDChart.ItemBounds;
using System;
using BasicOperation;
using Newtonsoft.Json;
using NSVGImporter.Data;
using PriviZo.ShapeComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Utils;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;
namespace PriviZo.ItemCut
{
    //图形类工具入口类
    public class CutItemShape2D : BaseInstance
    {
        // 2d属性数据
        [Regardless]
        public Shape2DProperty LastProp;

        /// <summary>
        /// Only read in InnerShow, where ReCalculateBound runs when it is set.
        /// </summary>
        [Regardless] private ItemShapeBound _bound;

        // svgcomponet
        [Regardless] private SVGComponent _svgComponent;
        //完成该物体的初始化
        [Regardless] public UnityEngine.Events.UnityAction onGenerateCompleteCallback;

        /// <summary>
        /// Typed view of the base Data; the getter yields null if Data holds another type.
        /// </summary>
        public ItemDataShape2D ItemDataShape2D
        {
            get { return Data as ItemDataShape2D; }
            set { Data = value; }
        }

        /// <summary>
        /// Set by Shape2DManager.CreatInstanceForParse; CreateShapeCompeleted and most editing
        /// methods dereference it without a check, so it must exist before they run.
        /// </summary>
        [Regardless]
        public IItemShape CurrentType { get; set; }

        // 修改的属性包
        [Regardless]
        public Shape2DProperty ModifyProperty
        {
            // Returns a copy, so a caller can edit it freely; nothing changes on screen until the
            // copy is assigned back through the setter.
            get { return CurrentType.Property.Clone();}
            set
            {
                // The setter assigns the instance itself and does not repaint; OnUpdateProperty
                // calls Fresh afterwards.
                if (CurrentType != null) CurrentType.Property = value;
            }
        }

        public float Width
        {
            get { return ItemDataShape2D.Width; }
            set { ItemDataShape2D.Width = value; }
        }

        public float Height
        {
            get { return ItemDataShape2D.Height; }
            set { ItemDataShape2D.Height = value; }
        }
        /// <summary>
        /// Snapshot taken at the start of OnUpdateSvgFile, used to read the shape type in effect
        /// before the swap.
        /// </summary>
        private ItemDataShape2D _lastvalue;
        //上一个图形的类型数据
        private ItemDataShape2D LastValue
        {
            get
            {
                return _lastvalue;
            }
            set
            {
                _lastvalue = value;
            }
        }
        /// <summary>
        /// Style id that was current before the last recorded OnUpdateProperty call; -1 until one
        /// has happened.
        /// </summary>
        public int lastshapeStyleIdold = -1;
        [Regardless] bool isGenerateComplete = false;
        public CutItemShape2D(ItemDataShape2D data)
        {
            Data = data;
        }

        /// <summary>
        /// Builds a fresh ItemDataShape2D from the interface data, then derives CurrentGroup from
        /// the shape type, since the interface carries no group.
        /// </summary>
        public CutItemShape2D(IItemDataShape2D data)
        {
            ItemDataShape2D temp = new ItemDataShape2D()
            {
                Position = data.Position,
                Rotation = data.Rotation,
                Scale= data.Scale,
                Height = data.Height,
                Width= data.Width,
                CurrentShape = data.ShapeType,
                FillData = data.ShapeFillData,
                LineData = data.ShapeLineData
            };
            temp.CurrentGroup= ShapeInfo.Instance.GetShapeGroup(temp.CurrentShape);
            Data = temp;
        }

        public override void Destroy()
        {
            // The base is torn down first; the root is then removed from the manager's registry
            // before the GameObject itself is destroyed.
            base.Destroy();

            if (Root != null)
            {
                CutShapeItemManager.Instance.RemoveItemShape(Root);
                MonoBehaviour.Destroy(Root);
            }
        }

        /// <summary>
        /// Builds the root only when none exists yet; a second call skips construction and only
        /// reapplies the arrow material and runs the callback. A null parent only logs a warning
        /// and leaves the root unparented.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            if (parent == null)
            {
                Debug.LogWarning("shape parent can't be null");
            }
            base.Create(parent, callback);
     

            if (Root == null)
            {
                Root = OnCreateModel();

                if (parent != null)
                {
                    // Passing false keeps local values, so the position, rotation and scale set
                    // next are relative to the parent.
                    Root.transform.SetParent(parent.transform, false);
                }


                Root.name = "Shape=" + Data.Id;
                Root.transform.localPosition = ItemDataShape2D.Position;
                Root.transform.localRotation = Quaternion.Euler(ItemDataShape2D.Rotation);
                Root.transform.localScale = ItemDataShape2D.LocalScale;
                Root.SetActive(true);

               
                // Must run before AddItemShape so the registered root already carries its
                // components and CurrentType.
                CreateShapeCompeleted();

                CutShapeItemManager.Instance.AddItemShape(Root, this);

            }

            PatchMat();

            callback?.Invoke();
        }

        /// <summary>
        /// Component order matters: the RectTransform replaces the plain Transform first, the
        /// renderers are added next, then size, collider, bounds and Canvas, and only then is the
        /// shape type resolved and drawn.
        /// </summary>
        private void CreateShapeCompeleted()
        {
            if (Root == null)
            {
                return;
            }
            RectTransform rectTransform = Root.AddComponent<RectTransform>();
            if (!string.IsNullOrEmpty(CutShapeModule.Instance.ItemShapeTag))
            {
                Root.tag = CutShapeModule.Instance.ItemShapeTag;
            }
            //创建这个UI对象
            if (ItemDataShape2D.CurrentGroup != ShapeTypeGroup.Line)
            {
                _svgComponent = Root.AddComponent<SVGComponent>();

                // With texture fill support there are three child renderers: a content image and
                // two strokes offset by -0.05 and +0.05 on z, so the outline shows in front of and
                // behind the fill. Otherwise a single SVGImage on the root is registered in
                // listRenderer.
                if (Shape2DManager.Instance.SupportFillTexture)
                {
                    SVGImageContent contentGraph = _svgComponent.Add<SVGImageContent>();
                    contentGraph.name = "Content";
                    SVGImageStroke strokeGraph = _svgComponent.Add<SVGImageStroke>();
                    strokeGraph.name = "StrokeFront";
                    strokeGraph.transform.localPosition = new Vector3(0, 0, -0.05f);
                    SVGImageStroke strokeGraph_1 = _svgComponent.Add<SVGImageStroke>();
                    strokeGraph_1.name = "StrokeBack";
                    strokeGraph_1.transform.localPosition = new Vector3(0, 0, 0.05f);
                }
                else
                {
                    SVGImage svgGraph = Root.AddComponent<SVGImage>();
                    _svgComponent.listRenderer.Add(svgGraph);
                }

            }
            //设置矩形大小
            rectTransform.sizeDelta = new Vector2(Width == 0 ? 1 : Width,
                Height == 0 ? 1 : Height);
            //增加碰撞体
            BoxCollider boxCollider = Root.AddComponent<BoxCollider>();
            //增加可操作性
            ItemBounds itemBounds = Root.AddComponent<ItemBounds>();
            //设置canvas
            Canvas canvas = Root.AddComponent<Canvas>();
            // Adds the normal channel to the canvas shader input.
            canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;
            //绘制当前数据
            if (CurrentType == null)
            {
                // Expected to create and assign CurrentType for this item.
                Shape2DManager.Instance.CreatInstanceForParse(this);
            }
            // Outside insert mode an arrow line's LineObj is probed; if reading isStatic throws,
            // the type instance is rebuilt.
            if (CurrentType is ArrowsLineBaseItem&&
                !Shape2DManager.Instance.IsInsert)
            {
                try
                {
                    var sgf=(CurrentType as ArrowsLineBaseItem).LineObj.isStatic;
                }
                catch (Exception)
                {
                    Shape2DManager.Instance.CreatInstanceForParse(this);
                }

            }
            CurrentType.SvgAssets.SvgComponent = _svgComponent;
            if (Shape2DManager.Instance.IsInsert)
            {
                // In insert mode the size comes from CurrentVector2 in units of 100, the inverse
                // of SyncData: a vector of (2, 1.5) gives a 200 x 150 rect. Nothing is drawn yet,
                // so LastProp is not set on this path.
                rectTransform.sizeDelta = new Vector2(ItemDataShape2D.CurrentVector2.x * 100f, ItemDataShape2D.CurrentVector2.y * 100f);
            }
            else
            {
                // Outside insert mode the stored position and size override the temporary 1 x 1
                // fallback set above; the shape is then drawn and its property is kept as
                // LastProp.
                rectTransform.localPosition = ItemDataShape2D.Position;
                rectTransform.sizeDelta = new Vector2(Width, Height);
                Fresh();
                LastProp = CurrentType.Property;
            }
        }

        GameObject OnCreateModel()
        {
            UnityEngine.GameObject  itemShape = new GameObject();
            return itemShape;
        }

        /// <summary>
        /// Reads back the live state into the data record: transform from the RectTransform, size
        /// from rect.rect, and line data, fill data and SVG text from the current type when
        /// present. Returns quietly if there is no root or RectTransform.
        /// </summary>
        public override void SyncData()
        {
            if (Root == null)
            {
                return;
            }

            var rect = Root.GetComponent<RectTransform>();
            if (rect == null)
            {
                return;
            }
            ItemDataShape2D.Position = rect.localPosition;
            ItemDataShape2D.Rotation = rect.localRotation.eulerAngles;
            ItemDataShape2D.Scale = rect.localScale;
            Width = rect.rect.width;
            Height = rect.rect.height;

            if (CurrentType != null)
            {
                if (CurrentType.Property != null)
                {
                    if (CurrentType.Property.LineStyleProperty != null)
                    {
                        ItemDataShape2D.LineData = CurrentType.Property.LineStyleProperty.LineData;
                    }

                    if (CurrentType.Property.FillProperty != null)
                    {
                        ItemDataShape2D.FillData = CurrentType.Property.FillProperty.FillData;
                    }
                }

                if (CurrentType.SvgAssets != null && CurrentType.SvgAssets is SVGAssetNew)
                {
                    ItemDataShape2D.SvgDoc = (CurrentType.SvgAssets as SVGAssetNew).SvgFile;
                }
            }
            Width = rect.rect.width;
            Height = rect.rect.height;

            ItemDataShape2D.Width = rect.rect.width;
            ItemDataShape2D.Height = rect.rect.height;
            ItemDataShape2D.Scale = rect.localScale;
            // Size is also stored divided by 100; a 250 x 80 rect gives (2.5, 0.8), which insert
            // mode multiplies back.
            ItemDataShape2D.CurrentVector2 = new UnityEngine.Vector2(Width / 100.0f, Height / 100.0f);
            base.SyncData();
        }

        /// <summary>
        /// CurrentType.Fresh rebuilds the type's drawing, then InnerShow hands the result to the
        /// SVG component.
        /// </summary>
        public void Fresh(bool needCaptureShot = true)
        {
            CurrentType.Fresh();
            InnerShow();
        }

        void PatchMat()
        {
            // Applies only to arrow lines; every SVGImage under the root, including inactive ones,
            // gets the shared antialiased gradient material.
            if (CurrentType is ArrowsLineBaseItem)//增加箭头反走样
            {
                SVGImage[] images = Root?.GetComponentsInChildren<SVGImage>(true);
                if (images != null)
                {
                    Material mat = SVGAtlas.Instance.transparentGradientAntialiased;
                    for (int i = 0; i < images.Length; ++i)
                    {
                        SVGImage img = images[i];
                        if (img)
                        {
                            img.material = mat;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds a newly loaded asset to the type and its line property; the fill property and
        /// component link are set only for non-line shapes, which have a fill and an SVG component.
        /// Fresh then redraws from the new asset.
        /// </summary>
        void ModifyMeshBySvg(SVGAssetNew temnew)
        {
            CurrentType.SvgAssets = temnew;
            CurrentType.Property.LineStyleProperty.SvgAsset = temnew;
            if (ItemDataShape2D.CurrentGroup != ShapeTypeGroup.Line)
            {
                CurrentType.Property.FillProperty.SvgAsset = temnew;

                CurrentType.SvgAssets.SvgComponent = _svgComponent;
            }

            Fresh();
        }

        void ChangeSvg(string svgcontent, CutShapeBasicType shapetype)
        {
            string tempSvg = (CurrentType.SvgAssets as SVGAssetNew).SvgFile;
        }
        /// <summary>
        /// Returns without drawing when the type's asset is not an SVGAssetNew; otherwise passes
        /// the property and vector graphics to the component and recalculates the bound.
        /// </summary>
        void InnerShow()
        {
            SVGAssetNew shape2D = CurrentType.SvgAssets as SVGAssetNew;
            if (shape2D == null)
            {
                return;
            }

            if (_svgComponent != null)
            {
                _svgComponent.Shape2DProperty = CurrentType.Property;
                _svgComponent.VectorGraphics = shape2D.SvgAsset;
            }

            if (_bound != null)
            {
                _bound.ReCalculateBound();
            }
        }
        /// <summary>
        /// Replaces the drawn SVG. Order: sync the record, adjust scale when leaving or entering a
        /// formula shape, optionally sync again, then build the asset, store type and SVG text,
        /// load, open bracket paths and bind through ModifyMeshBySvg. Returns early without a root
        /// or without a RectTransform.
        /// </summary>
        public void OnUpdateSvgFile(string svgcontent, CutShapeBasicType  shapetype, bool needrecode = true, bool isChanged = true)
        {
            
            if (Root == null)
            {
                return;
            }
            
            SyncData();
            LastValue = ItemDataShape2D;
            if (isChanged)
            {
                // Leaving a formula shape undoes its scale handling first; DealChangeShapeType
                // then runs only when the new type is also a formula shape.
                if (IsFormulaShape(LastValue.CurrentShape))
                {
                    UnDealChangeShapeType(LastValue.CurrentShape);
                    if (IsFormulaShape(shapetype))
                    {
                        DealChangeShapeType(shapetype);
                    }
                }
                else
                {
                    if (IsFormulaShape(shapetype))
                    {
                        DealChangeShapeType(shapetype);
                    }
                }
            }
          
            if (needrecode)
            {
                SyncData();
                ChangeSvg(svgcontent, shapetype);
            }
            SVGAssetNew temnew = new SVGAssetNew();
            var Trans = Root.transform as RectTransform;
            if(Trans==null)return;
            // Default scale is the rect size in units of 100 with a floor of 1: a width of 250
            // gives 2.5, a width of 60 gives 1.
            var x = Trans.sizeDelta.x / 100f>1? Trans.sizeDelta.x / 100f :1;
            var y = Trans.sizeDelta.y / 100f>1? Trans.sizeDelta.y / 100f :1;
            
            temnew.Defaultscare=new Vector2(x,y);
            ItemDataShape2D.CurrentShape = shapetype;
            ItemDataShape2D.SvgDoc = svgcontent;
            // Line shapes load with the flag set to true, all others with false.
            if (ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
            {
                temnew.RuntimeLoad(svgcontent, true);

            }
            else
            {
                temnew.RuntimeLoad(svgcontent, false);
            }
            // Bracket and brace shapes are drawn as open strokes, so every top-level path element
            // is marked not closed before the asset is bound.
            if (CutShapeBasicType.leftSquareBracket == shapetype
                || CutShapeBasicType.rightSquareBracket == shapetype
                || CutShapeBasicType.leftBrace == shapetype
                || CutShapeBasicType.rightBrace == shapetype
                || CutShapeBasicType.doubleBrace == shapetype
                || CutShapeBasicType.doubleBrace_Big == shapetype
            )
            {
                for (int index = 0; index < temnew.Document.rootElement.elementList.Count; index++)
                {
                    var pathele = temnew.Document.rootElement.elementList[index]
                        as SVGImporter.Rendering.SVGPathElement;
                    if (pathele != null)
                    {
                        pathele.IsClosedShape = false;
                    }

                }
            }
            temnew.SvgFile = svgcontent;
       
            ModifyMeshBySvg(temnew);
        }
        /// <summary>
        /// True only for the ten listed sign, brace and bracket types; doubleBrace and
        /// doubleBrace_Big are not among them.
        /// </summary>
        bool IsFormulaShape(CutShapeBasicType shapetype)
        {
            if (shapetype == CutShapeBasicType.equalSign
                || shapetype == CutShapeBasicType.divisionSign
                || shapetype == CutShapeBasicType.minus
                || shapetype == CutShapeBasicType.unequalSign
                || shapetype == CutShapeBasicType.plusSign
                || shapetype == CutShapeBasicType.productSign
                || shapetype == CutShapeBasicType.leftBrace
                || shapetype == CutShapeBasicType.rightBrace
                || shapetype == CutShapeBasicType.leftSquareBracket
                || shapetype == CutShapeBasicType.rightSquareBracket
            )
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Runs for the shape being left. Braces and square brackets get their local scale reset to
        /// 1; the other formula types return unchanged. Any unlisted type folds scale into size:
        /// sizeDelta (200, 100) with scale (2, 0.5) becomes (400, 50) with scale 1.
        /// </summary>
        void UnDealChangeShapeType(CutShapeBasicType shapetype)
        {
            if (Root == null)
            {
                return;
            }
            RectTransform rect = Root.GetComponent<RectTransform>();
            if (shapetype == CutShapeBasicType.equalSign
            )
            {
                return;
            }
            if (shapetype == CutShapeBasicType.divisionSign
            )
            {

                return;

            }
            if (shapetype == CutShapeBasicType.minus
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.unequalSign
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.plusSign
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.productSign
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.leftBrace
                 || shapetype == CutShapeBasicType.rightBrace
            )
            {
                rect.transform.localScale = new Vector3(1f, 1f, 1f);
                return;
            }

            if (shapetype == CutShapeBasicType.leftSquareBracket
                || shapetype == CutShapeBasicType.rightSquareBracket
            )
            {
                rect.transform.localScale = new Vector3(1f, 1f, 1f);
                return;
            }
            Vector3 temvectorscale = rect.transform.localScale;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x * temvectorscale.x, rect.sizeDelta.y * temvectorscale.y);
            rect.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Same layout as UnDealChangeShapeType, but braces and brackets also return unchanged;
        /// only an unlisted type has its scale folded into sizeDelta and reset to 1.
        /// </summary>
        void DealChangeShapeType(CutShapeBasicType shapetype)
        {
            if (Root == null)
            {
                return;
            }
            RectTransform rect = Root.GetComponent<RectTransform>();
            if (shapetype == CutShapeBasicType.equalSign
            )
            {
                return;
            }
            if (shapetype == CutShapeBasicType.divisionSign
            )
            {
                return;
            }
            if (shapetype == CutShapeBasicType.minus
            )
            {
                return;
            }
            
            if (shapetype == CutShapeBasicType.unequalSign
            )
            {
                return;
            }
            
            if (shapetype == CutShapeBasicType.plusSign
            )
            {
                return;
            }
            
            if (shapetype == CutShapeBasicType.productSign
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.leftBrace
                || shapetype == CutShapeBasicType.rightBrace
            )
            {
                return;
            }

            if (shapetype == CutShapeBasicType.leftSquareBracket
                || shapetype == CutShapeBasicType.rightSquareBracket
            )
            {
                return;
            }
            Vector3 temvectorscale = rect.transform.localScale;
            rect.sizeDelta = new Vector2(rect.sizeDelta.x * temvectorscale.x, rect.sizeDelta.y * temvectorscale.y);
            rect.transform.localScale = new Vector3(1f, 1f, 1f);


        }
        /// <summary>
        /// 重置大小
        /// </summary>
        public void ResetSize()
        {
            // Restores the rect to the stored Width and Height; the root must already exist.
            var Trans = Root.GetComponent<RectTransform>();
            Trans.sizeDelta = new Vector3(Width, Height);
        }
        /// <summary>
        /// Applies a complete property set. With needRecord the old property and style id are kept
        /// first and shapid becomes the new style id; every Change* method passes -1. The SVG asset
        /// is then reattached to the new line and, for non-line shapes, fill property before Fresh
        /// repaints. needCaptureSnap is passed on to Fresh.
        /// </summary>
        public void OnUpdateProperty(Shape2DProperty prop, int shapid,bool needRecord =true,bool needCaptureSnap = true)
        {
            if (needRecord)
            {
                LastProp = CurrentType.Property;
                lastshapeStyleIdold = ItemDataShape2D.shapeStyleId;
                ItemDataShape2D.shapeStyleId = shapid;
            }

            ModifyProperty = prop;

            CurrentType.Property.LineStyleProperty.SvgAsset = CurrentType.SvgAssets;
            if (ItemDataShape2D.CurrentGroup != ShapeTypeGroup.Line)
            {
                CurrentType.Property.FillProperty.SvgAsset = CurrentType.SvgAssets;

            }

            Fresh(needCaptureSnap);
        }
        /// <summary>
        /// Marks the item as generated and runs onGenerateCompleteCallback if one is set.
        /// </summary>
        internal void GenerateComplete()
        {
            OnGenerateComplete();
        }
        protected void OnGenerateComplete()
        {
            isGenerateComplete = true;
            if (onGenerateCompleteCallback != null)
            {
                onGenerateCompleteCallback();
            }
        }
        /// <summary>
        /// 修改shape
        /// </summary>
        /// <param name="shapeType"></param>
        public void ChangeShape(CutShapeBasicType shapeType)
        {
            // Line-style shapes (none, line, arrow, doubleArrow) cannot become another shape, and
            // no other shape can become one of them; both cases log and return.
            if (ItemDataShape2D.CurrentShape == CutShapeBasicType.none
                || ItemDataShape2D.CurrentShape == CutShapeBasicType.line
                || ItemDataShape2D.CurrentShape == CutShapeBasicType.arrow
                || ItemDataShape2D.CurrentShape == CutShapeBasicType.doubleArrow)
            {
                Debug.LogError("线条类型不支持修改形状");
                return;
            }
            if (shapeType == CutShapeBasicType.none
                || shapeType == CutShapeBasicType.line
                || shapeType == CutShapeBasicType.arrow
                || shapeType == CutShapeBasicType.doubleArrow)
            {
                Debug.LogError("其他类型形状不支持修改线条形状");
                return;
            }

            // Fetches the SVG text for the new type and replaces the drawing with recording and
            // the formula scale handling on.
            string svgData = ShapeInfo.Instance.GetShapeSVGData(shapeType);
            OnUpdateSvgFile(svgData,shapeType,true,true);
        }

        /// <summary>
        /// 修改填充类型
        /// </summary>
        /// <param name="fillType"></param>
        public void ChangeFillType(FillType fillType)
        {
            // Line shapes have no fill; setting the fill type already in use is a no-op.
            if (ItemDataShape2D.CurrentGroup== ShapeTypeGroup.Line)
            {
                Debug.LogError("线条类型不支持更改填充类型");
                return;
            }
            if (CurrentType.Property.FillProperty.FillData.FillType == fillType)
            {
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.FillProperty.FillData.FillType = fillType;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改填充样式属性
        /// </summary>
        /// <param name="shapeStylePropertyData"></param>
        public void ChangeFillStyle(ShapeStylePropertyData shapeStylePropertyData)
        {
            // With isLine the outline gets the given width, opacity, colour and dash, and the fill
            // is switched off if present. Otherwise the fill becomes a solid colour and the
            // outline is set the same way. outlineType serves both as the dash table id and as the
            // DashedLineType value.
            Shape2DProperty clone = CurrentType.Property.Clone();
            if (shapeStylePropertyData.isLine)
            {
                clone.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.Single;
                clone.LineStyleProperty.LineData.Width = shapeStylePropertyData.outlineWidth;
                clone.LineStyleProperty.LineData.Opacity= shapeStylePropertyData.outlineOpacity;
                clone.LineStyleProperty.LineData.Color = new SVGColor(shapeStylePropertyData.outlineColor);
                clone.LineStyleProperty.LineData.DashedArray = GetDashArray(shapeStylePropertyData.outlineType);
                clone.LineStyleProperty.LineData.DashedType = (DashedLineType)shapeStylePropertyData.outlineType;
                if (clone.FillProperty != null && clone.FillProperty.FillData != null)
                    clone.FillProperty.FillData.FillType = FillType.None;
            }
            else
            {
                clone.FillProperty.FillData.FillType = FillType.solidColor;
                clone.FillProperty.FillData.SvgColor = new SVGColor(shapeStylePropertyData.fillColor);
                clone.FillProperty.FillData.Opacity= shapeStylePropertyData.fillOpacity;
                clone.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.Single;
                clone.LineStyleProperty.LineData.Width = shapeStylePropertyData.outlineWidth;
                clone.LineStyleProperty.LineData.Opacity = shapeStylePropertyData.outlineOpacity;
                clone.LineStyleProperty.LineData.Color = new SVGColor(shapeStylePropertyData.outlineColor);
                clone.LineStyleProperty.LineData.DashedArray = GetDashArray(shapeStylePropertyData.outlineType);
                clone.LineStyleProperty.LineData.DashedType = (DashedLineType)shapeStylePropertyData.outlineType;
            }
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// Returns the dash array of the first entry in ShapeInfo's list with a matching id, or
        /// null when none matches.
        /// </summary>
        float[] GetDashArray(int id)
        {
            foreach(var md in ShapeInfo.Instance.ListDashedLineData)
            {
                if(md.id == id)
                {
                    return md.DashedArray;
                }
            }
            return null;
        }

        /// <summary>
        /// 修改填充颜色
        /// </summary>
        /// <param name="fillColor"></param>
        public void ChangeFillColor(string fillColor)
        {
            // Accepts only a non-empty hex colour; the fill is then forced to a solid colour.
            if (string.IsNullOrEmpty(fillColor))
            {
                Debug.LogError("fillColor is null");
                return;
            }
            if (!SVGColorExtractor.IsHexColor(fillColor))
            {
                Debug.LogError("fillColor 输入格式异常");
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.FillProperty.FillData.FillType = FillType.solidColor;
            clone.FillProperty.FillData.SvgColor = new SVGColor(fillColor);
            OnUpdateProperty(clone, -1,true,true);
        }
        /// <summary>
        /// 修改填充透明度
        /// </summary>
        /// <param name="value"></param>
        public void ChangeFillOpacity(float value)
        {
            // Values outside 0 to 1 are rejected with a log rather than clamped.
            if (value < 0.0f || value > 1f)
            {
                Debug.LogError("Opacity value is out of the limit of opacity value");
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.FillProperty.FillData.Opacity = value;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改边线样式分为实线和无线
        /// </summary>
        /// <param name="propertyLineType"></param>
        public void ChangeOutLineType(PropertyLineType propertyLineType)
        {
            // Setting the line type already in use is a no-op.
            if(CurrentType.Property.LineStyleProperty.LineData.PropertyLineType == propertyLineType)
            {
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.LineStyleProperty.LineData.PropertyLineType = propertyLineType;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改线条颜色
        /// </summary>
        /// <param name="lineColor"></param>
        public void ChangeOutLineColor(string lineColor)
        {
            if(string.IsNullOrEmpty(lineColor))
            {
                Debug.LogError("lineColor is null");
                return;
            }
            // Besides the colour, the outline is switched on as a single line so the new colour
            // shows.
            if(!SVGColorExtractor.IsHexColor(lineColor))
            {
                Debug.LogError("lineColor 输入格式异常");
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.Single;
            clone.LineStyleProperty.LineData.Color = new SVGColor(lineColor);
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改边线实虚
        /// </summary>
        /// <param name="dashedLineType"></param>
        public void ChangeOutLineDashedLineType(DashedLineType dashedLineType)
        {
            Shape2DProperty clone = CurrentType.Property.Clone();
            // A hidden outline would make the dash change invisible, so it is first turned on as a
            // black single line of width 1.
            if(clone.LineStyleProperty.LineData.PropertyLineType == PropertyLineType.None)
            {
                clone.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.Single;
                clone.LineStyleProperty.LineData.Color = new SVGColor("#000000");
                clone.LineStyleProperty.LineData.Width = 1.0f;
            }
            float[] arrayResult = DashedLineData.GetDashedArray(dashedLineType);
            clone.LineStyleProperty.LineData.DashedType = dashedLineType;
            clone.LineStyleProperty.LineData.DashedArray= arrayResult;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改线条透明度
        /// </summary>
        /// <param name="value"></param>
        public void ChangeOutLineOpacity(float value)
        {
            // Values outside 0 to 1 are rejected with a log rather than clamped.
            if (value < 0.0f || value > 1f)
            {
                Debug.LogError("Opacity value is out of the limit of opacity value");
                return;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.LineStyleProperty.LineData.Opacity = value;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改线条宽度
        /// </summary>
        /// <param name="lineWidth"></param>
        public void ChangeOutLineWidth(float lineWidth)
        {
            // Negative widths are rejected; widths above 1000 are clamped, so 1500 becomes 1000.
            if(lineWidth < 0f)
            {
                Debug.LogError("lineWidth can't be negative num");
                return;
            }
            if(lineWidth > 1000f)
            {
                lineWidth = 1000f;
            }
            Shape2DProperty clone = CurrentType.Property.Clone();
            clone.LineStyleProperty.LineData.Width = lineWidth;
            OnUpdateProperty(clone, -1,true,true);
        }

        /// <summary>
        /// 修改箭头类型
        /// </summary>
        /// <param name="frontArrowType"></param>
        /// <param name="backArrowType"></param>
        public void ChangeArrowType(ShapeArrowType frontArrowType,ShapeArrowType backArrowType)
        {
            Shape2DProperty clone = CurrentType.Property.Clone();
            // Only line shapes carry arrow ends; for any other group the call silently does
            // nothing.
            if(ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Line)
            {
                clone.LineStyleProperty.LineData._arrowTypeOfFront = frontArrowType;
                clone.LineStyleProperty.LineData._arrowTypeOfBack = backArrowType;
                OnUpdateProperty(clone, -1,true,true);
            }
        }
    }
}
