/*
 * Keeps the editing canvas rectangle fitted inside the application window and moves the canvas
 * view component onto transition-effect cameras. Initialize reads the window size and starts two
 * end-of-frame coroutines. DelayGetLeftSpace computes the left margin, and DelayGetWnd computes
 * the view rect and pushes it to CanvasManager. It stores that rect in CacheRect. Layout is only
 * computed when the monitor is not taller than it is wide, and the rect is not touched while in
 * Play state. The OnTransitEffect handlers copy the view-area camera component onto the two effect
 * cameras, then destroy those copies when the transition completes.
 */
using System;
using System.Collections;

using UnityEngine;
using PriviZo.Statistic;

using SylaTec;
using GalroRo;
using FrameworkCore;

namespace EltaTix
{
    public class CanvasController : MonoSingleton<CanvasController>
    {
        private float _minLeftSpaceRatio = 0.0175f;
        private float _maxLeftSpaceRatio = 0.1175f;
        /// <summary>
        /// Fraction of the monitor height used as the top and bottom margin, scaled again by
        /// height/900.
        /// </summary>
        private float _topSpaceRatio = 0.037f;
        /// <summary>
        /// Fraction of the monitor width that the left margin may not go below.
        /// </summary>
        private float _leftSpaceRatio = 0.03375f;
        private float _leftSpace = 0;
        /// <summary>
        /// Last canvas size used; DelayGetWnd recomputes the left margin only when the requested
        /// size differs from this.
        /// </summary>
        private float _cacheScreenWidth = 0;
        private float _cacheScreenHeight = 0;
        private Rect _cacheRect = new Rect();
        private CanvasPlugin.ViewCanvasComp _enterCamViewCanvasComp = null;
        private CanvasPlugin.ViewCanvasComp _leaveCamViewCanvasComp = null;
        private float _offsetX = 0;
        private float _offsetY = 0;

        public Rect CacheRect
        {
            get { return _cacheRect; }
            set { _cacheRect = value; }
        }

        public float OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public float OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }

        /// <summary>
        /// When the platform is neither the editor nor a Windows player, width and height stay 0
        /// and ChangeCanvasSize does nothing. Because the cached size is set to the same values
        /// first, the first DelayGetWnd keeps the left margin from DelayGetLeftSpace.
        /// </summary>
        public void Initialize(float xOffset = 0.0f, float yOffset = 0.0f)
        {
            _offsetX = xOffset;
            _offsetY = yOffset;

            CanvasPlugin.CanvasManager.Instance.Initialize(CameraManager.MainCamera, "", (state, info, gObj) =>
            {
            });

            StartCoroutine(DelayGetLeftSpace((float fVal) =>
            {
                _leftSpace = fVal;
            }));

            var width = 0f;
            var height = 0f;

            if (Application.isEditor)
            {
                width = Screen.width;
                height = Screen.height;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Rect rect = BasicOperation.Win32.GetWndRectByUnityRect(AppManager.MainWindowHandle);
                width = rect.width;
                height = rect.height;
            }

            _cacheScreenWidth = width;
            _cacheScreenHeight = height;

            ChangeCanvasSize((int)width, (int)height, xOffset, yOffset);
        }

        public void Release()
        {
            _cacheScreenWidth = 0;
            _cacheScreenHeight = 0;

            CanvasPlugin.CanvasManager.Instance.Release();
        }

        /// <summary>
        /// A zero width or height is ignored. Otherwise the layout is deferred to the end of the
        /// frame and callback runs once CanvasManager has applied the rect.
        /// </summary>
        public void ChangeCanvasSize(int width, int height, float xOffset = 0.0f, float yOffset = 0.0f, Action callback = null)
        {
            if (width == 0 || height == 0)
            {
                return;
            }
            else
            {
                StartCoroutine(DelayGetWnd(width, height, xOffset, yOffset, callback));
            }
        }

        /// <summary>
        /// Mirrors the margin step of DelayGetWnd using the live Screen size and reports the result
        /// through callback. When the monitor is taller than wide, callback is never called and the
        /// previous margin stays.
        /// </summary>
        IEnumerator DelayGetLeftSpace(Action<float> callback)
        {
            yield return new WaitForEndOfFrame();

            {
                RECT rect = Win32Tools.QueryScreenResolution(AppManager.MainWindowHandle, 0, 0);

                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    rect.left = 0;
                    rect.top = 0;
                    rect.right = Screen.width;
                    rect.bottom = Screen.height;
                }

                float width = Mathf.Abs(rect.right - rect.left);
                float height = Mathf.Abs(rect.bottom - rect.top);

                LogHelper.Log(string.Format(" ## Uni Output ## cls:{0} func:{1} info: {2} {3} {4} ", "CanvasController", "DelayGetLeftSpace", "Current Monitor Resolution !", "Width:" + width, "Height:" + height));

                float ratio = height / width;

                float horiLimit = PPTRatioController.Instance.GetHoriLimit();
                float verticalLimit = PPTRatioController.Instance.GetVerticalLimit();

                if (ratio <= 1.0f)
                {
                    float topSpace = height * _topSpaceRatio * (height / 900.0f);

                    float maxViewHeight = Screen.height - verticalLimit - topSpace * 2;
                    float maxViewWidth = maxViewHeight / ratio;

                    // Despite its name, this is the x of the view's left edge: the view is centred
                    // in the horizontal area, then shifted by Screen.width minus horiLimit.
                    float horiCenter = horiLimit * 0.5f + (Screen.width - horiLimit) - maxViewWidth * 0.5f;

                    // Left edge measured from the start of the horizontal area, raised to the
                    // minimum margin below.
                    float left = horiCenter - (width - horiLimit);

                    float minLeft = width * _leftSpaceRatio;

                    if (left < minLeft)
                    {
                        left = minLeft;
                    }

                    LogHelper.Log(string.Format(" ## Uni Output ## cls:{0} func:{1} info: {2} ", "CanvasController", "DelayGetLeftSpace", "Canvas Left Space:" + left));
                    if (!callback.IsNull())
                    {
                        callback(left);
                    }
                }
            }
        }

        /// <summary>
        /// Worked case with a 1920x1080 window and monitor, horiLimit 1600, verticalLimit 100 and
        /// offset 0. topSpace becomes about 47.95, the view is about 1571.7 by 884.1, and its left
        /// edge is about 334.1. The margin is 14.1, which is raised to 64.8. 1571.7 + 129.6 exceeds
        /// 1600, so the fit branch sets width 1470.4, x 384.8, height about 827.1 and y about
        /// 176.5.
        /// </summary>
        IEnumerator DelayGetWnd(float width, float height, float xOffset = 0.0f, float yOffset = 0.0f, Action callback = null)
        {
            yield return new WaitForEndOfFrame();

            if (SylaTec.PPTStateManager.Instance.CurState == SylaTec.FSMStateEnum.Play)
                yield break;

            RECT rect = Win32Tools.QueryScreenResolution(AppManager.MainWindowHandle, 0, 0);

            // 在windows编辑下没有这样的平台
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                rect.left = 0;
                rect.top = 0;
                rect.right = Screen.width;
                rect.bottom = Screen.height;
            }

            float realWidth = Mathf.Abs(rect.right - rect.left);
            float realHeight = Mathf.Abs(rect.bottom - rect.top);

            // Height over width of the monitor; the view rect keeps this aspect.
            float ratio = realHeight / realWidth;

            float horiLimit = PPTRatioController.Instance.GetHoriLimit();
            float verticalLimit = PPTRatioController.Instance.GetVerticalLimit();

            float fWidth = width;
            float fHeight = height;

            if (ratio <= 1.0f)
            {
                float topSpace = fHeight * _topSpaceRatio * (realHeight / 900.0f);

                // Vertical position below the top limit and margin, pulled up by half of OffsetY.
                float offsetY = verticalLimit + topSpace - _offsetY * 1.0f / 2;

                float maxViewHeight = fHeight - verticalLimit - topSpace * 2.0f;
                float maxViewWidth = maxViewHeight / ratio;

                float horiCenter = horiLimit * 0.5f + (fWidth - horiLimit) - maxViewWidth * 0.5f;

                if (_cacheScreenWidth != fWidth || _cacheScreenHeight != fHeight)
                {
                    float left = horiCenter - (realWidth - horiLimit);

                    float minLeft = realWidth * _leftSpaceRatio;

                    if (left < minLeft)
                    {
                        left = minLeft;
                    }

                    _leftSpace = left;
                    _cacheScreenWidth = fWidth;
                    _cacheScreenHeight = fHeight;
                }

                // If the view plus a margin on both sides is wider than the horizontal area, it is
                // shrunk to fit, keeping the monitor aspect and centring it vertically in the
                // space left.
                if ((maxViewWidth + _leftSpace * 2.0f) > horiLimit)
                {
                    maxViewWidth = horiLimit - _leftSpace * 2.0f;
                    horiCenter = fWidth - horiLimit + _leftSpace;
                    maxViewHeight = maxViewWidth * ratio;
                    offsetY = verticalLimit + (fHeight - verticalLimit - maxViewHeight - _offsetY) * 0.5f;
                }

                _cacheRect.x = horiCenter;
                _cacheRect.y = offsetY;
                _cacheRect.width = maxViewWidth;
                _cacheRect.height = maxViewHeight;

                CanvasPlugin.CanvasManager.Instance.SetRect(horiCenter, offsetY, maxViewWidth, maxViewHeight, () => 
                {
                    if (!callback.IsNull())
                    {
                        callback();
                    }
                });
            }
        }

        /// <summary>
        /// Fills the whole screen with the canvas for play mode and afterwards clears effect-camera
        /// copies if the state is already Edit.
        /// </summary>
        public void EnterPlayMode()
        {
            CanvasPlugin.CanvasManager.Instance.SetRect(0f, 0f, Screen.width, Screen.height, () => 
            {
                ResetEffectCams();
            });
        }

        /// <summary>
        /// Recomputes both the margin and the rect for the current screen. The rect coroutine exits
        /// without change if the state is still Play at the end of the frame.
        /// </summary>
        public void LeavePlayMode()
        {
            Debug.Log("## Uni Output ## cls:CanvasController func:LeavePlayMode info: xxxxxx");
            StartCoroutine( DelayGetLeftSpace((float fVal) =>
            {
                _leftSpace = fVal;
            }));

            StartCoroutine(DelayGetWnd(Screen.width, Screen.height, 0, 0));
        }

        /// <summary>
        /// Only acts in Edit state, so copies made for a transition playing in another state are
        /// left alone.
        /// </summary>
        public void ResetEffectCams()
        {
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                if (_enterCamViewCanvasComp != null)
                    _enterCamViewCanvasComp.Release();
                if (_leaveCamViewCanvasComp != null)
                    _leaveCamViewCanvasComp.Release();
            }
        }

        /// <summary>
        /// Copies the view-area camera component onto both effect cameras. The leave copy is
        /// released straight away; OnTransitEffectEnd creates it again.
        /// </summary>
        public void OnTransitEffectStart(object sender, EventArgs e)
        {
            Debug.Log(" ## Uni Output ## cls func: SetupEffectCam info: Start ");
            Camera CPCamera = TransitionPlayControl.Instance.GetTransitionEffectCamCompl00();
            _enterCamViewCanvasComp = CanvasPlugin.CanvasManager.Instance.CopyComp(CanvasPlugin.CanvasManager.Instance.ViewAreaCam, CPCamera);

            Camera LPCamera = TransitionPlayControl.Instance.GetTransitionEffectCamCompl01();
            _leaveCamViewCanvasComp = CanvasPlugin.CanvasManager.Instance.CopyComp(CanvasPlugin.CanvasManager.Instance.ViewAreaCam, LPCamera);

            if (_leaveCamViewCanvasComp != null)
                _leaveCamViewCanvasComp.Release();

            Debug.Log(" ## Uni Output ## cls func: SetupEffectCam info: End ");
        }

        /// <summary>
        /// Replaces the enter camera's copy with a fresh one so that it matches the current
        /// view-area camera.
        /// </summary>
        public void OnTransitEffectAddComp(object sender, EventArgs e)
        {
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectAddComp info: Start ");
            if (_enterCamViewCanvasComp != null)
            {
                DestroyImmediate(_enterCamViewCanvasComp);
            }

            Camera CPCamera = TransitionPlayControl.Instance.GetTransitionEffectCamCompl00();
            _enterCamViewCanvasComp = CanvasPlugin.CanvasManager.Instance.CopyComp(CanvasPlugin.CanvasManager.Instance.ViewAreaCam, CPCamera);
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectAddComp info: End ");
        }

        /// <summary>
        /// Still attempts the copy after warning that the leave camera is null.
        /// </summary>
        public void OnTransitEffectEnd(object sender, EventArgs e)
        {
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectEnd info: Start ");
            Camera LPCamera = TransitionPlayControl.Instance.GetTransitionEffectCamCompl01();
            if (LPCamera == null)
            {
                Debug.LogWarning(" ## Uni Output ##  cls func: OnTransitEffectEnd info: leave cam is null ");
            }
            _leaveCamViewCanvasComp = CanvasPlugin.CanvasManager.Instance.CopyComp(CanvasPlugin.CanvasManager.Instance.ViewAreaCam, LPCamera);
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectEnd info: End ");
        }

        /// <summary>
        /// Destroys both copies immediately rather than at the end of the frame.
        /// </summary>
        public void OnTransitEffectComplete(object sender, EventArgs e)
        {
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectComplete info: Start ");
            if (_enterCamViewCanvasComp != null)
            {
                DestroyImmediate(_enterCamViewCanvasComp);
            }
            if (_leaveCamViewCanvasComp != null)
            {
                DestroyImmediate(_leaveCamViewCanvasComp);
            }
            Debug.Log(" ## Uni Output ## cls func: OnTransitEffectComplete info: End ");
        }
    }
}
