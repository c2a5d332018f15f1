/*
 * Deserialization targets for the key/value listing: a count and items, whose first value both
 * callers treat as the page address.
 */
using System.Collections.Generic;

namespace EltaTix
{
    public class WebDataInfo
    {
        public long id;
        public string object_id;
        public string component_id;
        public string key;
        public string value;
        public long update_time;
        public long create_time;
    }

    public class WebDdataList
    {
        public int count;
        public List<WebDataInfo> items;

    }
}
