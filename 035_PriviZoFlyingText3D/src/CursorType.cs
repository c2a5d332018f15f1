/*
 * Cursor kinds for text input: horizontal, vertical, drag and forbid.
 */
namespace PriviZo.FlyingText3D
{
    public enum CursorType
    {
        None = 0,
        InputText_H = 1,
        InputText_V = 2,
        InputText_Drag = 3,
        InputText_Forbid = 4,
    }
}
