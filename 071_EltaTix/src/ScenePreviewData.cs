/*
 * Wraps one SceneData as a selectable entry for preview lists.
 */
using SylaTec;

namespace EltaTix
{
    public class ScenePreviewData : SelectedLoopData
    {
        public SceneData SceneData;
    }
}
