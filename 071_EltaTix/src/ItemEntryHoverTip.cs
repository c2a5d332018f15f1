/*
 * Hover source for a sidebar item. Init stores a title, an asset bundle path and a component type.
 * When the base class asks for a tip panel, CreateTipPanel opens DlgItemEntryTip at this item's
 * bottom-left corner, passes those values, and routes the tip's pointer enter and exit to the base
 * handlers.
 */
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 左边侧边栏Item的悬浮显示节点
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    class ItemEntryHoverTip : MouseHoverBase
    {
        string _title;
        string _abPath;
        System.Type _componentType;

        public void Init(string title, string abPath, System.Type componentType)
        {
            _title = title;
            _abPath = abPath;
            _componentType = componentType;
        }

        protected override DlgBase CreateTipPanel()
        {
            DlgItemEntryTip dlg = UIManager.Instance.Open<DlgItemEntryTip>();

            Vector3[] corners = new Vector3[4];
            (transform as RectTransform).GetWorldCorners(corners);

            Vector2 showPos = RectTransformUtility.WorldToScreenPoint(SylaTec.CameraManager.UICamera, corners[0]);
            // Subtracting Screen.height makes y relative to the top edge, e.g. a corner at y 300
            // on a 1080-pixel screen becomes -780.
            showPos.y -= Screen.height;
            dlg.SetPanel(showPos, _title, _abPath, _componentType);
            dlg.onPointerEnter += OnEnterShowingTipPanel;
            dlg.onPointerExit += OnExitShowingTipPanel;
            return dlg;
        }
    }
}
