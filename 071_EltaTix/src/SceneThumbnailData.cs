/*
 * Holds a selectable thumbnail's icon id and its zero-based position.
 */
using System;
using SylaTec;

namespace EltaTix
{
    public class SceneThumbnailData : SelectedLoopData
    {
        public String Icon;

        public int Index;
    }
}
