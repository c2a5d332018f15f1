// Stands in for the customised SVG Importer's NSVGImporter.Data.ShapeArrowData: an entry of the arrow catalogue.
namespace NSVGImporter.Data
{
    public class ShapeArrowData : ShapeItemDataBase
    {
        public ShapeArrowType arrowType;
    }
}
