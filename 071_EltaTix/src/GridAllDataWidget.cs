/*
 * Builds a scrolling "search all" results view that has one panel per resource category. A
 * category's panel is shown when its search result has items and hidden when it has none. Callers
 * pass one category at a time to changeState, which gets or creates that panel through
 * GetSearchAllItemContent and fills it. It then uses getId and the ascending list searchContentid
 * to move the panel among its siblings, so panels appear in category order. Awake must run first
 * to cache the container that holds the panels. ClearChild resets the counters, the ordering list
 * and the panel cache, and destroys every panel before a new search.
 */
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    public class GridAllDataWidget : MonoBehaviour
    {
        private RectTransform _containerTr;
        public string currentsearch = string.Empty;
        /// <summary>
        /// Panel cache keyed by category. An entry exists from the first time that category had
        /// data until ClearChild, and it stays even while the panel is hidden.
        /// </summary>
        public Dictionary<ResourceCategory, SearchAllItemContent> SearchAllItemContentobjs = new Dictionary<ResourceCategory, SearchAllItemContent>();
        /// <summary>
        /// Category values, cast to int, of the panels placed so far. The list is kept ascending,
        /// so each value's index matches its panel's relative sibling order in the container.
        /// </summary>
        public List<int> searchContentid = new List<int>();
        /// <summary>
        /// Counts changeState calls since the last ClearChild.
        /// </summary>
        public int TotalCall = 0;
        public int TotalDataCount = 0;

        /// <summary>
        /// 状态改变
        /// </summary>
        public void changeState(ResourceCategory resourceCategory, string searchingstr, SearchAllResult data)
        {
            TotalCall++;
            SearchAllItemContent allItemcontnent = null;
            switch (resourceCategory)
            {
                case ResourceCategory.Course:
                    // A panel is created or reused only when this category's result list has at
                    // least one item. A null or empty list hides any existing panel and creates
                    // none, so a category never seen with data has no cache entry and the method
                    // returns early below. The other cases follow the same rule for their own
                    // result lists.
                    if (data.Coursewares != null &&
                        data.Coursewares != null && data.Coursewares.Datas != null && data.Coursewares.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.Course);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.Coursewares);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.Course))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.Course];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }


                    break;
                case ResourceCategory.MultiMedia:
                    if (data.Medias != null &&
                        data.Medias != null && data.Medias.Datas != null && data.Medias.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.MultiMedia);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.Medias);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.MultiMedia))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.MultiMedia];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }

                    break;
                case ResourceCategory.BaseExercises:
                    if (data.BaseExercises != null &&
                        data.BaseExercises != null && data.BaseExercises.Datas != null && data.BaseExercises.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.BaseExercises);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.BaseExercises);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.BaseExercises))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.BaseExercises];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }

                    break;
                case ResourceCategory.ColorfulExercises:

                    if (data.ColorfulExercises != null &&
                        data.ColorfulExercises != null && data.ColorfulExercises.Datas != null && data.ColorfulExercises.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.ColorfulExercises);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.ColorfulExercises);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.ColorfulExercises))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.ColorfulExercises];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }

                    break;
                case ResourceCategory.ThreeD:
                    if (data.ThreeModels != null &&
                        data.ThreeModels != null && data.ThreeModels.Datas != null && data.ThreeModels.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.ThreeD);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.ThreeModels);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.ThreeD))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.ThreeD];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }

                    break;
                case ResourceCategory.SubjectTool:

                    if (data.SubjectsTools != null &&
                        data.SubjectsTools != null && data.SubjectsTools.Datas != null && data.SubjectsTools.Datas.Count > 0)
                    {
                        allItemcontnent = GetSearchAllItemContent(ResourceCategory.SubjectTool);
                        allItemcontnent.gameObject.SetActive(true);
                        allItemcontnent.SetData(resourceCategory, data.SubjectsTools);
                    }
                    else
                    {
                        if (SearchAllItemContentobjs.ContainsKey(ResourceCategory.SubjectTool))
                        {
                            allItemcontnent = SearchAllItemContentobjs[ResourceCategory.SubjectTool];
                            allItemcontnent.gameObject.SetActive(false);
                        }
                    }
                    break;
                // Other categories leave the panel variable null. They never get a cache entry, so
                // the check below returns before the variable is used.
                default:
                    break;
            }
            //动态布局
            if (!SearchAllItemContentobjs.ContainsKey(resourceCategory))
            {
                // No panel exists for this category, so there is nothing to order.
                return;
            }
            else
            {
                if (searchContentid.Count > 0)
                {
                    //找到对应有的数据，排序
                    var id = getId(resourceCategory);
                    // Example: the list holds 1 and 3, and the category's value is 2. getId
                    // returns 1, and the panel takes the sibling index of category 3's panel,
                    // which pushes that panel one place later. The list then becomes 1, 2, 3.
                    if (id != -1)
                    {
                        allItemcontnent.transform.SetSiblingIndex(SearchAllItemContentobjs[(ResourceCategory)searchContentid[id]].transform.GetSiblingIndex());
                        searchContentid.Insert(id, (int)resourceCategory);
                    }
                    else
                    {
                        // No placed category has a larger value, so the panel keeps its current
                        // sibling position. For a newly created panel that position is last,
                        // because SetParent appends it.
                        searchContentid.Add((int)resourceCategory);
                    }
                }
                else
                {
                    // The first panel placed needs no reordering; it only starts the list.
                    searchContentid.Add((int)resourceCategory);
                }
            }
        }
        /// <summary>
        /// Returns the index of the first stored category whose value is greater than or equal to
        /// the given one. It returns -1 when every stored value is smaller or the list is empty.
        /// Because searchContentid is ascending, that index is the insertion point that keeps it
        /// sorted.
        /// </summary>
        private int getId(ResourceCategory resourceCategory)
        {
            var res = -1;
            for (int i = 0; i < searchContentid.Count; i++)
            {
                if ((int)resourceCategory <= searchContentid[i])
                {
                    res = i;
                    break;
                }
            }

            return res;
        }



        /// <summary>
        /// Returns the cached panel for the category, or builds a new one. To build it, it loads
        /// the prefab, instantiates it and adds a fresh SearchAllItemContent component. It then
        /// parents the panel under the content container without keeping world position and zeroes
        /// its offsets so it stretches to its anchors. Finally it caches the panel under the
        /// category.
        /// </summary>
        private SearchAllItemContent GetSearchAllItemContent(ResourceCategory resourceCategory)
        {
            SearchAllItemContent res = null;
            if (SearchAllItemContentobjs.ContainsKey(resourceCategory))
            {
                res = SearchAllItemContentobjs[resourceCategory];
            }
            else
            {
                GameObject _temp = RCUtil.LoadAsset<GameObject>("SearchAllItemContent.prefab");
                GameObject temp = Instantiate<GameObject>(_temp);
                res = temp.AddComponent<SearchAllItemContent>();
                res.transform.SetParent(_containerTr, false);
                res.GetComponent<RectTransform>().offsetMin = Vector2.zero;
                res.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                SearchAllItemContentobjs.Add(resourceCategory, res);
            }
            return res;
        }
        /// <summary>
        /// Caches the scroll view's content container, which every panel is parented under and
        /// ClearChild empties. The object needs a Viewport/Content child; without it, this lookup
        /// throws.
        /// </summary>
        void Awake()
        {
            _containerTr = transform.Find("Viewport/Content").GetComponent<RectTransform>();
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// Resets everything for a new search: both counters, the ordering list, all panels under
        /// the container and the panel cache.
        /// </summary>
        public void ClearChild()
        {
            TotalCall = 0;
            TotalDataCount = 0;
            searchContentid.Clear();
            if (_containerTr.childCount > 0)
            {
                // Walks the children from last to first, destroying each panel's game object.
                for (int i = _containerTr.childCount - 1; i > -1; i--)
                {
                    Destroy(_containerTr.GetChild(i).gameObject);
                }
            }

            // The cache must be cleared as well. Otherwise GetSearchAllItemContent would keep
            // returning the panels just destroyed instead of instantiating new ones.
            SearchAllItemContentobjs.Clear();
        }
    }
}
