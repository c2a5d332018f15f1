/*
 * Builds the arrow panel's entries when the dialog enters. Each ordered pair of the catalogue's
 * arrow types gets one cloned entry, and each entry gets an ArrowStyleItem that holds its pair and
 * raises plain Actions on pointer enter, exit and click. The dialog turns those Actions into its
 * own UnityEvents, so listeners receive the pair without touching the entries; a click also
 * records a statistic and closes the panel. SetAnchorPosition and SetDefaultArrowType use the
 * container and entries that OnEnter finds and builds, so they only take effect after it has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using SylaTec;
using PriviZo.ShapeComponent;
using NSVGImporter.Data;

namespace EltaTix
{
    /// <summary>
    /// The line's arrow panel beside the colour dialog: one entry for each pair of the catalogue's arrow ends, front
    /// first. Hovering an entry reports its ends through onMouseEnter, leaving through onMouseExit, and a click through
    /// onMouseClick, then the panel closes.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgarrowstyle.ab")]
    public class DlgArrowStyle : DlgColorEditChild
    {
        /// <summary>
        /// A non-generic subclass, so the event can be created and kept as a serialized field.
        /// </summary>
        public class ArrowStyleEvent : UnityEvent<ShapeArrowType, ShapeArrowType> { }

        public ArrowStyleEvent onMouseEnter = new ArrowStyleEvent();
        public ArrowStyleEvent onMouseExit = new ArrowStyleEvent();
        public ArrowStyleEvent onMouseClick = new ArrowStyleEvent();

        private RectTransform _containerRT;
        private List<ArrowStyleItem> _items = new List<ArrowStyleItem>();

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _containerRT = transform.Find("Container") as RectTransform;
            List<ShapeArrowData> arrows = ShapeInfo.Instance.ListShapeArrow;
            // There is one clone per ordered pair, and a pair with the same arrow on both ends
            // counts too: three catalogue arrows give nine entries.
            List<GameObject> clones = CloneItems(arrows.Count * arrows.Count);
            for (int i = 0; i < arrows.Count; i++)
            {
                for (int j = 0; j < arrows.Count; j++)
                {
                    // Row-major order: the entries of one front arrow are consecutive, so with
                    // three arrows, front 1 and back 2 take clone 1 * 3 + 2 = 5.
                    GameObject itemGO = clones[i * arrows.Count + j];
                    // On an active object AddComponent runs Awake at once, and SetData needs that
                    // to have happened so its Text is already found.
                    ArrowStyleItem item = itemGO.AddComponent<ArrowStyleItem>();
                    item.SetData(arrows[i].arrowType, arrows[j].arrowType, arrows[i].description + " - " + arrows[j].description);
                    item.onMouseEnter += (front, back) => onMouseEnter.Invoke(front, back);
                    item.onMouseExit += (front, back) => onMouseExit.Invoke(front, back);
                    // Clicks go through OnBtnClick rather than straight to onMouseClick, so the
                    // statistic is counted and the panel closes.
                    item.onMouseClick += OnBtnClick;
                    _items.Add(item);
                }
            }
        }

        public void SetAnchorPosition(Vector2 anchorPosition)
        {
            _containerRT.anchoredPosition = anchorPosition;
        }

        /// <summary>
        /// Checks the entry with the line's current front and back ends.
        /// </summary>
        public void SetDefaultArrowType(ShapeArrowType front, ShapeArrowType back)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // Every entry whose pair matches is checked and every other entry is cleared; a
                // pair that is not in the catalogue leaves none checked.
                _items[i].Select(_items[i].front == front && _items[i].back == back);
            }
        }

        private void OnBtnClick(ShapeArrowType front, ShapeArrowType back)
        {
            onMouseClick.Invoke(front, back);
            PriviZo.Statistic.StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseArrowType]);
            // Listeners have already run, so they handle the choice before the panel closes.
            CloseSelf();
        }
    }

    /// <summary>
    /// One entry of the arrow panel. Awake needs a Button, a descendant named Text and a child named Check.
    /// </summary>
    class ArrowStyleItem : MonoBehaviour
    {
        public Action<ShapeArrowType, ShapeArrowType> onMouseEnter;
        public Action<ShapeArrowType, ShapeArrowType> onMouseExit;
        public Action<ShapeArrowType, ShapeArrowType> onMouseClick;

        /// <summary>
        /// Unity does not serialize these fields; the pair is only set through SetData.
        /// </summary>
        [NonSerialized]
        public ShapeArrowType front;
        [NonSerialized]
        public ShapeArrowType back;

        private Text _txtContent;
        private Transform _checkTran;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnBtnClick);
            _txtContent = transform.FindDeepChildComponent<Text>("Text");
            _checkTran = transform.Find("Check");
            PointerEnterEventListener.Get(gameObject).AddListener(OnMouseEnter);
            PointerExitEventListener.Get(gameObject).AddListener(OnMouseExit);
        }

        public void SetData(ShapeArrowType front, ShapeArrowType back, string text)
        {
            this.front = front;
            this.back = back;
            _txtContent.text = text;
        }

        public void Select(bool select)
        {
            _checkTran.gameObject.SetActive(select);
        }

        private void OnMouseEnter(PointerEventData eventData)
        {
            // With no subscriber, the pointer event is dropped.
            if (onMouseEnter != null)
            {
                onMouseEnter(front, back);
            }
        }

        private void OnMouseExit(PointerEventData eventData)
        {
            if (onMouseExit != null)
            {
                onMouseExit(front, back);
            }
        }

        private void OnBtnClick()
        {
            if (onMouseClick != null)
            {
                onMouseClick(front, back);
            }
        }
    }
}
