using System;
using ND3DPPTCommon;
using FFmpeg.AutoGen;
using SmashPlayer.Src.Core.Audio;
using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.FFmpeg
{
    public partial class FFmpegAudioDecoder
    {
        /// <summary>
        /// Opens the audio stream, records its channels and sample rate, and sets up the conversion of its
        /// samples to packed float.
        /// </summary>
        unsafe public override void Load(string filePath)
        {
            base.Load(filePath);
            OpenStream();
            AudioInfo audioInfo = mediaInfo as AudioInfo;
            audioInfo.channels = codecContext->channels;
            audioInfo.sampleRate = codecContext->sample_rate;
            convertContext = FFmpegUtil.SetupAudioContext(codecContext);
            if (convertContext == null)
            {
                throw new ApplicationException(mediaType + ":SetupAudioContext Failed");
            }
        }

        /// <summary>
        /// Frees the resampler and drops the held packet before the base closes the codec and input.
        /// </summary>
        unsafe public override void UnLoad()
        {
            if (convertContext != null)
            {
                SwrContext* converter = convertContext;
                ffmpeg.swr_free(&converter);
                convertContext = null;
            }
            waitToSendPacket = null;
            base.UnLoad();
        }

        /// <summary>
        /// Streaming path. A decoded frame becomes a packet of float samples that is held until the next one
        /// comes (OnDecodeCompleted sends the last); returns the number of packets handed to the data bus. A held
        /// packet of an older seek group is dropped.
        /// </summary>
        unsafe public override int OnDecode(AVPacket* packet, IPtsFilter filter, IDataBus dataBus, int packetGroupID, int packetSeqBaseID)
        {
            int frameDecoded = 0;

            var result = ffmpeg.avcodec_decode_audio4(codecContext, decodedFrame, &frameDecoded, packet);
            if (result < 0)
            {
                Loom.PostToUnity(() =>
                {
                    UnityEngine.Debug.LogWarning("Error while decoding audio frame");
                });
                return 0;
            }
            if (frameDecoded != 1) return 0;

            int channels = codecContext->channels;
            int nb_samples = decodedFrame->nb_samples;
            var frameDuration = (double)nb_samples / codecContext->sample_rate;
            var pts = FFmpegUtil.GetPts(packet, decodedFrame, stream->time_base);
            if (filter.Filter(pts, frameDuration))
            {
                return 0;
            }

            AudioPacket audioPacket = CreatePacket((float)pts, (float)frameDuration, channels, nb_samples, codecContext->sample_fmt, decodedFrame->extended_data);
            audioPacket.groupID = packetGroupID;
            audioPacket.id = packetSeqBaseID;

            int sent = 0;
            if (waitToSendPacket != null && waitToSendPacket.groupID == packetGroupID)
            {
                dataBus.OnDecodingPacket(waitToSendPacket);
                sent = 1;
            }
            waitToSendPacket = audioPacket;
            return sent;
        }
    }
}
