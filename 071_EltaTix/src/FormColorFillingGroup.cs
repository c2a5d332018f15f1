/*
 * Builds the solid-color row from a JSON list of Color32 values. Init stores the root, reads the
 * config and clones a hidden template item once per color. Each clone's events are routed to the
 * base class forwarders. GetHeight reports how tall the row needs to be for that many colors, and
 * Highlight lets every item decide whether it matches.
 */
namespace EltaTix
{
    using PriviZo.Form;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    internal class FormColorFillingGroup : FormFillingGroup<Color32>
    {
        private RectTransform _root;

        private List<Color32> _configs = null;
        private List<FormColorFillingItem> _items = new List<FormColorFillingItem>();

        public RectTransform Root { get { return _root; } }

        public override void Init(RectTransform root)
        {
            _root = root;
            // This is null if the file is missing, empty or fails to parse. In that case no items
            // are created.
            _configs = ReadConfig<List<Color32>>("ColorFillingConfig");
            CreateItems();
        }

        private void CreateItems()
        {
            // The "Items/Prefab" child is the template for every item. Clones go under the same
            // parent, so the grid lays them out.
            GameObject prefab = _root.Find("Items/Prefab").gameObject;
            if (_configs != null)
            {
                for (int i = 0; i < _configs.Count; i++)
                {
                    GameObject item = GameObject.Instantiate(prefab);
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // world position.
                    item.transform.SetParent(prefab.transform.parent, false);
                    FormColorFillingItem itemComp = item.AddComponent<FormColorFillingItem>();
                    itemComp.SetData(_configs[i]);
                    itemComp.onSelect = OnSelect;
                    itemComp.onPreview = OnPreview;
                    itemComp.onCancelPreview = OnCancelPreview;
                    _items.Add(itemComp);
                }
            }
            // The template is hidden whether or not any clones were made.
            prefab.SetActive(false);
        }

        public override float GetHeight()
        {
            if (_root == null)
            {
                return 0f;
            }

            float height = 0f;
            height += (_root.Find("Title") as RectTransform).rect.height;
            // Without a config, one row of grid height is reserved.
            if (_configs == null)
            {
                RectTransform items = _root.Find("Items") as RectTransform;
                GridLayoutGroup itemsGrid = items.GetComponent<GridLayoutGroup>();
                height += itemsGrid.padding.top + itemsGrid.padding.bottom + itemsGrid.cellSize.y;
            }
            else
            {
                RectTransform items = _root.Find("Items") as RectTransform;
                GridLayoutGroup itemsGrid = items.GetComponent<GridLayoutGroup>();
                CalcGridLayoutItems(items.rect.size, _configs.Count, itemsGrid, out var cellCountX, out var cellCountY);

                // Example: title 20, padding 5 and 5, cell height 40, 3 rows and spacing 4 give
                // 20+10+120+8 = 158. Zero rows give only the title plus padding.
                height += itemsGrid.padding.top + itemsGrid.padding.bottom + itemsGrid.cellSize.y * cellCountY
                    + itemsGrid.spacing.y * Mathf.Max(0, cellCountY - 1);
            }
            
            return height;
        }

        public override void Highlight(Color32 data)
        {
            // Every item gets the same color and compares it with its own value.
            _items.ForEach(x => x.Highlight(data));
        }
    }
}
