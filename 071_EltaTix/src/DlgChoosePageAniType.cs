/*
 * A modal dialog that records which of two page-animation kinds was picked, as a tag string, and
 * closes itself through the UI manager on apply. The tag lives in a static field, so GetTag on any
 * instance returns the last choice. RegisterModal and UnregisterModal add the dialog to, or drop
 * it from, the shared modal proxy.
 */
using PriviZo.UndoRedo;
using GalroRo;
using EltaTix.UndoRedoOperations;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgchoosepageanitype.ab")]
    public class DlgChoosePageAniType : DlgFocusable,IModal
    {
        /// <summary>
        /// Starts null, so GetTag returns null until ChooseBegin or ChooseEnd has run; the value
        /// outlives the dialog being closed.
        /// </summary>
        private static string chooseTag = null;
        private Button selectBeginPageAni;
        private Button selectEndPageAni;
        private static DlgChoosePageAniType _instance;
        protected override void OnEnter()
        {
            base.OnEnter();
        }
        protected override void OnExit()
        {
            base.OnExit();
        }

        public string GetTag()
        {
            return chooseTag;
        }

        private void Apply()
        {
            UIManager.Instance.Close(this);
        }

        private void ChooseBegin()
        {
            chooseTag = "开场";
        }

        private void ChooseEnd()
        {
            chooseTag = "结尾";
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
