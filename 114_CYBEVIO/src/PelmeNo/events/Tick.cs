/*
 * Raises a "tick" event every frame through a hidden MonoBehaviour. start creates the runner only
 * when none exists, and stop destroys it, so calling either one twice has no further effect.
 */
using UnityEngine;

namespace PelmeNo.events
{
    /// <summary>
    /// Sends a "tick" event once a frame between start and stop, from a hidden object's Update.
    /// </summary>
    public class Tick : EventDispatcher
    {
        private class Runner : MonoBehaviour
        {
            public Tick owner;

            void Update()
            {
                if (owner != null)
                {
                    owner.dispatchEvent(new Ivent("tick", null));
                }
            }
        }

        private Runner runner;

        public void start()
        {
            if (runner != null)
                return;
            GameObject go = new GameObject("Tick");
            // Keeps the object out of the hierarchy and out of saved scenes.
            go.hideFlags = HideFlags.HideAndDontSave;
            runner = go.AddComponent<Runner>();
            runner.owner = this;
        }

        public void stop()
        {
            if (runner == null)
                return;
            // Clearing owner first stops the ticks at once, because Destroy only takes effect at
            // the end of the frame.
            runner.owner = null;
            Object.Destroy(runner.gameObject);
            runner = null;
        }
    }
}
