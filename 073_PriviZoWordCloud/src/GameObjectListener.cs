/*
 * Reports enable and disable events as true or false through onEnableChange, when a handler is
 * set.
 */
using System;
using UnityEngine;

namespace PriviZo.WordCloud
{
    class GameObjectListener : MonoBehaviour
    {
        public Action<bool> onEnableChange;
       void OnEnable()
        {
            onEnableChange?.Invoke(true);
        }

        void OnDisable()
        {
            onEnableChange?.Invoke(false);
        }
    }
}
