/*
 * Dialog base that reports focus to FocusControl: enabling the object takes focus, while disabling
 * it or running OnExit gives focus up. GotFocus and LostFocus are empty virtual hooks that
 * subclasses can override to react to those changes.
 */
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 可获取焦点的窗口，激活时获得焦点，隐藏或退出时失去焦点
    /// </summary>
    public class DlgFocusable : DlgBase, IFocusable
    {
        protected override void OnEnter()
        {
            base.OnEnter();
        }

        protected override void OnExit()
        {
            base.OnExit();
            FocusControl.Instance.LostFocus(this);
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            FocusControl.Instance.SetFocus(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            FocusControl.Instance.LostFocus(this);
        }

        public virtual void GotFocus()
        {

        }

        public virtual void LostFocus()
        {

        }
    }
}
