/*
 * Hatch fill settings: a pattern name plus foreground and background colours, with ToString for
 * logging.
 */
namespace PriviZo.PPTParseRender
{
    public struct HatchFillParam
    {
        public string hatchStyle; //   hatchStyle：标准的阴影名称
        public PColor foreColorInfo;// foreColor：填充阴影之后的带特殊部分的颜色值。
        public PColor backColorInfo; //backColor：填充阴影之前的颜色且为有颜色部分。

        public override string ToString()
        {
            return string.Format("HatchStyle:{0},Fore:{1},Back:{2}", hatchStyle, foreColorInfo, backColorInfo);
        }
    }
}
