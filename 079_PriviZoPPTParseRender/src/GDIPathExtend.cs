/*
 * Extension methods that measure, as a PRect, the area a GraphicsPath covers once it is stroked
 * with a pen.
 */
using System.Drawing.Drawing2D;
using System.Drawing;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// GraphicsPathExtend
    /// </summary>
    internal static class GDIPathExtend
    {
        /// <summary>
        /// 获取真实绘制范围
        /// </summary>
        /// <param name="path"></param>
        /// <param name="pen"></param>
        /// <returns></returns>
        public static PRect GetRealBounds(this GraphicsPath path, Pen pen)
        {
            if (pen == null)
            {
                return new PRect(path.GetBounds());
            }
            // Widen changes the path it is called on, so it runs on a clone and the caller's path
            // keeps its shape. The clone is disposed once its bounds are read.
            var newPath = path.Clone() as GraphicsPath;
            newPath.Widen(pen);
            PRect rect = new PRect(newPath.GetBounds());
            newPath.Dispose();
            return rect;
        }

        /// <summary>
        /// 获取真实绘制范围
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static PRect GetRealBounds(this GraphicsPath path)
        {
            // This overload always takes the widened branch with a zero-width white pen, rather
            // than the plain GetBounds branch used for a null pen.
            Pen pen = new Pen(Color.White, 0);
            PRect rect = GetRealBounds(path, pen);
            pen.Dispose();
            return rect;
        }
    }
}
