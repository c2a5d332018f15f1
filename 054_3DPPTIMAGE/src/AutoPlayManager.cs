using System;
using UnityEngine;

namespace _3DPPT_IMAGE
{
    /// <summary>
    /// Auto-advance timer of a photo wall: once started, calls the registered function every interval
    /// seconds with the next item index, going round the count of items.
    /// </summary>
    public class AutoPlayManager : MonoBehaviour
    {
        private int count;
        private float interval;
        private Action<PhotoWallComp, int> onAuto;
        private PhotoWallComp photoWallComp;
        private int index;
        private float elapsed;
        private bool playing;

        public void Register(int count, float interval, Action<PhotoWallComp, int> onAuto, PhotoWallComp photoWallComp)
        {
            this.count = count;
            this.interval = interval;
            this.onAuto = onAuto;
            this.photoWallComp = photoWallComp;
            index = 0;
            elapsed = 0;
        }

        public void StartAutoPlay()
        {
            elapsed = 0;
            playing = true;
        }

        public void StopAutoPlay()
        {
            playing = false;
        }

        private void Update()
        {
            if (!playing || onAuto == null || count <= 0)
                return;
            elapsed += Time.deltaTime;
            if (elapsed < interval)
                return;
            elapsed = 0;
            index = (index + 1) % count;
            onAuto(photoWallComp, index);
        }
    }
}
