/*
 * Sets up a canvas to render through the media camera and exposes a screen rectangle built from
 * MediaModule's main camera rect and area size. Awake stores the component in the static Instance,
 * so the last one awakened is the one other code reaches. Start binds the canvas to
 * MediaResources.MediaCamera. After that, the module's enter and exit events for edit and play
 * turn that camera on and off. These listeners are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine.Events;
using ND3DPPTCommon;

namespace PriviZo.MediaComponent
{
    public class UIFollow : MonoBehaviour
    {
        public static UIFollow Instance;

        /// <summary>
        /// The corners of ScreenAreaBounds by their index.
        /// </summary>
        public enum PointPos
        {
            LeftTop = 0,
            RightTop = 1,
            LeftBottom = 2,
            RightBottom = 3
        }


        public Canvas canvas;

        [HideInInspector]
        public Camera uiCamera;

        public RectTransform rect => GetComponent<RectTransform>();

        private Vector2[] _screenAreaBounds = null;
        /// <summary>
        /// Rebuilt on every read, so a value given through the setter is replaced by the next get.
        /// Index 2 (LeftBottom) is the main camera rect origin scaled from normalized units to
        /// pixels, and the other corners add AreaWidth and AreaHeight. Example: r = (0.1, 0.2) on
        /// 1920x1080 gives LeftBottom (192, 216); with AreaWidth 800 and AreaHeight 600, RightTop
        /// is (992, 816).
        /// </summary>
        public Vector2[] ScreenAreaBounds
        {
            get
            {
                var r = MediaModule.Instance.MainCamFullRect;
                _screenAreaBounds = new Vector2[4];
                _screenAreaBounds[2] = new Vector2(r.x * Screen.width, r.y * Screen.height);
                _screenAreaBounds[3] = new Vector2(_screenAreaBounds[2].x + MediaModule.Instance.AreaWidth, _screenAreaBounds[2].y);
                _screenAreaBounds[0] = new Vector2(_screenAreaBounds[2].x, _screenAreaBounds[2].y + MediaModule.Instance.AreaHeight);
                _screenAreaBounds[1] = new Vector2(_screenAreaBounds[2].x + MediaModule.Instance.AreaWidth, _screenAreaBounds[2].y + MediaModule.Instance.AreaHeight);
                return _screenAreaBounds;
            }
            set
            {
                _screenAreaBounds = value;
            }

        }

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            canvas = GetComponent<Canvas>();
            canvas.worldCamera = MediaResources.MediaCamera;
            // Moves the canvas plane 20 units further from its camera than the distance it was
            // configured with.
            canvas.planeDistance += 20;
            canvas.pixelPerfect = true;
            uiCamera = canvas.worldCamera;
            StartCoroutine(WaitCheck());
        }


        IEnumerator WaitCheck()
        {
            yield return new WaitForEndOfFrame();
        }

        private void OnEnable()
        {
            MediaModuleEvent.OnEnterEditEvent.AddListener(OnShowCamera);
            MediaModuleEvent.OnExitEditEvent.AddListener(OnHideCamera);
            MediaModuleEvent.OnEnterPlayEvent.AddListener(OnShowCamera);
            MediaModuleEvent.OnExitPlayEvent.AddListener(OnHideCamera);
        }

        private void OnDisable()
        {
            MediaModuleEvent.OnEnterEditEvent.RemoveListener(OnShowCamera);
            MediaModuleEvent.OnExitEditEvent.RemoveListener(OnHideCamera);
            MediaModuleEvent.OnEnterPlayEvent.RemoveListener(OnShowCamera);
            MediaModuleEvent.OnExitPlayEvent.RemoveListener(OnHideCamera);
        }

        private void OnShowCamera()
        {
            if (canvas != null)
            {
                AppUtility.SetActive(canvas.worldCamera, true);
            }
        }

        private void OnHideCamera()
        {
            if (canvas != null)
            {
                AppUtility.SetActive(canvas.worldCamera, false);
            }
        }
        
    }
}
