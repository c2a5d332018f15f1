/*
 * Plays one animation on the current character as a coroutine-driven action. DoCoroutine first
 * waits, up to waitTime, for a current character and then for its Animator to get a controller,
 * and then calls Start. Start asks CharacterModuleManager to play animType with the loop settings,
 * and passes OnAnimEnd as the end callback. The coroutine then yields each frame until
 * _isAnimComplete is set. That happens through OnAnimEnd after enough end events, through the
 * sleep shortcut, or when Start throws. OnCancel and AbortAction both request the idle animation.
 */
using System.Collections;
using CharacterComponent;
using MessageCommandFrame;
using UnityEngine;

namespace AIAssistant
{
    public class AnimationAction : IActionCoroutine
    {
        public int LoopTime
        {
            get
            {
                return loopTime;
            }
            set
            {
                loopTime = value;
            }
        }

        public float LoopDuration
        {
            get
            {
                return loopDuration;
            }
            set
            {
                loopDuration = value;
            }
        }

        public string AnimType
        {
            get
            {
                return animType;
            }
        }

        private string animType;
        private string animParam;
        /// <summary>
        /// Limit for both start-up waits together, because they add to one shared counter.
        /// </summary>
        private float waitTime = 3f;
        /// <summary>
        /// Number of end events that must arrive before the action completes; -1 means it never
        /// completes by itself.
        /// </summary>
        private int loopTime = 0;
        /// <summary>
        /// Passed to the play call with the animation; SpeekAction sets it to the audio clip length
        /// before the animation starts.
        /// </summary>
        private float loopDuration = 0;
        private Animator animator;
        private bool _isAnimComplete = false;
        private int endCount;

        /// <summary>
        /// By default the animation plays once, with animParam "-1".
        /// </summary>
        public AnimationAction(string animtype, string animParam = "-1", int loop = 1)
        {
            animType = animtype;
            this.animParam = animParam;
            loopTime = loop;
        }

        public IEnumerator DoCoroutine()
        {
            float time = 0;
            while (CharacterModuleManager.Instance.CurCharacter == null)
            {
                // The counter grows by Time.fixedDeltaTime per frame, not by the real frame time,
                // so with a 0.02 step the 3-second limit is reached after 150 frames.
                time += Time.fixedDeltaTime;
                if (time >= waitTime)
                {
                    break;
                }
                yield return null;
            }
            // If no character appeared in time, the coroutine ends without playing anything.
            if (CharacterModuleManager.Instance.CurCharacter == null)
            {
                yield break;
            }
            animator = CharacterModuleManager.Instance.CurCharacter.CharacterObj.GetComponentInChildren<Animator>();
            // A null animator skips this wait, and Start still runs.
            while (animator != null && animator.runtimeAnimatorController == null)
            {
                time += Time.fixedDeltaTime;
                if (time >= waitTime)
                {
                    break;
                }
                yield return null;
            }
            Start();
            // Only _isAnimComplete ends this loop; with loopTime -1 it runs until the coroutine
            // itself is disposed.
            while (true)
            {
                if (_isAnimComplete)
                {
                    break;
                }
                yield return null;
            }

        }

        public void OnCancel()
        {
            CharacterModuleManager.Instance.PlayAnimCurrenCharacter(AnimationUtility.AnimType_Idle, "0");
        }

        private void Start()
        {            
            endCount = 0;
            try
            {
                //上一个已经是睡觉，且睡眠动画还未播放结束，不需要再播放睡觉
                if (animType == AnimationUtility.AnimType_Sleep && CharacterModuleManager.Instance.CurCharacter.AnimBehaviour.CurAnimation.name.Contains(AnimationUtility.AnimType_Sleep))
                {
                    _isAnimComplete = true;
                    return;
                }
                // endCount was reset just above, so loops are counted from this play request.
                CharacterModuleManager.Instance.PlayAnimCurrenCharacter(animType, animParam, loopTime, loopDuration, OnAnimStart, OnAnimEnd);
            }
            catch (System.Exception e)
            {
                // Any exception, such as a missing current animation, is logged and marks the
                // action complete so DoCoroutine does not wait forever.
                DebugLog.Error("AnimationAction :: Start::" + e.Message);
                _isAnimComplete = true;
            }
        }

        private void OnAnimStart(float time)
        {
         
        }

        private void OnAnimError(string error)
        {           
            _isAnimComplete = true;
            string curName = CharacterModuleManager.Instance.CurCharacter.DataEx.Name;
        }

        private void OnAnimEnd(AnimationEndType endType)
        {
            // With loopTime 2, the first end gives endCount 1 and the second gives 2, which
            // completes the action. With loopTime 0 or 1, the first end completes it.
            if (++endCount >= loopTime)
            {
                // With -1 every count passes the check above, so this test keeps an endless loop
                // from completing.
                if (loopTime != -1)
                {
                    _isAnimComplete = true;
                }
            }
        }

        public void BuildCommand(ref MessageCommand command)
        {
            // Animation actions go to the interaction command queue.
            command.QueueName = StrConfig.CMDQUEUE_InterAction;
        }

        public void AbortAction(object param)
        {
            CharacterModuleManager.Instance.PlayAnimCurrenCharacter(AnimationUtility.AnimType_Idle, "0");
        }
    }
}
