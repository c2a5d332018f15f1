/*
 * Aims from this object's forward axis and draws that aim as a thin LineRenderer segment. It ends
 * at the hit point, or at full distance when nothing is hit. A reticle can be placed on the hit
 * object. The interactive item found on the hit collider or its parents gets Over and Out calls,
 * using this controller's tag. KeyDown and KeyUp pass a key to the current item, along with the
 * hit from the latest frame that struck something.
 */
using UnityEngine;
using CYBEVIO.VLPaint;

namespace CYBEVIO.VLPaint
{// Casts a ray forward from this transform every frame.
 // If it hits an interactive item, store it in _curItem. If the item
 // differs from the last frame, call Out on the last one and Over on the new one.
 // If nothing is hit this frame, call Out on the last item.
    [RequireComponent(typeof(LineRenderer))]
    public class VLRaycasterController : MonoBehaviour
    {
        public VLRaycasterTag _tag;
        public KeyCode[] _listenKeyCode;
        /// <summary>
        /// Maximum ray length, used for both the raycast and the line end point when nothing is
        /// hit.
        /// </summary>
        public float _distance=200;
        public bool _drawLine;
        public GameObject _reticle;
        private LineRenderer _lineRender;
        /// <summary>
        /// Last successful hit, kept between frames and passed to the item on key events.
        /// </summary>
        private RaycastHit _hitPos;

        private VLInteractiveItem _curItem;
        private VLInteractiveItem _lastItem;


        void Awake()
        {
            _lineRender = gameObject.GetComponent<LineRenderer>();
            if (_lineRender == null)
            {
                Debug.LogWarning("Object cannot be null");
                return;
            }
            // A LineRenderer without a material gets a new Standard-shader material.
            Material material = _lineRender.material;

            if (material == null)
            {
                _lineRender.material = material = new Material(Shader.Find("Standard"));
            }
            _lineRender.SetWidth(0.01f, 0.01f);
            // The line is hidden at start unless _drawLine was set before Awake.
            if (!_drawLine)
            {
                _lineRender.enabled = false;
            }
        }

        public void SetDrawLine(bool isDraw)
        {
            if (_lineRender == null)
            {
                // Fetches the LineRenderer here too, so this works even when called before Awake.
                _lineRender = gameObject.GetComponent<LineRenderer>();
                if (_lineRender == null)
                {
                    Debug.LogWarning("Object cannot be null");
                    return;
                }
            }
            _lineRender.enabled = isDraw;
            _drawLine = isDraw;
        }
        void OnEnable()
        {

        }

        void OnDisable()
        {

        }

        void Update()
        {

            if (_lineRender == null)
            {
                Debug.LogWarning("Object cannot be null");
                return;
            }
            // The line always starts at this object; its end is set below from the raycast result.
            _lineRender.SetPosition(0, transform.position);


            Vector3 direction = transform.TransformDirection(Vector3.forward);

            if (Physics.Raycast(transform.position, direction, out _hitPos, _distance))
            {
                _lineRender.SetPosition(1, _hitPos.point);
                VLInteractiveItem interactible = _hitPos.collider.GetComponent<VLInteractiveItem>();

                // The lookup checks the collider's own object first, then its direct parent. Only
                // when a grandparent exists does it use GetComponentInParent, which walks up from
                // the hit object itself.
                if (interactible == null && _hitPos.transform.parent != null)
                {
                    interactible = _hitPos.transform.parent.GetComponent<VLInteractiveItem>();
                    // 增加对三级父类的child的碰撞体检测
                    if (interactible == null && _hitPos.transform.parent.parent)
                    {
                        interactible = _hitPos.transform.GetComponentInParent<VLInteractiveItem>();
                    }
                }
                _curItem = interactible;
                // Out is sent to the previous item before Over is sent to the new one. An item
                // that is still hit gets neither call.
                if (interactible != _lastItem)
                {
                    DeactiveLastInteractible();
                }

                if (interactible != null && interactible != _lastItem)
                {
                    interactible.Over(_tag);
                }

                _lastItem = interactible;
                if (_reticle != null)
                {
                    // The reticle goes to the hit object's origin, not to the hit point.
                    _reticle.transform.position = _hitPos.transform.position;
                }
            }
            else
            {
                Vector3 _endLinePos = _distance * transform.forward + transform.position;
                _lineRender.SetPosition(1, _endLinePos);

                // Missing for a frame counts as leaving, so the previous item receives Out.
                DeactiveLastInteractible();
                _curItem = null;
            }
        }

        void DeactiveLastInteractible()
        {
            if (_lastItem == null)
                return;

            _lastItem.Out(_tag);

            _lastItem = null;
        }
        private void KeyDown(KeyCode keycode)
        {
            // Does nothing when the last raycast found no interactive item.
            if (_curItem == null)
            {
                return;
            }
            else
            {
                _curItem.Down(keycode, _hitPos);
            }
        }
        private void KeyUp(KeyCode keycode)
        {
            if (_curItem == null)
            {
                return;
            }
            else
            {
                _curItem.Up(keycode, _hitPos);
            }
        }
    }
}
