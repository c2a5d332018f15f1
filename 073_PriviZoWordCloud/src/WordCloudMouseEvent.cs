/*
 * Forwards Unity's mouse callbacks for this object's collider to three UnityEvents, which can be
 * wired in the Inspector or replaced through the properties. FormerlySerializedAs lets values
 * saved under the public names load into the private fields.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PriviZo.WordCloud
{
    /// <summary>
    /// 鼠标状态改变监听
    /// </summary>
    public class WordCloudMouseEvent : MonoBehaviour
    {
        /// <summary>
        /// 鼠标事件
        /// </summary>
        [Serializable]
        public class MouseEvent : UnityEvent { }

        /// <summary>
        /// 鼠标进入状态改变监听
        /// </summary>
        [FormerlySerializedAs("onMouseEnter")]
        [SerializeField]
        private MouseEvent _onMouseEnter = new MouseEvent();
        /// <summary>
        /// 鼠标进入状态改变监听
        /// </summary>
        public MouseEvent onMouseEnter { get { return _onMouseEnter; } set { _onMouseEnter = value; } }

        /// <summary>
        /// 鼠标在状态改变监听
        /// </summary>
        [FormerlySerializedAs("onMouseOver")]
        [SerializeField]
        private MouseEvent _onMouseOver = new MouseEvent();
        /// <summary>
        /// 鼠标在状态改变监听
        /// </summary>
        public MouseEvent onMouseOver { get { return _onMouseOver; } set { _onMouseOver = value; } }

        /// <summary>
        /// 鼠标离开状态改变监听
        /// </summary>
        [FormerlySerializedAs("onMouseExit")]
        [SerializeField]
        private MouseEvent _onMouseExit = new MouseEvent();
        /// <summary>
        /// 鼠标离开状态改变监听
        /// </summary>
        public MouseEvent onMouseExit { get { return _onMouseExit; } set { _onMouseExit = value; } }


        /// <summary>
        /// 鼠标进入状态
        /// </summary>
        private void OnMouseEnter()
        {
            // Unity calls this once when the pointer starts to be over the collider.
            onMouseEnter.Invoke();
        }
        /// <summary>
        /// 鼠标位状态
        /// </summary>
        private void OnMouseOver()
        {
            // Unity calls this every frame while the pointer stays over the collider, so listeners
            // here run again and again.
            onMouseOver.Invoke();
        }
        /// <summary>
        /// 鼠标离开状态
        /// </summary>
        private void OnMouseExit()
        {
            // Unity calls this once when the pointer leaves the collider.
            onMouseExit.Invoke();
        }
    }
}
