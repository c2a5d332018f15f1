/*
 * Buffers received audio packets in arrival order and counts their samples against bufferLength,
 * so receiving stops once the buffer is full. Packets go to the AudioPacketProcessor as the play
 * time passes their pts. Reset empties the queue, the count and the processor together.
 */
using System;
using System.Collections.Generic;
using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// The received audio packets, up to bufferLength samples a channel; a packet is played (its samples handed
    /// to the processor) once the play time reaches it.
    /// </summary>
    public class AudioDatabase : Database
    {
        private readonly Queue<AudioPacket> packetQueue = new Queue<AudioPacket>();
        private readonly AudioPacketProcessor packetProcessor;
        private readonly int bufferLength;
        /// <summary>
        /// Sum of lengthSamples over the queued packets, kept in step by OnReceive, Play and Reset.
        /// </summary>
        private int queuedSamples;

        public AudioDatabase(AudioPacketProcessor packetProcessor, int bufferLength)
        {
            if (packetProcessor == null) throw new ArgumentNullException("packetProcessor");
            this.packetProcessor = packetProcessor;
            this.bufferLength = bufferLength;
        }

        public override bool hasEndPts
        {
            get { return packetQueue.Count == 0 && decodingFinished; }
        }

        public override bool CanReceive()
        {
            // Checked before a packet is added, so the count can overshoot: with bufferLength 4096
            // and 4000 queued, a 1024-sample packet is still taken, giving 5024.
            return queuedSamples < bufferLength;
        }

        public override bool OnReceive(Packet packet)
        {
            AudioPacket audioPacket = packet as AudioPacket;
            if (audioPacket == null) throw new ArgumentException("packet is not audio packet");
            // A packet of an older seek is dropped.
            if (base.OnReceive(packet))
            {
                packetQueue.Enqueue(audioPacket);
                queuedSamples += audioPacket.lengthSamples;
            }
            // True is returned whether the packet was queued or dropped.
            return true;
        }

        public override bool CanPlay(float playTime)
        {
            return hasPts && packetQueue.Count > 0 && packetQueue.Peek().pts <= playTime;
        }

        public override void Play(float playTime)
        {
            // Stops at the first packet later than playTime, in arrival order: with pts 1.0, 1.1,
            // 1.2 and playTime 1.15, two packets are handed over.
            while (packetQueue.Count > 0 && packetQueue.Peek().pts <= playTime)
            {
                AudioPacket audioPacket = packetQueue.Dequeue();
                queuedSamples -= audioPacket.lengthSamples;
                packetProcessor.OnPlayed(audioPacket);
            }
        }

        public override void Reset()
        {
            packetQueue.Clear();
            queuedSamples = 0;
            packetProcessor.Reset();
            base.Reset();
        }
    }
}
