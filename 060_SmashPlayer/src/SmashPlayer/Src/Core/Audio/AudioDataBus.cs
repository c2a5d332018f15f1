/*
 * Gates a data bus to audio. Packets that reach decoding must be AudioPacket. Decoding reports
 * itself suspended whenever the packet queue given to the constructor holds at least one packet.
 */
using System;
using System.Collections.Generic;
using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Carries audio packets only; decoding waits while a packet is still queued.
    /// </summary>
    public class AudioDataBus : DataBus
    {
        private IAudioDataBusEventDispather eventDispather;

        public AudioDataBus(IPacketReceive packetReceiver, Queue<Packet> packetQueue, IAudioDataBusEventDispather eventDispather)
            : base(packetReceiver, packetQueue)
        {
            this.eventDispather = eventDispather;
        }

        public override void OnDecodingPacket(Packet packet)
        {
            // Any other packet type throws before the base class sees it.
            if (!(packet is AudioPacket))
            {
                throw new ArgumentException("Packet is Not AudioPacket");
            }
            base.OnDecodingPacket(packet);
        }

        public override bool SuspendDecoding()
        {
            return packetQueue.Count >= 1;
        }
    }
}
