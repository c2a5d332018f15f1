/*
 * Audio operations: play by resource id or clip, stop, and set local or global volume over a time.
 * Play and volume calls return an ActionOperation.
 */
using UnityEngine;

namespace ActionSystemCommon
{
    interface IAudioActions
    {
        AgentSystemAction.ActionOperation PlayAudio(string resId, bool isLoop);

        AgentSystemAction.ActionOperation PlayAudioClip(AudioClip clip, bool isLoop);

        void StopAudio();

        AgentSystemAction.ActionOperation SetVolume(float volume, float time);

        AgentSystemAction.ActionOperation SetGlobalVolume(float volume, float time);
    }
}
