/*
 * Enumerates the cursor kinds for painting: default, brush, paint and eraser.
 */
namespace VLPaint.PelmeNo
{
    public enum VL_CursorType
    {
        CURSOR_DEFAULT = 0,
        CURSOR_BRUSH = 1,
        CURSOR_PAINT = 2,
        CURSOR_ERASER = 3
    }
}
