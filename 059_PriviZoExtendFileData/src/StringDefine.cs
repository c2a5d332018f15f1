/*
 * Holds the name used both for the bundle asset and as the pool key of the item prefab.
 */
namespace PriviZo.ExtendFileData
{
    class StringDefine
    {
        public static string ITEM_PREFAB = "ItemDragExternalFile";
    }
}
