/*
 * Text conversion takes original and replacement strings and reports each resulting BaseInstance
 * through an optional callback.
 */
using System;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    public struct ConvertTextParam
    {
        public string originContent;
        public string replaceContent;
    }

    public interface ITextConverter
    {
        void ConvertText(ConvertTextParam param, Action<BaseInstance> callback = null);
        /// <summary>
        /// Unlike ConvertText, this callback receives an extra int alongside each BaseInstance.
        /// </summary>
        void ConvertAllText(ConvertTextParam param, Action<int, BaseInstance> callback = null);
    }
}
