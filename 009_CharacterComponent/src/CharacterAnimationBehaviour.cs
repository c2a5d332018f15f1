/*
 * Drives a character's Animator through one integer parameter and follows the chosen clip through
 * animation events, so callers learn when it starts and ends. PlayAniamtion checks the id against
 * this character's own list, fetches the shared definition and calls Play. Play resets the
 * parameter, then two frames later records the clip's type and sets its value. OnAnimEvent takes
 * names like "type_start" and "type_end", moves TrackStatus on, fires the callbacks and lets
 * TransiteAnim replay, stop or hand over. SetAnimatorController and SetAnimationList must run
 * first, or Play has no Animator and every id is rejected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CharacterComponent
{
    public class CharacterAnimationBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Lifecycle of the watched clip: Play sets trackPrepared, a matching start event sets
        /// tracking, and the matching end event returns to noTrack.
        /// </summary>
        public enum TrackStatus
        {
            noTrack,
            trackPrepared,
            tracking,
        }

        private Animator _animator;

        string animationTrackCoroutine = "AnimationTrack";
        /// <summary>
        /// Remaining play count, set by PlayAniamtion and decremented by TransiteAnim at each
        /// tracked end.
        /// </summary>
        int loopTime = 1;
        Action<float> onStartLoop;//当前的播放回调
        Action<AnimationEndType> onEndLoop;//当前的播放回调
        Action<string> onErrorLoop;//当前的播放回调

        Action<float> trackAnimStartEvent;//追踪播放开始回调
        Action<AnimationEndType> trackAnimEndEvent;//追踪播放结束回调

        private CharacterAnimation _curAnimation = null;

        public CharacterAnimation CurAnimation
        {
            get { return _curAnimation; }
        }

        private string _curAnimType = string.Empty;//当前播放的动画类型
        private string _trackAnimType = string.Empty; //被追踪的动画类型
        private TrackStatus _trackStatus = TrackStatus.noTrack;
        /// <summary>
        /// Ids this character may play; the list is empty until SetAnimationList stores the
        /// caller's list itself.
        /// </summary>
        private List<string> _animSet = new List<string>();//角色拥有的动画集合


        public void SetAnimatorController(RuntimeAnimatorController controller)
        {
            // The Animator is looked up on this object once and then reused. If none is found, the
            // controller is not applied and Play later takes the missing-animator branch.
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }

            if (_animator != null)
            {
                _animator.runtimeAnimatorController = controller;
            }
        }

        public void SetAnimationList(List<string> animSet)
        {
            _animSet = animSet;
        }

        public void PlayAniamtion(string id, Action<float> onStart = null, int loopTime = 0, Action<AnimationEndType> onEnd = null, Action<string> error = null)
        {
            if (_animSet.Contains(id))
            {
                CharacterAnimation aniamtion = AnimationManager.Instance.GetAnimation(id);
                if (aniamtion != null)
                {
                    // The callbacks are kept alongside the count so that TransiteAnim can replay
                    // this clip with them while loopTime stays above zero.
                    this.loopTime = loopTime;
                    onStartLoop = onStart;
                    onEndLoop = onEnd;
                    onErrorLoop = error;

                    Play(aniamtion, onStart, onEnd, error);

                }
                else
                {
                    if (error != null)
                    {
                        error(string.Format("CharacterAnimationBehaviour :: PlayAnimation : cannot find animation of id {0}!",id));
                    }
                }
            }
            else
            {
                if (error != null)
                {
                    error("CharacterAnimationBehaviour :: PlayAnimation : id not exist ," + id);
                }
            }
        }

        void Play(CharacterAnimation animation,Action<float> onStart = null, Action<AnimationEndType> onEnd = null, Action<string> onError = null)
        {
            if (animation != null && _animator != null)
            {
                try
                {
                    // Writing -1 first and the real value two frames later means the parameter
                    // changes even when the same animatorParam is requested twice in a row.
                    _animator.SetInteger(AnimationManager.Instance.AnimatorParamName, -1);
                    // The catch covers only scheduling this callback; its body runs two frames
                    // later, after Play has returned.
                    MovementEffects.Timing.RunCoroutine(Common.MyCoroutine.Instance.WaitFrame(2, () =>
                    {
                        // A clip still being watched is superseded: its start callback is dropped
                        // and its end callback receives interrupt.
                        if (_trackStatus == TrackStatus.trackPrepared || _trackStatus == TrackStatus.tracking)
                        {
                            trackAnimStartEvent = null;
                            if (trackAnimEndEvent != null)
                            {
                                trackAnimEndEvent(AnimationEndType.interrupt); 
                                trackAnimEndEvent = null;
                            }
                        }
                        // The first segment, lowercased, is the type that later start and end
                        // events must match; for example, name "Walk_Loop" gives "walk".
                        string[] segments = animation.name.Split(new string[] { "_" }, System.StringSplitOptions.RemoveEmptyEntries);
                        if (segments.Length > 0)
                        {
                            _trackAnimType = segments[0].ToLower();
                            trackAnimStartEvent = onStart;
                            trackAnimEndEvent = onEnd;
                            _trackStatus = TrackStatus.trackPrepared;
                            _curAnimation = animation;
                            _animator.SetInteger(AnimationManager.Instance.AnimatorParamName, animation.animatorParam);
                        }
                        else
                        {
                            if (onError != null)
                            {
                                onError("CharacterAnimationBehaviour :: Play : animation " + animation.ID + " is not valid!");
                            }
                        }
                    }));
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError(e.Message);
                }
            }
            else
            {
                if (onError != null)
                {
                    onError("CharacterAnimationBehaviour :: Play : animation or animator is null!");
                }
            }
        }

        void TransiteAnim(CharacterAnimation animation)
        {
            if (animation != null)
            {
                CharacterAnimation nextAnim = animation;
                // Worked counts: the default 0 becomes -1, and the clip hands over through
                // GetTransiteID. A count of 2 becomes 1, and the clip replays with the stored
                // callbacks, which are then cleared. A count of 1 becomes 0, and the parameter is
                // reset to -1.
                loopTime--;
                if (loopTime == 0)
                {
                    _animator.SetInteger(AnimationManager.Instance.AnimatorParamName, -1);
                }
                else if (loopTime < 0)
                {
                    string id = animation.GetTransiteID();
                    // A self-transition plays nothing new here; any other id is played with no
                    // callbacks.
                    if (id != animation.ID)
                    {
                        nextAnim = AnimationManager.Instance.GetAnimation(id);
                        Play(nextAnim);
                    }
                }
                else
                {
                    Play(animation, onStartLoop, onEndLoop, onErrorLoop);
                    // Clearing the callbacks after Play does not affect this replay, because
                    // Play's delayed body already holds them as arguments; any later replays run
                    // without them.
                    onStartLoop = null;
                    onEndLoop = null;
                    onErrorLoop = null;
                }
            }
        }
        
        void OnAnimEvent(string eventName)
        {
            // Names with fewer than two parts are ignored; for example, "Walk_start" gives type
            // "walk" and state "start".
            string[] parts = eventName.Split(new string[]{"_"},StringSplitOptions.RemoveEmptyEntries);
            if(parts.Length < 2)
                return;
            string type = parts[0].ToLower();
            string _state = parts[1].ToLower();

            if (_state == "start")
            {
                _curAnimType = type;
                if (_trackStatus == TrackStatus.trackPrepared && _curAnimType == _trackAnimType)
                {
                    _trackStatus = TrackStatus.tracking;
                    if (trackAnimStartEvent != null)
                    {
                        // The length comes from the clip of the state being transitioned to on
                        // layer 0, and stays 0 when there is no such clip.
                        AnimatorClipInfo[] animatorActionInfo = _animator.GetNextAnimatorClipInfo(0);
                        float length = 0;
                        if (animatorActionInfo.Length >0)
                        {
                            length = animatorActionInfo[0].clip.length;
                        }
                        trackAnimStartEvent(length);
                    }
                    trackAnimStartEvent = null;
                }
            }
            else if(_state == "end")
            {
                if (_trackStatus == TrackStatus.tracking && _curAnimType == _trackAnimType)
                {
                    _trackStatus = TrackStatus.noTrack;
                    if (trackAnimEndEvent != null)
                    {
                        trackAnimEndEvent(AnimationEndType.complete);
                    }
                    trackAnimEndEvent = null;
                    _trackAnimType = string.Empty;
                    // Only a tracked end leads on to TransiteAnim; an end event for any other type
                    // just clears the current type.
                    if (_curAnimation != null)
                    {
                        TransiteAnim(_curAnimation);
                    }
                }
                _curAnimType = string.Empty;
            }
        }

      
    }
}
