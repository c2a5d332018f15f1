/*
 * Checks text character by character with char.IsPunctuation and char.IsWhiteSpace, returning true
 * at the first hit. Both methods return false for an empty string and throw on null.
 */
using System;

namespace EltaTix.VoiceControl
{
    /// <summary>
    /// 用户说的话, 标点符号和空白字符检查
    /// </summary>
    public static class VoiceInputRuleTool
    {
        /// <summary>
        /// 是否包含标点
        /// </summary>
        public static bool IsPunctuation(string mes)
        {
            var chars = mes.ToCharArray();
            foreach (var item in chars)
            {
                if (char.IsPunctuation(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否包含标点或者空白字符
        /// </summary>
        public static bool IsWhiteSpaceAndPunctuation(string mes)
        {
            // Same scan as IsPunctuation, widened to whitespace; for example, "next page" returns
            // true because of its space.
            var chars = mes.ToCharArray();
            foreach (var item in chars)
            {
                if (char.IsPunctuation(item))
                {
                    return true;
                }
                if (char.IsWhiteSpace(item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
