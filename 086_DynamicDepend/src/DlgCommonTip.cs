/*
 * Confirmation dialog shown once a plugin package import finishes. On opening, it first registers
 * every changed dll path from PluginImportUtil with AssemblyMgr and runs the optional after-import
 * callback, so those steps happen even if the text or button is missing from the layout. It then
 * shows a fixed message and closes itself on Confirm.
 */
using RenleNix.FrameworkAttribute;
using RenleNix.UISystem;
using UnityEngine;
using UnityEngine.UI;
using AssemblyManager;


namespace DynamicDepend
{
    [UIResource("/3DFramework/DynamicDepend/DlgCommonTip")]
    public class DlgCommonTip : FrameworkBaseDlg
    {
        const string CONTENT_TIP = "您选择的插件包已经安装完成！";

        Text mTxtContent;

        Text mTxtTitle;

        Button mBtnConfirm;

        public override void OnEnter()
        {
            base.OnEnter();


            foreach (string dllPath in PluginImportUtil.changeFileList)
            {
                AssemblyMgr.Instance.AddAssembly(dllPath);
            }
            if (PluginImportUtil.AfterImportAction != null)
            {
                PluginImportUtil.AfterImportAction();
            }
            FrameworkUIBind bind = new FrameworkUIBind(transform);

            mTxtContent = bind.GetComponent<Text>("Content");
            mTxtTitle = bind.GetComponent<Text>("Title");
            mBtnConfirm = bind.GetComponent<Button>("Confirm");
            
            if (mTxtContent)
            {
                mTxtContent.text = CONTENT_TIP;
            }
            if (mBtnConfirm)
            {
                mBtnConfirm.onClick.AddListener(OnBnConfirm);
            }
        }

        public void OnBnConfirm()
        {
            FrameworkUIManager.GetInstance().CloseWnd<DlgCommonTip>();
        }

    }


}
