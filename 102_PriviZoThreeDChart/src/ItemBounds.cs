/*
 * Keeps a BoxCollider in step with its object. Usually the collider size follows the
 * RectTransform's sizeDelta; for objects tagged "PhotoWall" at Awake,
 * BoundsExtensions.SetBoxCollider runs again whenever the local scale changes. Update checks every
 * frame, and Caculate forces the same check on demand.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// ui mask组件自动适配collider
    /// </summary>
    public class ItemBounds : MonoBehaviour
    {
        /// <summary>
        /// The -1 starting values make the first check apply unless the size really is (-1, -1).
        /// Vector2.one * -1 widens to (-1, -1, 0). size keeps this value on the PhotoWall path.
        /// </summary>
        Vector3 _lastsize = Vector2.one * -1f;
        Vector3 _lastScale = Vector3.one * -1;
        private BoxCollider _boxCollider;
        private RectTransform _rectTrans;

        public Vector3 size
        {
            get
            {
                return _lastsize;
            }
        }

        public BoxCollider colldier
        {
            get
            {
                return _boxCollider;
            }
        }

        bool is2DTrans = true;

        void Awake()
        {
            _boxCollider = GetComponent<BoxCollider>();
            _rectTrans = GetComponent<RectTransform>();

            // The tag is read only once, here; changing it later does not switch the mode.
            if (transform.tag == "PhotoWall")
            {
                is2DTrans = false;
            }

            Update();
        }

        public void Caculate()
        {
            Update();
        }

        public void Update()
        {
            if (is2DTrans)
            {
                AdjustBoxCollider();
            }
            else
            {
                Adjust3DBoxCollider();
            }
        }

        /// <summary>
        /// 调整Collider 2D
        /// </summary>
        private void AdjustBoxCollider()
        {
            if (_boxCollider == null)
                return;

            // sizeDelta widens with z = 0, so a 200 × 100 rect gives a collider of (200, 100, 0).
            // A RectTransform must exist whenever a collider does.
            Vector3 size = _rectTrans.sizeDelta;
            if (_lastsize != size)
            {
                _boxCollider.size = size;
                _lastsize = size;
            }
        }
        /// <summary>
        /// 调整3DCollider
        /// </summary>
        private void Adjust3DBoxCollider()
        {
            Vector3 scale = transform.localScale;
            if (_lastScale != scale)
            {
                BoundsExtensions.SetBoxCollider(transform);
                _lastScale = scale;
            }

        }

    }
}
