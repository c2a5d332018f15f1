// Stands in for the customised SVG Importer's SVGImporter.Utils.IVertexEdit: marks a shape whose vertices can be
// edited.
namespace SVGImporter.Utils
{
    public interface IVertexEdit
    {
    }
}
