/*
 * Hover tooltip component that shows localized text. The static helpers attach and configure it or
 * remove it from an object, and CreateTipPanel looks up the key each time the tip is shown.
 */
using UnityEngine;
using MultiLanguage;


namespace EltaTix
{
    class MouseHoverMultilanguageTip : MouseHoverBase
    {
        protected string multiLanguageKey = string.Empty;
        /// <summary>
        /// Default only for components added directly; AddMouseHoverTip passes MiddleLeft unless
        /// told otherwise.
        /// </summary>
        protected TextAnchor textAnchor = TextAnchor.MiddleCenter;

        public static void AddMouseHoverTip(GameObject obj, string multiLanguageKey, TextAnchor textAnchor = TextAnchor.MiddleLeft, bool includeChild = true)
        {
            if (obj != null)
            {
                // An existing component is reused, so repeated calls reconfigure one tooltip
                // instead of stacking several.
                MouseHoverMultilanguageTip mouseHoverTooltip = obj.GetComponent<MouseHoverMultilanguageTip>();
                if (mouseHoverTooltip == null)
                {
                    mouseHoverTooltip = obj.AddComponent<MouseHoverMultilanguageTip>();
                }

                // Zero wait means the tip hides as soon as the pointer leaves.
                mouseHoverTooltip.exitWaitHideTime = 0f;
                mouseHoverTooltip.isIncludeChild = includeChild;
                mouseHoverTooltip.multiLanguageKey = multiLanguageKey;
                mouseHoverTooltip.textAnchor = textAnchor;
            }
        }

        public static void RemoveMouseHoverTip(GameObject obj)  //因为可能会附加多个悬浮文本框，因此需要在必要时进行移除
        {
            if (obj != null)
            {
                MouseHoverMultilanguageTip tooltip = obj.GetComponent<MouseHoverMultilanguageTip>();
                if (tooltip != null)
                {
                    // Removed at once, so GetComponent on the same object in this frame already
                    // finds nothing.
                    GameObject.DestroyImmediate(tooltip);
                }
            }
        }

        protected override DlgBase CreateTipPanel()
        {
            string tip = string.Empty;
            if (MultiLanguageManager.Instance.TryGetStringByID(multiLanguageKey, out tip))//这里要使用TryGetStringByID而不是GetStringByID，以防key传错了的时候返回一个错误字符串
            {
                // Turns literal backslash-n sequences in the localized text into real line breaks.
                tip = tip.Replace(@"\n", "\n");
            }
            else
            {
                // An unknown key shows an empty tip and logs the key mismatch.
                tip = string.Empty;
                Debug.Log("# CS:" + this.GetType().Name + " | Func:" + "CreateTipPanel" + " | Info: multiLanguageKey doesnt match any value " + " #");
            }

            return DlgTextTip.ShowTip(tip, textAnchor);
        }
    }
}
