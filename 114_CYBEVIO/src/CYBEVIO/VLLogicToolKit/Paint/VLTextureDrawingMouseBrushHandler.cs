/*
 * Turns mouse drags and touch moves into brush dabs on the textures of P3D_Paintable objects.
 * Update polls GarraTec input each frame. With no touch and no mouse button held, it resets all
 * stroke state. With the mouse held, it calls the single-pointer Draw only while isPainting is set
 * and isStop is clear. With touches, it calls the per-finger Draw for each moved touch. Both Draw
 * overloads raycast the screen point, pick the hit paintable with the highest priority and paint
 * from the previous texture coordinate to the new one: a row of main-brush dabs for short moves,
 * or smooth-brush dabs between two main-brush dabs for long moves. The touch path keeps per-finger
 * state in three dictionaries keyed by fingerId, and loads it into the same fields the mouse path
 * uses.
 */
using CYBEVIO.VLPaint;
using UnityEngine;
using System;
using System.Collections.Generic;
using VLPaint.Common;
using VLPaint3D.Core;

namespace CYBEVIO.VLLogicToolKit.Paint
{
    public class VLTextureDrawingMouseBrushHandler : MonoBehaviour
    {
        /// <summary>
        /// Invoked when a Draw lands on a paintable while curPaintObj is null, after curPaintObj
        /// has been set, so handlers can read CurPaintObj.
        /// </summary>
        public Action OnStartPainting;
        /// <summary>
        /// Awake replaces this with a new black brush. It is used for short-move dabs and for both
        /// end dabs of long moves.
        /// </summary>
        public P3D_Brush brush;
        public P3D_Brush smoothBrush;
        /// <summary>
        /// Gates only the mouse path. Update clears it whenever neither a touch nor the mouse
        /// button is down.
        /// </summary>
        public bool isPainting = false;
        /// <summary>
        /// Pauses mouse drawing without resetting stroke state. The touch path ignores it.
        /// </summary>
        public bool isStop = false;
        /// <summary>
        /// The hit chosen by the last raycast. Its textureCoord becomes newHitPos.
        /// </summary>
        private RaycastHit hitPoint;

        public float distance = 1000f;
        /// <summary>
        /// Texture coordinates of the current dab and the previous one. Vector2.zero in oldHitPos
        /// means there is no previous point, so the next dab starts a fresh segment.
        /// </summary>
        private Vector2 newHitPos = Vector2.zero;
        private Vector2 oldHitPos = Vector2.zero;
        /// <summary>
        /// Previous texture coordinate for each touch fingerId.
        /// </summary>
        private Dictionary<int, Vector2> dictOldHitPos = new Dictionary<int, Vector2>();
        /// <summary>
        /// Spacing in texture coordinates between main-brush dabs on short moves. SetSize rescales
        /// it.
        /// </summary>
        public float step = 0.001f;
        /// <summary>
        /// Moves longer than this take the smooth-brush branch, which also recomputes it from
        /// smoothBrush.Size. The starting value only holds until the first long move.
        /// </summary>
        public float smoothStep = 0.01f;
        /// <summary>
        /// Scale last applied by SetSize. Dividing it out keeps sizes relative to the scale-1
        /// values instead of compounding them.
        /// </summary>
        private float curScale = 1;

        public P3D_Paintable CurPaintObj
        {
            get { return curPaintObj; }
        }
        P3D_Paintable curPaintObj;
        private BlendMode mode = BlendMode.AlphaBlend;
        /// <summary>
        /// Paintable each touch finger last drew on, keyed by fingerId.
        /// </summary>
        private Dictionary<int, P3D_Paintable> dictPaintObj = new Dictionary<int, P3D_Paintable>();
        /// <summary>
        /// Hides Component.camera. When it is null, Draw falls back to Camera.main.
        /// </summary>
        private new Camera camera;


        /// <summary>
        /// The next mouse Draw then treats its target as new: it resets the texture coordinates and
        /// fires OnStartPainting again.
        /// </summary>
        public void ClearCurPaintObj()
        {
            curPaintObj = null;
        }

        public void SetCamera(Camera camera)
        {
            this.camera = camera;
        }

        /// <summary>
        /// Reuses the GameObject with this fixed name if one is found, otherwise creates it with
        /// the component. If that object exists without the component, GetComponent gives null and
        /// Create returns null.
        /// </summary>
        public static VLTextureDrawingMouseBrushHandler Create()
        {
            VLTextureDrawingMouseBrushHandler brushHandler = null;
            GameObject go = GameObject.Find("VLTextureDrawingBrushForMouse");
            if (go)
            {
                brushHandler = go.GetComponent<VLTextureDrawingMouseBrushHandler>();
            }
            else
            {
                go = new GameObject("VLTextureDrawingBrushForMouse");
                brushHandler = go.AddComponent<VLTextureDrawingMouseBrushHandler>();
            }
            return brushHandler;
        }

        void Awake()
        {
            brush = new P3D_Brush();
            brush.Color = Color.black;

            smoothBrush = new P3D_Brush();
            smoothBrush.Color = Color.black;
        }

        /// <summary>
        /// This property and the ones down to DetailScale read and write the main brush.
        /// </summary>
        public float Opacity
        {
            get { return brush.Opacity; }
            set { brush.Opacity = value; }
        }

        public Vector2 Size
        {
            get { return brush.Size; }
            set { brush.Size = value; }
        }

        public Color Color
        {
            get { return brush.Color; }
            set { brush.Color = value; }
        }

        public Vector2 Direction
        {
            get { return brush.Direction; }
            set { brush.Direction = value; }
        }

        public Texture2D Detail
        {
            get { return brush.Detail;}
            set { brush.Detail = value; }
        }

        public Texture2D Shape
        {
            get { return brush.Shape; }
            set { brush.Shape = value; }
        }

        public Vector2 DetailScale
        {
            get { return brush.DetailScale; }
            set { brush.DetailScale = value; }
        }


        /// <summary>
        /// This property and the ones down to SmoothBrushDetailScale read and write the brush used
        /// between the ends of long moves.
        /// </summary>
        public float SmoothBrushOpacity
        {
            get { return smoothBrush.Opacity; }
            set { smoothBrush.Opacity = value; }
        }

        public Vector2 SmoothBrushSize
        {
            get { return smoothBrush.Size; }
            set { smoothBrush.Size = value; }
        }

        public Color SmoothBrushColor
        {
            get { return smoothBrush.Color; }
            set { smoothBrush.Color = value; }
        }

        public Vector2 SmoothBrushDirection
        {
            get { return smoothBrush.Direction; }
            set { smoothBrush.Direction = value; }
        }

        public Texture2D SmoothBrushDetail
        {
            get { return smoothBrush.Detail; }
            set { smoothBrush.Detail = value; }
        }

        public Texture2D SmoothBrushShape
        {
            get { return smoothBrush.Shape; }
            set { smoothBrush.Shape = value; }
        }

        public Vector2 SmoothBrushDetailScale
        {
            get { return smoothBrush.DetailScale; }
            set { smoothBrush.DetailScale = value; }
        }

        /// <summary>
        /// Only has an effect while the mouse button is already down, because Update clears
        /// isPainting in any frame without input.
        /// </summary>
        public void StartPaint()
        {
            isPainting = true;
        }

        public void StopPaint()
        {
            isPainting = false;
        }

        public void OnResumePaint()
        {
            isStop = false;
        }

        public void OnStopPaint()
        {
            isStop = true;
        }

        /// <summary>
        /// Sets the same blend on both brushes, so the smooth dabs of a long move erase or blend
        /// just like the end dabs.
        /// </summary>
        public void SetBlendMode(BlendMode pMode) {
            mode = pMode;
            if (mode == BlendMode.AlphaBlend)
            {
                brush.Blend = P3D_BlendMode.AlphaBlend;
                smoothBrush.Blend = P3D_BlendMode.AlphaBlend;
            }

            if (mode == BlendMode.AlphaErase)
            {
                brush.Blend = P3D_BlendMode.AlphaErase;
                smoothBrush.Blend = P3D_BlendMode.AlphaErase;
            }
        }

        public enum BlendMode
        {
            AlphaBlend,
            AlphaErase
        }


        /// <summary>
        /// Last screen position handled. Both Draw overloads use it to skip frames where the
        /// pointer has not moved.
        /// </summary>
        Vector3 _oldMousePos;

        /// <summary>
        /// Maps the input as (s + 1) / 5, with non-positive input treated as 1. For example, 9
        /// gives 2 and 4 gives 1, so calling SetSize(9) and then SetSize(4) doubles the sizes and
        /// step and then halves them back. Input 0 gives 0.4.
        /// </summary>
        public void SetSize(float sizeScale)
        {
            if (sizeScale <= 0)
            {
                sizeScale = 1;
            }
            sizeScale += 1;
            sizeScale /= 5;
            brush.Size *= sizeScale / curScale;
            smoothBrush.Size *= sizeScale / curScale;
            step *= sizeScale / curScale;
            curScale = sizeScale;
        }

        void Update()
        {
            // Releasing all input ends every stroke, so the next press starts fresh and fires
            // OnStartPainting again.
            if (GarraTec.touchCount == 0 && !GarraTec.GetMouseButton(0))
            {
                newHitPos = Vector3.zero;
                oldHitPos = Vector3.zero;
                curPaintObj = null;
                dictOldHitPos.Clear();
                dictOldMousePos.Clear();
                dictPaintObj.Clear();
                isPainting = false;
                return;
            }

            // Reaching here with no touches means the mouse button is held.
            int touchCount = GarraTec.touchCount;
            if (touchCount < 1)
            {
                if (isPainting == false)
                {
                    newHitPos = Vector3.zero;
                    oldHitPos = Vector3.zero;
                    curPaintObj = null;
                    dictOldHitPos.Clear();
                    dictOldMousePos.Clear();
                    dictPaintObj.Clear();
                    return;
                }
                else
                {
                    // Keeps the stroke state, so drawing resumes from the last point once isStop
                    // is cleared.
                    if (isStop)
                    {
                        return;
                    }
                    else
                    {
                        var newMousePos = GarraTec.mousePosition;
                        Draw(newMousePos);
                        return;
                    }
                }
            }
            var touches = GarraTec.touches;
            for (int i = 0; i < touchCount; i++)
            {
                var touch = touches[i];
                int fingerId = touch.fingerId;
                var pos = GarraTec.GetTouchPosition(i);
                Vector3 newMousePos = new Vector3(pos.x, pos.y, 0);
                switch (touch.phase)
                {
                    // Began is skipped; a finger's first dab comes with its first Moved phase.
                    // Stationary and Canceled touches fall to the default case. A canceled
                    // finger's entries stay until all input stops and the first branch clears
                    // them.
                    case TouchPhase.Began:
                        continue;
                    case TouchPhase.Ended:
                        // Dropping the finger's entries makes a reused fingerId start a new
                        // stroke.
                        dictOldHitPos.Remove(fingerId);
                        dictOldMousePos.Remove(fingerId);
                        dictPaintObj.Remove(fingerId);
                        continue;
                    case TouchPhase.Moved:
                        break;
                    default:
                        continue;
                }
                Draw(newMousePos, fingerId);
            }
        }

        /// <summary>
        /// Last screen position for each touch fingerId.
        /// </summary>
        private Dictionary<int, Vector3> dictOldMousePos = new Dictionary<int, Vector3>();
        private List<RaycastHit> allPaintObjs = new List<RaycastHit>();

        /// <summary>
        /// Loads the finger's saved state into the shared fields, then runs the same raycast and
        /// dab logic as the mouse overload, saving the results back under fingerId.
        /// </summary>
        private void Draw(Vector3 newMousePos, int fingerId)
        {
            if (!dictOldMousePos.TryGetValue(fingerId, out _oldMousePos))
            {
                _oldMousePos = new Vector3();
                dictOldMousePos.Add(fingerId, _oldMousePos);
            }
            if (!dictOldHitPos.TryGetValue(fingerId, out oldHitPos))
            {
                oldHitPos = new Vector2();
                dictOldHitPos.Add(fingerId, oldHitPos);
            }
            // A finger with no saved target gets null, so its first hit resets the texture
            // coordinates and fires OnStartPainting.
            if (!dictPaintObj.TryGetValue(fingerId, out curPaintObj))
            {
                curPaintObj = null;
            }
            // A new finger's saved position is the zero vector, so a first move exactly at screen
            // (0,0) is skipped.
            if (newMousePos == _oldMousePos) return;
            if (VLPaintMgr.Instance.CurPaintMode == VLPaintMgr.PaintingMode.SurfacePaint)
            {
                // In surface-paint mode, pointer positions over UI are ignored and not stored.
                if (GarraTec.IsPointerOverUIByVec3(newMousePos)) return;
            }
            _oldMousePos = newMousePos;
            dictOldMousePos[fingerId] = _oldMousePos;

            Ray ray;
            Canvas mc = GameObject.FindWithTag("MainCanvas")?.GetComponent<Canvas>();

            var layer = SE_PubDef.staticItemLayerMask;
            // In object-paint mode with a world-space main canvas, the ray comes from that
            // canvas's camera and tests the UI layer. Otherwise it uses the static item layer.
            if (VLPaintMgr.Instance.CurPaintMode == VLPaintMgr.PaintingMode.ObjectPaint && mc && mc.renderMode == RenderMode.WorldSpace)
            {
                ray = mc.worldCamera.ScreenPointToRay(newMousePos);
                layer = SE_PubDef.uiLayerMask;
            }
            else
            {
                ray = (camera ? camera : Camera.main).ScreenPointToRay(newMousePos);
            }
            // RaycastAll does not sort its hits. Below, the paintable with the highest priority
            // wins, and on equal priority the first one in the array is kept.
            RaycastHit[] hits = Physics.RaycastAll(ray, distance, layer);
            if (hits.Length <= 0) return;
            P3D_Paintable paintObj = null;

            allPaintObjs.Clear();
            for (int i = 0; i < hits.Length; i++)
            {
                var info = hits[i];
                // GetComponentInChildren also checks the collider's own GameObject.
                var priority = info.collider.gameObject.GetComponentInChildren<P3D_Paintable>();
                if (priority != null)
                {
                    if (paintObj == null || priority.priority > paintObj.priority)
                    {
                        paintObj = priority;
                        hitPoint = info;
                    }
                }
            }
            if (paintObj == null)
                return;
            // Changing targets resets both coordinates, so no segment is drawn from a point on
            // another texture.
            if (paintObj != curPaintObj)
            {
                newHitPos = Vector3.zero;
                oldHitPos = Vector3.zero;
            }
            // Selects the main brush first. The long-move branch switches to smoothBrush and
            // always switches back before returning.
            paintObj.GetPainter().SetBrush(brush);
            newHitPos = hitPoint.textureCoord;
            // First dab of a stroke: the start equals the end, so the distance is 0 and one dab
            // lands on the point.
            if (oldHitPos == Vector2.zero)
            {
                oldHitPos = newHitPos;
            }
            if (curPaintObj == null && OnStartPainting != null)
            {
                curPaintObj = paintObj;
                OnStartPainting();
            }
            else
            {
                curPaintObj = paintObj;
            }
            dictPaintObj[fingerId] = curPaintObj;
            Vector2 direction = newHitPos - oldHitPos;
            // Vector2.Angle gives 0 to 180 degrees from up, converted to radians and negated when
            // x is not positive. For example, (1,0) gives π/2, (-1,0) gives -π/2, and a zero
            // direction gives 0.
            float radBetweenDirection = direction == Vector2.zero ? 0 : (Vector2.Angle(direction, Vector2.up) * Mathf.PI / 180);
            radBetweenDirection = direction.x > 0 ? radBetweenDirection : -radBetweenDirection;
            float hitDistance = Vector2.Distance(oldHitPos, newHitPos);
            if (hitDistance > smoothStep)
            {
                // For example, smoothBrush.Size.x 20 and CreateWidth 1000 give 0.017. This value
                // is also the threshold for the next move.
                smoothStep = smoothBrush.Size.x / paintObj.CreateWidth * 0.85f;
                // Example: hitDistance 0.1 and smoothStep 0.02 give halfSteps 10, so dabs land at 0.1,
                // 0.27 ... of the way along the segment.
                float halfSteps = hitDistance / (smoothStep / 2);
                paintObj.GetPainter().Paint(oldHitPos, radBetweenDirection);
                paintObj.GetPainter().SetBrush(smoothBrush);
                // The loop steps 1.7 half-steps at a time, placing smooth dabs about 0.85
                // smoothStep apart from one half-step after the start.
                for (float i = 1; i <= halfSteps - 1; i += 1.7f)
                {
                    Vector2 pos = Vector2.Lerp(oldHitPos, newHitPos, i / halfSteps);
                    paintObj.GetPainter().Paint(pos, radBetweenDirection);
                }
                // Adds one smooth dab a half-step before the end, so the gap before the final main
                // dab stays small.
                Vector2 point = Vector2.Lerp(newHitPos, oldHitPos, 1f / halfSteps);
                paintObj.GetPainter().Paint(point, radBetweenDirection);
                paintObj.GetPainter().SetBrush(brush);
                paintObj.GetPainter().Paint(newHitPos, radBetweenDirection);
            }
            else
            {
                // The loop runs ceil(dabCount) times at fractions i/dabCount, which stay below 1.
                // For example, distance 0.0025 with step 0.001 gives 3.5, so dabs land at 0, 0.29,
                // 0.57 and 0.86. The end point becomes the start of the next frame's segment.
                float dabCount = hitDistance / step + 1;
                for (int i = 0; i < dabCount; i++)
                {
                    Vector3 pos = Vector2.Lerp(oldHitPos, newHitPos, (float)i / dabCount);
                    paintObj.GetPainter().Paint(pos, radBetweenDirection);
                }
            }
            oldHitPos = newHitPos;
            // Saves the end point so this finger's next move continues from here.
            dictOldHitPos[fingerId] = oldHitPos;
        }

        /// <summary>
        /// Single-pointer version. Its state lives only in the shared fields, which persist between
        /// frames until Update resets them on release.
        /// </summary>
        private void Draw(Vector3 newMousePos)
        {
            if (newMousePos == _oldMousePos) return;
            if (VLPaintMgr.Instance.CurPaintMode == VLPaintMgr.PaintingMode.SurfacePaint)
            {
                if (GarraTec.IsPointerOverUIByVec3(newMousePos)) return;
            }

            _oldMousePos = newMousePos;

            Ray ray;
            Canvas mc = GameObject.FindWithTag("MainCanvas")?.GetComponent<Canvas>();

            var layer = SE_PubDef.staticItemLayerMask;
            if (VLPaintMgr.Instance.CurPaintMode == VLPaintMgr.PaintingMode.ObjectPaint && mc && mc.renderMode == RenderMode.WorldSpace)
            {
                ray = mc.worldCamera.ScreenPointToRay(newMousePos);
                layer = SE_PubDef.uiLayerMask;
            }
            else
            {
                ray = (camera ? camera : Camera.main).ScreenPointToRay(newMousePos);
            }
            RaycastHit[] hits = Physics.RaycastAll(ray, distance, layer);
            if (hits.Length <= 0) return;
            P3D_Paintable paintObj = null;

            allPaintObjs.Clear();
            for (int i = 0; i < hits.Length; i++)
            {
                var info = hits[i];
                var priority = info.collider.gameObject.GetComponentInChildren<P3D_Paintable>();
                if (priority != null)
                {
                    if (paintObj == null || priority.priority > paintObj.priority)
                    {
                        paintObj = priority;
                        hitPoint = info;
                    }
                }
            }
            if (paintObj == null)
                return;
            if (paintObj != curPaintObj)
            {
                newHitPos = Vector3.zero;
                oldHitPos = Vector3.zero;
            }
            paintObj.GetPainter().SetBrush(brush);
            newHitPos = hitPoint.textureCoord;
            if (oldHitPos == Vector2.zero)
            {
                oldHitPos = newHitPos;
            }
            // curPaintObj stays set between mouse frames, so this fires only on the first hit
            // after a release or after ClearCurPaintObj.
            if (curPaintObj == null && OnStartPainting != null)
            {
                curPaintObj = paintObj;
                OnStartPainting();
            }
            else
            {
                curPaintObj = paintObj;
            }
            Vector2 direction = newHitPos - oldHitPos;
            float radBetweenDirection = direction == Vector2.zero ? 0 : (Vector2.Angle(direction, Vector2.up) * Mathf.PI / 180);
            radBetweenDirection = direction.x > 0 ? radBetweenDirection : -radBetweenDirection;
            float hitDistance = Vector2.Distance(oldHitPos, newHitPos);
            if (hitDistance > smoothStep)
            {
                smoothStep = smoothBrush.Size.x / paintObj.CreateWidth * 0.85f;
                float halfSteps = hitDistance / (smoothStep / 2);
                paintObj.GetPainter().Paint(oldHitPos, radBetweenDirection);
                paintObj.GetPainter().SetBrush(smoothBrush);
                for (float i = 1; i <= halfSteps - 1; i += 1.7f)
                {
                    Vector2 pos = Vector2.Lerp(oldHitPos, newHitPos, i / halfSteps);
                    paintObj.GetPainter().Paint(pos, radBetweenDirection);
                }
                Vector2 point = Vector2.Lerp(newHitPos, oldHitPos, 1f / halfSteps);
                paintObj.GetPainter().Paint(point, radBetweenDirection);
                paintObj.GetPainter().SetBrush(brush);
                paintObj.GetPainter().Paint(newHitPos, radBetweenDirection);
            }
            else
            {
                float dabCount = hitDistance / step + 1;
                for (int i = 0; i < dabCount; i++)
                {
                    Vector3 pos = Vector2.Lerp(oldHitPos, newHitPos, (float)i / dabCount);
                    paintObj.GetPainter().Paint(pos, radBetweenDirection);
                }
            }
            oldHitPos = newHitPos;
        }

    }
}
