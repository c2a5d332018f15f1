namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Carries decoded packets from the decoding thread to the main thread, where OnUpdate hands them on.
    /// </summary>
    public interface IDataBus
    {
        bool SuspendDecoding();
        void OnDecodingPacket(Packet packet);
        void OnUpdate();
        void Reset();
    }
}
