/*
 * Makes the Toggle on the same GameObject flip on every pointer click and reports the toggle's
 * object name and new state through OnToggleClickEvent. IsOn reads or writes that Toggle, giving
 * false or doing nothing when there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 使Toggle组件，能再设置帧率模式下点击触发
    /// </summary>
    public class UIToggleFrameRate : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="toggle"></param>
        /// <param name="isOn"></param>
        public delegate void OnToggleClickDelegate(string toggle, bool isOn);
        public OnToggleClickDelegate OnToggleClickEvent;
        private Toggle _frameRateToggle;
        public bool IsOn
        {
            get
            {
                return (_frameRateToggle != null) ? _frameRateToggle.isOn : false;
            }
            set
            {
                if (_frameRateToggle != null)
                {
                    _frameRateToggle.isOn = value;
                }
            }
        }
        //帧率
        public int FrameRate;
        void Awake()
        {
            // Cached once; without a Toggle here, clicks and IsOn have no effect.
            _frameRateToggle = gameObject.GetComponent<Toggle>();
        }

        /// <summary>
        /// No button filter, so any mouse button flips the toggle; the event receives the state
        /// after the flip.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (_frameRateToggle != null)
            {
                _frameRateToggle.isOn = !_frameRateToggle.isOn;
                if (OnToggleClickEvent != null)
                {
                    OnToggleClickEvent(_frameRateToggle.name, _frameRateToggle.isOn);
                }
            }
        }
    }
}
