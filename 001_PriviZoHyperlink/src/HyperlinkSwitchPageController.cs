/*
 * Moves the presentation to another page, relying entirely on two delegates the caller must set
 * before invoking. GetPageIndexFunc turns the page data into a target index, and SwitchPageAction
 * performs the move. Without both, IsValidity fails and only OnHyperlinkFail is raised.
 */
using System;
using UnityEngine;

namespace PriviZo.Hyperlink
{
    public class HyperlinkSwitchPageController : IHyperlinkController
    {
        private IHyperlinkSwitchPageData _hyperlinkSwitchPageData;

        /// <summary>
        /// Receives the target index and is called only for non-negative results.
        /// </summary>
        public Action<int> SwitchPageAction;

        /// <summary>
        /// Returns the target index for the data. A negative value means the target could not be
        /// resolved and is reported as failure.
        /// </summary>
        public Func<IHyperlinkSwitchPageData, int> GetPageIndexFunc;

        public IHyperlinkData HyperlinkData { get; set; }

        public Action OnHyperlinkStart { get; set; }

        public Action OnHyperlinkFail { get; set; }

        public Action OnHyperlinkSuccess { get; set; }

        public HyperlinkSwitchPageController(IHyperlinkData hyperlinkData)
        {
            HyperlinkData = hyperlinkData;
            _hyperlinkSwitchPageData = hyperlinkData as IHyperlinkSwitchPageData;
        }

        public void HyperlinkInvoke()
        {
            if (OnHyperlinkStart != null)
            {
                OnHyperlinkStart();
            }
            if (IsValidity())
            {
                // Starting at -1 means failure if no index is produced. Example: if
                // GetPageIndexFunc returns 3, SwitchPageAction(3) runs and then
                // OnHyperlinkSuccess. If it returns -1, neither runs and only OnHyperlinkFail is
                // raised.
                var result = -1;
                if (GetPageIndexFunc != null)
                {
                    result = GetPageIndexFunc.Invoke(_hyperlinkSwitchPageData);
                }
              
                if (result>=0)
                {
                    if (SwitchPageAction != null)
                    {
                        SwitchPageAction.Invoke(result);
                    }
                }
                if (result < 0)
                {
                    if (OnHyperlinkFail != null)
                    {
                        OnHyperlinkFail();
                    }
                }
                else {
                    if (OnHyperlinkSuccess != null)
                    {
                        OnHyperlinkSuccess();
                    }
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

        public bool IsValidity()
        {
            return _hyperlinkSwitchPageData != null && SwitchPageAction != null && GetPageIndexFunc != null;
        }
    }
}
