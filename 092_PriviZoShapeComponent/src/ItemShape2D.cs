/*
 * Wraps one 2D vector shape item. It builds a Unity GameObject with a RectTransform, SVG
 * renderers, a collider, a bound helper and a Canvas, and keeps the shape's serialized data in
 * sync with that object. Style edits go through OnUpdateProperty, which swaps the property on
 * CurrentType, rebuilds through Fresh and InnerShow, and raises UI and undo-record events. Outline
 * swaps go through OnUpdateSvgFile, which loads SVG text into a new SVGAssetNew and hands it to
 * ModifyMeshBySvg. Most edits assume Create has already given the item a Root and a CurrentType.
 */
using System;
using PriviZo.DataProvider.BaseData;
using SVGImporter;
using SVGImporter.Data;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;
using UnityEngine.Events;
using PriviZo.Hyperlink;
using PriviZo.DataProvider.DataConvert;
using NSVGImporter.Data;

namespace PriviZo.ShapeComponent
{
	/// <summary>
	/// Data from BaseInstance is held as an ItemDataShape2D, while CurrentType owns the live
	/// Shape2DProperty and SvgAssets that rendering reads.
	/// </summary>
	public class ItemShape2D : BaseInstance,IHyperlinkInstance
	{
		/// <summary>
		/// Property that was current before the latest recorded edit. It is sent as the old value
		/// of the undo record in OnUpdateProperty, and it is also set after the first Fresh in
		/// CreateShapeCompeleted.
		/// </summary>
		[Regardless]
		public Shape2DProperty LastProp;
		[Regardless]
		private ItemShapeBound _bound ;
		/// <summary>
		/// Stays null for Lines group shapes, because CreateShapeCompeleted adds it only for other
		/// groups.
		/// </summary>
		[Regardless] private SVGComponent _svgComponent;
		/// <summary>
		/// Invoked by OnGenerateComplete when it is set.
		/// </summary>
		[Regardless]
		public UnityAction onGenerateCompleteCallback;
		
		/// <summary>
		/// Typed view of Data. Because of the as cast, the getter yields null when Data holds
		/// another type.
		/// </summary>
		public ItemDataShape2D ItemDataShape2D
		{
			get { return Data as ItemDataShape2D; }
			set { Data = value; }
		}
		[Regardless]
		public  IItemShape CurrentType { get; set; }

		/// <summary>
		/// The getter hands out a clone, so changes to the returned object reach the shape only
		/// when assigned back. The setter is ignored while CurrentType is null.
		/// </summary>
		[Regardless]
		public Shape2DProperty ModifyProperty
		{
			get { return CurrentType.Property.Clone(); } 
			set
			{
				if (CurrentType!=null)
				{
					CurrentType.Property = value;
				}
			}
		}


		/// <summary>
		/// Width and Height read and write only the data and do not resize the RectTransform.
		/// SyncData copies the rect size back into them.
		/// </summary>
		public float Width
		{
			get { return ItemDataShape2D.Width; }
			set {	ItemDataShape2D.Width = value; }
		}

		public float Height
		{
			get { return ItemDataShape2D.Height; }
			set { ItemDataShape2D.Height = value; }
		}
       
		
		private ItemDataShape2D _lastvalue;

		/// <summary>
		/// Set in OnUpdateSvgFile to the same ItemDataShape2D object rather than a copy, so later
		/// writes to the data show through it.
		/// </summary>
		private ItemDataShape2D LastValue
		{
			get { return _lastvalue; }
			set { _lastvalue = value; }
		}
		
		/// <summary>
		/// Style id saved before a recorded OnUpdateProperty call and sent with the undo record. It
		/// is -1 until the first such call.
		/// </summary>
		public int lastshapeStyleIdold = -1;

		/// <summary>
		/// Becomes true once OnGenerateComplete runs and is never reset here.
		/// </summary>
		[Regardless]
		private bool isGenerateComplete = false;

		public ItemShape2D(ItemDataShape2D data) : base()
		{
			Data = data;
		}
		/// <summary>
		/// Copies the source's fields into a new ItemDataShape2D. The source carries no group, so
		/// the group is looked up from the shape type through ShapeInfo.
		/// </summary>
		public ItemShape2D(IItemDataShape2D data) : base()
		{
			var itemDataShape2D = new ItemDataShape2D
			{
				Position = data.Position,
				Rotation = data.Rotation,
				Scale = data.Scale,
				Height = data.Height,
				Width = data.Width,
				CurrentShape = data.ShapeType,
				FillData = data.ShapeFillData,
				LineData = data.ShapeLineData
			};
			itemDataShape2D.CurrentGroup = ShapeInfo.Instance.GetShapeGroup(itemDataShape2D.CurrentShape);
			Data = itemDataShape2D;
       
		}

		/// <summary>
		/// Unregisters Root from ShapeItemManager before destroying it. When no Root was ever
		/// built, only the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			base.Destroy();
			if (Root != null)
			{
				ShapeItemManager.Instance.RemoveItemShape(Root);
				UnityEngine.Object.Destroy(Root);
			}
		}

		/// <summary>
		/// A null parent is only warned about: the object is still built and simply left
		/// unparented. When Root already exists, nothing is rebuilt and the creation event receives
		/// null instead of the object.
		/// </summary>
		public override void Create(GameObject parent,Action callback)
		{
			if (parent == null)
			{
				Debug.LogWarning("shape parent can't be null");
			}

			base.Create(parent, callback);
			GameObject objshape = null;
			if (Root == null)
			{
				Root = OnCreateModel();
				if (parent != null)
				{
					Root.transform.SetParent(parent.transform, false);
				}
				Root.name = "Shape=" + Data.Id;
				Root.transform.localPosition = ItemDataShape2D.Position;
				Root.transform.localRotation = Quaternion.Euler(ItemDataShape2D.Rotation);
				Root.transform.localScale = ItemDataShape2D.LocalScale;
				Root.SetActive(true);
				// Must run before PatchMat, because it creates CurrentType and the SVGImage
				// renderers that PatchMat looks at.
				CreateShapeCompeleted();
				ShapeItemManager.Instance.AddItemShape(Root, this);
				objshape = Root;
			}
			
        	//处理材质问题
			PatchMat();
			ShapeModuleEvent.OnCreateShapeGameObjectEventCallBack.Invoke(objshape);
			callback?.Invoke();
		}

		/// <summary>
		/// Root is already active here, so each AddComponent runs Awake at once. BoxCollider is
		/// therefore added before ItemShapeBound, letting the bound's Awake find it. RectTransform
		/// comes first so that sizeDelta can be set.
		/// </summary>
		private void CreateShapeCompeleted()
		{
			if (Root==null)
			{
				return;
			}
			var rect = Root.AddComponent<RectTransform>();
			if (!string.IsNullOrEmpty(ShapeModule.Instance.ItemShapeTag))
			{
				Root.tag = ShapeModule.Instance.ItemShapeTag;
			}

			// Lines group shapes get no SVGComponent or image renderer here.
			if (ItemDataShape2D.CurrentGroup!=ShapeTypeGroup.Lines)
			{
				_svgComponent = Root.AddComponent<SVGComponent>();
				// With fill texture support, a content child is added plus two stroke children
				// offset 0.05 in front of and behind it along z. Otherwise a single SVGImage on
				// Root is registered as the component's renderer.
				if (Shape2DManager.Instance.SupportFillTexture)
				{
					var content = _svgComponent.Add<SVGImageContent>();
					content.name = "Content";
					var strokeFront = _svgComponent.Add<SVGImageStroke>();
					strokeFront.name = "StrokeFront";
					strokeFront.transform.localPosition= new Vector3(0,0,-0.05f);
					var strokeBack = _svgComponent.Add<SVGImageStroke>();
					strokeBack.name = "StrokeBack";
					strokeBack.transform.localPosition= new Vector3(0,0,0.05f);
				}
				else
				{
					var svgImage = Root.AddComponent<SVGImage>();
					_svgComponent.listRenderer.Add(svgImage);
				}
			}
			// Provisional size where a zero dimension becomes 1. For example, Width 0 and Height
			// 50 give 1 x 50. It is overwritten further down.
			rect.sizeDelta = new Vector2(Width ==0f? 1:Width, Height ==0f? 1:Height);
			Root.AddComponent<BoxCollider>();
			_bound = Root.AddComponent<ItemShapeBound>();
			var canvas = Root.AddComponent<Canvas>();
			// Requests the Normal channel so canvas shaders receive vertex normals.
			canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;
			// The manager's parse step fills CurrentType when it is unset. Everything below
			// assumes it is non-null.
			if (CurrentType==null)
			{
				Shape2DManager.Instance.CreatInstanceForParse( this);
			}

			// Reading isStatic throws when LineObj is null or its Unity object is destroyed. In
			// that case the parse step is rerun to rebuild CurrentType.
			if (CurrentType is ArrowsLineBaseItem && !Shape2DManager.Instance.IsInsert)
			{
				var item = CurrentType as ArrowsLineBaseItem;
				try
				{
					var stat = item.LineObj.isStatic;
				}
				catch (Exception)
				{
					Shape2DManager.Instance.CreatInstanceForParse(this);
				}
			}

			CurrentType.SvgAssets.SvgComponent = _svgComponent;
			// In insert mode, size comes from CurrentVector2 in units of 100, so (2, 1.5) gives
			// 200 x 150, and no refresh or LastProp capture happens. Otherwise position and size
			// come from the data and the mesh is built at once.
			if (Shape2DManager.Instance.IsInsert)
			{
				rect.sizeDelta =new Vector2((float) ItemDataShape2D.CurrentVector2.x * 100f, (float) ItemDataShape2D.CurrentVector2.y * 100f);
            }
			else
			{
				rect.transform.localPosition = ItemDataShape2D.Position;
				rect.sizeDelta = new Vector2( Width,  Height);
				Fresh(true);
				LastProp = CurrentType.Property;
			}
		}
		private GameObject OnCreateModel()
		{
			var obj = new GameObject();
			return obj;

		}

		/// <summary>
		/// Copies the rect's pose and size into the data, together with the current line and fill
		/// data and, for an SVGAssetNew, its SVG text. It returns with no change when Root or its
		/// RectTransform is missing.
		/// </summary>
		public override void SyncData()
		{
			if (Root == null)
				return;

			var rect = Root.GetComponent<RectTransform>();
			if (rect == null)
			{
				return;
			}
			ItemDataShape2D.Position = rect.transform.localPosition;
			ItemDataShape2D.Rotation = rect.transform.localRotation.eulerAngles;
			ItemDataShape2D.Scale = rect.transform.localScale;
			Width = rect.rect.width;
			Height = rect.rect.height;
			if (CurrentType!=null)
			{
				if (CurrentType.Property!=null)
				{
					if (CurrentType.Property.LineStyleProperty!=null)
					{
						ItemDataShape2D.LineData = CurrentType.Property.LineStyleProperty.LineData;
					}
					if (CurrentType.Property.FillProperty!=null)
					{
						 ItemDataShape2D.FillData = CurrentType.Property.FillProperty.FillData;
                    }
				}

				if (CurrentType.SvgAssets!=null && CurrentType.SvgAssets is SVGAssetNew)
				{
					ItemDataShape2D.SvgDoc = (CurrentType.SvgAssets as SVGAssetNew).SvgFile;
				}
			}
			Width = rect.rect.width;
			Height = rect.rect.height;
			ItemDataShape2D.Width = rect.rect.width;
			ItemDataShape2D.Height = rect.rect.height;
			ItemDataShape2D.Scale = rect.transform.localScale;
			// Stores the size divided by 100, the inverse of the insert-mode sizing, so 250 x 80
			// becomes (2.5, 0.8).
			ItemDataShape2D.CurrentVector2 = new Vector2(Width / 100f,Height / 100f);
			// Runs after every shape field has been written.
			base.SyncData();
          
		}
		
		/// <summary>
		/// Rebuilds CurrentType, then pushes its property and graphics to the renderer and refits
		/// the collider. The capture-shot event fires only when the flag is true, and
		/// OnUpdateProperty passes its needCaptureSnap flag here.
		/// </summary>
		public void Fresh(bool needCaptureShot=true)
		{
			CurrentType.Fresh();
			InnerShow();
			if (needCaptureShot)
			{
				ShapeModuleEvent.OnShapeCaptureShotCallBack.Invoke();
			}
		}

		/// <summary>
		/// Applies only when CurrentType is an ArrowsLineBaseItem. It gives every SVGImage under
		/// Root, inactive ones included, the atlas's transparent gradient antialiased material.
		/// </summary>
		void PatchMat()
		{
			if (CurrentType is ArrowsLineBaseItem)
			{
				var svgImages = Root?.GetComponentsInChildren<SVGImage>(true);
				if (svgImages != null)
				{
					var mat = SVGAtlas.Instance.transparentGradientAntialiased;
					for (int i = 0; i < svgImages.Length; i++)
					{
						SVGImage image = svgImages[i];
						if (image != null)
						{
							image.material = mat;
						}
					}
				}
			}
		}

		/// <summary>
		/// Points CurrentType and its line style at the new asset, plus the fill and SVGComponent
		/// link outside the Lines group. It then rebuilds and notifies the edit UI and mesh
		/// listeners.
		/// </summary>
		private void ModifyMeshBySvg(SVGAssetNew temnew)
		{
			CurrentType.SvgAssets = temnew;
			CurrentType.Property.LineStyleProperty.SvgAsset = temnew;
			if (ItemDataShape2D.CurrentGroup!=ShapeTypeGroup.Lines)
			{
				CurrentType.Property.FillProperty.SvgAsset = temnew;
				CurrentType.SvgAssets.SvgComponent = _svgComponent;
			}
			Fresh(true);
			ShapeModuleEvent.OnRefreshShapeEditRelatedUIEventCallBack.Invoke(this);
		    ShapeModuleEvent.OnRefreshSvgMesh.Invoke(Root);
		}
		
		/// <summary>
		/// Raises the change-svg record event with Root, the new type, LastValue and the new SVG
		/// text. It runs before OnUpdateSvgFile writes CurrentShape and SvgDoc, so the data still
		/// shows the old shape.
		/// </summary>
		private void ChangeSvg( string svgcontent,ShapeBasicType shapetype)
		{
			var oldsvg=(CurrentType.SvgAssets as SVGAssetNew).SvgFile;
			ShapeModuleEvent.OnRecodeChangeSvgOperationEventCallBack.Invoke(Root, shapetype, LastValue, svgcontent);
		}


		/// <summary>
		/// Does nothing unless the asset is an SVGAssetNew. Lines shapes have no _svgComponent, so
		/// for them only the bound is recalculated.
		/// </summary>
		private void InnerShow()
		{
			SVGAssetNew debugAsset = CurrentType.SvgAssets as SVGAssetNew;
			if (debugAsset == null)
				return;
			if (_svgComponent!=null)
			{
				_svgComponent.Shape2DProperty = CurrentType.Property;
				_svgComponent.VectorGraphics = debugAsset.SvgAsset;
			}

			if (_bound!=null)
			{
				_bound.ReCalculateBound();
			}
			
		}


		/// <summary>
		/// Replaces the shape outline: it syncs data from the rect, adjusts scale for formula
		/// shapes when the type changes, optionally records the change, then loads the text into a
		/// fresh asset and rebuilds. It returns at once when Root is null.
		/// </summary>
		public void OnUpdateSvgFile(string svgcontent, ShapeBasicType shapetype,bool needrecode,bool isChanged)
		{
			if (Root == null)
				return;
			SyncData();
			LastValue=ItemDataShape2D;
			// When the old type is a formula shape, its scale handling is undone first.
			// DealChangeShapeType is then tried for a formula target whether or not the old type
			// was one.
			if (isChanged)
			{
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
				// This second sync captures any scale reset just made, so the record event sees it
				// through LastValue.
				SyncData();
				ChangeSvg(svgcontent,shapetype);
			}
			var t = new SVGAssetNew();

			var rect = Root.transform as RectTransform;
			if (rect == null)
				return;
			// Each axis of the default scale is size/100 with a minimum of 1, so a 250 x 60 rect
			// gives (2.5, 1).
			float x = rect.sizeDelta.x / 100f > 1f ? rect.sizeDelta.x / 100f : 1f;
			float y = rect.sizeDelta.y / 100f > 1f ? rect.sizeDelta.y / 100f : 1f;
			t.Defaultscare = new Vector2(x, y);
			ItemDataShape2D.CurrentShape=shapetype;
			ItemDataShape2D.SvgDoc = svgcontent;
			// The flag passed to RuntimeLoad is true only for the Lines group.
			if (ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
			{
				t.RuntimeLoad(svgcontent, true);
				
			}
			else
			{
				t.RuntimeLoad(svgcontent,false);
				
			}
			// Brackets and braces, including both double brace types, have every path element
			// marked as not closed.
			if (ShapeBasicType.leftSquareBracket==shapetype || ShapeBasicType.rightSquareBracket==shapetype || ShapeBasicType.leftBrace==shapetype || ShapeBasicType.rightBrace==shapetype || ShapeBasicType.doubleBrace==shapetype || ShapeBasicType.doubleBrace_Big==shapetype)
			{
				for (int i = 0; i < t.Document.rootElement.elementList.Count; i++)
				{
				    var element =t.Document.rootElement.elementList[i] as SVGPathElement;
				    if (element!=null)
				    {
				        element.IsClosedShape = false;
				    }
				}
			}

			// Set after loading, so a later SyncData writes this text into SvgDoc.
			t.SvgFile = svgcontent;
			ModifyMeshBySvg(t);
		}

		/// <summary>
		/// True for the six operator signs and the four single brace and bracket types. doubleBrace
		/// and doubleBrace_Big are not included.
		/// </summary>
		bool IsFormulaShape(ShapeBasicType shapetype)
		{
			if (ShapeBasicType.equalSign==shapetype || ShapeBasicType.divisionSign==shapetype || ShapeBasicType.minus==shapetype || ShapeBasicType.unequalSign==shapetype || ShapeBasicType.plusSign==shapetype || ShapeBasicType.productSign==shapetype || ShapeBasicType.leftBrace==shapetype || ShapeBasicType.rightBrace==shapetype || ShapeBasicType.leftSquareBracket==shapetype || ShapeBasicType.rightSquareBracket==shapetype)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Receives the type being left. It makes no change when Root is null.
		/// </summary>
		private void UnDealChangeShapeType(ShapeBasicType shapetype)
		{
			if (Root==null)
			{
				return;
			}

			var val = Root.GetComponent<RectTransform>();
			if (shapetype == ShapeBasicType.equalSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.divisionSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.minus)
			{
				return;
			}
			if (shapetype == ShapeBasicType.unequalSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.plusSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.productSign)
			{
				return;
			}
			// Braces and square brackets get scale reset to 1 without touching sizeDelta. The six
			// operator signs above keep their scale.
			if (shapetype == ShapeBasicType.leftBrace || shapetype == ShapeBasicType.rightBrace)
			{
				val.transform.localScale=new Vector3(1,1,1);
			}
			else if (shapetype == ShapeBasicType.leftSquareBracket || shapetype == ShapeBasicType.rightSquareBracket)
			{
				val.transform.localScale = new Vector3(1,1,1);
			}
			else
			{
			    Vector3 lossyScale = val.transform.localScale;
			    val.sizeDelta = new Vector2(val.sizeDelta.x*lossyScale.x, val.sizeDelta.y*lossyScale.y);
			    val.transform.localScale=new Vector3(1,1,1);
			}
		}

		private void DealChangeShapeType(ShapeBasicType shapetype)
		{
			if (Root==null)
			{
				return;
			}

			var val = Root.GetComponent<RectTransform>();
			if (shapetype == ShapeBasicType.equalSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.divisionSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.minus)
			{
				return;
			}
			if (shapetype == ShapeBasicType.unequalSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.plusSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.productSign)
			{
				return;
			}
			if (shapetype == ShapeBasicType.leftBrace || shapetype == ShapeBasicType.rightBrace)
			{
				return;
			}
			if (shapetype == ShapeBasicType.leftSquareBracket || shapetype == ShapeBasicType.rightSquareBracket)
			{
				return;
			}
			{
				Vector3 lossyScale = val.transform.localScale;
				val.sizeDelta = new Vector2(val.sizeDelta.x*lossyScale.x, val.sizeDelta.y*lossyScale.y);
				val.transform.localScale=new Vector3(1,1,1);
			}
		}
		/// <summary>
		/// When recording, the current property and style id are saved before anything changes, and
		/// shapid is stored. The Change methods below pass -1 for shapid. The new property is then
		/// assigned and bound to the current SVG asset, the shape is rebuilt, the edit UI is
		/// refreshed, and finally the undo record receives the old property, the new property and
		/// the old style id.
		/// </summary>
		public void OnUpdateProperty(Shape2DProperty prop, int shapid,bool needRecord=true,bool needCaptureSnap=true)
		{
			if (needRecord)
			{
				// Must be captured before ModifyProperty replaces CurrentType.Property.
				LastProp = CurrentType.Property;
				lastshapeStyleIdold = ItemDataShape2D.shapeStyleId;
                ItemDataShape2D.shapeStyleId = shapid;
			}

			ModifyProperty= prop;
			// Line style always, and fill outside the Lines group, are pointed at this item's
			// current asset before the rebuild.
			CurrentType.Property.LineStyleProperty.SvgAsset = CurrentType.SvgAssets;
			if (ItemDataShape2D.CurrentGroup!=ShapeTypeGroup.Lines)
			{
				CurrentType.Property.FillProperty.SvgAsset = CurrentType.SvgAssets;
			}
			Fresh(needCaptureSnap);
			ShapeModuleEvent.OnRefreshShapeEditRelatedUIEventCallBack.Invoke(this);
			if (needRecord)
			{
				ShapeModuleEvent.OnRecodeOperationEventCallBack.Invoke(Root, LastProp, CurrentType.Property,lastshapeStyleIdold);
			}
		}


		internal void GenerateComplete()
		{
			OnGenerateComplete();
		}

		/// <summary>
		/// A callback assigned after completion is not called for the past completion.
		/// </summary>
		protected void OnGenerateComplete()
		{
			isGenerateComplete = true;
			if (onGenerateCompleteCallback != null)
			{
				onGenerateCompleteCallback.Invoke();
			}
		}

		#region 超链接模块相关接口
		public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {
            ItemDataShape2D.Hyperlink = hyperlinkData;
        }

        public IHyperlinkData GetHyperlinkData()
        {
            return ItemDataShape2D.Hyperlink;
        }

        /// <summary>
        /// Returns null unless the hyperlink is an open-file or open-URL kind with a non-empty path
        /// or URL. Other hyperlink kinds never give copy data.
        /// </summary>
        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            HyperlinkCopyData hyperlinkCopyData = null;
            string fileCopyPath = string.Empty;
            if (ItemDataShape2D.Hyperlink is HyperlinkOpenFileData)
            {
                fileCopyPath = (ItemDataShape2D.Hyperlink as HyperlinkOpenFileData).FilePath;
            }
            else if (ItemDataShape2D.Hyperlink is HyperlinkOpenURLData)
            {
                fileCopyPath = (ItemDataShape2D.Hyperlink as HyperlinkOpenURLData).Url;
            }

            if (!string.IsNullOrEmpty(fileCopyPath))
            {
                hyperlinkCopyData = new HyperlinkCopyData(ItemDataShape2D.Hyperlink, fileCopyPath);
            }

            return hyperlinkCopyData;
        }

        public void DeleteHyperlink()
        {
            ItemDataShape2D.Hyperlink = null;
        }

        /// <summary>
        /// Always true, so any shape accepts a hyperlink.
        /// </summary>
        public bool CanSetHyperlink
        {
            get { return true; }
        }
        #endregion
		
		
		
		#region 修改属性接口
		/// <summary>
		/// 更改形状的svg属性
		/// </summary>
		/// <param name="shapeType"></param>
		public void ChangeShape(ShapeBasicType shapeType)
		{
			// Blocked in both directions: a none, line, arrow or doubleArrow shape cannot change
			// shape, and no shape can become one of those. Otherwise the type's SVG text is
			// applied with recording and type-change handling on, even when the type is unchanged.
			if (ItemDataShape2D.CurrentShape == ShapeBasicType.none || 
			    ItemDataShape2D.CurrentShape == ShapeBasicType.line ||ItemDataShape2D.CurrentShape == ShapeBasicType.arrow || ItemDataShape2D.CurrentShape == ShapeBasicType.doubleArrow)
			{
				Debug.LogError("线条类型不支持修改形状");
				return;
			}

			if (shapeType == ShapeBasicType.none || shapeType == ShapeBasicType.line || 
			    shapeType == ShapeBasicType.arrow || shapeType == ShapeBasicType.doubleArrow)
			{
				Debug.LogError("其他类型形状不支持修改线条形状");
				return;
			}
			
			string svgContent = ShapeInfo.Instance.GetShapeSVGData(shapeType);
			OnUpdateSvgFile(svgContent,shapeType,true,true);
		}
		/// <summary>
		/// 更改填充类型
		/// </summary>
		/// <param name="fillType"></param>
		public void ChangeFillType(FillType fillType)
		{
			// Lines have no fill. Picking the fill type already set returns before
			// OnUpdateProperty, so no record event fires.
			if (ItemDataShape2D.CurrentGroup == ShapeTypeGroup.Lines)
			{
				Debug.LogError("线条类型不支持更改填充类型");
				return;
			}
			if (CurrentType.Property.FillProperty.FillData.FillType==fillType)
			{
				return;
			}
			// Like each change method below, this edits a clone and passes it to OnUpdateProperty
			// with style id -1, so CurrentType.Property stays intact until the swap and the
			// recorded old value is the real previous one.
			Shape2DProperty property = CurrentType.Property.Clone();
			property.FillProperty.FillData.FillType = fillType;
			OnUpdateProperty(property,-1,true,true);
		}

		public void ChangeFillStyle(ShapeStylePropertyData shapeStylePropertyData)
		{
			Shape2DProperty property = CurrentType.Property.Clone();
			// A line style sets the outline fields and turns fill off when fill exists. A shape
			// style sets a solid fill colour and the same outline fields. outlineType is both the
			// dash table id and, cast, the DashedType.
			if (shapeStylePropertyData.isLine)//线条
			{
				property.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.LineColor;
				property.LineStyleProperty.LineData.Width = shapeStylePropertyData.outlineWidth;
				property.LineStyleProperty.LineData.Opacity = shapeStylePropertyData.outlineOpacity;
				property.LineStyleProperty.LineData.Color = new SVGColor(shapeStylePropertyData.outlineColor);
				property.LineStyleProperty.LineData.DashedArray = GetDashArray(shapeStylePropertyData.outlineType);
				property.LineStyleProperty.LineData.DashedType = (DashedLineType)shapeStylePropertyData.outlineType;
				if (property.FillProperty!=null && property.FillProperty.FillData!=null)
				{
					property.FillProperty.FillData.FillType = FillType.None;
				}
				
			}
			else//形状
			{
				property.FillProperty.FillData.FillType = FillType.Color;
				property.FillProperty.FillData.SvgColor = new SVGColor(shapeStylePropertyData.fillColor);
				property.FillProperty.FillData.Opacity = shapeStylePropertyData.fillOpacity;
				property.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.LineColor;
				property.LineStyleProperty.LineData.Width = shapeStylePropertyData.outlineWidth;
				property.LineStyleProperty.LineData.Opacity = shapeStylePropertyData.outlineOpacity;
				property.LineStyleProperty.LineData.Color = new SVGColor(shapeStylePropertyData.outlineColor);
				property.LineStyleProperty.LineData.DashedArray = GetDashArray(shapeStylePropertyData.outlineType);
				property.LineStyleProperty.LineData.DashedType = (DashedLineType)shapeStylePropertyData.outlineType;
			}
			OnUpdateProperty(property,-1,true,true);
		}

		/// <summary>
		/// Linear search of ShapeInfo's dashed line list by id. The first match wins, and null is
		/// returned when none matches.
		/// </summary>
		private float[] GetDashArray(int id)
		{
			foreach (var item in ShapeInfo.Instance.ListDashedLineData)
			{
				if (item.id==id)
				{
					return item.DashedArray;
				}
			}

			return null;
		}

		
		/// <summary>
		/// 更改填充颜色
		/// </summary>
		/// <param name="fillColor">只接受翻译后的字符串Html值</param>
		public void ChangeFillColor(string fillColor)
		{
			// Empty or non-hex strings are logged and ignored. A valid colour also forces
			// FillType.Color, so any other fill type is replaced by a solid colour.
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
			Shape2DProperty property = CurrentType.Property.Clone();
			property.FillProperty.FillData.FillType = FillType.Color;
			property.FillProperty.FillData.SvgColor = new SVGColor(fillColor);
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改填充透明度
		/// </summary>
		/// <param name="value">接受0-1的浮点值，值越小透明度越小</param>
		public void ChangeFillOpacity(float value)
		{
			// Accepts 0 to 1 inclusive. Values such as 1.2 or -0.1 are logged and dropped with no
			// change.
			if (value < 0 || value  >1 )
			{
				Debug.LogError("Opacity value is out of the limit of opacity value");
				return;
			}
			Shape2DProperty property = CurrentType.Property.Clone();
			property.FillProperty.FillData.Opacity = value;
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改轮廓类型
		/// </summary>
		/// <param name="propertyLineType"></param>
		public void ChangeOutLineType(PropertyLineType propertyLineType)
		{
			// Choosing the line type already set is ignored, so no record event fires.
			if (CurrentType.Property.LineStyleProperty.LineData.PropertyLineType == propertyLineType)
			{
				return;
			}
			Shape2DProperty property = CurrentType.Property.Clone();
			property.LineStyleProperty.LineData.PropertyLineType = propertyLineType;
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改轮廓颜色
		/// </summary>
		/// <param name="lineColor">只接受翻译后的字符串Html值</param>
		public void ChangeOutLineColor(string lineColor)
		{
			if (string.IsNullOrEmpty(lineColor))
			{
				Debug.LogError("lineColor is null");
				return;
			}
			if (!SVGColorExtractor.IsHexColor(lineColor))
			{
				Debug.LogError("lineColor 输入格式异常");
				return;	
			}
			Shape2DProperty property = CurrentType.Property.Clone();
			// Setting a colour forces the line type to LineColor, which turns on an outline that
			// was off.
			property.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.LineColor;
			property.LineStyleProperty.LineData.Color = new SVGColor(lineColor);
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改轮廓线型
		/// </summary>
		/// <param name="dashedLineType"></param>
		public void ChangeOutLineDashedLineType(DashedLineType dashedLineType)
		{
			Shape2DProperty property = CurrentType.Property.Clone();
			// Choosing a dash style when there is no outline turns on a black outline of width 1
			// so the dashes can be seen.
			if (property.LineStyleProperty.LineData.PropertyLineType==PropertyLineType.None)
			{
				property.LineStyleProperty.LineData.PropertyLineType = PropertyLineType.LineColor;
				property.LineStyleProperty.LineData.Color = new SVGColor("#000000");
				property.LineStyleProperty.LineData.Width = 1f;
			}
			float[] dashedArray = DashedLineData.GetDashedArray(dashedLineType);
			property.LineStyleProperty.LineData.DashedType = dashedLineType;
			property.LineStyleProperty.LineData.DashedArray = dashedArray;
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改轮廓透明度
		/// </summary>
		/// <param name="value">接受0-1的浮点值，值越小透明度越小</param>
		public void ChangeOutLineOpacity(float value)
		{
			if (value < 0 || value  >1 )
			{
				Debug.LogError("Opacity value is out of the limit of opacity value");
				return;
			}
			Shape2DProperty property = CurrentType.Property.Clone();
			property.LineStyleProperty.LineData.Opacity = value;
			OnUpdateProperty(property,-1,true,true);
		}
		/// <summary>
		/// 修改轮廓线宽
		/// </summary>
		/// <param name="lineWidth">接受大于0的浮点值，值越大线条越大。超过1000将自动给定最大值1000。</param>
		public void ChangeOutLineWidth(float lineWidth)
		{
			// Negative widths are rejected, 0 is allowed, and anything above 1000 is clamped, so
			// 1500 becomes 1000.
			if (lineWidth < 0 )
			{
				Debug.LogError("lineWidth can't be negative num");
				return;
			}

			if (lineWidth > 1000)
			{
				lineWidth = 1000f;
			}
			
			Shape2DProperty property = CurrentType.Property.Clone();
			property.LineStyleProperty.LineData.Width = lineWidth;
			OnUpdateProperty(property,-1,true,true);
		}
		
		public void ChangeArrowType(NSVGImporter.Data.ShapeArrowType frontArrowType,NSVGImporter.Data.ShapeArrowType backArrowType)
		{
			Shape2DProperty property = CurrentType.Property.Clone();
			// Only Lines group shapes accept arrow ends. Others return before any change, and the
			// clone is discarded.
			if (ItemDataShape2D.CurrentGroup !=  ShapeTypeGroup.Lines)
			{
 				return;
			}

			property.LineStyleProperty.LineData._arrowTypeOfFront = frontArrowType;
			property.LineStyleProperty.LineData._arrowTypeOfBack = backArrowType;
			OnUpdateProperty(property,-1,true,true);
		}
		#endregion
	}
}
