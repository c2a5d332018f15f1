/*
 * Base FFmpeg decoder for one media type, plus shared helpers and the playback decoding loop. Load
 * opens the file and probes its streams. Subclasses override OnDecode and use codecContext, stream
 * and decodedFrame, and UnLoad releases whatever was opened. Callbacks that take an object
 * argument (load finished, seek complete, first frame, decoding error) unpack it and forward it to
 * whichever dispatcher is set. FFmpegPlayDecodingThread reads packets in a loop, tags the output
 * with a group ID that changes on each seek and with a rising sequence index, and stalls while the
 * data bus asks decoding to suspend.
 */
using System;
using FFmpeg.AutoGen;
using ND3DPPTCommon;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;

namespace SmashPlayer.Src.Core.FFmpeg
{
    //FFmpeg解码器
    public partial class FFmpegDecoder : IDecoder
    {
        #region 初始化
        public bool Initialized { get; private set; }
        public StreamInfo mediaInfo { get; set; }
        public IDecoderEventDispather eventDispather { private get; set; }
        public IDecoderInitEventDispatcher initEventDispatcher { private get; set; }
        public IDecoderSeekEventDispatcher seekEventDispatcher { private get; set; }
        public IDecoderGetFirstFrameEventDispatcher getFirstFrameEventDispatcher { private get; set; }
        /// <summary>
        /// Incremented by the base SeekFrame, so each seek request gets a new ID.
        /// </summary>
        public int seekID { get; private set; }
        public AVMediaType mediaType { get; private set; }
        unsafe public AVFormatContext* formatContext { get;  set; }
        unsafe public AVCodecContext* codecContext { get; set; }
        /// <summary>
        /// Index of the stream this decoder owns; CanDecode compares each packet's stream_index
        /// with it.
        /// </summary>
        protected int streamIndex { get; set; }
        unsafe protected AVStream* stream { get; set; }
        unsafe protected AVFrame* decodedFrame { get; set; }

        public FFmpegDecoder(AVMediaType mediaType)
        {
            this.mediaType = mediaType;
        }

        /// <summary>
        /// Throws ApplicationException when the input cannot be opened or its stream information
        /// cannot be read.
        /// </summary>
        unsafe virtual public void Load(string filePath)
        {
            formatContext = FFmpegUtil.OpenInput(filePath);
            if (formatContext == null)
            {
                throw new ApplicationException(mediaType + ":OpenInput Failed! File Path:" + filePath);
            }
            if (!FFmpegUtil.FindStreamInfo(formatContext))
            {
                throw new ApplicationException(mediaType + ":FindStreamInfo Failed");
            }
        }

        /// <summary>
        /// Releases the frame, then the codec context, then the format context, nulling each
        /// pointer so a second call does nothing; Initialized then goes back to false.
        /// </summary>
        unsafe virtual public void UnLoad()
        {
            if (decodedFrame != null)
            {
                ffmpeg.av_free(decodedFrame);
                decodedFrame = null;
            }
            if (codecContext != null)
            {
                ffmpeg.avcodec_close(codecContext);
                codecContext = null;
            }
            if (formatContext != null)
            {
                // avformat_close_input takes the address of a pointer and nulls it, so a local
                // copy is passed and the property is cleared separately.
                AVFormatContext* formatContextPtr = formatContext;
                ffmpeg.avformat_close_input(&formatContextPtr);
                formatContext = null;
            }
            Initialized = false;
        }
        /// <summary>
        /// The argument is a LoadMediaException whose operationID must match the current init ID;
        /// results from an older init are ignored. Its InnerException is the actual failure, and
        /// null there means success.
        /// </summary>
        virtual public void OnLoadFinished(object exception)
        {
            LoadMediaException le = exception as LoadMediaException;
            if (le.operationID != initEventDispatcher.initID) return;
            var ex = le.InnerException;
            Initialized = (ex == null);

            if (initEventDispatcher != null)
            {
                if (ex == null)
                    initEventDispatcher.OnInitSuccess();
                else
                    initEventDispatcher.OnInitFailure(ex);
            }
        }

        virtual unsafe public bool CanDecode(AVPacket* packet)
        {
            return this.streamIndex == packet->stream_index;
        }
        /// <summary>
        /// Returns the number of frames pushed to the data bus; the base version decodes nothing
        /// and returns 0.
        /// </summary>
        virtual unsafe public int OnDecode(AVPacket* packet, IPtsFilter filter, IDataBus dataBus, int packetGroupID, int packetSeqBaseID)
        {
            return 0;
        }
        /// <summary>
        /// Returns a decoded packet to the caller instead of posting it; the base version returns
        /// null.
        /// </summary>
        unsafe virtual public Packet OnDecode(AVPacket* packet, IPtsFilter filter)
        {
            return null;
        }
        /// <summary>
        /// End-of-file hook, letting a subclass push any packet it held back for the given group.
        /// </summary>
        virtual public void OnDecodeCompleted(IDataBus dataBus, int packetGroupID)
        {

        }

        virtual public void OnDecodeFinished()
        {
            if (eventDispather != null)
                eventDispather.OnDecodeFinished();
        }
        /// <summary>
        /// The error arrives boxed as an int error code.
        /// </summary>
        virtual public void OnDecodingError(object error)
        {
            int errorCode = (int)error;
            if (eventDispather != null)
                eventDispather.OnDecodingError(errorCode);
        }
        #endregion

        #region Seek

        /// <summary>
        /// The base version only bumps seekID.
        /// </summary>
        virtual public void SeekFrame(float seekTimeS)
        {
            seekID++;
        }
        /// <summary>
        /// The seek time arrives boxed as a float in seconds.
        /// </summary>
        virtual public void OnSeekComplete(object seekTimeS)
        {
            float seekTime = (float)seekTimeS;
            if (seekEventDispatcher != null)
                seekEventDispatcher.OnSeekComplete(seekTime);
        }

        public void OnGetFirstFrame(object p)
        {
            var packet = p as Packet;
            if (getFirstFrameEventDispatcher != null)
                getFirstFrameEventDispatcher.OnGetFirstFrame(packet);
        }

        #endregion
    }


    public static class FFmpegUtil
    {
        /// <summary>
        /// Maps the configured texture format to the pixel format frames are converted to. RGBA32
        /// gives AV_PIX_FMT_RGBA, and any other format throws.
        /// </summary>
        public static AVPixelFormat convertToPixFmt
        {
            get
            {
              var textureFormat = SmashPlayerUtil.videoTextureFormat;
              if (textureFormat== UnityEngine.TextureFormat.RGBA32)
              {
                return AVPixelFormat.AV_PIX_FMT_RGBA;
              }
              throw new ApplicationException("The corresponding format is not supported. TextureFormat:"+textureFormat);
            }
        }


        /// <summary>
        /// Converts a rational to a double. For example, a time base of 1/90000 turns a timestamp
        /// of 180000 into 2.0 seconds.
        /// </summary>
        public static double av_q2d(AVRational a)
        {
            return ((double)a.num / (double)a.den);
        }
        /// <summary>
        /// Returns null when avformat_open_input fails, since FFmpeg leaves the pointer null on
        /// failure; Load then throws.
        /// </summary>
        unsafe public static AVFormatContext* OpenInput(string filePath)
        {
            AVFormatContext* formatContext = ffmpeg.avformat_alloc_context();
            AVFormatContext* formatContextPtr = null;
            int result = ffmpeg.avformat_open_input(&formatContextPtr, filePath, null, null);
            if (result != 0)
            {
                formatContext = null;
            }
            formatContext = formatContextPtr;
            return formatContext;
        }

        unsafe public static bool FindStreamInfo(AVFormatContext* formatContext)
        {
            return ffmpeg.avformat_find_stream_info(formatContext, null) == 0;
        }

        /// <summary>
        /// The frame's best-effort timestamp times the stream time base gives seconds, and a
        /// negative result is clamped to 0.
        /// </summary>
        unsafe public static double GetPts(AVPacket* pPacket, AVFrame* pDecodedFrame, AVRational timeBase)
        {
            double pts;
            if (pPacket->pts == long.MinValue)
            {
                pts = ffmpeg.av_frame_get_best_effort_timestamp(pDecodedFrame) * av_q2d(timeBase);
            }
            else
            {
                pts = ffmpeg.av_frame_get_best_effort_timestamp(pDecodedFrame) * av_q2d(timeBase);
            }

            if (pts < 0) pts = 0;

            return pts;
        }

        /// <summary>
        /// Builds a resampler that keeps channel layout and sample rate and converts only the
        /// sample format, to packed float. Returns null if swr_init fails.
        /// </summary>
        unsafe public static SwrContext* SetupAudioContext(AVCodecContext* codecContext)
        {
            //创建重采样器上下文
            SwrContext* convertContext = null;
            // A stream may report no channel layout, so a default layout is derived from the
            // channel count.
            if (codecContext->channel_layout == 0)
            {
                long channelLauout = ffmpeg.av_get_default_channel_layout(codecContext->channels);
                convertContext = ffmpeg.swr_alloc_set_opts(null, 
                    channelLauout, 
                    AVSampleFormat.AV_SAMPLE_FMT_FLT, 
                    codecContext->sample_rate, 
                    channelLauout, 
                    codecContext->sample_fmt, 
                    codecContext->sample_rate, 0, (void*)(IntPtr)0);
            }
            else
            {
                convertContext = ffmpeg.swr_alloc_set_opts(null, 
                    (long)codecContext->channel_layout, 
                    AVSampleFormat.AV_SAMPLE_FMT_FLT, 
                    codecContext->sample_rate, 
                    (long)codecContext->channel_layout, 
                    codecContext->sample_fmt, 
                    codecContext->sample_rate, 0, (void*)(IntPtr)0);
            }
            int result = 0;
            if ((result = ffmpeg.swr_init(convertContext)) < 0)
            {
                return null;
            }
            return convertContext;
        }

        /// <summary>
        /// With stream index -1, the timestamp is in AV_TIME_BASE units. AVSEEK_FLAG_BACKWARD lands
        /// on a keyframe at or before that point.
        /// </summary>
        unsafe public static bool SeekFrame(AVFormatContext* formatContext, AVCodecContext* codecContext, long timeStamp)
        {
            if (ffmpeg.av_seek_frame(formatContext, -1, timeStamp, ffmpeg.AVSEEK_FLAG_BACKWARD) >= 0)
            {
                // Flushing drops frames buffered before the seek, so they do not come out at the
                // new position.
                ffmpeg.avcodec_flush_buffers(codecContext);
                return true;
            }
            return false;
        }
    }

    class FFmpegPlayDecodingThread : FFmpegDecodingThread
    {
        public FFmpegPlayDecodingThread(string id, IDataBus dataBus, IDecoder decoder, int seekID, float seekFrameTimeMs)
            : base(id, dataBus, decoder, seekID, seekFrameTimeMs)
        {

        }
        /// <summary>
        /// Returns at once if the decoder was not initialized. The AVPacket is released in finally
        /// however the loop ends.
        /// </summary>
        protected override unsafe void Main()
        {
            if (!ffmpegDecoder.Initialized) return;
            var packet = AllocateAvPacket();

            try
            {
                // Output starts in the group of the seek ID the thread was created with.
                int packetGroupID = initSeekID;
                int packetIndex = 0;
                while (true)
                {
                    CheckExit();

                    int seekID;
                    // After a seek, the group becomes the new seek ID and the index restarts at 0,
                    // so output from before and after the seek can be told apart.
                    if (SeekFrame(seekFilter, out seekID))
                    {
                        packetGroupID = seekID;
                        packetIndex = 0;
                    }

                    var readResult = ReadFrame(packet);
                    if (readResult < 0)
                    {
                        // At end of file, the decoder first flushes any held packet for the
                        // current group. The finished event is then handed to Loom.PostToUnity,
                        // and the thread returns.
                        if (readResult == ffmpeg.AVERROR_EOF)
                        {
                            ffmpegDecoder.OnDecodeCompleted(dataBus, packetGroupID);
                            Loom.PostToUnity(() =>
                            {
                                ffmpegDecoder.OnDecodeFinished();
                            });
                            return;
                        }
                        else
                        {
                            Loom.PostToUnity(() =>
                            {
                                ffmpegDecoder.OnDecodingError(readResult);
                            });
                            // Any other read error is reported through OnDecodingError and then
                            // thrown, and the general catch below logs it.
                            throw new ApplicationException("Read frame error:" + readResult);
                        }
                    }
                    // packetIndex is the sequence base for this call. Adding the decoded count
                    // keeps indexes rising within a group, e.g. 0, then 1 after one frame.
                    var decodedCount = DataDecoding(packet, seekFilter, packetGroupID, packetIndex);

                    if (decodedCount > 0)
                    {
                        packetIndex += decodedCount;
                        SyncPlaying();
                    }
                }
            }
            catch (NormalExitException normalExit)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.Log("DecodeMediaThread Exit:" + normalExit);
                });
            }
            catch (System.Threading.ThreadInterruptedException interruptedException)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.Log(this.GetType().ToString() + " Interrupt:" + interruptedException.Message + interruptedException.StackTrace);
                });
            }
            catch (Exception ex)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.LogError("DecodeMediaThread Error:" + ex + "," + ex.StackTrace);
                });
            }
            finally
            {
                ReleseAvPacket(packet);
            }
        }

        /// <summary>
        /// Polls every 5 ms while the data bus reports SuspendDecoding. CheckExit runs on each
        /// pass, so a stop request still ends the thread.
        /// </summary>
        private void SyncPlaying()
        {
            while (true)
            {
                CheckExit();
                if (dataBus.SuspendDecoding())
                {
                    System.Threading.Thread.Sleep(5);
                }
                else
                    break;
            }
        }
    }

}
