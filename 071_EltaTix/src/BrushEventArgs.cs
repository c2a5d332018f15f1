/*
 * Event arguments carrying two independent boolean flags, DoClose and DoOpen, each starting false
 * until an event handler sets it.
 */
using System;

namespace EltaTix
{
    public class BrushEventArgs : EventArgs
    {
        bool doClose = false;

        public bool DoClose
        {
            get { return doClose; }
            set { doClose = value; }
        }

        bool doOpen = false;

        public bool DoOpen
        {
            get { return doOpen; }
            set { doOpen = value; }
        }
    }
}
