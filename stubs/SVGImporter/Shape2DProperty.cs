// Stands in for the customised SVG Importer's SVGImporter.Shape2DProperty: a shape's fill and outline, applied to its
// SVG together.
using NSVGImporter.Data;
using SVGImporter.Data;

namespace SVGImporter
{
    public class Shape2DProperty
    {
        private readonly bool isTexture;

        public Shape2DProperty(IFillProperty fillProperty, ILineStyleProperty lineStyleProperty, bool isTexture)
        {
            FillProperty = fillProperty;
            LineStyleProperty = lineStyleProperty;
            this.isTexture = isTexture;
        }

        public IFillProperty FillProperty { get; set; }
        public ILineStyleProperty LineStyleProperty { get; set; }

        public void OnUpdateProperty()
        {
            FillProperty?.OnUpdate();
            LineStyleProperty?.OnUpdate();
        }

        public Shape2DProperty Clone()
        {
            return new Shape2DProperty(FillProperty?.Clone(), LineStyleProperty?.Clone(), isTexture);
        }
    }
}
