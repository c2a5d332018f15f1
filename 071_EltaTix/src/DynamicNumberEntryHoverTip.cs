/*
 * A hover tip for the dynamic number entry that shows no panel while the dynamic number dialog
 * already exists.
 */
namespace EltaTix
{
    sealed class DynamicNumberEntryHoverTip : ItemEntryHoverTip
    {
        protected override DlgBase CreateTipPanel()
        {
            // 已经打开动态数字tab页时 不显示动态数字提示
            if (UIManager.Instance.GetExistDlg<DlgDynamicNumberEntry>())
            {
                return null;
            }
           return base.CreateTipPanel();
        }
    }
}
