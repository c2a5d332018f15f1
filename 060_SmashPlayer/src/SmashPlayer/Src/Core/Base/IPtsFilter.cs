namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Tells which decoded frames to drop (true), by their time and duration in seconds.
    /// </summary>
    public interface IPtsFilter
    {
        bool Filter(double pts, double duration);
    }
}
