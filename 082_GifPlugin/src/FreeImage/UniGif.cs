/*
 * Decodes a multi-page GIF with FreeImage on a background loader thread and copies each frame's
 * pixel bytes into an ImageDB cache keyed by frame index. A second thread plays the frames back:
 * it waits each frame's delay, reads the bytes back and hands a render action to Loom. That action
 * lets RenderGifFrame upload the bytes into one shared RGBA32 texture and pass it to the renderer.
 * The expected order is Init, then setting GifPath and GifName, then LoadGif and Play, with Pause
 * and Resume in between and Stop or Release at the end. The two threads coordinate through
 * _bLoadCompletedFlag, _bRenderCompletedFlag, _bPausedFlag and two AutoResetEvents, and share
 * _dib, _curIndex and _totalCount.
 */
using FreeImageAPI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using GifPlugin;
using ND3DPPTCommon;
using Graphics = UnityEngine.Graphics;

namespace GifPlugin.FreeImage
{
    using FreeImage = FreeImageAPI.FreeImage;

    public class UniGif
    {
        /// <summary>
        /// Loader thread; LoadGif stops and joins any previous one before starting a new one.
        /// </summary>
        private Thread _gifThread = null;
        /// <summary>
        /// 当前索引
        /// </summary>
        private int _curIndex = 0;
        /// <summary>
        /// 总帧数
        /// </summary>
        private int _totalCount = 0;
        /// <summary>
        /// 加载完成标志
        /// </summary>
        private int _bLoadCompletedFlag = 0;
        /// <summary>
        /// The playing thread reads Index, Delay, Width and Height from these entries. This class
        /// never adds to the list, which arrives through GifFrameSet, and only releases its entries
        /// in Release.
        /// </summary>
        private List<UniGifFrame> _gifFrameSet = new List<UniGifFrame>();

        private UniGifRenderer _gifRenderer = new UniGifRenderer();

        /// <summary>
        /// Playback thread; Play starts it only while this field is null, and only Release sets it
        /// back to null.
        /// </summary>
        private Thread _playingThread = null;
        /// <summary>
        /// Tells the playing thread to withdraw its pending render actions and end; Stop, Release
        /// and a finished non-looping pass set it.
        /// </summary>
        private bool _bRenderCompletedFlag = false;

        private string _gifPath;
        private string _gifName;
        private bool _bLoop;
        private bool _bAutoPlay;
        private bool _bPausedFlag = false;

        /// <summary>
        /// Each Set lets one WaitOne through, or stays signalled until the next WaitOne if no
        /// thread is waiting; the playing thread waits here while paused.
        /// </summary>
        AutoResetEvent _pausePlaying = new AutoResetEvent(false);
        /// <summary>
        /// The loader thread waits on this event in LoadFrames while paused; Resume, Release and a
        /// restarted LoadGif set it.
        /// </summary>
        AutoResetEvent _pauseLoading = new AutoResetEvent(false);
        private bool _bFirstFrame;
        private UnityEngine.Texture2D _cacheTexture;
        /// <summary>
        /// Per-instance frame store opened in Init; the loader writes to it through CacheFrame,
        /// while the player and GetCacheData read from it.
        /// </summary>
        SQLitePlugin.ImageDB _imgCache;
        // 图片数据
        byte[] imgData = new byte[1];
        private string _id;
        private bool _compress;

        /// <summary>
        /// Render actions handed to Loom and not yet run; each action removes itself when it runs,
        /// and the player withdraws the rest when it stops. Access is locked on the list.
        /// </summary>
        private List<Action> _cacheRenderActs = new List<Action>();
        /// <summary>
        /// Completion actions handed to Loom and not yet run; the load loop withdraws them when
        /// loading is stopped.
        /// </summary>
        private List<Action> _cacheLoadActs = new List<Action>();
        static AutoResetEvent myResetEvent = new AutoResetEvent(false);
        bool _bunityEditor = false;
        /// <summary>
        /// Gate in the load loop: it is cleared before each LoadFrames call and set again when
        /// LoadFrames returns or loading is told to stop.
        /// </summary>
        private bool _threadFlag = false;
        private float _loadFrameTime = 0;

        public string GifPath
        {
            get { return _gifPath; }
            set { _gifPath = value; }
        }

        public string GifName
        {
            get { return _gifName; }
            set { _gifName = value; }
        }

        public int CurIndex
        {
            get { return _curIndex; }
        }

        public int TotalCount
        {
            get { return _totalCount; }
        }

        public bool bLoop
        {
            get { return _bLoop; }
            set { _bLoop = value; }
        }

        public bool bAutoPlay
        {
            get { return _bAutoPlay; }
            set { _bAutoPlay = value; }
        }

        public bool bFirstFrame
        {
            get { return _bFirstFrame; }
        }

        public UnityEngine.Texture2D CacheTexture
        {
            get { return _cacheTexture; }
        }

        public List<UniGifFrame> GifFrameSet
        {
            get { return _gifFrameSet; }
            set { _gifFrameSet = value; }
        }

        public UniGifRenderer GifRenderer
        {
            get { return _gifRenderer; }
            set { _gifRenderer = value; }
        }

        public bool bPausedFlag
        {
            get { return _bPausedFlag; }
        }

        public string ID
        {
            get { return _id; }
        }

        public delegate void OnCompletedDelegate(int code, string info, UniGifFrame tex2D);

        public delegate void OnFrameDelegate(int code, string info, UniGifFrame tex2D);

        public UniGifComponent UniGifCompl;

        //图像指针
        private FIMULTIBITMAP _dib;

        /// <summary>
        ///     初始化
        /// </summary>
        /// <param name="cachePath"></param>
        public void Init(string id, string cachePath, bool compress)
        {
            _compress = compress;
            _bunityEditor = UnityEngine.Application.isEditor;
            // This 100x100 texture is only a placeholder, because RenderGifFrame resizes it to
            // each frame's size before loading the bytes.
            _cacheTexture = new UnityEngine.Texture2D(100, 100, UnityEngine.TextureFormat.RGBA32, false);
            _cacheTexture.wrapMode = UnityEngine.TextureWrapMode.Clamp;
            _cacheTexture.filterMode = UnityEngine.FilterMode.Bilinear;
            _imgCache = new SQLitePlugin.ImageDB();
            _id = id;
            // For example, id "abc" stores frames in "abc.db" inside cachePath, in table
            // "ImgTable".
            string dbName = _id + ".db";
            // If the folder is missing, only an error is logged; the cache object exists but its
            // Init is never called.
            if (!string.IsNullOrEmpty(cachePath) && Directory.Exists(cachePath))
            {
                _imgCache.Init(cachePath, dbName, "ImgTable");
            }
            else
            {
                UnityEngine.Debug.LogError("UniGif Init Failed,CachePath:" + cachePath);
            }
        }

        /// <summary>
        ///     释放
        /// </summary>
        public void Release()
        {
            // Each stage of the shutdown is timed with realtimeSinceStartup and logged separately.
            float t1 = UnityEngine.Time.realtimeSinceStartup;

            // A thread blocked on a pause event is told to stop and woken, so the Join
            // below does not wait forever.
            if (_bPausedFlag && _pausePlaying != null)
            {
                _bRenderCompletedFlag = true;
                _pausePlaying.Set();
            }
            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: pause playing thread time " + (UnityEngine.Time.realtimeSinceStartup - t1));

            t1 = UnityEngine.Time.realtimeSinceStartup;
            if (_bPausedFlag && _pauseLoading != null)
            {
                _bLoadCompletedFlag = 1;
                _pauseLoading.Set();
            }
            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: pause loading thread time " + (UnityEngine.Time.realtimeSinceStartup - t1));
            t1 = UnityEngine.Time.realtimeSinceStartup;

            // The playing loop sees this flag, withdraws its queued render actions and returns,
            // which is what lets the Join below finish.
            _bRenderCompletedFlag = true;
            if (_playingThread != null)
            {
                _playingThread.Join();
                _playingThread.Abort();
            }
            _playingThread = null;

            _cacheRenderActs?.Clear();
            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: stop playing thread time " + (UnityEngine.Time.realtimeSinceStartup - t1));
            t1 = UnityEngine.Time.realtimeSinceStartup;

            // Setting this to 1 makes the load loop and LoadFrames exit, so the Join on the GIF
            // thread can return. The loader stops before the cache it writes into is released.
            _bLoadCompletedFlag = 1;
            if (_gifThread != null)
            {
                _gifThread.Join();
                _gifThread.Abort();
            }

            _gifThread = null;

            if (_imgCache != null)
            {
                _imgCache.Release();
            }

            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: release img cache time " + (UnityEngine.Time.realtimeSinceStartup - t1));
            t1 = UnityEngine.Time.realtimeSinceStartup;

            // A destroyed Unity object also tests false here, so a texture is never destroyed
            // twice.
            if (_cacheTexture)
            {
                UnityEngine.Object.Destroy(_cacheTexture);
                _cacheTexture = null;
            }

            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: destroy texture time " + (UnityEngine.Time.realtimeSinceStartup - t1));

            _curIndex = 0;
            _totalCount = 0;

            t1 = UnityEngine.Time.realtimeSinceStartup;

            if (_gifFrameSet != null)
            {
                for (int i = 0; i < _gifFrameSet.Count; i++)
                {
                    if (_gifFrameSet[i] != null)
                        _gifFrameSet[i].Release();
                }
            }

            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: release gif frame time " + (UnityEngine.Time.realtimeSinceStartup - t1));

            _cacheLoadActs?.Clear();
            UnityEngine.Debug.Log(" ## Uni Output ## module: GifPlugin cls:UniGif func:Release info: stop main gif thread time " +
                                  (UnityEngine.Time.realtimeSinceStartup - t1));

            // Cleared so that a later load does not start out paused.
            _bPausedFlag = false;

            // The bitmap is still open if loading stopped with its completion action withdrawn and
            // never run; it is closed here.
            if (!_dib.IsNull)
            {
                FreeImage.CloseMultiBitmapEx(ref _dib);
                _dib.SetNull();
            }
        }

        /// <summary>
        ///     Load指定数量的帧
        /// </summary>
        public void LoadGif(string id, bool bFirstFrame, Action<int, string, UniGifFrame> fCallback = null, Action<int, string, UniGifFrame> cCallback = null, Action<string> errorCallback = null)
        {
            // 循环加载gif
            _bFirstFrame = bFirstFrame;

            // The folder is not checked separately; only the joined path is tested for existence.
            if (string.IsNullOrEmpty(_gifName))
            {
                errorCallback?.Invoke("_gifName IsNullOrEmpty");
                return;
            }

            // Plain concatenation adds no separator, so GifPath must end with one: "C:/gifs/" +
            // "a.gif" gives "C:/gifs/a.gif".
            var fullPath = _gifPath + _gifName;
            if (!File.Exists(fullPath))
            {
                errorCallback?.Invoke("fullPath not Exists");
                return;
            }

            // For example, "C:/gifs//a.gif" becomes "C:/gifs/a.gif"; every doubled slash in the
            // path is collapsed.
            if (fullPath.Contains("//"))
            {
                fullPath = fullPath.Replace("//", "/");
            }

            try
            {
                // A running loader is stopped first. It is woken if paused, so the Join does not
                // block on _pauseLoading.
                if (_gifThread != null)
                {
                    _bLoadCompletedFlag = 1;
                    if (_bPausedFlag)
                    {
                        _pauseLoading.Set();
                    }
                    _gifThread.Join();
                    _gifThread.Abort();
                }

                // Reset only after the old thread has been joined, so the new loop starts without
                // the stop request.
                _bLoadCompletedFlag = 0;
                _gifThread = new Thread(() =>
                {
                    var fitype =
                        (FREE_IMAGE_FORMAT) (-1);
                    byte[] utf8GifPathBytes = Encoding.UTF8.GetBytes(fullPath);
                    if (utf8GifPathBytes != null)
                    {
                        byte[] utf8GifPathBytes2 = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8GifPathBytes, 0, utf8GifPathBytes.Length);
                        fullPath = Encoding.Unicode.GetString(utf8GifPathBytes2);
                    }
                    // When the type comes back as -1, the error callback runs with an empty string
                    // on this loader thread, and the thread ends.
                    fitype = FreeImage.GetFileType(new StringBuilder(fullPath, 0, fullPath.Length, fullPath.Length), 0);
                    if (fitype == (FREE_IMAGE_FORMAT) (-1))
                    {
                        errorCallback?.Invoke(string.Empty);
                        return;
                    }

                    if (fitype != (FREE_IMAGE_FORMAT) (-1) && FreeImage.FIFSupportsReading(fitype))
                    {
                        // The bitmap is opened only when none is held; Release and the completion
                        // callback set _dib back to null after closing it.
                        if (_dib.IsNull)
                        {
                            _dib = new FIMULTIBITMAP();
                            // 加载
                            _dib = FreeImage.OpenMultiBitmapU(fitype, new StringBuilder(fullPath), false, true, false,
                                (FREE_IMAGE_LOAD_FLAGS)2);
                        }

                        if (!_dib.IsNull)
                        {
                            // 帧总数
                            var total = FreeImage.GetPageCount(_dib);
                            // _totalCount keeps the real page count even in first-frame mode,
                            // where total is cut to 1; LoadGifFrame compares against it to spot
                            // the last page.
                            _totalCount = total;
                            _curIndex = 0;

                            if (total > 0)
                            {
                                if (_bFirstFrame)
                                {
                                    total = 1;
                                }

                                _threadFlag = true;
                                var step = 1;
                                int loadCount = 0;
                                while (_curIndex < total) // 注意这个total变量就是帧总数
                                {
                                    // With autoplay, every pass after the first sets the pause
                                    // flag, so LoadFrames waits on _pauseLoading before each page.
                                    if (_bAutoPlay && loadCount >= 1)
                                    {
                                        _bPausedFlag = true;
                                    }
                                    // On a stop request, completion actions that have not run yet
                                    // are withdrawn from Loom before the loop exits.
                                    if (_bLoadCompletedFlag == 1)
                                    {
                                        _threadFlag = true;
                                        if (_cacheLoadActs != null)
                                        {
                                            for (int i = 0; i < _cacheLoadActs.Count; i++)
                                            {
                                                Loom.DequeueOnMainThread(_cacheLoadActs[i]);
                                            }

                                            _cacheLoadActs.Clear();
                                        }
                                        break;
                                    }

                                    // This pass is skipped while LoadFrames still holds the gate;
                                    // the gate is set again when it returns.
                                    if (!_threadFlag)
                                    {
                                        continue;
                                    }

                                    _threadFlag = false;
                                    // The first pass starts at page 0 and runs to total: with 5
                                    // pages it loads pages 0 to 4, _curIndex reaches 5 and the
                                    // loop ends.
                                    LoadFrames(id, loadCount, total, step, (i, info, tex2D) =>
                                    {
                                        if (bFirstFrame)
                                        {
                                            _loadFrameTime = tex2D.LoadTime;
                                        }

                                        if (fCallback != null)
                                        {
                                            fCallback(i, info, tex2D);
                                        }
                                    }, (i, info, tex2D) =>
                                    {
                                        // This runs inside the queued main-thread action for the
                                        // last page; the bitmap is closed only after the caller's
                                        // callback has seen the final frame.
                                        if (cCallback != null)
                                            cCallback(i, info, tex2D);
                                        FreeImage.CloseMultiBitmapEx(ref _dib);
                                        _dib.SetNull();
                                    });
                                    loadCount++;
                                }

                                // An early stop queues no completion action, so the bitmap is
                                // closed here instead. For example, first-frame mode loads 1 of 5
                                // pages, leaving _curIndex 1 below 5.
                                if (_curIndex < _totalCount && !_dib.IsNull)
                                {
                                    FreeImage.CloseMultiBitmapEx(ref _dib);
                                    _dib.SetNull();
                                }

                                if (_bAutoPlay)
                                {
                                    _bPausedFlag = false;
                                }
                                Thread.Sleep(5);
                            }
                            else
                            {
                                UnityEngine.Debug.LogError(" ## Uni Output ## cls:UniGif func:LoadGif info: not support gif " + fullPath);
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:LoadGif info: OpenMultiBitmap Failed fullPath :" + fullPath);
                        }
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning(" ## Uni Output ## cls:UniGif func:LoadGif info: not support gif " + fullPath);
                    }
                    Thread.Sleep(100);
                });

                _gifThread.IsBackground = true;
                _gifThread.Start();
            }
            catch (Exception e)
            {
                errorCallback?.Invoke(e.ToString());
                UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:LoadGif info: Load gif Exception " + e.StackTrace);
            }
        }

        /// <summary>
        ///     加载帧
        /// </summary>
        /// <param name="id"></param>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="step"></param>
        /// <param name="fCallback"></param>
        /// <param name="cCallback"></param>
        private void LoadFrames(string id, int startIndex, int endIndex, int step = 1, Action<int, string, UniGifFrame> fCallback = null, Action<int, string, UniGifFrame> cCallback = null)
        {
            for (var i = startIndex; i < endIndex; i += step)
            {
                // The stop flag is checked before each page, so a stop takes effect between pages,
                // never in the middle of one.
                if (_bLoadCompletedFlag == 1)
                {
                    break;
                }

                // Blocks until Resume, Release or a restarted LoadGif sets the event.
                if (_bPausedFlag)
                {
                    _pauseLoading.WaitOne();
                }

                // Incremented before the page loads, so page i carries Index i+1; the last page of
                // 5 gets Index 5, which equals _totalCount.
                _curIndex++;

                LoadGifFrame(id, _dib, i, (c1, info, frame) =>
                {
                    if (_bLoadCompletedFlag == 1)
                    {
                        return;
                    }

                    // The per-frame callback copies the page's pixels into the cache first, while
                    // the page is still locked, and only then forwards the frame to the caller.
                    Thread.Sleep(30);
                    CacheFrame(info, frame);
                    if (fCallback != null)
                    {
                        fCallback(1, info, frame);
                    }
                    // In first-frame mode loading stops once the first page has been cached.
                    if (bFirstFrame)
                    {
                        _bLoadCompletedFlag = 1;
                    }
                }, (c2, info, frame) =>
                {
                    // The completion action runs through Loom; it stops loading, forwards the
                    // final frame with the load id and aborts the loader thread.
                    _bLoadCompletedFlag = 1;
                    if (cCallback != null)
                    {
                        cCallback(1, id, frame);
                    }

                    if (_gifThread != null)
                    {
                        _threadFlag = true;
                        _gifThread.Abort();
                    }
                });
                Thread.Sleep(0);
            }
            _threadFlag = true;
        }

        /// <summary>
        ///     加载指定帧
        /// </summary>
        /// <param name="id"></param>
        /// <param name="pages"></param>
        /// <param name="index"></param>
        /// <param name="fCallback"></param>
        /// <param name="cCallback"></param>
        unsafe void LoadGifFrame(string id, FIMULTIBITMAP pages, int index, OnFrameDelegate fCallback = null,
            OnCompletedDelegate cCallback = null)
        {
            // A null bitmap or a negative index returns without calling either callback.
            if (pages.IsNull || index < 0)
            {
                return;
            }

            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                UniGifFrame frame = null;
                var dibp = FreeImage.LockPage(pages, index);
                if (!dibp.IsNull)
                {
                    var pgWidth = FreeImage.GetWidth(dibp);
                    var pgHeight = FreeImage.GetHeight(dibp);
                    bool rescaled = false;
                    // Halving truncates: a 301x201 page becomes 150x100.
                    if (_compress)
                    {
                        float f = 0.5f;
                        pgWidth = (uint)(pgWidth * f);
                        pgHeight = (uint)(pgHeight * f);
                        var newBitmap = FreeImage.Rescale(dibp, (int)pgWidth, (int)pgHeight, FREE_IMAGE_FILTER.FILTER_BICUBIC);
                        // On a successful rescale, the locked page is released at once, and
                        // rescaled marks the copy for Unload instead of UnlockPage.
                        if(!newBitmap.IsNull) {
                            FreeImage.UnlockPage(pages, dibp, true);
                            dibp = newBitmap;
                            rescaled = true;
                        }
                    }

                    var pgPitch = FreeImage.GetPitch(dibp);
                    var bits = FreeImage.GetBits(dibp);

                    FITAG tag;
                    int pgDelay = 0;
                    // The delay comes from the "FrameTime" animation tag. A stored 0 becomes 100,
                    // and a page without the tag keeps a delay of 0.
                    if (FreeImage.GetMetadata(FREE_IMAGE_MDMODEL.FIMD_ANIMATION, dibp, "FrameTime", out tag))
                    {
                        int* t = (int*)(void*)FreeImage.GetTagValue(tag);
                        pgDelay = ((*t) == 0 ? 100 : *t);
                    }

                    if (fCallback != null)
                    {
                        // The frame wraps the page's bits pointer without copying, so the callback
                        // has to copy the bytes before the page is released below.
                        frame = new UniGifFrame(_curIndex, pgHeight, pgWidth, pgPitch, pgDelay, bits);
                        fCallback(1, id, frame); //新线程执行回调
                    }

                    bool queued = false;
                    // For the last page, the page or its rescaled copy stays alive until the
                    // queued action runs, because that action builds its frames from the same
                    // bits. The extra frame callback is skipped when the GIF has only one page.
                    if ((_curIndex == _totalCount) && cCallback != null)
                    {
                        Action act = null;
                        act = () =>
                        {
                            if (fCallback != null && _totalCount != 1)
                            {
                                fCallback(1, id, new UniGifFrame(_curIndex, pgHeight, pgWidth, pgPitch, pgDelay, bits));
                            }
                            cCallback(1, id, new UniGifFrame(_curIndex, pgHeight, pgWidth, pgPitch, pgDelay, bits));
                            if (rescaled)
                            {
                                FreeImage.Unload(dibp);
                            }
                            // The action removes itself from the pending list once it has run, so
                            // the load loop does not withdraw it later.
                            if (_cacheLoadActs.Contains(act))
                            {
                                _cacheLoadActs.Remove(act);
                                Loom.DequeueOnMainThread(act);
                            }

                            _bLoadCompletedFlag = 1;
                        };
                        queued = true;
                        Loom.QueueOnMainThread(act);
                        if (!_cacheLoadActs.Contains(act))
                        {
                            _cacheLoadActs.Add(act);
                        }
                    }
                    // Every page except a queued last page is released as soon as its callback
                    // returns.
                    if (!queued)
                    {
                        if (rescaled)
                            FreeImage.Unload(dibp);
                        else
                            FreeImage.UnlockPage(pages, dibp, true);
                    }
                }
                else
                {
                    UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:LoadGifFrame info: load Pgs Failed !! " );
                }

                if (frame != null)
                {
                    // Only a frame created for the callback gets a time, measured from before the
                    // page lock.
                    frame.LoadTime = sw.ElapsedMilliseconds;
                }

                sw.Stop();

            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:LoadGifFrame info: Load gif frame exception " + e.StackTrace);
            }
        }

        private void CacheFrame(string id, UniGifFrame frame)
        {
            if (frame == null)
            {
                return;
            }
            if (_imgCache != null)
            {
                try
                {
                    // Copies pitch*height bytes: for example, a pitch of 600 and a height of 100
                    // give 60,000 bytes stored under the frame's Index.
                    var data = GetUnmanagedData(frame.frameData, frame.Pitch, frame.Height);
                    _imgCache.CacheImageData(frame.Index, frame.Width, frame.Height, frame.Delay, data);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:CacheFrame info: cache frame exception " + e.StackTrace);
                }
            }
        }

        public byte[] GetCacheData(int index)
        {
            byte[] rst = null;
            if (_imgCache != null)
            {
                // Returns null when there is no cache.
                rst = _imgCache.GetCacheImgData(index);
            }
            return rst;
        }
        /// <summary>
        ///     渲染单帧Gif
        /// </summary>
        /// <param name="frame"></param>
        public void RenderGifFrame(byte[] data, int width, int height)
        {
            if (data == null)
            {
                return;
            }
            try
            {
                if (_cacheTexture != null)
                {
                    // The bytes are read in the texture's RGBA32 layout, so Unity's
                    // LoadRawTextureData needs at least width*height*4 bytes, for example 60,000
                    // for 150x100.
                    _cacheTexture.Resize(width, height);
                    _cacheTexture.LoadRawTextureData(data);
                    _cacheTexture.Apply();
                }

                if (_gifRenderer != null)
                {
                    // The renderer receives the same texture object for every frame.
                    _gifRenderer.Render(_cacheTexture);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:RenderGifFrame info: render gif Frame Exception " + e.StackTrace);
            }
        }
        /// <summary>
        /// Returns null for a zero pointer; otherwise copies pitch*height bytes one at a time into
        /// a new array.
        /// </summary>
        unsafe byte[] GetUnmanagedData(IntPtr srcPtr, int pitch, int height)
        {
            byte[] array = null;
            if (srcPtr == IntPtr.Zero)
            {
                return array;
            }
            try
            {
                array = new byte[pitch * height];
                byte* ptr = (byte*)(void*)srcPtr;
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = ptr[i];
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("## Uni Output ## cls:UniGif func:CacheFrame info: cache frame exception " + e.StackTrace);
            }
            return array;
        }
        public void Play(string id)
        {
            // Only one playing thread runs at a time; further calls return while it exists.
            if (_playingThread != null)
            {
                return;
            }

            _playingThread = new Thread(() =>
            {
                var total = 1;
                _bRenderCompletedFlag = false;

                while (true)
                {
                    // On stop, render actions still waiting in Loom are withdrawn under the lock
                    // before the thread ends.
                    if (_bRenderCompletedFlag)
                    {
                        if (_cacheRenderActs != null)
                        {
                            lock (_cacheRenderActs)
                            {
                                for (int i = 0; i < _cacheRenderActs.Count; i++)
                                {
                                    Loom.DequeueOnMainThread(_cacheRenderActs[i]);
                                }

                                _cacheRenderActs.Clear();
                            }
                        }

                        _playingThread.Abort();
                        return;
                    }

                    // Pause is checked only between passes; within a pass, the loop watches only
                    // the stop flag.
                    if (_bPausedFlag)
                    {
                        _pausePlaying.WaitOne();
                    }

                    var frameIndex = 0;
                    while (frameIndex < _totalCount)
                    {
                        if (_bRenderCompletedFlag)
                        {
                            break;
                        }

                        // A frame that is not in the frame set yet is retried every 10 ms at the
                        // same index.
                        if (frameIndex < _gifFrameSet.Count && _gifFrameSet.Count > 0)
                        {
                            var gifFrame = _gifFrameSet[frameIndex];
                            if (gifFrame != null)
                            {
                                // The frame's delay plus 10 ms passes before its bytes are read: a
                                // Delay of 100 waits 110 ms.
                                Thread.Sleep((int)gifFrame.Delay + 10);
                                imgData = _imgCache.GetCacheImgData(gifFrame.Index);
                                Action act = null;
                                act = () =>
                                {
                                    if (imgData != null)
                                    {
                                        RenderGifFrame(imgData, gifFrame.Width, gifFrame.Height);
                                    }
                                    lock (_cacheRenderActs)
                                    {
                                        // The action removes itself after rendering, so the list
                                        // holds only actions that have not run yet.
                                        if (_cacheRenderActs.Contains(act))
                                        {
                                            _cacheRenderActs.Remove(act);
                                            Loom.DequeueOnMainThread(act);
                                        }
                                    }
                                };
                                lock (_cacheRenderActs)
                                {
                                    if (!_cacheRenderActs.Contains(act))
                                    {
                                        _cacheRenderActs.Add(act);
                                    }
                                }
                                Loom.QueueOnMainThread(act);
                                frameIndex++;
                            }

                            total = _gifFrameSet.Count;
                        }
                        else
                        {
                            Thread.Sleep(10);
                        }
                    }

                    // Without looping, one pass plays and the thread then ends; with looping, the
                    // next pass starts again from frame 0.
                    if (!bLoop)
                    {
                        _bRenderCompletedFlag = true;
                        break;
                    }

                    Thread.Sleep(0);
                }
            });

            _playingThread.IsBackground = true;
            _playingThread.Start();
        }

        public void Stop()
        {
            // Sets the stop flag and waits for the playing thread, which withdraws its queued
            // render actions as it exits.
            _bRenderCompletedFlag = true;

            if (_playingThread != null)
            {
                _playingThread.Join();
            }
        }

        public void Pause()
        {
            UnityEngine.Debug.Log("## Uni Output ## module: Gif Plugin cls: UniGif func:Pause info: gif Path " + _gifPath + _gifName);
            // The loader and the player block on their events at their next pause check.
            _bPausedFlag = true;
        }

        public void Resume()
        {
            UnityEngine.Debug.Log("## Uni Output ## module: Gif Plugin cls: UniGif func:Resume info: gif Path " + _gifPath + _gifName);
            _bPausedFlag = false;

            // Both events are set; an event with no waiting thread stays signalled, so the next
            // WaitOne on it returns at once.
            _pauseLoading.Set();
            _pausePlaying.Set();
        }
    }
}
