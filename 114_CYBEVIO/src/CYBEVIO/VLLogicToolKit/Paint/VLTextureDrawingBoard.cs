/*
 * Wraps one drawing-board GameObject with its id, its P3D_Paintable surface and its
 * VLDrawingBoardTransformHandler. Init must run after Display is set; it routes the handler's show
 * and hide completions to this board's OnShow and OnHide, passing the board. Show activates the
 * object before the scale-in, while Hide deactivates it only after the shrink finishes. The
 * painted texture can be read out as PNG bytes from the first child renderer and loaded back
 * through the paintable found under Display.
 */
namespace CYBEVIO.VLLogicToolKit.Paint
{
    using System;
    using UnityEngine;
    using CYBEVIO.VLPaint;
    using global::VLPaint.PelmeNo;

    public class VLTextureDrawingBoard
    {
        public string GUID { get; set; }
        public GameObject Display { get; set; }
        public P3D_Paintable Paintable { get; set; }

        public VLDrawingBoardTransformHandler transformHandler;

        public Action<VLTextureDrawingBoard> OnShow = null;
        public Action<VLTextureDrawingBoard> OnHide = null;

        public void Init()
        {            
            // Display must carry the handler; the factory adds it before calling Init.
            transformHandler = Display.GetComponent<VLDrawingBoardTransformHandler>();
            transformHandler.OnShow = OnShowFinish;
            transformHandler.OnHide = OnHideFinish;
        }

        public void Destroy()
        {
            if (Display)
            {
                // Destroying Display also removes the handler and paintable components on it; the
                // fields are then nulled so the board holds no references to destroyed objects.
                GameObject.Destroy(Display);
            }
            Display = null;
            GUID = null;
            transformHandler = null;
            OnShow = null;
            OnHide = null;
            Paintable = null;
        }

        /// <summary>
        /// 显示
        /// </summary>
        public void Show()
        {
            Display.gameObject.SetActive(true);
            transformHandler.Show(() =>
            {
            });
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public void Hide()
        {
            transformHandler.Hide(() =>
            {
                // Deactivation waits for the tween to end, so the shrink stays visible.
                Display.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// 设置可见性
        /// </summary>
        /// <param name="active"></param>
        public void SetActive(bool active)
        {
            Display.gameObject.SetActive(active);
        }

        private void OnShowFinish()
        {
            if (OnShow != null) OnShow(this);
        }

        private void OnHideFinish()
        {
            if (OnHide != null) OnHide(this);
        }

        /// <summary>
        /// 清理绘画
        /// </summary>
        public void ClearPaint()
        {
            if (Paintable)
            {               
                Paintable.SetDefaultTexture();
            }
        }

        /// <summary>
        /// 获取绘画对象的字节信息
        /// </summary>
        /// <returns></returns>
        public byte[] GetTextureBytes()
        {
            byte[] data = null;
            var renderer = Display.GetComponentInChildren<Renderer>();
            if (renderer)
            {
                // Only a Texture2D main texture is encoded; otherwise the method returns null.
                // EncodeToPNG needs a readable texture.
                var t2d = renderer.material.mainTexture as Texture2D;
                if (t2d)
                {
                    data = t2d.EncodeToPNG();
                }
            }
            return data;
        }

        /// <summary>
        /// 字节流数据转换成贴图
        /// </summary>
        /// <param name="data"></param>
        public void SetTextureBytes(byte[] data)
        {
            // Searches Display again for the paintable instead of using the Paintable property.
            var paintable = Display.GetComponentInChildren<P3D_Paintable>();
            if (paintable)
            {
                paintable.SetTexture(data);
            }
        }
    }
}
