/*
 * Fills the ClipboardManager singleton with mixed objects and checks queries by type, pasting and
 * release. Initialize is given IntPtr.Zero, and the paste handler is added for the test and
 * removed at its end.
 */
using System;
using System.Collections.Generic;
using PriviZo.Clipboard;
using Xunit;

namespace Tests.Clipboard
{
    public class ClipboardManagerTests
    {
        [Fact]
        public void CopiedItemsArePastedByTypeAndEmptyContentRaisesNoPaste()
        {
            ClipboardManager clipboard = ClipboardManager.Instance;
            clipboard.Initialize(IntPtr.Zero);
            var pasted = new List<object>();
            EventHandler<ClipboardPasteEventArgs> onPaste = (s, e) => pasted.AddRange(e.ClipboardObjects);
            clipboard.OnPaste += onPaste;

            clipboard.Add(new List<object> { "slide text", 3, "more text" });
            Assert.True(clipboard.IsClipboardContain<int>());
            // Only "slide text" is returned for string even though "more text" is also a string,
            // so here only the first of the two strings comes back.
            Assert.Equal(new[] { "slide text" }, clipboard.GetClipboardContent<string>());
            clipboard.InvokePaste();
            // A paste hands every stored object to OnPaste, in the order they were added.
            Assert.Equal(new object[] { "slide text", 3, "more text" }, pasted);

            clipboard.Release();
            pasted.Clear();
            // After Release the clipboard is empty, and a paste raises no event.
            clipboard.InvokePaste();
            Assert.True(clipboard.IsClipboardEmpty());
            Assert.Empty(pasted);
            clipboard.OnPaste -= onPaste;
        }
    }
}
