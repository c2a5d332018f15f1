/*
 * Plain data for one scroll-list row describing an unsupported item: its instance, page, type and
 * display texts.
 */
namespace EltaTix
{
    internal class ParseResultOtherItemData : UI.IScrollItemData
    {
        public PriviZo.DataProvider.BaseData.BaseInstance itemInstance;
        public string property;
        public string alternative;
        public int page;
        public UnsupportedItemType itemType;
        /// <summary>
        /// OLE 是否显示Icon
        /// </summary>
        public bool oleShowIcon;
    }
}
