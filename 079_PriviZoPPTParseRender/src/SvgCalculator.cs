/*
 * Converts between SVG path data strings and GDI+ GraphicsPath objects. GetGraphicsPath parses the
 * string with the Svg library and appends each segment in order. FromGraphicsPath walks each
 * subpath and writes M, L, C and Z commands, with numbers in invariant culture. Only absolute
 * moves, lines and cubic Béziers are written, so every curve comes out as the Bézier points the
 * GraphicsPath stores.
 */
using Svg;
using Svg.Pathing;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;

namespace PriviZo.PPTParseRender
{
    public class SvgCalculator
    {
        public static GraphicsPath GetGraphicsPath(string svgPath)
        {
            GraphicsPath gp = new GraphicsPath();

            SvgPathSegmentList mySvgSegments = SvgPathBuilder.Parse(svgPath.AsSpan());

            // The Svg package's segments take the point the previous one ended at.
            PointF start = PointF.Empty;
            for (int i = 0; i < mySvgSegments.Count; i++)
            {
                start = mySvgSegments[i].AddToPath(gp, start, mySvgSegments);
            }
            return gp;
        }

        public static string FromGraphicsPath(GraphicsPath graphicsPath)
        {
            StringBuilder sb = new StringBuilder();

            // The iterator splits the path into subpaths. sub_path is reused and overwritten for
            // each one, and it keeps the source path's fill mode.
            GraphicsPathIterator gpi = new GraphicsPathIterator(graphicsPath);
            GraphicsPath sub_path = new GraphicsPath(graphicsPath.FillMode);
            gpi.Rewind();
            for (int i = 0; i < gpi.SubpathCount; i++)
            {
                bool isClosed;

                // A return of 0 means no points were copied, so that subpath is skipped.
                if (gpi.NextSubpath(sub_path, out isClosed) == 0)
                    continue;
                // Reset for each subpath, so the first line or curve after M always writes its
                // command letter.
                PathPointType last_type = 0;

                // Convert the subpath's data.
                for (int j = 0; j < sub_path.PathPoints.Length; j++)
                {
                    PointF point = sub_path.PathPoints[j];
                    // The low three bits hold the point kind. Higher bits carry flags such as
                    // close and marker, and they are masked off here.
                    PathPointType type = (PathPointType)(sub_path.PathTypes[j] & 0x7);

                    switch (type)
                    {
                        case PathPointType.Start:
                            // Subpaths after the first are separated by a space.
                            if (sb.Length > 0)
                            {
                                sb.Append(" ");
                            }
                            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "M {0},{1}", point.X, point.Y);
                            break;

                        case PathPointType.Line:
                            // Consecutive line points share one L command, so three line points
                            // give "L x1,y1 x2,y2 x3,y3".
                            if (last_type != PathPointType.Line)
                            {
                                sb.Append(" L");
                            }
                            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " {0},{1}", point.X, point.Y);
                            break;

                        case PathPointType.Bezier:
                            // Bézier points share one C command in the same way. GDI+ stores them
                            // in threes (two control points, then an end point), which matches the
                            // argument order of C.
                            if (last_type != PathPointType.Bezier)
                            {
                                sb.Append(" C");
                            }
                            sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " {0},{1}", point.X, point.Y);
                            break;

                        default:
                            // Any other kind is skipped, and because continue bypasses the
                            // assignment below, last_type stays unchanged.
                            continue;
                    }

                    last_type = type;
                }
                // Close the subpath if necessary.
                if (isClosed)
                {
                    // Z is written when the iterator marked the subpath as closed.
                    sb.Append(" Z");
                }
            }

            return sb.ToString().ToString();
        }
    }
}
