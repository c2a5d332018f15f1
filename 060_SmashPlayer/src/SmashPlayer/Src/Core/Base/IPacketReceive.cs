namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Takes the packets a data bus sends on, while it can.
    /// </summary>
    public interface IPacketReceive
    {
        bool CanReceive();
        bool OnReceive(Packet packet);
        void OnDecodingFinished();
        void OnDecodingError();
        void Reset();
    }
}
