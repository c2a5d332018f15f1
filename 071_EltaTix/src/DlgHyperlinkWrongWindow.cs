/*
 * Shows a one-button message dialog. OnEnter centers the container and looks up the text and
 * button, so setText only works after the dialog has been opened. The button closes the dialog
 * through UIManager.
 */
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using DG.Tweening;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/" + SylaTec.PluginsDefine.PluginName + "/" + "dlghyperlinkwrongwindow.ab")]
    class DlgHyperlinkWrongWindow : DlgBase
    {
        Text ContextText;
        Button btn;

        /// <summary>
        /// Needs ContextText, which is assigned in OnEnter.
        /// </summary>
        public void setText(string text) 
        {
            ContextText.text = text;
        }
        protected override void OnEnter()
        {

            Transform conTransform = (transform.Find("Container"))?.GetComponent<Transform>();
            conTransform.AddComponent<UIMiddleCenterAdapter>();

            base.OnEnter();


            ContextText = transform.Find("Container/Bottom/ContentText").GetComponent<Text>();
            btn = transform.Find("Container/Bottom/Button").GetComponent<Button>();
            btn.onClick.AddListener(OnBtnClick);
        }

        protected override void OnExit()
        {
            base.OnExit();
        }

        void OnBtnClick()
        {
            UIManager.Instance.Close(this);
        }
    }


}
