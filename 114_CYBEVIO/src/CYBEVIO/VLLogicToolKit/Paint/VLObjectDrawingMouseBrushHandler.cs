/*
 * Paints onto P3D_Paintable surfaces under the mouse while painting is switched on. Each
 * FixedUpdate casts a ray from the main camera through the mouse position. It takes the first hit
 * whose object has both a VLGraffitiObj and a P3D_Paintable in its hierarchy, then stamps the
 * shared brush along the straight UV line from the previous hit to the new one. Wrapper properties
 * pass settings through to the brush, and SetSize also rescales the stamp spacing. Create returns
 * the component on a GameObject found by name, or creates that GameObject with a new component.
 */
namespace CYBEVIO.VLLogicToolKit.Paint
{
    using System;
    using UnityEngine;
    using CYBEVIO.VLPaint;
    using global::VLPaint.Common;
    using global::VLPaint.PelmeNo;
    using VLPaint3D.Common;

    public class VLObjectDrawingMouseBrushHandler : MonoBehaviour
    {
        public enum BlendMode
        {
            AlphaBlend = 0,
            AlphaErase,
        }

        public float distance = 1000;
        /// <summary>
        /// Raised when painting reaches a surface while no current surface is recorded;
        /// ClearCurPaintObj makes it fire again on the next stroke.
        /// </summary>
        public Action OnStartPainting = null;

        public P3D_Brush brush = null;
        public bool isPainting = false;
        /// <summary>
        /// UV coordinates of the current and previous hit. Vector2.zero in oldHitPos means there is
        /// no previous point, so a real hit at UV (0,0) also starts a fresh stroke.
        /// </summary>
        private Vector2 newHitPos = Vector2.zero;
        private Vector2 oldHitPos = Vector2.zero;
        private RaycastHit hitPoint;
        private BlendMode mode;
        /// <summary>
        /// UV distance between stamps; a smaller step gives more stamps per stroke.
        /// </summary>
        public float step = 0.001f;
        /// <summary>
        /// Size multiplier last applied, so SetSize can rescale relative to it.
        /// </summary>
        private float curScale = 1;
        private P3D_Paintable curPaintObj;        
        public P3D_Paintable CurPaintObj
        {
            get { return curPaintObj; }
        }

        public void ClearCurPaintObj()
        {
            curPaintObj = null;
        }

        public static VLObjectDrawingMouseBrushHandler Create()
        {
            VLObjectDrawingMouseBrushHandler brushHandler = null;
            // Looked up by name so a single object is reused; if that object lacks the component,
            // null is returned.
            var brushHandlerItem = GameObject.Find("VLObjectDrawingMouseBrushHandler");
            if(brushHandlerItem)
            {
                brushHandler = brushHandlerItem.GetComponent<VLObjectDrawingMouseBrushHandler>();
            }
            else
            {
                brushHandlerItem = new GameObject("VLObjectDrawingMouseBrushHandler");
                brushHandler = brushHandlerItem.AddComponent<VLObjectDrawingMouseBrushHandler>();                                
            }
            return brushHandler;
        }

        private void Awake()
        {
            // Each handler owns one brush, which is handed to every surface it paints.
            brush = new P3D_Brush();
            brush.Color = Color.black;
        }

        public float Opacity
        {
            get { return brush.Opacity; }
            set
            {
                brush.Opacity = value;
            }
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
            get { return brush.Detail; }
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
        /// 开始绘画
        /// </summary>
        public void StartPaint()
        {
            isPainting = true;
        }

        /// <summary>
        /// 停止绘画
        /// </summary>
        public void StopPaint()
        {
            isPainting = false;
        }

        /// <summary>
        /// 设置混合模式
        /// </summary>
        /// <param name="pMode"></param>
        public void SetBlendMode(BlendMode pMode)
        {
            mode = pMode;
            if (mode == BlendMode.AlphaBlend)
            {
                brush.Blend = P3D_BlendMode.AlphaBlend;
            }
            if (mode == BlendMode.AlphaErase)
            {
                brush.Blend = P3D_BlendMode.AlphaErase;
            }
        }

        /// <summary>
        /// 设置笔刷大小倍数
        /// </summary>
        /// <param name="sizeScale"></param>
        public void SetSize(float sizeScale)
        {
            // The argument is divided by 5 and applied as a ratio to the previous multiplier, so
            // calls don't compound. From curScale 1, SetSize(10) gives 2 and doubles Size and
            // step; a later SetSize(5) gives 1 and halves both back.
            sizeScale /= 5;
            brush.Size *= (sizeScale / curScale);
            step *= (sizeScale / curScale);
            curScale = sizeScale;
        }

        void FixedUpdate()
        {
            // Resetting both points ends the stroke, so the next stroke is not joined to the old
            // position.
            if(!isPainting)
            {
                newHitPos = Vector3.zero;
                oldHitPos = Vector3.zero;
                return;
            }
            // Only colliders on the edit layer mask count. RaycastAll results are not sorted by
            // distance, so the first match in the array is used, not necessarily the nearest.
            var ray = Physics.RaycastAll(Camera.main.ScreenPointToRay(GarraTec.mousePosition), distance, SE_PubDef.EditLayerMask);
            P3D_Paintable paintable = null;            
            if (ray.Length > 0)
            {
                for (int i = 0; i < ray.Length; i++)
                {
                    var hit = ray[i];
                    // Each component is looked for on the hit object and its children first, then
                    // on its parents.
                    var graffitiObj = hit.collider.gameObject.GetComponentInChildren<VLGraffitiObj>();
                    if (graffitiObj == null)
                    {
                        graffitiObj = hit.collider.gameObject.GetComponentInParent<VLGraffitiObj>();
                    }
                    // Only a hit with both components leaves paintable set; otherwise it is cleared.
                    paintable = hit.collider.gameObject.GetComponentInChildren<P3D_Paintable>();
                    if (paintable == null)
                    {
                        paintable = hit.collider.gameObject.GetComponentInParent<P3D_Paintable>();
                    }
                    if (graffitiObj && paintable)
                    {
                        hitPoint = hit;
                        break;
                    }
                    paintable = null;
                }
                if (paintable != null)
                {
                    // Moving to another surface restarts the stroke, so no line is drawn across
                    // two different textures' UVs.
                    if (paintable != curPaintObj)
                    {
                        newHitPos = Vector3.zero;
                        oldHitPos = Vector3.zero;
                    }
                    // The brush is handed to the surface's painter on every step, so property
                    // changes take effect at once.
                    paintable.GetPainter().SetBrush(brush);
                    newHitPos = hitPoint.textureCoord;
                    // At the first point of a stroke, start and end coincide and one stamp is
                    // drawn.
                    if (oldHitPos == Vector2.zero)
                    {
                        oldHitPos = newHitPos;
                    }

                    //调用回调函数，只要开始绘制时要回调
                    if (curPaintObj == null)
                    {
                        curPaintObj = paintable;
                        if (OnStartPainting != null) OnStartPainting();
                    }
                    else
                    {
                        curPaintObj = paintable;
                    }

                    // Stamp count is UV distance over step, plus one. A distance of 0.01 with step
                    // 0.001 gives 11, and the loop runs i = 0..10 at t = i/11. The new point
                    // itself becomes the first stamp of the next step; a distance of 0 gives a
                    // single stamp.
                    float paintSpace = Vector2.Distance(oldHitPos, newHitPos) / step + 1;
                    for (int i = 0; i < paintSpace; ++i)
                    {
                        Vector2 paintPos = Vector2.Lerp(oldHitPos, newHitPos, (float)i / paintSpace);
                        paintable.GetPainter().Paint(paintPos, 0);
                    }
                    oldHitPos = newHitPos;
                }
            }
        }
    }
}
