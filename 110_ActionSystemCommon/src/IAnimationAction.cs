/*
 * Animation operations for an agent: play by clip or resource id with loop, weight, speed and mix
 * defaults, stop, sample a clip at a time, and report the current clip.
 */
using UnityEngine;

namespace ActionSystemCommon
{
    public interface IAnimationAction
    {
        AgentSystemAction.ActionOperation PlayAnimationClip(AnimationClip clip, bool isLoop = false, float weight = 1, float speed = 1, bool isMix = true);
        AgentSystemAction.ActionOperation PlayAnimation(string resId, bool isLoop = false, float weight = 1, float speed = 1, bool isMix = true);
        void StopAnimation();
        void SampleAnimationClip(AnimationClip clip, float time);

        string GetCurPlaying();

    }
}
