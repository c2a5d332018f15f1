/*
 * Describes turning a resource file into a video BaseInstance; the optional callback receives the
 * produced instance once conversion completes.
 */
using System;
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    public struct ConvertVideoParam
    {
        public string resFile;
        public string resPath;
        public bool isDefaultSize;
    }

    public interface IVideoConverter
    {
        void ConvertToVideo(ConvertVideoParam param,Action<BaseInstance> callback = null);
    }
}
