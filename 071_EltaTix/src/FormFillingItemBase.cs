/*
 * Base component for one fill choice button of type T. A click raises select, and pointer enter
 * and exit raise preview and cancel-preview. isPreview tracks whether a preview is open, so a
 * click followed by pointer exit raises select without a later cancel.
 */
namespace EltaTix
{
    using System;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    internal class FormFillingItemBase<T> : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// 打开预览回调
        /// </summary>
        public Action<T> onPreview;
        /// <summary>
        /// 取消预览回调
        /// </summary>
        public Action<T> onCancelPreview;
        /// <summary>
        /// 选中回调
        /// </summary>
        public Action<T> onSelect;

        /// <summary>
        /// Taken from the same GameObject in Awake, so the object needs a Button component.
        /// </summary>
        protected Button _btnItem;
        protected T itemData;
        /// <summary>
        /// True between pointer enter and either exit or a click. Subclasses read it to avoid
        /// changing sprites while the item is hovered.
        /// </summary>
        protected bool isPreview = false;

        protected virtual void Awake()
        {
            _btnItem = base.GetComponent<Button>();
            _btnItem.onClick.AddListener(OnClickItem);
        }
        public virtual void SetData(T data)
        {
            itemData = data;
        }
        public virtual void Highlight(T data)
        {

        }

        private void OnClickItem()
        {
            // Clearing the flag before select means the following pointer exit raises no
            // cancel-preview.
            isPreview = false;
            onSelect?.Invoke(itemData);
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            isPreview = true;
            onPreview?.Invoke(itemData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Cancel-preview fires only if a preview was open. So enter, click, exit gives preview
            // and then select only.
            var temIsPreview = isPreview;
            isPreview = false;
            if (temIsPreview)
            {
                onCancelPreview?.Invoke(itemData);
            }
        }
    }
}
