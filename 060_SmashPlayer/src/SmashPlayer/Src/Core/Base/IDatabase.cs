using System;

namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// The received packets of a stream and the times they cover (in seconds).
    /// </summary>
    public interface IDatabase
    {
        Action<float> onEndPtsUpdate { get; set; }
        int groupID { get; set; }
        float startPts { get; }
        float processPts { get; }
        float endPts { get; }
        bool hasPts { get; }
        bool hasEndPts { get; }
        bool decodingFinished { get; }
        bool CanPlay(float playTimeS);
        void Play(float playTimeS);
        void Reset();
    }
}
