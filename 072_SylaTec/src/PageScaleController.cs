/*
 * A singleton holding the page scale, which starts at 1 and is limited to 0.5 through 1.5. When
 * the scale changes, it notifies subscribers and moves the main camera. AddPageScale and
 * DecPageScale clamp a step to the bounds and pass it to SetPageScale, which does all the checks,
 * raises the event and moves the camera.
 */
using System;
using ND3DPPTCommon;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace SylaTec
{
    public class PageScaleController
    {
        public static PageScaleController Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PageScaleController();
                        }
                    }
                }
                return instance;
            }
        }

        public float CurrentPageScale
        {
            get { return currentPageScale; }
            private set
            {
                currentPageScale = value;
            }
        }

        float currentPageScale = 1f;

        //page最小尺寸、最大尺寸
        float minPageScale = 0.5f;
        float maxPageScale = 1.5f;


        //大小变化响应事件，其它需要依赖PageScale的模块注册此事件。
        private WeakEvent<EventHandler<EventArgs>> weakEventOnPageScaleChanged = new WeakEvent<EventHandler<EventArgs>>();

        public event EventHandler<EventArgs> OnPageScaleChanged
        {
            add { weakEventOnPageScaleChanged.Add(value); }
            remove { weakEventOnPageScaleChanged.Remove(value); }
        }

        private static PageScaleController instance = null;
        private static object locker = new object();
        private PageScaleController()
        {
        }

        public void SetPageScale(float pageScale)
        {
            // Values out of range or equal to the current scale are ignored without notification.
            // Nothing is clamped here, so 1.6 is rejected rather than set to 1.5.
            if (pageScale > 0)
            {
                if (pageScale >= minPageScale && pageScale <= maxPageScale)
                {
                    if (CurrentPageScale != pageScale)
                    {
                        // The scale is stored before the event is raised, so handlers read the new
                        // value. The camera moves afterwards, so handlers still see its old
                        // position.
                        float deltaScale = pageScale - CurrentPageScale;

                        //修改布局大小
                        CurrentPageScale = pageScale;
                        //通知外部更改了布局大小
                        weakEventOnPageScaleChanged.Raise(this, EventArgs.Empty);

                        // The camera moves along its forward axis by ten units per unit of scale
                        // change. Going from 1.0 to 1.2 moves it 2 units forward; going from 1.2
                        // to 0.7 moves it 5 units back.
                        float absDeltaScale = Mathf.Abs(deltaScale);
                        float scale = 10f;
                        Transform camTransform = CameraManager.MainCamera.gameObject.transform;
                        if (deltaScale > 0)
                        {
                            camTransform.position += camTransform.forward * absDeltaScale * scale;
                        }
                        else
                        {
                            camTransform.position -= camTransform.forward * absDeltaScale * scale;
                        }
                    }
                }
            }
        }

        public void AddPageScale(float addScale)
        {
            if(addScale > 0)
            {
                float targetValue = CurrentPageScale + addScale;
                // Clamping keeps a large step from being rejected: at 1.4, adding 0.3 gives 1.7,
                // which becomes 1.5. Zero or negative steps do nothing.
                if(targetValue > maxPageScale)
                {
                    targetValue = maxPageScale;
                }
                SetPageScale(targetValue);
            }
        }

        public void DecPageScale(float decScale)
        {
            if(decScale > 0)
            {
                float targetValue = CurrentPageScale - decScale;
                // The same clamping applies at the lower bound; for example, 0.6 minus 0.3 becomes
                // 0.5.
                if(targetValue < minPageScale)
                {
                    targetValue = minPageScale;
                }
                SetPageScale(targetValue);
            }
        }
    }
}
