/*
 * Dropdown item toggle that keeps its list index and switches its target graphic between a blue
 * highlight and white, passing a matching select or deselect event to a MultiSelectBehaviour on
 * the same object when one exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
    public class TextInputDropdwonItemToggle:DropdownToggle
    {
        private int _index;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        /// <summary>
        /// 高亮UI
        /// </summary>
        public  void ItemSelect()
        {
            // The target graphic must carry an Image, since its color is set directly.
            targetGraphic.GetComponent<Image>().color = new Color32(84, 171, 240, 255);
            PointerEventData data = new PointerEventData(EventSystem.current);
            // Without a MultiSelectBehaviour only the color changes.
            if (GetComponent<MultiSelectBehaviour>())
            {
                GetComponent<MultiSelectBehaviour>().OnSelect(data);
            }
        }

        /// <summary>
        /// 恢复 UI
        /// </summary>
        public   void ItemDisSelect()
        {
            targetGraphic.GetComponent<Image>().color = Color.white;
            
            PointerEventData data = new PointerEventData(EventSystem.current);

            if (GetComponent<MultiSelectBehaviour>())
            {
                GetComponent<MultiSelectBehaviour>().OnDeselect(data);
            }
        }
    }
}
