/*
 * Base for view models in which Initialize runs the subclass's BindingViewModel, so an override of
 * Initialize must call base to keep the binding step.
 */
using UnityEngine;
namespace RallaTor.Scripts.Core
{
    public abstract class AbstractViewModel
    {
        /// <summary>
        /// 绑定需要数据项的过程
        /// </summary>
        protected abstract void BindingViewModel();

        public virtual void Initialize()
        {
            this.BindingViewModel();
        }

        public void DestoryAllWindow()
        {
         
        }
    }
}
