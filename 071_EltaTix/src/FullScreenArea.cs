/*
 * Keeps a UI rect sized to the whole screen and centred on it, recomputing on each window resize
 * and each enable.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EltaTix
{
    public class FullScreenArea : UIBehaviour
    {
        private RectTransform _rectTransform;
        private RectTransform _parentTransform;
        
        protected override void Awake()
        {
            base.Awake();
            _rectTransform = GetComponent<RectTransform>();
            _parentTransform = transform.parent.GetComponent<RectTransform>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            WinWindow.OnWindowSizeChange += OnWindowSizeChange;
            OnWindowSizeChange(Screen.width, Screen.height);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            WinWindow.OnWindowSizeChange -= OnWindowSizeChange;
        }

        /// <summary>
        /// Reads Screen size, not the arguments. Half the size is the centre: 1920x1080 gives
        /// (960,540), which is converted to parent-local space through the UI camera, and the
        /// position stays unchanged if that conversion fails.
        /// </summary>
        private void OnWindowSizeChange(int width, int height)
        {
            _rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentTransform, _rectTransform.sizeDelta / 2,
                CameraManager.UICamera, out var result))
            {
                _rectTransform.localPosition = result;
            }
        }
    }
}
