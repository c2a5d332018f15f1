/*
 * Lists item kinds with explicit values 0 through 11, so Shape is zero and the default.
 */
namespace EltaTix
{
    public enum UnsupportedItemType
    {
        Shape = 0,
        Image = 1,
        Text = 2,
        Video = 3,
        Audio = 4,
        Head = 5,
        Foot = 6,
        OLE = 7,
        Smartart = 8,
        Chart = 9,
        Table = 10,
        Formula = 11,
    }
}
