/*
 * Worker that sits idle until a seek request arrives. It then reads packets until one decodes with
 * a positive result, posts OnSeekComplete to the Unity thread with the seek time and goes idle
 * again. Decoded data is tagged with the seek's round ID and a per-seek packet sequence number
 * that restarts at 0. For a seek to 2000 ms, the stream is moved to 2000000, seekTimeS becomes
 * 2.0, and the first accepted packet is sent as sequence 0.
 */
using ND3DPPTCommon;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using System;
using UnityEngine;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core.FFmpeg
{
    internal class FFmpegSeekDecodingThread : FFmpegDecodingThread
    {

        public FFmpegSeekDecodingThread(string id, IDataBus dataBus, IDecoder decoder,int seekID,float seekFrameTimeMs)
            : base(id, dataBus, decoder,seekID,seekFrameTimeMs)
        {
        }

        protected override unsafe void Main()
        {
            if (!ffmpegDecoder.Initialized)
                return;

            AVPacket* avPacket = AllocateAvPacket();
            try
            {
                int seekID = initSeekID;
                int packetSeqID = 0;

                // True means idle; it stays true until SeekFrame consumes a request, which on the
                // first pass is the one queued by the constructor.
                bool ret = true;//true : skipFrame;

                while (true)
                {
                    CheckExit();

                    int decodeRoundID = 0;
                    if (SeekFrame(seekFilter,out decodeRoundID))
                    {
                        seekID = decodeRoundID;
                        packetSeqID = 0;
                        ret = false;//seek
                    }


                    if (ret)
                    {
                        // Polls for the next seek every 0.005 s instead of spinning.
                        Loom.WaitForSeconds(0.005f);
                    }
                    else
                    {
                        var ret1 = ReadFrame(avPacket);

                        if (ret1 >= 0)
                        {
                            var nPts = DataDecoding(avPacket, seekFilter,seekID,packetSeqID);
                            
                            if (nPts > 0)
                            {
                                packetSeqID++;
                                ret = true;
                                NofityThatSeekComplete();
                            }
                        }
                        else
                        {
                            // A failed read, end of stream included, also ends the seek, so a
                            // target past the last frame still gets its completion callback.
                            ret = true;
                            NofityThatSeekComplete();
                        }
                    }
                }
            }
            catch (NormalExitException normalExit)
            {
                Loom.PostToUnity(() => Debug.Log("DecodeMediaThread Exit:" + normalExit));
            }
            catch (System.Threading.ThreadInterruptedException interruptedException)
            {
                Loom.PostToUnity(() => Debug.Log(GetType().ToString() + " Interrupt:" + interruptedException.Message + interruptedException.StackTrace));
            }
            catch (Exception ex)
            {
                Loom.PostToUnity(() => Debug.LogError("DecodeMediaThread Error:" + ex + "," + ex.StackTrace));
            }
            finally
            {
                ReleseAvPacket(avPacket);
            }
        }

        private void NofityThatSeekComplete()
        {
            Loom.PostToUnity(ffmpegDecoder.OnSeekComplete, (float)seekFilter.seekTimeS, true);
        }
    }
}
