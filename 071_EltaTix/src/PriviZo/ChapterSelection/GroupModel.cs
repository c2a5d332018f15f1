/*
 * Plain data holder with no behavior, carrying an ExtInfo in ext_info.
 */
using UnityEngine;

namespace PriviZo.ChapterSelection
{
    public class GroupModel
    {
        public string identifier;
        public string title;
        public string nd_code;
        public string description;
        public string pattern_name;
        public string groups;
        /// <summary>
        /// An integer here, unlike the double order_num in BookTypeModel.
        /// </summary>
        public int order_num;
        public ExtInfo ext_info;
        public string language;
    }
}
