// Written from its callers (the start, text-format and form-format menu bars): the text common bar's share of its
// group's width. The bars it collected scroll in its viewport, which gives up width down to its two arrow buttons
// and takes it back up to the bars' full width.
namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——文本通用菜单栏
    /// </summary>
    public sealed class HoriAdaptTextCommon : HoriAdapt
    {
        public TextCommonMenuBar container;

        /// <summary>
        /// The collected bars side by side, none scrolled out of view.
        /// </summary>
        public override float DefaultWidth
        {
            get
            {
                if (container == null || container.MenuLists.Count == 0)
                {
                    return base.DefaultWidth;
                }
                float width = 0;
                foreach (HoriAdapt bar in container.MenuLists)
                {
                    width += bar.DefaultWidth;
                }
                return width;
            }
        }

        public override float RealWidth
        {
            get
            {
                return container != null ? container.ViewPort.rect.width : base.RealWidth;
            }
        }

        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            usedWidth = 0;
            if (container == null)
            {
                return false;
            }
            usedWidth = UnityEngine.Mathf.Clamp(DefaultWidth - RealWidth, 0, expandWidth);
            container.ExpandViewProt(usedWidth);
            container.ShowOrHideRightBtn(RealWidth < DefaultWidth);
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            usedWidth = 0;
            if (container == null)
            {
                return false;
            }
            usedWidth = UnityEngine.Mathf.Clamp(RealWidth - container.BtnWidth * 2, 0, shrinkWidth);
            container.ShrinkViewProt(usedWidth);
            container.ShowOrHideRightBtn(RealWidth < DefaultWidth);
            return true;
        }
    }
}
