/*
 * Audio side of the FFmpeg decoder. It holds one pending packet, which is sent to the data bus
 * when the stream ends. It also turns decoded sample planes into interleaved 32-bit float arrays
 * through a resampler context.
 */
using System;
using SmashPlayer.Src.Core.Base;
using FFmpeg.AutoGen;
using System.Runtime.InteropServices;
using SmashPlayer.Src.Core.Audio;

namespace SmashPlayer.Src.Core.FFmpeg
{
    public partial class FFmpegAudioDecoder : FFmpegDecoder
    {
        /// <summary>
        /// Pending packet, tagged with a group ID, that only OnDecodeCompleted releases.
        /// </summary>
        private Packet waitToSendPacket { get; set; }

        unsafe private SwrContext* convertContext = null;

        public FFmpegAudioDecoder()
            : base(AVMediaType.AVMEDIA_TYPE_AUDIO)
        {
            mediaInfo = new AudioInfo();
        }

        public override void OnDecodeCompleted(IDataBus dataBus, int packetGroupID)
        {
            // The group check keeps back a packet from an earlier seek group. For example, a
            // packet with groupID 3 is not sent when decoding ends in group 4.
            if (waitToSendPacket!=null&&waitToSendPacket.groupID == packetGroupID)
            {
                dataBus.OnDecodingPacket(waitToSendPacket);
                waitToSendPacket = null;
            }
        }

        unsafe private AudioPacket CreatePacket(float pts, float duration, int channels, int nb_samples, AVSampleFormat sample_fmt, byte** extended_data)
        {
            int in_buffer_size = ffmpeg.av_samples_get_buffer_size(null, channels, nb_samples, sample_fmt, 1);
            // Byte size of the same sample count as packed float. For example, 2 channels × 1024
            // samples × 4 bytes = 8192.
            int out_buffer_size = ffmpeg.av_samples_get_buffer_size(null, channels, nb_samples, AVSampleFormat.AV_SAMPLE_FMT_FLT, 1);
            byte* outBuffer = (byte*)Marshal.AllocCoTaskMem(out_buffer_size);
            SwrContext* converter = convertContext;
            ffmpeg.swr_convert(converter, &outBuffer, out_buffer_size, extended_data, nb_samples);
            byte* buffer = outBuffer;
            IntPtr copyPtr = new IntPtr(buffer);
            var length = out_buffer_size;
            byte[] managedArray = new byte[length];
            Marshal.Copy(copyPtr, managedArray, 0, length);
            // The native buffer is freed once its bytes are copied, so the packet holds only
            // managed memory.
            Marshal.FreeCoTaskMem((IntPtr)outBuffer);

            // Four bytes per float, so 8192 bytes become 2048 interleaved samples.
            float[] samples = new float[managedArray.Length / 4];
            Buffer.BlockCopy(managedArray, 0, samples, 0, managedArray.Length);

            var packet = new AudioPacket();
            packet.Reset();
            packet.samplingData = samples;
            // Per-channel sample count, e.g. 8192 / 4 / 2 = 1024.
            packet.lengthSamples = (int)(out_buffer_size / 4f / channels);
            packet.channels = channels;
            packet.pts = pts;
            packet.duration = duration;
            return packet;
        }
    }
}
