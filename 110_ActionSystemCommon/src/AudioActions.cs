/*
 * Facade that turns audio requests into parameters for three lazily created actions: clip playback
 * and volume fading on the owner, and fading of the global listener volume. Each play and volume
 * method writes all fields of its action's Param, then starts the action and returns the
 * ActionOperation it yields.
 */
using AgentSystemAction;
using UnityEngine;
using GarreLor;

namespace ActionSystemCommon
{
    internal class AudioActions : BaseAction, IAudioActions
    {
        protected PlayAudioAction _playAudio;
        protected AudioSetVolumeAction _setVolumeAction;
        protected AudioSetGlobalVolumeAction _setGlobalVolumeAction;

        protected PlayAudioAction m_PlayAudio
        {
            get
            {
                if(_playAudio == null)
                {
                    _playAudio = AgentSystemAction.Common.GetAction<PlayAudioAction>(Owner, true);
                }

                return _playAudio;
            }
        }

        protected AudioSetVolumeAction m_SetVolumeAction
        {
            get
            {
                if(_setVolumeAction == null)
                {
                    _setVolumeAction = AgentSystemAction.Common.GetAction<AudioSetVolumeAction>(Owner, true);
                }

                return _setVolumeAction;
            }
        }

        protected AudioSetGlobalVolumeAction m_SetGlobalVolumeAction
        {
            get
            {
                if(_setGlobalVolumeAction == null)
                {
                    // Fetched without Owner because it changes AudioListener.volume, which is
                    // shared by the whole scene.
                    _setGlobalVolumeAction = AgentSystemAction.Common.GetAction<AudioSetGlobalVolumeAction>(true);
                }

                return _setGlobalVolumeAction;
            }
        }



        public AudioActions(GameObject owner)
            : base(owner)
        {

        }

        public ActionOperation PlayAudio(string resId, bool isLoop)
        {
            // clip is cleared here, and resId is cleared in PlayAudioClip, because
            // PlayAudioAction.OnStart uses a non-empty resId before it looks at the clip.
            m_PlayAudio.GetParam<PlayAudioAction.Param>().resId = resId;
            m_PlayAudio.GetParam<PlayAudioAction.Param>().clip     = null;
            m_PlayAudio.GetParam<PlayAudioAction.Param>().isLoop   = isLoop;
            return m_PlayAudio.Play();
        }

        public ActionOperation PlayAudioClip(AudioClip audioClip, bool isLoop)
        {
            m_PlayAudio.GetParam<PlayAudioAction.Param>().resId = string.Empty;
            m_PlayAudio.GetParam<PlayAudioAction.Param>().clip     = audioClip;
            m_PlayAudio.GetParam<PlayAudioAction.Param>().isLoop   = isLoop;
            return m_PlayAudio.Play();
        }

        public void StopAudio()
        {
            m_PlayAudio.Stop();
        }

        /// <summary>
        /// A time of 0 or less applies the volume at once; a positive time fades linearly over that
        /// many seconds.
        /// </summary>
        public ActionOperation SetVolume(float volume, float time)
        {

            m_SetVolumeAction.GetParam<AudioSetVolumeAction.Param>().volume = volume;
            m_SetVolumeAction.GetParam<AudioSetVolumeAction.Param>().time = time;
            return m_SetVolumeAction.Play();

        }

        /// <summary>
        /// Same timing rules as SetVolume, applied to AudioListener.volume instead of the owner's
        /// AudioSource.
        /// </summary>
        public ActionOperation SetGlobalVolume(float volume, float time)
        {

            m_SetGlobalVolumeAction.GetParam<AudioSetGlobalVolumeAction.Param>().volume = volume;
            m_SetGlobalVolumeAction.GetParam<AudioSetGlobalVolumeAction.Param>().time = time;
            return m_SetGlobalVolumeAction.Play();
        }
    }
}
