using System;

namespace SmashPlayer.Src.Core.Base
{
    /// <summary>
    /// Told the end of a load and of a seek of the work sites.
    /// </summary>
    public interface IWorkSitesEventDispatcher
    {
        void OnInitSuccess();
        void OnInitFailure(Exception exceptionFailure);
        void OnSeekComplete(float seekTimeS);
    }
}
