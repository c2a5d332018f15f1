/*
 * Turns page-snapshot requests into SnapshotPageRequest events with a null sender, so the code
 * that asks for a snapshot never calls the capture code itself. Each static method fills a
 * SnapshotPageRequestEventArgs with the page, an immediacy flag and a delay. A null page, or a
 * page without a Root, raises nothing. The subscribers decide what capture to perform from the
 * args.
 */
using ND3DPPTCommon;
using PriviZo.PPTPage;
using System;

namespace SylaTec
{
    /// <summary>
    /// The defaults, not immediate and zero delay, describe a plain snapshot request. Only
    /// SnapshotPageImmediately sets IsImmediately, and only SnapshotPageDelay sets DelayTime.
    /// </summary>
    public class SnapshotPageRequestEventArgs : EventArgs
    {
        private bool isImmediately = false;
        private float delayTime = 0;
        private PageInstance page;
        public PageInstance Page
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }
        public bool IsImmediately
        {
            get
            {
                return isImmediately;
            }
            set
            {
                isImmediately = value;
            }
        }
        public float DelayTime
        {
            get
            {
                return delayTime;
            }
            set
            {
                delayTime = value;
            }
        }
    }

    public static class SnapshotHelper
    {
        private static WeakEvent<EventHandler<SnapshotPageRequestEventArgs>> onSnapshotPageRequest = new WeakEvent<EventHandler<SnapshotPageRequestEventArgs>>();
        public static event EventHandler<SnapshotPageRequestEventArgs> SnapshotPageRequest
        {
            add
            {
                onSnapshotPageRequest.Add(value);
            }
            remove
            {
                onSnapshotPageRequest.Remove(value);
            }
        }

        public static void SnapshotPage(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                SnapshotPageRequestEventArgs args = new SnapshotPageRequestEventArgs();
                args.Page = page;
                onSnapshotPageRequest.Raise(null, args);
            }
        }
        public static void SnapshotPageImmediately(PageInstance page)
        {
            if (page != null && page.Root != null)
            {
                SnapshotPageRequestEventArgs args = new SnapshotPageRequestEventArgs();
                args.Page = page;
                args.IsImmediately = true;
                onSnapshotPageRequest.Raise(null, args);
            }
        }
        public static void SnapshotPageDelay(PageInstance page, float delayTime)
        {
            if (page != null && page.Root != null)
            {
                SnapshotPageRequestEventArgs args = new SnapshotPageRequestEventArgs();
                args.Page = page;
                // This explicitly repeats the default. A handler can tell a delayed request from a
                // plain one only by DelayTime.
                args.IsImmediately = false;
                args.DelayTime = delayTime;
                onSnapshotPageRequest.Raise(null, args);
            }
        }
    }
}
