/*
 * Without an access modifier, this two-value enum is internal to its assembly.
 */
namespace EltaTix.UI.PhotoWall
{
    enum UIItemActionType
    {
        ItemImageShowType,
        PhotoWallPlayMode,
    }

}
