/*
 * Plays two voice-triggered effects. The firework effect spawns copies of a prefab under the main
 * camera every 0.08 s, cycling through ten fixed local positions, until the summed waits reach 0.8
 * s. The encourage effect places one prefab under the canvas tagged MainCanvas for 2.1 s and then
 * destroys it. Each Play method first stops its own running effect, so a repeat call restarts it.
 * OnEnter fills the position queue and loads both prefabs, and must run before either Play method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;

namespace EltaTix.VoiceControl
{
    public class VoiceEffectPlayer : DlgModelBase
    {
        private UnityEngine.Object fireWorkPreb;
        private Coroutine fireWorkCoroutine;
        /// <summary>
        /// Used as a ring: each spawn dequeues the front position and enqueues it again at the
        /// back, so the ten positions repeat in order.
        /// </summary>
        private Queue<Vector3> fierWorkPosition = new Queue<Vector3>();
        /// <summary>
        /// Seconds between firework spawns; with fireWorkTime of 0.8 this gives about ten spawns
        /// per play.
        /// </summary>
        private float deta = 0.08f;
        private float fireWorkTime = 0.8f;
        /// <summary>
        /// Seconds accumulated by the running firework loop.
        /// </summary>
        private float deltaTime = 0;

        private UnityEngine.Object encouragePreb;
        private GameObject encourageGo;
        private Coroutine encourageCoroutine;

        private GameObject mainCanvas;
        protected override void OnEnter()
        {
            base.OnEnter();
            fierWorkPosition.Enqueue(new Vector3(0, 50, 626));
            fierWorkPosition.Enqueue(new Vector3(-369, 138, 296));
            fierWorkPosition.Enqueue(new Vector3(-256, -148, 626));
            fierWorkPosition.Enqueue(new Vector3(236, -104, 885));
            fierWorkPosition.Enqueue(new Vector3(478, 0, 729));
            fierWorkPosition.Enqueue(new Vector3(-705, -220, 729));
            fierWorkPosition.Enqueue(new Vector3(-246, 185, 395));
            fierWorkPosition.Enqueue(new Vector3(434, 0, 613));
            fierWorkPosition.Enqueue(new Vector3(0, -438, 996));
            fierWorkPosition.Enqueue(new Vector3(1, -2, 438));
            fireWorkPreb = Resources.Load("Prefabs/VoiceControlPrefabs/FireWork", typeof(GameObject));

            encouragePreb = Resources.Load("Prefabs/VoiceControlPrefabs/Encourage", typeof(GameObject));
        }

        public void PlayFireWorkEffect()
        {
            // Stopping first keeps two firework loops from running at once; fireworks already
            // spawned are left in place.
            StopFireWorkEffect();
            fireWorkCoroutine = StartCoroutine(PlayFireWork());
        }

        public void StopFireWorkEffect()
        {
            if (fireWorkCoroutine != null)
            {
                StopCoroutine(fireWorkCoroutine);
            }
        }

        public void PlayEncourageEffect()
        {
            StopEncourageEffect();
            encourageCoroutine = StartCoroutine(PlayEncourage());
        }

        /// <summary>
        /// Stops the timer and destroys the current instance at once, so a restart never leaves two
        /// encourage objects on screen.
        /// </summary>
        public void StopEncourageEffect()
        {
            if (encourageCoroutine != null)
            {
                StopCoroutine(encourageCoroutine);
                encourageCoroutine = null;
            }
            if (encourageGo != null)
            {
                Destroy(encourageGo);
                encourageGo = null;
            }
        }

        private IEnumerator PlayFireWork()
        {
            // Resetting here lets a restarted effect run its full duration.
            deltaTime = 0;
            while (true)
            {
                yield return new WaitForSeconds(deta);
                var curPos = fierWorkPosition.Dequeue();
                fierWorkPosition.Enqueue(curPos);
                var go = Instantiate(fireWorkPreb) as GameObject;
                go.name = "FireWork";
                // Parenting to the main camera makes the queued positions offsets from the view
                // rather than world coordinates.
                go.transform.parent = CameraManager.MainCamera.transform;
                go.transform.localPosition = curPos;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localScale = Vector3.one;
                deltaTime += deta;
                // The loop stops itself once the summed waits reach fireWorkTime.
                if (fireWorkTime <= deltaTime)
                {
                    StopFireWorkEffect();
                }
            }
        }

        private IEnumerator PlayEncourage()
        {
            if (mainCanvas == null)
            {
                // Looked up once and then cached; FindWithTag returns null when no active object
                // carries the tag.
                mainCanvas = GameObject.FindWithTag("MainCanvas");
            }
            encourageGo = Instantiate(encouragePreb) as GameObject;
            encourageGo.name = "Encourage";
            encourageGo.transform.SetParent(mainCanvas.transform, false);
            encourageGo.transform.localEulerAngles = Vector3.zero;
            encourageGo.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(2.1f);
            // After the wait the instance and both handles are cleared, leaving the same state
            // StopEncourageEffect would.
            Destroy(encourageGo);
            encourageGo = null;
            encourageCoroutine = null;
        }
    }

}
