/*
 * Shows one page of border thumbnails in a fixed row of 13 slots, pages through them with the Up
 * and Down buttons, and opens a full border dialog from More. The constructor clones a template
 * slot 13 times, sends each slot's pointer events to the owning ImageMenuBar, then fills the first
 * page. Paging changes _layer, then refreshes the button states, the slot contents and the
 * highlight, in that order. Border ids from the menu bar are 1-based strings, while slots and
 * thumbnails use 0-based indices into borderDatas.
 */
using System;
using SylaTec;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EltaTix.UI.PhotoWall
{
    class BorderStyleGroupPanel
    {
        Transform transform;
        Transform _borderStyleGroup;
        BorderStyleItem[] _borderStyleItems;
        Transform _borderStyleItem;
        Button _btnUp;
        Button _btnDown;
        Button _btnMore;
        JArray borderDatas;
        ImageMenuBar imageMenuBar;
        /// <summary>
        /// Zero-based page index; page n covers borderDatas entries n * _colNum up to, but not
        /// including, (n + 1) * _colNum.
        /// </summary>
        int _layer = 0;
        int _totalLayer = 0;
        int _colNum = 13;

        internal BorderStyleGroupPanel(Transform borderStyleGroupPanelTrans, ImageMenuBar imageMenuBar)
        {
            this.imageMenuBar = imageMenuBar;
            borderDatas = imageMenuBar.borderDatas;
            transform = borderStyleGroupPanelTrans;
            _borderStyleGroup = transform.FindDeepChild("BorderStyleGroup", true);
            _borderStyleItem = _borderStyleGroup.Find("BorderStyleItem");
            _btnUp = transform.FindDeepChildComponent<Button>("BtnUp", true);
            _btnDown = transform.FindDeepChildComponent<Button>("BtnDown", true);
            _btnMore = transform.FindDeepChildComponent<Button>("BtnMore", true);
            // Ceiling of count / _colNum, at least 1: 27 borders give (27 + 12) / 13 = 3 pages,
            // and an empty list still gives one page, so _totalLayer - 1 is never negative.
            _totalLayer = Math.Max(1, (borderDatas.Count + _colNum - 1) / _colNum);
            _btnDown.interactable = _totalLayer != 1;
            _btnUp.onClick.AddListener(LayerSub);
            _btnDown.onClick.AddListener(LayerAdd);
            _btnMore.onClick.AddListener(GenerateDlgBorderStylePanel);
            _borderStyleItems = new BorderStyleItem[_colNum];
            for (int i = 0; i < _colNum; i++)
            {
                // Each slot is a clone of the template child; the template is destroyed after the
                // loop so only the clones remain in the group.
                var obj = Object.Instantiate(_borderStyleItem.gameObject, _borderStyleGroup);
                var item = BorderStyleItem.AddComponentIn(obj.transform);
                _borderStyleItems[i] = item;
                item.onPointerEnterEvent += imageMenuBar.OnPointerEnterItem;
                item.onPointerExitEvent += imageMenuBar.OnPointerExitItem;
                item.onPointerClickEvent += imageMenuBar.OnPointerClickItem;
            }
            Object.Destroy(_borderStyleItem.gameObject);
            SetBorderStyleItems();
        }

        internal void OnDisable()
        {
            UIManager.Instance.Close<DlgImageBorderStyles>();
        }

        void SetBorderStyleItems()
        {
            // Slot i shows global entry _layer * 13 + i and receives that global index; entries
            // past the end hide their slot, so the last page of 27 borders shows only slot 0
            // (index 26).
            int start = _layer * _colNum;
            for (int i = 0; i < _borderStyleItems.Length; i++)
            {
                int index = start + i;
                if (index < borderDatas.Count)
                {
                    _borderStyleItems[i].gameObject.SetActive(true);
                    var data = borderDatas[index] as JObject;
                    _borderStyleItems[i].Set(data["thumburl"].ToString(), index);
                }
                else
                {
                    _borderStyleItems[i].gameObject.SetActive(false);
                }
            }
        }

        void OnBordersPanelUpDownBtnClick()
        {
            SetBtnUpDownAbleByLayer();
            SetBorderStyleItems();
            SetBorderStyleItemLight(ChangeBorderIdToBtnId(imageMenuBar.currentBorderId));
        }

        /// <summary>
        /// Turns a 1-based border id string into a 0-based global index; an empty id gives -1,
        /// which matches no slot, so every slot is turned off. Any other value must parse as an
        /// int.
        /// </summary>
        int ChangeBorderIdToBtnId(string borderId)
        {
            if (borderId == "")
            {
                return -1;
            }
            return int.Parse(borderId) - 1;
        }

        public void SetBorderStyleItemLight(int id)
        {
            // Maps the global index to a slot on the current page: index 15 on page 1 gives slot
            // 2, while on page 0 it stays 15, beyond the last slot, so nothing is lit.
            int index = id - _colNum * _layer;
            for (int i = 0; i < _borderStyleItems.Length; i++)
            {
                _borderStyleItems[i].Turn(i == index);
            }
        }

        void SetBtnUpDownAbleByLayer()
        {
            // Up is off on the first page and Down on the last; with a single page both are off.
            _btnUp.interactable = _layer != 0;
            _btnDown.interactable = _layer != _totalLayer - 1;
        }

        public void SetAllBorderStyleItemsIsAble(bool isAble)
        {
            for (int i = 0; i < _borderStyleItems.Length; i++)
            {
                _borderStyleItems[i].SetIsAble(isAble);
            }
            // Re-enabling recomputes the page buttons from the current page instead of switching
            // them all on.
            if (isAble)
            {
                SetBtnUpDownAbleByLayer();
                _btnMore.interactable = true;
            }
            else
            {
                _btnUp.interactable = false;
                _btnDown.interactable = false;
                _btnMore.interactable = false;
            }
        }

        void GenerateDlgBorderStylePanel()
        {
            // The dialog gets the current border id and the whole list, and its pointer events go
            // to the same menu bar handlers as the slots.
            var dlg = UIManager.Instance.Open<DlgImageBorderStyles>();
            dlg.Init(imageMenuBar.currentBorderId, borderDatas);
            dlg.onPointerEnterItemEvent += imageMenuBar.OnPointerEnterItem;
            dlg.onPointerExitItemEvent += imageMenuBar.OnPointerExitItem;
            dlg.onPointerClickItemEvent += imageMenuBar.OnPointerClickItem;
        }

        /// <summary>
        /// No range check here; LayerAdd and LayerSub rely on SetBtnUpDownAbleByLayer having
        /// disabled any button that would leave 0 to _totalLayer - 1.
        /// </summary>
        void LayerAdd()
        {
            _layer++;
            OnBordersPanelUpDownBtnClick();
        }

        void LayerSub()
        {
            _layer--;
            OnBordersPanelUpDownBtnClick();
        }

        public void SetLanguage()
        {
            // Tooltips attach to the first three slot objects, so they stay with those slots when
            // the page changes.
            if (_borderStyleItems.Length >= 3)
            {
                MouseHoverTip.AddMouseHoverTip(_borderStyleItems[0].gameObject, MultiLanguageDef.TIP_BorderStyleItem1, TextAnchor.MiddleLeft, true);
                MouseHoverTip.AddMouseHoverTip(_borderStyleItems[1].gameObject, MultiLanguageDef.TIP_BorderStyleItem2, TextAnchor.MiddleLeft, true);
                MouseHoverTip.AddMouseHoverTip(_borderStyleItems[2].gameObject, MultiLanguageDef.TIP_BorderStyleItem3, TextAnchor.MiddleLeft, true);
            }
        }
    }
}
