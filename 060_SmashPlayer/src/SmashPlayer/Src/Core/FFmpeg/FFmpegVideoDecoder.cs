/*
 * Video side of the FFmpeg decoder. It decodes one packet at a time, converts timestamp and
 * duration to seconds, drops frames the PTS filter rejects, and wraps the rest in VideoPacket
 * objects. One OnDecode overload posts the frame to the data bus and returns a count. The other
 * returns the frame to its caller. UnLoad frees the colour-conversion context, the converted frame
 * and its buffer, then runs the base release.
 */
using ND3DPPTCommon;
using FFmpeg.AutoGen;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Video;
using UnityEngine;

namespace SmashPlayer.Src.Core.FFmpeg
{
    //FFmpeg视频解码器
    public partial class FFmpegVideoDecoder : FFmpegDecoder
    {
        public FFmpegVideoDecoder()
            : base(AVMediaType.AVMEDIA_TYPE_VIDEO)
        {
            mediaInfo = new VideoInfo();
        }


        //转视频色彩空间上下文
        unsafe private SwsContext* convertContext = null;
        //已转色彩空间的帧
        unsafe private AVFrame* convertedFrame = null;
        //数据缓冲区
        unsafe private byte* convertedFrameBuffer = null;

        /// <summary>
        /// The conversion resources go first; base.UnLoad then frees the decoded frame, codec
        /// context and format context.
        /// </summary>
        unsafe public override void UnLoad()
        {
            if (convertedFrame != null)
            {
                ffmpeg.av_free(convertedFrame);
                convertedFrame = null;
            }
            if (convertedFrameBuffer != null)
            {
                ffmpeg.av_free(convertedFrameBuffer);
                convertedFrameBuffer = null;
            }
            if (convertContext != null)
            {
                ffmpeg.sws_freeContext(convertContext);
                convertContext = null;
            }
            base.UnLoad();
        }

        unsafe public override int OnDecode(AVPacket* packet, IPtsFilter filter, IDataBus dataBus, int packetGroupID, int packetSeqBaseID)
        {
            int frameDecoded = 0;

            // frameDecoded becomes nonzero only when a complete picture came out, and a decoder
            // may need several packets before the first one.
            var result = ffmpeg.avcodec_decode_video2(codecContext, decodedFrame, &frameDecoded, packet);
            if (result < 0)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.LogWarning("Error while decoding frame");
                });
                return 0;
            }

            // Having no picture yet is not an error: 0 is returned and the caller reads the next
            // packet.
            if (frameDecoded != 1) return 0;

            // Packet duration in stream time-base units, converted to seconds.
            var packetDuration = packet->duration * FFmpegUtil.av_q2d(stream->time_base);
            var pts = FFmpegUtil.GetPts(packet, decodedFrame, stream->time_base);

            // A true result from the filter means this frame is dropped.
            if (filter.Filter(pts, packetDuration))
            {
                return 0;
            }

            VideoPacket videoPacket = CreateVideoPacket(decodedFrame, (float)pts, (float)packetDuration, packetGroupID, packetSeqBaseID);
            dataBus.OnDecodingPacket(videoPacket);
            // One frame was posted, so the caller advances its sequence index by 1.
            return 1;
        }

        unsafe public override SmashPlayer.Src.Core.Base.Packet OnDecode(AVPacket* packet, IPtsFilter filter)
        {
            int frameDecoded = 0;

            var result = ffmpeg.avcodec_decode_video2(codecContext, decodedFrame, &frameDecoded, packet);
            if (result < 0)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.LogWarning("Error while decoding frame");
                });
                return null;
            }
            if (frameDecoded != 1)
            {
                return null;
            }

            var packetDuration = packet->duration * FFmpegUtil.av_q2d(stream->time_base);
            var pts = FFmpegUtil.GetPts(packet, decodedFrame, stream->time_base);

            if (filter.Filter(pts, packetDuration))
            {
                return null;
            }

            // Group and sequence IDs are -1 because this frame does not go through the data bus.
            VideoPacket videoPacket = CreateVideoPacket(decodedFrame, (float)pts, (float)packetDuration, -1, -1);

            return videoPacket;
        }
    }
}
