/*
 * Turns parsed slide lines and shapes into drawing parameters. A line's endpoints are made
 * relative to its bounding rect's origin. A shape's size is capped at 4096 on its longer side with
 * the aspect ratio kept. Its fill is converted, and a background fill takes on the page's
 * background settings.
 */
using PriviZo.PPTParse;
using PriviZo.PPTParseRender;
using UnityEngine;

namespace SylaTec.LO
{
public class SvgDrawer
{
    //根据LOSlideLineData,生成绘制直线的参数
    public static CustomLine GetDrawShape(LOSlideLineData itemLine)
    {
        if (itemLine == null)
        {
            return null;
        }

        var item = new CustomLine();
        item.lineInfo = itemLine.LineInfo;
        item.points = new Vector2[2];
        // Example: start (150, 80) in a rect at (100, 50) gives (50, 30).
        item.points[0] = new Vector2(itemLine.startX - itemLine.rect.x, itemLine.startY - itemLine.rect.y);
        item.points[1] = new Vector2(itemLine.endX - itemLine.rect.x, itemLine.endY - itemLine.rect.y);
        return item;
    }

    public static CustomShape GetDrawShape(LOSlideShapeData itemShape, LOSlidePageData pageData)
    {
        if (itemShape == null)
        {
            return null;
        }

        float w = itemShape.rect.width;
        float h = itemShape.rect.height;
        float scale = 1f;
        // Example: 8192 by 2048 gives scalew 2 and scaleh 0.5, so scale is 0.5 and the size
        // becomes 4096 by 1024; equal ratios take the else branch with the same result.
        if (w > 4096 || h > 4096)
        {
            var scalew = w / 4096f;
            var scaleh = h / 4096f;
            if (scalew > scaleh)
            {
                scale = 1 / scalew;
                w = 4096;
                h *= scale;
            }
            else
            {
                scale = 1 / scaleh;
                w *= scale;
                h = 4096;
            }
        }
        CustomShape item = new CustomShape();
        item.realSize = new Vector2(w, h);
        
        // Rotation is copied only when the fill must not rotate with the shape; otherwise it keeps
        // its default.
        if (itemShape.FillInfo.dontRotateWithShape){
            item.rotation = itemShape.rotation;
        }
        
        item.fillInfo = itemShape.FillInfo.ToFillParam();
        
        if (item.fillInfo.fillType == FillType.Background)
        {
            // Pairs a rect the size of the whole page background with the shape's own rect and the
            // page's fill settings.
            var bgFillInfo = pageData.fillParam;
            item.fillInfo.backgroundFillParam = new BackgroundFillParam()
            {
                type = bgFillInfo.fillType,
                bgRect = new PRect(0, 0, pageData.Width, pageData.Height),
                fillRect = itemShape.rect.ToPRect(),
                textureFillParam = bgFillInfo.textureFillParam,
                gradientFillParam = bgFillInfo.gradientFillParam,
                hatchFillParam = bgFillInfo.hatchFillParam,
                solidFillParam = bgFillInfo.solidFillParam

            };
        }

        // Image effects are written onto the converted fill's texture parameters whatever the fill
        // type is.
        item.fillInfo.textureFillParam.imageEffect.imageColorMode = itemShape.colorMode;
        item.fillInfo.textureFillParam.imageEffect.luminance = itemShape.luminance;
        item.fillInfo.textureFillParam.imageEffect.contrast = itemShape.contrast;
        item.svgInfo = itemShape.SvgInfo;
        item.lineInfo = itemShape.LineInfo;
        return item;
    }
}
}
