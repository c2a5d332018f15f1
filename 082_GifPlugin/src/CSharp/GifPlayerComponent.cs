/*
 * Plays a GIF on this GameObject by handing the work to a UniGifComponent, which it finds on the
 * same object or adds to it. The first PlayGif call loads and plays from the stored path and sets
 * hasStartPlay. Later calls replay frames from UniGifTexList, which OnGifFrameReady fills one
 * frame at a time, by giving a copy of that list to UniGifTex and calling its Play. Start plays
 * automatically when bAutoPlayFlag is set. OnDestroy runs DestroyGif, which stops playback, clears
 * the component's frame list and frame callback, and forgets the path.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * gif播放器组件
 * 脚本对象基类必须为Monobehaviour
 * */
namespace GifPlugin.CSharp
{
    public class GifPlayerComponent : MonoBehaviour {

        /**
         * gif路径
         * */
        [SerializeField]
        private string _gifPath;
        /// <summary>
        /// Read-only from code; the value comes from serialization or from PlayGif(string, ...).
        /// </summary>
        public string GifPath
        {
            get{return _gifPath;}
        }

        /// <summary>
        /// Decides which branch PlayGif takes: false does a full load from _gifPath, true replays
        /// from UniGifTexList. Setting HasStartPlay back to false forces the next PlayGif to load
        /// again.
        /// </summary>
        private bool hasStartPlay = false;

        /**
         * 是否自动播放
         * */
        public bool bAutoPlayFlag = false;

        public bool HasStartPlay {

            get{
                return hasStartPlay;
            }

            set{
                hasStartPlay = value;
            }
        }

        /**
         * gif控件组件
         * */
        private UniGifComponent _uniGifCompl;

        /** 
         * uinty脚本周期
         * */
        void OnEnable()
        {
            if (_uniGifCompl != null)
            {
            }
        }

        /**
         * uinty脚本周期
         * */
        void OnDisable()
        {
            if (_uniGifCompl != null)
            {
            }
        }

        /**
         * uinty脚本周期
         * */
        void OnDestroy()
        {
            DestroyGif();
        }

        /**
         * uinty脚本周期
         * */
        void Start()
        {
            // Plays the serialized _gifPath with no ready callback.
            if (bAutoPlayFlag)
            {
                PlayGif(_gifPath,null);
            }
        }

        /**
         * gif控件播放
         * */
        public void PlayGif(string imageFile, UniGif.OnGifPlayReady callback = null)
        {
            // The path is stored before the other overload runs, because that overload plays
            // whatever _gifPath holds.
            _gifPath = imageFile;
            // GetComponent is tried before AddComponent so an existing UniGifComponent is reused
            // and a second one is never added.
            if (_uniGifCompl == null) {
                _uniGifCompl = gameObject.GetComponent<UniGifComponent>();
                if (_uniGifCompl == null) {
                    _uniGifCompl = gameObject.AddComponent<UniGifComponent>();
                }
            }

            PlayGif(callback);

        }

        /**
         * gif控件播放
         * */
        public void PlayGif(UniGif.OnGifPlayReady callback = null)
        {
            if (_uniGifCompl == null) {
                _uniGifCompl = gameObject.GetComponent<UniGifComponent>();
                if (_uniGifCompl == null) {
                    _uniGifCompl = gameObject.AddComponent<UniGifComponent>();
                }
            }
            // First play: the callback is set before Play so it is in place when playback starts.
            if (!hasStartPlay)
            {
                hasStartPlay = true;
                _uniGifCompl.UniGifTex.OnGifPlayCallback = callback;
                _uniGifCompl.Play(_gifPath, true);
            }else{
                // Later plays build a new list from UniGifTexList, so clearing GifTexList in
                // DestroyGif empties only that copy and not UniGifTexList.
                _uniGifCompl.UniGifTex.GifTexList = new List<UniGif.GifTexture>(UniGifTexList);
                _uniGifCompl.UniGifTex.OnGifPlayCallback = callback;
                _uniGifCompl.UniGifTex.Play();
            }
        }

        /**
         *  gif 控件销毁
         * */
        public void DestroyGif()
        {

            if (_uniGifCompl != null)
            {
                // Playback is stopped before the frame list is cleared.
                _uniGifCompl.Stop();
            }
            // Clearing happens only when a path was set. UniGifTexList and hasStartPlay are not
            // reset here, so a later PlayGif() call still replays the collected frames.
            if (!string.IsNullOrEmpty(_gifPath) && _uniGifCompl != null)
            {

                if (_uniGifCompl.UniGifTex != null)
                {
                    _uniGifCompl.UniGifTex.GifTexList.Clear();
                    _uniGifCompl.UniGifTex.OnGifFrameCallback = null;
                }
            }
            // The path is cleared even when no component was ever created.
            _gifPath = null;
        }

        public List<UniGif.GifTexture> UniGifTexList = new List<UniGif.GifTexture>();

        /// <summary>
        /// Appends in arrival order without checking for duplicates; the list only grows until the
        /// component itself is replaced.
        /// </summary>
        public void OnGifFrameReady(UniGif.GifTexture tex)
        {
            UniGifTexList.Add(tex);
        }
    }
}
