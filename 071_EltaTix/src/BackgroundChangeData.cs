/*
 * Holds one background entry: an icon string and its snapshot track index.
 */
using SylaTec;

namespace EltaTix
{
    public class BackgroundChangeData : SelectedLoopData
    {
        public string Icon;
        public int TrackIndex;
    }
}
