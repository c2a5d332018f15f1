/*
 * Opens DlgExportSetting while the pointer is over the button this is attached to, and closes it
 * when the pointer leaves. In Awake the button is made interactable only if the current file has
 * pages. The opened dialog receives EnterName, gets its own sorted canvas and a raycaster, and is
 * parented under this button. Its exit click is forwarded through OnClickExit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace EltaTix
{
    public class ShowExportSetting : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Button _bindButton;
        public string EnterName;
        public event Action OnClickExit;

        public void Awake()
        {
            _bindButton = this.GetComponent<Button>();
            // When there is no current file, the null-lifted comparison is false and the button is
            // disabled.
            _bindButton.interactable = GalroRo.FileManager.Instance.CurrentFile?.PageCount > 0;
        }

        /// <summary>
        /// 鼠标进入响应
        /// </summary>
        /// <param name="eventData">数据</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (IsValid())
            {
                var item = UIManager.Instance.Open<DlgExportSetting>();
                item.EnterName = EnterName;
                item.OnClickExit += DlgExportSetting_OnClickExit;
                // With override sorting at order 1, the dialog draws on its own canvas layer, and
                // the added GraphicRaycaster lets that canvas receive pointer input.
                var canvas = item.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 1;
                item.gameObject.AddComponent<GraphicRaycaster>();
                item.transform.SetParent(this.transform, false);
            }
        }

        /// <summary>
        /// 面板出去的监听事件
        /// </summary>
        private void DlgExportSetting_OnClickExit()
        {
            OnClickExit?.Invoke();
        }

        /// <summary>
        /// 鼠标离开响应
        /// </summary>
        /// <param name="eventData">数据</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            UIManager.Instance.Close<DlgExportSetting>();
        }

        /// <summary>
        /// 检查是否可以点击
        /// </summary>
        /// <returns>可以返回真，不可以返回假</returns>
        private bool IsValid()
        {
            // An object without a Button component always counts as valid.
            return _bindButton == null || _bindButton.interactable;
        }
    }
}
