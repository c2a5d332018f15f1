namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// A decoder job on its own thread: started by Run, ended by Stop.
    /// </summary>
    public interface IDecoderTask
    {
        void Run();
        bool IsRunning();
        void Stop();
    }
}
