/*
 * Resizes a RectTransform to a requested size with optional width limits and tells NoteManager the
 * resulting width. A single lazily created instance is shared, guarded by double-checked locking
 * on a static lock object.
 */
using UnityEngine;

namespace EltaTix
{
    internal class PageViewScaleControl
    {
        #region 单例
        /// <summary>
        /// 锁
        /// </summary>
        private static readonly object locker = new object();

        private static PageViewScaleControl instance = null;

        private PageViewScaleControl() { }

        public static PageViewScaleControl Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new PageViewScaleControl();
                        }
                    }
                }
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// Returns Vector2.zero when the target is null or its sizeDelta already equals the
        /// unclamped request; otherwise returns the clamped size. A negative limit disables that
        /// clamp, and only one clamp applies, the minimum checked first. Example: min 300, max 800,
        /// request 200×500 gives 300×500.
        /// </summary>
        public Vector2 SetTargetSize(RectTransform transTarget, Vector2 targetSize, float mixWdith = 0.0f, float maxWidth = 0.0f)
        {
            Vector2 returnVec = Vector2.zero;
            if (transTarget != null && transTarget.sizeDelta != targetSize)
            {
                if (mixWdith >= 0 && targetSize.x <= mixWdith)
                {
                    targetSize = new Vector2(mixWdith, targetSize.y);
                }
                else if (maxWidth >= 0 && targetSize.x >= maxWidth)
                {
                    targetSize = new Vector2(maxWidth, targetSize.y);
                }
                // Clamping can make the final size equal the current one, so the size is written
                // and NoteManager notified only on a real change.
                if (transTarget.sizeDelta != targetSize)
                {
                    transTarget.sizeDelta = targetSize;
                
                    NoteManager.Instance.AdaptNoteNarrowWidth(targetSize.x);
                }
                returnVec = targetSize;
            }
            return returnVec;
        }
        
    }
}
