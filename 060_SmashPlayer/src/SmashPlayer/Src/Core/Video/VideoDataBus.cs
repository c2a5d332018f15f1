/*
 * Video data bus that accepts only VideoPacket objects and throws ArgumentException for anything
 * else. Decoding is held back whenever one packet is queued, so the decoding thread stays at most
 * one frame ahead.
 */
using System;
using System.Collections.Generic;
using SmashPlayer.Src.Core.Base;
using SmashPlayer.Src.Core.Task;

namespace SmashPlayer.Src.Core.Video
{
    public class VideoDataBus : DataBus
    {
        private IVideoDataBusEventDispather eventDispather;

        public VideoDataBus(IPacketReceive packetReceiver, Queue<Packet> packetQueue,IVideoDataBusEventDispather eventDispather)
            : base(packetReceiver,packetQueue)
        {
            this.eventDispather = eventDispather;
        }
        public override void OnDecodingPacket(Packet packet)
        {
            VideoPacket videoPacket = packet as VideoPacket;
            if (videoPacket == null)
            {
                throw new ArgumentException("Packet is Not VideoPacket");
            }
            base.OnDecodingPacket(videoPacket);
        }

        /// <summary>
        /// SyncPlaying polls this, so a queue count of 1 stalls the decoder until the queue drains.
        /// </summary>
        public override bool SuspendDecoding()
        {
            return packetQueue.Count >= 1;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }
    }
}
