using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// The outline's width panel beside the colour dialog. Hovering a width reports it through onBtnEnterEvent, leaving
    /// through onBtnExitEvent, and a click through onBtnClickEvent, then the panel closes.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlglinewidth.ab")]
    public class DlgLineWidth : DlgColorEditChild
    {
        public class LineWidthEvent : UnityEvent<float> { }

        public LineWidthEvent onBtnEnterEvent = new LineWidthEvent();
        public LineWidthEvent onBtnExitEvent = new LineWidthEvent();
        public LineWidthEvent onBtnClickEvent = new LineWidthEvent();

        /// <summary>
        /// The widths offered, in the outline's own units (a new outline gets 1).
        /// </summary>
        private static readonly float[] Widths = new float[] { 0.25f, 0.5f, 0.75f, 1f, 1.5f, 2.25f, 3f, 4.5f, 6f };

        private RectTransform _containerRT;
        private List<LineSpacingItem> _items = new List<LineSpacingItem>();

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.Find("Container") as RectTransform;
            // Each width gets an entry, a menu entry like the line-spacing menu's.
            List<GameObject> clones = CloneItems(Widths.Length);
            for (int i = 0; i < Widths.Length; i++)
            {
                GameObject itemGO = clones[i];
                LineSpacingItem item = itemGO.AddComponent<LineSpacingItem>();
                item.SetData(Widths[i], Widths[i].ToString());
                item.onMouseEnter += OnMouseEnter;
                item.onMouseExit += OnMouseExit;
                item.onMouseClick += OnBtnClick;
                _items.Add(item);
            }
        }

        public void SetPos(Vector2 anchorPos)
        {
            _containerRT.anchoredPosition = anchorPos;
        }

        /// <summary>
        /// Checks the entry of the outline's current width; none when it is not one of the listed widths.
        /// </summary>
        public void SetDefault(float width)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Select(Mathf.Approximately(_items[i].lineSpacing, width));
            }
        }

        private void OnMouseEnter(float width)
        {
            onBtnEnterEvent.Invoke(width);
        }

        private void OnMouseExit(float width)
        {
            onBtnExitEvent.Invoke(width);
        }

        private void OnBtnClick(float width)
        {
            onBtnClickEvent.Invoke(width);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseLineWidth]);
            CloseSelf();
        }
    }
}
