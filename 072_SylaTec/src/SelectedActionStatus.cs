/*
 * A set of public flags, all false at start, describing what kinds of elements a selection holds.
 * Nothing here sets the flags or keeps them consistent with each other.
 */
using GalroRo;


namespace SylaTec
{
    public class SelectedActionStatus
    {
        #region 动作
        public bool Has2D = false; //是否包含2D元素
        public bool HasModel = false; //是否包含模型
        public bool HasText = false; //是否包含文本框
        public bool Only3D = false; //是否仅包含3D元素
        public bool OnlyText = false; //是否仅只有文本框
        public bool OnlyImage = false;//是否仅只有图片
        public bool OnlyModel = false;//是否仅只有模型
        #endregion
    }
}
