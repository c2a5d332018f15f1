/*
 * Describes turning a resource file into an audio BaseInstance, with an optional callback that
 * receives the produced instance.
 */
using System;
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    public struct ConvertAudioParam
    {
        public string resFile;
        public string resPath;
        public string title;
    }

    public interface IAudioConverter
    {
        void ConvertToAudio(ConvertAudioParam param,Action<BaseInstance> callback = null);
    }
}
