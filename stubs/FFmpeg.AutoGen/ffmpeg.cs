// Stands in for FFmpeg.AutoGen's ffmpeg class: the FFmpeg 3.x functions 060_SmashPlayer calls, handed on to Debian's
// FFmpeg 5.1 libraries by their sonames. The calls FFmpeg 5 still has are bound as they are; the registration calls do
// nothing (FFmpeg 4 and later register every format and codec themselves); the 3.x decode calls run over today's
// send/receive calls; the removed packet and timestamp helpers run over their successors; av_free lets go of the data a
// decoded frame holds (the decoder held it in 3.x).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    public static unsafe class ffmpeg
    {
        private const string AvCodec = "libavcodec.so.59";
        private const string AvFormat = "libavformat.so.59";
        private const string AvUtil = "libavutil.so.57";
        private const string SwScale = "libswscale.so.6";
        private const string SwResample = "libswresample.so.4";

        public const int AVSEEK_FLAG_BACKWARD = 1;
        public const int SWS_BICUBIC = 4;

        /// <summary>End of file: FFERRTAG('E','O','F',' ') negated.</summary>
        public static readonly int AVERROR_EOF = -('E' | ('O' << 8) | ('F' << 16) | (' ' << 24));

        /// <summary>AVERROR(EAGAIN): EAGAIN is 11 on Linux (x86_64 and arm64).</summary>
        private const int AVERROR_EAGAIN = -11;

        /// <summary>
        /// The frames the 3.x decode calls filled. In 3.x the decoder kept a decoded frame's data, and av_free on the
        /// frame let go of nothing more; here the frame holds its data, so av_free lets it go first.
        /// </summary>
        private static readonly HashSet<IntPtr> decodedFrames = new HashSet<IntPtr>();

        public static void av_register_all()
        {
        }

        public static void avcodec_register_all()
        {
        }

        [DllImport(AvFormat)]
        public static extern int avformat_network_init();

        [DllImport(AvFormat)]
        public static extern int avformat_network_deinit();

        [DllImport(AvFormat)]
        public static extern AVFormatContext* avformat_alloc_context();

        [DllImport(AvFormat)]
        public static extern int avformat_open_input(AVFormatContext** ps, [MarshalAs(UnmanagedType.LPUTF8Str)] string url, AVInputFormat* fmt, AVDictionary** options);

        [DllImport(AvFormat)]
        public static extern int avformat_find_stream_info(AVFormatContext* ic, AVDictionary** options);

        [DllImport(AvFormat)]
        public static extern int av_find_best_stream(AVFormatContext* ic, AVMediaType type, int wanted_stream_nb, int related_stream, AVCodec** decoder_ret, int flags);

        [DllImport(AvFormat)]
        public static extern void avformat_close_input(AVFormatContext** s);

        [DllImport(AvFormat)]
        public static extern int av_read_frame(AVFormatContext* s, AVPacket* pkt);

        [DllImport(AvFormat)]
        public static extern int av_seek_frame(AVFormatContext* s, int stream_index, long timestamp, int flags);

        [DllImport(AvCodec)]
        public static extern void av_init_packet(AVPacket* pkt);

        /// <summary>FFmpeg 3's av_free_packet: av_packet_unref since.</summary>
        public static void av_free_packet(AVPacket* pkt)
        {
            av_packet_unref(pkt);
        }

        [DllImport(AvCodec)]
        private static extern void av_packet_unref(AVPacket* pkt);

        [DllImport(AvCodec)]
        public static extern AVCodecContext* avcodec_alloc_context3(AVCodec* codec);

        [DllImport(AvCodec)]
        public static extern int avcodec_parameters_to_context(AVCodecContext* codec, AVCodecParameters* par);

        [DllImport(AvCodec)]
        public static extern int avcodec_open2(AVCodecContext* avctx, AVCodec* codec, AVDictionary** options);

        [DllImport(AvCodec)]
        public static extern int avcodec_close(AVCodecContext* avctx);

        [DllImport(AvCodec)]
        public static extern void avcodec_flush_buffers(AVCodecContext* avctx);

        public static int avcodec_decode_video2(AVCodecContext* avctx, AVFrame* picture, int* got_picture_ptr, AVPacket* avpkt)
        {
            return Decode(avctx, picture, got_picture_ptr, avpkt);
        }

        public static int avcodec_decode_audio4(AVCodecContext* avctx, AVFrame* frame, int* got_frame_ptr, AVPacket* avpkt)
        {
            return Decode(avctx, frame, got_frame_ptr, avpkt);
        }

        /// <summary>
        /// The 3.x decode call: the packet goes in, and a frame comes out when the decoder has one (got set to 1);
        /// answers the bytes used (the whole packet) or a negative error. Where the decoder still holds a frame and
        /// takes no packet yet, that frame comes out first and the packet goes in after it.
        /// </summary>
        private static int Decode(AVCodecContext* avctx, AVFrame* frame, int* got_frame, AVPacket* avpkt)
        {
            *got_frame = 0;
            int sent = avcodec_send_packet(avctx, avpkt);
            if (sent < 0 && sent != AVERROR_EAGAIN)
            {
                return sent;
            }
            int received = avcodec_receive_frame(avctx, frame);
            if (received == 0)
            {
                *got_frame = 1;
                lock (decodedFrames)
                {
                    decodedFrames.Add((IntPtr)frame);
                }
                if (sent == AVERROR_EAGAIN)
                {
                    avcodec_send_packet(avctx, avpkt);
                }
            }
            else if (received != AVERROR_EAGAIN && received != AVERROR_EOF)
            {
                return received;
            }
            return avpkt->size;
        }

        [DllImport(AvCodec)]
        private static extern int avcodec_send_packet(AVCodecContext* avctx, AVPacket* avpkt);

        [DllImport(AvCodec)]
        private static extern int avcodec_receive_frame(AVCodecContext* avctx, AVFrame* frame);

        [DllImport(AvUtil)]
        public static extern AVFrame* av_frame_alloc();

        /// <summary>FFmpeg 3's accessor: the frame's field since.</summary>
        public static long av_frame_get_best_effort_timestamp(AVFrame* frame)
        {
            return frame->best_effort_timestamp;
        }

        [DllImport(AvUtil)]
        public static extern void* av_malloc(ulong size);

        public static void av_free(void* ptr)
        {
            lock (decodedFrames)
            {
                if (decodedFrames.Remove((IntPtr)ptr))
                {
                    av_frame_unref((AVFrame*)ptr);
                }
            }
            av_free_memory(ptr);
        }

        [DllImport(AvUtil, EntryPoint = "av_free")]
        private static extern void av_free_memory(void* ptr);

        [DllImport(AvUtil)]
        private static extern void av_frame_unref(AVFrame* frame);

        [DllImport(AvUtil)]
        public static extern int av_image_get_buffer_size(AVPixelFormat pix_fmt, int width, int height, int align);

        [DllImport(AvUtil)]
        public static extern int av_image_fill_arrays(byte** dst_data, int* dst_linesize, byte* src, AVPixelFormat pix_fmt, int width, int height, int align);

        [DllImport(AvUtil)]
        public static extern long av_get_default_channel_layout(int nb_channels);

        [DllImport(AvUtil)]
        public static extern int av_samples_get_buffer_size(int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align);

        [DllImport(SwResample)]
        public static extern SwrContext* swr_alloc_set_opts(SwrContext* s, long out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate,
            long in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, void* log_ctx);

        [DllImport(SwResample)]
        public static extern int swr_init(SwrContext* s);

        [DllImport(SwResample)]
        public static extern void swr_free(SwrContext** s);

        [DllImport(SwResample)]
        public static extern int swr_convert(SwrContext* s, byte** @out, int out_count, byte** @in, int in_count);

        [DllImport(SwScale)]
        public static extern SwsContext* sws_getContext(int srcW, int srcH, AVPixelFormat srcFormat, int dstW, int dstH, AVPixelFormat dstFormat,
            int flags, SwsFilter* srcFilter, SwsFilter* dstFilter, double* param);

        [DllImport(SwScale)]
        public static extern int sws_scale(SwsContext* c, byte** srcSlice, int* srcStride, int srcSliceY, int srcSliceH, byte** dst, int* dstStride);

        [DllImport(SwScale)]
        public static extern void sws_freeContext(SwsContext* swsContext);
    }
}
