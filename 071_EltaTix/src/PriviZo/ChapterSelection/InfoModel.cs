/*
 * Plain data holder of four strings; BookTypeModel.target holds one.
 */
namespace PriviZo.ChapterSelection
{
    public class InfoModel
    {
        public string identifier;
        public string nd_code;
        public string title;
        public string short_name;
    }
}
