/*
 * A page of items with item and total counts; each ThreeDDataInfo holds an id, title, types,
 * cover, description and times kept as strings.
 */
using System.Collections.Generic;

namespace EltaTix.ResourcesCenterData.DataModel
{
    public class ThreeDdataList
    {
        public int item_count;

        public int total_count;

        public List<ThreeDDataInfo> items;
    }

    public class ThreeDDataInfo
    {
        public string id;

        public string title;

        public string format_type;

        public string program_type;

        public string cover;

        public string description;

        public string update_time;

        public string create_time;
    }
}
