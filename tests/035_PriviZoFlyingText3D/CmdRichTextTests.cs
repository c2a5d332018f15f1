/*
 * Checks that bolding a selection made backwards, with anchor 3 and focus 1, wraps the characters
 * between them, b and c of abcd.
 */
using PriviZo.FlyingText3D;
using Xunit;

namespace Tests.FlyingText3D
{
    public class CmdRichTextTests
    {
        [Fact]
        public void AFormatAppliedToASelectionMadeBackwardsCoversTheSelectedCharacters()
        {
            int anchor = 3, focus = 1;

            Assert.Equal("a<b>bc</b>d", CmdRichText.NewRichText("abcd", RichTextTagType.Bold, null, ref anchor, ref focus));
        }
    }
}
