/*
 * Moves AudioListener.volume to a target. With a time of 0 it sets the volume and stops the action
 * at once; otherwise an action coroutine steps the volume linearly each frame.
 */
using AgentSystemAction;
using System.Collections;
using UnityEngine;
using GarreLor;

namespace ActionSystemCommon
{
    /// <summary>
    /// 设置全局的音量
    /// </summary>
    /// <seealso cref="AgentSystemAction.AsyncActionBase" />
    internal class AudioSetGlobalVolumeAction : AsyncActionBase
    {
        public class Param : ParamBase
        {
            public float volume;
            public float time;
        }
                      
        private Param m_Param { get { return GetParam<Param>(); } }

        protected override void OnStart()
        {
            base.OnStart();

            SetVolume(m_Param.volume, m_Param.time);
        }

        private void SetVolume(float vol, float time)
        {
            if (time == 0)
            {
                AudioListener.volume = vol;
                Stop();
                return;
            }

            RunActionCoroutine(SetVolumeC(vol, time), true);
        }

        /// <summary>
        /// The rate is (vol - start) / time per second, so going from 1 to 0.4 over 2 s drops 0.3
        /// per second. The first change comes one frame after start, each step is clamped to 0..1,
        /// and the final assignment sets the exact target even if frame sizes overshoot.
        /// </summary>
        private IEnumerator SetVolumeC(float vol, float time)
        {
            float ti = 0f;
            float curVol = AudioListener.volume;
            float deltaVolume = vol - curVol;
            while (time > ti)
            {
                yield return null;

                curVol += deltaVolume / time * Time.deltaTime;
                curVol = Mathf.Clamp(curVol, 0f, 1f);
                AudioListener.volume = curVol;
                ti += Time.deltaTime;
            }

            AudioListener.volume = vol;
        }

    }
}
