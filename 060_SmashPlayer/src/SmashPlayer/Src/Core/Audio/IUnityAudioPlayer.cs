namespace SmashPlayer.Src.Core.Audio
{
    /// <summary>
    /// Makes the streamed clip that audio is played through.
    /// </summary>
    public interface IUnityAudioPlayer
    {
        void Init(int bufferLength, int channels, int sampleRate);
    }
}
