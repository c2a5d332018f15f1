/*
 * Video packet carrying a frame size and a byte buffer alongside the base timing fields. Reset
 * clears all of them and drops the buffer reference, and ToString gives the base object's text.
 */
using SmashPlayer.Src.Core.Base;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Video
{
    public class VideoPacket : Packet
    {
        public int width;
        public int height;
        public byte[] buffer;

        public override void Reset()
        {
            base.Reset();
            width = 0;
            height = 0;
            buffer = null;
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
#pragma warning restore 219
