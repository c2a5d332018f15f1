using System;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core.FFmpeg
{
    public partial class FFmpegDecoder
    {
        /// <summary>
        /// Opens the input's best stream of this decoder's media type with its decoder, allocates the frame it
        /// decodes into and records the stream's duration (the input's where the stream has none). Throws when the
        /// input has no such stream or its decoder does not open.
        /// </summary>
        unsafe protected void OpenStream()
        {
            AVCodec* codec = null;
            streamIndex = ffmpeg.av_find_best_stream(formatContext, mediaType, -1, -1, &codec, 0);
            if (streamIndex < 0)
            {
                throw new ApplicationException(mediaType + ":FindStream Failed");
            }
            stream = formatContext->streams[streamIndex];
            codecContext = ffmpeg.avcodec_alloc_context3(codec);
            if (ffmpeg.avcodec_parameters_to_context(codecContext, stream->codecpar) < 0 || ffmpeg.avcodec_open2(codecContext, codec, null) < 0)
            {
                throw new ApplicationException(mediaType + ":OpenCodec Failed");
            }
            decodedFrame = ffmpeg.av_frame_alloc();

            // AV_NOPTS_VALUE where a duration is unknown; the input's is in microseconds.
            const long noPts = long.MinValue;
            mediaInfo.hasDuration = stream->duration != noPts || formatContext->duration != noPts;
            if (stream->duration != noPts)
                mediaInfo.durationS = (float)(stream->duration * FFmpegUtil.av_q2d(stream->time_base));
            else if (formatContext->duration != noPts)
                mediaInfo.durationS = formatContext->duration / 1000000f;
        }
    }
}
