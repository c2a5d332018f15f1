namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Told when the decoding of a stream has ended or failed.
    /// </summary>
    public interface IDecoderEventDispather
    {
        void OnDecodeFinished();
        void OnDecodingError(int errorCode);
    }
}
