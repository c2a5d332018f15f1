namespace EltaTix.UI
{
    /// <summary> 滚动控件子项的数据：CustomScrollList 加载、CustomScrollItemView 呈现的数据都实现它 </summary>
    internal interface IScrollItemData
    {
    }
}
