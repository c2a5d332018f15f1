/*
 * Plain data holder of four string fields, with no behavior.
 */
namespace PriviZo.ChapterSelection
{
    public class ChapterInfo
    {
        public string identifier;
        public string title;
        public string parent;
        public string teaching_material;
    }
}
