/*
 * Handles touch input while a presentation plays. A tap slides a top bar showing the page index
 * and an exit button in or out. Left and right swipes change pages, a double tap switches zoom
 * between 1 and 1.5, pinch-in shrinks the page down to 0.5 and pinch-out grows it up to 1.5.
 * OnEnter hides the bar and subscribes to gesture, page-switch and play-over events, then
 * registers for the back action. OnExit reverses all of this and kills any running bar tween.
 * Fingers used in a pinch are remembered, so a swipe that ends while they are still down does not
 * also turn the page.
 */
using HedgehogTeam.EasyTouch;
using GalroRo;
using SylaTec;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UIManager = ValsaRo.BaseUIManager;


namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgplaystate.ab")]
    class DlgPlayState : DlgBase, IReturn
    {
        /// <summary>
        /// Duration of the bar slide, in seconds.
        /// </summary>
        private const float TopBarMoveTime = 0.5f;

        /// <summary>
        /// Anchored position one bar-height above where the bar is laid out. The shown position is
        /// this y minus the bar height.
        /// </summary>
        private Vector2 _topHidePosition = Vector2.zero;
        private RectTransform _topRT;
        private Text _txtIndex;
        /// <summary>
        /// Non-null only while a slide is running. Each slide's OnComplete resets it to null.
        /// </summary>
        Tween _topBarTween = null;
        /// <summary>
        /// Flips as soon as a slide starts, not when it finishes.
        /// </summary>
        bool _isShowTopBar = false;

        bool _toggleDoubleTap = false;
        /// <summary>
        /// Finger ids seen during the latest pinch. OnSwipeEnd checks them to tell a pinch from a
        /// swipe.
        /// </summary>
        List<int> _pinchFingers = new List<int>();

        protected override void OnEnter()
        {
            base.OnEnter();

            _topRT = transform.Find("Top") as RectTransform;
            _txtIndex = _topRT.Find("Text").GetComponent<Text>();
            
            var _btnExit = _topRT.Find("BtnExit").GetComponent<Button>();
            _btnExit.onClick.AddListener(OnExitPlayState);

            // Example: a bar laid out at y=0 with height 100 is hidden at y=100, and showing
            // slides it back to 100-100 = 0.
            _topHidePosition = _topRT.anchoredPosition + new Vector2(0, _topRT.rect.height);
            _topRT.anchoredPosition = _topHidePosition;
            _topRT.gameObject.SetActive(false);

            AddListener();
            RegisterReturn();
        }

        protected override void OnExit()
        {
            base.OnExit();
            RemoveListener();

            // Kill(false) stops the tween without completing it, so its OnComplete callback does
            // not run after the dialog has exited.
            _topBarTween?.Kill(false);

            UnregisterReturn();
        }

        void AddListener()
        {
            EasyTouch.On_SimpleTap += OnSaimpleTap;
            EasyTouch.On_SwipeStart += OnSwipeStart;
            EasyTouch.On_SwipeEnd += OnSwipeEnd;
            EasyTouch.On_DoubleTap += OnDoubleTap;
            EasyTouch.On_PinchIn += OnPinchIn;
            EasyTouch.On_PinchOut += OnPinchOut;
            FileManager.Instance.OnSwitchPage += OnSwitchPage;
            PlayControl.Instance.onPlayOver += OnPlayStateEnd; 
        }

        void RemoveListener()
        {
            EasyTouch.On_SimpleTap -= OnSaimpleTap;
            EasyTouch.On_SwipeStart -= OnSwipeStart;
            EasyTouch.On_SwipeEnd -= OnSwipeEnd;
            EasyTouch.On_DoubleTap -= OnDoubleTap;
            EasyTouch.On_PinchIn -= OnPinchIn;
            EasyTouch.On_PinchOut -= OnPinchOut;
            FileManager.Instance.OnSwitchPage -= OnSwitchPage;
            PlayControl.Instance.onPlayOver -= OnPlayStateEnd;
        }

        void OnSwitchPage(object sender, PageSwitchEventArgs e)
        {
            RefreshPageIndexTip();
        }

        void OnExitPlayState()
        {
            UIManager.Instance.Close(this);
            PPTStateManager.Instance.Transite(FSMStateEnum.Edit);
        }

        void OnToggleTopBar()
        {
            // Toggles are ignored while a slide is playing, so rapid taps cannot start overlapping
            // tweens.
            if (_topBarTween != null && _topBarTween.IsPlaying())
                return;

            if (_isShowTopBar)
            {
                // On hide, the bar is deactivated only once the slide-out finishes.
                _topBarTween = _topRT.DOAnchorPosY(_topHidePosition.y, TopBarMoveTime).OnComplete(()=> {
                    _topBarTween = null;
                    _topRT.gameObject.SetActive(false);
                });

                _isShowTopBar = false;
            }
            else
            {
                // The bar is activated and its text refreshed before sliding in, so it shows the
                // current page while it moves.
                _topRT.gameObject.SetActive(true);
                RefreshPageIndexTip();
                _topBarTween = _topRT.DOAnchorPosY(_topHidePosition.y - _topRT.rect.height, TopBarMoveTime).OnComplete(() => {
                    _topBarTween = null;
                });

                _isShowTopBar = true;
            }
        }

        void RefreshPageIndexTip()
        {
            // The page index is zero-based. For example, index 2 of 10 pages shows 3/10.
            _txtIndex.text = $"{FileManager.Instance.CurrentFile.CurrentPageIndex + 1}/{FileManager.Instance.CurrentFile.PageCount}";
        }

        /// <summary>
        /// Returns true if any object under the pointer is on the UI layer. Taps and double taps on
        /// UI elements such as the exit button then do not also toggle the bar or the zoom.
        /// </summary>
        bool MouseHoverUI()
        {
            var uiHovers = PriviZo.FlyingText3D.FlyingText3DInput.GetPointerOverUIObject();
            var uiLayer = LayerId.UI;
            for (int i = 0; i < uiHovers.Count; i++)
            {
                if (uiHovers[i].gameObject.layer== uiLayer)
                {
                    return true;
                }
            }
            return false;
        }

        void OnPlayStateEnd()
        {
            // Play ending closes this dialog before opening the end-of-play dialog.
            UIManager.Instance.Close(this);
            UIManager.Instance.Open<DlgPlayStateEnd>();
        }

        void OnSaimpleTap(Gesture gesture)
        {
            if (!MouseHoverUI())
            {
                OnToggleTopBar();
            }
        }

        void OnSwipeStart(Gesture gesture)
        {
            // Clears the record at the start of each swipe, so only a pinch during this swipe can
            // block the page change.
            _pinchFingers.Clear();
        }

        void OnSwipeEnd(Gesture gesture)
        {
            // If any finger still touching was part of the pinch, the gesture is treated as a
            // pinch and no page change happens.
            var touches = Input.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                if (_pinchFingers.Contains(touches[i].fingerId))
                {
                    return;
                }
            }

            // A left swipe goes to the next page and a right swipe goes to the previous one.
            if (gesture.swipe == EasyTouch.SwipeDirection.Left)
            {
                PlayControl.Instance.SwitchNextPage();
            }
            else  if (gesture.swipe == EasyTouch.SwipeDirection.Right)
            {
                PlayControl.Instance.SwitchLastPage();
            }
        }

        void OnDoubleTap(Gesture gesture)
        {
            if (!MouseHoverUI())
            {
                _toggleDoubleTap = !_toggleDoubleTap;
                // Sets an absolute scale, replacing whatever scale pinching left.
                PageScaleController.Instance.SetPageScale(_toggleDoubleTap ? 1.5f : 1f);
            } 
        }

        void OnPinchIn(Gesture gesture)
        {
            RecordTouchsFinger();

            if (!MouseHoverUI())
            {
                // Scale shrinks by deltaPinch*0.05*deltaTime with a floor of 0.5. For example, at
                // scale 1 with a delta of 20 and a frame time of 0.02, the new scale is 0.98.
                float realDelta = PageScaleController.Instance.CurrentPageScale - gesture.deltaPinch * 0.05f * Time.deltaTime;
                if (realDelta < 0.5f)
                {
                    realDelta = 0.5f;
                }
                PageScaleController.Instance.SetPageScale(realDelta);
            }
        }

        void OnPinchOut(Gesture gesture)
        {
            RecordTouchsFinger();

            if (!MouseHoverUI())
            {
                // Scale grows by the same formula, capped at 1.5, which matches the double-tap
                // zoom level.
                float realDelt = PageScaleController.Instance.CurrentPageScale + gesture.deltaPinch * 0.05f * Time.deltaTime;
                if (realDelt> 1.5f)
                {
                    realDelt = 1.5f;
                }
                PageScaleController.Instance.SetPageScale(realDelt);
            }
        }

        void RecordTouchsFinger()
        {
            var touches = Input.touches;
            // Replaces the record with every finger currently touching.
            _pinchFingers.Clear();
            for (int i = 0; i < touches.Length; i++)
            {
                _pinchFingers.Add(touches[i].fingerId);
            }
        }

        public void RegisterReturn()
        {
            // Registering again moves this dialog to the top of the back-action stack.
            ResponseReturn.Register(this);
        }

        public void UnregisterReturn()
        {
            ResponseReturn.Unregister(this);
        }

        public void OnReturn()
        {
            // The first back press shows the bar. A back press while the bar is marked shown
            // leaves play mode and returns to edit.
            if (_isShowTopBar)
            {
                OnExitPlayState();
            }
            else
            {
                OnToggleTopBar();
            }
        }
    }
}
