/*
 * Pops a UI panel in and out by tweening its scale with DOTween. While the panel is shown, it
 * keeps the panel on the canvas just above the top of a followed 3D object. Each Update re-reads
 * the target's bounds only when its position or scale has changed. SetToolPosition then projects
 * the top centre of those bounds to screen space, converts it to canvas units, lifts it and clamps
 * it inside the screen. Show and Hide each complete the other's running tween first, so the last
 * call decides the final scale. Positioning does nothing until SetCanvas has supplied a canvas.
 */
namespace CYBEVIO.VLLogicToolKit.Paint
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using VLPaint3D.Common;

    public class VLDrawingBoardTransformHandler : MonoBehaviour
    {
        private GameObject                  followTarget  = null;
        private Vector3                     offset        = Vector3.zero;
        private Tweener                     _showTweener  = null;
        private Tweener                     _hideTweener  = null;
        private bool                        isShow        = false;
        private bool                        isNeedUpdate  = true;
        private Bounds                      _bounds;
        private Bounds                      _oldBounds;
        private Vector3                     _centerPos;
        private float                       _curHeight    = 2;
        private Canvas                      _canvas;
        /// <summary>
        /// Extra gap in canvas units between the projected top of the target and the panel.
        /// </summary>
        private int                         _defHeight    = 40;
        /// <summary>
        /// Target position and scale from the last positioning pass; Update compares against these
        /// to decide whether the bounds must be re-read.
        /// </summary>
        private Vector3                     targetOldPosition = Vector3.zero;
        private Vector3                     targetOldScale    = Vector3.zero;
        /// <summary>
        /// Clamp limits and scaled screen size, refreshed by CalcScreenPosIgnoreCanvasScaler
        /// whenever a CanvasScaler is present.
        /// </summary>
        private float                       _maxY;
        private float                       _minY;
        private float                       _maxX;
        private float                       _minX;
        private float                       _screenMaxY;
        private float                       _screenMaxX;

        public Action OnShow = null;
        public Action OnHide = null;

        private void Awake()
        {
            // Starts at zero scale so the first Show grows the panel from nothing.
            transform.localScale = Vector3.zero;
        }

        private void Start()
        {
            // Shows the panel automatically 0.1 seconds after Start.
            Invoke(nameof(ShowAfterStart), 0.1f);
        }

        private void ShowAfterStart()
        {
            Show();
        }

        public void Show(Action OnComplete = null)
        {
            isShow = true;
            // Complete jumps a running hide to its end and fires its callbacks, so OnHide runs
            // before the show tween starts.
            if (_hideTweener != null) _hideTweener.Complete();
            _showTweener = transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
            {
                if (OnComplete != null) OnComplete();
                if (OnShow != null) OnShow();
            });
            // Refreshes the bounds at once so the next positioning uses the target's current size.
            UpdateOldBounds(followTarget);
        }

        public void Hide(Action OnComplete = null)
        {
            isShow = false;
            if (_showTweener != null) _showTweener.Complete();
            // The GameObject stays active here; callers that want it disabled do that in
            // OnComplete.
            _hideTweener = transform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.5f).OnComplete(() =>
            {
                if (OnComplete != null) OnComplete();
                if (OnHide != null) OnHide();
            });
        }

        public void SetFollowTarget(GameObject target)
        {
            followTarget = target;
            if (target != null)
            {
                // A null target stops following, and Update then skips positioning.
                _oldBounds = BoundsMgr.GetBounds(target.transform);
            }
        }

        public void SetOffset(Vector3 offsetVector3)
        {
            offset = offsetVector3;
        }

        private void Update()
        {
            if (isShow && followTarget != null)
            {
                // Only position and scale are compared, so rotating the target alone does not
                // refresh the cached bounds.
                if (targetOldPosition != followTarget.transform.position || targetOldScale != followTarget.transform.localScale)
                {
                    UpdateOldBounds(followTarget);
                }
                SetToolPosition();
            }
        }

        public void SetToolPosition()
        {
            if (!_canvas || followTarget == null) return;
            // These are recorded even when the target is off screen, so Update does not re-read
            // the bounds next frame.
            targetOldPosition = followTarget.transform.position;
            targetOldScale = followTarget.transform.localScale;
            // When the target's bounds are outside the camera view, the panel keeps its last
            // position.
            if (IsVisibleFrom(followTarget, Camera.main))
            {                
                SetTargrt(followTarget);
                var rect = transform as RectTransform;
                // The anchor is the top centre of the cached bounds: the centre plus half their
                // height upward.
                var worldPos = _centerPos + new Vector3(0, 1, 0) * _curHeight;
                var pos1 = Camera.main.WorldToScreenPoint(worldPos);
                var screenPos = CalcScreenPosIgnoreCanvasScaler(pos1);
                // If the anchor is behind the camera (negative z) or above the screen top, it is
                // replaced. The new point keeps the anchor's x and z and takes the height of the
                // screen's top centre at the anchor's horizontal distance from the camera; that
                // point is projected again.
                if (pos1.z < 0 || screenPos.y > _screenMaxY)
                {
                    var cameraPos = Camera.main.transform.position;
                    var dis = Vector2.Distance(new Vector2(worldPos.x, worldPos.z), new Vector2(cameraPos.x, cameraPos.z));
                    var pos = Camera.main.ScreenToWorldPoint(new Vector3(_screenMaxX / 2, _screenMaxY, dis));
                    var setPos = new Vector3(worldPos.x, pos.y, worldPos.z);
                    var pos2 = Camera.main.WorldToScreenPoint(setPos);
                    screenPos = CalcScreenPosIgnoreCanvasScaler(pos2);
                    // A point still behind the camera projects mirrored, so it is reflected
                    // against the clamp limits.
                    if (pos2.z < 0)
                    {
                        screenPos.x = _maxX - screenPos.x;
                        screenPos.y = _maxY - screenPos.y;
                    }
                }
                // Example: a 300 by 200 panel with the 40 gap moves up by 140 and right by 150
                // before clamping.
                screenPos.y += _defHeight + rect.sizeDelta.y / 2;
                screenPos.x += rect.sizeDelta.x / 2;
                // Keeps the panel centre at least half a panel from each edge. For example, with
                // reference height 1080, a 1080-pixel-high screen and a 200-high panel, y stays
                // within 100 to 980.
                if (screenPos.y > _maxY)
                {
                    screenPos.y = _maxY;
                }
                else if (screenPos.y < _minY)
                {
                    screenPos.y = _minY;
                }
                if (screenPos.x > _maxX)
                {
                    screenPos.x = _maxX;
                }
                else if (screenPos.x < _minX)
                {
                    screenPos.x = _minX;
                }
                rect.anchoredPosition = screenPos;
            }
        }

        /// <summary>
        /// Converts pixels to canvas units by reference height over screen height (1080 / 720 =
        /// 1.5) and refreshes the clamp limits as a side effect. The implicit Vector3-to-Vector2
        /// conversion drops z, so callers test z themselves. Without a CanvasScaler, the point
        /// comes back unscaled and the limits keep their old values.
        /// </summary>
        private Vector2 CalcScreenPosIgnoreCanvasScaler(Vector2 screenPoint)
        {
            var canvasScaler = _canvas?.GetComponent<UnityEngine.UI.CanvasScaler>();
            if (!canvasScaler) return screenPoint;            
            var rect = transform as RectTransform;
            var scale = canvasScaler.referenceResolution.y / Screen.height;
            _maxY = Screen.height * scale - (rect.rect.height / 2);
            _minY = rect.rect.height / 2;
            _maxX = Screen.width * scale - (rect.rect.width / 2);
            _minX = rect.rect.width / 2;
            _screenMaxY = Screen.height * scale;
            _screenMaxX = Screen.width * scale;
            return screenPoint * scale;
        }

        private void SetTargrt(GameObject go)
        {
            // Reads the cached _oldBounds, not the _bounds just computed for the visibility test.
            _curHeight = (_oldBounds.size.y / 2);
            _centerPos = _oldBounds.center;
        }

        private void UpdateOldBounds(GameObject go)
        {
            if (go != null)
            {
                _oldBounds = BoundsMgr.GetBounds(go.transform);
            }
        }

        private bool IsVisibleFrom(GameObject go, Camera camera)
        {
            // Recomputed on every call, separately from _oldBounds.
            _bounds = BoundsMgr.GetBounds(go.transform);
            return Common.BoundsExtensions.IsVisibleFrom(_bounds, camera);
        }

        public void SetCanvas(Canvas canvas)
        {
            _canvas = canvas;
        }
    }
}
