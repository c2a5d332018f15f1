/*
 * Drives an image preview dialog for one microblog's attached images. Init must run after uiPanel
 * is assigned; it finds the close, previous, next and preview-image children and wires their
 * clicks. Callers set CurMicroblog and CurIndex. The previous and next buttons then step the
 * index, ask the image item at that index to fetch its preview texture, and update which arrows
 * can be clicked. SetImgTex sizes the preview image to the texture's pixel dimensions, and
 * ResetScale sets its scale back to one.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace EvvoTix.MicroBlog
{
    /// <summary>
    /// 微博配图预览器
    /// </summary>
    public class UIDlgMbPreviewImgPanel
    {
        private Button _btnClose;
        private RawImage _rawImg;
        private RectTransform _rectTrs;
        private UIImgLoading _imgLoading;
        /// <summary>
        /// The UIImgLoading component on uiPanel, available once Init has run; it is null if the
        /// panel has none.
        /// </summary>
        public UIImgLoading ImgLoading
        {
            get { return _imgLoading; }
        }
        private Button _btnPrev;
        private Button _btnNext;
        private Button _btnBlank;
        /// <summary>
        /// Root of the dialog. It must be assigned before Init, which dereferences it without a
        /// check.
        /// </summary>
        public RectTransform uiPanel;
        // * 是否已经激活显示过
        public bool IsOnShow;
        /// <summary>
        /// Index into CurMicroblog.ImgListComp. The setter does no range check, so the caller must
        /// keep the value inside the list.
        /// </summary>
        private int _curIndex;
        public int CurIndex
        {
            get{return _curIndex;}
            set{_curIndex = value;}
        }

        private UIMicroblogItem _curMicroblog;
        public UIMicroblogItem CurMicroblog
        {
            get { return _curMicroblog; }
            set { _curMicroblog = value; }
        }

        #region -------InitPanel-------
        public bool Init()
        {
            _btnClose = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnClose");
            if (_btnClose != null)
            {
                _btnClose.onClick.AddListener(OnBtnCloseClick);
            }
            // The root's own Button, if it has one, works as a click on the empty area and closes
            // the dialog.
            _btnBlank = uiPanel.GetComponent<Button>();
            if (_btnBlank != null)
            {
                _btnBlank.onClick.AddListener(OnBtnBlankClick);
            }
            _btnPrev = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnPrev");
            if (_btnPrev != null)
            {
                _btnPrev.onClick.AddListener(OnBtnPrevClick);
            }
            _btnNext = UIUtility.FindDeepChildComp<Button>(uiPanel.gameObject, "BtnNext");
            if (_btnNext != null)
            {
                _btnNext.onClick.AddListener(OnBtnNextClick);
            }
            _rawImg = UIUtility.FindDeepChildComp<RawImage>(uiPanel.gameObject, "PreviewImage");
            // Unlike the buttons, PreviewImage is required: its result is used without a null
            // check.
            _rectTrs = _rawImg.GetComponent<RectTransform>();
            _imgLoading = uiPanel.GetComponent<UIImgLoading>();
            AddListener();
            return true;
        }
        protected void OnDestroy()
        {
            RemoveListener();
        }
        #endregion
        #region --- EventDeal ---
        public void ShowDialog()
        {
            uiPanel.gameObject.SetActive(true);
        }
        public void CloseDialog()
        {
            uiPanel.gameObject.SetActive(false);
        }
        private void AddListener()
        {
        }
        private void RemoveListener()
        {
        }
        private void OnEnterEdit()
        {
            CloseDialog();
        }
        private void OnBtnCloseClick()
        {
            CloseDialog();
        }
        /// <summary>
        /// 设置图片纹理
        /// </summary>
        public void SetImgTex(Texture tex)
        {
            if (_rawImg != null)
            {
                _rawImg.texture = tex;
                // 调整图片自身宽高，以取得图片最佳查看比例
                if (_rectTrs != null)
                {
                    // The image takes the texture's pixel size, for example a 1024x768 texture
                    // gives sizeDelta (1024, 768).
                    _rectTrs.sizeDelta = new Vector2(tex.width, tex.height);
                }
            }
        }
        /// <summary>
        /// 重置缩放
        /// </summary>
        public void ResetScale()
        {
            if (_rectTrs != null)
            {
                _rectTrs.localScale = Vector3.one;
            }
        }
        private void OnBtnBlankClick()
        {
            CloseDialog();
        }
        private void OnBtnPrevClick()
        {
            // Both arrows change the index without a bounds check; the ends are guarded only
            // because RefreshUI disables the matching arrow.
            _curIndex--;
            PreviewImg();
            RefreshUI();
        }
        private void OnBtnNextClick()
        {
            _curIndex++;
            PreviewImg();
            RefreshUI();
        }
        private void PreviewImg()
        {
            if (_curMicroblog != null && _curMicroblog.ImgListComp != null)
            {
                // Indexing the list directly means the list must hold an item at the current
                // index.
                UIMicroblogImageItem imgCom = _curMicroblog.ImgListComp[_curIndex];
                if (imgCom != null)
                {
                    imgCom.GetPreviewTex();
                }
            }
        }
        public void RefreshUI()
        {
            if (_curMicroblog != null && _curMicroblog.ImgListComp != null)
            {
                int cnt = _curMicroblog.ImgListComp.Count;
                // Example with 3 images: index 0 disables previous, and index 2 disables next.
                // With a single image both arrows are disabled.
                if (_curIndex == 0)
                {
                    _btnPrev.interactable = false;
                }
                else
                {
                    _btnPrev.interactable = true;
                }
                if (_curIndex == cnt - 1)
                {
                    _btnNext.interactable = false;
                }
                else
                {
                    _btnNext.interactable = true;
                }
            }
        }
        #endregion
    }
}
