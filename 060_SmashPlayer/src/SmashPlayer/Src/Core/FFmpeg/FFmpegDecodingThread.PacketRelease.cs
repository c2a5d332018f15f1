using System;
using System.Runtime.InteropServices;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core.FFmpeg
{
    internal partial class FFmpegDecodingThread
    {
        /// <summary>
        /// Frees the packet's data and the packet struct that AllocateAvPacket took from CoTaskMem.
        /// </summary>
        protected unsafe void ReleseAvPacket(AVPacket* avPacket)
        {
            ffmpeg.av_free_packet(avPacket);
            Marshal.FreeCoTaskMem((IntPtr)avPacket);
        }
    }
}
