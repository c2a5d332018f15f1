/*
 * Turns held-button pointer input into lines on a UI board and keeps each line's
 * SurfaceBoardData.LineData next to its object and renderer. The whole board converts to and from
 * SurfaceBoardData. Update maps the pointer into the board's local space and either extends the
 * current line or erases. _curLine marks the line still being drawn and is cleared whenever the
 * stroke should end, so the next press starts a new line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CYBEVIO.VLPaint.Version2;

namespace VLPaint3D.VectorLine2D
{
    /// <summary>
    /// A flat drawing board over the canvas. While EnableDraw, holding the left button draws a
    /// line of the pen colour and width through the pointer positions (PAINT), or removes the
    /// lines the pointer touches (ERASER). Each line is a child "Line" object with a line
    /// renderer in board space.
    /// </summary>
    public class SurfaceDrawLine : MonoBehaviour
    {
        public enum PaintMode
        {
            PAINT = 0,
            ERASER = 1
        }

        private class Line
        {
            public SurfaceBoardData.LineData data;
            public GameObject go;
            public LineRenderer renderer;
        }

        /// <summary>Pen colour of new lines.</summary>
        public Color _color = Color.red;

        /// <summary>
        /// When false, Update drops the current line, so drawing that is switched back on starts a
        /// fresh stroke.
        /// </summary>
        public bool EnableDraw { get; set; }

        /// <summary>Pointer moves shorter than this (board units) add no point.</summary>
        public float minPointDistance = 2f;

        private float _lineWidth = 8f;
        private PaintMode _mode = PaintMode.PAINT;
        private readonly List<Line> _lines = new List<Line>();
        private Line _curLine;
        private Image _background;

        void Awake()
        {
            _background = GetComponent<Image>();
        }

        public void SetPaintMode(PaintMode mode)
        {
            _mode = mode;
            // Ends the current stroke, so a later paint press cannot extend a line begun before
            // the switch.
            _curLine = null;
        }

        public void SetLineWidth(float width)
        {
            _lineWidth = width;
        }

        public float GetLineWidth()
        {
            return _lineWidth;
        }

        public void SetBackgroundColor(Color color)
        {
            if (_background)
                _background.color = color;
        }

        public Color GetBackgroundColor()
        {
            return _background ? _background.color : Color.clear;
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _curLine = null;
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            Object.Destroy(gameObject);
        }

        void Update()
        {
            if (!EnableDraw)
            {
                _curLine = null;
                return;
            }
            if (GarraTec.GetMouseButtonUp(0))
            {
                _curLine = null;
                return;
            }
            if (!GarraTec.GetMouseButton(0))
                return;
            Vector2 point;
            // A null camera treats the screen point as overlay-canvas space. When the point cannot
            // be mapped, the frame is skipped and the current line stays open.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, GarraTec.mousePosition, null, out point))
                return;
            if (_mode == PaintMode.ERASER)
            {
                EraseAt(point);
                return;
            }
            // A fresh press always starts a new line, even when no button-up was seen to end the
            // previous one.
            if (_curLine == null || GarraTec.GetMouseButtonDown(0))
            {
                SurfaceBoardData.LineData data = new SurfaceBoardData.LineData { color = _color, width = _lineWidth };
                _curLine = AddLine(data);
            }
            List<Vector2> points = _curLine.data.points;
            // Points closer than minPointDistance to the last one are dropped: with the default 2,
            // a move from (0,0) to (1,1), about 1.41 away, adds nothing.
            if (points.Count == 0 || Vector2.Distance(points[points.Count - 1], point) >= minPointDistance)
            {
                points.Add(point);
                UpdateRenderer(_curLine);
            }
        }

        /// <summary>
        /// Removes every line with a point within half its width (and the pen's) of the pointer.
        /// </summary>
        private void EraseAt(Vector2 point)
        {
            // Walking backwards keeps the indices of the lines not yet checked valid after
            // RemoveAt.
            for (int i = _lines.Count - 1; i >= 0; i--)
            {
                // The reach adds half the line's width to half the pen's, so an 8-wide line under
                // an 8-wide pen is erased when a stored point is within 8 units.
                float reach = (_lines[i].data.width + _lineWidth) / 2;
                foreach (Vector2 p in _lines[i].data.points)
                {
                    if (Vector2.Distance(p, point) <= reach)
                    {
                        Object.Destroy(_lines[i].go);
                        _lines.RemoveAt(i);
                        // Only the stored points are tested, not the segments between them, so a
                        // long segment is hit only near its ends.
                        break;
                    }
                }
            }
        }

        private Line AddLine(SurfaceBoardData.LineData data)
        {
            GameObject go = new GameObject("Line", typeof(RectTransform));
            // With worldPositionStays false, the child sits at the board's local origin, and the
            // local-space renderer draws points in board coordinates that move and scale with the
            // board.
            go.transform.SetParent(transform, false);
            LineRenderer renderer = go.AddComponent<LineRenderer>();
            renderer.useWorldSpace = false;
            renderer.SetWidth(data.width, data.width);
            renderer.SetColors(data.color, data.color);
            Line line = new Line { data = data, go = go, renderer = renderer };
            _lines.Add(line);
            UpdateRenderer(line);
            return line;
        }

        private void UpdateRenderer(Line line)
        {
            List<Vector2> points = line.data.points;
            Vector3[] positions = new Vector3[points.Count];
            for (int i = 0; i < points.Count; i++)
            {
                // Each Vector2 becomes a Vector3 with z = 0.
                positions[i] = points[i];
            }
            line.renderer.SetVertexCount(positions.Length);
            line.renderer.SetPositions(positions);
        }

        public void ClearAllLines()
        {
            foreach (Line line in _lines)
            {
                Object.Destroy(line.go);
            }
            _lines.Clear();
            _curLine = null;
        }

        public SurfaceBoardData GetLineData()
        {
            SurfaceBoardData data = new SurfaceBoardData { backgroundColor = GetBackgroundColor() };
            foreach (Line line in _lines)
            {
                // The live LineData objects are added, not copies, so a line still being drawn
                // keeps growing in the returned data.
                data.lines.Add(line.data);
            }
            return data;
        }

        /// <summary>
        /// Replaces the board's lines and background with the saved ones.
        /// </summary>
        public void ApplyLineData(SurfaceBoardData data)
        {
            // Clearing first also ends the current stroke. The saved LineData objects become the
            // board's own, not copies.
            ClearAllLines();
            SetBackgroundColor(data.backgroundColor);
            foreach (SurfaceBoardData.LineData line in data.lines)
            {
                AddLine(line);
            }
        }
    }
}
