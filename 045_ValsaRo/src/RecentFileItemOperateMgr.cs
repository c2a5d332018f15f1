/*
 * Keeps a single file-operation dialog for the recent-file list. Open creates it through
 * BaseUIManager on first use, reuses it afterwards, and always pushes the given operations into
 * it. Close forgets the cached dialog and closes every dialog of that type.
 */
using System.Collections.Generic;
using UIManager = ValsaRo.BaseUIManager;

namespace ValsaRo
{
    /// <summary>
    /// 最近文件项的操作界面管理
    /// </summary>
    class RecentFileItemOperateMgr
    {
        private static RecentFileItemOperateMgr _inst;
        private static readonly object _locker = new object();
        public static RecentFileItemOperateMgr Instance
        {
            get
            {
                if (_inst == null)
                {
                    lock (_locker)
                    {
                        if (_inst == null)
                        {
                            _inst = new RecentFileItemOperateMgr();
                        }
                    }
                }
                return _inst;
            }
        }

        private DlgFileItemOperate _dlg;

        /// <summary>
        /// 打开操作界面
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public DlgFileItemOperate Open(List<FileItemOperateData> operation)
        {
            // UnityEngine.Object overloads ==, so a dialog destroyed elsewhere also compares equal
            // to null here, and a new one is opened.
            if (_dlg == null)
            {
                _dlg = UIManager.Instance.Open<DlgFileItemOperate>();
            }
            _dlg.SetData(operation);
            return _dlg;
        }

        /// <summary>
        /// 关闭操作界面
        /// </summary>
        public void Close()
        {
            _dlg = null;
            UIManager.Instance.Close<DlgFileItemOperate>();
        }
    }
}
