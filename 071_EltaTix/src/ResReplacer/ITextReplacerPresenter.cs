/*
 * Initialize receives the view and model together, so a presenter can connect one to the other.
 */
namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 这个文本替换器的目的是一个无界面的处理类
    /// 它是作为文本查找替换功能的一个内部类，无法取代工具中已经存在的查找替换功能
    /// </summary>
    public interface ITextReplacerPresenter
    {
        void Initialize(ITextReplacerView view, ITextReplacerModel model);
    }
}
