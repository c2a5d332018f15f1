/*
 * Drives one row of the action list. It finds its child widgets by name, shows the action's
 * localized name, icon and sequence number, and switches between the preview and stop-preview
 * buttons. InitAwakeItem registers listeners for right clicks, action start, revert and complete
 * events, and toggle changes, and DestoryItem removes them, so the two lists must stay paired. The
 * preview and stop buttons call the edit action control directly. The action events flip the
 * buttons back when the action held by this row finishes or is reverted. A right click and the
 * down button both open a context menu with a delete entry.
 */
using System.Collections.Generic;
using System.Linq;
using BasicOperation;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Autofac;
using PriviZo.InputEvent;
using GalroRo;
using SylaTec;
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using MultiLanguage;
using PriviZo.Model;
using ActionData = PriviZo.ActionComponent.ActionData;
using PriviZo.Statistic;

namespace EltaTix
{
    public class ActionWindowTreeItem : UIDragItem
    {

        /// <summary>
        /// Last value given to SetNumber; a negative value means no number is shown.
        /// </summary>
        int _number;

        Text textNumber;
        Image imgIcon;
        Text textName;
        Button btnPreview;

        Button btnStopPreview;

        Button btnDown;

        Transform transSelectBG;
        Transform transHoverBG;

        protected override void InitAwakeItem()
        {
            base.InitAwakeItem();

            // Children are found by fixed names; if one is missing, Find returns null and the
            // chained GetComponent or a later SetActive throws, so renamed prefab children need
            // matching names here.
            transSelectBG = transform.Find("SelectBG");
            transHoverBG = transform.Find("HoverBG");

            textNumber = transform.Find("Number").GetComponent<Text>();

            imgIcon = transform.Find("Image").GetComponent<Image>();

            textName = transform.Find("Name").GetComponent<Text>();
            // RefreshActionName writes only into an empty label, so clearing it here lets that
            // call fill the name.
            textName.text = string.Empty;

            btnPreview = transform.Find("BtnPreview").GetComponent<Button>();
            btnPreview.onClick.AddListener(OnBtnPreviewClick);

            btnStopPreview = transform.Find("BtnStopPreview").GetComponent<Button>();
            btnStopPreview.onClick.AddListener(OnBtnStopPreviewClick);
            btnDown = transform.Find("BtnDown").GetComponent<Button>();
            btnDown.onClick.AddListener(OnBtnDownClick);
            MouseManager.Instance.AddMouseEventListener(EMouseEvent.Click, EMouseKey.Right, OnMouseRightClickUp);
            // Start shows the stop button; revert and complete both restore the preview button for
            // the matching action.
            ActionModuleEvent.OnReadPlayActionEvent.AddListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.AddListener(OnActionCompeleted);
            ActionModuleEvent.OnActionCompleteEvent.AddListener(OnActionCompleted);

            ActionItemManager.Instance.onToggleValueChanged += OnToggleValueChanged;
            transSelectBG.gameObject.SetActive(false);
            transHoverBG.gameObject.SetActive(false);
            // If treeData is not set yet, this call does nothing.
            RefreshActionName();
        }

        protected override void DestoryItem()
        {
            base.DestoryItem();
            MouseManager.Instance.RemoveMouseEventListener(EMouseEvent.Click, EMouseKey.Right, OnMouseRightClickUp);
            ActionModuleEvent.OnReadPlayActionEvent.RemoveListener(OnActionStart);
            ActionModuleEvent.OnActionRevertEvent.RemoveListener(OnActionCompeleted);
            ActionModuleEvent.OnActionCompleteEvent.RemoveListener(OnActionCompleted);
            ActionItemManager.Instance.onToggleValueChanged -= OnToggleValueChanged;
     }


        void OnActionCompeleted(ActionData actionData)
        {
            if (actionData != null && treeData != null && treeData.data != null)
            {
                if (actionData == (treeData.data as ActionData))
                {
                    btnPreview.gameObject.SetActive(true);
                    btnStopPreview.gameObject.SetActive(false);
                }

            }
        }

        void OnActionStart(ActionData data)
        {
            if (treeData?.data !=null)
            {
                if (data == (treeData.data as ActionData))
                {
                    btnPreview.gameObject.SetActive(false);
                    btnStopPreview.gameObject.SetActive(true);
                }

            }
        }


        void RefreshActionName()
        {
            if (treeData != null && treeData.data != null && treeData.data is ActionData)
            {
                // Everything below, including icon and number, runs only while the label is empty,
                // so a row is filled once.
                if (textName != null && string.IsNullOrEmpty(textName.text))
                {
                    ActionData data = treeData.data as ActionData;
                    string templateId = data.actionTemplateId;

                    // This plain name is replaced a few lines below by the string looked up
                    // through the language key.
                    textName.text = ActionHelper.GetActionName(templateId);

                    // The helper keeps the fallback name and the key, and the visible text is then
                    // taken from the language manager for that key.
                    MultiLanguageHelper multiLanguageHelper = textName.gameObject.AddComponent<MultiLanguageHelper>();
                    multiLanguageHelper.SimplifiedChineseContent = ActionHelper.GetActionName(templateId);
                    multiLanguageHelper.MultiLanguageKey = ActionHelper.GetActionNameKey(templateId);
                    textName.text = MultiLanguageManager.Instance.GetStringByID(multiLanguageHelper.MultiLanguageKey);


                    string imgName = ActionHelper.GetActionImageName(templateId);
                    if (!string.IsNullOrEmpty(imgName))
                    {                       
                        // For multi-type templates the icon name depends on whether the page item
                        // bound to this action is an ItemModel.
                        if (ExtendActionHelper.IsMultiType(data.actionTemplateId))
                        {
                            BaseInstance baseData = FileManager.Instance.CurrentFile.CurrentPage.GetItemByAction(data);
                            imgName = ExtendActionHelper.CheckImageName(baseData is ItemModel, imgName);
                        }
                        ActionHelper.ReplaceActionIcon(imgIcon, imgName);
                    }
                    // SetNumber can run before this label is found, so the saved _number is
                    // applied here; a negative number shows nothing.
                    textNumber.text = _number<0?string.Empty:_number.ToString();
                }
            }
        }

        public override void Select()
        {
            base.Select();
            // Showing the selected background hides the hover one, so the two never appear
            // together.
            if (transSelectBG)
            {
                transSelectBG.gameObject.SetActive(true);
            }
            if (transHoverBG)
            {
                transHoverBG.gameObject.SetActive(false);
            }
        }

        public override void Deselect()
        {
            base.Deselect();            
            if (transSelectBG)
            {
                transSelectBG.gameObject.SetActive(false);
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // The SelectionManager selection is cleared before the base handling, and the
            // ActionSelection from the dependency container is told of the click afterwards.
            SelectionManager.Instance.ClearSelection();
            base.OnPointerDown(eventData);
            DependencyInjection.Container.Resolve<ActionSelection>().Click();
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);

            // The hover background appears only on unselected rows, while OnPointerExit always
            // hides it.
            if (!isSelected)
            {
                transHoverBG.gameObject.SetActive(true);
            }
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);

            transHoverBG.gameObject.SetActive(false);
        }

        #region 鼠标事件

        void OnMouseRightClickUp(MouseManager.ResonseInfo eventinfo)
        {
            if (eventinfo.objTarget != null)
            {
                // The mouse listener is global, so every row receives each right click; IsChildOf
                // is true for this row and its descendants, which limits the menu to the row that
                // was hit.
                if (eventinfo.objTarget.transform.IsChildOf(transform))
                {
                    MenuItemDeleteAction menuItemDeleteAction = new MenuItemDeleteAction();
                    menuItemDeleteAction.IsActive = true;

                    var elements = new List<MenuElement>();
                    elements.Add(menuItemDeleteAction);
                    var dlg = UIManager.Instance.Open<DlgContextMenu>();
                    dlg.CreateMenu(elements, false);
                    dlg.SetPosition(transform);
                }
            }
        }

        void OnBtnDownClick()
        {
            // A pointer-down event at the mouse position is sent to this row only when it is among
            // the UI objects under the pointer, so the row's own OnPointerDown runs before the
            // menu opens.
            PointerEventData point = new PointerEventData(EventSystem.current);
            point.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var results = Tools.GetPointerOverUIObject();
            for (int i = 0; i < results.Count; i++)
            {
                if (gameObject == results[i].gameObject)
                {
                    ExecuteEvents.Execute(results[i].gameObject, point, ExecuteEvents.pointerDownHandler);
                }
            }
            // This is the same one-entry delete menu as the right-click path, placed at this row.
            MenuItemDeleteAction menuItemDeleteAction = new MenuItemDeleteAction();
            menuItemDeleteAction.IsActive = true;

            var elements = new List<MenuElement>();
            elements.Add(menuItemDeleteAction);
            var dlg = UIManager.Instance.Open<DlgContextMenu>();
            dlg.CreateMenu(elements, false);
            dlg.SetPosition(transform);
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_Morechoice]);
        }

        #endregion

        void OnBtnStopPreviewClick()
        {
            // The buttons switch back at once; the rollback is skipped when no file or page is
            // open or the row holds no ActionData.
            btnPreview.gameObject.SetActive(true);
            btnStopPreview.gameObject.SetActive(false);
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                ActionData actionData = treeData.data as ActionData;
                if (actionData != null)
                {
                    ((BaseActionControl)EditActionControl.Instance).RollbackAction(actionData);
                }

            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_StopPreviewAction]);
        }

        void OnBtnPreviewClick()
        {
            // The buttons switch before the preview call; the start, complete and revert events
            // later set them again for this action.
            btnPreview.gameObject.SetActive(false);
            btnStopPreview.gameObject.SetActive(true);

            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                ActionData actionData = treeData.data as ActionData;
                if (actionData != null)
                {
                    EditActionControl.Instance.PreviewAction(actionData);
                }

            }
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ActionWindow_PreviewAction]);
        }

        /// <summary>
        /// Handles the complete event with the same effect that OnActionCompeleted has for the
        /// revert event.
        /// </summary>
        void OnActionCompleted(ActionData actionData)
        {
            if (actionData != null && treeData != null && treeData.data is ActionData)
            {
                if ((treeData.data as ActionData) == actionData)
                {
                    btnPreview.gameObject.SetActive(true);
                    btnStopPreview.gameObject.SetActive(false);
                }

            }
        }
        void OnToggleValueChanged(bool value, ActionData action)
        {
            // The comparison is action == (treeData?.data as ActionData), so a null action also
            // matches a row with no data.
            if (action == treeData?.data as ActionData)
            {
                if(value)
                {
                    Select();
                }
                else
                {
                    Deselect();
                }
            }
        }
        public void SetNumber(int pageNumber)
        {
            _number = pageNumber;
            // The number is stored even when the label is not found yet, so RefreshActionName can
            // show it later.
            if (textNumber != null)
            {
                textNumber.text = pageNumber < 0 ? string.Empty : pageNumber.ToString();
            }
        }
    }
}
