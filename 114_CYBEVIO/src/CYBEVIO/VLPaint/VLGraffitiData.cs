using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Brush settings holder; the shared name strings are static rather than const, so they can be
    /// reassigned at runtime.
    /// </summary>
    public class VLGraffitiData
    {
        /// <summary>
        /// 开始喷绘
        /// </summary>
        public static string START_PAINT = "VLGraffitiBrush_StartPaint";
        /// <summary>
        /// 结束喷绘
        /// </summary>
        public static string STOP_PAINT = "VLGraffitiBrush_EndPaint";
        /// <summary>
        /// 设置参数
        /// </summary>
        public static string SET_PAINT = "VLGraffitiBrush_SetPaint";

        /// <summary>
        /// Range on Opacity only limits an Inspector slider; nothing here clamps Opacity, Size or
        /// DetailScale when set from code.
        /// </summary>
        public string      Name      = "Default";
        /// <summary>
		/// 笔刷混合模式
		/// </summary>
		public P3D_BlendMode  Blend;
        /// <summary>
        /// Paint brush color
        /// </summary>
		public Color       Color     = Color.white;
        /// <summary>
        /// Paint brush Opacity
        /// </summary>
		[Range(0.0f, 1.0f)]
        public float       Opacity   = 1.0f;
        /// <summary>
        /// Size of shape in world space
        /// </summary>
		public Vector2     Size      = new Vector2(10, 10);
        /// <summary>
        /// Direction for line shapes in shape UV space (XY or Orthogonal), or normal for decal shapes in world space (XYZ).
        /// </summary>
		public Vector2     Direction;
        /// <summary>
        /// (Required) Shape texture
        /// </summary>
		public Texture2D   Shape;
        /// <summary>
        /// (Optional) Detail texture, think of it like a subtext shape
        /// </summary>
		public Texture2D   Detail;
        /// <summary>
        /// Multipler applied to the detail UV coordinates
        /// </summary>
		public Vector2     DetailScale = new Vector2(0.5f, 0.5f);
    }
}
