using SmashPlayer.Src.Core.Base;

namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Decoded audio: interleaved float samples, lengthSamples a channel.
    /// </summary>
    public class AudioPacket : Packet
    {
        public float[] samplingData;
        public int lengthSamples;
        public int channels;

        public override void Reset()
        {
            base.Reset();
            samplingData = null;
            lengthSamples = 0;
            channels = 0;
        }
    }
}
