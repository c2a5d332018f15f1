/*
 * Read-only view of an AudioInfo. Every property reads the wrapped instance on each access, so
 * later changes to that instance show through, and callers cannot change the values through this
 * type.
 */
using System;

#pragma warning disable 219
namespace SmashPlayer.Src.Core.Audio
{
    public class MediaAudioInfo
    {
        private AudioInfo _audioInfo;

        public MediaAudioInfo(AudioInfo audioInfo)
        {
            // Rejecting null here lets every getter use the field without a check.
            if (audioInfo == null) throw new ArgumentNullException("audioInfo");
            _audioInfo = audioInfo;
        }

        public string filePath
        {
            get { return _audioInfo.filePath; }
        }

        public bool hasDuration
        {
            get { return _audioInfo.hasDuration; }
        }

        public float durationS
        {
            get { return _audioInfo.durationS; }
        }

        public int channels
        {
            get { return _audioInfo.channels; }
        }

        public int sampleRate
        {
            get { return _audioInfo.sampleRate; }
        }
    }
}
#pragma warning restore 219
