/*
 * InvalidType is -1, so default(ThumbnailItemCheckType) is SubItemChecked, not invalid.
 */
namespace EltaTix
{
    internal enum ThumbnailItemCheckType
    {
        InvalidType = -1,
        SubItemChecked = 0,
        MiddleBtnChecked = 1,
        IsInBlackChecked = 2,
    }
}
