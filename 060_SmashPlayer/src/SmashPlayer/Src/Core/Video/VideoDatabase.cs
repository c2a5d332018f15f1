/*
 * Holds decoded video frames until their time comes. Frames are received one at a time and played
 * in order once their pts is reached. The dispatcher is told when a frame is received, played or
 * removed. An end is reported only when the queue is empty and decoding has finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Video
{
    //视频数据。
    public class VideoDatabase : Database
    {
        public override bool hasEndPts
        {
            get
            {
                return packetQueue.Count == 0 && decodingFinished;
            }
        }
        private Queue<VideoPacket> packetQueue = new Queue<VideoPacket>();
        private IVideoPacketEventDispatcher packetEventDispather;
        public VideoDatabase(IVideoPacketEventDispatcher packetEventDispather)
        {
            if (packetEventDispather == null) throw new ArgumentNullException("packetEventDispather");
            this.packetEventDispather = packetEventDispather;
        }
        /// <summary>
        /// Playable when the oldest frame's pts is at or before playTime. For example, pts 1.20
        /// plays at 1.25 but not at 1.15.
        /// </summary>
        public override bool CanPlay(float playTime)
        {
            if (packetQueue.Count == 0) return false;
            if (!hasPts) return false;

            var videoPacket = packetQueue.Peek();

            if (videoPacket.pts > playTime) return false;

            return true;
        }


        public override void Play(float playTime)
        {
            if (packetQueue.Count > 0)
            {
                // Every due frame is dequeued and passed to OnPlayed in turn, so after a stall the
                // latest due frame is the one last shown.
                while (packetQueue.Count > 0)
                {
                    var videoPacket = packetQueue.Peek();
                    if (videoPacket.pts <= playTime)
                    {
                        packetQueue.Dequeue();
                        packetEventDispather.OnPlayed(videoPacket);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Room for only one frame at a time.
        /// </summary>
        public override bool CanReceive()
        {
            return packetQueue.Count < 1;
        }

        public override bool OnReceive(Packet packet)
        {
            VideoPacket videoPacket = packet as VideoPacket;
            if (videoPacket == null) throw new ArgumentException("packet is not video packet");
            bool result = base.OnReceive(packet);
            // A packet the base class rejects is reported as removed, yet the method still returns
            // true.
            if (!result)
            {
                packetEventDispather.OnRemoved(videoPacket);
                return true;
            }
            packetQueue.Enqueue(videoPacket);
            packetEventDispather.OnReceived(videoPacket);

            return true;
        }

        public override void Reset()
        {
            packetQueue.Clear();
            base.Reset();
        }
    }
}
