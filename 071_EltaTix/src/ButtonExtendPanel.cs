/*
 * Keeps a button from running its open action again while the dialog it last opened still exists.
 * Pointer-down asks UIManager for a live dialog of the type remembered from the last successful
 * onClick and stores the answer in _isMouseDown. The click handler calls onClick only when that
 * flag is false. Pointer-up schedules a reset at end of frame, which lets the flag last until the
 * click reads it.
 */
using System.Collections;
using ND3DPPTCommon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 点击打开窗口的按钮
    /// </summary>
    [RequireComponent(typeof(Button))]
    internal class ButtonExtendPanel : MonoBehaviour
    {
        public delegate DlgBase ExtendPanelAction();

        private bool _isMouseDown = false;
        /// <summary>
        /// Stays null until onClick first returns a dialog, so pointer-down cannot block any click
        /// before that.
        /// </summary>
        private System.Type _dlgType = null;
        public ExtendPanelAction onClick;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnBtnClick);
            PointerDownEventListener.Get(gameObject).AddListener(OnMouseDownThis);
            PointerUpEventListener.Get(gameObject).AddListener(OnMouseUpThis);
        }

        private void OnDisable()
        {
            //1. 窗口关闭
            _isMouseDown = false;
        }

        private void OnBtnClick()
        {
            if (onClick != null)
            {
                if (!_isMouseDown)
                {
                    var dlg = onClick();
                    if (dlg != null)
                    {
                        _dlgType = dlg.GetType();
                    }
                }
          
            }
        }

        private void OnMouseDownThis(PointerEventData eventData)
        {
            if (_dlgType == null)
            {
                _isMouseDown = false;
                return;
            }

            //窗口打开
            _isMouseDown = UIManager.Instance.GetExistDlg(_dlgType) != null;
        }

        private void OnMouseUpThis(PointerEventData eventData)
        {
            Task.CreateTask(WaitReset());
        }

        private IEnumerator WaitReset()
        {
            //由于onclick事件比mouseup要晚,需等到帧结束后,重置_isMouseDown,existDlg会在onClick时被触发
            yield return new WaitForEndOfFrame();
            _isMouseDown = false;
        }
    }
}
