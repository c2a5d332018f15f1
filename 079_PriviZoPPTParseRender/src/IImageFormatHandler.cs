/*
 * Implemented by GDIImageFormatConverter, which redraws the source into a bitmap of that size.
 */
namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// 图片格式处理器
    /// </summary>
    public interface IImageFormatHandler
    {
        PImage Vector2Bitmap(PImage src, int drawWidth, int drawHeight);
    }
}
