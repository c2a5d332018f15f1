using PriviZo.PPTPage;
using PriviZo.PPTSceneModule;
using System;

namespace SylaTec
{
    /// <summary>
    /// Event data that carries a scene track, its index and the animated page instance it belongs
    /// to, plus a flag telling whether the track changed.
    /// </summary>
    public class SceneTrackChangedEvent : EventArgs
    {
        /// <summary>
        /// Takes no arguments, so every field keeps its default (index 0, null references, false
        /// flag) until its property is assigned.
        /// </summary>
        public SceneTrackChangedEvent()
        {

        }

        private int _sceneTrackIndex;
        /// <summary>
        /// 轨道Index
        /// </summary>
        public int SceneTrackIndex
        {
            get { return _sceneTrackIndex; }
            set { _sceneTrackIndex = value; }
        }

        private SceneTrack _sceneTrack;
        /// <summary>
        /// 轨道
        /// </summary>
        public SceneTrack SceneTrack
        {
            get { return _sceneTrack; }
            set { _sceneTrack = value; }
        }

        private PageInstance _target;
        /// <summary>
        /// 目标，带动画的物体
        /// </summary>
        public PageInstance Target
        {
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// A plain stored flag that this class never derives from the other properties, so whoever
        /// raises the event must set it.
        /// </summary>
        private bool _sceneTrackChanged;
        /// <summary>
        /// 轨道是否改变
        /// </summary>
        public bool SceneTrackChanged
        {
            get { return _sceneTrackChanged; }
            set { _sceneTrackChanged = value; }
        }

    }
}
