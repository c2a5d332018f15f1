/*
 * Fades one AudioSource on the owner to a target volume, either at once followed by an immediate
 * stop, or linearly through an action coroutine. The constructor finds a child AudioSource or adds
 * one, so the same source is used for the life of the action.
 */
using AgentSystemAction;
using System.Collections;
using UnityEngine;
using GarreLor;

namespace ActionSystemCommon
{
    internal class AudioSetVolumeAction : GOAsyncActionBase
    {
        private AudioSource m_Audio;

        public AudioSetVolumeAction(GameObject owner)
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
            public float volume;
            public float time;
        }

        private Param m_Param { get { return GetParam<Param>(); } }

        protected override void OnStart()
        {
            base.OnStart();

            SetVolume(m_Audio, m_Param.volume, m_Param.time);
        }

        /// <summary>
        /// With a null source this only logs and returns. A time of 0 sets the volume and stops the
        /// action. A negative time reaches the coroutine, whose loop is skipped, so the target is
        /// set on the coroutine's first run.
        /// </summary>
        private void SetVolume(AudioSource audioSource, float vol, float time)
        {
            if (audioSource == null)
            {
                Debug.LogError("SetVolume : AudioSource is null");
                return;
            }


            if (time == 0)
            {
                audioSource.volume = vol;
                Stop();
                return;
            }

            RunActionCoroutine(SetVolumeC(audioSource, vol, time), true);
        }

        private IEnumerator SetVolumeC(AudioSource audioSource, float vol, float time)
        {
            float ti = 0f;
            float curVol = audioSource.volume;
            float deltaVolume = vol - curVol;
            while (time > ti)
            {
                yield return null;

                // Same linear step as the global variant: the change per second is the total
                // difference divided by time, and each step is clamped to 0..1.
                curVol += deltaVolume / time * Time.deltaTime;
                curVol = Mathf.Clamp(curVol, 0f, 1f);
                audioSource.volume = curVol;
                ti += Time.deltaTime;
            }

            audioSource.volume = vol;
        }

    }
}
