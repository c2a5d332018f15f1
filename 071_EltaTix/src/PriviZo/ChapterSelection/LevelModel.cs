/*
 * Pairs an integer level with a list of BookTypeModel entries.
 */
using System.Collections.Generic;
namespace PriviZo.ChapterSelection
{
    public class LevelModel
    {
        public int level;
        public List<BookTypeModel> items;
    }
}
