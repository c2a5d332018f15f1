using System.Drawing;
using System.Drawing.Drawing2D;
using _3DPPT_IMAGE.GDIImage;
using UnityEngine;
using PriviZo.DataProvider.BaseData.Fill;
using Graphics = System.Drawing.Graphics;

namespace _3DPPT_IMAGE.GDI.Fill
{
    internal class GDIBackgroundFillHandler
    {
        /// <summary>
        /// The picture fill laid over the whole background area, cut to the part under rect (both
        /// in the same space): the shape shows the page background behind it.
        /// </summary>
        public static Texture2D GetTexture(TextureFillData param, Rect backgroundArea, Rect rect)
        {
            int width = (int)rect.width;
            int height = (int)rect.height;
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                using (Graphics graphic = Graphics.FromImage(bitmap))
                {
                    using (TextureBrush brush = GDITextureFillHandler.GetBrush(param, (int)backgroundArea.width, (int)backgroundArea.height))
                    {
                        if (brush != null)
                        {
                            brush.TranslateTransform(backgroundArea.x - rect.x, backgroundArea.y - rect.y, MatrixOrder.Append);
                            graphic.FillRectangle(brush, new Rectangle(0, 0, width, height));
                        }
                    }
                }
                float transparency = 1 - Mathf.Clamp01(param.transparency);
                return bitmap.DrawToBGRATex2D(transparency);
            }
        }
    }
}
