/*
 * Plain data holder with public fields and no behavior.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.ChapterSelection
{
    public class BookTypeModel
    {
        public string identifier;
        public InfoModel target;
        public double order_num;
        public string enable;
        public string pattern_path;
        public bool have_chapter;
        /// <summary>
        /// Holds nested instances of this same type, so entries can form a tree.
        /// </summary>
        public List<BookTypeModel> level_items;
    }
}
