/*
 * Drives one thumbnail cell of the image wall list by fitting a photo wall image's texture into
 * the parent grid cell, showing a close button while hovered, and turning clicks and drags into
 * calls on the shared UIItemImageManager selection. AddComponentIn runs Init, which caches the
 * Toggle, the Image RawImage and the BtnClose button before any event arrives. A drag queues a
 * drag cursor when it begins. While moving, the cursor switches between allowed and not-allowed
 * depending on whether the pointer stays inside the active rect. When the drag ends, the cursor
 * entry is removed and the manager reorders items at the drop point.
 */
using _3DPPT_IMAGE;
using EltaTix.CursorSystem;
using SylaTec;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    using SylaTec;
    /// <summary>
    /// 图片项
    /// </summary>
    class UIItemImage : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        public int id;
        public PhotoWallImageItem photoWallImageItem;
        public UnityAction<int> onBtnCloseClickEvent = null;
        Toggle _toggle;
        public Button _btnClose;
        RectTransform _rectTransform;
        RawImage _rawImage;
        Vector3 _posRela;
        public bool IsOn
        {
            get
            {
                return _toggle.isOn;
            }
            set
            {
                _toggle.isOn = value;
            }
        }
        /// <summary>
        /// AddComponentIn and Init do not set this field or the next three, yet the drag handlers
        /// read them, so the owner has to assign them before a drag begins.
        /// </summary>
        [HideInInspector]
        public RectTransform _contentRect;
        [HideInInspector]
        public Camera _uiCamera;
        [HideInInspector]
        public PhotoWallBar _photoWallBar;
        public RectTransform _parentRect;
        GridLayoutGroup parentGrid = null;
        /// <summary>
        /// Adds the component to target and runs Init at once, so every instance built this way has
        /// its references cached before Set or any pointer event.
        /// </summary>
        public static UIItemImage AddComponentIn(Transform target, int id)
        {
            UIItemImage uIItemImage = ExtensionMethod.AddComponent<UIItemImage>(target);
            uIItemImage.Init(id);
            return uIItemImage;
        }
        /// <summary>
        /// 初始化
        /// </summary>
        void Init(int id)
        {
            // Init expects a Toggle on this object and descendants named Image and BtnClose, and
            // wires the close button to OnBtnCloseClick.
            this.id = id;
            _toggle = GetComponent<Toggle>();
            _rawImage = transform.FindDeepChildComponent<RawImage>("Image");
            _btnClose = transform.FindDeepChildComponent<Button>("BtnClose");
            _rectTransform = transform as RectTransform;
            _btnClose.onClick.AddListener(OnBtnCloseClick);
        }
        public void Set(PhotoWallImageItem photoWallImageItem)
        {
            try
            {
                if (gameObject != null)
                {
                    this.photoWallImageItem = photoWallImageItem;
                    Texture texture = (photoWallImageItem.itemImg as RawImage).texture;
                    if (parentGrid == null)
                    {
                        // The parent's GridLayoutGroup is looked up once and then cached, so the
                        // item must already sit under the grid when Set is first called.
                        parentGrid = transform.parent.GetComponent<GridLayoutGroup>();
                    }
                    float g_w = parentGrid.cellSize.x;
                    float g_h = parentGrid.cellSize.y;
                    // Fits by aspect ratio. With an 80x50 cell (ratio 1.6), a 1920x1080 texture
                    // (ratio about 1.78) is wider, so it gets width 80 and height 45. A 500x1000
                    // texture (ratio 0.5) gets height 50 and width 25.
                    float g_aw = g_w / g_h;
                    float t_aw = (float)texture.width / (float)texture.height;
                    if (t_aw >= g_aw)
                    {
                        _rawImage.rectTransform.sizeDelta = new Vector2(g_w, g_w / t_aw);
                    }
                    else
                    {
                        _rawImage.rectTransform.sizeDelta = new Vector2(g_h * t_aw, g_h);
                    }
                    _rawImage.texture = texture;
                }
            }
            catch (Exception e)
            {
                // Failures are logged instead of thrown, and the shown texture stays as it was.
                // These include a parent without a grid, or a source that is not a RawImage, where
                // the as-cast gives null and the texture read throws.
                Debug.LogError("UIItemImage::" + e.Message);
            }
        }
        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        void OnBtnCloseClick()
        {
            if (onBtnCloseClickEvent != null)
            {
                onBtnCloseClickEvent(id);
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
            _btnClose.gameObject.SetActive(true);
        }
        public void OnPointerExit(PointerEventData eventData)
        {
            _btnClose.gameObject.SetActive(false);
        }
        /// <summary>
        /// Dragging an item outside the current selection clears it and selects only this item.
        /// Dragging an already selected item keeps a multi-selection intact, and with nothing
        /// selected this item becomes the selection.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            List<UIItemImage> uIItemImgs = UIItemImageManager.Instance.GetCurrentSelected();
            if (uIItemImgs.Count > 0)
            {
                if (!uIItemImgs.Contains(this))
                {
                    for (int i = 0; i < uIItemImgs.Count; i++)
                    {
                        uIItemImgs[i].Turn(false);
                    }
                    Turn(true);
                }
            }
            else
            {
                Turn(true);
            }

            // The drag-arrow entry has priority 50, and its UI-enter callback is
            // OnDragCursorEnterUI, which supplies the not-allowed style and returns true.
            CursorInfo cursorInfo = new CursorInfo()
            {
                cursorStyle = CursorStyle.Drag_Arrow,
                priority = 50,
                enterUIAction = OnDragCursorEnterUI,
            };
            CursorManager.Enqueue(cursorInfo);
        }
        bool OnDragCursorEnterUI(out CursorStyle cursorStyle)
        {
            cursorStyle = CursorStyle.OS_No;
            return true;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            // Removes the Drag_Arrow entry queued in OnBeginDrag and restores the plain arrow,
            // then lets the manager reorder the items at the drop point.
            CursorManager.Dequeue(CursorStyle.Drag_Arrow);
            CursorManager.SetCursor(CursorStyle.Arrow);
            UIItemImageManager.Instance.ResetOrderByPointerPos(_uiCamera, _contentRect, eventData.position, _photoWallBar);
            Vector2 positionRela = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_contentRect, eventData.position, _uiCamera, out positionRela);
            // The selection is read after the reorder. The first selected item that passes the
            // position test below shows its close button, and the loop stops there.
            List<UIItemImage> _uIItemImages = UIItemImageManager.Instance.GetCurrentSelected();
            for (int i = 0; i < _uIItemImages.Count; i++)
            {
                UIItemImage _uIItemImage = _uIItemImages[i];
                if (positionRela.x <= _uIItemImage.GetComponent<RectTransform>().anchoredPosition.x + _uIItemImage.GetComponent<RectTransform>().sizeDelta.x / 2
                    && positionRela.x >= _uIItemImage.GetComponent<RectTransform>().anchoredPosition.y - _uIItemImage.GetComponent<RectTransform>().sizeDelta.y / 2)
                {
                    _uIItemImage._btnClose.gameObject.SetActive(true);
                    break;
                }
            }
        }
        Vector3 GetPosPointerWorld(PointerEventData eventData)
        {
            Vector3 position = new Vector3();
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rectTransform, eventData.position, eventData.pressEventCamera, out position))
            {
                return position;
            }
            return Vector3.zero;
        }
        public void OnDrag(PointerEventData eventData)
        {
            bool _ingContent = true;
            // The allowed drop area depends on the edit panel: the content rect while
            // _divImageEdit is open, otherwise the parent rect. Only the cursor style changes
            // here; nothing is moved.
            if (_photoWallBar._divImageEdit.isopen)
            {
                _ingContent = GetInUI(_contentRect, eventData.position);
            }
            else
            {
                _ingContent = GetInUI(_parentRect, eventData.position);
            }
            if (_ingContent)
            {
                CursorManager.SetCursor(CursorStyle.Drag_Arrow);
            }
            else
            {
                CursorManager.SetCursor(CursorStyle.OS_No);
            }
        }
        bool GetInUI(RectTransform rect, Vector2 eventDataPoint)
        {
            bool is_in_rect = true;

            Vector2 positionRela = Vector2.zero;
            // The bounds test treats the rect's pivot as its top-left corner, so valid local
            // points run from 0 to width in x and from minus height to 0 in y. For a 406x50 rect,
            // (120, -30) is inside and (120, 10) is outside.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, eventDataPoint, _uiCamera, out positionRela);
            //如果超出了矩形的范围
            if (positionRela.x < 0 || positionRela.x > rect.sizeDelta.x
                || positionRela.y > 0 || positionRela.y < -rect.sizeDelta.y)
            {
                return false;
            }
            return is_in_rect;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The manager gets this item's id plus whether either Ctrl key is held during the
            // click.
            UIItemImageManager.OnUIItemImageClick(id, Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
        }
        public void Turn(bool targetState)
        {
            _toggle.isOn = targetState;
        }
    }
}
