// Stands in for the customised SVG Importer's NSVGImporter.Data.ShapeItemDataBase: what every entry of the shape
// catalogues (shapes, styles, dashes, arrows) has, read from their JSON.
namespace NSVGImporter.Data
{
    public class ShapeItemDataBase
    {
        public int id;
        public string description;
        public string languagekey;
        public string uiResName;
    }
}
