/*
 * Runs one interactive crop session on a UI element and keeps an SVG shape, stencil materials and
 * an ItemImgCutData record in step with each other. Callers call UpdateCut repeatedly. Its first
 * call in a session builds the shape under the element's transform and runs InitCut, and later
 * calls apply changes to mode, shape, proportion, size and position. FinishCut fills the shape
 * with the element's texture, limited by material scale and offset to the area the shape covers,
 * and hides the element's own graphic. RecoverImage reverses a finished or running cut. The
 * methods share _cutData, _cutShape, _itemRawImg and _shapeSvgImg. The mask and element materials
 * use the same stencil reference, the element's sibling index plus one.
 */
using System;
using System.Collections.Generic;
using BasicOperation;
using PriviZo.CutModuleLog;
using SVGImporter;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ItemCut
{
    /// <summary>
    /// Holds the state of one crop session. Most private methods need _cutShape to be non-null, so
    /// they are only valid after UpdateCut has created the shape.
    /// </summary>
    public class ImageCutInstance
    {
        /// <summary>被剪切的数据</summary>
        public ItemImgCutData CutData
        {
            get { return _cutData; }
            // The setter swaps the record that every update method reads and writes, and it runs
            // no setup of its own.
            set { _cutData = value; }
        }
        /// <summary>剪切形状样本</summary>
        private CutItemShape2D _cutShape;

        /// <summary>
        /// Clone copies this reference, so a clone and its source point at the same shape object.
        /// </summary>
        public CutItemShape2D CutShape
        {
            get { return _cutShape; }
            set { _cutShape = value; }
        }

        /// <summary>
        /// Only two values are tested. Any nonzero value makes RefreshCutSizeByProportion skip
        /// aspect fitting, and 2 makes the first UpdateCut of a session also call
        /// LimitCutShapeSize.
        /// </summary>
        public int operateType = 0;
        ///<summary>当前剪切模式</summary>
        private ImageCutMode _curCutMode = ImageCutMode.None;

        ///<summary>当前剪切尺寸</summary>
        private Vector2 _curSize = new Vector2();

        ///<summary>当前剪切尺寸比例类型</summary>
        private CutProportionType _curProportionType = CutProportionType.None;

        /// <summary>被剪切元素的数据</summary>
        private ItemImgCutData _cutData = null;

        /// <summary>被剪切的图像(克隆体)</summary>
        private CutItemShape2D _cloneImg = null;

        /// <summary>被剪切的图形的盒式碰撞体</summary>
        private BoxCollider _shapeBoxCollider = null;

        /// <summary>被剪切的元素的rawimage</summary>
        private Graphic _itemRawImg = null;

        /// <summary>图形的SvgImage</summary>
        private SVGImage _shapeSvgImg = null;

        /// <summary>框架</summary>
        private GameObject _frameGo = null;

        /// <summary>框架预览</summary>
        private GameObject _framePreviewGo = null;

        /// <summary>图像的材质球</summary>
        private Material _itemImageMat = null;

        /// <summary>是否是初次剪切</summary>
        public bool isFirstCut = false;

        /// <summary>图片盒式碰撞体</summary>
        public BoxCollider imgBoxCollider = null;

        /// <summary>
        /// These are screen-space thresholds for LimitCutShapeSize. A shape narrower than
        /// cutLimitWidth or shorter than cutLimitHeight counts as too small, so 25×40 fails with
        /// the default 30×30.
        /// </summary>
        public float cutLimitWidth = 30f;
        public float cutLimitHeight = 30f;

        public Color selectionBoxLineColor = Color.blue;

        public ObjectSelectionBoxStyle selectionBoxStyle = ObjectSelectionBoxStyle.Solid;

        /// <summary>形状的克隆体</summary>
        protected Transform _transCloneImage = null;

        /// <summary>
        /// Keeps its own copy of the record from itemCutData.Clone(). It also caches the element's
        /// RawImage material, which RebackRawImageCutImage puts back on recovery. With no
        /// TransModel or no RawImage, the cached material stays null.
        /// </summary>
        public ImageCutInstance(ItemImgCutData itemCutData)
        {
            CutData = itemCutData.Clone();
            if (itemCutData.TransModel != null)
            {
                _itemImageMat = itemCutData.TransModel.GetComponent<RawImage>()?.material;
            }
        }

        ///<summary>克隆剪切实例</summary>
        public ImageCutInstance Clone()
        {
            // Passing CutData through the constructor calls Clone() on the data again, so the new
            // instance gets its own record object.
            ImageCutInstance instanceClone = new ImageCutInstance(CutData);
            // The shape is shared by reference and not rebuilt.
            instanceClone._cutShape = _cutShape;
            // Overrides the material the constructor read from the element. While a cut is running
            // that material may be the stencil one, and this keeps the clone restoring the same
            // pre-cut material as its source.
            if (_itemImageMat != null)
            {
                instanceClone._itemImageMat = _itemImageMat;
            }
            // Mode, proportion, size and component caches are not copied. The clone starts with
            // None mode and proportion, so its first UpdateCut treats a non-None proportion as a
            // change.
            instanceClone.isFirstCut = isFirstCut;
            instanceClone.selectionBoxLineColor = this.selectionBoxLineColor;
            instanceClone.selectionBoxStyle = selectionBoxStyle;
            instanceClone.imgBoxCollider = imgBoxCollider;


            return instanceClone;
        }

        /// <summary>
        /// Returns true when any step reports a change. UpdateCutMode and UpdateCutShape always
        /// return true, so the result is false only when TransModel is null.
        /// </summary>
        public bool UpdateCut()
        {
            // Returns before touching any state, so nothing is created for an element without a
            // transform.
            if (_cutData.TransModel == null)
            {
                LogHelper.Log($"## Uni Output ## module:ItmeCutPlugin cls:ImageCutInstance func:UpdateCut info: _cutData.TransModel is null ", LogHelper.LogType.Info);
                return false;
            }

            // Rotation is cleared while cutting because the area math uses unrotated sizeDelta and
            // anchoredPosition values. FinishCut restores ImgoriginLocalRot.
            if (_cutData.TransModel.localRotation != Quaternion.identity)
            {
                _cutData.TransModel.localRotation = Quaternion.Euler(0,0,0);
            }

            // 每次开始剪切的时候刷新image的GameObject
            if (_cutData.IsCutting == false)
            {
                // A null _itemRawImg makes InitCut fetch the components again and reparent the
                // frame objects for the new session.
                _itemRawImg = null;
                // Clearing the shape makes UpdateCutShape build a new SVG shape through CreateSvgImage
                // when a cut session starts. Within a session the shape is reused.
                _cutShape = null;
            }

            // The order matters. RefreshCutMode, called from UpdateCutMode, compares against the
            // previous mode and may rewrite CutShapeId and CutProportion, which the next calls
            // read. The shape must also exist before the size steps touch _cutShape. All five
            // calls always run, because each result is stored before the combined test.
            bool isModeChange = UpdateCutMode(_cutData);
            bool isShapeChange = UpdateCutShape(_cutData);
            bool isProportionChange = UpdateCutProportion(_cutData);
            // 先根据比例对剪切尺寸进行调整
            bool isSizeByProportion = RefreshCutSizeByProportion();
            // 再进行尺寸和位移的更新
            bool isSizePosChange = UpdateCutSizeAndPos(_cutData);
            // InitCut runs after UpdateCutShape because it reads _cutShape.Root. Setting IsCutting
            // to true afterwards stops later calls from resetting the session.
            if (_cutData.IsCutting == false)
            {
                InitCut();
                // 如果是新创建的图片，需要在剪切的时候就限制大小
                if (operateType == 2)
                {
                    // Runs after InitCut has filled imgBoxCollider, which LimitCutShapeSize
                    // enables when the shape is too small.
                    LimitCutShapeSize();
                }
                _cutData.IsCutting = true;
            }

            if (isModeChange || isShapeChange || isProportionChange || isSizePosChange || isSizeByProportion)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Ends the session. It needs a shape from an earlier UpdateCut, because _cutShape.Root is
        /// used without a null check after the first block. The element gets a fresh stencil object
        /// material whose reference matches the mask material.
        /// </summary>
        public void FinishCut()
        {
            if (_itemRawImg == null)
            {
                _itemRawImg = _cutData.TransModel.GetComponent<RawImage>();
            }
            _cutData.IsCutting = false;
            _cutData.IsCutted = true;
            // The stencil reference is the sibling index plus one, the same formula InitCut and
            // UpdateCutShape use for the mask, so an element at index 3 and its shape both use 4.
            _itemRawImg.material = new Material(ItemCutAssetLoader.StencilObjectMat);
            _itemRawImg.material.SetFloat("_Stencil", _itemRawImg.transform.GetSiblingIndex() + 1);
            // In proportion mode the shape's current rect becomes the final size. ImgWidth and
            // ImgHeight take its sizeDelta, RefreshCutSizeByProportion(true) copies them into
            // CutSize unchanged, and UpdateCutSizeAndPos applies the size and position. When
            // operateType is nonzero, the refresh returns early and CutSize keeps its old value.
            if (CutShape != null && CutShape.Root.transform != null)
            {
                if (_cutData.CutMode == ImageCutMode.InProportion)
                {
                    RectTransform shapeRect = CutShape.Root.transform as RectTransform;
                    if (shapeRect != null)
                    {
                        _cutData.ImgWidth = shapeRect.sizeDelta.x;
                        _cutData.ImgHeight = shapeRect.sizeDelta.y;
                        RefreshCutSizeByProportion(true);
                        _cutData.LocalPos = shapeRect.localPosition;
                        UpdateCutSizeAndPos(_cutData);
                    }


                }
            }
            // The texture is applied while the shape still has its current rect, because
            // SetCutTextureArea derives scale and offset from that rect.
            UpdateCutTexture();
            // SetParent appends the transform as the last child, so this out-and-back move leaves
            // the shape last among TransModel's children while its world pose is kept.
            _cutShape.Root.transform.SetParent(_cutData.TransModel.parent);
            _cutShape.Root.transform.SetParent(_cutData.TransModel);
            // Puts back the rotation that UpdateCut cleared to identity.
            _cutData.TransModel.localRotation = Quaternion.Euler(_cutData.ImgoriginLocalRot);
            if (_cutData.IsFrameExist)
            {
                SetFrameState();
            }
            // From here on the element's texture is shown only through the filled shape.
            _itemRawImg.enabled = false;
        }
        /// <summary>设置相框的状态</summary>
        public void SetFrameState(bool isShow = true)
        {
            if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
            {
                if (_frameGo)
                {
                    _frameGo.SetActive(isShow);
                }
                else
                {
                    LogHelper.Log($"## ImageCutModule ## cls:ImageCutoInstance func:SetFrameState info: _frameGo is null!! ",LogHelper.LogType.Info);
                }
            }
        }
        /// <summary>更新剪切后图像的贴图</summary>
        public void UpdateCutTexture()
        {
            Texture2D imageTex = null;
            if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
            {
                if (_itemRawImg != null)
                {
                    imageTex = (_itemRawImg as RawImage)?.texture as Texture2D;
                }
            }


            // Also requires _cutShape to be non-null, since its Root is read here.
            if (imageTex == null || _cutShape.Root.transform == null)
                return;
            var shapeMdPty = _cutShape.ModifyProperty;
            shapeMdPty.FillProperty.FillData.FillType = NSVGImporter.Data.FillType.TextureAspectRatioKeep;
            shapeMdPty.FillProperty.FillData.fillTex = imageTex;
            _cutShape.OnUpdateProperty(shapeMdPty, -1);
            SetCutTextureArea(imageTex);
        }

        /// <summary>恢复图片到未剪切的状态</summary>
        public void RecoverImage()
        {
            if (_cutData == null || _cutData.TransModel == null)
                return;

            // Transform.Find with a plain name searches only direct children, so the shape must
            // still be a child of TransModel.
            Transform shapeGameobj = CutData.TransModel.Find($"Shape2D={CutData.ItemId}");
            if (shapeGameobj == null)
            {

                return;
            }

            if (!CloseTheBoxColliderofShape(shapeGameobj))
            {
                return;
            }

            if (!RebackRawImageCutImage())
            {
                return;
            }

            // The frame objects are moved back under the element before the shape root is
            // destroyed. InitCut had parented them to the shape, and DestroyImmediate would
            // otherwise take them with it.
            if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
            {
                _frameGo = _cutData.TransModel.FindDeepChild("frame", true).gameObject;
                if (_frameGo != null)
                {
                    _frameGo.transform.SetParent(_cutData.TransModel, false);
                }

                _framePreviewGo = _cutData.TransModel.FindDeepChild("frame_preview", true).gameObject;
                if (_framePreviewGo != null)
                {
                    _framePreviewGo.transform.SetParent(_cutData.TransModel, false);
                }
            }

            // 删除创建的顶点图对象
            if (_cutShape != null && _cutShape.Root != null)
            {
                UnityEngine.Object.DestroyImmediate(_cutShape.Root);
            }
            else
            {
                UnityEngine.Object.DestroyImmediate(shapeGameobj.gameObject);
            }

            // The clone is removed either through the stored transform or by its name,
            // "ItemImageClone" plus ItemId, the name CreateCloneImage gives it, searched under
            // TransModel's parent.
            if (_cloneImg != null && _transCloneImage != null)
            {
                UnityEngine.Object.DestroyImmediate(_transCloneImage.gameObject);
                _cloneImg = null;
                _transCloneImage = null;
            }
            else if (_cutData.TransModel.parent != null && _cutData.TransModel.parent.gameObject != null)
            {
                GameObject imgClone
                = _cutData.TransModel.parent.FindDeepChild(
                        "ItemImageClone" + CutData.ItemId, true)?.gameObject;
                if (imgClone != null)
                {
                    UnityEngine.Object.DestroyImmediate(imgClone);
                }
                _cloneImg = null;
                _transCloneImage = null;
            }

            // Clearing both flags makes the next UpdateCut start a new session from scratch.
            _cutData.IsCutted = false;
            _cutData.IsCutting = false;
        }

        /// <summary>更新图片的位置</summary>
        public void UpadateImagePosition()
        {
            Transform curParent = _cutShape.Root.transform.parent;
            if (curParent != null)
            {
                if (curParent is RectTransform)
                {
                    var parentRect = curParent as RectTransform;
                    if (_cutShape.Root.transform is RectTransform)
                    {
                        var originRect = _cutShape.Root.transform as RectTransform;
                        parentRect.sizeDelta = originRect.sizeDelta;
                        parentRect.anchoredPosition += (originRect.anchoredPosition);
                        _cutData.CutSize = (originRect.sizeDelta);
                        _cutData.ImgSizeData = parentRect.sizeDelta;
                        _cutData.ImgWidth = originRect.sizeDelta.x;
                        _cutData.ImgHeight = originRect.sizeDelta.y;
                        _cutShape.Width = originRect.sizeDelta.x;
                        _cutShape.Height = originRect.sizeDelta.y;
                        _cutData.ImgLocalPosition = parentRect.localPosition;
                    }
                }

            }
            _cutShape.Root.transform.localPosition = Vector3.zero;
        }
        /// <summary>将宽高设置为剪切之前的状态</summary>
        public void RebackOriImageSize()
        {
            if (_cutData != null && _cutData.TransModel != null)
            {
                (_cutData.TransModel as RectTransform).sizeDelta = _cutData.ImgOriSizeData;
                (_cutData.TransModel as RectTransform).anchoredPosition = _cutData.ImgoriginLocalPosition;

            }
        }

        /// <summary>初始化剪切</summary>
        private void InitCut()
        {
            if (_itemRawImg == null)
            {

                if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
                {
                    _itemRawImg = _cutData.TransModel.GetComponent<RawImage>();
                }
                else
                {
                    // Non-image content can use any Graphic, but the texture methods only act on a
                    // RawImage.
                    _itemRawImg = _cutData.TransModel.GetComponent<Graphic>();
                }

                imgBoxCollider = _cutData.TransModel.GetComponent<BoxCollider>();

                _shapeBoxCollider = _cutShape.Root.transform.GetComponent<BoxCollider>();
                _shapeSvgImg = _cutShape.Root.transform.GetComponentInChildren<SVGImageContent>();
                // The mask component is attached to the shape root and given the same record and
                // shape this instance uses.
                ImageCutMask imgCutMask = _cutShape.Root.transform.GetOrAddComponent<ImageCutMask>();
                imgCutMask?.Init(_cutData, _cutShape);

                if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
                {
                    _frameGo = _cutData.TransModel.FindDeepChild("frame", true).gameObject;
                    _framePreviewGo
                            = _cutData.TransModel.FindDeepChild("frame_preview", true).gameObject;
                    // The frames are parented to the shape root so they move with it while
                    // cutting. RecoverImage moves them back.
                    _frameGo.transform.SetParent(_cutShape.Root.transform, false);
                    _framePreviewGo.transform.SetParent(_cutShape.Root.transform, false);
                }
            }


            // The mask and element materials get the same stencil reference, so both are keyed to
            // one stencil value for this element.
            _shapeSvgImg.material = new Material(ItemCutAssetLoader.StencilMaskShader);
            // 设置可交互形状的遮罩
            _shapeSvgImg.material.SetFloat("_Stencil", _itemRawImg.transform.GetSiblingIndex()+1);

            _itemRawImg.material = new Material(ItemCutAssetLoader.StencilObjectMat);
            _itemRawImg.material.SetFloat("_Stencil", _itemRawImg.transform.GetSiblingIndex() + 1);
            _itemRawImg.enabled = true;
            // These two parameters are set only here. FinishCut builds a new material without
            // them.
            _itemRawImg.material.SetFloat("_bwBlend", 0.6f);
            _itemRawImg.material.SetFloat("_Alph", 0.4f);

            // While cutting, only the shape's collider is active, not the element's.
            // LimitCutShapeSize turns the element's collider back on for shapes that are too
            // small.
            imgBoxCollider.enabled = false;
            _shapeBoxCollider.enabled = true;

            _cutShape.Root.transform.localRotation = Quaternion.identity;

            if (_cutData.IsFrameExist)
            {
                SetFrameState(false);
            }
        }




        /// <summary>还原元素的材质球</summary>
        private bool RebackRawImageCutImage()
        {
            if (_itemRawImg == null)
            {
                if (CutData.TransModel == null)
                {
                    LogHelper.Log($"## Uni Output ## module:ItemCutPlugin cls:ImageCutInstance func:RebackRawImageCutImage info: Current Image transform is null", LogHelper.LogType.Info);
                    return false;
                }
                _itemRawImg = CutData.TransModel.GetComponent<RawImage>();
            }

            if (_itemRawImg != null)
            {
            _itemRawImg.material = _itemImageMat;

            _itemRawImg.enabled = true;
            }
            else
            {
                LogHelper.Log($"## Uni Output ## module:ItemCutPlugin cls:ImageCutInstance func:CloseTheBoxColliderofShape info:The Rawimage of current Image is null"
                    , LogHelper.LogType.Info);
                return false;
            }

            return true;
        }

        /// <summary>移除形状的盒式碰撞体</summary>
        private bool CloseTheBoxColliderofShape(Transform shapeGameobj)
        {
            if (_shapeBoxCollider == null)
            {
                _shapeBoxCollider = shapeGameobj.GetComponent<BoxCollider>();
            }
            if (_shapeBoxCollider != null)
            {
                _shapeBoxCollider.enabled = false;
            }
            else
            {
                LogHelper.Log($"## Uni Output ## module:ItemCutPlugin cls:ImageCutInstance func:CloseTheBoxColliderofShape info:The boxcollider of current shape is null"
                    , LogHelper.LogType.Info);
                return false;
            }

            return true;
        }





        /// <summary>计算形状相对于元素等比例的矩形尺寸</summary>
        private Rect CaculateCutAreaOfTexture()
        {
            RectTransform imageRect = _cutShape.Root.transform as RectTransform;

            _cutData.LocalPos = new Vector3(imageRect.anchoredPosition.x, imageRect.anchoredPosition.y, 0f);
            Vector2 cutPos = _cutData.LocalPos;
            Vector2 shapeSize = imageRect.sizeDelta;

            RectTransform primRect = _cutData.TransModel as RectTransform;
            Vector2 posOffSet = primRect.anchoredPosition - cutPos;
            Vector2 sizeOffSet = primRect.sizeDelta - shapeSize;

            // 目标区域的左下角坐标
            var left = primRect.sizeDelta.x * 0.5f + cutPos.x - shapeSize.x * 0.5f;
            var bottom = primRect.sizeDelta.y * 0.5f + cutPos.y - shapeSize.y * 0.5f;
            Vector2 targetPos = new Vector2(left, bottom);
            Texture2D imageTex = null;
            if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
            {
                imageTex = (_itemRawImg as RawImage).texture as Texture2D;
            }
            if (imageTex != null)
            {
                int oriImgWidth = imageTex.width;
                int oriImgHeight = imageTex.height;
                // 原图对应的左下角的坐标
                int sourceX = (int)(oriImgWidth * targetPos.x / primRect.sizeDelta.x);
                int sourceY = (int)(oriImgHeight * targetPos.y / primRect.sizeDelta.y);
                int width = (int)(oriImgWidth * shapeSize.x / primRect.sizeDelta.x);
                int height = (int)(oriImgHeight * shapeSize.y / primRect.sizeDelta.y);
                Rect animTree = new Rect(sourceX, sourceY, width, height);

                return animTree;
            }
            else
            {
                // With no texture the result is an all-zero rect.
                return new Rect();
            }
        }
        /// <summary>获取剪切后的贴图</summary>
        private Texture2D GetCutTexture()
        {
            Texture2D imageTex = null;
            if (_cutData.ContentType == ItemContentType.IMAGE || _cutData.ContentType == ItemContentType.BACKIMAGE)
            {
                imageTex = (_itemRawImg as RawImage).texture as Texture2D;
            }
            if (imageTex != null)
            {
                var cutArea = CaculateCutAreaOfTexture();
                cutArea.x = cutArea.x < 0 ? 0 : cutArea.x;
                cutArea.y = cutArea.y < 0 ? 0 : cutArea.y;
                if (cutArea.x + cutArea.width > imageTex.width)
                {
                    cutArea.width = imageTex.width - cutArea.x;
                }

                if (cutArea.y + cutArea.height > imageTex.height)
                {
                    cutArea.height = imageTex.height - cutArea.y;
                }

                Texture2D imageTexcopy = new Texture2D((int)cutArea.width, (int)cutArea.height);
                imageTexcopy.SetPixels(imageTex.GetPixels((int)cutArea.x, (int)cutArea.y, (int)cutArea.width,
                    (int)cutArea.height));
                imageTexcopy.Compress(true);
                imageTexcopy.Apply();
                return imageTexcopy;
            }

            return null;
        }

        /// <summary>设置剪切后的贴图区域大小</summary>
        private void SetCutTextureArea(Texture2D imageTex)
        {
            if (imageTex != null)
            {
                var cutArea = CaculateCutAreaOfTexture();
                cutArea.x = cutArea.x < 0 ? 0 : cutArea.x;
                cutArea.y = cutArea.y < 0 ? 0 : cutArea.y;
                if (cutArea.x + cutArea.width > imageTex.width)
                {
                    cutArea.width = imageTex.width - cutArea.x;
                }

                if (cutArea.y + cutArea.height > imageTex.height)
                {
                    cutArea.height = imageTex.height - cutArea.y;
                }

                _shapeSvgImg?.material?.SetTextureScale("_MainTex"
                    , new Vector2(cutArea.width / imageTex.width, cutArea.height / imageTex.height));
                _shapeSvgImg?.material?.SetTextureOffset("_MainTex"
                    , new Vector2(cutArea.x / imageTex.width, cutArea.y / imageTex.height));
            }
        }

        /// <summary>更新剪切样式</summary>
        private bool UpdateCutMode(ItemImgCutData data)
        {
            RefreshCutMode(data.CutMode);

            _curCutMode = data.CutMode;

            _cutData.CutMode = data.CutMode;

            return true;
        }

        /// <summary>根据剪切样式刷新相关的剪切数据</summary>
        private void RefreshCutMode(ImageCutMode mode)
        {
            switch (mode)
            {
                case ImageCutMode.Free:
                    // 如果是从按形状剪切到自由剪切模式，形状切换为矩形，比例设置为原图比例
                    if (_curCutMode == ImageCutMode.ByShape)
                    {
                        _cutData.CutShapeId = CutShapeBasicType.rectangle;
                        _cutData.CutProportion = CutProportionType.InOriginImage;
                        _curProportionType = CutProportionType.None;
                    }
                    break;

                case ImageCutMode.ByShape:
                    _cutData.CutProportion = CutProportionType.InOneByOne;
                    _curProportionType = CutProportionType.None;
                    break;

                case ImageCutMode.InProportion:
                    if (_curCutMode == ImageCutMode.ByShape)
                    {
                        _cutData.CutShapeId = CutShapeBasicType.rectangle;
                    }

                    break;

                case ImageCutMode.None:
                    break;
            }
        }

        /// <summary>更新剪切的尺寸和位置</summary>
        private bool UpdateCutSizeAndPos(ItemImgCutData data)
        {
            _cutShape.Root.transform.localPosition = ((_cutShape.Root.transform).transform as RectTransform).anchoredPosition3D;
            if (Mathf.Approximately(_cutShape.Width, data.CutSize.x)
                && Mathf.Approximately(_cutShape.Height, data.CutSize.y)
                && Mathf.Approximately(_cutShape.Root.transform.localPosition.x, data.LocalPos.x)
                && Mathf.Approximately(_cutShape.Root.transform.localPosition.y, data.LocalPos.y))
            {
                return false;
            }

            _curSize = data.CutSize;
            _cutShape.Width = _curSize.x;
            _cutShape.Height = _curSize.y;
            _cutShape.ResetSize();
            (_cutShape.Root.transform as RectTransform).anchoredPosition3D = data.LocalPos;
            _cutShape.Root.transform.localPosition = data.LocalPos;

            _cutData.CutSize = data.CutSize;
            _cutData.LocalPos = data.LocalPos;

            return true;
        }

        /// <summary>更新剪切的比例区域类型</summary>
        private bool UpdateCutProportion(ItemImgCutData data)
        {
            if (_curProportionType == data.CutProportion)
            {
                return false;
            }
            if (_curProportionType != CutProportionType.None && data.CutProportion == CutProportionType.None)
            {
                _curProportionType = data.CutProportion;
                _cutData.CutProportion = _curProportionType;
                return false;
            }
            _curProportionType = data.CutProportion;
            _cutData.CutProportion = _curProportionType;


            return true;
        }

        /// <summary>根据剪切的比例刷新剪切的尺寸</summary>
        /// <param name="isConfirm"> 确认剪切之前尺寸不需要调整的 </param>
        private bool RefreshCutSizeByProportion(bool isConfirm = false)
        {
            // With a nonzero operateType, _curSize only mirrors CutSize, and no resizing or limit
            // check happens.
            if (operateType != 0)
            {
                _curSize = _cutData.CutSize;
                return false;
            }
            float proportion = -1;
            if (CutData.CutMode == ImageCutMode.InProportion)
            {
                switch (CutData.CutProportion)
                {
                    case CutProportionType.InOriginImage:
                        proportion = CutData.ImgoriginWidth / CutData.ImgoriginHeight;
                        break;

                    case CutProportionType.InOneByOne:
                        proportion = 1;
                        break;

                    case CutProportionType.InFourByThree:
                        proportion = 4 / 3f;
                        break;


                    case CutProportionType.InSixteenByNine:
                        proportion = 16 / 9f;
                        break;
                    default:
                        proportion = -1;
                        break;
                }
            }

            if (proportion == -1)
            {
                return false;
            }

            if (!isConfirm)
            {

                float adjustWidth = 0f;
                float adjustHeight = 0f;

                float min = Mathf.Min(_cutData.ImgWidth, _cutData.ImgHeight);
                if (_cutData.ImgWidth > _cutData.ImgHeight)
                {
                    adjustWidth = min * proportion;
                    adjustHeight = min;
                    if (adjustWidth > _cutData.ImgWidth)
                    {
                        adjustWidth = _cutData.ImgWidth;
                        adjustHeight = adjustWidth * 1f / proportion;
                    }

                }
                else
                {
                    adjustWidth = min;
                    adjustHeight = min * 1f / proportion;
                }

                _cutData.CutSize = new Vector2(adjustWidth, adjustHeight);

            }
            else
            {
                _cutData.CutSize = new Vector2(_cutData.ImgWidth, _cutData.ImgHeight);
            }
            // The limit check runs on every fit, so the alert event can fire on each UpdateCut
            // while the shape stays small.
            LimitCutShapeSize();
            _cutShape.Width = _cutData.CutSize.x;
            _cutShape.Height = _cutData.CutSize.y;
            _cutShape.ResetSize();
            _curSize = _cutData.CutSize;
            return true;
        }

        // 剪切时做限制
        public bool LimitCutShapeSize()
        {
            bool isLimitSize = false;
            Vector2 itemSize = Vector2.zero;
            itemSize.x = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { CutShape.Root.transform })[0];
            itemSize.y = BoundsManager.Instance.GetTransSizetInScreen(new List<Transform>() { CutShape.Root.transform })[1];
            if (_cutData.IsNewCreateElementCut)
            {
                itemSize = CutData.ScreenItemSize;
                if (itemSize.x < cutLimitWidth || itemSize.y < cutLimitHeight)
                {
                    isLimitSize = true;
                }
            }
            else
            {
                CutData.ScreenItemSize = itemSize;
                if (itemSize.x < cutLimitWidth || itemSize.y < cutLimitHeight)
                {
                    ImageCutModuleEvent.OnShowAlertEvent?.Invoke(_cutData.ItemId, false);
                    isLimitSize = true;
                }
            }

            if (isLimitSize)
            {
                imgBoxCollider.enabled = true;
            }

            return isLimitSize;
        }

        /// <summary>更新剪切的形状</summary>
        private bool UpdateCutShape(ItemImgCutData data)
        {
            _cutData.CutShapeId = data.CutShapeId;

            if (_cutShape == null)
            {
                CreateSvgImage();
            }
            else if (_cutShape.ItemDataShape2D.shapeStyleId != (int)_cutData.CutShapeId)
            {
                string svgFile = ShapeInfo.Instance.GetShapeSVGData(_cutData.CutShapeId);

                _cutShape.OnUpdateSvgFile(svgFile, _cutData.CutShapeId);

                float limitSize = Mathf.Min(_cutData.ImgWidth, _cutData.ImgHeight);
                _cutData.CutSize = new Vector2(limitSize, limitSize);
                _cutData.LocalPos = Vector2.zero;

                _curSize = _cutData.CutSize;

                // Gives the new SVG a fresh mask material with the same stencil reference InitCut
                // uses.
                _shapeSvgImg.material = new Material(ItemCutAssetLoader.StencilMaskShader);
                // 设置可交互形状的遮罩
                _shapeSvgImg.material.SetFloat("_Stencil", _itemRawImg.transform.GetSiblingIndex()+1);
            }


            return true;
        }

        /// <summary>创建剪切使用的svg图像</summary>
        private void CreateSvgImage()
        {
            Shape shapeData = new Shape();
            for (int i = 0; i < ShapeInfo.Instance.ListShape.Count; i++)
            {
                if (ShapeInfo.Instance.ListShape[i].id == (int)_cutData.CutShapeId)
                {
                    shapeData = ShapeInfo.Instance.ListShape[i];
                    break;
                }
            }

            if (shapeData == null)
            {
                LogHelper.LogError("## Uni Output ## module:ItemCutPlugin cls:ImageCutInstance func:CreateSvgImage info:shape id has problem !!!");
                return;
            }

            try
            {
                // IsInsert is set only around the InsertShapeForCut call and is cleared before the
                // shape is refreshed.
                Shape2DManager.Instance.IsInsert = true;

                var curShape = Shape2DManager.Instance.InsertShapeForCut(shapeData, _cutData.TransModel, _cutData.ItemId);

                curShape.Width = _cutData.CutSize.x;
                curShape.Height = _cutData.CutSize.y;
                curShape.Root.transform.tag = "Untagged";
                Shape2DManager.Instance.IsInsert = false;
                curShape.Fresh(false);

                var modifyProperty = curShape.ModifyProperty;
                modifyProperty.LineStyleProperty.LineData.PropertyLineType = SVGImporter.Data.PropertyLineType.Line;

                curShape.OnUpdateProperty(modifyProperty, -1);

                _cutShape = curShape;
                _cutShape.Width = _cutData.CutSize.x;
                _cutShape.Height = _cutData.CutSize.y;
                _cutShape.ResetSize();

            }
            catch (Exception e)
            {
                LogHelper.LogError("## Uni Error ## Cls:ImageCutInstance  Func:CreateSvgImage  Info:" + e);
            }
        }

        /// <summary>刷新克隆体</summary>
        private void RefreshCloneImage()
        {
            if (_transCloneImage == null)
            {
                _cloneImg = null;
            }
            // 刷新克隆体
            if (_cloneImg == null)
            {
                if (_transCloneImage != null)
                {
                    UnityEngine.Object.Destroy(_transCloneImage.gameObject);
                }

                CreateCloneImage((int)_cutData.CutShapeId);
            }
            _cloneImg.Width = _cutData.CutSize.x;
            _cloneImg.Height = _cutData.CutSize.y;
            _cloneImg.ResetSize();


            if (_cloneImg.ItemDataShape2D.shapeStyleId != (int)_cutData.CutShapeId)
            {
                string svgFile
                            = ShapeInfo.Instance.GetShapeSVGData(_cutData.CutShapeId);
                _cloneImg.OnUpdateSvgFile(svgFile, _cutData.CutShapeId);
            }

            var modifyProperty = _cloneImg.ModifyProperty;
            // The fill is reassigned only when the texture differs, so OnUpdateProperty is not
            // called when the copy already matches.
            if (modifyProperty.FillProperty.FillData.fillTex == null ||
                modifyProperty.FillProperty.FillData.fillTex !=
                _cutShape.ModifyProperty.FillProperty.FillData.fillTex)
            {
                modifyProperty.FillProperty.FillData.FillType = NSVGImporter.Data.FillType.TextureAspectRatioKeep;
                modifyProperty.FillProperty.FillData.fillTex = _cutShape.ModifyProperty.FillProperty.FillData.fillTex;
                _cloneImg.OnUpdateProperty(modifyProperty, -1);
            }

            // The local position is set under the shape's parent, 0.1 further along z. Moving to
            // TransModel's parent then keeps that world position, because SetParent defaults to
            // keeping world space.
            _transCloneImage.SetParent(_cutShape.Root.transform.parent);
            _transCloneImage.localPosition = _cutShape.Root.transform.localPosition + new Vector3(0, 0, 0.1f);
            _transCloneImage.SetParent(_cutData.TransModel.parent);

            _transCloneImage.gameObject.SetActive(false);
        }

        /// <summary>创建克隆形状</summary>
        private void CreateCloneImage(int shapeId)
        {
            Shape shapeData = new Shape();
            for (int i = 0; i < ShapeInfo.Instance.ListShape.Count; i++)
            {
                if (ShapeInfo.Instance.ListShape[i].id == shapeId)
                {
                    shapeData = ShapeInfo.Instance.ListShape[i];
                    break;
                }
            }

            if (shapeData == null)
            {
                LogHelper.LogError("## Uni Output ## module:ItemCutPlugin func:CreateCloneImage info:shape id has problem !!!");
                return;
            }

            Shape2DManager.Instance.IsInsert = true;

            var curShape = Shape2DManager.Instance.InsertShapeForCut(shapeData, _cutData.TransModel, _cutData.ItemId);

            curShape.Root.tag = "Untagged";
            Shape2DManager.Instance.IsInsert = false;
            curShape.Fresh(false);

            var modifyProperty = curShape.ModifyProperty;
            modifyProperty.LineStyleProperty.LineData.PropertyLineType = SVGImporter.Data.PropertyLineType.Line;

            curShape.OnUpdateProperty(modifyProperty, -1);
            curShape.Width = _cutShape.Width;
            curShape.Height = _cutShape.Height;
            curShape.ResetSize();
            _cloneImg = curShape;
            _transCloneImage = curShape.Root.transform;
            _transCloneImage.name = "ItemImageClone" + _cutData.ItemId;
            _transCloneImage.GetComponent<BoxCollider>().enabled = false;
        }
    }
}
