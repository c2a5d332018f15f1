// Stands in for SVG Importer's SVGImporter.Utils.SVGMatrix: a 2D affine transform (a b c d e f, as in SVG).
using System;
using UnityEngine;

namespace SVGImporter.Utils
{
    public struct SVGMatrix
    {
        internal float a, b, c, d, e, f;

        internal static readonly SVGMatrix Identity = new SVGMatrix(1, 0, 0, 1, 0, 0);

        internal SVGMatrix(float a, float b, float c, float d, float e, float f)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
            this.e = e;
            this.f = f;
        }

        public Vector2 position
        {
            get { return new Vector2(e, f); }
        }

        public Vector3 scale
        {
            get { return new Vector3((float)Math.Sqrt(a * a + b * b), (float)Math.Sqrt(c * c + d * d), 1f); }
        }

        internal SVGMatrix Multiply(SVGMatrix m)
        {
            return new SVGMatrix(
                a * m.a + c * m.b, b * m.a + d * m.b,
                a * m.c + c * m.d, b * m.c + d * m.d,
                a * m.e + c * m.f + e, b * m.e + d * m.f + f);
        }

        internal Vector2 Transform(Vector2 p)
        {
            return new Vector2(a * p.x + c * p.y + e, b * p.x + d * p.y + f);
        }
    }
}
