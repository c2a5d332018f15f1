/*
 * Builds and drives the scene object for one picture item. It instantiates the image prefab from
 * the asset bundle, loads the file either as an animated GIF or as a still texture, sizes the
 * object from the item data, applies a photo frame and keeps the item's hyperlink. Create runs
 * ParseData, which refreshes the image and builds the frame, then SetToParent, which applies the
 * stored pose; SyncData copies the pose and size back into the data. A large file can pause
 * loading: the object is hidden and its load is stored until ContinueCreate is called with the
 * chosen compression flag. Load results reach listeners through static events shared by every
 * instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DataProvider;
using PriviZo.DataProvider.BaseData;
using PriviZo.DataProvider.DataConvert;
using System.IO;
using GifPlugin.FreeImage;
using Autofac;
using ND3DPPTCommon;
using PriviZo.Hyperlink;

namespace _3DPPT_IMAGE
{
    public class ItemImageComp : BaseInstance, IHyperlinkInstance
    {
        /// <summary>
        /// GIF player attached to the image object; ReflushImage replaces it on each refresh with a
        /// file, and Destroy asks it to delete its data.
        /// </summary>
        private UniGifComponent _gifCompl;

        #region 不启用回退

        /// <summary>
        /// 图片加载失败回调
        /// </summary>
        [Regardless]
        public static UnityEngine.Events.UnityAction<ItemImageComp, ErrorType> OnLoadImageFailed = null;

        /// <summary>
        /// Raised when a still texture has been assigned, when a GIF reaches its frame with index
        /// 1, at the end of ParseGif and after a frame size change; because it is static, one
        /// handler hears every image component.
        /// </summary>
        [Regardless]
        public static UnityEngine.Events.UnityAction<ItemImageComp> OnShow = null;


        [Regardless]
        private RawImage rawImage;
        /// <summary>
        /// Set through SetFrame; previewframe holds the frame set through SetPreviewFrame.
        /// </summary>
        public IPhotoFrameItem frame;
        public IPhotoFrameItem previewframe;
        #endregion


        [Regardless]
        private Transform _transform;

        public UniGifComponent GifCompl
        {
            get
            {
                return _gifCompl;
            }
        }

        /// <summary>
        /// Resumes a load that ReflushImage deferred for an oversized image: it shows the root
        /// again, runs every stored load with the given compression flag, then clears them so a
        /// second call does nothing.
        /// </summary>
        public void ContinueCreate(bool isCompress)
        {
            Root.SetActive(true);
            _continueAction?.Invoke(isCompress);
            _continueAction = null;
        }

        [Regardless]
        public Transform transformModel
        {
            get { return _transform; }
        }
        /// <summary>
        /// 图片数据对象
        /// </summary>
        public IItemDataImage itemDataImage;

        /// <summary>
        /// 图片路径
        /// </summary>
        public String ImageFile
        {
            get
            {
                // The image path lives in the base data's AbsolutePath, so UpdateImgFile changes
                // the file by writing there.
                return Data.AbsolutePath;
            }
        }

        public bool CanSetHyperlink
        {
            get { return true; }
        }

        /// <summary>
        /// 是否忽略异常尺寸
        /// </summary>
        [Regardless]
        public bool ignoreOutOfSize = false;

        /// <summary>
        /// 图片太大回调
        /// </summary>
        public static UnityEngine.Events.UnityAction<ItemImageComp> OnImageOutofsize = null;

        /// <summary>
        /// Loads held back by the size check; each deferred refresh adds its own with +=, and
        /// ContinueCreate runs them all and then clears them.
        /// </summary>
        [Regardless]
        private Action<bool> _continueAction;
        /// <summary>
        /// Data and itemDataImage refer to the same object, so a change made through either is seen
        /// by both.
        /// </summary>
        public ItemImageComp(ItemDataImage data)
        {
            Data = data;
            itemDataImage = data;
        }

        public ItemImageComp()
        {
        }


        /// <summary>
        /// Points the item at another file and reloads it. The local position is saved before the
        /// reload and restored after it. Nothing happens until Create has built the object.
        /// </summary>
        private void UpdateImgFile(String imageFile, bool undoRecord = true)
        {
            if (_transform != null)
            {
                Data.AbsolutePath = imageFile;
                var tempPos = _transform.localPosition;
                ReflushImage();
                _transform.localPosition = tempPos;
            }
        }

        /// <summary>
        /// 解析图片数据
        /// </summary>
        private void ParseData()
        {
            try
            {
                // _transform is set only by Create, so before that ParseData does nothing.
                if (_transform != null)
                {
                    rawImage = _transform.GetComponent<RawImage>();
                    ReflushImage();
                    // Runs after ReflushImage has sized the object from the data.
                    CreateFrame();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public void ReflushImage()
        {
            try
            {
                // The old GIF player is removed before every refresh with a file. A GIF replaced
                // by a still image therefore stops animating, and a new GIF gets a freshly added
                // component.
                if (!string.IsNullOrEmpty(ImageFile))
                {
                    if (_gifCompl != null)
                    {
                        if (Application.isEditor)
                        {
                            GameObject.DestroyImmediate(_gifCompl);
                        }
                        else
                        {
                            GameObject.DestroyImmediate(_gifCompl);
                        }
                        _gifCompl = null;
                    }
                }

                #region 大尺寸图片监听处理

                // GIFs are recognised by the file's detected format, not its extension; the
                // RectTransform size is zeroed first and set again from the data at the end of the
                // refresh.
                if (ImageInfoReader.GetImageFormat(ImageFile) == ImageFormat.Gif)
                {
                    var rt = _transform as RectTransform;
                    if (rt != null)
                    {
                        rt.sizeDelta = Vector2.zero;
                    }
                    _gifCompl = _transform.gameObject.GetComponent<UniGifComponent>();
                    if (_gifCompl == null)
                    {
                        _gifCompl = _transform.gameObject.AddComponent<UniGifComponent>();
                    }
                    // The size check runs only when some listener handles OnImageOutofsize and
                    // this image is not set to ignore it; otherwise the GIF loads at once without
                    // compression.
                    if (OnImageOutofsize!=null&&!ignoreOutOfSize)
                    {
                        var imageSize = ImageInfoReader.GetImageSize(ImageFile);
                        int ALLIMGSIZE = imageSize.x * imageSize.y;
                        // Above 2073600 pixels the GIF is deferred. For example, 2000 by 1500 is
                        // 3000000 pixels, so the root is hidden, ParseGif waits in
                        // _continueAction, and the listener is told.
                        if (ALLIMGSIZE > 2073600)
                        {
                            Root.SetActive(false);
                            _continueAction += (bool compress) => { ParseGif(compress); };
                            OnImageOutofsize.Invoke(this);

                        }
                        else
                        {
                            ParseGif();
                        }
                    }
                    else
                    {
                        ParseGif();
                    }
                }
                else 
                {
                    // Loads the still texture with the given compression flag. Load errors are
                    // passed on to OnLoadImageFailed with their ErrorType, and a texture that
                    // loads is put on the RawImage before OnShow is raised.
                    var parseImg = new Action<bool>((bool compress) =>
                    {
                        var temptex = ImageLoader.Instance.LoadTexture2D(ImageFile, compress, false, false, (ErrorType str) =>
                        {
                            if (OnLoadImageFailed != null)
                            {
                                OnLoadImageFailed(this, str);
                            }
                        });
                        if (temptex != null)
                        {
                            if (rawImage == null)
                            {
                                rawImage = _transform.GetComponent<RawImage>();
                            }
                            rawImage.texture = temptex;
                            if (OnShow != null)
                            {
                                OnShow(this);
                            }
                        }
                    });
                    if (OnImageOutofsize!=null&&!ignoreOutOfSize)
                    {
                        var imageSize = ImageInfoReader.GetImageSize(ImageFile);
                        int ALLIMGSIZE = imageSize.x * imageSize.y;
                        // Still images have a much higher limit, 16777216 pixels: the same 2000 by
                        // 1500 file loads at once, uncompressed.
                        if (ALLIMGSIZE > 16777216)
                        {
                            Root.SetActive(false);
                            _continueAction += parseImg;
                            OnImageOutofsize.Invoke(this);
                        }
                        else
                        {
                            parseImg(false);
                        }
                    }
                    else
                    {
                        parseImg(false);
                    }
                
                }

                #endregion
                // Sizing runs even when the load was deferred, so the hidden object already has
                // the item's Width and Height when it is shown again.
                CreateFillObject();
                AdjustImageSize(_transform.gameObject, itemDataImage.Width, itemDataImage.Height);
            }
            catch (Exception e)
            {
                // Any exception in the refresh is reported as ErrorType.Other and logged instead
                // of being thrown to the caller.
                OnLoadImageFailed?.Invoke(this, ErrorType.Other);
                Debug.LogError(e);
            }
        }

        public bool IsGifImage()
        {
            // A file on disk is judged by its detected format. A path with no file behind it falls
            // back to its extension, matched without regard to case, so a path to photo.GIF that
            // does not exist still counts as a GIF.
            if (!string.IsNullOrEmpty(ImageFile))
            {
                if (File.Exists(ImageFile))
                {
                    return ImageInfoReader.GetImageFormat(ImageFile) == ImageFormat.Gif;
                }
                else
                {
                    if (ImageFile.LastIndexOf('.') != -1)
                    {
                        string ext = ImageFile.Substring(ImageFile.LastIndexOf('.'));
                        if (ext.ToLower() == ".gif")
                        {
                            return true;
                        }
                    }    
                }
            }
            return false;
        }
  
        /// <summary>
        /// Reuses or attaches a GIF player on the image object and starts it with the optional
        /// compression flag and the shared cache path.
        /// </summary>
        private void ParseGif(bool compress = false)
        {
            var rt = _transform as RectTransform;
            if (rt != null)
            {
                rt.sizeDelta = Vector2.zero;
            }
            _gifCompl = _transform.gameObject.GetComponent<UniGifComponent>();
            if (_gifCompl == null)
            {
                _gifCompl = _transform.gameObject.AddComponent<UniGifComponent>();
            }
            if (_gifCompl != null)
            {
                // Init takes the folder and the file name separately: images/pic.gif gives images/
                // and pic.gif.
                var imageName = Path.GetFileName(ImageFile);
                var streamimgPath = ImageFile.Replace(imageName, string.Empty);
                
                _gifCompl.Init(
                        streamimgPath,
                        imageName,
                        true,
                        false,
                        true,
                        compress,
                        Singleton<ImageCompInitialize>.Instance.CachePath,
                        (index, frame) =>
                        {
                            if (index == 1)
                            {
                                if (OnShow != null)
                                {
                                    OnShow(this);
                                }
                            }
                        },
                        (string a) =>
                        {
                            // Load errors are queued onto the main thread before OnLoadImageFailed
                            // is raised, so handlers run there.
                            Loom.QueueOnMainThread((Action)(() =>
                            {
                                OnLoadImageFailed?.Invoke(this, ErrorType.Other);
                            }));
                           
                        });
            }
            AdjustImageSize(_transform.gameObject, itemDataImage.Width,itemDataImage.Height);

            if (OnShow != null)
            {
                OnShow(this);
            }
           

        }

        private void CreateFillObject()
        {
        }

        /// <summary>
        /// Returns false and changes nothing when ImageTransparency is zero or less, or when the
        /// object has no RawImage. Otherwise alpha is (1 - t) * 150 + 105, clamped to 0..255 and
        /// scaled to 0..1. For example, t = 0.5 gives 180, about 0.71; t = 1 gives 105, about 0.41;
        /// t = 2 gives -45, which is clamped to 0.
        /// </summary>
        public bool SetImageTransparent()
        {
            if (itemDataImage.ImageTransparency <= 0f)
                return false;
            float A = (1f - itemDataImage.ImageTransparency) * 150f + 105f;
            if (A < 0)
                A = 0f;
            else if (A > 255f)
                A = 255f;

            RawImage image = _transform.GetComponent<RawImage>();
            if (image != null)
            {
                // The colour is written to the material; the shared default UI material is first
                // replaced by this image's own copy, so other images keep their colour.
                if (image.material == image.defaultMaterial)
                    image.material = new Material(image.material);
                Color color = image.material.GetColor("_Color");
                color.a = A / 255f;
                image.material.SetColor("_Color", color);
            }
            else
                return false;
            return true;
        }

        /// <summary>
        /// 创建图片并设置父节点
        /// </summary>
        /// <param name="parentGameObj"></param>
        /// <returns></returns>
        public GameObject SetToParent(GameObject parentGameObj)
        {
            //父节点
            if (parentGameObj != null && _transform != null)
            {
                // Passing false keeps the local values, so the stored pose applied below is
                // relative to the new parent.
                _transform.SetParent(parentGameObj.transform, false);
            }
            if (itemDataImage != null)
            {
                _transform.localPosition = itemDataImage.LocalPosition;
                // The stored rotation is in Euler degrees.
                _transform.localRotation = Quaternion.Euler(itemDataImage.LocalRotation);
                _transform.localScale = itemDataImage.LocalScale;
            }
            // A child named ImageBackGround, when the prefab has one, is placed at 0.3 on local z
            // and centred in x and y.
            var bg = _transform.Find("ImageBackGround");
            if (bg != null)
            {
                ((RectTransform)bg).anchoredPosition3D = new Vector3(0f, 0f, 0.3f);
            }
            return _transform.gameObject;
        }

        /// <summary>
        /// 创建图片边框
        /// </summary>
        public void CreateFrame()
        {
            // The frame controller comes from the Autofac container and receives the stored frame
            // id and size.
            var ctrl = DependencyInjection.Container.Resolve<PhotoFrameCtrl>();
            ctrl.PerformPhotoFrame(this, this.itemDataImage.Frameid, this.itemDataImage.Framesize, true);
        }

        /// <summary>
        /// 用于文档之间复制粘贴
        /// </summary>
        /// <param name="desc"></param>
        /// <param name="src"></param>
        public void SetFrameBySrc(IPhotoFrameItem desc, IPhotoFrameItem src)
        {
        }

        /// <summary>
        /// Only stores the reference; SetFrameSize and GetFrameSize then work through it.
        /// </summary>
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
            return this.itemDataImage.Frameid;
        }

        /// <summary>
        /// 设置图片边框大小
        /// </summary>
        /// <param name="val"></param>
        public void SetFrameSize(float val)
        {
            this.itemDataImage.Framesize = val;
            // An image that never had a frame only stores the size.
            frame?.SetBorderFactor(val);
            if (OnShow != null)
            {
                OnShow(this);
            }
        }

        /// <summary>
        /// The frame's border factor; an image that never had a frame gives its stored size.
        /// </summary>
        public float GetFrameSize()
        {
            return frame != null ? frame.GetBorderFactor() : this.itemDataImage.Framesize;
        }

        /// <summary>
        /// 设置图片边框ID
        /// </summary>
        /// <param name="id"></param>
        public void SetFrameID(string id)
        {
            this.itemDataImage.Frameid = id;
        }

        private void OnPlayGifListener()
        {
        }

        /// <summary>
        /// Sets the RectTransform size and gives any BoxCollider the same width and height with a
        /// depth of 1; a component the object lacks is skipped.
        /// </summary>
        public void AdjustImageSize(GameObject obj, float width, float height)
        {
            RectTransform rct = obj.GetComponent<RectTransform>();
            Vector2 vt2 = new Vector2(width, height);
            if (rct != null)
            {
                rct.sizeDelta = vt2;
            }
            BoxCollider bc = obj.GetComponent<BoxCollider>();
            if (bc != null)
            {
                bc.size = new Vector3(vt2.x, vt2.y, 1);
            }
        }

        /// <summary>
        /// Builds the object only on the first call; when Root is already set, the call goes
        /// straight to the base. The callback runs here only when this call built the object, after
        /// the pose has been applied.
        /// </summary>
        public override void Create(GameObject parent, Action callback)
        {
            if (Root == null)
            {
                var abpath = Singleton<ImageCompInitialize>.Instance.abPath;
                var prefab = LoadAB.GetPrefabFromAB(abpath, "Assets/Resources/Prefab/ImageFrame/ItemImage.prefab");
                Root = GameObject.Instantiate(prefab) as GameObject;
                Root.name = "Image" + Data.Id;
                _transform = Root.transform;
                ParseData();
                SetToParent(parent);
                callback?.Invoke();
            }
            base.Create(parent, callback);
        }

        /// <summary>
        /// Copies the live pose and rect size back into the data. Rotation is read from
        /// localEulerAngles, which gives 0 to 360, so a stored -90 comes back as 270.
        /// </summary>
        public override void SyncData()
        {
            base.SyncData();
            if (_transform != null)
            {
                itemDataImage.LocalPosition = _transform.localPosition;
                itemDataImage.LocalRotation = _transform.localEulerAngles;
                itemDataImage.LocalScale = _transform.localScale;
                var rt = _transform.GetComponent<RectTransform>();
                if (rt != null)
                {
                    itemDataImage.Width = rt.rect.width;
                    itemDataImage.Height = rt.rect.height;
                }
            }
        }

        public override void Destroy()
        {
            // Only a file detected as GIF makes its player delete its data before the base
            // teardown.
            if (ImageInfoReader.GetImageFormat(ImageFile) == ImageFormat.Gif)
            {
                if (_gifCompl != null)
                {
                    _gifCompl.Delete();
                }
            }
            base.Destroy();
        }

        public void SetHyperlinkData(IHyperlinkData hyperlinkData)
        {
            itemDataImage.Hyperlink = hyperlinkData;
        }

        public IHyperlinkData GetHyperlinkData()
        {
            return itemDataImage.Hyperlink;
        }

        /// <summary>
        /// Only file and URL links can be copied, by wrapping the link with its file path or URL.
        /// Any other link type, no link at all, or an empty path or URL gives null.
        /// </summary>
        public IHyperlinkCopyData GetCopyHyperlinkData()
        {
            HyperlinkCopyData copyData = null;
            string copyUrl = string.Empty;
            var hyperlinkData = itemDataImage.Hyperlink;
            if (hyperlinkData is HyperlinkOpenFileData)
            {
                copyUrl = (hyperlinkData as HyperlinkOpenFileData).FilePath;
            }
            else if (hyperlinkData is HyperlinkOpenURLData)
            {
                copyUrl = (hyperlinkData as HyperlinkOpenURLData).Url;
            }
            if (!string.IsNullOrEmpty(copyUrl))
            {
                copyData = new HyperlinkCopyData(hyperlinkData, copyUrl);
            }
            return copyData;
        }

        public void DeleteHyperlink()
        {
            itemDataImage.Hyperlink = null;
        }
    }
}
