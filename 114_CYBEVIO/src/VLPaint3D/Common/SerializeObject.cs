/*
 * Plain mirrors of Unity's Color and Vector2, made of public float fields with parameterless
 * constructors, that convert back through GetColor and GetVector2.
 */
using UnityEngine;

namespace VLPaint3D.Common
{
    public class SerializeObject
    {
        public class VLColor
        {
            /// <summary>
            /// The empty constructor leaves every channel at 0, so an unfilled VLColor converts to
            /// transparent black.
            /// </summary>
            public VLColor() { }
            public VLColor(Color color)
            {
                r = color.r;
                g = color.g;
                b = color.b;
                a = color.a;
            }
            public float r;
            public float g;
            public float b;
            public float a;
            public Color GetColor()
            {
                return new Color(r, g, b, a);
            }
        }
        public class VLVector2
        {
            public VLVector2() { }
            public VLVector2(Vector2 vec)
            {
                x = vec.x;
                y = vec.y;
            }
            public float x;
            public float y;
            public Vector2 GetVector2()
            {
                return new Vector2(x, y);
            }
        }
    }
}
