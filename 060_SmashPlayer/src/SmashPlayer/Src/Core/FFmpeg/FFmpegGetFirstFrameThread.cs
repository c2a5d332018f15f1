/*
 * Worker that reads packets from the current stream position until the decoder turns one into a
 * non-null Packet, then stops. The finally block then frees the AVPacket and seeks the stream back
 * to 0. It also posts OnGetFirstFrame to the Unity thread with that packet, which stays null if
 * reading failed or the thread was stopped first.
 */
using ND3DPPTCommon;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Exceptions;
using System;
using UnityEngine;
using FFmpeg.AutoGen;

namespace SmashPlayer.Src.Core.FFmpeg
{
    internal class FFmpegGetFirstFrameThread : FFmpegDecodingThread
    {

        public FFmpegGetFirstFrameThread(string id, IDataBus dataBus, IDecoder decoder, int seekID, float seekFrameTimeMs)
            : base(id, dataBus, decoder, seekID, seekFrameTimeMs)
        {
        }

        protected override unsafe void Main()
        {
            // Returns before allocating anything, so no OnGetFirstFrame is posted for an
            // uninitialized decoder.
            if (!ffmpegDecoder.Initialized)
                return;

            Packet packet = null;
            AVPacket* avPacket = AllocateAvPacket();
            try
            {
                while (true)
                {
                    CheckExit();

                    var ret = ReadFrame(avPacket);

                    if (ret >= 0)
                    {
                        packet = DataDecoding(avPacket, seekFilter);
                        if (packet != null)
                            break;
                    }
                    else
                    {
                        // av_read_frame returns a negative code at end of stream as well as on
                        // error, so a stream with no decodable frame ends here.
                        throw new ApplicationException("Read frame error:" + ret);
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
                SeekFrame(0);
                Loom.PostToUnity(ffmpegDecoder.OnGetFirstFrame, packet, true);
            }
        }
    }
}
