/*
 * Builds the texture row from a JSON list of FillingTexture entries read from
 * "TextureFillingConfig". Init keeps the root and creates one FormTextureFillingItem per entry by
 * cloning the template. It routes each item's events through the base class forwarders and then
 * hides the template. GetHeight returns the row's needed height, and Highlight passes the current
 * texture to every item.
 */
namespace EltaTix
{
    using PriviZo.Form;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    internal class FormTextureFillingGroup : FormFillingGroup<FillingTexture>
    {
        private RectTransform _root;

        private List<FillingTexture> _configs = null;
        private List<FormTextureFillingItem> _items = new List<FormTextureFillingItem>();

        public RectTransform Root { get { return _root; } }

        public override void Init(RectTransform root)
        {
            _root = root;
            // A missing, empty or unreadable config leaves this null, and then no items are built.
            _configs = ReadConfig<List<FillingTexture>>("TextureFillingConfig");
            CreateItems();
        }

        private void CreateItems()
        {
            // The "Items/Prefab" child serves as the template. Each clone is added under the same
            // parent as the prefab.
            GameObject prefab = _root.Find("Items/Prefab").gameObject;
            if (_configs != null)
            {
                for (int i = 0; i < _configs.Count; i++)
                {
                    GameObject item = GameObject.Instantiate(prefab);
                    // With false, a clone keeps the prefab's local layout values rather than its
                    // world position.
                    item.transform.SetParent(prefab.transform.parent, false);
                    FormTextureFillingItem itemComp = item.AddComponent<FormTextureFillingItem>();
                    itemComp.SetData(_configs[i]);
                    itemComp.onSelect = OnSelect;
                    itemComp.onPreview = OnPreview;
                    itemComp.onCancelPreview = OnCancelPreview;
                    _items.Add(itemComp);
                }
            }
            // The template is hidden after cloning in every case.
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
            // Without a config, the row reserves room for a single line of cells.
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

                // With 5 entries in a 4-column grid there are 2 rows. Cell height 50 and spacing
                // 10 then add padding plus 110 to the title height.
                height += itemsGrid.padding.top + itemsGrid.padding.bottom + itemsGrid.cellSize.y * cellCountY
                    + itemsGrid.spacing.y * Mathf.Max(0, cellCountY - 1);
            }

            return height;
        }

        public override void Highlight(FillingTexture data)
        {
            // The same texture goes to every item, and each item decides for itself whether it
            // matches.
            _items.ForEach(x => x.Highlight(data));
        }
    }
}
