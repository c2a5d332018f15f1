namespace PriviZo.FlyingText3D.Poly2Tri
{
    /// <summary>
    /// Result of an orientation test on three points, p0, p1 and p2.
    /// </summary>
    internal enum Orientation
    {
        /// <summary>Rotating CW around p1</summary>
        CW,
        /// <summary>Rotating CCW around p1</summary>
        CCW,
        /// <summary>p1 - is on same line as p0-p2</summary>
        Collinear
    }

}
