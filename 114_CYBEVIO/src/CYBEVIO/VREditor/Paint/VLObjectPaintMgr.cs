/*
 * Lets the user paint or erase textures on scene objects with the mouse, through a single brush
 * handler. Init creates the handler and its brush shape, and the other methods do nothing until it
 * exists. StartPaint sets alpha blending and the paint cursor, then starts one per-frame
 * coroutine. That coroutine turns mouse or three-finger input into stroke start and stop calls.
 * StartErase and StopErase only switch the blend mode, so erasing works inside a painting session.
 * StopPaint stops the coroutine and the handler and restores the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CYBEVIO.VLPaint;
using CYBEVIO.VLLogicToolKit.Paint;
using VLPaint.PelmeNo;

namespace CYBEVIO.VREditor.Paint
{
    /// <summary>
    /// 用于在场景物体中进行贴图绘制
    ///  1.绘图类
    ///  2.橡皮擦
    /// </summary>
    public class VLObjectPaintMgr : IVLSingleton<VLObjectPaintMgr>
    {
        /// <summary>
        /// Created once by Init and reused for all later sessions.
        /// </summary>
        private VLObjectDrawingMouseBrushHandler brushHandler;

        public bool IsPainting { get; set; } = false;

        public void Init()
        {
            if (brushHandler == null)
            {
                brushHandler = VLObjectDrawingMouseBrushHandler.Create();
                // The brush shape is the texture behind a circle sprite loaded by asset name.
                brushHandler.Shape = global::VLPaint.PelmeNo.ResourceLoaderHelper.Instance.LoadAssetByName<Sprite>("DLLInside/UI/CircleShape7").texture;
            }
        }

        public void SetPaintWidth(float width)
        {
            // Widths of zero or less are rejected before reaching the handler.
            if (width <= 0)
            {
                Debug.LogError("Width cannot be less than or equal to 0!");
                return;
            }
            if (brushHandler != null)
            {
                brushHandler.SetSize(width);
            }
        }

        public void SetColor(Color color)
        {
            if (brushHandler != null)
            {
                brushHandler.Color = color;
            }
        }

        /// <summary>
        /// 开始绘制
        /// </summary>
        public void StartPaint()
        {
            if (brushHandler != null)
            {
                // Starting always resets to AlphaBlend, so an erase mode left from an earlier
                // session does not carry over.
                brushHandler.SetBlendMode(VLObjectDrawingMouseBrushHandler.BlendMode.AlphaBlend);
            }
            // 修改鼠标样式
            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_PAINT);
            IsPainting = true;
            StartMouseOperateCoroutine();
        }

        /// <summary>
        /// Handle of the running input coroutine; null means none is running.
        /// </summary>
        private IEnumerator m_MouseOperate = null;
        private void StartMouseOperateCoroutine()
        {
            // Calling StartPaint again does not start a second coroutine.
            if (m_MouseOperate == null)
            {
                m_MouseOperate = OnHandlerMouseOperate();
                VLCoroutineManager.StartCoroutine(m_MouseOperate);
            }
        }

        private void StopMouseOperateCoroutine()
        {
            if (m_MouseOperate != null)
            {
                VLCoroutineManager.StopCoroutine(m_MouseOperate);
                m_MouseOperate = null;
            }
        }

        private IEnumerator OnHandlerMouseOperate()
        {
            while (true)
            {
                // Yields first, so input is checked from the next frame on, once per frame.
                yield return null;
                if (IsPainting)
                {
                    if (GarraTec.GetMouseButtonDown(0))
                    {
                        OnHandlerMouseDown();
                    }
                    // If a press and a release happen in the same frame, the stroke starts and
                    // then stops.
                    if (GarraTec.GetMouseButtonUp(0) || GarraTec.GetThreeFingerUp())
                    {
                        OnHandlerMouseUp();
                    }
                }
            }
        }

        /// <summary>
        /// 停止绘制
        /// </summary>
        public void StopPaint()
        {
            VL_CursorEventMgr.Instance.SetCursor(VL_CursorType.CURSOR_DEFAULT);
            // Stops the coroutine before clearing IsPainting, so no input is handled after this
            // call.
            StopMouseOperateCoroutine();
            IsPainting = false;
            if (brushHandler)
            {
                brushHandler.StopPaint();
            }
        }

        /// <summary>
        /// 开始擦除
        /// </summary>
        public void StartErase()
        {
            // Only the blend mode changes, and strokes still start from the painting coroutine.
            if (brushHandler)
            {
                brushHandler.SetBlendMode(VLObjectDrawingMouseBrushHandler.BlendMode.AlphaErase);
            }
        }

        /// <summary>
        /// 停止擦除
        /// </summary>
        public void StopErase()
        {
            if (brushHandler)
            {
                brushHandler.SetBlendMode(VLObjectDrawingMouseBrushHandler.BlendMode.AlphaBlend);
            }
        }

        /// <summary>
        /// 响应鼠标按下事件
        /// </summary>
        void OnHandlerMouseDown()
        {
            if (brushHandler)
            {
                brushHandler.StartPaint();
                // The start callback is set again on every press.
                brushHandler.OnStartPainting = OnStartPainting;
            }
        }

        private void OnStartPainting()
        {
        }

        /// <summary>
        /// 响应鼠标拾起事件
        /// </summary>
        void OnHandlerMouseUp()
        {
            // 清除当前正在绘制的物体上的贴图数据
            if (brushHandler)
            {
                brushHandler.StopPaint();

                // After each stroke, the handler's current paint object is cleared so the next
                // press starts fresh.
                if (brushHandler.CurPaintObj)
                {
                    brushHandler.ClearCurPaintObj();
                }
            }
        }
    }

}
