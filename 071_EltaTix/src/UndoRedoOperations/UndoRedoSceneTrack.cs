/*
 * Switches the scene track of one or more pages and switches it back. The constructors read each
 * page's current TrackIndex as the undo value, so the operation must be built before the new track
 * is applied. The first constructor repeats one new index for every page; the second takes one
 * index per page and pairs them by position. Applying a value looks up the previous page's track
 * and updates the page through SceneTrackController. It moves the main camera if the page is
 * current, then refreshes the page snapshot.
 */
using SylaTec;
using PriviZo.PPTFile;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using System.Collections.Generic;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoSceneTrack : UndoRedoOperation
    {
        private FileInstance _fileInstance;
        private List<PageInstance> _pages;
        private List<int> _trackChangeIndexs;
        private List<int> _curTrackIndexs = new List<int>();
        public UndoRedoSceneTrack(FileInstance file, List<PageInstance> pages, int trackChangeIndex)
        {
            _fileInstance = file;
            _pages = pages;  
            _trackChangeIndexs = new List<int>();
            for (int i = 0; i < pages.Count; i++)
            {
                _trackChangeIndexs.Add(trackChangeIndex);
                _curTrackIndexs.Add(pages[i].TrackIndex);
            }
        }

        public UndoRedoSceneTrack(FileInstance file, List<PageInstance> pages, List<int> trackChangeIndexs)
        {
            _fileInstance = file;
            _pages = pages;
            _trackChangeIndexs = trackChangeIndexs;
            pages.ForEach(page => { _curTrackIndexs.Add(page.TrackIndex); });
        }
        public override void Undo()
        {
            base.Undo();
            for (int i = 0; i < _pages.Count; i++)
            {
                SetSceneTrack(_pages[i], _curTrackIndexs[i]);
            }
        }
        public override void Redo()
        {
            base.Redo();
            for (int i = 0; i < _pages.Count; i++)
            {
                SetSceneTrack(_pages[i], _trackChangeIndexs[i]);
            }
        }

        private void SetSceneTrack(PageInstance page,int trackIndex)
        {
            var index = GalroRo.FileManager.Instance.GetPageIndex(_fileInstance, page);
            var preIndex = index - 1;
            var prePage = GalroRo.FileManager.Instance.GetPage(_fileInstance, preIndex);

            // When GetPage yields null, the previous track index is passed as -1.
            var preTrackIndex = prePage?.TrackIndex ?? -1; 
            SceneTrackController.Instance.SetPageSceneTrack(page, index, trackIndex, preTrackIndex, page.PanoramaKey);

            // Only the page currently on screen moves the main camera to the new track's camera
            // point.
            if (page == _fileInstance.CurrentPage)
            {
                var sceneTrack = SceneTrackController.Instance.GetSceneTrackByPage(page);
                SceneTrackController.Instance.SetGObjByCamPoint(CameraManager.MainCamera.gameObject, sceneTrack);
            }
            SnapshotHelper.SnapshotPage(page);
        }
    }
}
