/*
 * An asynchronous action that plays one audio clip on the owner's AudioSource and stops itself
 * when playback ends. The clip is either given directly or loaded by resource id. OnStart picks
 * the source from the shared Param and prefers a non-empty resource id over a clip; loading by id
 * is asynchronous, so playback may begin several frames later. OnUpdate watches the AudioSource
 * and moves the action to Stop once a started clip is no longer playing, and OnStop halts the
 * source.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using AgentSystem;
using AgentSystemAction;
using GarreLor;

namespace AgentSystemExtension
{
    class PlayRoleAudioAction : GOAsyncActionBase
    {
        public class Param : ParamBase
        {
            public string resId;
            public AudioClip clip;
            public bool isLoop;
        }

        AudioSource m_Audio;
        GameObject m_Owner;
        /// <summary>
        /// True only between a successful Play and the frame in which playback is seen to end; this
        /// keeps OnUpdate from stopping the action before a delayed load has started the clip.
        /// </summary>
        protected bool _lastPlayState = false;

        private Param m_Param
        {
            get
            {
                return GetParam<Param>();
            }
        }

        public PlayRoleAudioAction(GameObject owner) : base(owner)
        {
            m_Owner = owner;

        }
        
        protected override void OnStart()
        {
            base.OnStart();
            _lastPlayState = false;
            // With neither a resource id nor a clip set, nothing plays, and OnUpdate never moves
            // the action to Stop on its own.
            if(!string.IsNullOrEmpty(m_Param.resId))
            {
                PlayAudio(m_Param.resId, m_Param.isLoop);
            }
            else if(m_Param.clip != null)
            {
                PlayAudioClip(m_Param.clip, m_Param.isLoop);
            }
           
        }

        void PlayAudioClip(AudioClip clip, bool isLoop)
        {
            ///音频通过owner上的AudioSource播放 可以考虑通过获取listener位置动态设置AudioSource的 3d效果
            // A clip that finishes loading after the action stopped is not played.
            if (Status != ActionStatus.Running)
            {
                return;
            }
            if (m_Audio == null)
            {
                m_Audio = m_Owner.GetComponentInChildren<AudioSource>();
                if (m_Audio == null)
                {
                    m_Audio = m_Owner.AddComponent<AudioSource>();
                }
            }
            m_Audio.clip = clip;
            m_Audio.loop = isLoop;
            m_Audio.Play();
            _lastPlayState = true;
        }

        void PlayAudio(string resId, bool isLoop)
        {
            // The asset file is fetched first and the clip is loaded only inside that callback; a
            // null or non-AudioClip result logs a warning and plays nothing.
            ResFactory.Instance.GetAssetFile(resId, (DownloadData x) =>
            {
                ResFactory.Instance.LoadRes(LoaderResType.AudioClip, resId, (ResLoaderData baseData) =>
                {
                    AudioClip audioClip = baseData.Get() as AudioClip;
                    if(audioClip == null)
                    {
                        Debug.LogWarning("return Audio Source is unvalird: res:" + resId);
                        return;
                    }
                    PlayAudioClip(audioClip, isLoop);
                });
            });
        }

        protected internal override void OnUpdate(float DeltaTime)
        {
            base.OnUpdate(DeltaTime);
            // A looping clip keeps isPlaying true, so such an action ends only through an explicit
            // stop.
            if (m_Audio != null && _lastPlayState && !m_Audio.isPlaying)
            {
                _lastPlayState = false;
                Status = ActionStatus.Stop;
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (m_Audio != null)
            {
                if (m_Audio.isPlaying)
                {
                    m_Audio.Stop();
                }
            }
        }
    }
}
