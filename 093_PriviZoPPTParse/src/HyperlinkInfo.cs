/*
 * A hyperlink's target, action and tooltip as plain strings; ToString prints all three for
 * debugging.
 */
namespace PriviZo.PPTParse
{
    public struct HyperlinkInfo
    {
        // 链接路径
        public string target;
        // 链接动作
        public string action;
        // 链接描述
        public string tooltip;
        // 调试
        public override string ToString()
        {
            return string.Format("target:{0} action:{1} tooltip:{2}", target, action, tooltip);
        }
    }
}
