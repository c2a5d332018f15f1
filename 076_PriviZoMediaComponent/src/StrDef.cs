/*
 * Tag-name string constants, including Unity's built-in "Untagged" tag name.
 */
namespace PriviZo.MediaComponent
{
    public class StrDef
    {
        public const string TAG_Page = "Page";
        public const string TAG_UNTAGGED = "Untagged";
        public const string TAG_PAGE_AUDIO = "TagAudio";
        public const string TAG_PAGE_VEDIO = "TagVedio";
    }
}
