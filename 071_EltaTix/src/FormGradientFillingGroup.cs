/*
 * Builds the gradient row from a JSON list of GradientColor values. Init stores the root, loads
 * "GradientFillingConfig" and creates one item per entry from a template. Each item's events are
 * connected to the inherited forwarders. GetHeight sizes the row from the entry count and the grid
 * settings, and Highlight hands the current gradient to each item.
 */
namespace EltaTix
{
    using PriviZo.Form;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    internal class FormGradientFillingGroup : FormFillingGroup<PriviZo.Form.GradientColor>
    {
        private RectTransform _root;

        private List<PriviZo.Form.GradientColor> _configs = null;
        private List<FormGradientFillingItem> _items = new List<FormGradientFillingItem>();

        public RectTransform Root { get { return _root; } }

        public override void Init(RectTransform root)
        {
            _root = root;
            // If the config cannot be read, this stays null and the row shows only its hidden
            // template.
            _configs = ReadConfig<List<PriviZo.Form.GradientColor>>("GradientFillingConfig");
            CreateItems();
        }

        private void CreateItems()
        {
            // Clones of "Items/Prefab" are parented beside it, so the grid on "Items" arranges
            // them in config order.
            GameObject prefab = _root.Find("Items/Prefab").gameObject;
            if (_configs != null)
            {
                for (int i = 0; i < _configs.Count; i++)
                {
                    GameObject item = GameObject.Instantiate(prefab);
                    // Passing false makes each clone keep the prefab's local position and scale
                    // under the new parent.
                    item.transform.SetParent(prefab.transform.parent, false);
                    FormGradientFillingItem itemComp = item.AddComponent<FormGradientFillingItem>();
                    itemComp.SetData(_configs[i]);
                    itemComp.onSelect = OnSelect;
                    itemComp.onPreview = OnPreview;
                    itemComp.onCancelPreview = OnCancelPreview;
                    _items.Add(itemComp);
                }
            }
            // The template itself is always hidden once cloning is done.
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
            // With no config, the height of a single grid row is reserved.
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

                // For 2 rows with cell height 40 and spacing 6, the grid adds padding plus 80 plus
                // 6. One row adds no spacing.
                height += itemsGrid.padding.top + itemsGrid.padding.bottom + itemsGrid.cellSize.y * cellCountY
                    + itemsGrid.spacing.y * Mathf.Max(0, cellCountY - 1);
            }

            return height;
        }

        public override void Highlight(PriviZo.Form.GradientColor data)
        {
            // Each item compares the value itself, so the matching item is marked and any earlier
            // match is cleared.
            _items.ForEach(x => x.Highlight(data));
        }
    }
}
