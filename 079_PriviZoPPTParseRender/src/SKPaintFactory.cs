/*
 * Turns a FillParam into a SkiaSharp SKPaint for a canvas of a given rectangle.
 * SKPaintFactory.GetPaint switches on the fill type and hands off to one helper class per kind:
 * solid fills set a colour, while gradients and textures build a shader sized from
 * canvasParam.rect. A null result means there is nothing to paint, as with FillType.None or an
 * unhandled type, so callers have to check it.
 */
using SkiaSharp;

namespace PriviZo.PPTParseRender

{
    internal class BackgroundPaintFactory
    {
        public static SKPaint GetPaint(BackgroundFillParam param)
        {
            return null;
        }
    }

    internal class GradientPaintFactory
    {
        /// <summary>
        /// Builds the gradient shader over an area from 0,0 to width by height, taken from the
        /// canvas rectangle.
        /// </summary>
        public static SKPaint GetPaint(GradientFillParam param, CanvasParam canvasParam)
        {
            SKPaint paint = new SKPaint();
            PRect rect = canvasParam.rect;
            float width = rect.Width;
            float height = rect.Height;
            SKRect skBounds = SKRect.Create(0, 0, width, height);
            switch (param.gradientType)
            {
                //left - right
                case GradientType.Linear:
                    // The unrotated axis runs left to right through the vertical middle, so angle
                    // 0 gives a horizontal gradient and 90 turns it vertical.
                    SKPoint points1 = new SKPoint(0, height*0.5f);
                    SKPoint points2 = new SKPoint(width, height*0.5f);
                    SKColor[] colors1 = null;
                    float[] pos1 = null;
                    GenerateSKGradientData(param, ref colors1, ref pos1);
                    // The rotation pivots around the rect centre, so rotated gradients stay on
                    // the shape for any angle.
                    SKMatrix matrix = SKMatrix.MakeRotationDegrees(param.angle, width * 0.5f, height * 0.5f);
                    paint.Shader = SKShader.CreateLinearGradient(points1, points2, colors1, pos1,
                        SKShaderTileMode.Clamp, matrix);
                    break;
                //center mid
                case GradientType.Radial:
                    // centerRect holds ratios, so Left 0.5 and Top 0.5 on a 200x100 canvas put the
                    // centre at 100,50; the radius reaches the farthest corner of the canvas.
                    SKPoint center = new SKPoint(param.centerRect.Left * width, param.centerRect.Top* height);
                    SKColor[] colors2 = null;
                    float[] pos2 = null;
                    GenerateSKGradientData(param, ref colors2, ref pos2);
                    // dx and dy are the distances to the farther edge on each axis. With the
                    // centre at 100,50 on a 200x100 canvas they are 100 and 50, which gives a
                    // radius of about 111.8.
                    float dx = System.Math.Max(center.X, width - center.X);
                    float dy = System.Math.Max(center.Y, height - center.Y);
                    float radius = (float) System.Math.Sqrt(dx * dx + dy * dy);
                    paint.Shader = SKShader.CreateRadialGradient(center, radius, colors2, pos2,
                        SKShaderTileMode.Clamp);
                    break;
                case GradientType.Rectangle:
                    break;
                case GradientType.Path:
                    break;
                case GradientType.TitleShadowRect:
                    break;
            }

            return paint;
        }

        /// <summary>
        /// Copies the stops in list order into the parallel colour and position arrays that Skia
        /// takes, passing the positions through unchanged.
        /// </summary>
        private static void GenerateSKGradientData(GradientFillParam param, ref SKColor[] colors, ref float[] pos)
        {
            int count = param.gradientPropList.Count;
            colors = new SKColor[count];
            pos = new float[count];
            for (int i = 0; i < count; i++)
            {
                var prop = param.gradientPropList[i];
                colors[i] = prop.colorInfo;
                pos[i] = prop.position;
            }
        }
        
        
    }

    internal class HatchPaintFactory
    {
        public static SKPaint GetPaint(HatchFillParam param)
        {
            return null;
        }
    }

    internal class SolidPaintFactory
    {
        public static SKPaint GetPaint(SolidFillParam param)
        {
            SKPaint paint = new SKPaint();
            paint.Color = param.solidColor;
            return paint;
        }
    }

    internal class TexturePaintFactory
    {
        /// <summary>
        /// Repeat tiles the image at its own size, while None and Stretch both scale it to the
        /// canvas. Any other repeat value returns null.
        /// </summary>
        public static SKPaint GetPaint(TextureFillParam param, CanvasParam canvasParam)
        {
            SKPaint paint = null;
            switch (param.repeat)
            {
               
                case RepeatType.Repeat:
                    paint = GetRepeatPaint(param, canvasParam);
                    break;
                case RepeatType.None:
                case RepeatType.Stretch:
                    paint = GetStretchPaint(param, canvasParam);
                    break;
            }

            return paint;

        }

        /// <summary>
        /// imagePath is decoded as a file, and if decoding returns null the paint comes back
        /// without a shader.
        /// </summary>
        private static SKPaint GetRepeatPaint(TextureFillParam param, CanvasParam canvasParam)
        {
            SKPaint paint = new SKPaint();
            using (SKBitmap originSkBitmap = SKBitmap.Decode(param.imagePath))
            {
                if (originSkBitmap != null)
                {
                    SKShader shader = SKShader.CreateBitmap(originSkBitmap, SKShaderTileMode.Repeat,
                        SKShaderTileMode.Repeat);
                    paint.Shader = shader;
                }                              
            }
             return paint;
        }

        /// <summary>
        /// Draws the image scaled into a bitmap of the canvas size, truncated to whole pixels, then
        /// wraps it in a clamped shader so it covers the canvas exactly once. If the image cannot
        /// be loaded, the bitmap stays cleared to transparent.
        /// </summary>
        private static SKPaint GetStretchPaint(TextureFillParam param, CanvasParam canvasParam)
        {
            SKPaint paint = new SKPaint();
            PRect rect = canvasParam.rect;
            using (SKBitmap skBitmap = new SKBitmap((int) rect.Width, (int) rect.Height, false))
            {
                using (SKCanvas skCanvas = new SKCanvas(skBitmap))
                {
                    skCanvas.Clear();
                    using (SKImage skImg = SKImage.FromEncodedData(param.imagePath))
                    {
                        if (skImg != null)
                        {
                            skCanvas.DrawImage(skImg, SKRect.Create(0, 0, skImg.Width, skImg.Height), 
                                SKRect.Create(0, 0, rect.Width, rect.Height),null);
                        }
                    }
                }
                SKShader shader = SKShader.CreateBitmap(skBitmap, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp);
                paint.Shader = shader;             
            }
            return paint;
        }

    
    }

    public class SKPaintFactory
    {
        public static SKPaint GetPaint(FillParam fillParam, CanvasParam canvasParam)
        {
            SKPaint paint = null;
            
            switch (fillParam.fillType)
            {
                case FillType.None:
                    break;
                case FillType.Solid:
                    paint = SolidPaintFactory.GetPaint(fillParam.solidFillParam);
                    break;
                case FillType.Gradient:
                    paint = GradientPaintFactory.GetPaint(fillParam.gradientFillParam, canvasParam);
                    break;
                case FillType.Texture:
                    paint = TexturePaintFactory.GetPaint(fillParam.textureFillParam, canvasParam);
                    break;
                case FillType.Hatch:
                    paint = HatchPaintFactory.GetPaint(fillParam.hatchFillParam);
                    break;
                case FillType.Background:
                    paint = BackgroundPaintFactory.GetPaint(fillParam.backgroundFillParam);
                    break;
            }

            return paint;
        }
       
    }
}
