/*
 * Shows a paged grid of emoji icons and inserts the clicked emoji's name into the focused 3D text
 * input. OnEnter clones a hidden icon template into a pool of 40 icons. ShowExportPanel places the
 * dialog above an anchor rect, and ShowDialog loads the shared emoji texture into every icon and
 * opens page 0. Each page fills the pool from EmojiProxy by index, cropping the shared texture
 * through uvRect and storing the emoji name as the icon's object name, which OnClickEmoji later
 * reads.
 */
using PriviZo.FlyingText3D;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MultiLanguage;
using SylaTec;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgemoji.ab")]
    public class DlgEmoji : DlgBase
    {
        //a page show how many icons
        private const int PageItemsCount = 40;

        /// <summary>
        /// Zero-based index of the page shown; only ShowPage changes it, and only to an in-range
        /// page.
        /// </summary>
        private int _currentPage = 0;

        private Button _btnPrevPage;
        private Button _btnNextPage;

        /// <summary>
        /// Pool of reused icons, created once in OnEnter; page changes only update them.
        /// </summary>
        private List<RawImage> _icons = new List<RawImage>();

        protected override void OnEnter()
        {
            base.OnEnter();

            IsAutoClose = true;

            // Cached here for ShowExportPanel, which relies on OnEnter having run.
            mrTf = GetComponent<RectTransform>();

            _btnPrevPage = transform.FindDeepChildComponent<Button>("BtnPrev", true);
            _btnNextPage = transform.FindDeepChildComponent<Button>("BtnNext", true);

            _btnPrevPage.onClick.AddListener(OnPrevPage);
            _btnNextPage.onClick.AddListener(OnNextPage);
            
            //复制pngprefab
            Transform iconPrefab = transform.FindDeepChild("IconPrefab", true);
            if (iconPrefab != null)
            {
                GameObject iconGo = iconPrefab.gameObject;
                for (int i = 0; i < PageItemsCount; i++)
                {
                    // Each clone is captured by its own closure, so a click reports the icon that
                    // was clicked.
                    GameObject emojiItemObj = GameObject.Instantiate(iconGo);
                    emojiItemObj.transform.SetParent(iconPrefab.parent, false);
                    _icons.Add(emojiItemObj.GetComponent<RawImage>());

                    Button btn = emojiItemObj.GetComponent<Button>();
                    btn.onClick.AddListener(()=> { OnClickEmoji(emojiItemObj); } );
                }

                // The template itself is hidden, so only the clones show.
                SetActive(iconGo, false);
            }
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        static GameObject parentObj;
        private RectTransform mrTf;
        public void ShowExportPanel(RectTransform anchorRectTrans)
        {
            var corners = new Vector3[4];
            anchorRectTrans.GetWorldCorners(corners);
            // corners[1] is the anchor's top-left corner, converted from world space to screen
            // pixels.
            var betmLeftPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, corners[1]);
            Vector2 anchoredPosition = (Vector2)betmLeftPoint;

            // Raises the dialog by its own height so it sits above the anchor.
            anchoredPosition.y += mrTf.sizeDelta.y;

            if (anchoredPosition.y > Screen.height) {
                // Clamps the top to the screen: y 1200 on a 1080-high screen becomes 1080.
                anchoredPosition.y -= anchoredPosition.y - Screen.height;
            }
            mrTf.anchoredPosition = anchoredPosition;
            ShowDialog();
        }
        public void ShowDialog()
        {
            // All icons share one texture; each shows its own emoji through the uvRect set in
            // ShowPage.
            Texture2D emojiTexture = Text3DSetting.GetEmojiTexture();
            for (int i = 0; i < _icons.Count; i++)
            {
                _icons[i].texture = emojiTexture;
            }
            ShowPage(0);
        }

        public void CloseDialog()
        {
            for (int i = 0; i < _icons.Count; i++)
            {
                // Drops the texture references; the pool itself is kept.
                _icons[i].texture = null;
            }
        }

        private void OnPrevPage()
        {
            ShowPage(_currentPage - 1);
        }

        private void OnNextPage()
        {
            ShowPage(_currentPage + 1);
        }

        private void ShowPage(int pageIndex)
        {
            // Page count is the emoji count divided by 40, rounded up: 95 emojis give 2 full pages
            // plus 1 partial page, so 3.
            int pageNum = EmojiProxy.EmojiCount() / PageItemsCount;
            if (EmojiProxy.EmojiCount() % PageItemsCount > 0)
            {
                ++pageNum;
            }

            // Out-of-range indexes, and every index when there are no emojis, are ignored, so prev
            // and next cannot step past the ends.
            if (pageIndex >= 0 && pageIndex < pageNum)
            {
                _currentPage = pageIndex;

                _btnPrevPage.interactable = (pageIndex <= 0) ? false : true;
                _btnNextPage.interactable = (pageIndex + 1 >= pageNum) ? false : true;

                int nEnd = (pageIndex + 1) * PageItemsCount;

                // iter walks the global emoji indexes of this page while count walks the pool: on
                // page 2 with 95 emojis, indexes 80 to 119 map to icons 0 to 39.
                for (int iter = pageIndex * PageItemsCount, count = 0; iter < nEnd; ++iter, ++count)
                {
                    string name;
                    Rect uvRect;
                    if (EmojiProxy.GetEmojiByIndex(iter, out name, out uvRect))
                    {
                        _icons[count].gameObject.name = name;
                        _icons[count].uvRect = uvRect;
                        SetActive(_icons[count], true);
                    }
                    else
                    {
                        // Indexes with no emoji entry (95 to 119 in that example) have their icons
                        // hidden.
                        SetActive(_icons[count], false);
                    }
                }
            }
        }

        private void OnClickEmoji(GameObject obj)
        {
            if (obj != null)
            { 
                if (Text3DInputUtility.Instance.isFocus)
                {
                    // The text appended is the object name set in ShowPage.
                    Text3DInputUtility.Instance.input.Append(obj.gameObject.name);
                }
                else
                {
                    DlgToast.ShowToast("请先编辑3D文本");
                }
            }
        }

        /// <summary>
        /// Returns true only when the active state actually changed; a null argument is ignored.
        /// </summary>
        static bool SetActive(Component com, bool active = true)
        {
            if (com != null && com.gameObject.activeSelf != active)
            {
                com.gameObject.SetActive(active);
                return true;
            }
            return false;
        }

        static bool SetActive(UnityEngine.GameObject g, bool active = true)
        {
            if ((g != null) && (g.activeSelf != active))
            {
                g.SetActive(active);
                return true;
            }
            return false;
        }

    }
}
