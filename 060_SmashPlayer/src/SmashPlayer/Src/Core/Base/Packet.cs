/*
 * Decoded unit with an id, a seek group, a start time and a length. Reset sets both ids to -1 and
 * both times to 0.
 */
namespace SmashPlayer.Src.Core.Base
{
    public class Packet
    {
        public int id;

        public int groupID;

        public float duration;

        public float pts;

        public virtual void Reset()
        {
            duration = 0;
            pts = 0;
            groupID = -1;
            id = -1;
        }
    }
}
