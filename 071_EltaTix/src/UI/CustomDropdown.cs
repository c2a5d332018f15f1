/*
 * A Dropdown that adds a registered CustomDropdownItem component to each option row as the list is
 * built and hands it the matching option. While the list is open it flips the Arrow child, raises
 * show and hide events, and puts the blocker on the UI layer. It opens only on left clicks.
 */
using System;
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.UI
{
    internal class CustomDropdown : Dropdown
    {
        /// <summary>
        /// Null until RegistItemType runs; until then, rows are built without an extra component.
        /// </summary>
        private Type _itemComType;

        /// <summary>
        /// Advances through options as rows are created and wraps to 0 after the last. With 3
        /// options, rows get 0, 1 and 2, and the next opening starts again at 0.
        /// </summary>
        protected int _index;


        public UnityEvent onShowDropDownList = new UnityEvent();

        public UnityEvent onHideDropDownList = new UnityEvent();

        public void RegistItemType<T>() where T : CustomDropdownItem
        {
            _itemComType = typeof(T);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when options is null or value is not below the option
        /// count.
        /// </summary>
        public OptionData GetOptionData(int value){
             if(null != options && options.Count > value)
                 return options[value];
             else
                 throw new ArgumentOutOfRangeException("value");
        }

        protected override DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            DropdownItem dropdownItem = base.CreateItem(itemTemplate);
            if (null != _itemComType)
            {
                Component comp = dropdownItem.gameObject.AddComponent(_itemComType);
                var item = (comp as CustomDropdownItem);
                // The option is taken by creation order, not by the row's own index, so rows must
                // be created once per option, in order, for each opening.
                item.SetData(options[_index++]);
                if (_index == this.options.Count)
                    _index = 0;
            }
            return dropdownItem;
        }

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            // The arrow is mirrored vertically while the list is open; DestroyBlocker restores it
            // to scale one.
            Transform arrow = transform.Find("Arrow");
            if (arrow != null)
            {
                arrow.transform.localScale = new Vector3(1, -1, 1);
            }
            // Listeners hear about the opening before the base blocker exists.
            onShowDropDownList?.Invoke();
            GameObject go = base.CreateBlocker(rootCanvas);
            // LayerId.UI is the layer EventListener.IsHoverUI looks for, so a pointer over the
            // blocker counts as over UI.
            go.layer = LayerId.UI;
         
            return go;
        }

        protected override void DestroyBlocker(GameObject blocker)
        {
            base.DestroyBlocker(blocker);

            Transform arrow = transform.Find("Arrow");
            if (arrow != null)
            {
                arrow.transform.localScale = Vector3.one;
            }

            onHideDropDownList?.Invoke();
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Right and middle clicks do not open the list.
            if(eventData.button == PointerEventData.InputButton.Left)
            {
                base.OnPointerClick(eventData);
            }   
        }
    }

    public class CustomDropdownItem : MonoBehaviour
    {
        public void SetData(Dropdown.OptionData data)
        {
            RefreshData(data);
        }

        protected virtual void RefreshData(Dropdown.OptionData data)
        {
        }
    }
}
