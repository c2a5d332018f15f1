/*
 * Fills one group panel of transition effects. Init finds the child panels, hides the item
 * template and resolves the transition manager, so it must run before SetData or
 * LoadDefaultTransition. Those two methods clone the template once per entry, and SetData also
 * fits the panel height to the row count. Both then pass the data to ShowTransitionItem, which
 * marks the applied effect and the highlight. Clicking an item stores its data as the selection,
 * refreshes the highlight and passes this panel to OnSelectedAction.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;
using System.Collections.Generic;
using Autofac;

namespace EltaTix
{
    public class TransitionListItem : MonoBehaviour
    {
        public TransitionGroup _group = null;
        private Text txtTitle;
        private TransitionData _selectItemData = null;
        private CustomTransitionManager customTransitionManager;
        private RectTransform _dataRt;
        private RectTransform _bodyRt;
        private GameObject _itemPrefab;
        private ScrollRect _scrollRect;
        List<TransitionItem> transitionItems = new List<TransitionItem>();

        public void Init()
        {
            txtTitle = transform.Find("TopPanel/Text").GetComponent<Text>();
            _dataRt = transform.Find("BodyPanel/Scroll View/Viewport/Content").GetComponent<RectTransform>();
            _bodyRt = transform.Find("BodyPanel").GetComponent<RectTransform>();
            _itemPrefab = transform.Find("BodyPanel/Scroll View/Viewport/Content/ItemPrefab").gameObject;
            _scrollRect = transform.Find("BodyPanel/Scroll View").GetComponent<ScrollRect>();
            _scrollRect?.onValueChanged.AddListener(OnScrollValueChanged);
            customTransitionManager = DependencyInjection.Container.Resolve<CustomTransitionManager>();
            // The template stays hidden so it never shows as an item; each clone is activated
            // explicitly.
            _itemPrefab.SetActive(false);
        }

        private void OnScrollValueChanged(Vector2 arg0)
        {
        }

        public void SetData(TransitionGroup group, TransitionData selectItemData)
        {
            this._group = group;
            this._selectItemData = selectItemData;
            // The group's language key serves both for the title text and as the tag that picks
            // the group's transitions.
            txtTitle.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(group.GroupLanguageKey);
            string tagType = Convert.ToString(group.GroupType);
            InitTransitionList(group.GroupLanguageKey);
        }

        public float GetItemHeight()
        {
            LayoutElement contentSize = transform.GetComponent<LayoutElement>();
            return contentSize.preferredHeight;
        }

        private void InitTransitionList(string GroupLanguageKey)
        {
            transitionItems.Clear();
            // Only transitions whose Tags contain the group key are shown. The list is cleared,
            // but objects instantiated earlier stay under the content.
            List<TransitionData> showTransitionData = customTransitionManager.CurrTransitionDatas.Where(x=> x.Tags.Contains(GroupLanguageKey)).ToList();
            RefleshGridHeight(showTransitionData.Count);
            for (int i = 0; i < showTransitionData.Count; i++)
            {
                GameObject soundObj = Instantiate(_itemPrefab);
                soundObj.transform.SetParent(_dataRt.transform, false);
                soundObj.SetActive(true);
                TransitionItem item = soundObj.AddComponent<TransitionItem>();
                item.SetData(showTransitionData[i]);
                item.onSelect.AddListener(OnSelectTransitionItem);
                transitionItems.Add(item);
            }
            ShowTransitionItem(showTransitionData);
        }

        public void LoadDefaultTransition()
        {
            var defaultItemData = customTransitionManager.GetDefaultEffect();
            if(defaultItemData == null)
            {
                return;
            }
            // The default entry belongs to no group, so _group is cleared.
            _group = null;
            txtTitle.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID(defaultItemData.ThemeText);
            List<TransitionData> showTransitionData = new List<TransitionData>();
            showTransitionData.Add(defaultItemData);
            // The new item is appended to transitionItems. ShowTransitionItem then writes the
            // default data into the first entry and hides any entries after it.
            GameObject soundObj = Instantiate(_itemPrefab);
            soundObj.transform.SetParent(_dataRt.transform, false);
            soundObj.SetActive(true);
            TransitionItem item = soundObj.AddComponent<TransitionItem>();
            item.SetData(defaultItemData);
            item.onSelect.AddListener(OnSelectTransitionItem);
            transitionItems.Add(item);
            ShowTransitionItem(showTransitionData);
        }

        public void RefleshGridHeight(int num)
        {
            GridLayoutGroup gridLayoutGroup = _dataRt.GetComponent<GridLayoutGroup>();
            float column = gridLayoutGroup.constraintCount;
            // If there are no more items than the grid's constraint count, the current height is
            // kept.
            if (num <= column)
            {
                return;
            }
            // Integer division by 6 gives the extra rows; e.g. 14 items add 2 rows of cell height
            // plus spacing.
            float rowNum = num / 6;
            float itemHeight = rowNum * (gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y);

            RectTransform r = this.transform as RectTransform;
            LayoutElement contentSize = transform.GetComponent<LayoutElement>();
            // The extra height is added to the current heights, so each call grows the panel
            // further.
            contentSize.preferredHeight = r.rect.height + itemHeight;
            _bodyRt.sizeDelta = new Vector2(_bodyRt.sizeDelta.x, _bodyRt.rect.height + itemHeight);
            contentSize.preferredWidth = _bodyRt.sizeDelta.x;
        }

        private IEnumerator ScrollToShowSelectFX()
        {
            yield return 0;
        }

        /// <summary>
        /// Expects at least as many items as data entries. Each item gets its data again and is
        /// told the currently applied effect ID, and surplus items are hidden.
        /// </summary>
        private void ShowTransitionItem(List<TransitionData> showTransitionData)
        {
            int currentEffectID = DependencyInjection.Container.Resolve<SwitchEffectManager>().GetCurrentEffectID();
            for (int i = 0; i < showTransitionData.Count; i++)
            {
                transitionItems[i].gameObject.SetActive(true);
                transitionItems[i].SetData(showTransitionData[i]);
                transitionItems[i].SetAlreadyApplyOne(currentEffectID);
            }
            for (int i = showTransitionData.Count; i < transitionItems.Count; i++)
            {
                transitionItems[i].gameObject.SetActive(false);
            }
            RefreshHighlightItem();
            // The coroutine is started by name, so the method must keep this name.
            StartCoroutine("ScrollToShowSelectFX");
        }

        private void RefreshHighlightItem()
        {
            for (int i = 0; i < transitionItems.Count; i++)
            {
                if (transitionItems[i].gameObject.activeSelf)
                {
                    // An item is highlighted and its text marked only when a selection exists and
                    // equals the item's data under ==.
                    transitionItems[i].Highhight(_selectItemData != null && transitionItems[i].Data == _selectItemData);
                    transitionItems[i].HightText(_selectItemData != null && transitionItems[i].Data == _selectItemData);
                }
            }
        }

        /// <summary>
        /// Clears only the highlight, leaving the text marking that RefreshHighlightItem set.
        /// </summary>
        public void HideHighlightItem()
        {
            for (int i = 0; i < transitionItems.Count; i++)
            {
                if (transitionItems[i].gameObject.activeSelf)
                {
                    transitionItems[i].Highhight(false);
                }
            }
        }

        /// <summary>
        /// Destroys every child of the content, the hidden template included, and empties the list.
        /// </summary>
        private void ClearTransitionItems()
        {
            for (int i = _dataRt.childCount - 1; i >= 0; i--)
            {
                GameObject.Destroy(_dataRt.GetChild(i).gameObject);
            }
            transitionItems.Clear();
        }

        public Action<TransitionListItem> OnSelectedAction;
        private void OnSelectTransitionItem(TransitionData data)
        {
            _selectItemData = data;
            RefreshHighlightItem();
            OnSelectedAction?.Invoke(this);
        }

        public TransitionData SelectedItemData()
        {
            return _selectItemData;
        }

        /// <summary>
        /// Unlike a click, setting the selection here does not invoke OnSelectedAction.
        /// </summary>
        public void SetSelectedItemData(TransitionData selectTransitionData)
        {
            _selectItemData = selectTransitionData;
            RefreshHighlightItem();
        }
    }
}
