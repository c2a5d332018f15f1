/*
 * Implements a role's audio operations by driving two reusable actions fetched from the agent
 * action system: one plays audio and one fades volume. Each call writes its arguments into the
 * action's Param object and then plays the action, so the parameters must be set before Play. The
 * ActionOperation that Play returns is passed back to the caller. Parameters stay on the action
 * between calls.
 */
using UnityEngine;
using AgentSystem;
using GarreLor;
using AgentSystemAction;

namespace AgentSystemExtension
{
    interface IAudioActions
    {
        ActionOperation PlayAudio(string resId, bool isLoop);

        ActionOperation PlayAudioClip(AudioClip clip, bool isLoop);

        void StopAudio();

        /// <summary>
        /// 渐变改变播放音量
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="time">渐变时长</param>
        ActionOperation SetVolume(float volume, float time);

        /// <summary>
        /// 设置全局通道音量用于设置音效和环境音  web平台 控制所有Audio的音量，
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        ActionOperation SetGlobalVolume(float volume, float time);
    }

    class RoleAudioActions : BaseAction, IAudioActions
    {
        PlayRoleAudioAction _playAudio;
        AudioSetVolumeAction _audioVolume;

        PlayRoleAudioAction m_PlayAudio
        {
            get
            {
                if (_playAudio == null)
                {
                    // Fetched once for Owner and cached, so play and stop always address the same
                    // action instance.
                    _playAudio = AgentSystemAction.Common.GetAction<PlayRoleAudioAction>(Owner, true);
                }
                return _playAudio;
            }
        }

        AudioSetVolumeAction m_AudioVolume
        {
            get
            {
                if (_audioVolume == null)
                {
                    _audioVolume = AgentSystemAction.Common.GetAction<AudioSetVolumeAction>(Owner, true);
                }
                return _audioVolume;
            }
        }

        public RoleAudioActions(GameObject owner) : base(owner)
        {

        }

        public ActionOperation PlayAudio(string resId, bool isLoop)
        {
            // A clip from an earlier PlayAudioClip is left in place; OnStart ignores it because a
            // non-empty resource id wins.
            m_PlayAudio.GetParam<PlayRoleAudioAction.Param>().resId = resId;
            m_PlayAudio.GetParam<PlayRoleAudioAction.Param>().isLoop = isLoop;
            return m_PlayAudio.Play();
        }

        public ActionOperation PlayAudioClip(AudioClip clip, bool isLoop)
        {
            // The resource id from an earlier PlayAudio is cleared, since it would take precedence
            // over this clip in OnStart.
            m_PlayAudio.GetParam<PlayRoleAudioAction.Param>().resId = null;
            m_PlayAudio.GetParam<PlayRoleAudioAction.Param>().clip = clip;
            m_PlayAudio.GetParam<PlayRoleAudioAction.Param>().isLoop = isLoop;
            return m_PlayAudio.Play();
        }

        public void StopAudio()
        {
            // Stops the same playback action that PlayAudio and PlayAudioClip started.
            m_PlayAudio.Stop();
        }

        public ActionOperation SetVolume(float volume, float time)
        {
            // Both fields are overwritten on every call, so a fade time from an earlier call never
            // carries over.
            m_AudioVolume.GetParam<AudioSetVolumeAction.Param>().volume = volume;
            m_AudioVolume.GetParam<AudioSetVolumeAction.Param>().time = time;
            return m_AudioVolume.Play();
        }

        public ActionOperation SetGlobalVolume(float volume, float time)
        {
            return null;
        }
    }
}
