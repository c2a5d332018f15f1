// Stands in for SVG Importer's SVGImporter.SVGImage: the UI graphic that shows a vector graphic. It keeps the asset
// and sizes itself from it; no mesh is built.
using UnityEngine;
using UnityEngine.UI;

namespace SVGImporter
{
    public class SVGImage : MaskableGraphic, ISVGRenderer
    {
        private Mesh sharedMesh;

        public SVGAsset vectorGraphics { get; set; }

        public Bounds StrokeShapeBounds
        {
            get { return vectorGraphics == null ? new Bounds() : vectorGraphics.strokeBounds; }
        }

        public Bounds ContentShapeBounds
        {
            get { return vectorGraphics == null ? new Bounds() : vectorGraphics.bounds; }
        }

        public override void SetNativeSize()
        {
            if (vectorGraphics != null)
            {
                Vector3 size = vectorGraphics.bounds.size;
                rectTransform.sizeDelta = new Vector2(size.x, size.y);
            }
        }

        public Mesh GetSharedMesh()
        {
            if (sharedMesh == null)
            {
                sharedMesh = new Mesh();
            }
            return sharedMesh;
        }

        public UIVertex[] GetVertexStream()
        {
            return new UIVertex[0];
        }
    }
}
