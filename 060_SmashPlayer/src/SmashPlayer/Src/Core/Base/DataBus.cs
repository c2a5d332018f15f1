/*
 * Buffers decoded packets between the decoder and a packet receiver. Decoder-side callbacks
 * enqueue packets under a lock, and SendPackets, run from OnUpdate, hands them over in order until
 * the receiver declines one. Decode completion and errors are passed to the receiver, and Reset
 * empties the queue and resets the receiver. Most members are virtual so subclasses can change the
 * behaviour.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class DataBus : IDataBus, IDecoderEventDispather
    {
        protected Queue<Packet> packetQueue;
        private IPacketReceive packetReceiver;

        public DataBus(IPacketReceive packetReceiver, Queue<Packet> packetQueue)
        {
            if (packetReceiver == null) throw new ArgumentNullException("packetReceiver");
            if(packetQueue == null) throw new ArgumentNullException("packetQueue");
            this.packetReceiver = packetReceiver;
            this.packetQueue = packetQueue;
        }

        /// <summary>
        /// The base implementation never asks decoding to pause.
        /// </summary>
        public virtual bool SuspendDecoding()
        {
            return false;
        }

        public virtual void OnDecodingPacket(Packet packet)
        {
            lock (packetQueue)
            {
                // The duplicate check is by reference and scans the whole queue.
                if (packetQueue.Contains(packet)) throw new ArgumentException("packet already exists in the queue!");
                packetQueue.Enqueue(packet);
            }
        }

        public virtual void OnLoadFinished(Exception exceptionLoading)
        {
        }

        public virtual void OnDecodeFinished()
        {
            packetReceiver.OnDecodingFinished();
        }

        public virtual void OnDecodingError(int errorCode)
        {
            // Only the fact of the error reaches the receiver; errorCode is not passed on.
            packetReceiver.OnDecodingError();
        }

        public virtual void OnUpdate()
        {
            SendPackets();
        }

        public virtual void Reset()
        {
            lock (packetQueue)
            {
                // The queue is cleared under the same lock the decoder side uses, so no enqueue
                // interleaves with the clear.
                packetQueue.Clear();
            }
            packetReceiver.Reset();
        }

        public void SendPackets()
        {
            // This unlocked check avoids taking the lock when the queue is empty. A packet added
            // concurrently is sent on the next call.
            if(packetQueue.Count == 0) return;
            lock (packetQueue)
            {
                while (packetQueue.Count > 0)
                {
                    // Peek before Dequeue keeps a declined packet at the head, so order is
                    // preserved and it is retried on the next update.
                    Packet packet = packetQueue.Peek();
                    if (packetReceiver.CanReceive())
                    {
                        if (packetReceiver.OnReceive(packet))
                        {
                            packetQueue.Dequeue();
                        }
                        else
                        {
                            // The first declined packet stops the loop, so no later packet
                            // overtakes it.
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        public virtual void OnSeekComplete(float timeS)
        {
        }
    }
}
#pragma warning restore 219
