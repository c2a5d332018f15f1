/*
 * Opens the top menu bar and the recent file list as separate dialogs on enter and reparents both
 * under this dialog, the bar first, so they appear together as one screen.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgrecentmainview.ab")]
    class DlgRecentMainView : DlgBase
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            ShowView();
        }

        void ShowView()
        {
            // 置顶栏
            var topDlg = UIManager.Instance.Open<DlgRecentTopMenubar>();
            topDlg.transform.SetParent(transform);

            // 文件列表
            var view = UIManager.Instance.Open<DlgRecentFileView>();
            view.transform.SetParent(transform);
        }
    }
}
