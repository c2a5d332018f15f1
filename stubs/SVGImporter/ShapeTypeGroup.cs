// Stands in for the customised SVG Importer's SVGImporter.ShapeTypeGroup: the group a catalogue shape belongs to.
// The parts name the same groups in several spellings (older and newer copies of the code), so the spellings share
// values.
namespace SVGImporter
{
    public enum ShapeTypeGroup
    {
        NONE = 0,
        None = 0,
        公共线形 = 1,
        LINE = 1,
        Line = 1,
        Lines = 1,
        鲜花线不抠色 = 2
    }
}
