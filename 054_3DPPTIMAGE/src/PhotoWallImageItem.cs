/*
 * One image tile of a photo wall. It shows a texture through a RawImageWarp and remembers its list
 * ID and source path. GIF paths also get a UniGifComponent. Pointer click, enter and exit are
 * forwarded with the item's ID to its owning PhotoWallComp, which passes them to the current
 * animation style. Component accessors look up, or for CanvasGroup add, their component on first
 * use and cache it.
 */
using _3DPPT_IMAGE;
using Fenderrio.ImageWarp;
using GifPlugin.FreeImage;
using System.IO;
using TouchScript.Events;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
    public class PhotoWallImageItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        #region 图片本地数据

        /// <summary>
        /// This is reassigned by PhotoWallComp.ReshImgListState to match the item's list position.
        /// </summary>
        int itemId;//图片唯一ID，用于查询最小值

        BoxCollider _boxCollider;
        public BoxCollider boxCollider
        {
            get
            {
                // If no BoxCollider exists, this returns null and the lookup is retried on the
                // next access.
                if (_boxCollider == null)
                {
                    _boxCollider = gameObject.GetComponent<BoxCollider>();
                }
                return _boxCollider;
            }
        }

        Material _material;
        Fenderrio.ImageWarp.RawImageWarp _itemImg;
        string imagePath;

        GifPlugin.FreeImage.UniGifComponent _gifCompl = null;
        //设置图片GIF动画
        private void SetGifImage(string resourcePath)
        {
            // Null or empty paths get no GIF handling.
            if (string.IsNullOrEmpty(resourcePath))
            {
                return;
            }
            // Only paths whose image format reads as GIF get the animation component.
            if (ImageInfoReader.GetImageFormat(resourcePath) == ImageFormat.Gif)
            {
                // The first GIF call adds the component, and later calls fetch it again from the
                // object.
                if (_gifCompl == null)//创建工具类
                {
                    _gifCompl = gameObject.AddComponent<UniGifComponent>();
                }
                else
                {
                    _gifCompl = gameObject.GetComponent<UniGifComponent>();
                }
                if (_gifCompl != null)
                {
                    // Both the full path and the bare file name are passed, along with the shared
                    // cache path from ImageCompInitialize.
                    string path = Path.GetFullPath(resourcePath);
                    string name = Path.GetFileName(resourcePath);
                    _gifCompl.Init(path, name, true, false, true, false, ImageCompInitialize.Instance.CachePath);

                }
            }
        }

        /// <summary>
        /// 回调播放
        /// </summary>
        /// <param name="tex2D"></param>
        void OnPlayGifListener(Texture2D tex2D)
        {
            // Shows the given frame texture on itemImg when the image component exists.
            if (itemImg != null)
                itemImg.texture = tex2D;
        }
        /// <summary>
        /// 图片组件
        /// </summary>
        /// <returns></returns>
        public RawImageWarp itemImg
        {
            get
            {
                if (_itemImg == null)
                {
                    // Once found, the cached reference is reused. If none is found, the lookup is
                    // retried on every access.
                    _itemImg = GetComponent<RawImageWarp>();
                }
                return _itemImg;
            }
        }
        /// <summary>
        /// 设置模型材质球
        /// </summary>
        /// <returns></returns>
        public Material material
        {
            get
            {
                if (_material == null)
                {
                    // The first material read from itemImg is cached. Later changes to
                    // itemImg.material are not picked up here.
                    _material = itemImg.material;
                }
                return _material;
            }
        }
        /// <summary>
        /// 图片唯一ID，用于查询最小值
        /// </summary>
        public int ItemID
        {
            get { return itemId; }
            set { itemId = value; }
        }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
            set { imagePath = value; }
        }
        /// <summary>
        /// 图片纹理
        /// </summary>
        public Texture ItemTex
        {
            // Reads through itemImg, so this needs a RawImageWarp on the object.
            get { return itemImg.texture; }
        }
        #endregion

        RectTransform _rect;

        [HideInInspector]
        public Vector3 oldpoint = Vector3.zero;
        [HideInInspector]
        public Vector2 oldSize = Vector2.zero;

        public RectTransform rect
        {
            get
            {
                if (_rect == null)
                {
                    _rect = transform.GetComponent<RectTransform>();
                }
                return _rect;
            }
        }

        CanvasGroup _itemCanvasGroup = null;
        public CanvasGroup itemCanvasGroup
        {
            get
            {
                // The first access always adds a new CanvasGroup with full alpha rather than
                // looking for an existing one.
                if (_itemCanvasGroup == null)
                {
                    _itemCanvasGroup = gameObject.AddComponent<CanvasGroup>();
                    if (_itemCanvasGroup != null)
                    {
                        _itemCanvasGroup.alpha = 1;
                    }
                }
                return _itemCanvasGroup;
            }
        }
        [HideInInspector]
        public PhotoWallComp currentPhotoWallComp;

        void Awake()
        {
            // Reading the property here gives every item its CanvasGroup at startup.
            CanvasGroup t = itemCanvasGroup;

            _pressGesture = gameObject.GetComponent<PressGesture>();
            // An existing PressGesture is reused. HandlePress is subscribed only when the gesture
            // is added here.
            if (_pressGesture == null)
            {
                _pressGesture = gameObject.AddComponent<PressGesture>();
                _pressGesture.StateChanged += HandlePress;
            }
        }
        [HideInInspector]
        PressGesture _pressGesture;
        void HandlePress(object sender, GestureStateChangeEventArgs e)
        {
        }
        #region 设置图片参数
        /// <summary>
        /// OnLoadImageComplete calls this with the item's list position and path, then sets
        /// currentPhotoWallComp.
        /// </summary>
        public void SetItemData(int id, string path)
        {
            itemId = id;
            imagePath = path;
            // The path is also checked for GIF format, which may attach the animation component.
            SetGifImage(path);
        }
        #endregion

        #region 点击图片
        /// <summary>
        /// 鼠标点击图片
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Events are dropped until currentPhotoWallComp has been assigned.
            if (currentPhotoWallComp != null)
            {
                currentPhotoWallComp.ItemOnPointerClick(itemId);
            }

        }
        /// <summary>
        /// 鼠标移入
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // Forwards hover start with the current itemId, so it relies on the latest
            // renumbering.
            if (currentPhotoWallComp != null)
            {
                currentPhotoWallComp.ItemOnPointerEnter(itemId);
            }
        }
        /// <summary>
        /// 鼠标移出
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // Forwards hover end with the same itemId that the enter event used, unless the wall
            // renumbered its items in between.
            if (currentPhotoWallComp != null)
            {
                currentPhotoWallComp.ItemOnPointerExit(itemId);
            }
        }
        #endregion
    }
}
