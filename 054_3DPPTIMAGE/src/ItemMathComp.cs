/*
 * Builds and drives the scene object for a formula item, shown in one of two ways. When the data
 * marks the item as SVG, Create makes a bare root object and draws svgContent as a scaled vector
 * image with its own collider and canvas. Otherwise it instantiates the image prefab, loads the
 * file as a GIF or a texture, sizes it from the data and applies a math frame. CreateModel is a
 * second way in that builds the prefab version, sets the frame layers and the tag, and returns the
 * node. SyncData copies pose and size back into the data, and the hyperlink methods read and write
 * the link stored there.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using System.IO;
using GifPlugin.FreeImage;
using Autofac;
using PriviZo.Hyperlink;


namespace _3DPPT_IMAGE
{
    public class ItemMathComp : BaseInstance, IHyperlinkInstance
    {

        private UniGifComponent _gifCompl;


        [Regardless]
        private RawImage rawImage;
        public IPhotoFrameItem frame;
        public IPhotoFrameItem previewframe;

        [Regardless]
        private Transform _transform;

        [Regardless]
        public Transform transformModel
        {
            get { return _transform; }
        }
        /// <summary>
        /// 图片数据对象
        /// </summary>
        public IItemDataImage itemDataMath;

        /// <summary>
        /// 图片路径
        /// </summary>
        public String ImageFile
        {
            get
            {
                return Data.AbsolutePath;
            }
        }

        public bool CanSetHyperlink
        {
            get { return true; }
        }
        /// <summary>
        /// Data and itemDataMath refer to the same object.
        /// </summary>
        public ItemMathComp(ItemDataMath data)
        {
            Data = data;
            this.itemDataMath = data;
        }

        public ItemMathComp()
        {
        }


        /// <summary>
        /// Reloads from a new file while keeping the local position; nothing happens until the
        /// object exists.
        /// </summary>
        private void UpdateImgFile(String imageFile, bool undoRecord = true)
        {
            bool isNotNull = (_transform == null) ? false : true;
            if (isNotNull)
            {
                Data.AbsolutePath = imageFile;
                Vector3 tempPos = _transform.localPosition;
                ReflushMath();
                _transform.localPosition = tempPos;
            }
        }

        /// <summary>
        /// Unlike Create, this does not set Root. It takes the given data only when that data is
        /// not null, and replaces Data only when the data is an ItemDataMath.
        /// </summary>
        public GameObject CreateModel(IItemDataImage data, GameObject parent)
        {
            bool isNotNull = (data == null) ? false : true;
            if (isNotNull)
            {
                this.itemDataMath = data;
                var mathData = data as ItemDataMath;
                if (mathData != null)
                {
                    Data = mathData;
                }
            }

            var abpath = Singleton<ImageCompInitialize>.Instance.abPath;
            var prefab = LoadAB.GetPrefabFromAB(abpath, "Assets/Resources/Prefab/ImageFrame/ItemImage.prefab");
            GameObject iNode = GameObject.Instantiate(prefab) as GameObject;

            if (iNode != null)
            {
                _transform = iNode.transform;
                bool isNotNull2 = (_transform == null) ? false : true;
                if (isNotNull2)
                {
                    // Both frame children are moved to the frame root layer before ParseData
                    // builds the frame.
                    GameObject framePrefab = _transform.FindChild("frame").gameObject;
                    GameObject framePrefabPreview = _transform.FindChild("frame_preview").gameObject;
                    bool isNotNull3 = (framePrefab == null) ? false : true;
                    if (isNotNull3)
                    {
                        framePrefab.layer = LayerID.LayerFrameRoot;
                    }
                    bool isNotNull4 = (framePrefabPreview == null) ? false : true;
                    if (isNotNull4)
                    {
                        framePrefabPreview.layer = LayerID.LayerFrameRoot;
                    }
                }
                // Tags the node with the tag name configured in ImageCompInitialize.
                _transform.tag = Singleton<ImageCompInitialize>.Instance.imageTagName;
                ParseData();
                SetToParent(parent);
                return iNode;
            }
            // Returns null when the prefab could not be instantiated as a GameObject.
            return null;
        }

        /// <summary>
        /// Needs Root to exist already, because the SVG image is parented to it and the collider is
        /// added to it.
        /// </summary>
        private void SVGParseData()
        {
            SVGImporter.SVGAssetNew svg = new SVGImporter.SVGAssetNew();
            ItemDataMath mathdata = itemDataMath as ItemDataMath;
            svg.RuntimeLoad(mathdata.svgContent);

            // setup:
            SVGImporter.SVGImage img = new GameObject("SVGImage").AddComponent<SVGImporter.SVGImage>();
            RectTransform r = img.rectTransform;
            // set vector graphics:
            r.SetParent(Root.transform);
            r.pivot = new Vector2(0.5f, 0.5f);
            r.anchorMin = new Vector2(0.5f, 0.5f);
            r.anchorMax = new Vector2(0.5f, 0.5f);
            r.anchoredPosition3D = Vector3.zero;
            img.vectorGraphics = svg.SvgAsset;
            // make it show in correct size:
            img.SetNativeSize();
            // The native size is enlarged ten times, then one uniform scale makes the whole
            // formula fit inside the stored Width and Height with its aspect ratio kept. For
            // example, native 40 by 20 becomes 400 by 200; for a 720 by 540 box the factors are
            // 1.8 and 2.7, so 1.8 is used and the formula shows at 720 by 360.
            var size = r.sizeDelta * 10f;
            r.sizeDelta = r.sizeDelta * 10f;
            var scaleX = mathdata.Width / size.x;
            var scaleY = mathdata.Height / size.y;
            var scale = Math.Min(scaleX, scaleY);
            r.localScale = new Vector3(scale, scale, 1);

            // The collider covers the full stored box with zero depth, not just the drawn formula.
            BoxCollider bc = Root.AddComponent(typeof(BoxCollider)) as BoxCollider;
            bc.size = new Vector3(mathdata.Width, mathdata.Height, 0f);
            var canvas = img.gameObject.AddComponent<Canvas>();
            canvas.additionalShaderChannels = AdditionalCanvasShaderChannels.Normal;
        }

        /// <summary>
        /// 解析图片数据
        /// </summary>
        private void ParseData()
        {
            try
            {
                bool isNotNull = (_transform == null) ? false : true;
                if (isNotNull)
                {
                    // The RawImage is looked up before the refresh, which assigns the loaded
                    // texture to it.
                    rawImage = _transform.GetComponent<RawImage>();
                    ReflushMath();
                    CreateFrame();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        public void ReflushMath()
        {
            if (!String.IsNullOrEmpty(ImageFile))
            {
                // The old player is kept in oldGif because Destroy outside the editor removes the
                // component only at the end of the frame. GetComponent below can still return it,
                // and in that case a fresh one is added instead.
                UniGifComponent oldGif = _gifCompl;
                if (_gifCompl != null)
                {
                    if (Application.isEditor)
                    {
                        GameObject.DestroyImmediate(_gifCompl);
                    }
                    else
                    {
                        GameObject.Destroy(_gifCompl);
                    }
                    _gifCompl = null;
                }

                // Here GIFs are recognised by extension only, without reading the file.
                if (IsGifImage())
                {
                    var rt = _transform as RectTransform;
                    if (rt != null)
                    {
                        rt.sizeDelta = Vector2.zero;
                    }
                    _gifCompl = _transform.gameObject.GetComponent<UniGifComponent>();
                    if (_gifCompl == null || (oldGif != null && _gifCompl == oldGif))
                    {
                        _gifCompl = _transform.gameObject.AddComponent<UniGifComponent>();
                    }
                    if (_gifCompl != null)
                    {
                        var imageName = Path.GetFileName(ImageFile);
                        var streamimgPath = ImageFile.Replace(imageName, string.Empty);
                        // Starts the GIF without compression and without load callbacks, so a
                        // failing GIF raises no event.
                        _gifCompl.Init(
                            streamimgPath,
                            imageName,
                            true,
                            false,
                            true,
                            false,
                            Singleton<ImageCompInitialize>.Instance.CachePath);

                    }
                }
                else
                {
                    // A texture that fails to load leaves whatever texture the RawImage already
                    // had.
                    var temptex = ImageLoader.Instance.LoadTexture2D(ImageFile);

                    if (temptex != null)
                    {
                        if (rawImage == null)
                        {
                            rawImage = _transform.GetComponent<RawImage>();
                        }
                        rawImage.texture = temptex;
                    }
                }
            }
            // Sizing runs even when ImageFile is empty, using the data's Width and Height.
            AdjustImageSize(_transform.gameObject, itemDataMath);
        }

        /// <summary>
        /// 创建图片并设置父节点
        /// </summary>
        /// <param name="parentGameObj"></param>
        /// <returns></returns>
        public GameObject SetToParent(GameObject parentGameObj)
        {
            bool isNotNull = (parentGameObj != null && _transform != null) ? true : false;
            //父节点
            if (isNotNull)
            {
                _transform.SetParent(parentGameObj.transform, false);
            }
            bool isNotNull2 = (itemDataMath != null) ? true : false;
            if (isNotNull2)
            {
                // The stored rotation is in Euler degrees; parenting above kept local values, so
                // the pose is relative to the parent.
                _transform.localPosition = itemDataMath.LocalPosition;
                _transform.localRotation = Quaternion.Euler(itemDataMath.LocalRotation);
                _transform.localScale = itemDataMath.LocalScale;
            }
            return _transform.gameObject;
        }

        /// <summary>
        /// 创建图片边框
        /// </summary>
        public void CreateFrame()
        {
            var ctrl = DependencyInjection.Container.Resolve<PhotoFrameCtrl>();
            // Uses the controller's math frame routine with the stored frame id and size.
            ctrl.PerformMathFrame(this, this.itemDataMath.Frameid, this.itemDataMath.Framesize, true);
        }

        /// <summary>
        /// 用于文档之间复制粘贴
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="src"></param>
        public void SetFrameBySrc(IPhotoFrameItem desc, IPhotoFrameItem src)
        {
        }

        public void SetFrame(IPhotoFrameItem frame)
        {
            this.frame = frame;
        }

        public void SetPreviewFrame(IPhotoFrameItem frame)
        {
            this.previewframe = frame;
        }

        /// <summary>
        /// 获取图片边框ID
        /// </summary>
        /// <returns></returns>
        public string GetFrameid()
        {
            return this.itemDataMath.Frameid;
        }

        /// <summary>
        /// 设置图片边框大小
        /// </summary>
        /// <param name="val"></param>
        public void SetFrameSize(float val)
        {
            this.itemDataMath.Framesize = val;
            // frame must have been set through SetFrame before this is called, because it is used
            // directly.
            frame.SetBorderFactor(val);
        }

        /// <summary>
        /// 设置图片边框ID
        /// </summary>
        /// <param name="id"></param>
        public void SetFrameID(string id)
        {
            this.itemDataMath.Frameid = id;
        }

        private void OnPlayGifListener()
        {
        }

        /// <summary>
        /// Takes the size from the data object and applies it to the rect and to any BoxCollider,
        /// with a collider depth of 1.
        /// </summary>
        public void AdjustImageSize(GameObject obj, IItemDataImage idata)
        {
            RectTransform rct = obj.GetComponent<RectTransform>();
            Vector2 vt2 = new Vector2(idata.Width, idata.Height);
            bool isNotNull = (rct != null) ? true : false;
            if (isNotNull)
            {
                rct.sizeDelta = vt2;
            }
            BoxCollider bc = obj.GetComponent<BoxCollider>();
            bool isNotNull2 = (bc != null) ? true : false;
            if (isNotNull2)
            {
                bc.size = new Vector3(vt2.x, vt2.y, 1);
            }
        }

        private bool IsGifImage()
        {
            // Matches the text after the last dot, ignoring case; a path with no dot is never
            // treated as a GIF.
            bool isNotNull = (!String.IsNullOrEmpty(ImageFile) && ImageFile.LastIndexOf('.') != -1) ? true : false;
            if (isNotNull)
            {
                string ext = ImageFile.Substring(ImageFile.LastIndexOf('.'));
                bool isNotNull2 = (ext.ToLower() == ".gif") ? true : false;
                if (isNotNull2)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first call builds the object. On the SVG path Root is set before SVGParseData,
        /// which attaches to it, and _transform is set afterwards so SetToParent can apply the
        /// stored pose. Here the callback runs on every call, after base.Create.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            bool isNull = (Root == null) ? true : false;
            if (isNull)
            {
                var mathdata = itemDataMath as ItemDataMath;
                // SVG formulas load no file and get no frame; only the prefab path runs ParseData.
                if (mathdata.IsSVGMath)
                {
                    Root = new GameObject("ItemMathComb" + Data.Id);
                    SVGParseData();
                    _transform = Root.transform;
                }
                else
                {
                    var abpath = Singleton<ImageCompInitialize>.Instance.abPath;
                    var prefab = LoadAB.GetPrefabFromAB(abpath, "Assets/Resources/Prefab/ImageFrame/ItemImage.prefab");
                    Root = GameObject.Instantiate(prefab) as GameObject;
                    Root.name = "Image" + Data.Id;
                    _transform = Root.transform;

                    ParseData();
                }
                SetToParent(parent);
            }
            base.Create(parent, callback);
            callback?.Invoke();
        }

        public override void SyncData()
        {
            base.SyncData();
            bool isNotNull = (_transform == null) ? false : true;
            if (isNotNull)
            {
                // Rotation comes back from localEulerAngles in the 0 to 360 range. The SVG root is
                // a plain GameObject with no RectTransform, so for it Width and Height are left as
                // stored.
                itemDataMath.LocalPosition = _transform.localPosition;
                itemDataMath.LocalRotation = _transform.localEulerAngles;
                itemDataMath.LocalScale = _transform.localScale;

                var rt = _transform.GetComponent<RectTransform>();
                bool isNotNull2 = (rt != null) ? true : false;
                if (isNotNull2)
                {
                    itemDataMath.Width = rt.rect.width;
                    itemDataMath.Height = rt.rect.height;
                }
            }
        }

        public override void Destroy()
        {
            // Uses the extension test, so a GIF player is asked to delete its data only for a path
            // ending in .gif.
            bool isGif = IsGifImage();
            if (isGif)
            {
                bool isNotNull = (_gifCompl == null) ? false : true;
                if (isNotNull)
                {
                    _gifCompl.Delete();
                }
            }
            base.Destroy();
        }

        public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {
            itemDataMath.Hyperlink = hyperlinkData;
        }

        public IHyperlinkData GetHyperlinkData()
        {
            return itemDataMath.Hyperlink;
        }

        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            // Returns a copy record only for a file link with a path or a URL link with a URL;
            // every other case gives null.
            HyperlinkCopyData copyData = null;
            string copyUrl = string.Empty;
            var hyperlinkData = itemDataMath.Hyperlink;
            bool islocalFileData = hyperlinkData is HyperlinkOpenFileData;
            if (islocalFileData)
            {
                copyUrl = (hyperlinkData as HyperlinkOpenFileData).FilePath;
            }
            else
            {
                bool isUrlData = hyperlinkData is HyperlinkOpenURLData;
                if (isUrlData)
                {
                    copyUrl = (hyperlinkData as HyperlinkOpenURLData).Url;
                }
            }
            bool isNotNullOrEmpty = !string.IsNullOrEmpty(copyUrl);
            if (isNotNullOrEmpty)
            {
                copyData = new HyperlinkCopyData(hyperlinkData, copyUrl);
            }
            return copyData;
        }

        public void DeleteHyperlink()
        {
            itemDataMath.Hyperlink = null;
        }
    }
}
