// Stands in for FFmpeg.AutoGen's ffmpeg class (the FFmpeg 3.x functions 060_SmashPlayer calls). Plain: there is no
// demuxer or decoder here, so avformat_open_input opens nothing and answers an error; the rest frees what it is given.
using System;
using System.Runtime.InteropServices;

namespace FFmpeg.AutoGen
{
    public static unsafe class ffmpeg
    {
        public const int AVSEEK_FLAG_BACKWARD = 1;

        /// <summary>End of file: FFERRTAG('E','O','F',' ') negated.</summary>
        public static readonly int AVERROR_EOF = -('E' | ('O' << 8) | ('F' << 16) | (' ' << 24));

        /// <summary>No demuxer for the input: FFERRTAG(0xF8,'D','E','M') negated.</summary>
        private static readonly int AVERROR_DEMUXER_NOT_FOUND = -(0xF8 | ('D' << 8) | ('E' << 16) | ('M' << 24));

        public static void av_register_all()
        {
        }

        public static void avcodec_register_all()
        {
        }

        public static int avformat_network_init()
        {
            return 0;
        }

        public static int avformat_network_deinit()
        {
            return 0;
        }

        public static AVFormatContext* avformat_alloc_context()
        {
            return (AVFormatContext*)Marshal.AllocHGlobal(sizeof(AVFormatContext));
        }

        public static int avformat_open_input(AVFormatContext** ps, string url, AVInputFormat* fmt, AVDictionary** options)
        {
            *ps = null;
            return AVERROR_DEMUXER_NOT_FOUND;
        }

        public static int avformat_find_stream_info(AVFormatContext* ic, AVDictionary** options)
        {
            return AVERROR_DEMUXER_NOT_FOUND;
        }

        public static void avformat_close_input(AVFormatContext** s)
        {
            av_free(*s);
            *s = null;
        }

        public static int av_read_frame(AVFormatContext* s, AVPacket* pkt)
        {
            return AVERROR_EOF;
        }

        public static int av_seek_frame(AVFormatContext* s, int stream_index, long timestamp, int flags)
        {
            return AVERROR_DEMUXER_NOT_FOUND;
        }

        public static void av_init_packet(AVPacket* pkt)
        {
            *pkt = default(AVPacket);
            pkt->pts = long.MinValue;
            pkt->dts = long.MinValue;
        }

        public static void av_free_packet(AVPacket* pkt)
        {
            av_free(pkt->data);
            pkt->data = null;
            pkt->size = 0;
        }

        public static void av_free(void* ptr)
        {
            if (ptr != null)
            {
                Marshal.FreeHGlobal((IntPtr)ptr);
            }
        }

        public static int avcodec_close(AVCodecContext* avctx)
        {
            return 0;
        }

        public static void avcodec_flush_buffers(AVCodecContext* avctx)
        {
        }

        public static int avcodec_decode_video2(AVCodecContext* avctx, AVFrame* picture, int* got_picture_ptr, AVPacket* avpkt)
        {
            *got_picture_ptr = 0;
            return AVERROR_EOF;
        }

        public static long av_frame_get_best_effort_timestamp(AVFrame* frame)
        {
            return frame->best_effort_timestamp;
        }

        public static long av_get_default_channel_layout(int nb_channels)
        {
            // One bit a channel, front left first, as FFmpeg's default layouts for one and two channels.
            return nb_channels <= 0 ? 0 : (1L << nb_channels) - 1;
        }

        public static int av_samples_get_buffer_size(int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align)
        {
            int size = nb_channels * nb_samples * BytesPerSample(sample_fmt);
            if (linesize != null)
            {
                *linesize = size;
            }
            return size;
        }

        public static SwrContext* swr_alloc_set_opts(SwrContext* s, long out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate,
            long in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, void* log_ctx)
        {
            return null;
        }

        public static int swr_init(SwrContext* s)
        {
            return s == null ? AVERROR_DEMUXER_NOT_FOUND : 0;
        }

        public static int swr_convert(SwrContext* s, byte** @out, int out_count, byte** @in, int in_count)
        {
            return 0;
        }

        public static int sws_scale(SwsContext* c, byte** srcSlice, int* srcStride, int srcSliceY, int srcSliceH, byte** dst, int* dstStride)
        {
            return 0;
        }

        public static void sws_freeContext(SwsContext* swsContext)
        {
        }

        private static int BytesPerSample(AVSampleFormat format)
        {
            switch (format)
            {
                case AVSampleFormat.AV_SAMPLE_FMT_U8:
                case AVSampleFormat.AV_SAMPLE_FMT_U8P:
                    return 1;
                case AVSampleFormat.AV_SAMPLE_FMT_S16:
                case AVSampleFormat.AV_SAMPLE_FMT_S16P:
                    return 2;
                case AVSampleFormat.AV_SAMPLE_FMT_DBL:
                case AVSampleFormat.AV_SAMPLE_FMT_DBLP:
                    return 8;
                default:
                    return 4;
            }
        }
    }
}
