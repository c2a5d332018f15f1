/*
 * Tracks when the current character becomes ready. Initialize starts a coroutine on
 * MovementEffects.Timing that waits frame by frame until a current character with a GameObject
 * exists, then marks that point through LogTimeSinceStart. It then waits for the character's
 * Animator to receive a controller and marks again. A character without an Animator in its
 * children skips the second wait.
 */
using System.Collections.Generic;
using CharacterComponent;

namespace AIAssistant
{
    public class TimerDebugger
    {
        private static TimerDebugger _instance;
        public static TimerDebugger Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new TimerDebugger();
                        }
                    }
                }
                return _instance;
            }
        }

        private TimerDebugger()
        {

        }

        /// <summary>
        /// Gates Log; while true, every Log call goes to Unity's error log.
        /// </summary>
        bool bLogEnable = true;

        public void Initialize()
        {
            DebugCharacterGenerateTime();
        }

        void DebugCharacterGenerateTime()
        {
            MovementEffects.Timing.RunCoroutine(_TestCharacterGenerate());
        }

        IEnumerator<float> _TestCharacterGenerate()
        {
            //create character
            while (CharacterModuleManager.Instance.CurCharacter == null || CharacterModuleManager.Instance.CurCharacter.CharacterObj == null)
            {
                yield return MovementEffects.Timing.WaitForOneFrame;
            }
            // Reached only once a character and its GameObject exist; the loop above has no
            // timeout.
            LogTimeSinceStart("Current Character GameObject is not null!");
            var animator = CharacterModuleManager.Instance.CurCharacter.CharacterObj.GetComponentInChildren<UnityEngine.Animator>();
            if (animator != null)
            {
                // No timeout here either: this waits until a controller is assigned.
                while (animator.runtimeAnimatorController == null)
                {
                    yield return MovementEffects.Timing.WaitForOneFrame;
                }
            }
            LogTimeSinceStart("Current Character animCtrl init success!");
        }

        public void LogTimeSinceStart(string log)
        {
        }

        void Log(string log)
        {
            if (bLogEnable)
            {
                UnityEngine.Debug.LogError(log);
            }
        }

        static object locker = new object();
    }
}
