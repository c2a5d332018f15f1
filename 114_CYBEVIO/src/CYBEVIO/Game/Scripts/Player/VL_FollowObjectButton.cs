using System;
using UnityEngine;
using UnityEngine.UI;
using CYBEVIO.VREditor.Paint;

namespace CYBEVIO.Game.Scripts.Player
{
    /// <summary>
    /// A button on the canvas that stays over a scene object (its screen point, each frame). A
    /// click tells OnActionBtnClick; DeleteSelf tells OnActionDelete and OnDeleteSelf (with
    /// ParamValue) and removes the button. CanShow false keeps it hidden whatever Show is called.
    /// </summary>
    public class VL_FollowObjectButton : MonoBehaviour
    {
        public object ParamValue { get; set; }
        public Action<VL_FollowObjectButton> OnActionDelete;
        public Action<VL_FollowObjectButton> OnActionBtnClick;
        public Action<string> OnDeleteSelf;
        public bool CanShow = true;

        private GameObject _target;
        private Canvas _canvas;
        private bool _follow;

        public bool IsActive
        {
            get { return gameObject.activeSelf; }
        }

        void Awake()
        {
            Button button = GetComponent<Button>();
            if (button)
            {
                button.onClick.AddListener(() => OnActionBtnClick?.Invoke(this));
            }
        }

        /// <summary>
        /// follow: place the button over the target every frame.
        /// </summary>
        public void SetFollowTarget(GameObject target, Canvas canvas, bool follow)
        {
            _target = target;
            _canvas = canvas;
            _follow = follow;
            UpdatePosition();
        }

        /// <summary>
        /// The followed object's graffiti info (its board's GUID).
        /// </summary>
        public VLGraffitiPaintObjectInfo GetFollowTarget()
        {
            return _target ? _target.GetComponent<VLGraffitiPaintObjectInfo>() : null;
        }

        public Canvas GetCanvas()
        {
            return _canvas;
        }

        void LateUpdate()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (!_follow || _target == null || Camera.main == null)
                return;
            transform.position = Camera.main.WorldToScreenPoint(_target.transform.position);
        }

        public void Show()
        {
            if (CanShow)
            {
                gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void DeleteSelf()
        {
            OnActionDelete?.Invoke(this);
            if (ParamValue != null)
            {
                OnDeleteSelf?.Invoke(ParamValue.ToString());
            }
            Destroy(gameObject);
        }
    }
}
