using System;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using SmashPlayer.Src.Core.Video;

namespace SmashPlayer.Src.Core.FFmpeg
{
    public partial class FFmpegVideoDecoder
    {
        /// <summary>
        /// Opens the video stream, records its size, and sets up the conversion of its frames to the texture's
        /// pixels: the converted frame's planes point into one buffer of width x height pixels.
        /// </summary>
        unsafe public override void Load(string filePath)
        {
            base.Load(filePath);
            OpenStream();
            VideoInfo videoInfo = mediaInfo as VideoInfo;
            videoInfo.width = codecContext->width;
            videoInfo.height = codecContext->height;

            AVPixelFormat pixFmt = FFmpegUtil.convertToPixFmt;
            convertContext = ffmpeg.sws_getContext(videoInfo.width, videoInfo.height, codecContext->pix_fmt,
                videoInfo.width, videoInfo.height, pixFmt, ffmpeg.SWS_BICUBIC, null, null, null);
            if (convertContext == null)
            {
                throw new ApplicationException(mediaType + ":ConvertContext Failed");
            }
            convertedFrame = ffmpeg.av_frame_alloc();
            convertedFrameBuffer = (byte*)ffmpeg.av_malloc((ulong)ffmpeg.av_image_get_buffer_size(pixFmt, videoInfo.width, videoInfo.height, 1));
            ffmpeg.av_image_fill_arrays(convertedFrame->data, convertedFrame->linesize, convertedFrameBuffer, pixFmt, videoInfo.width, videoInfo.height, 1);
        }

        /// <summary>
        /// The decoded frame converted to the texture's RGBA pixels, as a packet of the given time, group and sequence.
        /// </summary>
        unsafe private VideoPacket CreateVideoPacket(AVFrame* frame, float pts, float duration, int groupID, int seqID)
        {
            VideoInfo videoInfo = mediaInfo as VideoInfo;
            ffmpeg.sws_scale(convertContext, frame->data, frame->linesize, 0, videoInfo.height, convertedFrame->data, convertedFrame->linesize);

            VideoPacket packet = new VideoPacket();
            packet.Reset();
            packet.width = videoInfo.width;
            packet.height = videoInfo.height;
            packet.buffer = new byte[videoInfo.width * videoInfo.height * 4];
            Marshal.Copy((System.IntPtr)convertedFrameBuffer, packet.buffer, 0, packet.buffer.Length);
            packet.pts = pts;
            packet.duration = duration;
            packet.groupID = groupID;
            packet.id = seqID;
            return packet;
        }
    }
}
