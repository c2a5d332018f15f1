/*
 * Keeps a singleton pool of twenty image cells cloned from the first child of a given parent, and
 * maps the items of one PhotoWallComp onto them in order; count tracks how many leading cells are
 * in use. SetByPhotoWallComps refills the cells, OnBtnCloseClick removes one by shifting later
 * items left, and OnUIItemImageClick toggles selection. ResetOrderByPointerPos turns a drop point
 * into an insertion index, hit-testing rows and columns over the whole grid when the edit strip is
 * expanded, or over the paged row when it is collapsed. It then rewrites the cells and reports the
 * new order through onDragImage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using _3DPPT_IMAGE;
using SylaTec;
using PriviZo.InputEvent;
using BasicOperation;
using UnityEngine.Events;
using EltaTix.UI.PhotoWall;
using EltaTix.UI.MenuBar.Format;

namespace EltaTix.UI.MenuBar.Format.ImageWall
{
    /// <summary>
    /// 图片墙图片管理者
    /// </summary>
    class UIItemImageManager
    {

        /// <summary>
        /// Fixed pool capacity: all cells are created once and then reused.
        /// </summary>
        private const int SIZE = 20;

        //目标对象
        private GameObject _model;
        //目标对象的父节点
        private Transform _parent;
        //当前数量
        public int count = 0;

        /// <summary>
        /// Slots 0..count-1 show items in display order; the remaining slots are inactive.
        /// </summary>
        [HideInInspector]
        public UIItemImage[] _uIItemImages;

        // 点击事件
        public UnityAction<int> onBtnCloseClickEvent;
        // 拖动交换顺序中
        public UnityAction<List<int>> onDragImage;

        /// <summary>
        /// Replaced on every NewPoolUIItemImage call.
        /// </summary>
        private static UIItemImageManager _instance;

        /// <summary>
        /// Assigned only when SetByPhotoWallComps receives exactly one component; other calls leave
        /// the previous value in place.
        /// </summary>
        [HideInInspector]
        public PhotoWallComp currentPhotoWallComp;

        /// <summary>
        /// Logs and returns null until the pool has been created, so callers depend on
        /// NewPoolUIItemImage having run.
        /// </summary>
        public static UIItemImageManager Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                else
                {
                    LogHelper.Log("PoolItemImage 还未实例化,请使用 NewPoolItemImage 实例化");
                    return null;
                }
            }
        }

        public static void NewPoolUIItemImage(Transform parent,PhotoWallBar _photoWallBar)
        {
            var pool = new UIItemImageManager();
            pool._parent = parent;
            // The template is deactivated before cloning, so every clone starts inactive until Add
            // shows it.
            pool._model = parent.GetChild(0).gameObject;
            pool._uIItemImages = new UIItemImage[SIZE];
            pool._model.SetActive(false);
            RectTransform rect = parent.GetComponent<RectTransform>();
            // Requires a scene GameObject named UICamera.
            Camera _camera = GameObject.Find("UICamera").GetComponent<Camera>();
            RectTransform parentRect = parent.parent.GetComponent<RectTransform>();
            for (int i = 0; i < SIZE; i++)
            {
                pool._uIItemImages[i] = pool.Create(i);
                UIItemImage uiItemImage = pool._uIItemImages[i];
                uiItemImage.onBtnCloseClickEvent += pool.OnBtnCloseClick;
                pool._uIItemImages[i]._contentRect = rect;
                pool._uIItemImages[i]._uiCamera = _camera;
                pool._uIItemImages[i]._photoWallBar = _photoWallBar;
                // Cells receive the grid rect and its parent as a viewport, the same two rects
                // that GetNewIDByOpen and GetNewIDByClose hit-test against.
                pool._uIItemImages[i]._parentRect = parentRect;
            }

            _instance = pool;
        }

        void OnBtnCloseClick(int id)
        {
            // A wall must keep at least two images, so removal is refused with an alert when two
            // or fewer remain.
            if (currentPhotoWallComp.imageItemList.Count <= 2)
            {

                DlgSimpleAlert.Open("图片墙图片总数不能小于2张，无法删除当前图片");

                return;
            }
            // Captured before the shift, because the loop overwrites slot id.
            PhotoWallImageItem itemData = _uIItemImages[id].photoWallImageItem;
            // Example: with count 5, closing id 1 makes slots 1..3 take the items from slots 2..4;
            // slot 4 is hidden and count becomes 4.
            for (int i = id; i < count - 1; i++)
            {
                _uIItemImages[i].Set(_uIItemImages[i + 1].photoWallImageItem);
            }
            _uIItemImages[--count].gameObject.SetActive(false);
            onBtnCloseClickEvent?.Invoke(itemData.ItemID);

            // Shows the close button on the cell now at id, unless the removed cell was the last
            // one.
            if (id < count)
            {
                _uIItemImages[id]._btnClose.gameObject.SetActive(true);
            }
        }

        private UIItemImage Create(int id)
        {
            Transform temp;
            UIItemImage target;
            // Created under _parent so the grid layout positions it; id is its fixed slot index.
            temp = GameObject.Instantiate(_model, _parent).transform;
            target = UIItemImage.AddComponentIn(temp, id);
            return target;
        }


        void Clear()
        {
            // Hides every created cell and resets count, so the next Add starts at slot zero.
            for (int i = 0; i < _uIItemImages.Length; i++)
            {
                if (_uIItemImages[i] != null)
                {
                    _uIItemImages[i].gameObject.SetActive(false);
                }
            }
            count = 0;
        }

        UIItemImage Add(PhotoWallImageItem photoWallImageItem)
        {
            try
            {
                // Fills the next free slot, shown unselected with its close button hidden. An
                // exception is logged, and the slot is still returned and counted.
                if (_uIItemImages[count] != null)
                {
                    _uIItemImages[count].Set(photoWallImageItem);
                    _uIItemImages[count].gameObject.SetActive(true);
                    _uIItemImages[count].Turn(false);
                    _uIItemImages[count]._btnClose.gameObject.SetActive(false);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("UIItemImageManager :: Add ::" + e.Message);
            }

            return _uIItemImages[count++];
        }

        internal static void OnUIItemImageClick(int id, bool isCheckBox)
        {
            // A plain click makes the clicked cell the only selected one among the visible cells;
            // with the checkbox, it is added to the selection without clearing the others.
            if(!isCheckBox)
            {
                for (int i = 0; i < Instance.count; i++)
                {
                    Instance._uIItemImages[i].Turn(id == i);
                }
            }
            else
            {
                Instance._uIItemImages[id].Turn(true);
            }
        }

        internal void ResetOrderByPointerPos(Camera _uiCamera, RectTransform _contentRect,Vector2 eventDataPoint ,PhotoWallBar _photoWallBar)
        {
            List<UIItemImage> currentSelected = GetCurrentSelected();
            // Nothing can move without a loaded component or a selection.
            if (currentPhotoWallComp == null || currentSelected.Count == 0)
                return;
            // Both hit-test helpers overwrite this value whenever they return true.
            int newId = count;
            bool enuf = false;

            // The expanded strip shows every row, so the row comes from the pointer; when
            // collapsed, only the paged row is in view.
            if (_photoWallBar._divImageEdit.isopen)
                enuf = GetNewIDByOpen(ref newId, _uiCamera, _contentRect, eventDataPoint);
            else
                 enuf = GetNewIDByClose(ref newId, _uiCamera, _contentRect, eventDataPoint,_photoWallBar);

            // A drop point outside the grid cancels the reorder.
            if (!enuf)
                return;

            if(currentSelected.Count == 1)
            {
                UIItemImage uIItemImage = currentSelected[0];
                // Dropping a single cell onto its own slot changes nothing.
                if (newId == uIItemImage.id)
                {
                    return;
                }
            }
            
            List<int> currentOrder = new List<int>();

            List<int> selectedIds = new List<int>();

            // Starts as the identity order of item indices; the selected indices are pulled out
            // and reinserted as one block at the adjusted slot.
            for (int i = 0; i < currentPhotoWallComp.imageItemList.Count; i++)
            {
                currentOrder.Add(i);
            }

            // Each selected index before the drop slot shifts the slot back by one once that
            // index is removed. Example: items 0–4, selected {1}, drop at 3; the slot becomes 2,
            // and the order becomes 0,2,1,3,4.
            int dropSlot = newId;
            for (int i = 0; i < currentSelected.Count; i++)
            {
                selectedIds.Add(currentSelected[i].id);
                if (currentSelected[i].id < dropSlot)
                {
                    newId--;
                }
                currentOrder.Remove(currentSelected[i].id);
            }

            newId = Mathf.Clamp(newId, 0, currentPhotoWallComp.imageItemList.Count);

            currentOrder.InsertRange(newId, selectedIds);

            // Rewrites the cells in the new order: only the moved block stays selected, and every
            // close button is hidden.
            for (int i = 0; i < currentOrder.Count; i++)
            {
                if (i >= newId && i < newId + selectedIds.Count)
                {
                    _uIItemImages[i].Turn(true);
                }
                else
                {
                    _uIItemImages[i].Turn(false);

                }
                _uIItemImages[i].Set(currentPhotoWallComp.imageItemList[currentOrder[i]]);
                _uIItemImages[i]._btnClose.gameObject.SetActive(false);
            }
            if(onDragImage!=null)
            {
                // Receivers get imageItemList indices in their new display order; this method
                // leaves the component's list itself unchanged.
                onDragImage(currentOrder);
            }
        }

        private bool GetNewIDByClose(ref int newId, Camera _uiCamera, RectTransform _contentRect, Vector2 eventDataPoint, PhotoWallBar _photoWallBar)
        {
            bool enuf = true;
            Vector2 result = Vector2.zero;
            RectTransform containRect = _contentRect.parent.GetComponent<RectTransform>();
            // Hit-tests in the viewport, which is the content rect's parent.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(containRect, eventDataPoint, _uiCamera, out result);

            GridLayoutGroup gridLayoutGroup = _contentRect.GetComponent<GridLayoutGroup>();
            int xId = 0;
            // The row is the one the edit strip is paged to, not one taken from the pointer.
            int yId = _photoWallBar._divImageEdit.currenthang;
            // Only points with x in 0..width and y in -height..0 of the viewport are accepted; any
            // other point returns false.
            if (result.x < 0 || result.x > containRect.sizeDelta.x)
            {
                return false;
            }
            if (result.y > 0 || result.y < -containRect.sizeDelta.y)
            {
                return false;
            }
            // Columns split at cell midpoints, so the result is an insertion gap. Example: cell
            // width 100 and spacing 10 with x = 170 give floor(120 / 110) + 1 = 2, meaning
            // insertion before the third column.
            if (result.x <= gridLayoutGroup.cellSize.x / 2)
            {
                xId = 0;
            }
            else
            {
                xId = Mathf.FloorToInt(Mathf.Abs(result.x - gridLayoutGroup.cellSize.x / 2) / (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x)) + 1;
            }
            // constraintCount itself is allowed and means after the last cell of the row.
            xId = Mathf.Clamp(xId, 0, gridLayoutGroup.constraintCount);

            // Example: constraintCount 4, row 1 and column 2 give index 6; clamping to the item
            // count makes drops past the end append.
            newId = yId * (gridLayoutGroup).constraintCount + xId;

            newId = Mathf.Clamp(newId, 0, currentPhotoWallComp.imageItemList.Count);

            return enuf;
        }

        private bool GetNewIDByOpen(ref int newId, Camera _uiCamera, RectTransform _contentRect, Vector2 eventDataPoint)
        {
            bool enuf = true;
            Vector2 result = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_contentRect, eventDataPoint, _uiCamera, out result);

            GridLayoutGroup gridLayoutGroup = _contentRect.GetComponent<GridLayoutGroup>();
            int xId = 0;
            int yId = 0;

            int h = Mathf.CeilToInt((float)currentPhotoWallComp.imageItemList.Count / (float)gridLayoutGroup.constraintCount);
            // The height check covers one cell beyond the items. Example: 9 items at 4 per row
            // give ceil(10 / 4) = 3 rows; with cell height 100, spacing 10 and padding 5 top and
            // bottom, points below y = -330 are rejected.
            int currentH = Mathf.CeilToInt((float)(currentPhotoWallComp.imageItemList.Count + 1) / (float)gridLayoutGroup.constraintCount);
            if (result.y > 0 || result.y < -(currentH * gridLayoutGroup.cellSize.y + (currentH - 1) * gridLayoutGroup.spacing.y + gridLayoutGroup.padding.top + gridLayoutGroup.padding.bottom))
            {
                return false;
            }
            if (result.x < 0 || result.x > _contentRect.sizeDelta.x)
            {
                return false;
            }
            // Rows start below the top padding. Example: y = -130, padding 5 and a cell plus
            // spacing of 110 give floor(125 / 110) = 1.
            if (result.y >= -gridLayoutGroup.padding.top)
            {
                yId = 0;
            }
            else
            {
                yId = Mathf.FloorToInt(Mathf.Abs(result.y + gridLayoutGroup.padding.top) / (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y));
            }

            if (result.x <= gridLayoutGroup.cellSize.x / 2)
            {
                xId = 0;
            }
            else
            {
                xId = Mathf.FloorToInt(Mathf.Abs(result.x - gridLayoutGroup.cellSize.x / 2) / (gridLayoutGroup.cellSize.x + gridLayoutGroup.spacing.x)) + 1;
            }
            xId = Mathf.Clamp(xId, 0, gridLayoutGroup.constraintCount);

            newId = yId * gridLayoutGroup.constraintCount + xId;

            newId = Mathf.Clamp(newId, 0, currentPhotoWallComp.imageItemList.Count);

            return enuf;
        }

        internal void SetByPhotoWallComps(List<PhotoWallComp> photoWallComps)
        {
            // Cells are always cleared, but refilled only when exactly one component is given.
            Clear();
            if (photoWallComps != null)
            {
                if (photoWallComps.Count == 1)
                {
                    currentPhotoWallComp = photoWallComps[0];
                    for (int i = 0; i < currentPhotoWallComp.imageItemList.Count; i++)
                    {
                        Add(currentPhotoWallComp.imageItemList[i]);
                    }
                }
            }
        }

        internal List<UIItemImage> GetCurrentSelected()
        {
            List<UIItemImage> uIItemImages = new List<UIItemImage>();
            // Only the count visible cells are checked, and the result keeps slot order.
            for (int i = 0; i < count; i++)
            {
                if (_uIItemImages[i].IsOn)
                {
                    uIItemImages.Add(_uIItemImages[i]);
                }
            }
            return uIItemImages;
        }

        internal void DeleteSelected()
        {
            List<UIItemImage> uIItemImages = GetCurrentSelected();
        }

        internal UIItemImage GetUIItemImage(int i)
        {
            return _uIItemImages[i];
        }
    }
}
