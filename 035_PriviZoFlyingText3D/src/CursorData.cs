/*
 * Holds a cursor type with its texture, hotspot and Unity cursor mode.
 */
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    public struct CursorData
    {
        public CursorType cursorType;
        public Texture2D texture;
        public Vector2 hotspot;
        public CursorMode cursorMode;
    }
}
