// Stands in for Vectrosity's Vectrosity.VectorLine: a named line of 2D or 3D points on its own object. It keeps the
// points (MakeRect and MakeCube compute them), colour, width, texture, material and layer; drawing only sets up the
// object (a 3D line gets a MeshFilter and MeshRenderer) and renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    /// <summary>
    /// Keeps each setting as a plain field and the points in lists. In Vectrosity, SetColor, the
    /// material, the texture and the width shape the line that is drawn. Here they are only stored,
    /// and the colour is never read back.
    /// </summary>
    public class VectorLine
    {
        private readonly GameObject lineObject;
        private readonly float lineWidth;
        private readonly LineType lineType;
        private readonly Joins joins;
        private Material lineMaterial;
        private List<Vector2> points2;
        private Color color = Color.white;
        private Camera drawCamera;
        private bool drawnAuto;

        public List<Vector3> points3 { get; set; }
        public float textureScale { get; set; }
        public Texture texture { get; set; }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
            : this(name, width, lineType, Joins.None)
        {
            points3 = points;
            this.texture = texture;
        }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
            : this(name, width, lineType, Joins.None)
        {
            points3 = new List<Vector3>(points);
            this.material = material;
        }

        public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType, Joins joins)
            : this(name, width, lineType, joins)
        {
            points2 = new List<Vector2>(points);
            this.material = material;
        }

        private VectorLine(string name, float width, LineType lineType, Joins joins)
        {
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            lineObject = new GameObject(name, typeof(RectTransform));
        }

        public RectTransform rectTransform
        {
            get { return lineObject.GetComponent<RectTransform>(); }
        }

        public bool active
        {
            get { return lineObject.activeSelf; }
            set { lineObject.SetActive(value); }
        }

        public int layer
        {
            get { return lineObject.layer; }
            set { lineObject.layer = value; }
        }

        public Material material
        {
            get { return lineMaterial; }
            set { lineMaterial = value; }
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        // The four corners of the rectangle, the first repeated to close it.
        public void MakeRect(Vector2 topLeft, Vector2 bottomRight)
        {
            var corners = new[]
            {
                topLeft,
                new Vector2(bottomRight.x, topLeft.y),
                bottomRight,
                new Vector2(topLeft.x, bottomRight.y),
                topLeft
            };
            if (points2 == null)
            {
                points2 = new List<Vector2>();
            }
            points2.Clear();
            points2.AddRange(corners);
        }

        // The twelve edges of a box centred on position, as discrete point pairs.
        public void MakeCube(Vector3 position, float xSize, float ySize, float zSize)
        {
            var half = new Vector3(xSize / 2, ySize / 2, zSize / 2);
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                corners[i] = position + new Vector3(
                    (i & 1) == 0 ? -half.x : half.x,
                    (i & 2) == 0 ? -half.y : half.y,
                    (i & 4) == 0 ? -half.z : half.z);
            }
            if (points3 == null)
            {
                points3 = new List<Vector3>(24);
            }
            points3.Clear();
            for (int i = 0; i < 8; i++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    if ((i & bit) == 0)
                    {
                        points3.Add(corners[i]);
                        points3.Add(corners[i | bit]);
                    }
                }
            }
        }

        /// <summary>
        /// The body is empty, so editing points and calling Draw changes nothing on screen.
        /// Vectrosity's Draw rebuilds the line's mesh from its points, width and colours.
        /// </summary>
        public void Draw()
        {
        }

        // Keeps the 3D line updated every frame in the real library; here it only gets its mesh components.
        public void Draw3DAuto()
        {
            drawnAuto = true;
            Draw3DbyCamera(drawCamera);
        }

        public void Draw3DbyCamera(Camera camera)
        {
            drawCamera = camera;
            if (lineObject.GetComponent<MeshFilter>() == null)
            {
                lineObject.AddComponent<MeshFilter>();
            }
            if (lineObject.GetComponent<MeshRenderer>() == null)
            {
                lineObject.AddComponent<MeshRenderer>();
            }
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line == null)
            {
                return;
            }
            Object.Destroy(line.lineObject);
            line = null;
        }
    }
}
