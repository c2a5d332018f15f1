// Stands in for SVG Importer's SVG parser: reads SVG text into SVGImporter's element tree (groups, paths, polygons,
// polylines, rects, lines, circles, ellipses and images), with paint and transforms.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using SVGImporter.Rendering;
using SVGImporter.Utils;
using UnityEngine;

namespace SVGImporter.Document
{
    internal static class SVGDocumentReader
    {
        private static readonly Regex NumberPattern = new Regex(@"[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");
        private static readonly Regex TransformPattern = new Regex(@"(matrix|translate|scale|rotate|skewX|skewY)\s*\(([^)]*)\)");
        private static readonly Regex PathToken = new Regex(@"[MmLlHhVvCcSsQqTtAaZz]|[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?");

        internal static SVGDocument Read(string svgText)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XElement root;
            using (var reader = XmlReader.Create(new System.IO.StringReader(svgText ?? string.Empty), settings))
            {
                root = XDocument.Load(reader).Root;
            }
            return new SVGDocument(root == null ? new SVGElement() : ReadGroup(root));
        }

        internal static List<float> Numbers(string text)
        {
            return NumberPattern.Matches(text ?? string.Empty).Cast<Match>()
                .Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToList();
        }

        private static SVGElement ReadGroup(XElement node)
        {
            var group = new SVGElement();
            Paint(group.paintable, node);
            group.transform = Transform(node);
            foreach (var child in node.Elements())
            {
                var element = ReadElement(child);
                if (element != null)
                {
                    group.elementList.Add(element);
                }
            }
            return group;
        }

        private static ISVGElement ReadElement(XElement node)
        {
            switch (node.Name.LocalName)
            {
                case "g":
                case "svg":
                case "a":
                    return ReadGroup(node);
                case "path":
                    return Shape(new SVGPathElement(PathPoints(Attr(node, "d"))), node);
                case "polygon":
                    return Shape(new SVGPolygonElement(Points(Attr(node, "points"))), node);
                case "polyline":
                    return Shape(new SVGPolylineElement(Points(Attr(node, "points"))), node);
                case "rect":
                    return Shape(new SVGRectElement(new Rect(Length(node, "x"), Length(node, "y"), Length(node, "width"), Length(node, "height"))), node);
                case "line":
                    return Shape(new SVGLineElement
                    {
                        x1 = new SVGLength(Length(node, "x1")),
                        y1 = new SVGLength(Length(node, "y1")),
                        x2 = new SVGLength(Length(node, "x2")),
                        y2 = new SVGLength(Length(node, "y2"))
                    }, node);
                case "circle":
                    float r = Length(node, "r");
                    return Shape(new SVGEllipseElement(new Vector2(Length(node, "cx"), Length(node, "cy")), new Vector2(r, r)), node);
                case "ellipse":
                    return Shape(new SVGEllipseElement(new Vector2(Length(node, "cx"), Length(node, "cy")), new Vector2(Length(node, "rx"), Length(node, "ry"))), node);
                case "image":
                    var href = node.Attributes().FirstOrDefault(a => a.Name.LocalName == "href");
                    var image = new SVGBitmapElement
                    {
                        href = href?.Value,
                        position = new Vector2(Length(node, "x"), Length(node, "y")),
                        transform = Transform(node)
                    };
                    return image;
                default:
                    // Any other element, such as a gradient, defs, use or text, is dropped here
                    // and gives no element, whereas SVG Importer reads linear and radial gradients
                    // into its paint.
                    return null;
            }
        }

        private static SVGShapeElement Shape(SVGShapeElement shape, XElement node)
        {
            Paint(shape.paintable, node);
            shape.transform = Transform(node);
            return shape;
        }

        private static string Attr(XElement node, string name)
        {
            return node.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        }

        private static float Length(XElement node, string name)
        {
            var numbers = Numbers(Attr(node, name));
            return numbers.Count > 0 ? numbers[0] : 0f;
        }

        private static void Paint(SVGPaintable paintable, XElement node)
        {
            var attributes = new Dictionary<string, string>();
            foreach (var attribute in node.Attributes())
            {
                attributes[attribute.Name.LocalName] = attribute.Value;
            }
            string style = Attr(node, "style");
            if (style != null)
            {
                foreach (var declaration in style.Split(';'))
                {
                    int colon = declaration.IndexOf(':');
                    if (colon > 0)
                    {
                        attributes[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1);
                    }
                }
            }
            paintable.Read(attributes);
        }

        private static List<Vector2> Points(string text)
        {
            var numbers = Numbers(text);
            var points = new List<Vector2>();
            for (int i = 0; i + 1 < numbers.Count; i += 2)
            {
                points.Add(new Vector2(numbers[i], numbers[i + 1]));
            }
            return points;
        }

        private static SVGMatrix Transform(XElement node)
        {
            var matrix = SVGMatrix.Identity;
            foreach (Match match in TransformPattern.Matches(Attr(node, "transform") ?? string.Empty))
            {
                var n = Numbers(match.Groups[2].Value);
                float At(int i, float fallback) => i < n.Count ? n[i] : fallback;
                SVGMatrix step;
                switch (match.Groups[1].Value)
                {
                    case "matrix":
                        step = new SVGMatrix(At(0, 1), At(1, 0), At(2, 0), At(3, 1), At(4, 0), At(5, 0));
                        break;
                    case "translate":
                        step = new SVGMatrix(1, 0, 0, 1, At(0, 0), At(1, 0));
                        break;
                    case "scale":
                        step = new SVGMatrix(At(0, 1), 0, 0, At(1, At(0, 1)), 0, 0);
                        break;
                    case "rotate":
                        float angle = At(0, 0) * Mathf.Deg2Rad, cx = At(1, 0), cy = At(2, 0);
                        float cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
                        step = new SVGMatrix(1, 0, 0, 1, cx, cy)
                            .Multiply(new SVGMatrix(cos, sin, -sin, cos, 0, 0))
                            .Multiply(new SVGMatrix(1, 0, 0, 1, -cx, -cy));
                        break;
                    case "skewX":
                        step = new SVGMatrix(1, 0, Mathf.Tan(At(0, 0) * Mathf.Deg2Rad), 1, 0, 0);
                        break;
                    default:
                        step = new SVGMatrix(1, Mathf.Tan(At(0, 0) * Mathf.Deg2Rad), 0, 1, 0, 0);
                        break;
                }
                matrix = matrix.Multiply(step);
            }
            return matrix;
        }

        // The end and control points of the path's commands (arcs by their end points).
        private static List<Vector2> PathPoints(string data)
        {
            var points = new List<Vector2>();
            var tokens = PathToken.Matches(data ?? string.Empty).Cast<Match>().Select(m => m.Value).ToList();
            var current = Vector2.zero;
            var start = Vector2.zero;
            char command = 'M';
            int i = 0;
            float Next() => i < tokens.Count ? float.Parse(tokens[i++], CultureInfo.InvariantCulture) : 0f;
            while (i < tokens.Count)
            {
                if (char.IsLetter(tokens[i][0]))
                {
                    command = tokens[i++][0];
                    if (command == 'Z' || command == 'z')
                    {
                        current = start;
                        continue;
                    }
                }
                bool relative = char.IsLower(command);
                Vector2 Point(float x, float y) => relative ? current + new Vector2(x, y) : new Vector2(x, y);
                switch (char.ToUpperInvariant(command))
                {
                    case 'M':
                        current = start = Point(Next(), Next());
                        points.Add(current);
                        command = relative ? 'l' : 'L';
                        break;
                    case 'L':
                    case 'T':
                        current = Point(Next(), Next());
                        points.Add(current);
                        break;
                    case 'H':
                        current = new Vector2(relative ? current.x + Next() : Next(), current.y);
                        points.Add(current);
                        break;
                    case 'V':
                        current = new Vector2(current.x, relative ? current.y + Next() : Next());
                        points.Add(current);
                        break;
                    case 'C':
                        points.Add(Point(Next(), Next()));
                        points.Add(Point(Next(), Next()));
                        current = Point(Next(), Next());
                        points.Add(current);
                        break;
                    case 'S':
                    case 'Q':
                        points.Add(Point(Next(), Next()));
                        current = Point(Next(), Next());
                        points.Add(current);
                        break;
                    // An arc keeps only its end point, and its radii, rotation and flags are read
                    // and thrown away. Curves keep only their listed control points and are never
                    // broken into segments, whereas SVG Importer turns arcs and curves into their
                    // full outlines.
                    case 'A':
                        Next();
                        Next();
                        Next();
                        Next();
                        Next();
                        current = Point(Next(), Next());
                        points.Add(current);
                        break;
                    default:
                        i++;
                        break;
                }
            }
            return points;
        }
    }
}
