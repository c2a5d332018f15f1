/*
 * Shared base for the FFmpeg worker threads. It owns the FFmpegDecoder and the data bus, plus a
 * pending-seek slot that callers on another thread fill through Seek and the worker drains through
 * SeekFrame. A subclass loop reuses one AVPacket from AllocateAvPacket, refills it with ReadFrame
 * and hands it to DataDecoding, which forwards it to the decoder only when CanDecode accepts it.
 * CheckExit turns a stop request into a NormalExitException so the subclass loop unwinds into its
 * catch blocks.
 */
using ND3DPPTCommon;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core.FFmpeg
{
    internal partial class FFmpegDecodingThread : BaseThread
	{
		protected IDataBus dataBus;

        protected FFmpegDecoder ffmpegDecoder;

        private int seekID;

        protected int initSeekID;

        protected SeekFilter seekFilter = new SeekFilter();

        /// <summary>
        /// Guards seekFrameFlag, seekFrameTimeMs and seekID, which are written by Seek and read by
        /// SeekFrame on the worker.
        /// </summary>
        private object seekFrameLock = new object();
        private bool seekFrameFlag = false;
        private float seekFrameTimeMs = 0f;

	    public FFmpegDecodingThread(string id, IDataBus dataBus, IDecoder decoder,int seekID, float seekFrameTimeMs)
	        : base(id)
	    {
	        ffmpegDecoder = decoder as FFmpegDecoder;
            if (ffmpegDecoder == null)
            {
                throw new ArgumentNullException("ffmpegDecoder");
            }

            this.dataBus = dataBus;
	        initSeekID = seekID;
	        // Queues the starting seek; a negative time, such as the -1 default in DecodingTask,
	        // queues nothing.
	        Seek(seekID, seekFrameTimeMs);
	    }

        public void Seek(int seekID,float seekMs)
        {
            if (seekMs < 0)
                return;

            lock (seekFrameLock)
            {
                seekFrameFlag = true;
                seekFrameTimeMs = seekMs;
                this.seekID = seekID;
            }
        }

	    protected override bool CheckExit()
	    {
            var isExit = base.CheckExit();
            if(isExit)
            {
                // Throwing instead of returning lets a caller deep in the read loop leave it in
                // one step; the return is reached only when no exit is pending.
                throw new NormalExitException("Exit");
            }
            return isExit;
	    }

        protected bool SeekFrame(out int seekID,out double timeS)
        {
            timeS = 0;
            seekID = 0;
            if (seekFrameFlag == false)
                return false;

            long seekTarget = 0;
            lock (seekFrameLock)
            {
                seekFrameFlag = false;
                // The cast applies before the multiply, so fractional milliseconds are dropped:
                // 1500.7 ms gives a target of 1500000, while timeS is 1.5007.
                seekTarget = (long)seekFrameTimeMs * 1000;
                timeS = seekFrameTimeMs / 1000;
                seekID = this.seekID;
            }
            var t1 = SeekFrame(seekTarget);

            return t1;
        }

        protected unsafe bool SeekFrame(long seekTarget)
        {
            return FFmpegUtil.SeekFrame(ffmpegDecoder.formatContext,ffmpegDecoder.codecContext, seekTarget);
        }

        protected unsafe AVPacket* AllocateAvPacket()
        {
            AVPacket* avPacket = null;
            avPacket = (AVPacket*)Marshal.AllocCoTaskMem(sizeof(AVPacket));
            ffmpeg.av_init_packet(avPacket);
            return avPacket;
        }

        protected bool SeekFrame(SeekFilter seekFilter,out int decodeRoundID)
        {
            double timeS = 0;
            if (!SeekFrame(out decodeRoundID,out timeS))
                return false;

            seekFilter.seekTimeS = timeS;

            return true;
        }

        protected unsafe int ReadFrame(AVPacket* avPacket)
        {
            // Frees whatever the previous read left in the reused packet before av_read_frame
            // fills it again.
            ffmpeg.av_free_packet(avPacket);

            var ret = ffmpeg.av_read_frame(ffmpegDecoder.formatContext, avPacket);
            return ret;
        }

        protected unsafe int DataDecoding(AVPacket* avPacket, SeekFilter seekFilter, int seekID,int packetSeqID)
        {
            if (ffmpegDecoder.CanDecode(avPacket))
            {
                var nPts = ffmpegDecoder.OnDecode(avPacket, seekFilter, dataBus,seekID,packetSeqID);
                return nPts;
            }

            return 0;
        }

        protected unsafe Packet DataDecoding(AVPacket* avPacket, SeekFilter seekFilter)
        {
            if (ffmpegDecoder.CanDecode(avPacket))
            {
                var packet = ffmpegDecoder.OnDecode(avPacket, seekFilter);
                return packet;
            }

            return null;
        }
    }
}
