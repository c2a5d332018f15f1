/*
 * Carries the clipboard objects passed to OnPaste handlers; only the library can replace the list,
 * which starts empty.
 */
using System;
using System.Collections.Generic;

namespace PriviZo.Clipboard
{
    public class ClipboardPasteEventArgs: EventArgs
    {
        private List<object> listObjects = new List<object>();

        public List<object> ClipboardObjects
        {
            get { return listObjects; }
            internal set { listObjects = value; }
        }

        public ClipboardPasteEventArgs()
        {
        }
    }
}
