/*
 * The search text is a settable property whose changes raise OnSearchContentChangedEvent for
 * observers, while the operations take their strings as arguments.
 */
using System;

namespace EltaTix.ResReplacer
{
    /// <summary>
    /// 对文本的处理全部放在这个模块里，这个模块要做到无界面，但是可以被外界观察状态改变
    /// </summary>
    public interface ITextReplacerModel
    {
        string SearchContent { get; set; }
        event Action<string> OnSearchContentChangedEvent;
        void Replace(string replaceContent);
        void ReplaceAll(string originContent, string replaceContent);
        void SearchNext(string searchContent);
    }
}
