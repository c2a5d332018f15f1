/*
 * Callback contract for an FFmpeg run's start, progress, failure, success and finish.
 */
using UnityEngine;

namespace EltaTix.FFmpeg
{
    internal interface IFFmpegHandler
    {
        void OnStart();

        void OnProgress(string msg);

        void OnFailure(string msg);

        void OnSuccess(string msg);

        void OnFinish();
    }
}
