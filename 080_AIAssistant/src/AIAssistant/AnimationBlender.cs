/*
 * Plays a character's animations through a Unity Animator whose controller is an
 * AnimatorOverrideController with four fixed state slots, choosing the slot with the integer
 * parameter "index". Initialize reads the character's slot-to-clip-id table from
 * CharacterAnimationData, keeps the reverse map and loads each clip asynchronously into
 * animationClips. Play finds a clip id's slot, puts the clip there, sets "index" and starts
 * tracking a play count and callback. TrackAnim must be polled repeatedly to notice state changes,
 * replay the slot until the count runs out and then report completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using AIAssistant;
using AIAssistant.Animation;

namespace AIAssistant
{
    /// <summary>
    /// 动画状态切换器
    /// </summary>
    public class AnimationBlender
    {
        /// <summary>
        /// Null when the animator's controller is not an override controller; SetDefaultAnimation
        /// and Play fetch it again before use.
        /// </summary>
        AnimatorOverrideController controller;
        Animator animator;
        /// <summary>
        /// A slot's position in this list is the value written to "index", e.g. Talk is 3, and
        /// element 0 is treated as the idle slot.
        /// </summary>
        List<string> animationNames = new List<string>() { "Idle", "Entrance", "Exeunt", "Talk" };

        /// <summary>
        /// Clip id to loaded clip, filled only by loader callbacks, so an id can be in
        /// _cachedAnimation before its clip appears here.
        /// </summary>
        Dictionary<string, AnimationClip> animationClips = new Dictionary<string, AnimationClip>();

        /// <summary>
        /// Clip id to slot name; null until Initialize, and Play ignores every call until then.
        /// </summary>
        Dictionary<string, string> _cachedAnimation = null;
        /// <summary>
        /// Plays left for the tracked slot; -1 makes it repeat until tracking is replaced.
        /// </summary>
        int trackedCount = 1;
        int trackedAnimatorParam;
        string trackedAnim;
        string characterGUID;
        Action<CharacterComponent.AnimationEndType> trackCallback;
        int lastNameHash;
        IDisposable task = null;


        /// <summary>
        /// A null animator leaves both fields null; the controller is fetched on first use once an
        /// animator is set.
        /// </summary>
        public AnimationBlender(Animator at)
        {
            if (at != null)
            {
                animator = at;
                controller = animator.runtimeAnimatorController as AnimatorOverrideController;
            }
            else
            {
                Debug.Log("Animator cannot be null!");
            }
        }


        public void SetAnimator(Animator at)
        {
            animator = at;
        }

        public void Release()
        {
            if (task != null)
                task.Dispose();
            if (_cachedAnimation != null)
                _cachedAnimation.Clear();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="strCharacterUrl"></param>
        public void Initialize(string strCharacterUrl,Action callback = null)
        {
            characterGUID = strCharacterUrl;
            //动画
            InitializeAnimationClip(strCharacterUrl,callback);
        }

        /// <summary>
        /// 缓存所有角色动画
        /// </summary>
        private void InitializeAnimationClip(string strCharacterUrl,Action callback = null)
        {
            // Builds the maps only while _cachedAnimation is null, so a second call on the same
            // instance loads nothing.
            if (_cachedAnimation == null)
            {
                _cachedAnimation = new Dictionary<string, string>();
                //获取数据
                Dictionary<string, string> hashTable = null;
                CharacterAnimationData.Instance.DtAnimation.TryGetValue(strCharacterUrl, out hashTable);
                if (hashTable != null)
                {
                    Dictionary<string, string>.Enumerator em = hashTable.GetEnumerator();
                    while (em.MoveNext())
                    {
                        _cachedAnimation.Add(em.Current.Value, em.Current.Key);
                        // Copied before the load because the callback may run after the enumerator
                        // has moved on, when em.Current would name another entry.
                        string guid = em.Current.Value;
                        AnimationClipLoader.Load(guid, (clip) =>
                        {
                            if (clip != null)
                            {
                                animationClips.Add(guid, clip);
                                // The callback fires only when the count reaches exactly 4, one
                                // clip per slot; if fewer clips arrive, or some load as null, it
                                // never fires.
                                if (animationClips.Count == 4)
                                {
                                    if (callback != null)
                                        callback();
                                }
                            }
                        });
                    }
                    em.Dispose();
                }
                else
                {
                    if (callback != null)
                        callback();
                }
            }
        }

        /// <summary>
        /// 设置默认动作
        /// </summary>
        /// <param name="guid"></param>
        public void SetDefaultAnimation(string guid)
        {
            if (controller == null)
            {
                controller = animator.runtimeAnimatorController as AnimatorOverrideController;
            }
            if (controller != null && animationClips.ContainsKey(guid) && animationClips[guid] != null)
            {
                // While the idle state is playing, its clip is not swapped, so the running idle
                // animation is not replaced mid-play.
                if (animator.GetCurrentAnimatorStateInfo(0).IsName(animationNames[0]))
                {
                    return;
                }
                controller[animationNames[0]] = animationClips[guid];
            }
            else
            {
                // Not cached or no controller yet: load the clip directly; the result is not
                // stored in animationClips, so each such call loads again.
                AnimationClipLoader.Load(guid, (clip) =>
                {
                    if (clip != null)
                    {
                        if (controller == null)
                        {
                            controller = animator.runtimeAnimatorController as AnimatorOverrideController;
                        }
                        if (controller != null)
                        {
                            controller[animationNames[0]] = clip;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="nPlayCount"></param>
        /// <param name="callback"></param>
        public void Play(string guid, int nPlayCount = 1, Action<CharacterComponent.AnimationEndType> callback = null)
        {
            if (_cachedAnimation != null)
            {
                string replaceName = string.Empty;
                _cachedAnimation.TryGetValue(guid, out replaceName);
                if (!string.IsNullOrEmpty(replaceName))
                {
                    if (controller == null)
                    {
                        controller = animator.runtimeAnimatorController as AnimatorOverrideController;
                    }
                    if (replaceName.Equals(animationNames[0]))
                    {
                        SetDefaultAnimation(guid);
                    }
                    // Sampled before "index" changes, so the interrupt check below sees the state
                    // that was playing before this call.
                    AnimatorStateInfo currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
                    int index = animationNames.FindIndex(x => x.Equals(replaceName));
                    // A clip still loading, or a controller that is no override, leaves the slot's
                    // clip as it is.
                    if (controller != null && animationClips.ContainsKey(guid))
                        controller[replaceName] = animationClips[guid];
                    SetAnimator(index);

                    //如果当前动画没有播放完成,则进行强制中断
                    if (trackCallback != null && currentAnimatorState.IsName(trackedAnim))
                    {
                        // The previous callback hears interrupt only while its slot is still the
                        // current state; otherwise it is replaced below without being called.
                        trackCallback(CharacterComponent.AnimationEndType.interrupt);
                    }
                    trackedAnim = replaceName;
                    trackCallback = callback;
                    trackedCount = nPlayCount;
                }
            }
        }

        /// <summary>
        /// 重设次数
        /// </summary>
        public void ResetCount()
        {
            // With 0, the next exit in TrackAnim decrements to -1, which is not above 0, so
            // tracking ends with complete instead of a replay.
            trackedCount = 0;
        }

        /// <summary>
        /// 设置动画的过渡状态
        /// 0:ilde
        /// 1:入场
        /// 2:退场
        /// 3:说话
        /// </summary>
        /// <param name="param"></param>
        private void SetAnimator(int param)
        {
            trackedAnimatorParam = param;
            animator.SetInteger("index", param);
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public void Pause()
        {
            animator.speed = 0f;
        }

        /// <summary>
        /// 取消暂停
        /// </summary>
        public void UnPause()
        {
            animator.speed = 1f;
        }

        public void TrackAnim()
        {
            AnimatorStateInfo currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
            //Only react when the animator state has changed
            if(lastNameHash != currentAnimatorState.shortNameHash)
            {
                // Acts when the newly entered state is not the tracked slot, meaning the tracked
                // animation was left; idle plays are never counted or completed. trackCallback is
                // checked first, so trackedAnim is not read before a Play sets it.
                if (trackCallback != null && !currentAnimatorState.IsName(trackedAnim) && !trackedAnim.Equals(animationNames[0]))
                {
                    // Example with nPlayCount 2: the first exit leaves 1 and replays; the second
                    // leaves 0 and completes. -1 skips the decrement and replays forever.
                    if (trackedCount == -1 || (--trackedCount > 0))
                    {
                        SetAnimator(trackedAnimatorParam);
                    }
                    else
                    {
                        // Tracking ends here; it is cleared before the call, so a Play made from the
                        // callback keeps its own tracking.
                        Action<CharacterComponent.AnimationEndType> callback = trackCallback;
                        trackCallback = null;
                        callback(CharacterComponent.AnimationEndType.complete);
                    }
                }
            }
            //记录当前动画的NameHash值
            lastNameHash = currentAnimatorState.shortNameHash;
        }
    }
}
