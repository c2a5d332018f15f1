/*
 * Builds and runs a scene-preview tag filter bar: a row of category toggles and, below it, one
 * titled row of tag toggles per category key, with an "all" toggle. Awake finds the child parts
 * and sets spacing from the language and screen scale. Start fills the rows from SceneDataManager
 * data and collapses the bar. When a toggle turns on, the first active toggle in this object's
 * ToggleGroup is matched by its text against the category and tag lists and raised through
 * OnSelectedTag. ShowBigArea swaps between the masked strip and the expanded panel, adding a
 * blocker while open; on collapse it scrolls the rows so the selected tag's row shows.
 */
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using PriviZo.Statistic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace EltaTix
{
    public class ScenePreviewTagBar : UnityEngine.EventSystems.UIBehaviour
    {
        private Button _downBtn;
        private Button _upBtn;
        private Toggle _allToggle;
        private Mask _mask;
        private ToggleGroup _toggleGroup;
        private HorizontalLayoutGroup _categoryLayoutGroup;
        private VerticalLayoutGroup _verticalLayoutGroup;
        private GameObject _smallBg;
        private GameObject _bigBg;
        private GameObject _blocker;
        /// <summary>
        /// Widest preferred width among the tag-row titles, set in CreateTagsLayout; used to give
        /// every row the same left padding when the panel is expanded.
        /// </summary>
        private int _maxFlowTitleWidth = 0;

        /// <summary>
        /// Raised with (type, tag) where at most one is non-null; both are null when no toggle is
        /// active or the active toggle's text matches no entry.
        /// </summary>
        public event System.Action<string, string> OnSelectedTag;

        protected override void Awake()
        {
            base.Awake();

            _mask = TransformHelper.FindComponent<Mask>(transform, "Mask");
            _toggleGroup = GetComponent<ToggleGroup>();
            _allToggle = TransformHelper.FindComponent<Toggle>(transform, "Mask/AllToggle", OnAllValueChangedEvent);
            _downBtn = TransformHelper.FindComponent<Button>(transform, "DownBtn", OnDownBtnClickedEvent);
            _upBtn = TransformHelper.FindComponent<Button>(transform, "UpBtn", OnUpBtnClickedEvent);

            //另外设置间距
            int ratio = ScreenResolutionHelper.ScaleRatio;
            // Clamps the scale to at least 1 so spacing never falls below the base values; e.g.
            // en-US with ratio 2 gives category spacing 60, other languages 28.
            if (ratio < 1)
            {
                ratio = 1;
            }
            bool isEn = MultiLanguageDef.CurrentLanguage == "en-US";
            _categoryLayoutGroup = TransformHelper.FindComponent<HorizontalLayoutGroup>(transform, "Mask/CategoryLayoutGroup");
            _categoryLayoutGroup.spacing = (isEn ? 30 : 14) * ratio;

            _verticalLayoutGroup = TransformHelper.FindComponent<VerticalLayoutGroup>(transform, "Mask/VerticalLayoutGroup");
            _verticalLayoutGroup.spacing = (isEn ? 4 : 0) * ratio;
            FlowLayoutGroup flowLayoutGroup = TransformHelper.FindComponent<FlowLayoutGroup>(_verticalLayoutGroup.transform, "FlowLayoutGroup");
            flowLayoutGroup.SpacingX = (isEn ? 30 : 14) * ratio;

            _smallBg = transform.Find("TagBarBg1").gameObject;
            _bigBg = transform.Find("Mask/VerticalLayoutGroup/TagBarBg2").gameObject;
        }

        protected override void Start()
        {
            base.Start();

            // The category row must be built first: CreateTagsLayout reads the category group's
            // rebuilt width to set its own left padding.
            CreateCategoryLayout();
            CreateTagsLayout();

            ShowBigArea(false);
        }

        #region 事件回调
        private void OnDownBtnClickedEvent()
        {
            ShowBigArea(true);

            // DlgScenePreview_Tag_Open_Event
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.Scene_DlgScenePreview_Tag_Open]);
        }

        private void OnUpBtnClickedEvent()
        {
            ShowBigArea(false);

            // DlgScenePreview_Tag_Close_Event
            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.Scene_DlgScenePreview_Tag_Close));
        }

        /// <summary>
        /// Setting isOn fires no event when the toggle is already on, so the explicit collapse
        /// covers that case too.
        /// </summary>
        public void SelectAllToggle()
        {
            _allToggle.isOn = true;
            ShowBigArea(false);
        }
        #endregion

        private readonly List<SceneTagConfig.TagInfo> _categoryInfoList = new List<SceneTagConfig.TagInfo>();
        private readonly List<SceneTagConfig.TagInfo> _tagInfoList = new List<SceneTagConfig.TagInfo>();

        #region 生成
        private void CreateCategoryLayout()
        {
            List<SceneTagConfig.TagInfo> list = SceneDataManager.Instance.GetCategoryList(MultiLanguageDef.CurrentLanguage);
            if (list != null)
            {
                _categoryInfoList.Clear();
                _categoryInfoList.AddRange(list);

                // The left padding reserves room for the row title: its preferred width plus its x
                // offset plus half the spacing, e.g. 40 + 10 + 14/2 = 57.
                Transform first = _categoryLayoutGroup.transform.Find("TagItem");
                Text titleText = TransformHelper.FindComponent<Text>(_categoryLayoutGroup.transform, "TagName");
                float width = titleText.preferredWidth + titleText.GetComponent<RectTransform>().localPosition.x + _categoryLayoutGroup.spacing/2;
                _categoryLayoutGroup.padding.left = (int)width;
                CreateToggleList(first, list, OnTypeValueChangedEvent);
                // Rebuilt immediately so the group's rect width is current when CreateTagsLayout
                // reads it.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_categoryLayoutGroup.GetComponent<RectTransform>());
            }
        }

        private void CreateTagsLayout()
        {
            Dictionary<SceneTagConfig.TagInfo, List<SceneTagConfig.TagInfo>> dict = SceneDataManager.Instance.GetTagDict(MultiLanguageDef.CurrentLanguage);
            _tagInfoList.Clear();
            // Flattens every category's tag list into one list, skipping null lists, for name
            // lookups when a toggle changes or the view refocuses.
            foreach (List<SceneTagConfig.TagInfo> infos in dict.Values)
            {
                if (infos != null)
                {
                    _tagInfoList.AddRange(infos);
                }
            }
            List<Transform> titleList = new List<Transform>();
            // Rows follow the dictionary's key order; titles and titleList share indices so the
            // second loop pairs each row with its key's list.
            SceneTagConfig.TagInfo[] titles = dict.Keys.ToArray();
            //设置最大的宽度
            RectTransform first = _verticalLayoutGroup.transform.Find("FlowLayoutGroup").GetComponent<RectTransform>();
            // Rows start after the all toggle and the category strip, and the template row gets
            // the rest of the group width; e.g. widths 80 and 400 in a 1000-wide group give
            // padding 480 and row width 520.
            _verticalLayoutGroup.padding.left = (int)(_allToggle.GetComponent<RectTransform>().rect.width + _categoryLayoutGroup.GetComponent<RectTransform>().rect.width);
            first.sizeDelta = new Vector2(_verticalLayoutGroup.GetComponent<RectTransform>().rect.width - _verticalLayoutGroup.padding.left, first.sizeDelta.y);
            for (int i = 0; i < titles.Length; i++)
            {
                Transform clone;
                // The existing row is reused as the first one; later rows are clones placed beside
                // it with their local layout values kept.
                if (i == 0)
                {
                    clone = first;
                }
                else
                {
                    clone = Instantiate(first);
                    clone.SetParent(first.parent, false);
                }

                Text text = TransformHelper.FindComponent<Text>(clone, "TagName");
                text.text = titles[i].Name + ":";
                FlowLayoutGroup flowLayoutGroup = clone.GetComponent<FlowLayoutGroup>();
                _maxFlowTitleWidth = (int)System.Math.Max(text.preferredWidth, _maxFlowTitleWidth);
                // Each row first gets padding fitted to its own title; the shared widest value is
                // applied only when expanding.
                flowLayoutGroup.padding.left = (int)(text.preferredWidth + text.GetComponent<RectTransform>().localPosition.x + flowLayoutGroup.SpacingX / 2);
                titleList.Add(clone);
            }
            // Rows are filled in a second pass, after all clones exist, so cloning the template
            // row never copies toggles already added to it.
            for (int i = 0; i < titles.Length; i++)
            {
                Transform title = titleList[i];
                Transform first2 = title.Find("TagItem");
                List<SceneTagConfig.TagInfo> value = dict[titles[i]];
                CreateToggleList(first2, value, OnTagValueChangedEvent);
            }
        }

        /// <summary>
        /// Fills a row from a template item: index 0 reuses the template, and later entries are
        /// clones under the same parent. Each gets its entry's name and the callback. A null
        /// template or list does nothing, and an empty list leaves the template untouched with no
        /// listener.
        /// </summary>
        private void CreateToggleList(Transform first, List<SceneTagConfig.TagInfo> infos, UnityEngine.Events.UnityAction<bool> callback)
        {
            if (first != null)
            {
                if (infos != null)
                {
                    for (int i = 0; i < infos.Count; i++)
                    {
                        Transform clone;
                        if (i == 0)
                        {
                            clone = first;
                        }
                        else
                        {
                            clone = UnityEngine.Object.Instantiate(first);
                            clone.SetParent(first.parent, false);
                        }

                        clone.GetComponent<Text>().text = infos[i].Name;
                        // Rebuilt right away so the item's size matches its new text before the
                        // surrounding layout runs.
                        LayoutRebuilder.ForceRebuildLayoutImmediate(clone.GetComponent<RectTransform>());
                        clone.GetComponent<Toggle>().onValueChanged.AddListener(callback);
                    }
                }
            }
        }

        /// <summary>
        /// These handlers act only on the toggle turning on, so switching within the group raises
        /// OnSelectedTag once, not also for the toggle turning off.
        /// </summary>
        private void OnAllValueChangedEvent(bool isOn)
        {
            if(isOn)
            {
                ToggleValueChanged();
                ShowBigArea(false);
            }
        }

        private void OnTypeValueChangedEvent(bool isOn)
        {
            if(isOn)
            {
                ToggleValueChanged();
                ShowBigArea(false);
            }
        }

        private void OnTagValueChangedEvent(bool isOn)
        {
            if(isOn)
            {
                ToggleValueChanged();
                ShowBigArea(false);
            }
        }

        private void ToggleValueChanged()
        {
            if (OnSelectedTag != null)
            {
                string type = null, tag = null;
                // Only the first active toggle is read. Category names are checked before tag
                // names, so a name found in both lists counts as a category.
                List<Toggle> toggles = _toggleGroup.ActiveToggles().ToList();
                if (toggles.Count > 0)
                {
                    Toggle toggle = toggles[0];
                    string selectName = toggle.GetComponent<Text>().text;
                    SceneTagConfig.TagInfo info = _categoryInfoList.Find(info1 => info1.Name == selectName);
                    if (info != null)
                    {
                        type = info.Type;
                    }
                    else
                    {
                        info = _tagInfoList.Find(info1 => info1.Name == selectName);
                        if (info != null)
                        {
                            tag = info.Type;
                        }
                    }
                }
                OnSelectedTag(type, tag);
            }
        }
        #endregion

        #region 显示大小区域
        /// <summary>
        /// True expands: the mask is switched off so every row shows, the big background and up
        /// button appear, a blocker is added and rows are aligned to the widest title. False
        /// reverses each of these and scrolls to the selected tag.
        /// </summary>
        public void ShowBigArea(bool show)
        {
            ShowBlocker(show);

            _mask.enabled = !show;
            _smallBg.SetActive(!show);
            _bigBg.SetActive(show);
            _downBtn.gameObject.SetActive(!show);
            _upBtn.gameObject.SetActive(show);
            if (show)
            {
                ResetVerticalLayoutGroup();
            }
            else
            {
                FocusVerticalSelectedToggle();
            }
        }

        private void ShowBlocker(bool flag)
        {
            if (flag)
            {
                // At most one blocker exists; a repeated expand reuses it.
                if (_blocker == null)
                {
                    // The blocker is handed the up-button handler as its callback, which collapses
                    // the area and records the close statistic.
                    _blocker = UIHelper.CreateBlocker(transform, OnUpBtnClickedEvent);
                }
            }
            else
            {
                if (_blocker != null)
                {
                    Destroy(_blocker);
                    _blocker = null;
                }
            }
        }

        /// <summary>
        /// On a horizontal resize every flow row changes by the width difference, e.g. 1000 to 1200
        /// adds 200 to each row. The selected tag is refocused for either axis.
        /// </summary>
        public void OnWindowSizeChangedEvent(RectTransform.Axis axis, float curValue, float newValue)
        {
            if (axis == RectTransform.Axis.Horizontal)
            {
                _verticalLayoutGroup.transform.localPosition = Vector3.zero;
                FlowLayoutGroup[] groups = _verticalLayoutGroup.GetComponentsInChildren<FlowLayoutGroup>();
                foreach (FlowLayoutGroup group in groups)
                {
                    RectTransform rectTransform = group.GetComponent<RectTransform>();
                    rectTransform.SetSizeWithCurrentAnchors(axis, rectTransform.rect.width + (newValue - curValue));
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(_verticalLayoutGroup.GetComponent<RectTransform>());
            }
            FocusVerticalSelectedToggle();
        }

        private void ResetVerticalLayoutGroup()
        {
            _verticalLayoutGroup.transform.localPosition = Vector3.zero;
            FlowLayoutGroup[] groups = _verticalLayoutGroup.GetComponentsInChildren<FlowLayoutGroup>();
            foreach (FlowLayoutGroup group in groups)
            {
                Transform child = group.transform.Find("TagName");
                if(child != null)
                {
                    child.localPosition = new Vector3(child.localPosition.x, -group.padding.top, child.localPosition.z);
                    // Every row's padding uses the widest title, so tag toggles start at the same
                    // x in all rows. Each title's y is pinned to its row's top padding.
                    group.padding.left = (int)(child.localPosition.x + this._maxFlowTitleWidth + group.SpacingX / 2);
                }
                
            }
        }

        private void FocusVerticalSelectedToggle()
        {
            List<Toggle> toggles = _toggleGroup.ActiveToggles().ToList();
            if(toggles.Count == 0)
            {
                return;
            }
            string selectName = toggles[0].GetComponent<Text>().text;
            // When the active toggle's text is no tag name, as for a category, the layout returns
            // to the top with the same aligned paddings used on expand.
            if (!_tagInfoList.Any(info => info.Name == selectName))
            {
                _verticalLayoutGroup.transform.localPosition = Vector3.zero;
                FlowLayoutGroup[] groups = _verticalLayoutGroup.GetComponentsInChildren<FlowLayoutGroup>();
                foreach (FlowLayoutGroup group in groups)
                {
                    Transform child = group.transform.Find("TagName");
                    if (child != null)
                    {
                        child.localPosition = new Vector3(child.localPosition.x, -group.padding.top, child.localPosition.z);
                        group.padding.left = (int)(child.localPosition.x + this._maxFlowTitleWidth + group.SpacingX / 2);
                    }
                    
                }
                return;
            }
            Transform ptf = toggles[0].transform;
            // The toggle's offset inside its row plus the row's offset inside the group gives its
            // position in the group. Moving the group up by that y and the top paddings brings the
            // toggle's line to the top of the strip. If the row has no FlowLayoutGroup, the ??
            // makes the whole padding term 0.
            Vector3 pos = ptf.localPosition + ptf.parent.localPosition;
            FlowLayoutGroup flowLayoutGroup = ptf.parent.GetComponent<FlowLayoutGroup>();
            _verticalLayoutGroup.transform.localPosition = new Vector3(_verticalLayoutGroup.transform.localPosition.x, -pos.y - (_verticalLayoutGroup.padding.top + flowLayoutGroup?.padding.top ?? 0), 0);
            Transform child1 = ptf.parent.Find("TagName");
            if (child1 != null)
            {
                // The title moves down to the selected toggle's line so it stays beside it, and
                // the row's padding reverts to fit this title's own width.
                child1.localPosition = new Vector3(child1.localPosition.x, ptf.localPosition.y, child1.localPosition.z);
                FlowLayoutGroup flowLayoutGroup2 = child1.parent.GetComponent<FlowLayoutGroup>();
                flowLayoutGroup2.padding.left = (int)(child1.GetComponent<Text>().preferredWidth + child1.localPosition.x + flowLayoutGroup2.SpacingX / 2);
            }
            
        }
        #endregion
    }
}
