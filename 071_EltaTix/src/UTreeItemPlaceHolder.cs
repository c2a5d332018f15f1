/*
 * Animates a tree-list placeholder's height: StartReduceAction shrinks it to zero and then
 * destroys the object, and StartIncreaseAction grows it from zero to a target height. Both start
 * by stopping any running animation, so only one coroutine changes the height at a time. Height
 * moves at a fixed speed per second; step only has to be positive for either animation to start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    public class UTreeItemPlaceHolder : MonoBehaviour
    {
        private RectTransform rectTrans = null;
        private Coroutine action = null;
        private float step = 0f;
        private float targetHeight = 0f;

        /// <summary>
        /// Pixels per second for both animations.
        /// </summary>
        private float speed = 800f;

        private void Awake()
        {
            rectTrans = this.transform as RectTransform;
            // The height at Awake becomes the default grow target, and a tenth of it the default
            // step.
            targetHeight = rectTrans.sizeDelta.y;
            step = targetHeight / 10f;
        }

        private void OnDestroy()
        {

        }

        public void SetActionSetp(float actionStep)
        {
            step = actionStep;
        }

        public void SetTargetHeight(float targetHeight)
        {
            this.targetHeight = targetHeight;
        }

        public void StartReduceAction()
        {
            StopAction();
            if (rectTrans != null)
            {
                if (step > 0)
                {
                    action = StartCoroutine(DoReduceAction());
                }
            }
        }

        IEnumerator DoReduceAction()
        {
            float height = rectTrans.sizeDelta.y;
            while (height > 0)
            {
                yield return new WaitForEndOfFrame();
                // At 60 fps each frame removes about 13.3 pixels, so an 80-pixel item collapses in
                // about 6 frames.
                float targetHeight = height - Time.deltaTime * speed;
                height = height - Time.deltaTime * speed;
                if (targetHeight < 0)
                {
                    targetHeight = 0;
                }
                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, targetHeight);
            }

            action = null;
            // The object is destroyed when shrinking ends, so the item cannot be grown again
            // afterwards.
            DestroyImmediate(gameObject);
        }

        public void StartIncreaseAction()
        {
            StopAction();
            if (rectTrans != null)
            {
                // A zero target height would finish instantly, so growing needs a positive target.
                if (step > 0 && targetHeight > 0)
                {
                    action = StartCoroutine(DoIncreaseAction());
                }
            }
        }

        IEnumerator DoIncreaseAction()
        {
            float heightTemp = 0;
            // Growing always restarts from zero height, even if a shrink was stopped partway.
            rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, heightTemp);
            while (heightTemp < targetHeight)
            {
                yield return new WaitForEndOfFrame();
                heightTemp += Time.deltaTime * speed;
                if (heightTemp >= targetHeight)
                {
                    // Clamped so the last frame lands exactly on the target instead of
                    // overshooting.
                    heightTemp = targetHeight;
                }
                rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, heightTemp);
            }
            action = null;
        }

        public void StopAction()
        {
            if (action != null)
            {
                StopCoroutine(action);
                action = null;
            }
        }
    }
}
