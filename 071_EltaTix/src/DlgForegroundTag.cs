/*
 * Shows a modal tag picker that lays out one button per tag. The buttons sit in rows that wrap at
 * the panel width, and the panel grows taller as rows are added. SetData stores the currently
 * selected tag and builds the buttons. Clicking a button reports its tag through the callback,
 * highlights it and closes the dialog, and on exit onExit receives whether any tag was clicked
 * since OnEnter.
 */
using SylaTec;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgforegroundtag.ab")]
    public class DlgForegroundTag : DlgFocusable, IModal
    {
        /// <summary>
        /// Gap between tags in unscaled units; x is the horizontal gap and the negative y moves
        /// each new row downward.
        /// </summary>
        public static Vector2 _spacing = new Vector2(9, -7);

        private GameObject _uiTagItemPrefab = null;
        private List<GameObject> uiItemTagItems = new List<GameObject>();
        /// <summary>
        /// Running placement cursor; AddTagItems resets it to the scaled spacing before each
        /// layout.
        /// </summary>
        private float _offsetX = _spacing.x;
        private float _offsetY = _spacing.y;
        private RectTransform _content;
        /// <summary>
        /// Row width comes from the parent; used height starts at a 10-unit margin and grows in
        /// SetItemPos, which also enlarges the parent.
        /// </summary>
        private float _totalWidth;
        private float _totalHeight;
        //当前更改了分类
        private bool _isCurrCategory;
        //上一次的二级分类
        private string _currSecondCategory;

        public UnityAction<bool> onExit;

        private Image _currItemImage;
        private Text _currItemText;

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            _content = GetComponent<RectTransform>();
            _uiTagItemPrefab = transform.FindChild("ItemTagPrefab")?.gameObject;

            RegisterModal();

            // Reset on every entry so onExit reports only clicks made during this opening.
            _isCurrCategory = false;
        }

        protected override void OnExit()
        {
            base.OnExit();

            if (!_isCurrCategory)
            {
                onExit?.Invoke(false);
            }
            else
            {
                onExit?.Invoke(true);
            }

            UnregisterModal();
        }

        public void SetData(List<SceneTagConfig.TagInfo> value, string currTag, UnityAction<string> callback)
        {
            _currSecondCategory = currTag;
            AddTagItems(value, _content, _spacing, callback);
        }

        private void ClearItems()
        {
            for(int i = 0;i < uiItemTagItems.Count;i++)
            {
                Destroy(uiItemTagItems[i]);
            }
            uiItemTagItems?.Clear();
        }

        /// <summary>
        /// Tags whose name contains "3D" are skipped. Each remaining tag clones the prefab and is
        /// sized to its text width plus 20, with a height of 30, both scaled. SetItemPos then
        /// places it, and the tag equal to _currSecondCategory starts highlighted.
        /// </summary>
        public void AddTagItems(List<SceneTagConfig.TagInfo> datas, RectTransform parent, Vector2 spacing, UnityAction<string> callback)
        {
            _totalWidth = parent.sizeDelta.x;
            _totalHeight = 10 * ScreenResolutionHelper.ScaleRatio;

            _offsetX = spacing.x * ScreenResolutionHelper.ScaleRatio;
            _offsetY = spacing.y * ScreenResolutionHelper.ScaleRatio;

            for (int i = 0; i < datas.Count; i++)
            {
                //是设计模版分类不显示
                if (datas[i].Name.Contains("3D"))
                    continue;
                var item = Instantiate(_uiTagItemPrefab, _uiTagItemPrefab.transform.parent);

                string tag = datas[i].Name;
                var uiTagRect = item.transform as RectTransform;
                uiItemTagItems.Add(item);
                Text tagText = item.GetComponentInChildren<Text>();
                Image itemImage = item.GetComponentInChildren<Image>(true);
                if (_currSecondCategory == tag)
                {
                    itemImage.gameObject.SetActive(true);
                    tagText.text = "<color=#F9D771>" + tag + "</color>";
                    _currItemImage = itemImage;
                    _currItemText = tagText;
                }
                else
                {
                    tagText.text = tag;
                }
                
                float width = tagText.preferredWidth;
                uiTagRect.sizeDelta = new Vector2(width + 20 * ScreenResolutionHelper.ScaleRatio, 30 * ScreenResolutionHelper.ScaleRatio);

                SetItemPos(parent, uiTagRect);
                // Disabling and re-enabling forces the Text to refresh after its rectangle was
                // resized.
                tagText.enabled = false;
                tagText.enabled = true;
                item.SetActive(true);

                Button btnSelect = item.GetComponent<Button>();
                // The click flags a change, reports the tag, hides the previous highlight image,
                // highlights this tag and closes the dialog.
                btnSelect.onClick.AddListener(() => {
                    _isCurrCategory = true;
                    callback(tag);
                    if(_currItemImage != null)
                    {
                        _currItemImage.gameObject.SetActive(false);
                        _currItemText.text = _currItemText.text;
                    }
                    itemImage.gameObject.SetActive(true);
                    tagText.text = "<color=#F9D771>" + tagText.text + "</color>";
                    _currItemImage = itemImage;
                    _currItemText = tagText;
                    UIManager.Instance.Close<DlgForegroundTag>();
                });
            }
        }

        /// <summary>
        /// Places one tag at the cursor, wrapping to a new row when it would overrun the width,
        /// then advances the cursor by its width plus the gap minus 4. With scale 1, spacing
        /// (9,-7), a width of 300 and an 80x30 tag, the first tag lands at (9,-7). The used height
        /// becomes 30+7+7 = 44, the parent becomes 54 high and the cursor moves to 94.
        /// </summary>
        private void SetItemPos(RectTransform parent, RectTransform trans)
        {
            Vector2 size = trans.sizeDelta;
            if (size.x > (_totalWidth - (_offsetX + _spacing.x * ScreenResolutionHelper.ScaleRatio)))
            {
                _offsetX = _spacing.x * ScreenResolutionHelper.ScaleRatio;
                _offsetY = _offsetY - (size.y + Mathf.Abs(_spacing.y * ScreenResolutionHelper.ScaleRatio));
            }

            if (_totalHeight < (size.y + Mathf.Abs(_offsetY) + Mathf.Abs(_spacing.y * ScreenResolutionHelper.ScaleRatio)))
            {
                _totalHeight = (size.y + Mathf.Abs(_offsetY) + Mathf.Abs(_spacing.y * ScreenResolutionHelper.ScaleRatio));
                parent.sizeDelta = new Vector2(parent.sizeDelta.x, _totalHeight + 10 * ScreenResolutionHelper.ScaleRatio);
            }

            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.identity;
            trans.anchoredPosition = new Vector2(_offsetX, _offsetY);
            // Passing false keeps the local values set above, so the anchored position is
            // interpreted in the parent's space.
            trans.SetParent(parent, false);
            _offsetX = _offsetX + size.x + _spacing.x * ScreenResolutionHelper.ScaleRatio - 4 * ScreenResolutionHelper.ScaleRatio;
        }

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }

        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }
    }
}
