/*
 * Lazily builds and holds the two chapter-editor UI controllers behind a process-wide singleton,
 * and switches between the chapter panel and the course selection dialog. InitUIControl must run
 * before any show call; the public open methods call it themselves. It creates each controller
 * once and wires the chapter panel's link click back to this manager, so clicking the link hides
 * the panel and opens the course dialog. UnInitUIControl drops both references, so the next
 * InitUIControl builds fresh ones.
 */
using System;
using EltaTix.ChapterEditor;
using PriviZo.ChapterSelection;
using UnityEngine;

namespace EltaTix.ChapterEditor
{
    public class ChapterCourseMgr
    {
        private ChapterCourseMgr()
        {
        }

        private static object locker = new object();
        private static ChapterCourseMgr instance = null;

        public static ChapterCourseMgr Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops a thread that waited on the lock from creating a second
                // instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ChapterCourseMgr();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// 初始化图片资源
        /// </summary>
        public static readonly string SpriteAbPath = Application.streamingAssetsPath + @"/" +
                                                     "ThirdPlugins/3DPPTEditor/uichaptersprite.ab";

        /// <summary>
        /// 控制UIView的空间
        /// </summary>
        private UIChapterControl _chapterControl;

        private UICourseSelectControl _courseSelectControl;

        public void InitUIControl()
        {
            try
            {
                if (_chapterControl == null)
                {
                    _chapterControl = new UIChapterControl(ChapterDataManager.Instance);
                    // This binds to the parameterless private overload, since that is the one
                    // matching Action.
                    _chapterControl.OpenCourseSelectDlg = OpenCourseSelectDlg;
                }

                if (_courseSelectControl == null)
                {
                    _courseSelectControl = new UICourseSelectControl(ChapterDataManager.Instance);
                }
            }
            catch (Exception e)
            {
                // A failure in either constructor is logged and swallowed, which leaves that
                // controller unset.
                LogHelper.LogError(e, e.Message);
            }
        }

        public void UnInitUIControl()
        {
            if (_chapterControl != null)
            {
                _chapterControl = null;
            }

            if (_courseSelectControl != null)
            {
                _courseSelectControl = null;
            }
        }

        /// <summary>
        /// 打开章节界面
        /// </summary>
        public void OptenChapterView(Action<RectTransform> updatePosition)
        {
            // While the data manager reports IsNdlibSelect, the panel is neither created nor
            // shown.
            if (ChapterDataManager.Instance.IsNdlibSelect())
            {
                return;
            }

            InitUIControl();
            _chapterControl.ShowChapterView();
            // The controller stores this position callback and reapplies it whenever the panel
            // text is refreshed.
            _chapterControl.UpdatePosition(updatePosition);
        }

        /// <summary>
        /// 关闭章节界面
        /// </summary>
        public void CloseChapterView()
        {
            if (_chapterControl != null)
            {
                _chapterControl.HideChapterView();
            }
        }

        /// <summary>
        /// 打开课程选择界面
        /// </summary>
        private void OpenCourseSelectDlg()
        {
            _chapterControl.HideChapterView();
            _courseSelectControl.ShowCourseSelectView();
        }

        /// <summary>
        /// 打开课程选择界面
        /// </summary>
        public void OpenCourseSelectDlg(Action<DlgBase> onExit)
        {
            InitUIControl();
            OpenCourseSelectDlg();
            // The exit callback is registered after the dialog is shown, on the same controller
            // instance reused across calls.
            _courseSelectControl.SetOnExitAction(onExit);
        }
        
    
        /// <summary>
        /// 格式化节点
        /// </summary>
        /// <param name="panel"></param>
        public static void RemoveAllChild(RectTransform panel)
        {
            // Counts down because DestroyImmediate removes the child at once and shifts the later
            // indices; with three children it destroys index 2, then 1, then 0.
            for (int index = panel.childCount - 1; index >= 0; index--)
            {
                Transform childTransform = panel.GetChild(index);
                GameObject.DestroyImmediate(childTransform.gameObject);
            }
        }
        
        //当前是否为老教材数据,用来区分数据上报
        public bool IsChpaterSelect()
        {
           return ChapterDataManager.Instance.IsChpaterSelect();
        }
    }
}
