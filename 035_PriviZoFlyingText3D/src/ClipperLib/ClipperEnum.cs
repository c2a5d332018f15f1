/*
 * Option enums for the polygon clipping library: boolean operation type, offset join style, fill
 * rule, subject or clip role, plus internal edge direction, side and range test states.
 */
using System;

namespace PriviZo.FlyingText3D.ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };

    internal enum Direction { dRightToLeft, dLeftToRight };

    public enum JoinType { jtSquare, jtRound, jtMiter };

    /// <summary>
    /// Flags enum, so ipBoth (3) equals ipLeft (1) combined with ipRight (2).
    /// </summary>
    [Flags]
    internal enum Protects { ipNone = 0, ipLeft = 1, ipRight = 2, ipBoth = 3 };

    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };

    internal enum EdgeSide { esLeft, esRight };

    internal enum RangeTest { rtLo, rtHi, rtError };

    public enum PolyType { ptSubject, ptClip };
}
