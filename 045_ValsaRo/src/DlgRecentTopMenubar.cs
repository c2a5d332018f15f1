/*
 * Wires the top bar of the recent-files screen. The only button with behaviour is open-file: on
 * Windows it shows a file dialog, and on other platforms an Android document browser, then passes
 * the chosen path to FileUtility.OpenPPTFile.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgrecenttopmenubar.ab")]
    class DlgRecentTopMenubar : DlgBase
    {
        protected override void OnEnter()
        {
            base.OnEnter();

            var panel = transform.Find("Panel");

            var searchBtn = panel.Find("SearchBtn").GetComponent<Button>();
            var openBtn = panel.Find("OpenFileBtn").GetComponent<Button>();
            var loginBtn = panel.Find("LoginBtn").GetComponent<Button>();

            searchBtn.onClick.AddListener(SearchBtnOnClick);
            openBtn.onClick.AddListener(OpenFileBtnOnClick);
            loginBtn.onClick.AddListener(LoginBtnOnClick);
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        void SearchBtnOnClick()
        {

        }

        void OpenFileBtnOnClick()
        {
            if (PlatformUtility.IsWindows)
            {
                // PC平台打开文件夹
                var filePath = EltaTix.FilePickerUtility.OpenFilePicker("PPT File(*.pptx;*.3dpx)\0*.pptx;*.3dpx", "");
                if (!string.IsNullOrEmpty(filePath))
                {
                    OpenPPTFile(filePath);
                }
            }
            else
            {
                // 安卓打开文件夹
                AndroidSender.OpenBrowserMulit(new string[] { "application/vnd.openxmlformats-officedocument.presentationml.presentation" }, (filePath) =>
                {
                    OpenPPTFile(filePath);
                });
            }
        }

        void LoginBtnOnClick()
        {

        }

        void OpenPPTFile(string filePath)
        {
            FileUtility.OpenPPTFile(filePath);
        }
    }
}
