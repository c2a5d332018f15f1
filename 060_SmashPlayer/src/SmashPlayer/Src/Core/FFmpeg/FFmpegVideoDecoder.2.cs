using System.Runtime.InteropServices;
using FFmpeg.AutoGen;
using SmashPlayer.Src.Core.Video;

namespace SmashPlayer.Src.Core.FFmpeg
{
    public partial class FFmpegVideoDecoder
    {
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
