using PriviZo.DataProvider.DataConvert;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// 文本段落的选择类型
    /// </summary>
    [DataStruct]
    public enum ParagraphSelectedType
    {
        /// <summary>
        /// None is 0, separate from the commented kinds. The values follow in declared order, so
        /// reordering changes what stored numbers mean.
        /// </summary>
        None = 0,
        /// <summary>
        /// 光标所在段，无选区
        /// </summary>
        CursorPositon,
        /// <summary>
        /// 当前选中单段
        /// </summary>
        SelectedOne,
        /// <summary>
        /// 当前选中连续多段
        /// </summary>
        SelectedMultipleContinuous,
        /// <summary>
        /// 当前选中多段不连续
        /// </summary>
        SelectedMultipleDiscrete,
        /// <summary>
        /// 当前选中文本框全部
        /// </summary>
        SelectedAll,
        /// <summary>
        /// 激活编辑框，但没有选区，也没有光标
        /// </summary>
        SelectedEditControl
    }
}
