/*
 * Keeps a panel pinned beside a target RectTransform. Every frame it asks SylaTec.Tools for screen
 * corner positions of the target under the UI camera and writes them into the panel's anchored
 * position, while forcing the panel height to YOffset. Setting Target reparents the panel and
 * positions it at once. LeftRight picks the corner pair and whether x is measured from the left or
 * the right edge.
 */
using UnityEngine;

namespace EltaTix
{
    public class CalcCornerPos : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily on the first CalcPos call, which can come from the Target setter before
        /// any Update has run.
        /// </summary>
        RectTransform _rect;
        RectTransform _target;

        LeftRight _leftRight;

        /// <summary>
        /// Used as the panel's height rather than as a position offset, because CalcPos writes it
        /// into sizeDelta.y.
        /// </summary>
        private float _yOffset;
        public float YOffset
        {
            get { return _yOffset; }
            set { _yOffset = value; }
        }

        public RectTransform Target
        {
            get { return _target; }
            set {
                _target = value;
                // Reparenting puts this panel under the target's root canvas, so its anchored
                // position is measured from the screen origin.
                transform.SetParent(Target ? Target.GetComponentInParent<Canvas>().rootCanvas.transform : null);
                CalcPos();
            }
        }
        public LeftRight LeftRight
        {
            get { return _leftRight; }
            set { _leftRight = value; }
        }

        /// <summary>
        /// Recomputes every frame so the panel follows the target as it moves or the screen
        /// resizes.
        /// </summary>
        private void Update()
        {
            CalcPos();
        }
        
        void CalcPos()
        {
            if (!_rect)
            {
                _rect = transform as RectTransform;
            }
            // With no target, position and size are left as they were.
            if (_target)
            {
                switch (_leftRight)
                {
                    case LeftRight.Left:
                    {
                        Vector3 [] corner = SylaTec.Tools.GetCornersScreenPos(_target, SylaTec.CameraManager.UICamera, 3, 2);
                        // Coordinates are truncated to whole pixels, so a corner at (412.7, 300.2)
                        // places the panel at (412, 300).
                        _rect.anchoredPosition3D = new Vector3(
                            (int)corner[0].x ,
                             (int)corner[0].y,
                            0);
                        _rect.sizeDelta = new Vector2((int)_rect.sizeDelta.x, _yOffset);
                            
                        break;
                    }
                    case LeftRight.Right:
                    {
                        Vector3 [] corner = SylaTec.Tools.GetCornersScreenPos(_target, SylaTec.CameraManager.UICamera, 0, 1);
                        // Subtracting the screen width turns x into a negative offset from the
                        // right edge: on a 1920-wide screen, a corner at x 1800 gives -120.
                        _rect.anchoredPosition3D = new Vector3(
                            (int)(corner[0].x - UnityEngine.Screen.width),
                             (int)corner[0].y,
                            0);
                        _rect.sizeDelta = new Vector2((int)_rect.sizeDelta.x, _yOffset);
                        break;
                    }
                }
            }
        }
    }
}
