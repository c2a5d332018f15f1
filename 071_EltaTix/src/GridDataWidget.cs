/*
 * Shows a list handler's items as a grid inside the "Viewport/Content" container and forwards
 * download progress and status events to that handler. Awake must run before SetDataAdapter
 * because it resolves the container. SetDataAdapter sizes the GridLayoutGroup from the handler and
 * a style, then registers InsertItems as the handler's data-update callback. From then on the
 * handler triggers item creation, while ClearAll removes both the shown objects and the handler's
 * data.
 */
using System;
using PriviZo.Network.ContentManager;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class GridDataWidget : MonoBehaviour
    {
        public BaseListViewHandler _baseListViewHandler;
        private RectTransform _containerTr;

        private void Awake()
        {
            Debug.LogFormat("GridDataWidget OnEnter");
            // Throws if the prefab has no "Viewport/Content" child with a RectTransform.
            _containerTr = transform.Find("Viewport/Content").GetComponent<RectTransform>();
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(OnItemStatusChanged);

        }

        private void OnDestroy()
        {
            // The download manager is a shared instance that outlives this widget, so the
            // listeners must be removed here or they would keep calling into a destroyed object.
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(OnItemProgressChanged);
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(OnItemStatusChanged);
        }


        public void SetDataAdapter(BaseListViewHandler handler, ResourceListStyle.Lv2Style lv2Style)
        {
            _baseListViewHandler = handler;
            var gridLayout = _containerTr.GetComponent<GridLayoutGroup>();
            // Cell size comes from the handler, while the column count and spacing come from the
            // style; constraintCount only has an effect when the grid uses a fixed row or column
            // constraint.
            gridLayout.cellSize = _baseListViewHandler.getItemSize();
            gridLayout.constraintCount = lv2Style.ColumnCount;
            gridLayout.spacing = new Vector2(lv2Style.Spacing.x, lv2Style.Spacing.y);
            // This replaces any callback that was registered earlier, so only the last widget
            // passed this handler receives its updates.
            _baseListViewHandler.onDataUpdate = InsertItems;

        }

        public void ClearAll()
        {
            if (_containerTr.childCount > 0)
            {
                for (int i = _containerTr.childCount - 1; i > -1; i--)
                {
                    UnityEngine.Object.Destroy(_containerTr.GetChild(i).gameObject);
                }
            }
            if (_baseListViewHandler != null)
                _baseListViewHandler.ClearAll();
        }

        private void InsertItems()
        {
            // Existing children are left in place, so each call appends getItemCount() more items
            // to the grid.
            var count = _baseListViewHandler.getItemCount();
            for (int i = 0; i < count; i++)
            {
                var item_ = _baseListViewHandler.GetItem(i, _containerTr);
                item_.SetParent(_containerTr, false);
                // Each item object must have a "Mask" child with a Toggle and a "Selected" child,
                // or these lookups throw.
                item_.Find("Mask").GetComponent<Toggle>().enabled = true;
                item_.Find("Selected").gameObject.SetActive(true);
            }
        }

        protected virtual void OnItemProgressChanged(string identifier, DownloadObjectItem item)
        {
            // Events that arrive before SetDataAdapter has assigned a handler are dropped.
            _baseListViewHandler?.OnItemProgressChanged(identifier, item);
        }

        protected virtual void OnItemStatusChanged(DownloadObjectItem newItem)
        {
            _baseListViewHandler?.OnItemStatusChanged(newItem);
        }

    }
}
