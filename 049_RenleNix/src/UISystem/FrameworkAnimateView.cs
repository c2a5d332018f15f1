/*
 * Dialog base that turns the enter, exit, pause and resume lifecycle calls into Animator triggers
 * of the same names. With no Animator assigned, each of these calls does nothing.
 */
using UnityEngine;

namespace RenleNix.UISystem
{
    public abstract class FrameworkAnimateView : FrameworkBaseDlg
    {
		[SerializeField]
        protected Animator _animator;

        public override void OnEnter()
        {
            if (_animator != null)
            {
				_animator.SetTrigger("OnEnter");
            }
        }

        public override void OnExit()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("OnExit");
            }
        }

        public override void OnPause()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("OnPause");
            }
        }

        public override void OnResume()
        {
            if (_animator != null)
            {
                _animator.SetTrigger("OnResume");
            }
        }
    }
}
