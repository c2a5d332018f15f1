/*
 * Holds the page view list and a page-selection-changed event. Selection queries go to the list
 * given to Init, and listeners are notified only when InvokePageSelectChanged is called.
 */
using System;
using System.Collections.Generic;
using Autofac;
using PriviZo.PPTPage;
using ND3DPPTCommon;

namespace EltaTix
{
    [RegisterAttribute(Singleton = true)]
    internal class PageSelection
    {
        public void Init(PageViewList pageViewList)
        {
            _pageViewList = pageViewList;
        }
        private PageViewList _pageViewList = null;

        /// <summary>
        /// Returns null until Init has supplied a page view list.
        /// </summary>
        public List<PageInstance> GetSelectedPages
        {
            get
            {
                if (_pageViewList == null)
                    return null;

                return _pageViewList.GetSelectedPages();
            }
        }

        WeakEvent<EventHandler> onPageSelectChanged = new WeakEvent<EventHandler>();
        public event EventHandler OnPageSelectChanged
        {
            add { onPageSelectChanged.Add(value); }
            remove { onPageSelectChanged.Remove(value); }
        }
        /// <summary>
        /// Raised with this instance as sender and EventArgs.Empty.
        /// </summary>
        public void InvokePageSelectChanged()
        {
            onPageSelectChanged.Raise(this, EventArgs.Empty);
        }
    }
}
