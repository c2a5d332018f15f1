// Stands in for the SDK's custom-shape geometry export: a draw:enhanced-geometry's formulas (draw:equation, the
// modifiers $n, the shape's logwidth/logheight in 1/100 mm and the view box's width/height/left/top/right/bottom)
// evaluated as ODF defines them, so that its path (nd:enhanced-path), view box (nd:viewBox, "width height") and text
// areas (draw:text-areas) are numbers, as the parse client reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace NativePlugins
{
    internal class EnhancedGeometry
    {
        private static readonly XNamespace Draw = "urn:oasis:names:tc:opendocument:xmlns:drawing:1.0";
        private static readonly XNamespace Svg = "urn:oasis:names:tc:opendocument:xmlns:svg-compatible:1.0";
        private static readonly Regex Reference = new Regex(@"\?(\w+)|\$(\d+)");

        private readonly Dictionary<string, string> _formulas = new Dictionary<string, string>();
        private readonly Dictionary<string, double> _values = new Dictionary<string, double>();
        private readonly double[] _modifiers;
        private string _text;
        private int _at;

        private EnhancedGeometry(XElement geometry)
        {
            foreach (XElement equation in geometry.Elements(Draw + "equation"))
            {
                _formulas[(string)equation.Attribute(Draw + "name")] = (string)equation.Attribute(Draw + "formula");
            }
            _modifiers = Numbers((string)geometry.Attribute(Draw + "modifiers"));
            XElement shape = geometry.Parent;
            double[] box = Numbers((string)geometry.Attribute(Svg + "viewBox"));
            _values["logwidth"] = Length((string)shape.Attribute(Svg + "width"));
            _values["logheight"] = Length((string)shape.Attribute(Svg + "height"));
            _values["left"] = box.Length > 3 ? box[0] : 0;
            _values["top"] = box.Length > 3 ? box[1] : 0;
            _values["width"] = box.Length > 3 && box[2] > 0 ? box[2] : _values["logwidth"];
            _values["height"] = box.Length > 3 && box[3] > 0 ? box[3] : _values["logheight"];
            _values["right"] = _values["left"] + _values["width"];
            _values["bottom"] = _values["top"] + _values["height"];
            // These values are fixed in this stub: xstretch and ystretch are always 0, and
            // hasstroke and hasfill are always 1. ODF takes xstretch and ystretch from the
            // geometry's stretch points, and hasstroke and hasfill from whether the shape has a
            // stroke and a fill.
            _values["xstretch"] = _values["ystretch"] = 0;
            _values["hasstroke"] = _values["hasfill"] = 1;
            _values["pi"] = Math.PI;
        }

        /// <summary>Every custom shape's geometry in the document resolved in place.</summary>
        public static void ResolveAll(XDocument document, XNamespace nd)
        {
            foreach (XElement geometry in document.Descendants(Draw + "enhanced-geometry").ToList())
            {
                var resolved = new EnhancedGeometry(geometry);
                string path = (string)geometry.Attribute(Draw + "enhanced-path");
                if (path != null)
                {
                    geometry.SetAttributeValue(nd + "enhanced-path", resolved.Substitute(path));
                    geometry.SetAttributeValue(nd + "viewBox", Format(resolved._values["width"]) + " " + Format(resolved._values["height"]));
                }
                string areas = (string)geometry.Attribute(Draw + "text-areas");
                if (areas != null)
                {
                    geometry.SetAttributeValue(Draw + "text-areas", resolved.Substitute(areas));
                }
            }
        }

        private string Substitute(string text)
        {
            return Reference.Replace(text, m => Format(m.Groups[1].Success ? Equation(m.Groups[1].Value) : Modifier(int.Parse(m.Groups[2].Value))));
        }

        private double Modifier(int index)
        {
            return index < _modifiers.Length ? _modifiers[index] : 0;
        }

        private double Equation(string name)
        {
            double value;
            if (!_values.TryGetValue(name, out value))
            {
                _values[name] = 0; // a formula that names itself reads 0
                string formula;
                value = _formulas.TryGetValue(name, out formula) ? Evaluate(formula) : 0;
                _values[name] = value;
            }
            return value;
        }

        private double Evaluate(string formula)
        {
            string text = _text;
            int at = _at;
            _text = formula;
            _at = 0;
            double value = Sum();
            _text = text;
            _at = at;
            return value;
        }

        private double Sum()
        {
            double value = Product();
            for (char c = Peek(); c == '+' || c == '-'; c = Peek())
            {
                _at++;
                value = c == '+' ? value + Product() : value - Product();
            }
            return value;
        }

        private double Product()
        {
            double value = Unary();
            for (char c = Peek(); c == '*' || c == '/'; c = Peek())
            {
                _at++;
                double right = Unary();
                value = c == '*' ? value * right : (right == 0 ? 0 : value / right);
            }
            return value;
        }

        private double Unary()
        {
            char c = Peek();
            if (c == '-' || c == '+')
            {
                _at++;
                return c == '-' ? -Unary() : Unary();
            }
            if (c == '(')
            {
                _at++;
                double value = Sum();
                Expect(')');
                return value;
            }
            if (c == '?' || c == '$')
            {
                _at++;
                string name = Word();
                return c == '?' ? Equation(name) : Modifier(int.Parse(name));
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = _at;
                while (_at < _text.Length && (char.IsDigit(_text[_at]) || _text[_at] == '.' || _text[_at] == 'E' || _text[_at] == 'e' ||
                    ((_text[_at] == '-' || _text[_at] == '+') && (_text[_at - 1] == 'E' || _text[_at - 1] == 'e'))))
                {
                    _at++;
                }
                return double.Parse(_text.Substring(start, _at - start), CultureInfo.InvariantCulture);
            }
            string word = Word();
            if (Peek() != '(')
            {
                double value;
                return _values.TryGetValue(word, out value) ? value : 0;
            }
            _at++;
            var args = new List<double> { Sum() };
            while (Peek() == ',')
            {
                _at++;
                args.Add(Sum());
            }
            Expect(')');
            switch (word)
            {
                case "abs": return Math.Abs(args[0]);
                case "sqrt": return Math.Sqrt(Math.Max(0, args[0]));
                case "sin": return Math.Sin(args[0]);
                case "cos": return Math.Cos(args[0]);
                case "tan": return Math.Tan(args[0]);
                case "atan": return Math.Atan(args[0]);
                case "atan2": return Math.Atan2(args[0], args[1]);
                case "min": return Math.Min(args[0], args[1]);
                case "max": return Math.Max(args[0], args[1]);
                case "if": return args[0] > 0 ? args[1] : args[2];
                default: return 0;
            }
        }

        private char Peek()
        {
            while (_at < _text.Length && char.IsWhiteSpace(_text[_at]))
            {
                _at++;
            }
            return _at < _text.Length ? _text[_at] : '\0';
        }

        private void Expect(char c)
        {
            if (Peek() == c)
            {
                _at++;
            }
        }

        private string Word()
        {
            Peek();
            int start = _at;
            while (_at < _text.Length && (char.IsLetterOrDigit(_text[_at]) || _text[_at] == '_'))
            {
                _at++;
            }
            return _text.Substring(start, _at - start);
        }

        private static double[] Numbers(string text)
        {
            return (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0).ToArray();
        }

        /// <summary>An ODF length ("9.999cm") in 1/100 mm.</summary>
        private static double Length(string text)
        {
            Match m = Regex.Match(text ?? string.Empty, @"^([-+\d.eE]+)\s*(cm|mm|in|pt|pc|px)?$");
            if (!m.Success)
            {
                return 0;
            }
            double value = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (m.Groups[2].Value)
            {
                case "mm": return value * 100;
                case "in": return value * 2540;
                case "pt": return value * 2540 / 72;
                case "pc": return value * 2540 / 6;
                case "px": return value * 2540 / 96;
                default: return value * 1000;
            }
        }

        private static string Format(double value)
        {
            return Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
