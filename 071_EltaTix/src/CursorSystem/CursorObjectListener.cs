/*
 * Reports its GameObject through onDisableAction when disabled or destroyed, letting CursorManager
 * drop cursors bound to it.
 */
using UnityEngine;
using System;

namespace EltaTix.CursorSystem
{
    internal class CursorObjectListener : MonoBehaviour
    {
        public Action<GameObject> onDisableAction;

        void OnDisable()
        {
            if (onDisableAction != null)
            {
                onDisableAction(gameObject);
            }
        }
    }
}
