/*
 * Forwards Unity pointer down and up events on its object to callbacks given to AddComponentIn; a
 * callback left null is skipped.
 */
using UnityEngine;
using System;
using SylaTec;
using EltaTix;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace EltaTix.UI.Image
{
    /// <summary>
    /// 因为PPTMouseEventHandler中鼠标有个开关，特定时候会屏蔽事件
    /// mouse up 不加开关，任何时候，都可以退出复制状态
    /// </summary>
    public class OnMouseComponent : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        System.Action<PointerEventData> onPointerUp;
        System.Action<PointerEventData> onPointerDown;
        /// <summary>
        /// The callback fields are private, so this method is the only way to set them.
        /// </summary>
        public static void AddComponentIn(Transform target, System.Action<PointerEventData> onPointerUp = null, System.Action<PointerEventData> onPointerDown = null)
        {
            var comp = target.AddComponent<OnMouseComponent>();
            comp.onPointerDown = onPointerDown;
            comp.onPointerUp = onPointerUp;
        }

        /// <summary>
        /// Because this component handles pointer down, even with no callback, Unity's event system
        /// can send it the matching pointer up.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            if(null != onPointerDown)
            {
                onPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (null != onPointerUp)
            {
                onPointerUp(eventData);
            }
        }

    }
}
