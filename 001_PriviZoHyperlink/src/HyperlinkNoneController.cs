/*
 * Controller for the "none" hyperlink. Invoking it raises OnHyperlinkStart and then always
 * OnHyperlinkSuccess, because IsValidity has no conditions. Each callback is optional and is
 * skipped when unset.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkNoneController : IHyperlinkController
    {
        private IHyperlinkNoneData _hyperlinkNoneData;
        public IHyperlinkData HyperlinkData { get; set; }

        public Action OnHyperlinkStart { get; set; }

        public Action OnHyperlinkFail { get; set; }

        public Action OnHyperlinkSuccess { get; set; }
        public HyperlinkNoneController(IHyperlinkData hyperlinkData)
        {
            HyperlinkData = hyperlinkData;
            _hyperlinkNoneData = hyperlinkData as IHyperlinkNoneData;
        }

        public void HyperlinkInvoke()
        {
            if (OnHyperlinkStart != null)
            {
                OnHyperlinkStart();
            }
            if (IsValidity())
            {
                if (OnHyperlinkSuccess != null)
                {
                    OnHyperlinkSuccess();
                }
            }
            else
            {
                if (OnHyperlinkFail != null)
                {
                    OnHyperlinkFail();
                }
            }
        }

        /// <summary>
        /// Always true, so the fail branch of HyperlinkInvoke is never taken.
        /// </summary>
        public bool IsValidity()
        {
            return true;
        }
    }
}
