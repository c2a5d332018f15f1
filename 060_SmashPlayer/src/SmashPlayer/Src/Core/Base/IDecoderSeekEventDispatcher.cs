namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Told when a seek has reached its time.
    /// </summary>
    public interface IDecoderSeekEventDispatcher
    {
        void OnSeekComplete(float seekTimeS);
    }
}
