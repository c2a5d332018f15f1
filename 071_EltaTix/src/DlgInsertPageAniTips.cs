/*
 * A modal tip dialog that closes itself three seconds after it opens. OnEnter starts a coroutine
 * on this component that waits and then asks the UI manager to close the dialog; the modal methods
 * register it with the shared proxy.
 */
using GalroRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlginsertpageanitips.ab")]
    public class DlgInsertPageAniTips : DlgFocusable,IModal
    {
        protected override void OnEnter()
        {
            base.OnEnter();
            this.StartCoroutine(CloseThisTips());
        }
        protected override void OnExit()
        {
            base.OnExit();
        }

        private IEnumerator CloseThisTips()
        {
            // WaitForSeconds counts scaled game time, so a changed Time.timeScale lengthens or
            // shortens the delay.
            yield return new WaitForSeconds(3);
            UIManager.Instance.Close(this);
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
