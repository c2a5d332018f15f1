/*
 * Builds a dialog for entering a hyperlink tip and reports the entered text back to whoever opened
 * it. OnEnter adds the centering and bounce components, wires the submit, cancel and close
 * buttons, and sets up a 200-character multiline input whose every change is copied into TipText.
 * Submit raises OnTipTextSubmit with that copy and then closes the dialog through UIManager.
 * SetTipText writes into the input field, so it can only be called after OnEnter has looked the
 * field up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SylaTec;
using DG.Tweening;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/" + SylaTec.PluginsDefine.PluginName + "/" + "dlghyperlinktip.ab")]
    class DlgHyperlinkTip : DlgModelBase, IDlgsFriend
    {
        /// <summary>
        /// Raised by OnSubmit with the current TipText just before the dialog closes; the opener
        /// subscribes to it to receive the text.
        /// </summary>
        public event EventHandler<HyperlinkTipEventArgs> OnTipTextSubmit;

        private Button btnSubmit = null;
        private Button btnCancel = null;
        private Button btnClose = null;
        private InputField tipInputField = null;

        /// <summary>
        /// Kept in step with the input field by changeTipText; stays null if the field never
        /// changes, so a submit can then carry a null TipText.
        /// </summary>
        private string TipText = null;

        public bool haveFriendDlgs()
        {
            return true;
        }

        protected override void OnEnter()
        {
            Transform conTransform = (transform.Find("Container"))?.GetComponent<Transform>();
            conTransform.AddComponent<UIMiddleCenterAdapter>();
            // FormBounce and CanvasGroup are added only when the container has neither, so
            // entering again does not stack duplicate components.
            if (conTransform != null && conTransform.GetComponent<FormBounce>() == null && conTransform.GetComponent<CanvasGroup>() == null)
            {
                conTransform.gameObject.AddComponent<FormBounce>();
                conTransform.gameObject.AddComponent<CanvasGroup>();
            }

            if (transform.GetComponent<FormBounce>() == null)
            {
                gameObject.AddComponent<FormBounce>();
            }
            base.OnEnter();
            // haveFriendDlgs always returns true, so this flag is always set.
            HaveFriendDlgs = haveFriendDlgs();
            btnSubmit = transform.Find("Container/Bottom/BtnSubmit").GetComponent<Button>();
            btnSubmit.onClick.AddListener(OnSubmit);

            btnCancel = transform.Find("Container/Bottom/BtnCancel").GetComponent<Button>();
            btnCancel.onClick.AddListener(OnClose);

            btnClose = transform.Find("Container/Top/BtnClose").GetComponent<Button>();
            btnClose.onClick.AddListener(OnClose);

            tipInputField = transform.Find("Container/Bottom/TipInputField").GetComponent<InputField>();
            tipInputField.characterLimit = 200;
            // MultiLineNewline makes Enter insert a line break instead of ending editing.
            tipInputField.lineType = InputField.LineType.MultiLineNewline;

            // Every edit, including text set through SetTipText, reaches changeTipText, so TipText
            // always matches what the field shows.
            tipInputField.onValueChanged.AddListener(changeTipText);
        }
        protected override void OnExit()
        {
            base.OnExit();
        }
        void OnSubmit()
        {
            HyperlinkTipEventArgs eventArgs = new HyperlinkTipEventArgs();
            eventArgs.TipText = this.TipText;
            OnTipTextSubmit(this, eventArgs);

            OnClose();
        }

        void changeTipText(string text)
        {
            TipText = text;
        }

        public void SetTipText(string text)
        {
            tipInputField.text = text;
        }

        void OnClose()
        {
            UIManager.Instance.Close<DlgHyperlinkTip>();
        }
    }

    public class HyperlinkTipEventArgs : EventArgs
    {
        private string _tipText = null;
        public string TipText
        {
            get { return _tipText; }
            set { _tipText = value; }
        }
    }
}
