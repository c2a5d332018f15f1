/*
 * Evaluates linear, quadratic and cubic Bezier curves by repeated linear interpolation (de
 * Casteljau's method), first for float and double scalars and then coordinate by coordinate for
 * Unity Vector2, SharpFont FTVector and Triangulation.Vertex points. Every overload takes the two
 * end points first and the control point or points after them, so callers pass (from, to, control)
 * rather than the usual start-control-end order. The point overloads only split into x and y and
 * call the scalar forms, so all curve maths lives in the scalar methods.
 */
using UnityEngine;
using SharpFont;

namespace PriviZo.FlyingText3D
{
    class FontMath
    {
        #region single
        /// <summary>
        /// Plain linear interpolation: t = 0 gives a, t = 1 gives b. t is not clamped, so values
        /// outside 0..1 extrapolate past the ends.
        /// </summary>
        public static float Bezier(float a, float b, float t)
        {
            return (1 - t) * a + t * b;
        }

        /// <summary>
        /// Quadratic curve with ends a and b and control c, built from two interpolations and a
        /// third between them. Example a = 0, b = 10, c = 10, t = 0.5: ac = 5, cb = 10, result 7.5.
        /// </summary>
        public static float Bezier(float a, float b, float c, float t)
        {
            var ac = Bezier(a, c, t);
            var cb = Bezier(c, b, t);
            return Bezier(ac, cb, t);
        }

        public static float Bezier(float a, float b, float c1, float c2, float t)
        {
            var ac1 = Bezier(a, c1, t);
            var c1c2 = Bezier(c1, c2, t);
            var c2b = Bezier(c2, b, t);
            // The three first-level points form a quadratic with ac1 and c2b as its ends and c1c2
            // as its control, which matches the ends-first argument order of the three-point
            // overload.
            return Bezier(ac1, c2b, c1c2, t);
        }

        #endregion

        #region double
        /// <summary>
        /// Same formulas as the float region, in double precision.
        /// </summary>
        public static double Bezier(double a, double b, double t)
        {
            return (1.0 - t) * a + t * b;
        }

        public static double Bezier(double a, double b, double c, double t)
        {
            var ac = Bezier(a, c, t);
            var cb = Bezier(c, b, t);
            return Bezier(ac, cb, t);
        }

        public static double Bezier(double a, double b, double c1, double c2, double t)
        {
            var ac1 = Bezier(a, c1, t);
            var c1c2 = Bezier(c1, c2, t);
            var c2b = Bezier(c2, b, t);
            return Bezier(ac1, c2b, c1c2, t);
        }
        #endregion

        #region Vector2
        public static Vector2 Bezier(Vector2 from, Vector2 to, Vector2 c, float t)
        {
            return new Vector2(
                Bezier(from.x, to.x, c.x, t),
                Bezier(from.y, to.y, c.y, t)
            );
        }

        public static Vector2 Bezier(Vector2 from, Vector2 to, Vector2 c1, Vector2 c2, float t)
        {
            return new Vector2(
                Bezier(from.x, to.x, c1.x, c2.x, t),
                Bezier(from.y, to.y, c1.y, c2.y, t)
            );
        }
        #endregion

        #region FTVector
        /// <summary>
        /// Fixed 16.16 coordinates are turned into float, evaluated, and turned back with
        /// FromSingle, so the result is rounded to 16.16 precision.
        /// </summary>
        public static FTVector Bezier(FTVector from, FTVector to, FTVector c, float t)
        {
            return new FTVector(
                    Fixed16Dot16.FromSingle(Bezier(from.X.ToSingle(), to.X.ToSingle(), c.X.ToSingle(), t)),
                    Fixed16Dot16.FromSingle(Bezier(from.Y.ToSingle(), to.Y.ToSingle(), c.Y.ToSingle(), t))
                    );
        }

        public static FTVector Bezier(FTVector from, FTVector to, FTVector c1, FTVector c2, float t)
        {
            return new FTVector(
                    Fixed16Dot16.FromSingle(Bezier(from.X.ToSingle(), to.X.ToSingle(), c1.X.ToSingle(), c2.X.ToSingle(), t)),
                    Fixed16Dot16.FromSingle(Bezier(from.Y.ToSingle(), to.Y.ToSingle(), c1.Y.ToSingle(), c2.Y.ToSingle(), t))
                    );
        }
        #endregion

        #region Vertex
        /// <summary>
        /// Vertex coordinates are evaluated in double, which is why t is a double here while the
        /// other point overloads take a float.
        /// </summary>
        public static Triangulation.Vertex Bezier(Triangulation.Vertex from, Triangulation.Vertex to, Triangulation.Vertex c, double t)
        {
            return new Triangulation.Vertex(
                Bezier(from.x, to.x, c.x, t),
                Bezier(from.y, to.y, c.y, t)
            );
        }

        public static Triangulation.Vertex Bezier(
            Triangulation.Vertex from,
            Triangulation.Vertex to,
            Triangulation.Vertex c1,
            Triangulation.Vertex c2,
            double t)
        {
            return new Triangulation.Vertex(
                Bezier(from.x, to.x, c1.x, c2.x, t),
                Bezier(from.y, to.y, c1.y, c2.y, t)
            );
        }
        #endregion
    }
}
