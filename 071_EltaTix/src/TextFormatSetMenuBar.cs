/*
 * Drives two buttons: insert text and "more text", which opens a dialog placed just below the
 * button. Both buttons are enabled only while the text selection collects at least one edit item
 * text. While this bar is enabled it listens for items added through the file manager and cancels
 * any pending drag-to-create text. Both actions record the same statistic event and tell the two
 * apart by OperateType.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Autofac;
using PriviZo.Statistic;
using System.Collections.Generic;
using SylaTec;

namespace EltaTix
{
    internal sealed class TextFormatSetMenuBar : MenuBarBase
    {
        private Button _btnText;
        private Button _btnMoreText;

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // The insert button is looked up by hierarchy path and stays null if that path is
            // missing. Interactable is then called with the null field.
            Transform btnTextTransform = base.transform.Find("InsertText/BtnInsertText");
            if (btnTextTransform != null)
            {
                _btnText = btnTextTransform.gameObject.GetComponent<Button>();
                if (_btnText != null)
                {
                    _btnText.onClick.AddListener(() => { OnText(); });
                }
            }

            _btnMoreText = BindButton("BtnMoreText", null);
            if (_btnMoreText != null)
            {
                // The extend panel handles the click and calls OnMoreText, which returns the
                // dialog it opened.
                var comp = _btnMoreText.gameObject.AddComponent<ButtonExtendPanel>();
                comp.onClick = OnMoreText;
            }
            else
            {
                Debug.LogError(" ## Uni Output ## cls:TextFormatSetMenuBar func:OnInitialise info: not found Btn More Txt ");
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RefreshPanel();
            // The subscription is paired with the removal in OnDisable, so repeated enable cycles
            // do not stack handlers.
            GalroRo.FileManager.Instance.OnItemAdded += OnItemAdded;
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            GalroRo.FileManager.Instance.OnItemAdded -= OnItemAdded;

        }

        protected override void RefreshPanel()
        {
            base.RefreshPanel();
            // With no edit item text collected, both buttons are disabled.
            InteractableAll(Autofac.DependencyInjection.Container.Resolve<TextSelection>().CollectEditItemText().Count > 0);
        }

        protected override void InteractableAll(bool interactable)
        {
            base.InteractableAll(interactable);
            Interactable(_btnText, interactable);
            Interactable(_btnMoreText, interactable);
        }

        private void OnText()
        {
            Text3DUtility.CreateTextByDirection(PriviZo.FlyingText3D.TextDirection.Horizontal);

            // Statistic for insert textbox.
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.TextMenu_InsertText),
                new Dictionary<string, string>() { { "OperateType", "CommonInsert" } });
        }

        /// <summary>
        ///  打开文本菜单条事件回调
        /// </summary>
        /// <returns></returns>
        private DlgBase OnMoreText()
        {
            Vector3[] vector = new Vector3[4];

            (_btnMoreText.transform as RectTransform).GetWorldCorners(vector);
            // GetWorldCorners fills bottom-left first, so the anchor is taken from the button's
            // bottom-left corner.
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, vector[0]);

            screenPoint.x -= 4;
            // Example: with Screen.height 1080 and the corner at screen y 1000, y becomes 1000 -
            // 1082 = -82, an offset measured from the top edge that sits 2 pixels below the
            // button. The x value moves 4 pixels left.
            screenPoint.y -= Screen.height + 2;

            DlgMoreText dlgMore = UIManager.Instance.Open<DlgMoreText>();
            dlgMore.SetAnchorPosition(screenPoint);

            // Statistic for more text.
            StatisticManager.Instance.StatisticEventMap(StatisticEventImpl.Instance.GetEventId(StatisticEventType.TextMenu_InsertText),
                new Dictionary<string, string>() { { "OperateType", "MoreInsert" } });
            return dlgMore;
        }

        private void OnItemAdded(object sender, GalroRo.ItemAddEventArgs e)
        {
            // Any newly added item ends an in-progress drag-to-create text operation.
            Text3DUtility.OnCancelDragCreateText();
        }
    }
}
