/*
 * Lays out AIAssistantItem entries in a selectable looping list with resolution-scaled padding and
 * spacing. It can filter the shown data by a substring of each entry's name. Selection is set or
 * cleared through the base class's selection event.
 */
using System.Collections.Generic;
using SylaTec;
using UnityEngine;

namespace EltaTix
{
    public class AIAssistantList : SelectedLoopList<AIAssistantItem, AIAssistantData>
    {
        private GameObject _noSearch;

        /// <summary>
        /// The base Awake runs first. The item template is hidden so that only clones appear.
        /// Padding and spacing are reference pixel values multiplied by ScaleRatio; for example, a
        /// ratio of 1.5 gives 42 units of spacing and 24 units of top padding.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _noSearch = transform.Find("NoSearch").gameObject;
            ItemPrefabRT = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/ItemPrefab");
            ItemPrefabRT.gameObject.SetActive(false);
            TopPadding = 16 * ScreenResolutionHelper.ScaleRatio;
            ItemSpacing = new Vector2(28 * ScreenResolutionHelper.ScaleRatio, 28 * ScreenResolutionHelper.ScaleRatio);
            LeftPadding = 20 * ScreenResolutionHelper.ScaleRatio;
            BottomPadding = 16 * ScreenResolutionHelper.ScaleRatio;
        }

        /// <summary>
        /// Pushes the current data to every visible item by that item's own index. An item whose
        /// index is at or beyond the data count keeps its old data; for example, after the list
        /// shrinks to 3 entries, an item at index 5 is skipped.
        /// </summary>
        protected override void RefreshItemData()
        {
            if (ShowingItems.Count > 0)
            {
                foreach (AIAssistantItem item in ShowingItems)
                {
                    if (item != null && DataList.Count > item.GetIndex())
                    {
                        item.SetData(DataList[item.GetIndex()]);
                    }
                }
            }
        }

        /// <summary>
        /// A null key shows the whole list. Any other key keeps only the entries whose Data.Name
        /// contains it, using String.Contains, which is ordinal and case-sensitive.
        /// </summary>
        public void SetDataList(List<AIAssistantData> list, string key)
        {
            List<AIAssistantData> showList = null;

            if (key != null)
            {
                showList = list.FindAll(item => item.Data.Name.Contains(key));
                if (showList != null)
                {
                    SetDataList(showList);
                }
            }
            else
            {
                SetDataList(list);
            }
        }


        public void ClearSelectedData()
        {
            // Passes null to the base selection handler to clear the selection.
            OnSelectedActionDataEvent(null);
        }

        public void SetSelectedData(AIAssistantData data)
        {
            // Null is ignored here, so ClearSelectedData is the way to clear the selection.
            if (data != null)
            {
                OnSelectedActionDataEvent(data);
            }
        }
    }
}
