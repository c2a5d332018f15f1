using PriviZo.Statistic;
using EltaTix;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using SylaTec;
using MultiLanguage;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using ND3DPPTCommon.Extension;
using UnityEngine.UI;

namespace EltaTix
{
    public class SearchWidget : MonoBehaviour
    {
        public enum SearchSource
        {
            NDR_LINE,
            AUTO_BACKUP,
            NDR_THREEMODEL,
            RECENTLY_FILE
        }

        public Action<string, bool> onSearch;
        public Action onClear;

        [TransformBind("SearchArea/Dropdown", typeof(Dropdown))]
        private Dropdown _dropdown;
        [TransformBind("SearchArea/InputField", typeof(InputField))]
        public InputField _inputField;
        [TransformBind("SearchBtn", typeof(Button))]
        private Button _searchBtn;
        [TransformBind("SearchBtn/Text", typeof(Text))]
        private Text _searchBtnText;
        [TransformBind("SearchArea/InputField/Placeholder", typeof(Text))]
        private Text _searchPlaceholder;
        [TransformBind("SearchArea/InputField/ClearBtn", typeof(Button))]
        private Button _clearBtn;
        [TransformBind("SearchArea/InputField/wordpanel", typeof(RectTransform))]
        private RectTransform _wordPanel;
        [TransformBind("SearchArea/InputField/wordpanel/txt1", typeof(RectTransform))]
        private RectTransform _wordTxt1;
        [TransformBind("SearchArea/InputField/wordpanel/txt2", typeof(RectTransform))]
        private RectTransform _wordTxt2;
        [TransformBind("SearchArea/InputField/wordpanel/txt3", typeof(RectTransform))]
        private RectTransform _wordTxt3;
        [TransformBind("SearchArea/InputField/wordpanel/txt4", typeof(RectTransform))]
        private RectTransform _wordTxt4;
        [TransformBind("SearchArea/InputField/wordpanel/txt5", typeof(RectTransform))]
        private RectTransform _wordTxt5;

        List<WordAssociateNode> associateNode;
        string _searchMes; // 联想搜索结果 记录回填
        int _searchAssoicateHasCode; // 联想搜索对应的搜索条件
        private SearchWidget.SearchSource _searchSource;
        private string _searchKey;

        void Awake()
        {
            this.AutoSetField(transform);
            associateNode = new List<WordAssociateNode>();
            associateNode.Add(new WordAssociateNode(_wordTxt1, OnAssoicatePointerDown));
            associateNode.Add(new WordAssociateNode(_wordTxt2, OnAssoicatePointerDown));
            associateNode.Add(new WordAssociateNode(_wordTxt3, OnAssoicatePointerDown));
            associateNode.Add(new WordAssociateNode(_wordTxt4, OnAssoicatePointerDown));
            associateNode.Add(new WordAssociateNode(_wordTxt5, OnAssoicatePointerDown));
            CloseSearchPanel();

            _searchBtn.onClick.AddListener(OnSearchBtnClick);
            _inputField.onValueChanged.AddListener(OnInputValueChanged);
            _inputField.OnSubmitAsObservable().Subscribe(_ => OnSearchBtnClick());
            _clearBtn.onClick.AddListener(OnClearBtnClick);

            _inputField.onEndEdit.AddListener(x =>
            {
                if (!string.IsNullOrEmpty(_inputField.text))
                {
                    _endEdit = true;
                    CloseSearchPanelWithTime();
                }
                else
                {
                    CloseSearchPanelWithTime();
                }
            });
            SetLanguage();
            MultiLanguageManager.Instance.OnLanguageChanged += Instance_OnLanguageChanged;
            _searchSource = SearchWidget.SearchSource.NDR_LINE;
            _searchKey = string.Empty;

            // 强制设置一次联想搜索界面高度,修正高度计算问题
            if (_wordPanel != null)
            {
                _wordPanel.anchoredPosition = new Vector2(_wordPanel.anchoredPosition.x, _wordPanel.anchoredPosition.y + 0.5f);
            }
        }

        private void OnInputValueChanged(string wordKey)
        {
            _clearBtn?.gameObject.SetActive(!string.IsNullOrEmpty(wordKey));
            if (!string.IsNullOrEmpty(wordKey)
                && _searchMes != wordKey
                && _inputField.isFocused)
            {
                // 红魔3501001 - 线上 - 资源中心 -【NDR搜索框】【必现】（PM:60062）
                // 当搜索框有文本时，点击回车产生搜索，RT产生后，会继续刷新
                _endEdit = true;
                if (_searchSource == SearchWidget.SearchSource.NDR_LINE)
                {
                    _searchAssoicateHasCode = ResourcesCenterDataMgr.Instance.OnSearchAssoicate(wordKey, OnSearchAssoicateCallBack, 5);
                }
                else if (_searchSource == SearchWidget.SearchSource.AUTO_BACKUP)
                {
#if NDD_PERFECT_TEACHER
#else
                    SqliteManager.SearchKey(wordKey, OnSearchAssoicateCallBack, 5);
#endif
                }
                else if (_searchSource == SearchWidget.SearchSource.NDR_THREEMODEL)
                {
                    // 暂时不联想搜索
                }
            }
            else
            {
                if (string.IsNullOrEmpty(wordKey))
                {
                    CloseSearchPanel();
                }
            }
        }

        public void SetSearchSource(SearchWidget.SearchSource searchSource)
        {
            this._searchSource = searchSource;
        }

        private void Instance_OnLanguageChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        private void SetLanguage()
        {
            if (_searchBtnText)
            {
                _searchBtnText.text = MultiLanguageDef.Ndr_Search;
            }

            if (_searchPlaceholder)
            {
                _searchPlaceholder.text = MultiLanguageDef.Transition_EnterSearchKeyword;
            }
        }

        /// <summary>
        /// 维护红魔：3501001被搜索的内容再次回车不匹配直接的内容，下次点搜索按钮重新搜索
        /// </summary>
        private void CloseSearchPanelWithTime()
        {
            Observable.Timer(TimeSpan.FromSeconds(0.1f)).Subscribe(_ =>
            {
                _endEdit = false;
                CloseSearchPanel();
            });
        }

        private bool _endEdit = false;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                _endEdit = false;
                CloseSearchPanel();
                var keyword = _inputField.text;
                if (this._searchKey != keyword)
                {
                    this._searchKey = keyword;
                    onSearch?.Invoke(keyword, true);
                }
            }
        }

        void OnSearchBtnClick()
        {
            CloseSearchPanel();
            var keyword = _inputField.text;
            if (this._searchKey != keyword)
            {
                this._searchKey = keyword;
                onSearch?.Invoke(keyword, true);
            }

            _inputField.ActivateInputField();
        }

        public void OnClearBtnClick()
        {
            CloseSearchPanel();
            _searchMes = string.Empty;
            _inputField.text = string.Empty;
            var keyword = _inputField.text;
            if (this._searchKey != keyword)
            {
                this._searchKey = keyword;
                onSearch?.Invoke(keyword, true);
            }

            StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.statisticData[StatisticEventType.ShowMoreViewFunction_Search_Clear]);
        }

        #region Private Functions
        /// <summary>
        /// NDR搜索框上下滚动的联想词汇自动补全
        /// OnSearchAssoicateCallBack
        /// </summary>
        private void OnSearchAssoicateCallBack(int hashCode, string searchWord, string[] words)
        {
            if (_searchSource != SearchWidget.SearchSource.AUTO_BACKUP)
            {
                //联想搜索模式
                if (this._searchAssoicateHasCode != hashCode)
                {
                    //联想不是点击补全输入框中的词汇
                    return;
                }
            }

            var isAssoicateResultNull = words.Length >= 1;
            if (!isAssoicateResultNull)
            {
                CloseSearchPanel();
                return;
            }

            var input = _inputField.GetComponent<RectTransform>();
            var canvas = GameObject.Find("Canvas").transform;
            _wordPanel.SetParent(canvas);
            _wordPanel.transform.SetAsLastSibling();
            _wordPanel.gameObject.SetActive(true);
            for (var i = 0; i < associateNode.Count; i++)
            {
                if (i < words.Length)
                {
                    string word = GetKeyWordHighlight(words[i], searchWord, associateNode[i].nameText);
                    associateNode[i].nameText.text = word;

                    // bug-27600 对不需要非断空格的节点添加
                    var nbspCmp = associateNode[i].nameText.gameObject.GetComponent<NonBreakingSpaceTextComponent>();
                    if (nbspCmp == null)
                    {
                        associateNode[i].nameText.gameObject.AddComponent<NonBreakingSpaceTextComponent>();
                    }

                    var nameTextRect = associateNode[i].nameText.gameObject.GetComponent<RectTransform>();
                    nameTextRect.sizeDelta = new Vector2(input.sizeDelta.x + 8, 30);

                    associateNode[i].mes = words[i];
                    associateNode[i].root.gameObject.SetActive(true);
                }
                else
                {
                    associateNode[i].root.gameObject.SetActive(false);
                }
            }
        }

        private void CloseSearchPanel()
        {
            foreach (var node in associateNode)
            {
                node.HideSelect();
            }
            _wordPanel.gameObject.SetActive(false);
            _wordPanel.SetParent(_inputField.transform);
        }

        string GetKeyWordHighlight(string word, string keyword, Text searchText)
        {
            string showWord = SelfAdaptionText(searchText, word);
            int charIndex = showWord.IndexOf(keyword, StringComparison.Ordinal);
            if (charIndex == -1)
            {
                return showWord;
            }

            string beforeKeyword = showWord.Substring(0, charIndex);
            string highlight = keyword;
            string afterKeyword = showWord.Substring(charIndex + keyword.Length);
            return string.Format("{0}<color=#27ace6>{1}</color>{2}", beforeKeyword, highlight, afterKeyword);
        }

        void OnAssoicatePointerDown(string mes)
        {
            CloseSearchPanel();

            _searchMes = mes;
            _inputField.text = mes;
            _endEdit = false;

            var query = _inputField.text;
            if (this._searchKey != query)
            {
                this._searchKey = query;
                onSearch?.Invoke(mes, true);
            }
        }
        #endregion

        void OnDestroy()
        {
            CloseSearchPanel();
        }

        private void OnDisable()
        {
            CloseSearchPanel();
        }

        /// <summary>
        /// 有没有下拉菜单
        /// </summary>
        /// <param name="isVisable">有没有下拉菜单</param>
        public void ShowIcon(bool isVisable)
        {
            _dropdown?.gameObject.SetActive(isVisable);
            if (!isVisable && _wordPanel != null)
            {
                _wordPanel.sizeDelta = new Vector2(_wordPanel.sizeDelta.x - 2, _wordPanel.sizeDelta.y);
                _wordPanel.anchoredPosition = new Vector2(_wordPanel.anchoredPosition.x + 2, _wordPanel.anchoredPosition.y);
            }
        }

        string SelfAdaptionText(Text searchText, string word)
        {
            if (searchText != null && _wordPanel != null)
            {
                string showWord = word;
                float searchWidth = _wordPanel.rect.width;

                TextGenerationSettings generationSettings = searchText.GetGenerationSettings(Vector2.zero);
                TextGenerator generator = new TextGenerator();
                float wordWidth = generator.GetPreferredWidth(showWord, generationSettings);
                if (searchWidth < wordWidth * 0.6)
                {
                    string loopShowWord = string.Empty;
                    for (int i = 0; i < showWord.Length; i++)
                    {
                        loopShowWord += word[i];
                        var loopShowWordWidth = generator.GetPreferredWidth(loopShowWord, generationSettings);
                        if (searchWidth < loopShowWordWidth * 0.6)
                        {
                            showWord = loopShowWord.Substring(0, loopShowWord.Length - 3) + "...";
                            break;
                        }
                    }
                    return showWord;
                }
            }

            return word;
        }

        class WordAssociateNode
        {
            public Transform root;
            public Text nameText;
            public RectTransform bg;
            public string mes;

            public WordAssociateNode(Transform root, Action<string> pointDown)
            {
                this.root = root;
                nameText = root.Find("text").GetComponent<Text>();
                bg = root.Find("bg").GetComponent<RectTransform>();
                HideSelect();

                UIEventListen.Get(this.root.gameObject).onEnter = (PointerEventData data) =>
                {
                    bg.gameObject.SetActive(true);
                };
                UIEventListen.Get(this.root.gameObject).onExit = (PointerEventData data) =>
                {
                    HideSelect();
                };
                UIEventListen.Get(this.root.gameObject).onDown = (PointerEventData data) =>
                {
                    pointDown?.Invoke(mes);
                };
            }

            public void HideSelect()
            {
                bg.gameObject.SetActive(false);
            }
        }
    }
}
