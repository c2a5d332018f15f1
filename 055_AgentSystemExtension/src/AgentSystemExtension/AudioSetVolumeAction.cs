/*
 * An asynchronous game-object action that changes the volume of the owner's AudioSource, either
 * immediately or as a linear fade driven by a coroutine. The source is found or added in the
 * constructor. The target volume and the duration are read from the shared Param when the action
 * starts.
 */
using System.Collections;
using UnityEngine;
using AgentSystem;
using AgentSystemAction;

namespace AgentSystemExtension
{
    class AudioSetVolumeAction : GOAsyncActionBase
    {
        public class Param : ParamBase
        {
            public float volume;
            public float time;
        }

        AudioSource m_Audio;

        private Param m_Param
        {
            get
            {
                return GetParam<Param>();
            }
        }

        public AudioSetVolumeAction(GameObject owner) : base(owner)
        {
            // Prefers an existing AudioSource anywhere under the owner and adds one to the owner
            // itself only when none exists.
            if (m_Audio == null)
            {
                m_Audio = owner.GetComponentInChildren<AudioSource>();
                if (m_Audio == null)
                {
                    m_Audio = owner.AddComponent<AudioSource>();
                }
            }

        }

        protected override void OnStart()
        {
            base.OnStart();

            SetVolume(m_Audio,m_Param.volume,m_Param.time);
        }


        void SetVolume(AudioSource audioSource,float vol,float time)
        {
            if(audioSource == null)
            {
                Debug.LogError("SetVolume : AudioSource is null");
                return;
            }
            if (time == 0)
            {
                audioSource.volume = vol;
            }
            else
            {
                RunActionCoroutine(SetVolumeC(audioSource, vol, time),true);
            }
        }
       
        IEnumerator SetVolumeC(AudioSource audioSource, float vol, float time)
        {
            float ti = 0;
            float curVol = audioSource.volume;
            float deltaVolume = vol - curVol;
            while (time > ti)
            {
                yield return null;
                // Each frame adds that frame's share of the total change: going from 0.2 to 0.8
                // over 2 seconds gives 0.3 per second, about 0.005 per frame at 60 frames per
                // second, clamped to 0 through 1.
                curVol += deltaVolume / time * Time.deltaTime;
                curVol = Mathf.Clamp(curVol, 0f, 1f);
                audioSource.volume = curVol;
                ti += Time.deltaTime;
            }
            // The exact target is set at the end so that the per-frame steps cannot leave the
            // volume short; a negative time skips the loop and lands here directly.
            audioSource.volume = vol;
        }
    }
}
