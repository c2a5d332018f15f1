/*
 * Plain data classes that JsonUtility fills from the effect config: tap and slide frame sets, each
 * a folder plus its frame file names.
 */
using System;
using UnityEngine;

namespace GestureFX
{
    [Serializable]
    public class FXConfig
    {
        public SequenceFrameInfo[] tapGif;
        public SequenceFrameInfo[] slideGif;
    }

    [Serializable]
    public class SequenceFrameInfo
    {
        public string folderName;
        public string[] iconPath;
    }
}
