/*
 * Keeps a panel centered in its parent across resolution changes. On the first run it changes
 * centered anchors to top-left and saves the old anchored position as an offset. Each later run
 * places the panel at the parent's half size plus that offset. It runs once in Awake and again on
 * every resolution-change event, and it unsubscribes in OnDestroy.
 */
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 中心对称界面适配器,主要用于专门针对分辨率大小变化
    /// </summary>
    internal class UIMiddleCenterAdapter : MonoBehaviour
    {
        /// <summary>
        /// Captured only when the anchors are still centered. Once they become top-left the check
        /// fails, so later calls keep the first offset, and a panel that never had centered anchors
        /// uses zero.
        /// </summary>
        private Vector2 _originAnchorPos = new Vector2(0, 0);//原始锚点坐标，为了兼容以前的数据只能复用原始位置

        private void Awake()
        {
            //将适配器加到界面时马上调整位置
            UIResolutionViewer.Instance.OnResolutionChanged += Instance_OnResolutionChanged;
            FixMiddleCenter();
        }

        private void Instance_OnResolutionChanged(object sender, ResolutionArgs e)
        {
            FixMiddleCenter();
        }

        private void OnDestroy()
        {
            UIResolutionViewer.Instance.OnResolutionChanged -= Instance_OnResolutionChanged;
        }

        private void FixMiddleCenter()
        {
            if (transform.parent != null && transform.parent is RectTransform && transform is RectTransform)
            {
                RectTransform parentRect = transform.parent as RectTransform;
                RectTransform selfRect = transform as RectTransform;

                try
                {
                    //如果界面锚点设置为中心点
                    if (selfRect.anchorMin.x == 0.5f && selfRect.anchorMin.y == 0.5f
                        && selfRect.anchorMax.x == 0.5f && selfRect.anchorMax.y == 0.5f)
                    {
                        //设置新的锚点坐标
                        _originAnchorPos = selfRect.anchoredPosition;
                        selfRect.anchorMin = new Vector2(0, 1);
                        selfRect.anchorMax = new Vector2(0, 1);
                    }

                    // Example: a 1920x1080 parent with a saved offset of (100, -50) gives the
                    // position (1060, -590).
                    float targetX = Mathf.RoundToInt(parentRect.rect.width / 2);
                    float targetY = -Mathf.RoundToInt(parentRect.rect.height / 2);

                    if (selfRect.anchoredPosition.x != targetX || selfRect.anchoredPosition.y != targetY)
                    {
                        //WARRING: 这个代码导致资源端位置发生变化
                        //暂时认为是有问题的，目的是为了兼容分辨率变化的情况，强制更新位置到最近分辨率最适配的位置
                        //使用原始界面锚点加上绝对位置偏移的方式组成最终的目标锚点位置
                        selfRect.anchoredPosition = new Vector2(targetX + _originAnchorPos.x, targetY + _originAnchorPos.y);
                    }
                }
                catch
                {
                    //ignore
                }
            }
        }
    }
}
