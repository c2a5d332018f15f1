/*
 * Shows a modal panel of word-art styles, one item per entry in WordArtConfig.wordArtConfigs, and
 * reports the user's actions to listeners through onWordArtChange as a State plus the style info.
 * An item's preview event raises Preview, its cancel-preview event raises Cancel, and its click
 * raises Set and closes the panel. The clear button raises Clear with null info. OnEnter builds
 * the items, registers the modal with ModalProxy, and shows the clear button only when the target
 * text already carries a word-art style. _isPreview records whether a preview is still applied, so
 * OnExit can raise a Cancel to undo it before unregistering.
 */
using PriviZo.FlyingText3D;
using PriviZo.FlyingText3D.ItemText;
using System;
using System.Collections.Generic;
using Autofac;
using SylaTec;
using PriviZo.DataProvider.BaseData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace EltaTix
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgwordart.ab")]
    public class DlgWordArt : DlgModelBase, IModal
    {
        private RectTransform _rootRT;
        private GameObject _itemPrefab;
        /// <summary>
        /// True from a Preview until the next Set or Cancel. OnExit reads it to decide whether a
        /// Cancel still has to be raised.
        /// </summary>
        private bool _isPreview = false;

        private List<WordArtItem> _wordArtItems = new List<WordArtItem>();

        private Button _btnClear;
        private Text _textBtnClear;

        public WordArtEvent onWordArtChange
        {
            get => _onWordArtChange;
            set => _onWordArtChange = value;
        }

        /// <summary>
        /// Backing field for onWordArtChange. Assigning through the setter replaces the event, and
        /// listeners added to the old instance are not carried over.
        /// </summary>
        private WordArtEvent _onWordArtChange = new WordArtEvent();

        /// <summary>
        /// Carries the new state and the style info. The info is null for Clear and for the Cancel
        /// that OnExit raises.
        /// </summary>
        public class WordArtEvent : UnityEvent<State, WordArtJsonInfo>
        {
        }

        public enum State
        {
            Preview,
            Set,
            Cancel,
            CancelAndClosePanel,
            Clear,
        }

        protected override void OnEnter()
        {
            base.OnEnter();
            IsAutoClose = true;
            // Reset on each entry, so OnExit only cancels previews made during this showing.
            _isPreview = false;
            _rootRT = transform.FindDeepChildComponent<RectTransform>("Container");
            _itemPrefab = _rootRT.Find("Group/WordArtPrefab").gameObject;
            // Must run after _itemPrefab is found, because CreateItems clones it.
            CreateItems();
            RegisterModal();

            _btnClear = transform.Find("Container/BtnClear").GetComponent<Button>();
            _btnClear?.onClick.AddListener(OnBtnClearClick);
            _textBtnClear = _btnClear.transform.Find("Text").GetComponent<Text>();
            // Attaches a helper that localizes the clear button's label by the language key, with
            // the given string set as its Simplified Chinese content.
            var helper = _textBtnClear.transform.AddComponent<MultiLanguageHelper>();
            helper.SimplifiedChineseContent = "清除艺术字样式";
            helper.UpdateLanguageKey("Clear_WordArt_Style");
            // Runs after the button is looked up, because it sets the button's visibility.
            IsNeedShowClear();
        }

        /// <summary>
        /// Picks a character range and then shows the button if any character in it has a word-art
        /// type other than None. When the text input has focus, the range is its current selection
        /// from anchor to focus. Otherwise it is the whole text of a selected ItemText. With no
        /// focus and no selected text item, paragraphInfo stays null and the button is hidden.
        /// </summary>
        private void IsNeedShowClear()
        {
            var isNeed = false;
            List<Paragraph> paragraphInfo = null;
            int start = 0, end = 0;
            if (Text3DInputUtility.Instance.isFocus)
            {
                paragraphInfo = Text3DInputUtility.Instance.input.ParagraphInfo;
                start = Text3DInputUtility.Instance.input.selectionAnchorPosition;
                end = Text3DInputUtility.Instance.input.selectionFocusPosition;
            }
            else
            {
                var selections = DependencyInjection.Container.Resolve<ItemSelection>().GetSelectedItems();
                if (selections != null)
                {
                    // The loop never breaks, so with several text items selected, the last one in
                    // the list sets the range.
                    for (int i = 0; i < selections.Count; i++)
                    {
                        if (selections[i] is ItemText)
                        {
                            var selectItemText = selections[i] as ItemText;
                            if (selectItemText != null)
                            {
                                paragraphInfo = selectItemText.ParagraphInfo;
                                start = 0;
                                end = selectItemText.Text.Length;
                            }
                        }
                    }
                }
            }

            if (paragraphInfo != null)
            {
                var charInfos = ParagraphHelper.GetRangeCharInfos(paragraphInfo, start, end);
                for (int i = 0; i < charInfos.Count; i++)
                {
                    if (charInfos[i].richInfo.wordArtType != WordArtType.None)
                    {
                        isNeed = true;
                        break;
                    }
                }
            }

            _btnClear.gameObject.SetActive(isNeed);
        }

        /// <summary>
        /// The button is hidden at once, without re-running IsNeedShowClear.
        /// </summary>
        private void OnBtnClearClick()
        {
            onWordArtChange.Invoke(State.Clear, null);
            _btnClear.gameObject.SetActive(false);
        }

        /// <summary>
        /// A preview still set here means the panel closed without a Set. The Cancel with null info
        /// lets listeners revert the preview.
        /// </summary>
        protected override void OnExit()
        {
            base.OnExit();
            if (_isPreview)
            {
                onWordArtChange.Invoke(State.Cancel, null);
                _isPreview = false;
            }

            UnregisterModal();
        }

        /// <summary>
        /// Moves the container and highlights only the items whose type equals selectType. It
        /// relies on _rootRT and the items that OnEnter creates.
        /// </summary>
        public void SetWordArtPanel(Vector2 anchorPosition, WordArtType selectType)
        {
            _rootRT.anchoredPosition = anchorPosition;
            for (int i = 0; i < _wordArtItems.Count; i++)
            {
                _wordArtItems[i].HighLightItem(selectType == _wordArtItems[i].wordArtType);
            }
        }

        /// <summary>
        /// The prefab itself is hidden and serves only as a template. Each clone goes under the
        /// prefab's parent. Removing each handler before adding it keeps one registration per item.
        /// </summary>
        private void CreateItems()
        {
            _itemPrefab.gameObject.SetActive(false);
            var configs = WordArtConfig.wordArtConfigs;
            for (int i = 0; i < configs.Count; i++)
            {
                var item = UnityEngine.Object.Instantiate(_itemPrefab);
                item.transform.SetParent(_itemPrefab.transform.parent, false);
                item.SetActive(true);
                var wordArtItem = item.AddComponent<WordArtItem>();
                wordArtItem.SetItem(configs[i]);
                wordArtItem.onClick.RemoveListener(OnClickWordArt);
                wordArtItem.onClick.AddListener(OnClickWordArt);
                wordArtItem.onPreview.RemoveListener(OnPreviewWordArt);
                wordArtItem.onPreview.AddListener(OnPreviewWordArt);
                wordArtItem.onCancelPreview.RemoveListener(OnCancelPreviewWordArt);
                wordArtItem.onCancelPreview.AddListener(OnCancelPreviewWordArt);
                _wordArtItems.Add(wordArtItem);
            }
        }

        private void OnClickWordArt(WordArtJsonInfo wordArtInfo)
        {
            // Cleared before closing, so OnExit does not follow this Set with a Cancel.
            _isPreview = false;
            onWordArtChange.Invoke(State.Set, wordArtInfo);
            UIManager.Instance.Close(this);
        }

        private void OnPreviewWordArt(WordArtJsonInfo wordArtInfo)
        {
            _isPreview = true;
            onWordArtChange.Invoke(State.Preview, wordArtInfo);
        }

        private void OnCancelPreviewWordArt(WordArtJsonInfo wordArtInfo)
        {
            _isPreview = false;
            onWordArtChange.Invoke(State.Cancel, wordArtInfo);
        }

        /// <summary>
        /// Called from OnEnter and paired with UnregisterModal in OnExit.
        /// </summary>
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
