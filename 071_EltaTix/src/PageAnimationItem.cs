/*
 * Shows one page animation slot of the open file as a clickable list item, with a cover image and
 * normal, hover and pressed backgrounds. The slot is either the file's beginning (head) animation
 * or its ending one. Awake finds the child objects and subscribes to manager and file events, and
 * each of those events leads into RefreshState. RefreshState picks the matching animation from the
 * current file, converts it to PageAniData and calls UpdateCover, which shows the cover and writes
 * the data back to the file as its begin or end animation. Pointer handlers swap the background
 * states, and a press makes this slot's animation the manager's current one.
 */
namespace EltaTix
{
    using _3DPPT_IMAGE;
    using PriviZo.PPTFile;
    using GalroRo;
    using SylaTec;
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class PageAnimationItem : EventTrigger
    {
        /// <summary>
        /// Child "RightContainer", kept in proportion by a UIRatioFix set to the height fix type in
        /// Awake.
        /// </summary>
        private RectTransform transRightContainer;
        private Transform transBGNormal;
        private Transform transBGHover;
        private Transform transBGPress;
        private RawImage imageCover;
        private Transform transPageAni;
        /// <summary>
        /// "Background" holds the three state backgrounds and the "PageAni" cover; Awake hides it
        /// and OnEnable shows it again.
        /// </summary>
        private Transform transBackground;
        // 文件路径
        private string imagePath = "/DefaltImage.png";

        /// <summary>
        /// Slot data rebuilt by RefreshState; UpdateCover does nothing while it is null.
        /// </summary>
        public PageAniData _data = null;

        public PageAniData SetData
        {
            get { return _data; }
            set { _data = value; }
        }

        private string normalCoversPath = "/Config/PageAnimation/Ani_Item_endNormal.png";//正常状态
        private string hoverCoversPath = "/Config/PageAnimation/Ani_Item_endpass.png"; //hover状态
        private string pressCoversPath = "/Config/PageAnimation/Ani_Item_endPressed.png"; //Press状态

        /// <summary>
        /// Chooses which slot this item shows: true for the beginning animation, false for the
        /// ending one. RefreshState reads it to pick an animation, and UpdateCover overwrites it
        /// from the data's own IsHead flag.
        /// </summary>
        private bool isHead = false;

        public bool IsHead
        {
            get
            {                
                return isHead;
            }
            set
            {
                isHead = value;
            }
        }

        /// <summary>
        /// File animation found by the last RefreshState, or null if none matched. It is compared
        /// by reference with the manager's current animation to decide whether the normal
        /// background is lit.
        /// </summary>
        private PageAnimation pageAnimation = null;

        void Awake()
        {
            this.gameObject.AddComponent<UIRatioFix>();

            this.transRightContainer = this.transform.Find("RightContainer") as RectTransform;

            UIRatioFix ratioFix = this.transRightContainer.gameObject.AddComponent<UIRatioFix>();
            ratioFix.SetFixType(UIRatioFixType.Height);

            this.transBackground = this.transRightContainer.Find("Background");
            // Unity runs OnEnable right after Awake on an active object, which turns this back on.
            this.transBackground.gameObject.SetActive(false);

            this.transBGNormal = this.transBackground.Find("Normal");
            this.transBGHover = this.transBackground.Find("Hover");
            this.transBGPress = this.transBackground.Find("Press");

            transPageAni = this.transBackground.Find("PageAni");
            imageCover = this.transPageAni.GetComponent<RawImage>();

            // This runs before the subscriptions below, so the first state comes from whatever
            // manager and file are current at load. Start refreshes again later.
            RefreshState();

            // Every handler subscribed here is removed in OnDestroy, so the singletons stop
            // calling the item once it is destroyed.
            PageAnimationManager.Instance.OnCurrentPageAnimationChanged += Instance_OnCurrentPageAnimationChanged;

            PageAnimationManager.Instance.OnUsePageAnimationChanged += Instance_OnUsePageAnimationChanged;
            FileManager.Instance.OnFileSwitchCompeleted += Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAnimationAdded += Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved += Instance_OnPageAnimationRemoved;
            FileManager.Instance.OnPageAnimationChanged += Instance_OnPageAnimationChanged;
        }

        private void OnDestroy()
        {
            PageAnimationManager.Instance.OnUsePageAnimationChanged -= Instance_OnUsePageAnimationChanged;
            FileManager.Instance.OnFileSwitchCompeleted -= Instance_OnFileSwitchCompeleted;
            FileManager.Instance.OnPageAnimationAdded -= Instance_OnPageAnimationAdded;
            FileManager.Instance.OnPageAnimationRemoved -= Instance_OnPageAnimationRemoved;
            FileManager.Instance.OnPageAnimationChanged -= Instance_OnPageAnimationChanged;

            PageAnimationManager.Instance.OnCurrentPageAnimationChanged -= Instance_OnCurrentPageAnimationChanged;
        }

        void Start()
        {
            RefreshState();
        }

        private void OnEnable()
        {
            // Re-shows the cover and background that Awake hid, each time the item becomes active.
            this.transPageAni.gameObject.SetActive(true);
            this.transBackground.gameObject.SetActive(true);
        }

        /// <summary>
        /// Loads the data's cover texture, or the default image when Cover is null. It then saves
        /// the data back into the current file as its begin or end page animation, depending on
        /// IsHead, and finally asks AssetUnloadHelper to release unused assets.
        /// </summary>
        public void UpdateCover()
        {
            if (this._data != null)
            {
                if (this._data.Cover != null)
                {
                    Texture2D imagecover = ImageLoader.Instance.LoadTexture2D(_data.Cover);
                    imageCover.texture = imagecover;
                }
                else
                {
                    string sPageAnimationImagePath = Application.streamingAssetsPath + "/Config/PageAnimation/DefaultResources" + imagePath;
                    Texture2D imagecover = ImageLoader.Instance.LoadTexture2D(sPageAnimationImagePath);
                    imageCover.texture = imagecover;
                }

                IsHead = _data.IsHead;

                // DataToSave turns the UI data back into the file's form, the reverse of the
                // SaveToData call in RefreshState.
                var pageAni = PageAnimationManager.Instance.DataToSave(_data);
                if (IsHead)
                {
                    FileManager.Instance.ChangeBeginPageAnimationData(FileManager.Instance.CurrentFile, pageAni);
                }
                else
                {
                    FileManager.Instance.ChangeEndPageAnimationData(FileManager.Instance.CurrentFile, pageAni);
                }
                AssetUnloadHelper.UnloadUnusedAssets();
            }
        }

        private void Instance_OnCurrentPageAnimationChanged(object sender, EventArgs e)
        {
            RefreshState();

            // Lit only when this item's animation is the one selected in the manager. A null
            // animation never counts as selected, even if the manager's current one is also null.
            if (this.pageAnimation != null && this.pageAnimation == PageAnimationManager.Instance.CurrentPageAnimation)
            {
                transBGNormal.gameObject.SetActive(true);
            }
            else
            {
                transBGNormal.gameObject.SetActive(false);
            }
        }

        private void Instance_OnUsePageAnimationChanged(object sender, EventArgs e)
        {
            RefreshState();
        }

        private void Instance_OnFileSwitchCompeleted(object sender, FileSwitchEventArgs e)
        {
            RefreshState();
        }

        private void Instance_OnPageAnimationRemoved(object sender, PageAnimationRemoveEventArgs e)
        {
            // Changes to files other than the open one leave this item as it is.
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshState();
            }
        }

        private void Instance_OnPageAnimationAdded(object sender, PageAnimationAddEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshState();
            }
        }

        private void Instance_OnPageAnimationChanged(object sender, PageAnimationChangedEventArgs e)
        {
            if (e.File == FileManager.Instance.CurrentFile)
            {
                RefreshState();
            }
        }

        private void RefreshState()
        {
            // With animation turned off, no open file, or a file without animations, the item is
            // hidden.
            if (PageAnimationManager.Instance.IsUsePageAnimation && FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.PageAnimationCount > 0)
            {
                if (IsHead)
                {
                    bool has = false;
                    PageAnimation pa = null;

                    // There is no break, so the last matching animation wins. For example, with
                    // [head A, end B, head C] the head item takes C and the end item takes B.
                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                    {

                        var pageAni = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (pageAni != null)
                        {
                            if (pageAni.isHead)
                            {
                                pa = pageAni;
                                has = true;
                            }
                        }
                    }
                    this.pageAnimation = pa;
                    // May pass null when nothing matched. The result still goes through
                    // UpdateCover, which does nothing if the converted data is null.
                    this.SetData = PageAnimationManager.Instance.SaveToData(pa);

                    this.UpdateCover();

                    // Active only if a matching animation exists. Hiding the object does not
                    // unsubscribe it, so later events can show it again.
                    this.gameObject.SetActive(has);

                }
                else
                {

                    bool has = false;
                    PageAnimation pa = null;

                    for (int i = 0; i < FileManager.Instance.CurrentFile.PageAnimationCount; i++)
                    {

                        var pageAni = FileManager.Instance.CurrentFile.GetPageAnimation(i);
                        if (pageAni != null)
                        {
                            // The end slot takes any animation not flagged as head.
                            if (!pageAni.isHead)
                            {
                                pa = pageAni;
                                has = true;
                            }
                        }
                    }
                    this.pageAnimation = pa;
                    this.SetData = PageAnimationManager.Instance.SaveToData(pa);
                    this.UpdateCover();

                    this.gameObject.SetActive(has);
                }
            }
            else
            {
                this.gameObject.SetActive(false);
            }

        }

        //当鼠标进入
        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            // Hover replaces both other backgrounds so that only one state is visible.
            transBGPress.gameObject.SetActive(false);
            transBGNormal.gameObject.SetActive(false);
            transBGHover.gameObject.SetActive(true);

        }

        //当鼠标移除
        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);


            transBGPress.gameObject.SetActive(false);
            transBGHover.gameObject.SetActive(false);
            // On leaving, the item falls back to the normal background only if it is still the
            // selected animation; otherwise no background is shown.
            if (this.pageAnimation != null && this.pageAnimation == PageAnimationManager.Instance.CurrentPageAnimation)
            {
                transBGNormal.gameObject.SetActive(true);
            }
            else
            {
                transBGNormal.gameObject.SetActive(false);
            }
        }

        //当按下
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            transBGPress.gameObject.SetActive(true);
            transBGNormal.gameObject.SetActive(false);
            transBGHover.gameObject.SetActive(false);

            // 选中；设置当前动画
            PageAnimationManager.Instance.SetCurrentPageAnimation(this.pageAnimation);
        }
    }
}
