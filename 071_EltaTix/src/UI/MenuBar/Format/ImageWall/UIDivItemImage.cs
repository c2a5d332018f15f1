/*
 * Drives an image-wall editing strip: it sizes itself, shows the image count, and pages a masked
 * grid of image cells one row at a time with Up and Down buttons. Init wires a UIPanelItemImage
 * child and the buttons. RefreshSelf and ResetBtnState then work out which buttons are usable from
 * the single PhotoWallComp held by the PhotoWallBar. Paging changes currenthang, and MoveAnim
 * tweens the grid's anchored y to that row's offset; canClick stays false during a move so clicks
 * cannot stack. ShowPanelZone switches between the full unmasked grid at offset zero and the
 * masked, paged view.
 */
using System;
using System.Collections.Generic;
using _3DPPT_IMAGE;
using EltaTix.UI.MenuBar.Format;
using SylaTec;
using DG.Tweening;
using PriviZo.InputEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using EltaTix.UI.PhotoWall;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    using SylaTec;
    internal class UIDivItemImage : MonoBehaviour
    {
        const float HEIGHT_SELF = 100;

        const float WIDTH_FIXED = 467;

        /// <summary>
        /// Reset to WIDTH_FIXED on every RefreshSelf, so a value set elsewhere lasts only until the
        /// next refresh.
        /// </summary>
        public float width = 0;

        [HideInInspector]
        public UIPanelItemImage _panelItemImage;
        Text _textImageEdit;
        Text _textImageCount;

        /// <summary>
        /// True while ShowPanelZone has expanded the grid; ResetBtnState then keeps the grid at
        /// offset zero instead of the paged row.
        /// </summary>
        [HideInInspector]
        public bool isopen = false;

        public UnityAction onRefreshEvent;

        public UnityAction onBtnAddImageClickEvent;

        Mask _showMask;
        UnityEngine.UI.Image _showImg;

        Button _btnMore;
        Button _btnTurnUp;
        Button _btnTurnDown;

        /// <summary>
        /// Zero-based index of the grid row scrolled into the masked view; ResetBtnState clamps it
        /// to the rows available, which are capped at four.
        /// </summary>
        [HideInInspector]
        public int currenthang = 0;
        [HideInInspector]
        public PhotoWallBar _photoWallBar;

        Tweener moveTween = null;
        RectTransform _groupRect;

        GridLayoutGroup _gridLayoutGroup;

        /// <summary>
        /// Gate for the paging buttons: cleared while a move is in progress, and set again when
        /// MoveAnim finishes or ResetBtnState completes.
        /// </summary>
        bool canClick = false;

        /// <summary>
        /// Assigns _photoWallBar before Init, because Init ends with ShowPanelZone(false) and
        /// RefreshSelf, and both read _photoWallBar.
        /// </summary>
        public static UIDivItemImage AddComponentIn(Transform target, PhotoWallBar photoWallBar)
        {
            UIDivItemImage uiDivItemImage = target.AddComponent<UIDivItemImage>();
            uiDivItemImage._photoWallBar = photoWallBar;
            uiDivItemImage.Init(photoWallBar);
            return uiDivItemImage;
        }

        public void Init(PhotoWallBar photoWallBar)
        {
            // The child panel raises add-image and refresh events; routing them here keeps the
            // paging buttons in step with the panel's contents.
            _panelItemImage = UIPanelItemImage.AddComponentIn(transform.FindDeepChild("PanelItemImage"), photoWallBar );
            _panelItemImage.uIDivItemImage = this;
            _textImageEdit = transform.FindDeepChildComponent<Text>("TextImageEdit");
            _textImageCount = transform.FindDeepChildComponent<Text>("TextImageCount");
            _panelItemImage.onBtnAddImageClickEvent += OnBtnAddImageClick;
            _panelItemImage.onRefreshEvent += RefreshSelf;
            _showMask = _panelItemImage.transform.GetComponent<Mask>();
            _showImg = _panelItemImage.transform.Find("GroupItemImage").GetComponent<UnityEngine.UI.Image>();


            _btnMore = transform.Find("DivTurnPage/BtnMore").GetComponent<Button>();
            _btnMore.onClick.AddListener(() =>
            {
                ShowPanelZone(true);
            });
            _btnTurnUp = transform.Find("DivTurnPage/BtnUp").GetComponent<Button>();
            // Both paging buttons start disabled; the RefreshSelf call at the end of Init enables
            // them only when there are enough images.
            _btnTurnUp.interactable = false;
            _btnTurnUp.onClick.AddListener(TurnUpFunc);
            _btnTurnDown = transform.Find("DivTurnPage/BtnDown").GetComponent<Button>();
            _btnTurnDown.interactable = false;
            _btnTurnDown.onClick.AddListener(TurnDownFunc);

            _groupRect = transform.Find("PanelItemImage/GroupItemImage").GetComponent<RectTransform>();
            _gridLayoutGroup = transform.Find("PanelItemImage/GroupItemImage").GetComponent<GridLayoutGroup>();

            _groupRect.anchoredPosition = Vector2.zero;

            // Starts collapsed: the mask is on, and MoveAnim places the grid at row currenthang,
            // which is still zero here.
            ShowPanelZone(false);
            // RefreshSelf reads UIItemImageManager.Instance.count, so the manager must already
            // exist through NewPoolUIItemImage.
            RefreshSelf();
        }

        void TurnUpFunc()
        {
            if (!canClick)
                return;
            if (_photoWallBar._photoWallComps.Count == 0 || _photoWallBar._photoWallComps[0].imageItemList.Count == 0)
            {

            }
            else if (currenthang <= 0)
            {
                _btnTurnUp.interactable = false;
            }
            else
            {
                canClick = false;
                _btnTurnDown.interactable = true;
                currenthang -= 1;
                // Disabling Up once row zero is reached means a further click is refused by the
                // button itself.
                if (currenthang <= 0)
                {
                    _btnTurnUp.interactable = false;
                }
                MoveAnim();
            }
        }

        void TurnDownFunc()
        {
            if (!canClick)
                return;
            // Paging down needs a first PhotoWallComp with at least five items; otherwise the
            // click does nothing.
            if (_photoWallBar._photoWallComps == null || _photoWallBar._photoWallComps.Count == 0 || _photoWallBar._photoWallComps[0].imageItemList.Count < 5)
            {

            }
            else
            {
                canClick = false;
                // The row count includes one cell beyond the items and is capped at four. Example
                // with constraintCount 4: 9 items give ceil(10 / 4) = 3 rows, so currenthang can
                // reach 2, and Down disables there.
                int h = Mathf.CeilToInt((float)(_photoWallBar._photoWallComps[0].imageItemList.Count + 1) / (float)_gridLayoutGroup.constraintCount);
                h = Mathf.Clamp(h, 1, 4);
                if (currenthang >= h - 1)
                    return;
                _btnTurnUp.interactable = true;
                currenthang += 1;
                if (currenthang >= h - 1)
                {
                    _btnTurnDown.interactable = false;
                }
                MoveAnim();
            }
        }

        void MoveAnim()
        {
            canClick = false;

            if (_photoWallBar._photoWallComps == null || _photoWallBar._photoWallComps.Count == 0)
            {
                _groupRect.anchoredPosition = Vector2.zero;
                canClick = true;
                return;
            }

            float endValue = 0;

            if (currenthang > 0)
            {
                // One row's offset is a cell height plus vertical spacing. Example: cell 100,
                // spacing 10 and currenthang 2 give 220, which shifts the grid up so the third row
                // shows in the mask.
                endValue = (_gridLayoutGroup.cellSize.y + _gridLayoutGroup.spacing.y) * currenthang;
            }

            if (moveTween != null)
            {
                // Kill(false) stops the previous tween where it is, so the new tween starts from
                // the current position.
                moveTween.Kill(false);
            }

            float startValue = _groupRect.anchoredPosition.y;

            // With no distance to cover, no tween starts and clicks are re-enabled at once.
            if (startValue == endValue)
            {
                canClick = true;
                return;
            }

            moveTween = DOVirtual.Float(startValue, endValue, 0.5f, (value) =>
            {
                _groupRect.anchoredPosition = new Vector2(0, value);
            }).OnComplete(() =>
            {
                // Snapping to endValue on completion leaves the exact row offset, whatever the
                // last interpolated value was.
                _groupRect.anchoredPosition = new Vector2(0, endValue);
                canClick = true;
            });
        }

        internal void SetByPhotoWallComps(List<PhotoWallComp> photoWallComps)
        {
            // With no PhotoWallComp, the add button is disabled and dimmed to alpha 0.5019608,
            // together with both paging buttons.
            if (_photoWallBar == null || _photoWallBar._photoWallComps == null || _photoWallBar._photoWallComps.Count == 0)
            {
                _panelItemImage._btnAddImage.interactable = false;
                _panelItemImage._btnAddText.color = new Color(1, 1, 1, 0.5019608f);
                _btnTurnUp.interactable = false;
                _btnTurnDown.interactable = false;
                return;
            }

            // Adding images is allowed only when exactly one PhotoWallComp exists; with several,
            // paging is disabled and the grid returns to offset zero.
            if (_photoWallBar._photoWallComps.Count == 1)
            {
                _panelItemImage._btnAddImage.interactable = true;
                _panelItemImage._btnAddText.color = new Color(1, 1, 1, 1);
            }
            else
            {
                _panelItemImage._btnAddImage.interactable = false;
                _panelItemImage._btnAddText.color = new Color(1, 1, 1, 0.5019608f);
                _btnTurnUp.interactable = false;
                _btnTurnDown.interactable = false;
                if (moveTween != null)
                {
                    moveTween.Kill(false);
                }

                _groupRect.anchoredPosition = Vector2.zero;
                return;
            }

            PhotoWallComp tempPhotoWallComp = photoWallComps[0];
            // Button states and offset come from the bar's own first component, not from the
            // photoWallComps argument.
            ResetBtnState(_photoWallBar._photoWallComps[0]);
        }

        public void ResetBtnState(PhotoWallComp photoWallComp)
        {
            canClick = false;
            float endValue;
            // Fewer than five image paths, or no component, disables all three buttons and resets
            // to the first row. The count here comes from ImgPathList, while the paging handlers
            // count imageItemList.
            if (photoWallComp == null || photoWallComp.itemDataPhotoWall.ImgPathList.Count < 5)
            {
                _btnTurnUp.interactable = false;
                _btnTurnDown.interactable = false;
                _btnMore.interactable = false;
                currenthang = 0;
            }
            else
            {
                _btnMore.interactable = true;
                // Same row count as in TurnDownFunc; clamping currenthang into 0..h-1 keeps it
                // within the rows when the list has shrunk.
                int h = Mathf.CeilToInt((float)(photoWallComp.itemDataPhotoWall.ImgPathList.Count + 1) / (float)_gridLayoutGroup.constraintCount);
                h = Mathf.Clamp(h, 1, 4);
                currenthang = Mathf.Clamp(currenthang, 0, h - 1);
                // Down is enabled while a lower row remains, and Up while the view is below row
                // zero.
                if (h > 1)
                {
                    _btnTurnUp.interactable = true;
                    if (currenthang < h - 1)
                    {
                        _btnTurnDown.interactable = true;
                    }
                    else
                    {
                        _btnTurnDown.interactable = false;
                    }

                    if (currenthang > 0)
                    {
                        _btnTurnUp.interactable = true;
                    }
                    else
                    {
                        _btnTurnUp.interactable = false;
                    }
                }
            }

            endValue = (_gridLayoutGroup.cellSize.y + _gridLayoutGroup.spacing.y) * currenthang;

            if (moveTween != null)
            {
                moveTween.Kill(false);
            }

            // The expanded view always shows the grid from its top; collapsed, the row offset is
            // applied at once without a tween.
            if (isopen)
            {
                _groupRect.anchoredPosition = Vector2.zero;
            }
            else
            {
                _groupRect.anchoredPosition = new Vector2(0, endValue);
            }

            canClick = true;
        }

        public void RefreshSelf()
        {
            width = WIDTH_FIXED;
            RectTransform self = transform as RectTransform;
            self.sizeDelta = new Vector2(width, HEIGHT_SELF);
            // Shows the pool's visible count against its fixed capacity of 20 cells, which matches
            // UIItemImageManager's SIZE.
            _textImageCount.text = UIItemImageManager.Instance.count + "/20";
            if (onRefreshEvent != null)
            {
                onRefreshEvent();
            }
            // Passing null when there is not exactly one component makes ResetBtnState disable the
            // paging buttons and return to row zero.
            if (_photoWallBar != null && _photoWallBar._photoWallComps != null && _photoWallBar._photoWallComps.Count == 1)
            {
                ResetBtnState(_photoWallBar._photoWallComps[0]);
            }
            else
            {
                ResetBtnState(null);
            }
        }

        public void RefreshPanel()
        {
            if (_panelItemImage != null)
            {
                _panelItemImage.RefreshSelf();
            }
        }

        void OnBtnAddImageClick()
        {
            if (onBtnAddImageClickEvent != null)
                onBtnAddImageClickEvent();
            // Unlike RefreshSelf, this uses the first component whenever at least one exists.
            if(_photoWallBar != null && _photoWallBar._photoWallComps != null && _photoWallBar._photoWallComps.Count > 0)
            {
                ResetBtnState(_photoWallBar._photoWallComps[0]);
            }
            else
            {
                ResetBtnState(null);
            }

        }

        /// <summary>
        /// Expanding enables the backing image and turns the mask off so all rows show from offset
        /// zero. Collapsing restores the mask and animates back to row currenthang.
        /// </summary>
        public void ShowPanelZone(bool value)
        {
            isopen = value;
            if(value)
            {
                _showImg.enabled = true;
                _showMask.enabled = false;
                if (moveTween != null)
                {
                    moveTween.Kill(false);
                }
                _groupRect.anchoredPosition = Vector2.zero;
            }
            else
            {
                _showImg.enabled = false;
                _showMask.enabled = true;

                MoveAnim();
            }
        }
    }
}
