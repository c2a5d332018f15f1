/*
 * Deletes a text item that has no text and no background once the selection moves away from it in
 * Edit mode. Awake records the frame the component was created in. While enabled, the component
 * listens for selection changes. On each change it checks the selection state from the previous
 * change before it updates that state. So deletion needs the item to have been selected before and
 * to be missing from the new list.
 */
using System.Collections.Generic;
using Autofac;
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using GalroRo;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 对于漂浮文字，打字机状态下，将一些没有设置文字，并且没有设置文字背景的漂浮文字自动删除。
    /// </summary>
    class AutoDeleteText : MonoBehaviour
    {
        /// <summary>
        /// Frame of Awake; a selection change in that same frame is ignored, so a text created this
        /// frame is not deleted at once.
        /// </summary>
        private int _createFrameCount = 0;
        private ItemText _itemText = null;
        bool prevIsSelect = false;
        private ItemText thisItemText
        {
            get
            {
                // Looked up once and cached; a null result is looked up again on the next access.
                return _itemText ?? (_itemText = FileManager.Instance.GetItem(gameObject) as ItemText);
            }
        }
        private void Awake()
        {
            _createFrameCount = Time.frameCount;
        }

        private void OnEnable()
        {
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged += OnSelectedItemsChange;
        }

        private void OnDisable()
        {
            RemoveListener();
        }

        private void OnSelectedItemsChange(List<BaseInstance> items)
        {
            ItemText itemText = thisItemText;
            
            // Every condition must hold: it was selected at the previous change, its text is null
            // or empty, its background type is 0, this is not its creation frame and the state is
            // Edit.
            if (prevIsSelect && itemText != null && string.IsNullOrEmpty(itemText.Text) && itemText.effectBackTypeEnum == 0 && _createFrameCount != Time.frameCount && PPTStateManager.Instance.CurState == FSMStateEnum.Edit)
            {
                // A null list counts as nothing being selected.
                if (items == null || items.IndexOf(itemText) < 0)
                {
                    if (Text3DInputUtility.Instance.isFocus && Text3DInputUtility.Instance.itemText == itemText)
                    {
                        Text3DInputUtility.Instance.DeactivateInput();
                    }
                    // Unsubscribed first, so later selection changes no longer reach this
                    // component.
                    RemoveListener();
                    var itemDatas = new List<BaseInstance>() { itemText };
                    // The deletion is reported while the item is still on the page; RemoveItem
                    // then takes it off.
                    DependencyInjection.Container.Resolve<ArtificialOperationItem>().OnDeleteItems(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemDatas);
                    FileManager.Instance.RemoveItem(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, itemDatas);
                }
            }
            //处于打字机状态，并且文字没有背景，单击选择其它地方，自动删除文字
            if (itemText != null && items != null)
            {
                // Set after the check above, so the check always sees the previous change; a null
                // list leaves it unchanged.
                prevIsSelect = items.IndexOf(itemText) >= 0;
            }
        }

        private void RemoveListener()
        {
            DependencyInjection.Container.Resolve<ItemSelection>().onSelectedItemsChanged -= OnSelectedItemsChange;
        }
    }
}
