/*
 * Clipboard handler contract: copy, cut, paste, and a count of targets.
 */
namespace EltaTix
{
    internal interface IClipboardResponser
    {
        void Copy();
        void Cut();
        void Paste();
        int GetCutCopyTargetCount();
    }
}
