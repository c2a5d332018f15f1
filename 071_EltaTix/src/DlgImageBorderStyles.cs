/*
 * Shows a modal picker of frame thumbnails built from a JSON array and relays hover, leave and
 * click on each thumbnail to outside listeners by index. OnEnter looks up the child controls,
 * registers the dialog as modal and attaches the horizontal layout adapter. Init must run after
 * OnEnter, because it clones the cached BorderStyleItem template once per array entry into
 * BorderStyleGroup. A click forwards the index and then closes the dialog through UIManager, and
 * OnExit unregisters the modal.
 */
using DG.Tweening;
using GalroRo;
using EltaTix.UI.ScreenAdapt;
using SylaTec;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgimageborderstyles.ab")]
    internal class DlgImageBorderStyles : DlgModelBase, IModal
    {
        /// <summary>
        /// Parent for the generated tiles, looked up in OnEnter and used by
        /// GenerateBorderStyleItem.
        /// </summary>
        public Transform borderStyleGroup;

        private Button _btnUp;
        private Button _btnDown;
        private Scrollbar _scrollbar;

        private GameObject _model;
        RectTransform _scrollViewBordersPanel;

        public List<BorderStyleItem> borderStyleItems = new List<BorderStyleItem>();

        #region  事件
        public UnityEngine.Events.UnityAction<int> onPointerEnterItemEvent;
        public UnityEngine.Events.UnityAction<int> onPointerExitItemEvent;
        public UnityEngine.Events.UnityAction<int> onPointerClickItemEvent;
        #endregion
        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;

            _scrollViewBordersPanel = transform.Find("ScrollViewBordersPanel").GetComponent<RectTransform>();
            borderStyleGroup = transform.FindDeepChild("BorderStyleGroup");
            _btnUp = transform.FindDeepChildComponent<Button>("BtnUp");
            _btnDown = transform.FindDeepChildComponent<Button>("BtnDown");
            _scrollbar = transform.FindDeepChildComponent<Scrollbar>("Scrollbar");
            // The template tile is found inside the dialog and is cloned for every entry in Init.
            _model = transform.FindDeepChild("BorderStyleItem").gameObject;
            RegisterModal();
            RegeistHoriAdpt();
        }

        protected override void OnExit()
        {
            base.OnExit();
            UnregisterModal();
        }

        /// <summary>
        /// currentBorderId is one-based while tile ids are zero-based: "3" gives currentId 2 and
        /// turns on the third tile, and "" leaves currentId at -1 so no tile starts selected. Each
        /// array entry must be an object with a thumburl field.
        /// </summary>
        public void Init(string currentBorderId, JArray borderDatas)
        {
            int currentId = -1;
            if (currentBorderId != "")
            {
                currentId = int.Parse(currentBorderId) - 1;
            }
            for (int i = 0; i < borderDatas.Count; i++)
            {
                var gameObjects = borderDatas[i] as JObject;
                string url = gameObjects["thumburl"].ToString();
                BorderStyleItem temp = GenerateBorderStyleItem(_model, url, i);
                if (i == currentId)
                {
                    //初始化操作
                    temp.Turn(true);
                }
            }
            // A size above 0.9 means the view shows more than 90 percent of the content, so both
            // scroll buttons are disabled; otherwise each click moves the scrollbar by a quarter
            // of its 0 to 1 range.
            if (_scrollbar.size > 0.9f)
            {
                _btnUp.interactable = false;
                _btnDown.interactable = false;
            }
            else
            {
                _btnUp.onClick.AddListener(() =>
                {
                    _scrollbar.value -= 0.25f;
                });
                _btnDown.onClick.AddListener(() =>
                {
                    _scrollbar.value += 0.25f;
                });
            }
        }
        private BorderStyleItem GenerateBorderStyleItem(GameObject model, string thumbPath, int id)
        {
            // Each tile's events are routed to this dialog's handlers, which forward the tile's id
            // outward.
            var borderStyleItem = BorderStyleItem.Generate(model, thumbPath, id, borderStyleGroup);
            borderStyleItem.onPointerEnterEvent += OnPointerEnterItem;
            borderStyleItem.onPointerExitEvent += OnPointerExitItem;
            borderStyleItem.onPointerClickEvent += OnPointerClickItem;
            borderStyleItems.Add(borderStyleItem);
            return borderStyleItem;
        }

        private void OnPointerEnterItem(int id)
        {
            if (onPointerEnterItemEvent != null)
            {
                onPointerEnterItemEvent(id);
            }
        }

        private void OnPointerExitItem(int id)
        {
            if (onPointerExitItemEvent != null)
            {
                onPointerExitItemEvent(id);
            }
        }

        /// <summary>
        /// The dialog closes only when a click listener is attached; with none attached, a click
        /// does nothing.
        /// </summary>
        private void OnPointerClickItem(int id)
        {
            if (onPointerClickItemEvent != null)
            {
                onPointerClickItemEvent(id);
                UIManager.Instance.Close(this);
            }
        }

        #region IModal

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

        #endregion
        public void RegeistHoriAdpt()
        {
            // Width values scale with ScreenResolutionHelper.ScaleRatio, e.g. a ratio of 2 gives a
            // minimum width of 900 and a right padding of 108; the left padding reuses the panel's
            // current anchored x position.
            HoriAdaptGroup group = transform.AddComponent<HoriAdaptGroup>();
            HoriAdaptDropDownList layout = _scrollViewBordersPanel.gameObject.AddComponent<HoriAdaptDropDownList>();
            layout.group = group;
            layout.priorityLevel = 1;
            layout.minWidth = 450 * ScreenResolutionHelper.ScaleRatio;
            layout.leftPadding = _scrollViewBordersPanel.anchoredPosition.x;
            layout.rightPadding = 54 * ScreenResolutionHelper.ScaleRatio;
            layout.Register();
        }
    }
}
