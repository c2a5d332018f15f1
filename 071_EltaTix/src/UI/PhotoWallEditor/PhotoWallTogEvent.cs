/*
 * Tracks whether the pointer is over this photo wall toggle. From Start onward, it forwards each
 * change of tog's value to callback, along with calldata.
 */
using EltaTix;
using SylaTec;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.UI.PhotoWallEditor
{
    public class PhotoWallTogEvent : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Passed back unchanged as the first argument of every callback call.
        /// </summary>
        public object[] calldata = null;
        public Toggle tog = null;
        public RawImage raw = null;
        public RectTransform rect = null;
        public Text text = null;
        public UnityEngine.Events.UnityAction<object[], bool> callback = null;

        /// <summary>
        /// True between a pointer enter and the following exit; other code reads it through
        /// IsHover.
        /// </summary>
        private bool _isHover = false;

        public bool IsHover
        {
            get { return _isHover; }
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            _isHover = false;
        }

        private void Onclick(bool value)
        {
            if (null != callback)
            {
                callback(calldata, value);
            }
        }

        void Start()
        {
            // The listener is added once, in Start, so value changes made before Start are not
            // forwarded.
            tog.onValueChanged.AddListener(Onclick);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isHover = true;
        }
    }
}
