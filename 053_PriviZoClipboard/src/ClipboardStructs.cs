/*
 * Typed clipboard entries stored by the manager: a list of file paths, raw image bytes, or text.
 * All of them share the abstract ClipboardData base used by the manager's type queries.
 */
using System.Collections.Generic;

namespace PriviZo.Clipboard
{
    public class ClipboardFileData:ClipboardData
    {
        private List<string> content = new List<string>();

        public List<string> Content
        {
            get { return content; }
            internal set { content = value; }
        }

        public ClipboardFileData()
        {
        }
    }

    public class ClipboardImageData : ClipboardData
    {
        /// <summary>
        /// Stays null until the listener assigns the bytes copied from native memory.
        /// </summary>
        private byte[] content = null;

        public byte[] Content
        {
            get { return content; }
            internal set { content = value; }
        }

        public ClipboardImageData()
        {
        }
    }

    public class ClipboardTextData : ClipboardData
    {
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string content = string.Empty;

        public string Content
        {
            get { return content; }
            internal set { content = value; }
        }

        public ClipboardTextData()
        {
        }
    }

    public abstract class ClipboardData
    {
        protected ClipboardData()
        {
        }
    }
}
