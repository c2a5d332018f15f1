/*
 * Resource styles numbered implicitly after NONE, from 1 (TwiceElement) to 5 (Realistic).
 */
namespace ResTransfer
{
    /// <summary>资源风格</summary>
    public enum ResStyle
    {
        /// <summary>未定义</summary>
        NONE = 0,
        TwiceElement,
        Pixar,
        InkPaintingStyle,
        Poto,
        Realistic,
    }
}
