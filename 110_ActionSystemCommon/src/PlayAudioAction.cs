/*
 * Plays an AudioClip on the owner's AudioSource as an asynchronous action, taking the clip
 * directly or loading it by resId through ResFactory. _isLoading holds OnUpdate back until
 * playback has really started, and OnUpdate then ends the action when the source stops playing.
 */
using AgentSystemAction;
using UnityEngine;
using GarreLor;

namespace ActionSystemCommon
{

    internal class PlayAudioAction : GOAsyncActionBase
    {
        private AudioSource m_Audio;

        protected bool _lastPlayState = false;

        protected bool _isLoading = false;

        public PlayAudioAction(GameObject owner)
            : base(owner)
        {
            if (m_Audio == null)
            {
                m_Audio = owner.GetComponentInChildren<AudioSource>();
                if (m_Audio == null)
                {
                    m_Audio = owner.AddComponent<AudioSource>();
                }
            }
        }

        public class Param : ParamBase
        {
            public string resId;
            public AudioClip clip;
            public bool isLoop;
        }

        private Param m_Param { get { return GetParam<Param>(); } }

        protected override void OnStart()
        {
            base.OnStart();

            // Set before any play so OnUpdate cannot see an idle source and stop the action while
            // a load is pending. If neither resId nor clip is set, or a load returns no clip,
            // nothing plays and the flag stays set, so the action keeps running.
            _isLoading = true;
            if (!string.IsNullOrEmpty(m_Param.resId))
            {
                PlayAudio(m_Param.resId, m_Param.isLoop);
            }
            else if (m_Param.clip != null)
            {
                PlayAudioClip(m_Param.clip, m_Param.isLoop);
            }
        }

        private void PlayAudioClip(AudioClip clip, bool isLoop)
        {
            // Plays only while the action is running, so a clip loaded after the action stopped is
            // dropped.
            if (Status == ActionStatus.Running)
            {
                m_Audio.clip = clip;
                m_Audio.loop = isLoop;
                m_Audio.playOnAwake = false;
                m_Audio.Play();
                _lastPlayState = true;
                _isLoading = false;
            }
        }

        private void PlayAudio(string resId, bool isLoop)
        {
            ResFactory.Instance.GetAssetFile(resId, x =>
            {
                // Loads the clip from the local path that GetAssetFile reports.
                ResFactory.Instance.LoadResByPath(LoaderResType.AudioClip, x.LocalPath, baseData =>
                {
                    AudioClip clip = baseData.Get() as AudioClip;
                    if (clip == null)
                    {
                        Debug.LogWarning("return Audio Source is unvalird: res:" + resId);
                        return;
                    }

                    PlayAudioClip(clip, isLoop);
                }, null, false);
            }, null, false, "SOURCE_FILE");
        }


        protected internal override void OnUpdate(float DeltaTime)
        {
            base.OnUpdate(DeltaTime);

            // A looping source keeps isPlaying true, so only non-looping playback ends the action
            // by itself.
            if (m_Audio != null && _lastPlayState && !_isLoading)
            {
                if (!m_Audio.isPlaying)
                {
                    _lastPlayState = false;
                    Status = ActionStatus.Stop;
                }
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (m_Audio != null && m_Audio.isPlaying)
            {
                m_Audio.Stop();
            }

        }
    }
}
