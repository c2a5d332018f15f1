/*
 * Unity component that ties one GIF to the RawImage on its GameObject and routes control through
 * the UniGifPlayer singleton. Init creates a new GUID as the gif's ID, records the options and
 * registers with UniGifPlayer.AddGif. It passes a completion callback that resumes playback when
 * auto-play was requested and then sets bLoadComplete. Pause and Resume go through the player,
 * which also adjusts its task count, while OnEnable and OnDisable call the UniGif directly. Until
 * Init runs, _uniGif is null and the lifecycle hooks do nothing. OnDestroy removes the gif from
 * the player by ID and then releases it.
 */
using System;
using UnityEngine;
using ND3DPPTCommon;
using UnityEngine.UI;

/**
 * gif 播放控件
 * 播放控件脚本依赖组件 RawImage
 * */
namespace GifPlugin.FreeImage
{
    /// <summary>
    /// RequireComponent makes Unity add a RawImage, so the GetComponent calls in Awake and Init
    /// always find one.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class UniGifComponent : MonoBehaviour 
    {
        public string GifPath = string.Empty;

        public string GifName = string.Empty;

        public bool bAutoPlay = false;

        public bool bFirstFrame = false;

        public bool bLoop = false;

        public bool bLoadComplete = false;

        /// <summary>
        /// Key under which UniGifPlayer and UniGifManager store this gif. Each Init call makes a
        /// new one, so calling Init twice registers a second gif.
        /// </summary>
        private string ID;

        private RawImage _rawImgCompl;
        public RawImage RawImgCompl
        {
            get {return _rawImgCompl;}
            set{ _rawImgCompl = value;}
        }

        private UniGif _uniGif;

        /// <summary>
        /// 控件初始化
        /// </summary>
        /// <param name="path">gif资源路径.</param>
        /// <param name="bautoPlay">If set to <c>true</c> bautoplay.</param>
        /// <param name="bfirstFrame">If set to <c>true</c> bfirstframe.</param>
        /// <param name="bloop">If set to <c>true</c> bloop.</param>
        /// <param name="frameCallback">Frame callback.</param>
        /// <param name="errorCallback">Error callback.</param>
        public void Init(string path, string name,bool bautoPlay, bool bfirstFrame, bool bloop, bool compress, string cachePath, Action<int, UniGifFrame> frameCallback = null, Action<string> errorCallback = null )
        {
            ID = Guid.NewGuid().ToString();

            GifPath = path;
            GifName = name;

            bAutoPlay = bautoPlay;
            bFirstFrame = bfirstFrame;
            bLoop = bloop;

            // Read again here so the RawImage handed to the player is the one currently on the
            // object.
            _rawImgCompl = gameObject.GetComponent<RawImage>();

            // The mesh renderer is passed as null, so frames are drawn only to the RawImage.
            // frameCallback and errorCallback go straight through; only the completion callback is
            // wrapped.
            _uniGif = UniGifPlayer.Instance.AddGif(ID, name, path, bLoop, bAutoPlay, compress, cachePath, this, _rawImgCompl, 
                                                   null, bFirstFrame, frameCallback, (c,frame) =>
            {
                // Uses the captured bautoPlay argument, not the bAutoPlay field, so later changes
                // to the field have no effect here.
                if (bautoPlay)
                {
                    Resume();
                }
                bLoadComplete = true;
            }, errorCallback );

        }

        /**
         * gif pause
         * */
        public void Pause()
        {
            UniGifPlayer.Instance.PauseGif(_uniGif);
        }

        /**
         *  gif resume
         * */
        public void Resume()
        {
            UniGifPlayer.Instance.ResumeGif(_uniGif);
        }

        /**
         * gif control object destroy
         * */
        public void Delete()
        {
            // Destroy is not allowed in edit mode, so the editor uses DestroyImmediate. Either
            // call leads to OnDestroy below.
            if (Application.isEditor)
            {
                DestroyImmediate(gameObject);
            }else{
                Destroy(gameObject);
            }
        }

        /**
         * unity 生命周期 awake
         * */
        void Awake()
        {
            _rawImgCompl = gameObject.GetComponent<RawImage>();
        }

        /** 
         * unity 生命周期 onenable
         * 脚本对象开始，gif播放
         * */
        void OnEnable()
        {
            if (_uniGif != null)
            {
                _uniGif.Resume();
            }
        }

        /**
         * unity生命周期 ondisable
         * gif 暂停
         * */
        void OnDisable()
        {
            if (_uniGif != null)
            {
                _uniGif.Pause();
            }
        }

        /**
         * unity 生命周期 ondestory
         * gif 停止，释放，移除
         * */
        void OnDestroy()
        {
            if (_uniGif != null)
            {
                // The gif is removed from the player first, which stops its tasks and drops its
                // manager entry. If it was the last registered gif, the player resets itself. Only
                // after that is the gif released.
                UniGifPlayer.Instance.RemoveGif(_uniGif.ID);
                _uniGif.Release();
            }
        }
    }
}
