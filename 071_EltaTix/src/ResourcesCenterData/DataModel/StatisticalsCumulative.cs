/*
 * Constants for the likes, downloads and favorites key names, a source label and a numeric value,
 * with fields that hold one key title, its value and its source.
 */
#region using

#endregion

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class StatisticalsCumulative
    {
        public const int CUMULATIVE_NUM = 1;

        public const string CUMULATIVE_DATAFROM = "101PPT";

        public const string CUMULATIVE_LIKES = "likes";

        public const string CUMULATIVE_DOWNLOADS = "downloads";

        public const string CUMULATIVE_FAVORITES = "favorites";

        public string key_title;

        public string key_value;

        public string data_from;
    }
}
