/*
 * Wraps a FileData as the runtime instance of a presentation file and keeps its ordered list of
 * page instances. Every member that reads or changes the page list locks on that list. Callers
 * insert, remove, move and look up pages by index, id or contained item. SyncData and
 * HidePageExcept copy pages out under the lock and call into them after releasing it. File-level
 * settings such as scene theme, background path, history colors, voice setting and page animations
 * go straight through to the FileData without locking. Create builds a root GameObject once,
 * before the base creation runs.
 */
using System;
using System.Collections.Generic;

using PriviZo.DataProvider.BaseData;
using PriviZo.PPTPage;
using UnityEngine;


namespace PriviZo.PPTFile
{
    public class FileInstance : BaseInstance
    {
        public FileInstance()
        {
            m_filedata = new FileData();
            // Data and m_filedata point at the same FileData in both constructors, so base-class
            // code and the typed fileData property see one object.
            Data = m_filedata;
        }
        public FileInstance(FileData filedata)
        {
            m_filedata = filedata;
            Data = m_filedata;
        }

        private FileData m_filedata = null;

        private List<PageInstance> listPages = new List<PageInstance>();

        private PageInstance currentPage = null;

        private string fileName = string.Empty;

        private string filePath = string.Empty;

        /// <summary>
        /// The setter replaces only m_filedata; Data keeps the earlier object, so the two refer to
        /// different data after a set.
        /// </summary>
        public FileData fileData { get{ return m_filedata; } set{ m_filedata = value; } }

        public int PageCount
        {
            get
            {
                int result = 0;
                // Count is read under the same lock the writers take, so it reflects a finished
                // insert or removal.
                lock(listPages)
                {
                    if(listPages != null)
                    {
                        result = listPages.Count;
                    }
                }

                return result;
            }
        }


        public PageInstance CurrentPage { get { return currentPage; } set { currentPage = value; } }

        /// <summary>
        /// 功能:获取当前页面在列表中的索引值
        /// </summary>
        public int CurrentPageIndex { get { return GetPageIndex(currentPage); } }

        public string FileName { get { return fileName; } set { fileName = value; } }

        public string FilePath { get { return filePath; } set { filePath = value; } }

        public string SceneThemeId
        {
            get { return m_filedata.sceneThemeId; }
            set
            {
                if (m_filedata.sceneThemeId != value)
                {
                    m_filedata.sceneThemeId = value;
                }
            }
        }

        public string ImageScenePath
        {
            get { return m_filedata.imageScenePath; }
            set { m_filedata.imageScenePath = value; }
        }


        /// <summary>
        /// This returns the live list, so callers that add to it directly bypass the de-duplication
        /// and ten-entry cap of RecordHistoryColor.
        /// </summary>
        public List<Color32> HistoryColors { get { return m_filedata.historyColors; } }

        public int PageAnimationCount
        {
            get
            {
                return fileData.animationDatas.Count;
            }
        }

        public string VoiceSetting { get { return m_filedata.voiceSetting ; } set { m_filedata.voiceSetting = value ; } }


        #region API

        /// <summary>
        /// 功能:创建页面并添加到列表
        /// 日期:2019/5/27
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PageInstance CreateBlankPage(int index)
        {
            // InsertPage gives the new page an id even when the index is out of range, so the page
            // is returned with an id but is not in the list in that case.
            PageInstance pi = new PageInstance();
            InsertPage(pi, index);
            return pi;
        }

        /// <summary>
        /// 功能:插入一个页面
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="pageInstance">要插入的页面</param>
        /// <param name="index">插入的位置</param>
        public bool InsertPage(PageInstance pageInstance, int index)
        {
            bool result = false;
            if (pageInstance == null)
            {
                return result;
            }

            // Any exception is swallowed, and the result reflects only what happened before it.
            try
            {
                lock (listPages)
                {
                    // Index may equal Count to append; e.g. with 3 pages, index 3 adds at the end,
                    // while index 4 or -1 leaves the list unchanged and returns false.
                    if (index >= 0 && index <= listPages.Count)
                    {
                        // A page already in the list stays where it is, yet the call still reports
                        // true.
                        if (!listPages.Contains(pageInstance))
                        {
                            listPages.Insert(index, pageInstance);
                            result = true;
                        }
                        result = true;
                    }
                }
                // The id is assigned whether or not the page went into the list, and an id the
                // page already has is kept.
                if (string.IsNullOrEmpty(pageInstance.PageID))
                {
                    pageInstance.PageID = Guid.NewGuid().ToString();
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 功能:删除页面
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="listPageIndexs"></param>
        public void RemovePage(List<int> listPageIndexs, ref List<PageInstance> listDeletePages, ref List<int> listDeletePageIndexs)
        {
            // Null or empty index lists leave everything untouched, including the ref lists.
            if (listPageIndexs != null && listPageIndexs.Count > 0)
            {
                // Entries already in the ref lists are kept and new ones appended, and the remove
                // and destroy loops below walk the whole listDeletePages, so earlier entries are
                // also removed from the page list and destroyed.
                if (listDeletePages == null)
                {
                    listDeletePages = new List<PageInstance>();
                }
                if (listDeletePageIndexs == null)
                {
                    listDeletePageIndexs = new List<int>();
                }
                lock (listPages)
                {
                    //查找页面
                    for (int i = 0; i < listPageIndexs.Count; i++)
                    {
                        // All pages are looked up before any is removed, so indexes refer to
                        // positions before the call; e.g. indexes {0, 1} on A, B, C remove A and
                        // B, leaving C. Out-of-range indexes are skipped, and a repeated index
                        // adds the same page twice, so Destroy runs on it twice.
                        if (listPageIndexs[i] >= 0 && listPageIndexs[i] < listPages.Count)
                        {
                            PageInstance pi = listPages[listPageIndexs[i]];
                            listDeletePageIndexs.Add(listPageIndexs[i]);
                            listDeletePages.Add(pi);
                        }
                    }
                    //移除
                    for (int i = 0; i < listDeletePages.Count; i++)
                    {
                        PageInstance pi = listDeletePages[i];
                        listPages.Remove(pi);
                    }
                }
                //销毁页面
                try
                {
                    for (int i = 0; i < listDeletePages.Count; i++)
                    {
                        PageInstance pi = listDeletePages[i];
                        if (pi != null)
                        {
                            pi.Destroy();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 功能:移动页面位置
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="listMovePages"></param>
        /// <param name="listTargetIndexs"></param>
        public bool MovePage(List<PageInstance> listMovePages, List<int> listTargetIndexs)
        {
            bool hasMove = false;
            lock (listPages)
            {
            // Both lists must be non-empty and of equal length, matched by position; otherwise
            // nothing moves and false is returned.
            if (listMovePages != null && listMovePages.Count > 0 && listTargetIndexs != null && listTargetIndexs.Count > 0 && listMovePages.Count == listTargetIndexs.Count)
            {
                //得到实际列表
                List<PageInstance> listTempMovePage = new List<PageInstance>();
                List<int> listFromIndex = new List<int>();
                List<int> listToIndex = new List<int>();
                int tempTargetIndex = -1;
                int fromIndex = -1;
                for (int i = 0; i < listMovePages.Count; i++)
                {
                    PageInstance pageinstance = listMovePages[i];
                    // This method reads and changes the list under the same lock that the
                    // other members use.
                    fromIndex = listPages.IndexOf(pageinstance);
                    // A page already at its target index is left out of the move set, just as a
                    // missing one is.
                    tempTargetIndex = listTargetIndexs[i];
                    // A page not in the list gives -1 here and is skipped.
                    if (fromIndex >= 0 && fromIndex != tempTargetIndex)
                    {
                        listTempMovePage.Add(pageinstance);
                        listFromIndex.Add(fromIndex);
                        listToIndex.Add(tempTargetIndex);
                    }
                }
                //处理
                if (listTempMovePage.Count > 0)
                {
                    //先移除掉
                    for (int i = 0; i < listTempMovePage.Count; i++)
                    {
                        // All chosen pages are removed before any is inserted, so each target
                        // counts positions in the list as it is rebuilt in the given order; e.g.
                        // with A, B, C, D, moving [A, B] to [2, 3] gives C, D, then C, D, A, then
                        // C, D, A, B.
                        PageInstance pageinstance = listTempMovePage[i];
                        listPages.Remove(pageinstance);
                    }
                    //插入
                    for (int i = 0; i < listTempMovePage.Count; i++)
                    {
                        PageInstance pageinstance = listTempMovePage[i];
                        tempTargetIndex = listToIndex[i];
                        // A target outside the current list falls back to the original index,
                        // limited to the current end.
                        if (tempTargetIndex >= 0 && tempTargetIndex <= listPages.Count)
                        {
                            listPages.Insert(tempTargetIndex, pageinstance);
                            // Only an insert at the requested index sets hasMove; the fallback
                            // placement below does not.
                            hasMove = true;
                        }
                        else
                        {
                            fromIndex = listFromIndex[i];
                            listPages.Insert(Math.Min(fromIndex, listPages.Count), pageinstance);
                        }
                    }
                }
            }
            }
            return hasMove;
        }

        /// <summary>
        /// 功能:获取页面在列表中的索引值
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="pageInstance"></param>
        public int GetPageIndex(PageInstance pageInstance)
        {
            // Returns -1 for a null page or one not in the list.
            int result = -1;
            if (pageInstance != null)
            {
                lock (listPages)
                {
                    if (listPages.Contains(pageInstance))
                    {
                        result = listPages.IndexOf(pageInstance);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据索引获取页面
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public PageInstance GetPage(int index)
        {
            PageInstance pi = null;
            lock(listPages)
            {
                // An out-of-range index returns null rather than throwing.
                if(index >= 0 && index < listPages.Count)
                {
                    pi = listPages[index];
                }
            }
            return pi;
        }

        /// <summary>
        /// 根据Id获取页面实例
        /// </summary>
        /// <param name="pageId"></param>
        /// <returns></returns>
        public PageInstance GetPageById(string pageId)
        {
            PageInstance pi = null;
            lock(listPages)
            {
                for (int i = 0; i < listPages.Count; i++)
                {
                    // String equality is used, so a null pageId matches the first page whose
                    // PageID is null, and when ids repeat the first match in list order wins.
                    if(listPages[i].PageID == pageId)
                    {
                        pi = listPages[i];
                        break;
                    }
                }
            }
            return pi;
        }

        /// <summary>
        /// 功能:获取item所在的page实例
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public PageInstance GetPageByItem(BaseInstance item)
        {
            PageInstance result = null;
            if (item != null)
            {
                lock (listPages)
                {
                    for (int i = 0; i < listPages.Count; i++)
                    {
                        // ContainItem runs while the page-list lock is held; the first page that
                        // reports the item is returned, or null if none does.
                        if (listPages[i].ContainItem(item))
                        {
                            result = listPages[i];
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 功能:是否包括该页面
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public bool ContainPage(PageInstance page)
        {
            bool result = false;
            if (page != null)
            {
                lock (listPages)
                {
                    result = listPages.Contains(page);
                }
            }
            return result;
        }

        /// <summary>
        /// 功能:隐藏页面
        /// </summary>
        /// <param name="index">除了当前页面，其他页面全部隐藏</param>
        public void HidePageExcept(int index)
        {
            // Pages are collected under the lock and SetActive is called after it is released, so
            // page code never runs while the list is locked.
            List<PageInstance> listHide = new List<PageInstance>();
            PageInstance pageInstance = null;
            lock (listPages)
            {
                for (int i = 0; i < listPages.Count; i++)
                {
                    PageInstance tempPage = listPages[i];
                    if (tempPage != null)
                    {
                        // An index outside the list hides every page and shows none; e.g. index -1
                        // with three pages hides all three.
                        if (i != index)
                        {
                            listHide.Add(tempPage);
                        }
                        else if (i == index)
                        {
                            pageInstance = tempPage;
                        }
                    }
                }
            }
            //设置隐藏
            for (int i = 0; i < listHide.Count; i++)
            {
                PageInstance tempPage = listHide[i];
                if (tempPage != null)
                {
                    tempPage.SetActive(false);
                }
            }
            //显示指定页面
            if (pageInstance != null)
            {
                pageInstance.SetActive(true);
            }

        }
        #endregion

        /// <summary>
        /// 功能:同步数据，将实例的数据吐出
        /// 日期:2019/5/17
        /// </summary>
        public override void SyncData()
        {
            // The base data is synced first, then each page in list order.
            base.SyncData();
            try
            {
                // The pages are copied out under the lock so each page's SyncData runs unlocked;
                // an exception in one page skips every page after it.
                List<PageInstance> listPage = new List<PageInstance>();
                lock (listPages)
                {
                    for (int i = 0; i < listPages.Count; i++)
                    {
                        PageInstance pi = listPages[i];
                        if (pi != null)
                        {
                            listPage.Add(pi);
                        }
                    }
                }
                for (int i = 0; i < listPage.Count; i++)
                {
                    PageInstance pi = listPage[i];
                    if (pi != null)
                    {
                        pi.SyncData();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 功能:创建对象
        /// 日期:2019/5/17
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="callback"></param>
        public override void Create(GameObject parent,Action callback)
        {
            // Only the first call acts: once Root exists, later calls run neither base.Create nor
            // the callback. The callback is passed to base.Create and is also invoked here
            // afterwards.
            if (Root == null)
            {
                Root = new GameObject();
                Root.name = "FileRoot";
                base.Create(parent, callback);
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// 功能:销毁文件
        /// 日期:2019/5/17
        /// </summary>
        public override void Destroy()
        {
            // Only base.Destroy runs here; this method itself destroys no page from the list.
            base.Destroy();
        }

        /// <summary>
        /// 保存颜色到历史记录
        /// </summary>
        /// <param name="color"></param>
        public void RecordHistoryColor(Color32 color)
        {
            // Alpha is forced to 255, and the match below compares only r, g and b, so colors that
            // differ only in alpha become one entry.
            color.a = 255;
            // An earlier entry with the same color is removed, so the color moves to the front
            // instead of appearing twice.
            for (int i = 0; i < fileData.historyColors.Count; i++)
            {
                Color32 clr = fileData.historyColors[i];
                if (clr.r == color.r && clr.g == color.g && clr.b == color.b)
                {
                    fileData.historyColors.RemoveAt(i);
                    break;
                }
            }
            fileData.historyColors.Insert(0, color);
            // The list keeps at most ten entries, newest first; e.g. with ten colors stored, a new
            // one is inserted at 0 and the oldest, now at index 10, is dropped. Only one entry is
            // dropped per call.
            if (fileData.historyColors.Count > 10)
            {
                fileData.historyColors.RemoveAt(10);
            }
        }

        #region 动画
        /// <summary>
        /// Adds each non-null animation not yet in the list, compared by reference because
        /// PageAnimation does not override Equals. Returns true if at least one was added; null or
        /// empty input returns false.
        /// </summary>
        public bool AddPageAnimation(List<PageAnimation> listPageAnimations)
        {
            bool result = false;
            if (listPageAnimations != null && listPageAnimations.Count > 0)
            {
                for (int i = 0; i < listPageAnimations.Count; i++)
                {
                    PageAnimation pa = listPageAnimations[i];
                    if (pa != null && !fileData.animationDatas.Contains(pa))
                    {
                        fileData.animationDatas.Add(pa);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes by reference; returns true if any entry was removed.
        /// </summary>
        public bool RemovePageAnimation(List<PageAnimation> listPageAnimations)
        {
            bool result = false;
            if (listPageAnimations != null && listPageAnimations.Count > 0)
            {
                for (int i = 0; i < listPageAnimations.Count; i++)
                {
                    PageAnimation pa = listPageAnimations[i];
                    if (pa != null && fileData.animationDatas.Contains(pa))
                    {
                        fileData.animationDatas.Remove(pa);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Missing data or an out-of-range index returns null.
        /// </summary>
        public PageAnimation GetPageAnimation(int index)
        {
            PageAnimation pa = null;
            if (fileData != null && fileData.animationDatas != null && fileData.animationDatas.Count > 0)
            {
                if (index >= 0 && index < fileData.animationDatas.Count)
                {
                    pa = fileData.animationDatas[index];
                }
            }
            return pa;
        }
        #endregion

        #region 资源文件列表处理
        public List<string> GetResourceNames()
        {
            List<string> result = new List<string>();
            lock (listPages)
            {
                for (int i = 0; i < listPages.Count; i++)
                {
                    try
                    {
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        #endregion
    }
}
