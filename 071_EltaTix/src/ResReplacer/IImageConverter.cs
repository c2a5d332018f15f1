/*
 * Describes turning a resource file into an image BaseInstance; the optional callback receives the
 * produced instance once conversion completes.
 */
using System;
using PriviZo.DataProvider.BaseData;
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public struct ConvertImageParam
    {
        public string resFile;

        public string resPath;

        public bool isDefaultSize;
    }

    public interface IImageConverter
    {
        void ConvertToImage(ConvertImageParam param,Action<BaseInstance> callback = null);
    }
}
