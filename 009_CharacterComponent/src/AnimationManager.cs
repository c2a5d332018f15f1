/*
 * Keeps one process-wide registry of CharacterAnimation entries keyed by ID, plus the name of the
 * integer Animator parameter that CharacterAnimationBehaviour sets to switch clips. Animations
 * must be added here before a behaviour can play them, because playback looks each id up in this
 * registry. Release empties the registry, so later lookups return null until animations are added
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CharacterComponent
{
    public class AnimationManager
    {
        private static AnimationManager _instance;
        public static AnimationManager Instance
        {
            get
            {
                // Double-checked lock: once the instance exists, the outer test skips locking. The
                // inner test stops two threads that both saw null from each creating an instance.
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new AnimationManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Name of the integer Animator parameter that CharacterAnimationBehaviour writes; a new
        /// value applies to every SetInteger call made afterwards.
        /// </summary>
        private string _animatorParamName = "iTransition";

        public string AnimatorParamName
        {
            get { return _animatorParamName; }
            set { _animatorParamName = value; }
        }

        private Dictionary<string, CharacterAnimation> _animDic = new Dictionary<string, CharacterAnimation>();

        public void Release()
        {
            _animDic.Clear();
        }

        public void AddAnimation(CharacterAnimation animation)
        {
            if (animation != null)
            {
                // The first animation registered under an ID wins; a duplicate is logged and
                // dropped rather than overwriting it.
                if (!_animDic.ContainsKey(animation.ID))
                {
                    _animDic.Add(animation.ID, animation);
                }
                else
                {
                    UnityEngine.Debug.LogError(string.Format("AnimationManager :: AddAnimation : id {0} has exist,please check out!", animation.ID));
                }
            }
            else
            {
                UnityEngine.Debug.LogError("AnimationManager :: AddAnimation : animation is null!");
            }
        }

        public void AddAnimations(List<CharacterAnimation> animations)
        {
            if (animations != null)
            {
                // Each entry follows the same first-wins rule as AddAnimation, and a duplicate
                // only logs, so the rest of the list is still added.
                for (int i = 0; i < animations.Count; i++)
                {
                    CharacterAnimation anim = animations[i];
                    if (!_animDic.ContainsKey(anim.ID))
                    {
                        _animDic.Add(anim.ID, anim);
                    }
                    else
                    {
                        UnityEngine.Debug.LogError(string.Format("AnimationManager :: AddAnimation : id {0} has exist,please check out!", anim.ID));
                    }
                }
            }
            else
            {
                UnityEngine.Debug.LogError("AnimationManager :: AddAnimations : animtions is null!");
            }
        }

        public CharacterAnimation GetAnimation(string id)
        {
            if (_animDic.ContainsKey(id))
            {
                return _animDic[id];
            }
            return null;
        }

        /// <summary>
        /// True only for a single transition back to the animation itself or to "-1". For example,
        /// ID "idle" with ["idle"] or ["-1"] loops, while ["idle","walk"] does not, and an unknown
        /// id gives false.
        /// </summary>
        public bool isAnimationLoop(string id)
        {
            bool bLoop = false;
            CharacterAnimation animi = GetAnimation(id);
            if (animi != null && animi.transitionList.Count == 1)
            {
                if (animi.transitionList[0] == animi.ID || animi.transitionList[0] == "-1")
                {
                    bLoop = true;
                }
            }
            return bLoop;
        }

        private static object locker = new object();
    }
}
