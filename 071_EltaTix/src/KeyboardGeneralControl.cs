/*
 * Keeps one process-wide pair of keyboard responders, a current one and a fallback default.
 * Callers set either responder directly. RemoveResponser clears whichever slot holds the removed
 * responder and otherwise puts the default back as current.
 */
using PriviZo.InputEvent;
using UnityEngine;

namespace EltaTix
{
    internal class KeyboardGeneralControl
    {
        private static KeyboardGeneralControl instance = null;
        private static object locker = new object();

        /// <summary>
        /// Double-checked locking creates the instance only once, even when several threads reach
        /// it at the same time.
        /// </summary>
        public static KeyboardGeneralControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new KeyboardGeneralControl();
                        }
                    }
                }
                return instance;
            }
        }

        private IKeyboardResponser currentResponser;
        private IKeyboardResponser defaultResponser;

        private KeyboardGeneralControl()
        {
        }

        public IKeyboardResponser GetCurrentResponser()
        {
            return currentResponser;
        }

        public void SetCurrentResponser(IKeyboardResponser responser)
        {
            currentResponser = responser;
        }

        /// <summary>
        /// With default D and current C, removing C leaves current = D. Removing D leaves default
        /// null, and current becomes null only if it was D. Removing an unrelated X also resets
        /// current to D.
        /// </summary>
        public void RemoveResponser(IKeyboardResponser responser)
        {
            if (currentResponser == responser)
            {
                currentResponser = null;
            }
            if (defaultResponser == responser)
            {
                defaultResponser = null;
            }
            else
            {
                currentResponser = defaultResponser;
            }
        }
        public void SetDefaultResponser(IKeyboardResponser responser)
        {
            defaultResponser = responser;
        }

    }
}
