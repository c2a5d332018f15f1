/*
 * Tracks the time range of packets accepted for the current group: the first start time, the end
 * of the latest packet, and whether decoding has finished. It acts as the packet receiver for a
 * data bus and reports each new end time through onEndPtsUpdate. A value of -1 means nothing has
 * been received yet.
 */
using System;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Base
{
    public class Database : IDatabase, IPacketReceive
    {
        private float m_StartPts = -1;

        private float m_ProcessPts = -1;

        private float m_EndPts = -1;

        public Action<float> onEndPtsUpdate { get; set; }

        public int groupID { get; set; }

        public float startPts
        {
            get { return m_StartPts; }
            private set { m_StartPts = value; }
        }

        public float processPts
        {
            get { return m_ProcessPts; }
            private set { m_ProcessPts = value; }
        }

        public float endPts
        {
            get { return m_EndPts; }
            private set { m_EndPts = value; }
        }

        /// <summary>
        /// Becomes true with the first accepted packet.
        /// </summary>
        public bool hasPts { get { return startPts >= 0; } }

        /// <summary>
        /// The end time counts as final only once decoding has finished or failed.
        /// </summary>
        public virtual bool hasEndPts { get { return decodingFinished && endPts >= 0; } }

        public bool decodingFinished { get; private set; }

        public virtual bool CanReceive()
        {
            return true;
        }

        public virtual bool OnReceive(Packet packet)
        {
            // Packets from another group are declined. WorkSites sets groupID to the decoder's
            // seekID on each seek, so packets from an earlier seek are not accepted.
            if (groupID != packet.groupID) return false;
            if (startPts < 0) startPts = packet.pts;
            // For example, a packet with pts 2.0 and duration 0.04 sets processPts and endPts to
            // 2.04, while startPts keeps the first packet's value.
            processPts = packet.pts + packet.duration;
            endPts = packet.pts + packet.duration;
            if (onEndPtsUpdate != null) onEndPtsUpdate(endPts);
            return true;
        }

        public virtual bool CanPlay(float playTimeS)
        {
            throw new NotImplementedException();
        }

        public virtual void Play(float playTimes)
        {
            throw new NotImplementedException();
        }

        public virtual void OnDecodingFinished()
        {
            decodingFinished = true;
        }

        public virtual void OnDecodingError()
        {
            // An error also marks decoding finished, so hasEndPts can become true after a failed
            // decode.
            decodingFinished = true;
        }

        public virtual void Reset()
        {
            // groupID is kept across Reset; only the time range and the finished flag return to
            // their initial state.
            processPts = endPts = startPts = -1;
            decodingFinished = false;
        }
    }
}
#pragma warning restore 219
