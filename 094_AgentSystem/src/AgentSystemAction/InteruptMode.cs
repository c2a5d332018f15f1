/*
 * Enumerates three interrupt modes: StopPrev, NoInterupt and DirectPlay.
 */
namespace AgentSystemAction
{
    public enum InteruptMode
    {
        StopPrev,
        NoInterupt,
        DirectPlay,
    }
}
