/*
 * Numeric tags 0, 1 and 2 for no channel, a control channel and an agent channel.
 */
namespace AgentSystem
{
    public enum ChannelType
    {
        CHTYPE_NONE = 0,
        CHTYPE_CONTROL = 1,
        CHTYPE_AGENT = 2,
    }
}
