/*
 * Connects the LOParseManager singleton to page placement. Init starts the parser in the given
 * temp directory, attaches three handlers and caps the thread pool, and Release shuts the parser
 * down before detaching them. When a page finishes parsing, its root is scaled from its scene
 * track and the file's ratio to screen, then snapshotted after a short delay.
 */
using ND3DPPTCommon;
using GalroRo;
using SylaTec;
using SylaTec.LO;
using PriviZo.PPTSceneModule;
using System;
using System.Runtime;
using System.Threading;

namespace ValsaRo
{
    class LOComponent : IComponent
    {
        public string ComponentName
        {
            get
            {
                return "LO解析";
            }
        }

        public void Init(string tempDirctory)
        {
            LOParseManager.Instance.Initialize(tempDirctory);
            LOParseManager.Instance.OnParsePagesInsertCompletedEvent += Instance_OnParsePagesInsertCompletedEvent;
            LOParseManager.Instance.OnFileBrokenEvent += OnPPTFileBroken;
            LOParseManager.Instance.OnParsePageCompletedEvent += OnParsePageItemsCompleted;
            // 设置线程池内的最大线程数
            ThreadPool.SetMaxThreads(8, 8);
        }

        public void Release()
        {
            // DoRelease is told whether the app runs in the Unity editor, and the handlers are
            // detached only afterwards.
            LOParseManager.Instance.DoRelease(UnityEngine.Application.isEditor);
            LOParseManager.Instance.OnParsePagesInsertCompletedEvent -= Instance_OnParsePagesInsertCompletedEvent;
            LOParseManager.Instance.OnFileBrokenEvent -= OnPPTFileBroken;
            LOParseManager.Instance.OnParsePageCompletedEvent -= OnParsePageItemsCompleted;
        }
        
        private void Instance_OnParseCompletedEvent(object sender, EventArgs e)
        {
        }

        private void Instance_OnParsePagesInsertCompletedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// An unknown file id is ignored silently, while a missing page or page root only logs a
        /// warning.
        /// </summary>
        private void OnParsePageItemsCompleted(string fileId, string pageID)
        {
            var _file = FileManager.Instance.GetFileById(fileId);
            if (_file != null)
            {
                var _page = _file.GetPageById(pageID);
                if (_page != null && _page.Root != null)
                {
                    var _pageIndex = FileManager.Instance.GetPageIndex(_file, _page);

                    try
                    {
                        float _scale = MobileEditorUtility.GetRatioInPPTX2Screen(_file, _pageIndex, SceneTrackManager.Instance.isWorld, SceneTrackManager.Instance.Version);
                        var track = SceneTrackManager.Instance.GetSceneTrack(_page.TrackIndex);
                        if(track == null)
                        {
                            LogHelper.Log("Can't get scene track. page index: " + _pageIndex, LogHelper.LogType.Warning);
                        }
                        else
                        {
                            // The track's PPT-point scale is multiplied component-wise by the
                            // file's ratio, so (2, 2, 1) with a ratio of 0.5 gives (1, 1, 0.5); a
                            // missing track logs a warning and leaves the scale unchanged.
                            var _scaleV = track.GetPPTPointScaleWithRatio();
                            _scaleV.x *= _scale;
                            _scaleV.y *= _scale;
                            _scaleV.z *= _scale;
                            _page.Root.transform.localScale = _scaleV;
                            SnapshotHelper.SnapshotPageDelay(_page, 0.1f);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the scaling is logged with the page index and not
                        // rethrown.
                        UnityEngine.Debug.LogErrorFormat("## Uni Error ## Cls:LOComponent Func:OnParsePageItemsCompleted PageIndex:{0} Info:{1}", _pageIndex, ex);
                    }
                }
                else
                {
                    LogHelper.Log("Page or page root is null. page id:" + pageID, LogHelper.LogType.Warning);
                }
            }
        }

        private void OnPPTFileBroken(object sender, EventArgs e)
        {
        }
    }
}
