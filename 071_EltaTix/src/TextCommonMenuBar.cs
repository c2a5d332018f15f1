/*
 * A horizontally scrolling menu bar that widens its viewport as HoriAdapt menus are collected and,
 * one frame later, sizes the content to their summed default widths and moves the menus into it.
 * Left and right arrow buttons appear when content is hidden by at least a button width on that
 * side. Showing an arrow shrinks the viewport by one button width, and hiding it gives that width
 * back. Arrow clicks send a synthetic scroll to the ScrollRect, and wheel scrolls arrive through
 * IScrollHandler. OnInitialise must run first, since the other methods depend on the fields it
 * caches.
 */
using EltaTix.UI.ScreenAdapt;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace EltaTix
{
    /// <summary>
    /// 自适应菜单
    /// </summary>
    [RequireComponent(typeof(HorizontalLayoutGroup))]
    public sealed class TextCommonMenuBar : MenuBarBase, IScrollHandler
    {
        public RectTransform Content
        {
            get
            {
                // The ?? test is the plain reference check, not Unity's destroyed-object check, so
                // a cached RectTransform is returned even after it is destroyed. Without a
                // ScrollRect this throws on .content.
                return _content ?? (_content = transform.GetComponent<ScrollRect>().content);
            }
        }

        public RectTransform ViewPort
        {
            get
            {
                return _viewPort ?? (_viewPort = transform.GetComponent<ScrollRect>().viewport);
            }
        }

        public List<HoriAdapt> MenuLists
        {
            get { return _menuLists; }
        }

        public GameObject LeftBtn
        {
            // Throws if read before OnInitialise has found the button.
            get { return _leftBtn.gameObject; }
        }

        public GameObject RightBtn
        {
            get { return _rightBtn.gameObject; }
        }

        public float BtnWidth
        {
            get { return _btnWidth; }
        }

        private RectTransform _content = null;
        private RectTransform _viewPort = null;
        private Scrollbar _horiScroll = null;
        private ScrollRect _scrollRect = null;

        /// <summary>
        /// 菜单列表
        /// </summary>
        private List<HoriAdapt> _menuLists = new List<HoriAdapt>();

        /// <summary>
        /// 向右移动按钮
        /// </summary>
        private Button _leftBtn;

        /// <summary>
        /// 向左移动按钮
        /// </summary>
        private Button _rightBtn;

        /// <summary>
        /// 按钮宽度
        /// </summary>
        private float _btnWidth;

        /// <summary>
        /// 默认宽度
        /// </summary>
        private float _defaultWidth = 0;

        protected override void OnInitialise()
        {
            base.OnInitialise();

            // Without a ScrollRect, nothing below is cached, and the null-guarded methods then do
            // nothing.
            if (transform.GetComponent<ScrollRect>() == null)
                return;
            _scrollRect = transform.GetComponent<ScrollRect>();
            _content = _scrollRect.content;
            _viewPort = _scrollRect.viewport;
            _horiScroll = _scrollRect.horizontalScrollbar;

            //初始化按钮
            _leftBtn = transform.Find("Left").GetComponent<Button>();
            _leftBtn.onClick.AddListener(MoveLeft);
            // Both arrows start hidden; OnScrollShowButton reveals them once the content
            // overflows.
            _leftBtn.gameObject.SetActive(false);
            _rightBtn = transform.Find("Right").GetComponent<Button>();
            _rightBtn.onClick.AddListener(MoveRight);
            _rightBtn.gameObject.SetActive(false);
            // The right button's preferred width is used for both arrows, both as the overflow
            // threshold and as the viewport adjustment.
            _btnWidth = _rightBtn.GetComponent<LayoutElement>().preferredWidth;

        }

        public void ShrinkViewProt(float temp)
        {
            if (_viewPort != null)
            {
                // Changes only the viewport width; arrow visibility is not updated here.
                _viewPort.sizeDelta -= new Vector2(temp, 0);
            }
        }

        public void ExpandViewProt(float temp)
        {
            if (_viewPort != null)
            {
                _viewPort.sizeDelta += new Vector2(temp, 0);
            }
        }

        //解决逻辑上相悖的问题 一般来说viewport的宽度只会慢慢变小
        public void ShowOrHideRightBtn(bool isShow)
        {
            // Toggles only on a real change and, unlike OnScrollShowButton, leaves the viewport
            // width alone.
            if (_rightBtn != null && _rightBtn.gameObject.activeSelf != isShow)
            {
                _rightBtn.gameObject.SetActive(isShow);
            }
        }

        public void ShowOrHideLeftBtn(bool isShow)
        {
            if (_leftBtn != null && _leftBtn.gameObject.activeSelf != isShow)
            {
                _leftBtn.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// 收集菜单组件
        /// </summary>
        /// <param name="hor"></param>
        public void CollectMenuBar(HoriAdapt hor)
        {
            if (hor != null && _viewPort != null)
            {
                // Each menu's default width is added both to the running total and to the
                // viewport. Menus of 100, 80 and 120 give a total of 300 and a viewport 300 wider.
                // Every call starts its own end-of-frame resize.
                _defaultWidth += hor.DefaultWidth;
                _viewPort.sizeDelta = _viewPort.sizeDelta + new Vector2(hor.DefaultWidth, 0);
                _menuLists.Add(hor);
                StartCoroutine(WaitSetContentSizeDelta ());
            }
        }

        private void OnScrollShowButton()
        {
            if (_content != null && _viewPort != null && _rightBtn!=null && _leftBtn!=null)
            {
                //总长度
                var totalLong = _content.rect.width - _viewPort.rect.width;
                //视图超出长度
                var viewportLong = -(float)Math.Round(_content.anchoredPosition.x, 2, MidpointRounding.AwayFromZero);
                //右侧余留长度
                var rightLong = totalLong - viewportLong;

                // Content 500 wide in a 300 viewport gives 200 in total. At x = -50 that is 50
                // hidden on the left and 150 on the right. With a 40 button, both arrows show and
                // the viewport loses 80. Each arrow changes the width only on a visibility change,
                // so it is never subtracted twice.
                if (viewportLong >= _btnWidth)
                {
                    if (!_leftBtn.gameObject.activeSelf)
                    {
                        _leftBtn.gameObject.SetActive(true);
                        _viewPort.sizeDelta -= new Vector2(_btnWidth, 0);
                    }
                }
                else
                {
                    if (_leftBtn.gameObject.activeSelf)
                    {
                        _leftBtn.gameObject.SetActive(false);
                        _viewPort.sizeDelta += new Vector2(_btnWidth, 0);
                    }
                }

                if (rightLong >= _btnWidth)
                {
                    if (!_rightBtn.gameObject.activeSelf)
                    {
                        _rightBtn.gameObject.SetActive(true);
                        _viewPort.sizeDelta -= new Vector2(_btnWidth, 0);
                    }
                }
                else
                {
                    if (_rightBtn.gameObject.activeSelf)
                    {
                        _rightBtn.gameObject.SetActive(false);
                        _viewPort.sizeDelta += new Vector2(_btnWidth, 0);
                    }
                }
            }
        }

        private void MoveRight()
        {
            if (_scrollRect != null)
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);

                // ScrollRect.OnScroll moves the content by scrollDelta times its scroll
                // sensitivity, so -1 moves it left and reveals the right side. The call bypasses
                // this component's OnScroll, so the arrows are refreshed by hand next.
                eventData.scrollDelta = new Vector2(-1, 0);
                _scrollRect.OnScroll(eventData);

                OnScrollShowButton();
            }
        }

        private void MoveLeft()
        {
            if (_scrollRect != null)
            {
                PointerEventData eventData = new PointerEventData(EventSystem.current);

                // A +1 delta moves the content right, revealing the left side.
                eventData.scrollDelta = new Vector2(1, 0);
                _scrollRect.OnScroll(eventData);

                OnScrollShowButton();
            }
        }

        private IEnumerator WaitSetContentSizeDelta()
        {
            //等待一帧
            yield return new WaitForEndOfFrame();
            // Runs after the frame's layout. Content first takes the viewport size, and then its
            // width is forced to the summed default widths while keeping the viewport height.
            _content.sizeDelta = _viewPort.sizeDelta;
            
            //在可移动的临界状态时
            if(_content.sizeDelta.x!=_defaultWidth)
            {
                _content.sizeDelta = new Vector2(_defaultWidth, _viewPort.sizeDelta.y);
            }
            for (int i = 0; i < _menuLists.Count; i++)
            {
                // Every collected menu is reparented on each run, keeping local values rather than
                // world position, so already-moved menus are set again.
                _menuLists[i].transform.SetParent(Content,false);
            }
            
        }

        public void OnScroll(PointerEventData eventData)
        {
            // Only refreshes the arrows; this handler does not move the content itself.
            OnScrollShowButton();
        }
    }
}
