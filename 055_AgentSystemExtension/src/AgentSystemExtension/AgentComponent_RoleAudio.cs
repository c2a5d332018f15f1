/*
 * Gives Lua access to per-agent audio playback and volume control by forwarding to a
 * RoleAudioActions helper, built on first use from the owner's agent object. The play and volume
 * methods return the ActionOperation of the underlying action so callers can track it. They return
 * null when the agent object is missing or the helper could not be created. StopAudio returns
 * nothing and only forwards the stop.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.Profiling;
using AgentAttributeInCSharp;
using AgentSystem;
using AgentSystemAction;

namespace AgentSystemExtension
{
    class AgentComponent_RoleAudio : AgentComponentBase
    {
        /// <summary>
        /// Created once and then reused, so every call on this component drives the same underlying
        /// actions.
        /// </summary>
        private IAudioActions _actions;

        IAudioActions m_Actions
        {
            get
            {
                if (_actions == null)
                {
                    // If Owner or its agent object is missing, nothing is cached and the next
                    // access tries again.
                    if (Owner != null && Owner.agentObj != null)
                    {
                        _actions = new RoleAudioActions(Owner.agentObj);
                    }
                }
                return _actions;
            }
        }
        /// <summary>
        /// 播放音频
        /// </summary>
        /// <param name="resId"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public ActionOperation PlayAudio(string resId, bool isLoop)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Audio agent obj not find");
                return null;
            }
            // A missing helper yields null here instead of an exception.
            return m_Actions?.PlayAudio(resId, isLoop);
        }

        /// <summary>
        /// 播放音频片段
        /// </summary>
        /// <param name="clip"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public ActionOperation PlayAudioClip(AudioClip clip,bool isLoop)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Audio agent obj not find");
                return null;
            }
            return m_Actions?.PlayAudioClip(clip, isLoop);
        }

        /// <summary>
        /// 停止播放音频
        /// </summary>
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public void StopAudio()
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Audio agent obj not find");
                return ;
            }
            m_Actions?.StopAudio();
        }

        /// <summary>
        /// 调整音频的音量
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="time">渐变时长</param>
        [AgentAttriInFunction(LuaAccess = LUAACCESSTYPE.SERVERANDCLIENT, FuncNetPro = FUNCNETPRO.NULL)]
        public ActionOperation SetVolume(float volume,float time)
        {
            if (Owner.agentObj == null)
            {
                Debug.Log("Audio agent obj not find");
                return null;
            }
            // A time of zero applies the volume at once; any other value starts a fade run by
            // AudioSetVolumeAction.
            return m_Actions?.SetVolume(volume, time);
        }
    }
}
