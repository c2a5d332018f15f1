/*
 * Waits delayFrame Update calls, then calls onDelayEnd with obj and destroys its own GameObject.
 * If the object is destroyed before the count runs out, OnDestroy makes that single call instead.
 */
using System;
using UnityEngine;

namespace PriviZo.Form
{
    internal class DelayDoing : MonoBehaviour
    {
        public int delayFrame = 5;

        public Action<object> onDelayEnd;

        public object obj;

        public void Update()
        {
            if(--delayFrame <= 0)
            {
                onDelayEnd?.Invoke(obj);
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if(delayFrame > 0)
            {
                onDelayEnd?.Invoke(obj);
            }
        }
    }
}
