using System;

namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Told the end of a load; initID names the newest load, whose result alone counts.
    /// </summary>
    public interface IDecoderInitEventDispatcher
    {
        int initID { get; }
        void OnInitSuccess();
        void OnInitFailure(Exception exceptionFailure);
    }
}
