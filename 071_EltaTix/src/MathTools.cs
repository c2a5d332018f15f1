/*
 * Writes formula images to PNG files using System.Drawing. One method decodes a base64 image sent
 * by the web page; the other renders plain text onto a bitmap sized to fit it. Both public methods
 * catch every exception and only log it, so the caller is never told a write failed and keeps
 * using the path it passed in.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using EvvoTix.CefHelper;
using UnityEngine;
using System.IO;
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;

namespace EltaTix
{
    public class MathTools
    {
        public static void GetImageFromBase64(string filePath,string imageBase64)
        {
            try
            {

                // Convert base64 string to byte array
                byte[] imageBytes = Convert.FromBase64String(imageBase64);

                using (MemoryStream ms = new MemoryStream(imageBytes))
                {
                    // Instance new Bitmap using  MemoryStream
                    Bitmap pic = new Bitmap(ms);
                    // The stream-backed bitmap is copied into a new Bitmap, and that copy is the
                    // one saved, since GDI+ keeps a bitmap built from a stream tied to that
                    // stream.
                    var image = new Bitmap(pic);
                    ms.Close();
                    image.Save(filePath, ImageFormat.Png);
                    image.Dispose();
                    pic.Dispose();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("GetImageFromBase64:" + e);
                
            }
        }

        public static void CreateTextImage(string filePath,string text)
        {
            try
            {
                // Draws in the SimSun font at 14 points on a fully transparent white background;
                // Rectangle.Empty makes TextToBitmap size the image from the text.
                Font font = new Font("宋体", 14f);
                Bitmap bitmap = TextToBitmap(text,font, Rectangle.Empty,Color.Black, Color.FromArgb(0, Color.White));
                bitmap.Save(filePath,ImageFormat.Png);
                bitmap.Dispose();
            }
            catch (Exception e)
            {
                Debug.LogError("CreateTextImage:" + e);
            }
        }
        private static Bitmap TextToBitmap(string text, Font font, Rectangle rect, Color fontcolor, Color backColor)
        {
            Graphics g;
            Bitmap bmp;
            // MeasureTrailingSpaces keeps trailing spaces in the measured width, so they are not
            // cut off the image.
            StringFormat format = new StringFormat(StringFormatFlags.MeasureTrailingSpaces);
            // With an empty rect the text is measured on a throwaway 1x1 bitmap, then each side
            // has one added and is truncated, so a measured 83.4 x 18.7 gives an 84 x 19 image.
            if (rect == Rectangle.Empty)
            {
                bmp = new Bitmap(1, 1);
                g = Graphics.FromImage(bmp);
                var sizef = g.MeasureString(text, font, PointF.Empty, format);
                int width = (int)(sizef.Width + 1);
                int height = (int)(sizef.Height + 1);
                rect = new Rectangle(0, 0, width, height);
                bmp.Dispose();

                bmp = new Bitmap(width, height);
            }
            else
            {
                bmp = new Bitmap(rect.Width, rect.Height);
            }

            g = Graphics.FromImage(bmp);
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
            // The background fill covers rect, which is the whole bitmap when the size was
            // measured.
            g.FillRectangle(new SolidBrush(backColor), rect);
            g.DrawString(text, font, Brushes.Black, rect, format);
            return bmp;
        }
    }
}
