namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// A player of one stream of a media file (over its work sites and its Unity output).
    /// </summary>
    public interface IMediaPlayer
    {
    }
}
