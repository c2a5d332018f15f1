/*
 * Builds and maintains one table or picture object in the scene and keeps its position, rotation,
 * scale and size in sync with an ItemDataForm. Create must run first because it makes the root
 * object. For SVG forms it builds SVG and bitmap images scaled to fit Width and Height. For table
 * forms it instantiates the table prefab and calls RegisterBoard, which adds the border, drag,
 * collider and canvas components that TableSize, InitCollider and UpdateCollider depend on.
 * Hyperlink queries go to the active text input while one is open, and otherwise to the hovered
 * cell's text or the form's stored link. InsertItemForm and InsertText edit cell data in the
 * selected range using 1-based positions, then refresh cell text heights and reposition the form
 * with its upper-left corner fixed.
 */
using DG.Tweening;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using PriviZo.FlyingText3D;
using PriviZo.Form.Drag;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CanvasPlugin;
using UnityEngine.EventSystems;
using PriviZo.Hyperlink;
using SVGImporter;

namespace PriviZo.Form
{
    /// <summary>
    /// Form component whose persistent state lives in the base Data as an ItemDataForm. Most
    /// properties forward to that data, while the scene objects are built in Create.
    /// </summary>
    public class ItemFormComp : BaseInstance, IHyperlinkInstance
    {
        /// <summary>
        /// Raised through OnEnterPartingLine and the related internal methods further down. A null
        /// handler makes the raise a no-op.
        /// </summary>
        [Regardless]
        public System.Action<GameObject, PartingLineType> onEnterPartingLineAction;
        [Regardless]
        public System.Action<GameObject, PartingLineType> onExitPartingLineAction;

        [Regardless]
        public System.Action<GameObject, PartingLineType> onBeginDragPartingLineAction;
        [Regardless]
        public System.Action<GameObject, PartingLineType> onEndDragPartingLineAction;

        /// <summary>
        /// Raised by OnEnterBorder and OnExitBorder with the pointer event passed through
        /// unchanged.
        /// </summary>
        [Regardless]
        public System.Action<PointerEventData> onEnterBorderAction;
        [Regardless]
        public System.Action<PointerEventData> onExitBorderAction;

        /// <summary>
        /// The four edge lines stay null until their property is first read, and the getter then
        /// creates and caches them.
        /// </summary>
        private MonPartingLine _leftPartingLine = null;
        private MonPartingLine _rightPartingLine = null;
        private MonPartingLine _topPartingLine = null;
        private MonPartingLine _bottomPartingLine = null;
        /// <summary>
        /// Read by the hyperlink methods to reach the hovered cell's text. When it is null, no
        /// character-level hyperlink is ever found.
        /// </summary>
        [Regardless]
        private FormItem _currentMouseHoverFormItem = null;

        /// <summary>
        /// Width starts at FormSetting.FormWidth and height at 0 until TableSize is assigned.
        /// RegisterBoard passes whatever value is current to InitCollider.
        /// </summary>
        private Vector2 _tableSize = new Vector2(FormSetting.FormWidth, 0);

        public bool AudtoChancel = true;

        /// <summary>
        /// Create either allocates this list or empties it. GetSelectedFormItemList and the
        /// text-property methods index it by 0-based column and then by 0-based row in
        /// FormItemList.
        /// </summary>
        [Regardless]
        public List<VerticalContent> VerticalContentList = null;

        /// <summary>
        /// Assigned only by RegisterBoard, which only table forms call. TableSize, InitCollider and
        /// UpdateCollider dereference it, so they need RegisterBoard to have run first.
        /// </summary>
        private FormOutBorder _formOutBorder = null;

        private bool _canShowPartingLineCursor = true;

        [Regardless]
        private int _frame = 0;

        [Regardless]
        private FlyingText3D.TextObjectInfo.FindWordInfo _tempFindWordInfo = default(FlyingText3D.TextObjectInfo.FindWordInfo);

        /// <summary>
        /// Starts with an empty ItemDataForm so that itemDataForm and every forwarding property
        /// have a target before any data is loaded.
        /// </summary>
        public ItemFormComp()
        {
            Data = new ItemDataForm();
        }

        /// <summary>
        /// Uses the given data as the backing Data. Later setters such as LocalPosition write
        /// straight into it.
        /// </summary>
        public ItemFormComp(ItemDataForm mItemDataForm)
        {
            Data = mItemDataForm;
        }

        /// <summary>
        /// Acts only while this form is the selected form. It recomputes cell text heights and then
        /// repositions the form with the upper-left corner fixed, the same two-step refresh that
        /// InsertItemForm and InsertText end with.
        /// </summary>
        private void Resize(TextInfo mTextInfo)
        {
            ItemFormComp a = FormModule.Instance.CurrentSelectedItemForm;
            if (null == a || (a != this))
            {
                return;
            }

            FormDisplayManager.Instance.RefCellTextHeight(this);
            FormDisplayManager.Instance.ReCalcFormPosition(
                this, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft);

        }

        /// <summary>
        /// Typed view of Data. If Data holds another type, the `as` cast yields null and every
        /// forwarding property below throws NullReferenceException.
        /// </summary>
        public ItemDataForm itemDataForm
        {
            set { Data = value; }
            get { return Data as ItemDataForm; }
        }

        /// <summary>
        /// Row and column counts are stored in the data only, and setting them does not rebuild or
        /// refresh the display.
        /// </summary>
        public int FormRowCount { set { itemDataForm.FormRowCount = value; } get { return itemDataForm.FormRowCount; } }
        public int FormColumnCount { set { itemDataForm.FormColumnCount = value; } get { return itemDataForm.FormColumnCount; } }

        /// <summary>
        /// The setter resizes both the root RectTransform and the table prefab's RectTransform,
        /// refreshes the collider when allowed, and then offsets the table so that it is centred on
        /// the root.
        /// </summary>
        public Vector2 TableSize
        {
            set
            {
                _tableSize = value;
                // For SVG forms the root never gets a RectTransform, so the cast yields null and
                // the next line would throw. The setter is meant for table forms.
                var ra = TransModel as RectTransform;
                ra.sizeDelta = value;
                FormObjRectTrans.sizeDelta = value;
                //只有计算过collider的才调整collider
                if (_formOutBorder.HasColliderInitiated && !FormDisplayManager.Instance.IsPreView)
                {
                    // Besides needing InitCollider to have run, the collider is left unchanged
                    // while FormDisplayManager is in preview mode.
                    UpdateCollider();
                }
                // Shifting by half the size centres the table on the root. For example, a size of
                // (400, 200) gives an anchored position of (-200, -100).
                FormObjRectTrans.anchoredPosition = new Vector2(-value.x / 2f, -value.y / 2f);
            }
            get { return _tableSize; }
        }

        public bool FirstRowPartingLineIsBigSize { get { return itemDataForm.Style.TitleRowPartLineIsBig; } }

        public List<VerticalContentData> VerticalContentDataList { get { return itemDataForm.VerticalContentDataList; } }

        [System.Obsolete("Please don't use this")]
        public bool CanShowPartingLineCursor { get { return _canShowPartingLineCursor; } set { _canShowPartingLineCursor = value; } }

        [Regardless]
        public Transform TransModel
        {
            get { return null == Root ? null : Root.transform; }
        }

        public string ItemName { get; set; }

        //是否加载完成
        public bool IsReady { get; set; }

        /// <summary>
        /// The data is the source of truth, and the transform is updated only when it exists.
        /// Values set before Create are applied when Create reads Data.LocalPosition.
        /// </summary>
        public Vector3 LocalPosition
        {
            get { return itemDataForm.LocalPosition; }
            set
            {
                itemDataForm.LocalPosition = value;
                if (TransModel != null)
                {
                    TransModel.localPosition = value;
                }
            }
        }

        /// <summary>
        /// Stored as Euler degrees. Create converts it with Quaternion.Euler, and Pack reads it
        /// back through eulerAngles, which Unity reports in the 0 to 360 range, so -90 comes back
        /// as 270.
        /// </summary>
        public Vector3 LocalRotation
        {
            get { return itemDataForm.LocalRotation; }
            set
            {
                itemDataForm.LocalRotation = value;
                if (TransModel != null)
                {
                    TransModel.localEulerAngles = value;
                }
            }
        }

        public Vector3 LocalScale
        {
            get { return itemDataForm.LocalScale; }
            set
            {
                itemDataForm.LocalScale = value;
                if (TransModel != null)
                {
                    TransModel.localScale = value;
                }
            }
        }

        /// <summary>
        /// Plain data values. Pack overwrites Width and Height from the root rect for table forms,
        /// and SVGParseComplete uses them as the target picture size.
        /// </summary>
        public virtual float Width
        {
            get { return itemDataForm.Width; }
            set { itemDataForm.Width = value; }
        }

        public virtual float Height
        {
            get { return itemDataForm.Height; }
            set { itemDataForm.Height = value; }
        }

        /// <summary>
        /// Set from the table prefab in Create, and it stays null for SVG forms.
        /// </summary>
        [Regardless]
        public RectTransform FormObjRectTrans { get; set; }

        /// <summary>
        /// ItemGrid, PartingLineGrid and MovePartingLine are found by child name in the table
        /// prefab. Transform.Find returns null when a name is absent.
        /// </summary>
        [Regardless]
        public Transform ItemGrid { get; set; }

        [Regardless]
        public Transform PartingLineGrid { get; set; }

        [Regardless]
        public PartingLineDragControl PartingLineDragControl { get; set; }

        [Regardless]
        public FormItemDrag FormItemDrag { get; set; }

        [Regardless]
        public Transform MovePartingLine { get; set; }

        /// <summary>
        /// Created on first read through FormDisplayManager with the vertical-line config and typed
        /// as Column. Every later read returns the same cached instance.
        /// </summary>
        public MonPartingLine LeftPartingLine
        {
            get
            {
                if (_leftPartingLine == null)
                {
                    _leftPartingLine = FormDisplayManager.Instance.CreatePartingLine(
                        this, FormConfig.VertLine);
                    _leftPartingLine.PartingLineType = PartingLineType.Column;
                }
                return _leftPartingLine;
            }
        }
        public MonPartingLine RightPartingLine
        {
            get
            {
                if (_rightPartingLine == null)
                {
                    _rightPartingLine = FormDisplayManager.Instance.CreatePartingLine(
                        this, FormConfig.VertLine);
                    _rightPartingLine.PartingLineType = PartingLineType.Column;
                }
                return _rightPartingLine;
            }
        }
        /// <summary>
        /// Top and bottom lines use the horizontal-line config and are typed as Row. Otherwise they
        /// follow the same lazy pattern as the vertical lines.
        /// </summary>
        public MonPartingLine TopPartingLine
        {
            get
            {
                if (_topPartingLine == null)
                {
                    _topPartingLine = FormDisplayManager.Instance.CreatePartingLine(
                        this, FormConfig.HoriLine);
                    _topPartingLine.PartingLineType = PartingLineType.Row;
                }
                return _topPartingLine;
            }
        }
        public MonPartingLine BottomPartingLine
        {
            get
            {
                if (_bottomPartingLine == null)
                {
                    _bottomPartingLine = FormDisplayManager.Instance.CreatePartingLine(
                        this, FormConfig.HoriLine);
                    _bottomPartingLine.PartingLineType = PartingLineType.Row;
                }
                return _bottomPartingLine;
            }
        }

        [Regardless]
        public FormItem CurrentMouseHoverFormItem
        {
            get { return _currentMouseHoverFormItem; }
            set { _currentMouseHoverFormItem = value; }
        }

        /// <summary>
        /// True only while text input is active, and then the input field decides. Outside input it
        /// is always false, and SetHyperlink uses this to choose between storing and clearing the
        /// form link.
        /// </summary>
        public bool CanHyperlink
        {
            get
            {
                if (FormModule.Instance.IsInputing)
                {
                    return FormModule.Instance.FlyingTextInput.CanHyperlink;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// During input it asks the input field. Otherwise it is true exactly when the form holds a
        /// stored hyperlink.
        /// </summary>
        public bool HasHyperlink
        {
            get
            {
                if (FormModule.Instance.IsInputing)
                {
                    return FormModule.Instance.FlyingTextInput.HasHyperlink;
                }
                else
                {
                    if (itemDataForm.HyperlinkData != null)
                    {
                        return true;
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// Follows the same routing as HasHyperlink, so callers must not assume that it returns the
        /// stored form link while editing.
        /// </summary>
        public IHyperlinkData HyperlinkData
        {
            get
            {
                if (FormModule.Instance.IsInputing)
                {
                    return FormModule.Instance.FlyingTextInput.HyperlinkData;
                }
                else
                {
                    return itemDataForm.HyperlinkData;
                }
            }
        }

        /// <summary>
        /// Decides whether a click may follow a link. It is true for any form other than the
        /// selected one. On the selected form outside input, it is true only when a link lies under
        /// the mouse. While editing, it is false if no link lies under the mouse or if the linked
        /// character is inside the current text selection, and true otherwise.
        /// </summary>
        public bool CanClickInvokehyperlinkWhileEdit
        {
            get
            {
                if (this != FormModule.Instance.CurrentSelectedItemForm)
                {
                    return true;
                }
                else
                {
                    if (FormModule.Instance.IsInputing)
                    {
                        var inputField = FormModule.Instance.FlyingTextInput;
                        IHyperlinkData data;
                        var charInfo = GetMousePositionCharHyperlink(out data);
                        if (data != null)
                        {
                            if (inputField.hasSelection)
                            {
                                // Collects the characters between the selection anchor and focus.
                                // If the linked character is among them, the click is treated as
                                // editing rather than following the link.
                                var charInfos = ParagraphHelper.GetRangeCharInfos(inputField.ParagraphInfo, inputField.selectionAnchorPosition, inputField.selectionFocusPosition);
                                if (charInfos.Contains(charInfo))
                                {
                                    return false;
                                }
                                {
                                    return true;
                                }
                            }
                            else
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        IHyperlinkData temp;
                        GetMousePositionCharHyperlink(out temp);
                        if (temp != null)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the picture for SVG forms. A null or empty parse result leaves the object without
        /// any picture child.
        /// </summary>
        private void SVGParseComplete()
        {
            // The parser returns one container per element, and each container is either a vector
            // asset list or a single bitmap.
            var svgAssetList = new SVGAssetNew().CreateAsset(itemDataForm.svgContent);

            if (null == svgAssetList || svgAssetList.Count == 0)
            {
                return;
            }
            // The parent is pinned at its top-left and placed at (-Width/2, Height/2), which is
            // the top-left of a Width by Height area centred on the root.
            var parentRt = new GameObject("parent").AddComponent<RectTransform>();
            parentRt.SetParent(Root.transform);
            parentRt.pivot = new Vector2(0, 1);
            parentRt.anchorMin = new Vector2(0, 1);
            parentRt.anchorMax = new Vector2(0, 1);
            parentRt.anchoredPosition3D = new Vector3(-Width / 2, Height / 2, 0);

            // A nested Canvas with the Normal shader channel enabled hosts the generated images.
            var pcanvas = parentRt.gameObject.AddComponent<Canvas>();
            pcanvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;

            // Starts at (1, 1), which both sets a minimum extent and keeps the divisions below
            // from dividing by zero. Each child then grows it to cover its own extent.
            var expandSize = Vector2.one;

            for (int i = 0; i < svgAssetList.Count; i++)
            {
                var assetContainer = svgAssetList[i];

                if (assetContainer.isSVG)
                {
                    CreateSVG(assetContainer.svgAssetList, parentRt, ref expandSize);
                }
                else
                {
                    CreateBMP(assetContainer.bitmapData, parentRt, ref expandSize);
                }
            }
            parentRt.sizeDelta = expandSize;

            //自动缩放至等大
            var scaleX = Width / expandSize.x;
            // The scale is uniform and capped at 0.75. For example, with Width 300, Height 200 and
            // an extent of (600, 200), the candidates are 0.5, 1 and 0.75, so the scale is 0.5.
            // With an extent of (100, 100), the candidates are 3, 2 and 0.75, so the cap applies.
            var scaleY = Height / expandSize.y;
            var scaleMin = Mathf.Min(scaleX, scaleY, 0.75f);
            parentRt.localScale = new Vector3(scaleMin, scaleMin, 1);

        }

        /// <summary>
        /// Adds one SVGImage per asset at the parent's top-left corner and returns without doing
        /// anything for a null list.
        /// </summary>
        void CreateSVG(List<SVGAsset> svgAssetList, RectTransform parent, ref Vector2 expandSize)
        {
            if (null == svgAssetList)
            {
                return;
            }
            //生成新的imageList
            for (var i = 0; i < svgAssetList.Count; i++)
            {
                //实例化一个根容器
                var asset = svgAssetList[i];
                // Every image sits at the same origin, so expandSize ends up as the largest single
                // image size rather than a sum.
                var svgImage = new GameObject("SVGImage").AddComponent<SVGImage>();
                var imageRt = svgImage.rectTransform;
                imageRt.SetParent(parent);
                imageRt.pivot = new Vector2(0, 1);
                imageRt.anchorMin = new Vector2(0, 1);
                imageRt.anchorMax = new Vector2(0, 1);
                imageRt.anchoredPosition3D = Vector3.zero;
                svgImage.vectorGraphics = asset;
                svgImage.SetNativeSize();

                // The native size is multiplied by 10 before it is compared, so a 30x20 native
                // asset contributes (300, 200).
                imageRt.sizeDelta *= 10f;
                expandSize = Vector2.Max(expandSize, imageRt.sizeDelta);
            }
        }

        /// <summary>
        /// Places one bitmap using the element's matrix position minus its draw offset. Y is
        /// negated because the parent's y axis points up while the source positions grow downward.
        /// </summary>
        void CreateBMP(BitmapData bitmapData, RectTransform parent, ref Vector2 expandSize)
        {
            //实例化一个根容器
            var bgImage = new GameObject("Bitmap").AddComponent<RawImage>();
            var imageRt = bgImage.rectTransform;

            imageRt.SetParent(parent);
            imageRt.pivot = new Vector2(0, 1);
            imageRt.anchorMin = new Vector2(0, 1);
            imageRt.anchorMax = new Vector2(0, 1);
            imageRt.anchoredPosition3D = new Vector3(bitmapData.matrix.position.x - bitmapData.drawOffset.x, -bitmapData.matrix.position.y + bitmapData.drawOffset.y, 0);
            imageRt.localScale = bitmapData.matrix.scale;
            // The first 22 characters are dropped before Base64 decoding. Remove throws when the
            // string is shorter than that, and FromBase64String throws FormatException on invalid
            // text.
            var base64str = bitmapData.base64String.Remove(0, 22);
            var bytes = System.Convert.FromBase64String(base64str);

            // The 2x2 size is only a placeholder, because LoadImage resizes the texture to the
            // decoded image. The texture is then compressed and applied.
            var texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
            texture.Compress(true);
            texture.Apply();

            bgImage.texture = texture;
            bgImage.SetNativeSize();


            // Computes the far corner in downward-positive coordinates: the position with y
            // flipped, plus the scaled size. For example, an anchored position of (10, -20), scale
            // (1, 1) and size (100, 50) gives (110, 70).
            var rightTop = new Vector2(imageRt.anchoredPosition3D.x, -imageRt.anchoredPosition3D.y) + Vector2.Scale(imageRt.localScale, imageRt.sizeDelta); ;
            expandSize = Vector2.Max(expandSize, rightTop);
        }

        /// <summary>
        /// Builds the scene object. The root is created, parented without keeping its world pose,
        /// given the transform stored in Data, and placed on the form layer with the form tag. The
        /// build then branches on IsSVGForm, and callback is invoked at the end after all
        /// construction.
        /// </summary>
        public override void Create(GameObject parent, System.Action callback)
        {
            base.Create(parent, callback);
            Root = new GameObject();
            TransModel.gameObject.name = this.ItemName;

            if (parent != null)
            {
                TransModel.SetParent(parent.transform, false);
            }
            TransModel.localPosition = Data.LocalPosition;
            TransModel.localRotation = Quaternion.Euler(Data.LocalRotation);
            TransModel.localScale = Data.LocalScale;

            // SetLayer works recursively on the new root, and the layer is also written directly
            // on the root itself.
            FormUtility.SetLayer(TransModel.gameObject, FormLayerID.LayerForm, true);
            TransModel.tag = FormStrDef.TAG_FORM;
            TransModel.gameObject.layer = FormLayerID.LayerForm;

            // Both kinds of form get this collider. InitCollider and UpdateCollider later find it
            // with GetComponent and resize it.
            var boxcollider = TransModel.gameObject.AddComponent<BoxCollider>();
            // The SVG branch sizes the collider to Width by Height with zero depth and never calls
            // RegisterBoard. As a result, _formOutBorder, FormItemDrag and the table transforms
            // stay null for SVG forms.
            if (itemDataForm.IsSVGForm)
            {
                boxcollider.size = new Vector3(Width, Height, 0);
                SVGParseComplete();
                if (VerticalContentList == null)
                {
                    VerticalContentList = new List<VerticalContent>();
                }
                else
                {
                    VerticalContentList.Clear();
                }
            }
            else
            {
                // Adding a RectTransform replaces the plain Transform, so TransModel afterwards
                // returns it and the RectTransform casts elsewhere succeed.
                var rect = TransModel.gameObject.AddComponent<RectTransform>();
                var table = GameObject.Instantiate<GameObject>(FormConfig.TablePrefab);
                table.tag = FormStrDef.TAG_FORM;
                if (table != null)
                {
                    table.transform.SetParent(TransModel, false);
                    table.transform.localScale = Vector3.one;
                    table.transform.localRotation = Quaternion.identity;
                    FormUtility.ChangeLayer(table.transform, FormLayerID.LayerForm, true);
                    FormObjRectTrans = table.GetComponent<RectTransform>();
                    ItemGrid = table.transform.Find("ItemGrid");
                    PartingLineGrid = table.transform.Find("PartingLineGrid");
                    MovePartingLine = table.transform.Find("MovePartingLine");

                    // The drag control is read before MovePartingLine is hidden. The line stays
                    // inactive until something else shows it.
                    PartingLineDragControl = MovePartingLine.GetComponent<PartingLineDragControl>();
                    MovePartingLine.gameObject.SetActive(false);

                    FormUtility.SetTagAllChildren(table, FormStrDef.TAG_FORM);
                }

                // Must run after the table children are found and before UpdateFormDisplay,
                // because it creates the border, drag and collider state that the display update
                // relies on.
                RegisterBoard();

                if (VerticalContentList == null)
                {
                    VerticalContentList = new List<VerticalContent>();
                }
                else
                {
                    VerticalContentList.Clear();
                }
                // Runs after VerticalContentList has been emptied, and SyncData follows once the
                // display exists.
                FormDisplayManager.Instance.UpdateFormDisplay(this, false, false);

                //设置字符格式
                SyncData();
            }
            if (callback != null)
            {
                callback();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            vertPartingLines.Clear();
            horiPartingLines.Clear();
            horiBigPartingLines.Clear();
            GradientTexturePool.Clear();
            TexturePool.Clear();
        }

        public int SortingOrder
        {
            get
            {
                // Derived from depth as -z multiplied by 100, truncated and clamped at 0. For
                // example, z = -0.25 gives 25, z = -0.019 gives 1, and z = 0.1 gives 0.
                var sortingOrder = (int)(-TransModel.localPosition.z * 100);
                if (sortingOrder < 0)
                {
                    sortingOrder = 0;
                }
                return sortingOrder;
            }
        }

        /// <summary>
        /// Adds the interaction components to the table root in a fixed order. The border needs its
        /// Form reference before it is initialised, and IsReady is set before the collider and the
        /// drag parsing run.
        /// </summary>
        public void RegisterBoard()
        {
            FormItemDrag = TransModel.gameObject.AddComponent<FormItemDrag>();
            _formOutBorder = TransModel.gameObject.AddComponent<FormOutBorder>();
            _formOutBorder.Form = this;
            FormDisplayManager.Instance.ChangeOuterPartingLineState(this, false);
            var handler = TransModel.gameObject.AddComponent<FormMouseEventHandler>();
            // The mouse handler starts disabled, and InsertItemForm looks it up later to
            // deactivate its input field.
            handler.enabled = false;
            //处理更新时，表格的宽度、高度还没有获取到数据
            _formOutBorder.InitOutBoder();
            // DOTween runs a second border update 0.02 seconds later, in addition to the immediate
            // InitOutBoder call.
            DOVirtual.DelayedCall(0.02f, () => { _formOutBorder.UpdateOutBoder(); });

            IsReady = true;

            // Uses the current TableSize, which is (FormSetting.FormWidth, 0) if nothing has
            // assigned it yet.
            InitCollider(TableSize);

            FormItemDrag.ParseToItemForm(this);

            // The Canvas keeps overrideSorting off, so it follows its parent's sorting. The
            // raycaster is added next to it.
            TransModel.gameObject.AddComponent<Canvas>().overrideSorting = false;
            TransModel.gameObject.AddComponent<GraphicRaycasterEx>();
        }

        #region IHyperlinkComponent

        /// <summary>
        /// Returns null and sets the output to null unless a cell is hovered. In that case the
        /// character and link come from that cell's text.
        /// </summary>
        public CharInfo GetMousePositionCharHyperlink(out IHyperlinkData hyperlinkData)
        {
            hyperlinkData = null;
            CharInfo charInfo = null;
            FlyingText3D.ItemText.ItemText item = null;
            if (CurrentMouseHoverFormItem != null)
            {
                item = CurrentMouseHoverFormItem.itemFormCell.itemText;
            }
            if (item != null)
            {
                charInfo = item.GetMousePositionCharHyperlink(out hyperlinkData);
            }
            return charInfo;
        }

        /// <summary>
        /// Applies the link effect to the hovered cell's text and does nothing when no cell is
        /// hovered.
        /// </summary>
        public void LinkHyperlinkCharEffect(IHyperlinkData data, CharInfo charInfo)
        {
            FlyingText3D.ItemText.ItemText item = null;
            if (CurrentMouseHoverFormItem != null)
            {
                item = CurrentMouseHoverFormItem.itemFormCell.itemText;
            }
            if (item != null)
            {
                item.LinkHyperlinkCharEffect(data, charInfo);
            }
        }

        /// <summary>
        /// While editing, the link goes to the input field's current text, and
        /// hyperlinkData.HyperlinkName is read, so a null argument throws. Outside editing,
        /// CanHyperlink decides whether the stored form link is replaced or cleared.
        /// </summary>
        public void SetHyperlink(IHyperlinkData hyperlinkData)
        {
            if (FormModule.Instance.IsInputing)
            {
                FormModule.Instance.FlyingTextInput.SetHyperlinkData(hyperlinkData, hyperlinkData.HyperlinkName);
            }
            else
            {
                if (CanHyperlink)
                {
                    itemDataForm.HyperlinkData = hyperlinkData;
                }
                else
                {
                    itemDataForm.HyperlinkData = null;
                }
            }
        }

        /// <summary>
        /// A click first tries the link on the character under the mouse and marks it. It then
        /// falls back to the form-level link, which comes from the input field while editing.
        /// </summary>
        public void HyperlinkInvoke(bool isClick)
        {
            if (isClick)
            {
                IHyperlinkData hyperlinkData;
                var charInfo = GetMousePositionCharHyperlink(out hyperlinkData);
                if (charInfo != null && hyperlinkData != null)
                {
                    HyperlinkModule.Instance.InvokeHyperlink(hyperlinkData);
                    LinkHyperlinkCharEffect(hyperlinkData, charInfo);
                }
                else
                {
                    // The fallback runs when no character is hovered or the hovered character
                    // carries no link.
                    if (HasHyperlink)
                    {
                        HyperlinkModule.Instance.InvokeHyperlink(HyperlinkData);
                    }
                }
            }
            else
            {
                // The non-click path does nothing unless HasHyperlink is true. While editing it
                // follows the input field's chosen character, and otherwise the stored form link.
                if (HasHyperlink)
                {
                    if (FormModule.Instance.IsInputing)
                    {
                        var charInfo = FormModule.Instance.FlyingTextInput.GetChooseHyperlinkCharInfo();
                        if (charInfo != null && charInfo.hasHyperlink)
                        {
                            HyperlinkModule.Instance.InvokeHyperlink(charInfo.hyperlinkInfo.hyperlinkData);
                            LinkHyperlinkCharEffect(charInfo.hyperlinkInfo.hyperlinkData, charInfo);
                        }
                    }
                    else
                    {
                        if (HasHyperlink)
                        {
                            HyperlinkModule.Instance.InvokeHyperlink(HyperlinkData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the link under the mouse and falls back to the stored itemDataForm link. Unlike
        /// HyperlinkData, it returns the stored link even while editing.
        /// </summary>
        public IHyperlinkData GetHyperlinkOnMousePos()
        {
            IHyperlinkData hyperlinkData = null;
            GetMousePositionCharHyperlink(out hyperlinkData);
            if (hyperlinkData == null)
            {
                hyperlinkData = itemDataForm.HyperlinkData;
            }

            return hyperlinkData;
        }
        #endregion

        public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {

        }

        public IHyperlinkData GetHyperlinkData()
        {
            return null;
        }

        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            return null;
        }

        public void DeleteHyperlink()
        {
        }

        /// <summary>
        /// Null until RegisterBoard runs, so it is always null for SVG forms.
        /// </summary>
        public FormOutBorder FormOutBorder { get { return _formOutBorder; } }

        public bool CanSetHyperlink { get { return false; } }

        /// <summary>
        /// 初始化碰撞体,计算该component的大小
        /// </summary>
        /// <param name="rect"></param>
        public void InitCollider(Vector2 rect)
        {
            // Does nothing when the root is not a RectTransform, as for SVG forms. Otherwise it
            // marks the collider as initialised so that later TableSize writes call
            // UpdateCollider.
            var rc = TransModel as RectTransform;
            //只有第一次设置的时候才会调用该函数
            if (rc != null)
            {

                _formOutBorder.HasColliderInitiated = true;
                rc.sizeDelta = rect;
                // The world position and rotation are saved, zeroed while the bounds are computed,
                // and restored afterwards, so the caller's pose is unchanged.
                Vector3 tmpPos = rc.position;
                var tmpRot = rc.rotation;
                rc.position = Vector3.zero;
                rc.rotation = Quaternion.Euler(Vector3.zero);

                // The collider spans the rect plus the border margin and is centred on the rect
                // centre. For example, a size of (400, 200) with a FormBoder of (20, 20) gives a
                // collider of (420, 220). The Vector2 converts to a Vector3 with zero depth.
                var v2 = rc.sizeDelta + _formOutBorder.FormBoder;
                var v3 = new Bounds(rc.rect.center, v2);
                var rce = TransModel.GetComponent<BoxCollider>();
                if (rce != null)
                {
                    rce.center = v3.center;
                    rce.size = v3.size;
                }
                rc.position = tmpPos;
                rc.rotation = tmpRot;

                _formOutBorder.UpdateOutBoder();
            }
        }

        /// <summary>
        /// 更新碰撞体范围
        /// </summary>
        public void UpdateCollider()
        {
            // Same bounds calculation as InitCollider but without the pose juggling, and it also
            // redraws the border afterwards.
            var rc = TransModel as RectTransform;
            if (rc != null)
            {
                var v2 = rc.sizeDelta + _formOutBorder.FormBoder;
                var v3 = new Bounds(rc.rect.center, v2);
                var rce = TransModel.GetComponent<BoxCollider>();
                if (rce != null)
                {
                    rce.center = v3.center;
                    rce.size = v3.size;
                }
                _formOutBorder.UpdateOutBoder();
            }
        }

        [System.Obsolete("Please don't use this.")]
        public void FreshSortingOrder(bool freshItemGrid)
        {

        }

        /// <summary>
        /// Row is 1-based. Row 1 and any row below it use the title colour, and from row 2 on the
        /// colours alternate. Row 2 gives (2-1)%2 = 1, so IntervalRowColor1; row 3 gives
        /// IntervalRowColor2; and row 4 gives IntervalRowColor1 again.
        /// </summary>
        public Color32 GetCellColor(int row)
        {
            if (row > 1)
            {
                var i = (row - 1) % 2;

                if (i == 1)
                {
                    return itemDataForm.Style.IntervalRowColor1;
                }
                else
                {
                    return itemDataForm.Style.IntervalRowColor2;
                }
            }
            return itemDataForm.Style.TitleRowColor;
        }

        /// <summary>
        /// Assigning null is ignored, so the data always keeps a style once it has one.
        /// </summary>
        public FormStyle Style
        {
            get { return itemDataForm.Style; }
            set
            {
                if (value != null)
                {
                    itemDataForm.Style = value;
                }
            }
        }

        /// <summary>
        /// 强制刷新下
        /// </summary>
        /// <param name="itemForm"></param>
        [System.Obsolete("Please don't use this.")]
        public void InsertItemForm(ItemFormComp itemForm)
        {

            // Closes any open text editing before the cell data is rewritten.
            var fhand = TransModel.GetComponent<FormMouseEventHandler>();
            if (null != fhand)
            {
                fhand.DeactivateInputField();
            }

            // Requires an active cell selection and otherwise returns without changes.
            var cellData = FormItemDrag.SelectedCellData;
            if (!cellData.isSelected)
            {
                return;
            }
            int cellStartCol = 0;
            int cellStartRow = 0;
            int cellEndCol = 0;
            int cellEndRow = 0;
            int startCol = 0;
            int startRow = 0;
            int endCol = 0;
            int endRow = 0;
            if ((cellData.startRow == cellData.endRow) && (cellData.startCol == cellData.endCol))
            {
                //当前选中了某个单元格
                cellStartCol = cellData.startCol;
                // With a single cell selected, the paste area starts at that cell, or at its
                // owning cell if it belongs to a merged block. FatherRow and FatheCol hold 1-based
                // owner coordinates, and 0 means the cell has no owner.
                cellStartRow = cellData.startRow;
                int row = cellData.startRow;
                //选择的行
                var cell = VerticalContentDataList[cellStartCol - 1].FormCellDataList[row - 1];
                //存在包含关系，需要查找以前的father，其他参数一致
                if (cell.FatherRow != 0)
                {
                    cellStartCol = cell.FatheCol;
                    cellStartRow = cell.FatherRow;
                    row = cell.FatherRow;
                }
                // If the pasted columns would run past the last column, the missing columns are
                // inserted, each copying the last column's width. For example, start column 3, 4
                // source columns and 5 existing columns give a last column of 6, so 1 column is
                // added.
                var addWidthLastCol = cellStartCol + itemForm.itemDataForm.ColumnWidthList.Count - 1;
                float addWidth;
                if (addWidthLastCol > FormColumnCount)
                {
                    var moreColl = addWidthLastCol - FormColumnCount;
                    addWidth = itemDataForm.ColumnWidthList[FormColumnCount - 1];
                    FormInsertControl.InsertMoreCol(this, cellStartCol + 1, addWidth, moreColl, cellStartCol);
                }
                // Rows are grown the same way, using the source form's row count.
                var addRowLastRow = row + itemForm.itemDataForm.RowHeightList.Count - 1;
                if (addRowLastRow > FormRowCount)
                {
                    var moreRow = addRowLastRow - FormRowCount;
                    FormInsertControl.InsertMoreRow(this, cellStartRow + 1, moreRow, cellStartRow);
                }
                // The end of the paste area is start + size - 1, inclusive and 1-based.
                cellEndCol = cellStartCol + itemForm.itemDataForm.ColumnWidthList.Count - 1;
                cellEndRow = cellStartRow + itemForm.itemDataForm.RowHeightList.Count - 1;
            }
            else
            {
                //当前选中了某一段单元格
                cellStartCol = cellData.startCol;
                // With a range selected, the selection corners are used as given, without the
                // ordering that InsertText applies.
                cellStartRow = cellData.startRow;
                cellEndCol = cellData.endCol;
                cellEndRow = cellData.endRow;
            }

            //计算要覆盖的区域
            FormInsertControl.SetItemColSelect(this, ref startCol, ref endCol, cellStartCol, cellStartRow, cellEndCol, cellEndRow);
            // These helpers fill startCol, endCol, startRow and endRow. The loops below treat
            // start as 1-based inclusive and end as inclusive, iterating 0-based from start-1 to
            // end-1.
            FormInsertControl.SetItemRowSelect(this, ref startRow, ref endRow, cellStartCol, cellStartRow, cellEndCol, cellEndRow);


            // colIndex_o is the 1-based source column, and it wraps so the source form tiles
            // across a wider target. With 2 source columns, the sequence is 1, 2, 1, 2.
            int colIndex_o = 1;
            for (int col = startCol - 1; col < endCol; col++)
            {
                colIndex_o = colIndex_o % itemForm.itemDataForm.ColumnWidthList.Count;
                if (colIndex_o == 0)
                {
                    colIndex_o = itemForm.itemDataForm.ColumnWidthList.Count;
                }

                // The source row restarts at 1 for every target column and wraps the same way as
                // the column index.
                int rowIndex_o = 1;
                var thisVData = itemForm.VerticalContentDataList[colIndex_o - 1];
                var currVData = VerticalContentDataList[col];
                for (int row = startRow - 1; row < endRow; row++)
                {
                    rowIndex_o = rowIndex_o % itemForm.itemDataForm.RowHeightList.Count;
                    if (rowIndex_o == 0)
                    {
                        rowIndex_o = itemForm.itemDataForm.RowHeightList.Count;
                    }
                    // currCell is the target cell, and thisCell is the matching tiled source cell.
                    var currCell = currVData.FormCellDataList[row];
                    var thisCell = thisVData.FormCellDataList[rowIndex_o - 1];


                    //currCell,将被选中的cell
                    //father_Col,father_Row,subCount_Col,subCount_Row

                    CellData father = null;
                    // asc is the current 1-based column. desc and countCol default to this cell
                    // and are widened to the owning block's last column and last row when the cell
                    // belongs to a block.
                    int asc = col + 1;
                    int desc = col + 1;
                    int countCol = row + 1;
                    if (currCell.FatherRow != 0)
                    {
                        // The owner is looked up from the cell's stored 1-based coordinates.
                        father = VerticalContentDataList[currCell.FatheCol - 1].FormCellDataList[currCell.FatherRow - 1];
                        desc = currCell.FatheCol + father.ContiansAddColumn;
                        countCol = currCell.FatherRow + father.ContiansAddRow;
                        //被选中的是内部结构
                        if (currCell.FatherRow < (row + 1))
                        {
                            // When the cell sits below its owner's row, the owner's extra-row
                            // count becomes the distance between them. For example, an owner on
                            // row 3 and a cell on row 5 give 2.
                            father.ContiansAddRow = row + 1 - currCell.FatherRow;
                        }
                        else//被选中的是各长子长孙
                        {
                            // On the owner's own row, the extra-column count is set to the column
                            // distance instead.
                            father.ContiansAddColumn = (col + 1) - currCell.FatheCol;
                        }
                    }
                    else if (currCell.ContiansAddRow != 0 || currCell.ContiansAddColumn != 0)
                    {
                        // A cell that owns a block itself, with a non-zero span, is treated as the
                        // owner.
                        father = currCell;
                    }
                    // Scans from the current column and row to the block's last column and row.
                    // Cells within the pasted columns and rows are detached. Other cells are
                    // re-pointed at a new owner at row endRow+1 or row+1 and column asc or
                    // endCol+1, and the owner's spans are recomputed at the block's new corner
                    // cells.
                    if (father != null)
                    {
                        //如果被选中的超出结构体的总范围，就会改变结构体的大小了
                        for (int foreCol = asc - 1; foreCol < desc; foreCol++)//所有列
                        {
                            var vdata = VerticalContentDataList[foreCol];
                            for (int foreRow = row; foreRow < countCol; foreRow++)//所有行
                            {
                                var subCell = vdata.FormCellDataList[foreRow];
                                // This branch covers columns inside the paste area. The later
                                // branches handle columns before col and columns past endCol.
                                if (foreCol >= col && foreCol < endCol)
                                {
                                    if (foreRow < endRow)//普通的替换,继承以前的结构体
                                    {
                                        subCell.FatherRow = 0;
                                        subCell.FatheCol = 0;
                                        subCell.ContiansAddRow = 0;
                                        subCell.ContiansAddColumn = 0;
                                    }
                                    else//外层的列
                                    {
                                        if (foreCol == (asc - 1) && foreRow == endRow)//右上角单元格
                                        {
                                            subCell.FatherRow = 0;
                                            subCell.FatheCol = 0;
                                            father.ContiansAddColumn = desc - foreCol - 1;
                                            father.ContiansAddRow = countCol - foreRow - 1;
                                        }
                                        else
                                        {
                                            subCell.FatherRow = endRow + 1;
                                            subCell.FatheCol = asc;
                                        }
                                    }
                                }
                                else if (foreCol < col)//比col小的前端列
                                {
                                    if (foreCol == (asc - 1) && foreRow == row)//如果是第一个,设置宽高
                                    {
                                        subCell.FatherRow = 0;
                                        subCell.FatheCol = 0;
                                        father.ContiansAddColumn = col - foreCol;
                                        if (countCol > endRow)
                                        {
                                            father.ContiansAddRow = endRow - foreRow - 1;
                                        }
                                        else
                                        {
                                            father.ContiansAddRow = countCol - foreRow - 1;
                                        }
                                    }
                                    else
                                    {
                                        if (countCol > endRow)//延伸部分有延伸列，设置相对位置
                                        {
                                            if (foreCol == (asc - 1) && foreRow == endRow)//右上角单元格
                                            {
                                                subCell.FatherRow = 0;
                                                subCell.FatheCol = 0;
                                                father.ContiansAddColumn = desc - foreCol - 1;
                                                father.ContiansAddRow = countCol - foreRow - 1;
                                            }
                                            else
                                            {
                                                subCell.FatherRow = endRow + 1;
                                                subCell.FatheCol = asc;
                                            }
                                        }
                                        else//内部延伸列
                                        {
                                            subCell.FatherRow = row + 1;
                                            subCell.FatheCol = asc;
                                        }
                                    }
                                }
                                else//超过选中结构范围的列
                                {
                                    if (foreCol == endCol && foreRow == row)//如果是第一个,设置宽高
                                    {
                                        subCell.FatherRow = 0;
                                        subCell.FatheCol = 0;
                                        father.ContiansAddColumn = desc - foreCol - 1;
                                        if (countCol > endRow)
                                        {
                                            father.ContiansAddRow = endRow - foreRow - 1;
                                        }
                                        else
                                        {
                                            father.ContiansAddRow = countCol - foreRow - 1;
                                        }
                                    }
                                    else
                                    {
                                        if (countCol > endRow)//如果延伸的时候超出了最大行
                                        {
                                            subCell.FatherRow = endRow + 1;
                                            subCell.FatheCol = asc;
                                        }
                                        else
                                        {
                                            subCell.FatherRow = row + 1;
                                            subCell.FatheCol = endCol + 1;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Copies the source span, clamped to the paste area. For example, a 3-row span
                    // at 0-based row 4 reaches row 8, which is clamped to an endRow of 6, giving 6
                    // - 5 = 1.
                    if (thisCell.ContiansAddRow != 0)
                    {
                        int supposedToAddRow = thisCell.ContiansAddRow + row + 1;
                        int min = Mathf.Min(supposedToAddRow, endRow);
                        currCell.ContiansAddRow = min - row - 1;
                    }

                    if (thisCell.ContiansAddColumn != 0)
                    {
                        int supposedToAddCol = thisCell.ContiansAddColumn + col + 1;
                        int min = Mathf.Min(supposedToAddCol, endCol);
                        currCell.ContiansAddColumn = min - col - 1;
                    }

                    // Keeps the owner at the same relative offset as in the source. For example, a
                    // source cell on tile row 3 owned by tile row 1, pasted at 1-based row 7, gets
                    // owner row 7 - (3 - 1) = 5.
                    if (thisCell.FatherRow != 0)
                    {
                        currCell.FatherRow = row + 1 - (rowIndex_o - thisCell.FatherRow);
                    }

                    if (thisCell.FatheCol != 0)
                    {
                        currCell.FatheCol = col + 1 - (colIndex_o - thisCell.FatheCol);
                    }


                    // The text is parsed into a new TextInfo and copied into the target's existing
                    // text object. The explicit bold, italic and colour flags are then reset.
                    var text = TextInfo.ParseTextInfo(thisCell.CellFillStr.Text);
                    currCell.CellFillStr.Text.CopyFrom(text);

                    currCell.IsSetTextBoldFormat = false;
                    currCell.IsSetTextItalicFormat = false;
                    currCell.IsSetTextColor = false;
                    rowIndex_o++;
                }
                colIndex_o++;
            }
            // Cell data has changed, so cell heights are recomputed first and the form is then
            // repositioned with the upper-left corner fixed.
            FormDisplayManager.Instance.RefCellTextHeight(this);
            FormDisplayManager.Instance.ReCalcFormPosition(
                this, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft);
        }

        /// <summary>
        /// Replaces the text of every selected cell and does nothing without a selection.
        /// </summary>
        public void InsertText(string text)
        {
            var cellData = FormItemDrag.SelectedCellData;
            if (!cellData.isSelected)
            {
                return;
            }
            // Orders the corners so that iteration runs from the smaller to the larger index. For
            // example, startCol 4 and endCol 2 become columns 2 to 4.
            var cellStartCol = cellData.startCol > cellData.endCol ? cellData.endCol : cellData.startCol;
            var cellEndCol = cellStartCol == cellData.startCol ? cellData.endCol : cellData.startCol;
            var cellStartRow = cellData.startRow > cellData.endRow ? cellData.endRow : cellData.startRow;
            var cellEndRow = cellStartRow == cellData.startRow ? cellData.endRow : cellData.startRow;
            // The global text layer name is switched to the form's layer for the replacements and
            // restored after the loop.
            var oldText = FlyingText3D.Text3DSetting.TextLayerName;
            FlyingText3D.Text3DSetting.TextLayerName = FormSetting.FormTextLayerName;
            for (int col = cellStartCol - 1; col < cellEndCol; col++)
            {
                var vData = VerticalContentDataList[col];
                for (int row = cellStartRow - 1; row < cellEndRow; row++)
                {
                    var cell = vData.FormCellDataList[row];
                    // A cell inside a merged block writes its owner's text, so an owner may be
                    // written once for each covered cell.
                    if (cell.FatherRow != 0)
                    {
                        var father = VerticalContentDataList[cell.FatheCol - 1].FormCellDataList[cell.FatherRow - 1];
                        FlyingText3D.ItemText.ItemText.ReplaceText(text, father.CellFillStr.Text);
                    }
                    else
                    {
                        FlyingText3D.ItemText.ItemText.ReplaceText(text, cell.CellFillStr.Text);
                    }
                }
            }

            FlyingText3D.Text3DSetting.TextLayerName = oldText;
            FormDisplayManager.Instance.RefCellTextHeight(this);
            FormDisplayManager.Instance.ReCalcFormPosition(
                this, FormDisplayManager.eFixedFormCorner.eFixedUpperLeft);
        }

        /// <summary>
        /// 获取当前选择的单元格
        /// </summary>
        public List<FormItem> GetSelectedFormItemList()
        {
            // Returns null, not an empty list, when there is no drag component or no selection.
            // ChangetSelectedFormItemTextProperty then falls back to all cells.
            if (FormItemDrag != null)
            {
                var cellData = FormItemDrag.SelectedCellData;
                if (cellData.isSelected)
                {
                    List<FormItem> formItemList = new List<FormItem>();
                    // Same corner ordering as InsertText, written with >=. For equal values, both
                    // corners are the same either way.
                    var cellStartCol = cellData.startCol >= cellData.endCol ? cellData.endCol : cellData.startCol;
                    var cellEndCol = cellStartCol == cellData.endCol ? cellData.startCol : cellData.endCol;
                    var cellStartRow = cellData.startRow >= cellData.endRow ? cellData.endRow : cellData.startRow;
                    var cellEndRow = cellStartRow == cellData.endRow ? cellData.startRow : cellData.endRow;
                    for (int col = cellStartCol - 1; col < cellEndCol; col++)
                    {

                        for (int row = cellStartRow - 1; row < cellEndRow; row++)
                        {
                            // Positions outside VerticalContentList or a column's FormItemList are
                            // skipped, so the result can be shorter than the selected range.
                            if (col >= 0 && col < VerticalContentList.Count && row >= 0 && row < VerticalContentList[col].FormItemList.Count)
                            {
                                var formItem = VerticalContentList[col].FormItemList[row];
                                formItemList.Add(formItem);
                            }
                        }
                    }
                    return formItemList;
                }
            }
            return null;
        }
        /// <summary>
        /// 抚平数据，如果外部直接修改数值，需要调用该函数修正
        /// </summary>
        public void Pack()
        {
            // Packs each cell first, then copies the live transform back into the data.
            if (VerticalContentList != null)
            {
                foreach (var vertContent in VerticalContentList)
                {
                    foreach (var formItem in vertContent.FormItemList)
                    {
                        formItem.itemFormCell.Pack();
                    }
                }
            }

            if (TransModel != null)
            {
                // These setters also write the same values back to the transform, which leaves it
                // unchanged apart from Euler normalisation.
                LocalPosition = TransModel.localPosition;
                LocalRotation = TransModel.localRotation.eulerAngles;
                LocalScale = TransModel.localScale;
                // Width and Height are refreshed from the rect only when the root is a
                // RectTransform.
                if (TransModel is RectTransform)
                {
                    Width = (TransModel as RectTransform).rect.width;
                    Height = (TransModel as RectTransform).rect.height;
                }
            }
            if (TransModel is RectTransform)
            {
                // SVG forms never add a RectTransform, so their stored anchored position is kept.
                itemDataForm.AnchoredPosition3D = TransModel.GetComponent<RectTransform>().anchoredPosition3D;
            }
        }

        /// <summary>
        /// Applies the rich-text change to the selected cells, or to every cell when nothing is
        /// selected or the selection resolves to no items.
        /// </summary>
        public void ChangetSelectedFormItemTextProperty(RichTextTagType richTagType)
        {
            var selectList = GetSelectedFormItemList();
            if (selectList != null && selectList.Count > 0)
            {
                foreach (var formItem in selectList)
                {
                    formItem.ChangeTextProperty(richTagType);
                }
            }
            else
            {
                ChangeAllFormItemTextProperty(richTagType);
            }
        }

        /// <summary>
        /// Iterates VerticalContentList without a null check, so it relies on Create having set the
        /// list.
        /// </summary>
        public void ChangeAllFormItemTextProperty(RichTextTagType richTagType)
        {
            foreach (var vertContent in VerticalContentList)
            {
                foreach (var formItem in vertContent.FormItemList)
                {
                    formItem.ChangeTextProperty(richTagType);
                }
            }
        }

        /// <summary>
        /// Compares only position, scale and rotation. Unity's Vector3 equality is approximate, so
        /// tiny differences still count as equal.
        /// </summary>
        public bool Equal(ItemDataForm lh, ItemDataForm rh)
        {
            return lh.LocalPosition == rh.LocalPosition
            && lh.LocalScale == rh.LocalScale
            && lh.LocalRotation == rh.LocalRotation;
        }

        /// <summary>
        /// Each raiser forwards to its public action only when a handler is attached.
        /// </summary>
        internal void OnEnterPartingLine(GameObject obj, PartingLineType type)
        {
            if (onEnterPartingLineAction != null)
            {
                onEnterPartingLineAction(obj, type);
            }
        }
        internal void OnExitPartingLine(GameObject obj, PartingLineType type)
        {
            if (onExitPartingLineAction != null)
            {
                onExitPartingLineAction(obj, type);
            }
        }
        internal void OnBeginDragPartingLine(GameObject obj, PartingLineType type)
        {
            if (onBeginDragPartingLineAction != null)
            {
                onBeginDragPartingLineAction(obj, type);
            }
        }
        internal void OnEndDragPartingLine(GameObject obj, PartingLineType type)
        {
            if (onEndDragPartingLineAction != null)
            {
                onEndDragPartingLineAction(obj, type);
            }
        }
        internal void OnEnterBorder(PointerEventData eventData)
        {
            if (onEnterBorderAction != null)
            {
                onEnterBorderAction(eventData);
            }
        }
        internal void OnExitBorder(PointerEventData eventData)
        {
            if (onExitBorderAction != null)
            {
                onExitBorderAction(eventData);
            }
        }

        #region Use to record the movtedly partingline count
        /// <summary>
        /// These three lists are emptied in Destroy together with the texture pools.
        /// </summary>
        internal List<MonPartingLine> vertPartingLines = new List<MonPartingLine>();
        internal List<MonPartingLine> horiPartingLines = new List<MonPartingLine>();
        internal List<MonPartingLine> horiBigPartingLines = new List<MonPartingLine>();
        #endregion
    }
}
