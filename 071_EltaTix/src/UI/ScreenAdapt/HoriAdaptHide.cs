/*
 * Adapts by hiding the whole object when space is short and showing it again when enough is
 * offered, counting its full DefaultWidth each time.
 */
namespace EltaTix.UI.ScreenAdapt
{
    /// <summary>
    /// 横向组件自适应——隐藏
    /// </summary>
    public class HoriAdaptHide : HoriAdapt
    {
        public override bool ExpandAdapt(float expandWidth, out float usedWidth)
        {
            usedWidth = 0;
            if (!gameObject.activeSelf)
            {
                // It reappears only if the offer covers its whole default width; 50 offered for a
                // width of 60 keeps it hidden and returns false.
                if (expandWidth >= DefaultWidth)
                {
                    gameObject.SetActive(true);
                    usedWidth = DefaultWidth;
                    return true;
                }
                return false;
            }
            return true;
        }

        public override bool ShrinkAdapt(float shrinkWidth, out float usedWidth)
        {
            // Any shrink request hides an active object, whatever the amount, and frees its
            // DefaultWidth.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                usedWidth = DefaultWidth;
                return true;
            }
            usedWidth = 0;
            return true;
        }
    }
}
