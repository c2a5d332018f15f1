/*
 * Tracks which drawing board index each page in edit mode uses, keyed by PageInstance. Set
 * overwrites an existing entry, Get and Remove return -1 when the page has none, and
 * GetPageDrawingBoards lists the distinct indices in use.
 */
using System.Collections.Generic;
using PriviZo.PPTPage;

namespace SylaTec
{
    /// <summary>
    /// 处于编辑模式的单页黑板信息类
    /// </summary>
    class PageDrawingBoardInfo
    {
        /// <summary>
        /// Each page maps to exactly one board index, while several pages may share the same index.
        /// </summary>
        private Dictionary<PageInstance, int> listPageDrawingBoardInfos = new Dictionary<PageInstance,int> ();
        /// <summary>
        /// 移除指定的页面黑板信息。
        /// </summary>
        /// <param name="page">指定的页面</param>
        public int RemovePageDrawingBoard(PageInstance page)
        {
            // The page's old index is read before removal so the caller learns which board it
            // freed.
            int index = -1;
            if (listPageDrawingBoardInfos.ContainsKey(page))
            {
                index = listPageDrawingBoardInfos[page];
                listPageDrawingBoardInfos.Remove(page);
            }
            return index;
        }

        /// <summary>
        /// 设置指定页面的黑板，如果已经保存，则重写
        /// </summary>
        /// <param name="page">指定的页面</param>
        /// <param name="index">黑板索引</param>
        public void SetPageDrawingBoard(PageInstance page, int index)
        {
            // Indexer assignment adds a new page or replaces its old index, so setting the same
            // page twice never throws.
            listPageDrawingBoardInfos[page] = index;
        }

        /// <summary>
        /// 获取指定的页面黑板，如果没有设置，返回-1
        /// </summary>
        /// <param name="page">指定的页面</param>
        /// <returns>页面黑板</returns>
        public int GetPageDrawingBoard(PageInstance page) 
        {
            int index = -1;
            if (listPageDrawingBoardInfos.ContainsKey(page))
            {
                index = listPageDrawingBoardInfos[page];
            }
            return index;
        }

        /// <summary>
        /// 获取设置的单页黑板个数
        /// </summary>
        public int GetPageDrawingBoardCount()
        {
            return listPageDrawingBoardInfos.Count;
        }

        /// <summary>
        /// 获取使用过的黑板索引
        /// </summary>
        public List<int> GetPageDrawingBoards()
        {
            // Returns null, not an empty list, when no page has a board. Duplicates are dropped in
            // dictionary order: pages P1→0, P2→3, P3→0 yield [0, 3].
            List<int> indexes = null;
            if (listPageDrawingBoardInfos.Count > 0)
            {
                indexes = new List<int>();
                foreach (var page in listPageDrawingBoardInfos.Keys)
                {
                    if (!indexes.Contains(listPageDrawingBoardInfos[page]))
                    {
                        indexes.Add(listPageDrawingBoardInfos[page]);
                    }
                }
            }
            return indexes;
        }

    }


}
