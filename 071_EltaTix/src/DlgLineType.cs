/*
 * Fills the dash-type panel when the dialog enters. Each clone gets its label and a
 * UIShapeItemBase initialised with one DashedLineData. That component's preview, cancel and click
 * callbacks come back here as ShapeItemDataBase and are cast to DashedLineData before the dialog's
 * UnityEvents fire. SetDefault marks entries by id, and, like SetPos, it uses what OnEnter built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SylaTec;
using PriviZo.ShapeComponent;
using NSVGImporter.Data;

namespace EltaTix
{
    /// <summary>
    /// The outline's dash-type panel beside the colour dialog: one entry a dash type of the shape catalogue. Hovering an
    /// entry reports it through onBtnEnterEvent, leaving through onBtnExitEvent, and a click through onBtnClickEvent,
    /// then the panel closes.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlglinetype.ab")]
    public class DlgLineType : DlgColorEditChild
    {
        public class LineTypeEvent : UnityEvent<DashedLineData> { }

        public LineTypeEvent onBtnEnterEvent = new LineTypeEvent();
        public LineTypeEvent onBtnExitEvent = new LineTypeEvent();
        public LineTypeEvent onBtnClickEvent = new LineTypeEvent();

        private RectTransform _containerRT;
        private List<UIShapeItemBase> _items = new List<UIShapeItemBase>();

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.Find("Container") as RectTransform;
            // Each dash type gets an entry.
            List<DashedLineData> listData = ShapeInfo.Instance.ListDashedLineData;
            List<GameObject> clones = CloneItems(listData.Count);
            for (int i = 0; i < listData.Count; i++)
            {
                GameObject itemGO = clones[i];
                // The label comes straight from the catalogue's description and is written before
                // the component is added.
                itemGO.transform.FindDeepChildComponent<Text>("Text").text = listData[i].description;
                UIShapeItemBase item = itemGO.AddComponent<UIShapeItemBase>();
                item.Init(listData[i]);
                item.onPreview = OnPreview;
                item.onCancelPreview = OnCancelPreview;
                // A click also counts a statistic and closes the panel (OnClickItem); hovering
                // does neither.
                item.OnClick.AddListener(OnClickItem);
                _items.Add(item);
            }
        }

        public void SetPos(Vector2 anchorPos)
        {
            _containerRT.anchoredPosition = anchorPos;
        }

        /// <summary>
        /// Marks the entry of the shape's current dash type.
        /// </summary>
        public void SetDefault(DashedLineData data)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // Entries are matched by id, not by reference, so a DashedLineData from another
                // list with the same id still marks its entry; every other entry is set back to
                // normal.
                if (_items[i].itemData.id == data.id)
                {
                    _items[i].MarkItemSelected();
                }
                else
                {
                    _items[i].SetItemNormal();
                }
            }
        }

        private void OnPreview(ShapeItemDataBase data)
        {
            // Every entry was built from a DashedLineData, so the cast holds; data of any other
            // type would arrive as null.
            onBtnEnterEvent.Invoke(data as DashedLineData);
        }

        private void OnCancelPreview(ShapeItemDataBase data)
        {
            onBtnExitEvent.Invoke(data as DashedLineData);
        }

        private void OnClickItem(ShapeItemDataBase data)
        {
            onBtnClickEvent.Invoke(data as DashedLineData);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseLineType]);
            // Listeners have already run when the panel closes.
            CloseSelf();
        }
    }
}
