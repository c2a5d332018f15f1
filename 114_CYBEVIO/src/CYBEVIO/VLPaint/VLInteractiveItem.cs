using System;
using UnityEngine;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// An object a raycaster points at: tells its listeners when a ray comes over it or leaves it
    /// and when a listened key goes down or up on it.
    /// </summary>
    public class VLInteractiveItem : MonoBehaviour
    {
        public event Action<VLRaycasterTag> OnOver;
        public event Action<VLRaycasterTag> OnOut;
        public event Action<KeyCode, RaycastHit> OnDown;
        public event Action<KeyCode, RaycastHit> OnUp;

        public bool IsOver { get; private set; }

        public void Over(VLRaycasterTag tag)
        {
            IsOver = true;
            OnOver?.Invoke(tag);
        }

        public void Out(VLRaycasterTag tag)
        {
            IsOver = false;
            OnOut?.Invoke(tag);
        }

        public void Down(KeyCode keyCode, RaycastHit hit)
        {
            OnDown?.Invoke(keyCode, hit);
        }

        public void Up(KeyCode keyCode, RaycastHit hit)
        {
            OnUp?.Invoke(keyCode, hit);
        }
    }
}
