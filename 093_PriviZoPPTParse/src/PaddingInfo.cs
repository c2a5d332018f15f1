/*
 * Four inner margins of an item as floats, all zero by default; ToString prints them for
 * debugging.
 */
namespace PriviZo.PPTParse
{
    public struct PaddingInfo
    {
        // 上间距
        public float paddingTop;
        // 下间距
        public float paddingBottom;
        // 左间距
        public float paddingLeft;
        // 右间距
        public float paddingRight;
        // 调试
        public override string ToString()
        {
            return string.Format("PaddingTop:{0} PaddingBottom:{1} PaddingLeft:{2} PaddingRight:{3}", paddingTop, paddingBottom, paddingLeft, paddingRight);
        }
    }
}
