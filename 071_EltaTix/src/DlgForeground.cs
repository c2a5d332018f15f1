/*
 * Runs a modal window for browsing, searching and applying foreground decorations to the current
 * page. OnEnter finds its child widgets by hierarchy path, loads the item prefab from an asset
 * bundle once, builds the category buttons and asks ForegroundControl for the list. The control
 * answers through callbacks: CreateItems and OnRecentlyUsedCallback fill the main list,
 * SearchResultList fills the search dropdown, and CreateRecommentItems fills the recommend panel.
 * Filter state lives in _currFirstCategory, _currSecondCategory and _currSearch, and which
 * category button has its Image enabled also acts as the mode flag. Each created item subscribes
 * to onChangeCurrForeground, so a single broadcast updates the current-foreground mark on all of
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Autofac;
using UnityEngine.EventSystems;
using DG.Tweening;
using GalroRo;
using ND3DPPTCommon;
using SylaTec;
using PriviZo.Statistic;
using PriviZo.PPTFile;
using PriviZo.UIFitter;

namespace EltaTix
{
    /// <summary>
    /// The item prefab in OnEnter is loaded from this same bundle path, with the resolution
    /// directory suffix added to it.
    /// </summary>
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgforeground.ab")]
	public class DlgForeground : DlgFocusable, IModal
	{
		public DlgForeground()
		{
		}

		/// <summary>
		/// Runs the whole setup on each entry. Several lookups are dereferenced without ?., so the
		/// scroll view, BtnAll, the search input, BtnClear, BtnSearch and the dropdown children
		/// must exist in the prefab at these paths.
		/// </summary>
		protected override void OnEnter()
		{
			// Every data request, recent-search operation and apply action in this window goes
			// through this resolved control.
			_foregroundControl = DependencyInjection.Container.Resolve<ForegroundControl>();

            Transform root = this.transform.Find("BGBottom");
			root.AddComponent<UIMiddleCenterAdapter>();

			Transform BGTop = this.transform.Find("BGBottom/BGTop");
			Transform CategoryPanel = this.transform.Find("BGBottom/CategoryPanel");
			Transform MainPanel = this.transform.Find("BGBottom/MainPanel");

			_txtTitle = BGTop?.Find("TextTitle")?.GetComponent<Text>();
			Button colseButton = BGTop?.Find("BtnClose")?.GetComponent<Button>();
			colseButton?.onClick.AddListener(OnClose);

			_recommendPanel = MainPanel?.Find("Scroll View/RecommendPanel")?.gameObject;
			// The scrollbar and the content both come from the same ScrollRect, so
			// OnScrollBarChanged can snap the content position whenever the bar moves.
			_scrollBar = MainPanel?.Find("Scroll View")?.GetComponent<ScrollRect>().verticalScrollbar;
			_contentView = MainPanel?.Find("Scroll View")?.GetComponent<ScrollRect>().content;
            _scrollBar.onValueChanged.AddListener(OnScrollBarChanged);
			_recommendPanelContent = _recommendPanel?.transform.Find("Content")?.gameObject;
			_recommendPanelText = _recommendPanel?.transform.Find("TextNoContent")?.GetComponent<Text>();

			_btnShowAll = CategoryPanel?.Find("CategoryLayout/BtnAll")?.GetComponent<Button>();
			_btnShowAll?.onClick.AddListener(OnBtnShowAllClick);
			// The window opens in All mode, so BtnAll starts with its Image shown and the
			// highlight colour (type 1) applied.
			_btnShowAll.GetComponent<Image>().enabled = true;
			SetCategoryBtnTransition(_btnShowAll, 1);

			_btnShowRecentlyUsed = CategoryPanel?.Find("CategoryLayout/BtnRecentlyUsed")?.GetComponent<Button>();
			_btnShowRecentlyUsed?.onClick.AddListener(OnBtnShowRecentlyUsedClick);
			_btnCategoryPrefab = CategoryPanel?.Find("CategoryLayout/BtnCategory")?.gameObject;

			_txtCurrCategory = MainPanel?.Find("TextCurrCategory")?.GetComponent<Text>();
			// The format takes the first-level part and then the second-level part; here the first
			// part is the All label and the second is empty.
			_txtCurrCategory.text = string.Format(MultiLanguageDef.Foreground_Category_Curr, MultiLanguageDef.Foreground_Category_All, string.Empty);

			Button clearForegrundButton = MainPanel?.Find("BtnClearForeground")?.GetComponent<Button>();
			// After the page's foreground is cleared, SetCurrForeground re-broadcasts what the
			// page now holds, which is null if nothing is left, to every subscribed item.
			clearForegrundButton?.onClick.AddListener(() => {
				_foregroundControl.ClearCurrentPage();
				SetCurrForeground();
				StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_ClearForegound));
			});

			_searchPanel = MainPanel?.Find("Search");
			_inputSearch = _searchPanel?.Find("InputFieldSearch")?.GetComponent<ForegroundInputField>();
			_inputSearch?.onValueChanged.AddListener(OnSearchValueChange);
			// onSelect is a plain C# event rather than a UnityEvent, which is why it uses +=
			// instead of AddListener.
			_inputSearch.onSelect += OnSelectSearchInputField;
			_inputSearch.onEndEdit.AddListener(OnEndEdit);
			_btnClear = _searchPanel?.Find("BtnClear")?.GetComponent<Button>();
			_btnClear.onClick.AddListener(OnBtnClearClick);
			var searchButton = MainPanel?.Find("BtnSearch").GetComponent<Button>();
			searchButton?.onClick.AddListener(OnBtnSearchClick);

			_itemContent = MainPanel?.Find("Scroll View/Viewport/Content");

			// _itemPrefab is an instance field, so the bundle load happens only on the first entry
			// and later entries reuse the loaded prefab.
			if (_itemPrefab == null)
			{
                string AddDirExtension = ScreenResolutionHelper.AddDirExtension;
                string ManifestPath = ScreenResolutionHelper.ManifestPath;

                string path = System.IO.Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/3DPPTEditor/dlgforeground.ab");

                if (!string.IsNullOrEmpty(AddDirExtension))
                {
                    // The suffix is appended to the directory, not to the file. For example, the
                    // suffix "_hd" turns .../3DPPTEditor/dlgforeground.ab into
                    // .../3DPPTEditor_hd/dlgforeground.ab.
                    path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path) + AddDirExtension, System.IO.Path.GetFileName(path));
                }
                // When ManifestPath is empty, an empty manifest argument is passed instead of a
                // combined path.
                _itemPrefab = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<GameObject>(
                    path,
                    "UIForegroundItem.prefab",
                    false,
                    string.IsNullOrEmpty(ManifestPath) ? string.Empty : System.IO.Path.Combine(Application.streamingAssetsPath, ManifestPath));
            }

            _searchDropdownPanel = _searchPanel?.Find("SearchDropdownPanel").gameObject;
			_searchRecently = _searchDropdownPanel?.transform?.Find("RecentlySearch").gameObject;
			_btnClearSearch = _searchRecently?.transform?.Find("BtnClearSearch").GetComponent<Button>();
			_btnClearSearch?.onClick.AddListener(ClearRecentlySearch);
			// The dropdown stays hidden until the search field is selected or edited.
			_searchDropdownPanel?.SetActive(false);

			_textNoneResult = _searchDropdownPanel?.transform?.Find("TextNoneResult")?.GetComponent<Text>();
			_textRelatedRes = _searchDropdownPanel?.transform?.Find("BtnRelatedRes")?.GetComponent<Text>();
            Button search = _searchDropdownPanel?.transform?.Find("BtnRelatedRes")?.GetComponent<Button>();
            search?.onClick.AddListener(() => {
			    OnSearch();
			    _searchDropdownPanel.SetActive(false);
            });
			// This hidden template is cloned into a pool of up to five entries by
			// CreateSearchDropdownItems.
			_searchItemPfb = _searchDropdownPanel?.transform?.Find("SearchItem").gameObject;

			// The order matters. The category buttons are built first, then any old items are
			// removed, and only then is the list requested with no category or text, so
			// CreateItems starts from an empty _itemList.
			CreateCategorys();
			ClearItems();
			_foregroundControl?.SearchForegroundDatas(CreateItems);

			//设置层级
			RegisterModal();

            _btnMoreClearForeground = MainPanel?.Find("DropdownClearForeground")?.GetComponent<Button>();
            _btnMoreClearForeground.onClick.AddListener(OnBtnMoreClearForeground);

			// Removing before adding leaves exactly one subscription per handler, even if OnEnter
			// runs again without a matching OnExit.
			RemoveDelegate();
			AddDelegate();

			root.AddComponent<FormBounce>();
			root.AddComponent<CanvasGroup>();
			root.AddComponent<UIMiddleCenterAdapter>();
			// The group registered here is removed again in OnExit.
			_fitterGroup = root.AddComponent<UIFitterGroup>();
			UIFitterGroupManager.Instance.AddGroup(_fitterGroup);
		}

		/// <summary>
		/// Refreshes the current-foreground mark every time the window becomes active, because the
		/// page may have changed while it was hidden.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			SetCurrForeground();
		}

		/// <summary>
		/// Undoes the registrations made in OnEnter. Clearing _btnCategory means the next
		/// CreateCategorys call starts with an empty button list.
		/// </summary>
		protected override void OnExit()
		{
			base.OnExit();

			_btnCategory.Clear();
			_searchResultItems.Clear();
			_recommendItems.Clear();
			_itemList.Clear();
			_itemCategoryList.Clear();
			UIFitterGroupManager.Instance.RemoveGroup(_fitterGroup);
			UnregisterModal();
			RemoveDelegate();
		}

		/// <summary>
		/// Receives every left, middle or right mouse-down registered in AddDelegate, but only acts
		/// while the search dropdown is open.
		/// </summary>
		protected virtual void OnMouseEvent(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
		{
			if (_searchDropdownPanel.activeSelf)
			{
				AutoCloseSelf(eventinfo);
			}
		}

		/// <summary>
		/// Closes the dropdown when the click hits nothing or hits something outside the search
		/// panel. IsChildOf also returns true for _searchPanel itself, so clicks on the input
		/// field, the dropdown and its entries keep it open.
		/// </summary>
		protected virtual void AutoCloseSelf(PriviZo.InputEvent.MouseManager.ResonseInfo eventinfo)
		{
			bool isClose = false;

			if (eventinfo.objTarget == null)
			{
				isClose = true;
			}
			else
			{
				isClose = (!eventinfo.objTarget.transform.IsChildOf(_searchPanel));
			}

			if (isClose)
			{
				_searchDropdownPanel.SetActive(false);
			}
		}

		/// <summary>
		/// Entering Play mode closes the window. The delegates are removed first so that no more
		/// mouse or download callbacks reach it while it closes.
		/// </summary>
		void OnStateTransition(object sender, StateTransitionEventArgs e)
		{
			switch (e.CurState)
			{
				case SylaTec.FSMStateEnum.None:
					break;
				case SylaTec.FSMStateEnum.Play:
					RemoveDelegate();
					UIManager.Instance.Close(this);
					break;
				case SylaTec.FSMStateEnum.Edit:
					break;
			}
		}

		private void OnBtnMoreClearForeground()
        {
            DlgMoreForeground moreDlg = UIManager.Instance.Open<DlgMoreForeground>();
            // Style 1 is passed through to the other dialog unchanged; the dialog is then
            // positioned against this button's rect.
            moreDlg.SetStyle(1);
            moreDlg.SetPosByRect(_btnMoreClearForeground.GetComponent<RectTransform>());
        }

		/// <summary>
		/// Type 0 gives a white normal colour and type 1 the highlight colour. Any other value
		/// leaves normalColor as it was, though the block is still reassigned.
		/// </summary>
		void SetCategoryBtnTransition(Selectable selectable, int type)
		{
			var colours = selectable.colors;
			switch (type)
			{
				case 0:
					colours.normalColor = Color.white;
					break;
				case 1:
					colours.normalColor = new Color(0.97255f, 0.84314f, 0.44314f);
					break;
			}
			selectable.colors = colours;
		}

		/// <summary>
		/// 显示全部按钮点击事件
		/// </summary>
		void OnBtnShowAllClick()
		{
			// Marks All as the selected mode and clears the Recently Used and category highlights.
			// It then resets all three filter fields, so the request below has neither category
			// nor search text.
			_btnShowAll.GetComponent<Image>().enabled = true;
			SetCategoryBtnTransition(_btnShowAll, 1);
			_btnShowRecentlyUsed.GetComponent<Image>().enabled = false;
			SetCategoryBtnTransition(_btnShowRecentlyUsed, 0);
			for (int i = 0; i < _btnCategory.Count; i++)
			{
				_btnCategory[i].GetComponent<Image>().enabled = false;
				SetCategoryBtnTransition(_btnCategory[i], 0);
			}
			_currCategoryBtn = null;
			// Setting the text fires OnSearchValueChange with an empty string. Because the field
			// is not focused, that only hides the dropdown and the clear button.
			_inputSearch.text = string.Empty;
			_currSearch = string.Empty;
			_txtCurrCategory.text = string.Format(MultiLanguageDef.Foreground_Category_Curr, MultiLanguageDef.Foreground_Category_All, string.Empty);
			_currFirstCategory = string.Empty;
			_currSecondCategory = string.Empty;
			_recommendPanel.SetActive(false);

			ClearItems();
			_foregroundControl?.SearchForegroundDatas(CreateItems, _currFirstCategory, _currSearch);

			StatisticManager.Instance.StatisticEventMap(
                StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_SelectClass),
				new Dictionary<string, string>
            {
                { "ClassName", "全部" }
            });
		}

		/// <summary>
		/// 显示最近使用按钮点击事件
		/// </summary>
		void OnBtnShowRecentlyUsedClick()
		{
			// The Image enabled here is what OnSearch later checks to decide whether searches go
			// to the recent list or to the full catalogue.
			_btnShowRecentlyUsed.GetComponent<Image>().enabled = true;
			SetCategoryBtnTransition(_btnShowRecentlyUsed, 1);
			_btnShowAll.GetComponent<Image>().enabled = false;
			SetCategoryBtnTransition(_btnShowAll, 0);
			for (int i = 0; i < _btnCategory.Count; i++)
			{
				_btnCategory[i].GetComponent<Image>().enabled = false;
				SetCategoryBtnTransition(_btnCategory[i], 0);
			}
			_currCategoryBtn = null;
			_inputSearch.text = string.Empty;
			_currSearch = string.Empty;
			_txtCurrCategory.text = string.Format(MultiLanguageDef.Foreground_Category_Curr, MultiLanguageDef.Foreground_Category_Recently, string.Empty);
			_currFirstCategory = string.Empty;
			_currSecondCategory = string.Empty;
			_recommendPanel.SetActive(false);

			ClearItems();

			// An empty filter asks for the whole recent list. The result goes to
			// OnRecentlyUsedCallback rather than CreateItems, so every item is created fresh and
			// stamped with its last-used time.
			_foregroundControl.GetRecentForegroundDatas(OnRecentlyUsedCallback, "");

			StatisticManager.Instance.StatisticEventMap(
				StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_SelectClass),
				new Dictionary<string, string>
			{
                { "ClassName", "最近使用" }
            });
		}

		/// <summary>
		/// Appends a new item for each entry without reusing or removing existing ones, so the
		/// callers clear the list first. An empty result shows the recommend panel instead.
		/// </summary>
		private void OnRecentlyUsedCallback(Dictionary<RecentlyUsedData, ForegroundComponent.ForegroundDecoration> used)
		{
			if (used.Count > 0)
			{
				foreach (var kvp in used)
				{
					UIForegroundItem item = CreateItem(kvp.Value, _itemContent);
					if (item != null)
					{
						item.SetUsed(kvp.Key.lastUsedTime);
						_itemList.Add(item);
					}
				}
			}
			else
			{
				ShowRecommendPanel();
			}
			SetCurrForeground();
		}

		/// <summary>
		/// 创建类型按钮
		/// </summary>
		private void CreateCategorys()
		{
			// Keys are the first-level tags for the current language, and each value holds that
			// tag's second-level tags.
			Dictionary<SceneTagConfig.TagInfo, List<SceneTagConfig.TagInfo>> dict = SceneDataManager.Instance.GetTagDict(MultiLanguageDef.CurrentLanguage);
			int index = 0;
			foreach (var item in dict)
			{
				GameObject categoryName = null;
				// The first tag reuses the template button itself, and later tags clone it under
				// the same parent. Three tags therefore give the template plus two clones.
				if (index == 0)
				{	
					categoryName = _btnCategoryPrefab;
				}
				else
				{
					categoryName = GameObject.Instantiate(_btnCategoryPrefab);
                    categoryName.transform.SetParent(_btnCategoryPrefab.transform.parent, false);
				}
                index++;

                var key = item.Key;
				categoryName.SetActive(true);
				categoryName.GetComponentInChildren<Text>().text = key.Name;
                Button btn = categoryName.GetComponent<Button>();
				// The template can be reused from an earlier CreateCategorys call, so its old
				// listeners are dropped first to stop clicks from running several handlers.
				btn?.onClick.RemoveAllListeners();
                _btnCategory.Add(btn);
                btn?.onClick.AddListener(delegate
				{
					// A click only highlights this button and opens the tag popup. The list is not
					// reloaded until a second-level tag is picked through OnTagFilter, and the
					// popup exiting without a pick clears the highlight again.
					SetCategoryBtnTransition(btn, 1);
					if (_currCategoryBtn != btn)
					{
						_currCategoryBtn = btn;
					}
					_currFirstCategory = key.Name;
					OnCategoryNameValueChanged(categoryName.transform as RectTransform, item.Value);
					//打点
					StatisticManager.Instance.StatisticEventMap(
                        StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_SelectClass),
						new Dictionary<string, string>
                {
                    { "ClassName", key.Name }
                });

				});
			}
		}

		/// <summary>
		/// Called when the tag popup exits. When close is false, the category button highlighted on
		/// click is reverted, which assumes _currCategoryBtn was set before the popup opened.
		/// </summary>
		private void OnForegroundTagExit(bool close)
		{
            if (!close)
            {
                SetCategoryBtnTransition(_currCategoryBtn, 0);
                _currCategoryBtn.GetComponent<Image>().enabled = false;
                _currCategoryBtn = null;
            }     
		}

		/// <summary>
		/// 类型按钮点击事件
		/// </summary>
		/// <param name="value"></param>
		private void OnCategoryNameValueChanged(RectTransform targetRect, List<SceneTagConfig.TagInfo> value)
		{
			DlgForegroundTag foregroundTag = UIManager.Instance.Open<DlgForegroundTag>();
			// Passes the second-level tags, the tag picked last time and OnTagFilter as the pick
			// callback. The -= before += keeps a single handler if Open hands back the same popup
			// instance.
			foregroundTag.SetData(value, _currSecondCategory, OnTagFilter);
			foregroundTag.onExit -= OnForegroundTagExit;
			foregroundTag.onExit += OnForegroundTagExit;
			RectTransform rect = foregroundTag.GetComponent<RectTransform>();
			SetPosByRect(targetRect, rect);
		}
		/// <summary>
		/// GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
		/// bottom-right, so index 3 is the bottom-right corner. For example, a screen point of
		/// (300.4, 120.6) with ScaleRatio 1 becomes (307, 171).
		/// </summary>
		public void SetPosByRect(RectTransform targetRect, RectTransform rect)
		{
			targetRect.localScale = Vector3.one;
			Vector3[] targetCorners = new Vector3[4];
			targetRect.GetWorldCorners(targetCorners);
			Vector3 targetRightBottomCorner = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, targetCorners[3]);
			targetRightBottomCorner.x = Mathf.RoundToInt(targetRightBottomCorner.x) + 7;
			targetRightBottomCorner.y = Mathf.RoundToInt(targetRightBottomCorner.y) + 50 * ScreenResolutionHelper.ScaleRatio;
			rect.anchoredPosition = targetRightBottomCorner;
		}
		/// <summary>
		/// 类型筛选
		/// </summary>
		/// <param name="key"></param>
		private void OnTagFilter(string key)
		{
			// Picking the tag that is already selected does nothing, so the list is not reloaded.
			if (key != _currSecondCategory)
			{
				_btnShowAll.GetComponent<Image>().enabled = false;
				SetCategoryBtnTransition(_btnShowAll, 0);
				_btnShowRecentlyUsed.GetComponent<Image>().enabled = false;
				SetCategoryBtnTransition(_btnShowRecentlyUsed, 0);
				for (int i = 0; i < _btnCategory.Count; i++)
				{
					// Keeps the clicked category highlighted and unhighlights the others. When
					// _currCategoryBtn is null, the else branch runs for every button and
					// highlights them all.
					if (_currCategoryBtn != null && _currCategoryBtn != _btnCategory[i])
					{
						_btnCategory[i].GetComponent<Image>().enabled = false;
						SetCategoryBtnTransition(_btnCategory[i], 0);
					}
					else
					{
						_btnCategory[i].GetComponent<Image>().enabled = true;
						SetCategoryBtnTransition(_btnCategory[i], 1);
					}
				}
				_recommendPanel.SetActive(false);
				_inputSearch.text = string.Empty;
				_currSearch = string.Empty;
				_currSecondCategory = key;
				// With first tag "Nature" and key "Sky", the arguments are "Nature > " and "Sky".
				_txtCurrCategory.text = string.Format(MultiLanguageDef.Foreground_Category_Curr, _currFirstCategory + " > ", _currSecondCategory);
				ClearItems();
				// The query filters by the second-level key only, and its search text is empty
				// because it was cleared just above.
				_foregroundControl?.SearchForegroundDatas(CreateItems, key, _currSearch);
			}
		}
		/// <summary>
		/// 搜索栏选中
		/// </summary>
		private void OnSelectSearchInputField()
		{
			// Resets the dropdown. With empty text it then shows the search history; otherwise it
			// re-runs the live search for the text already present.
			_searchDropdownPanel.SetActive(false);
			_searchRecently.SetActive(false);
			_textRelatedRes.gameObject.SetActive(false);
			_textNoneResult.gameObject.SetActive(false);
			if (string.IsNullOrEmpty(_inputSearch.text))
			{
				OnShowRecentlySearch();
			}
			else
			{
				OnSearchValueChange(_inputSearch.text);
			}
		}

		/// <summary>
		/// 搜索栏取消选中
		/// </summary>
		private void OnDeselectSearchInputField()
		{
			_searchDropdownPanel.SetActive(false);
		}

		/// <summary>
		/// 清除最近搜索
		/// </summary>
		private void ClearRecentlySearch()
		{
			_foregroundControl.ClearRecentlySearch();
			ClearSearchDropdownResult();
			_searchDropdownPanel.SetActive(false);
		}

		/// <summary>
		/// 显示最近搜索
		/// </summary>
		private void OnShowRecentlySearch()
		{
			_textRelatedRes.gameObject.SetActive(false);
			// The dropdown opens only when there is at least one recent search, so an empty
			// history leaves it hidden.
			List<string> recentlySearch = _foregroundControl.GetRecentlySearch();
			if (recentlySearch.Count > 0)
			{
				_searchDropdownPanel.SetActive(true);
				_searchRecently.SetActive(true);
				CreateSearchDropdownItems(recentlySearch.ToArray());
			}
		}

		/// <summary>
		/// 搜索栏文本修改
		/// </summary>
		/// <param name="searchContent"></param>
		private void OnSearchValueChange(string searchContent)
		{
			// Runs on every text change. Non-empty text starts a live search in the current
			// second-level category, and its results fill only the dropdown, not the main list.
			_searchDropdownPanel.SetActive(false);
			_searchRecently.SetActive(false);
			_textRelatedRes.gameObject.SetActive(false);
			_textNoneResult.gameObject.SetActive(false);

			if (!string.IsNullOrEmpty(searchContent))
			{
				_btnClear.gameObject.SetActive(true);
				ClearSearchDropdownResult();
				_foregroundControl.SearchForegroundDatas(SearchResultList, _currSecondCategory, searchContent);
			}
			else
			{
				_btnClear.gameObject.SetActive(false);
				// The history appears only while the field has focus, so the handlers that clear
				// the text while it is unfocused do not pop the dropdown open.
				if (_inputSearch.isFocused)
				{
					OnShowRecentlySearch();
				}
			}
		}

		/// <summary>
		/// 展示搜索结果列表
		/// </summary>
		/// <param name="result"></param>
		/// <param name="success"></param>
		private void SearchResultList(List<ForegroundComponent.ForegroundDecoration> result, bool success)
		{
			// The success flag is not checked here. The dropdown opens either with up to five
			// matching names plus a related-results entry showing the typed text, or with the
			// no-result text.
			_searchDropdownPanel.SetActive(true);
			if (result.Count > 0)
			{
				string[] resultName = new string[result.Count];
				for (int i = 0; i < result.Count; i++)
				{
					resultName[i] = result[i].Data.name;
				}
				CreateSearchDropdownItems(resultName);
				_textRelatedRes.gameObject.SetActive(true);
				_textRelatedRes.text = string.Format(MultiLanguageDef.Foreground_Search_Dropdown_Search, _inputSearch.text);
			}
			else
			{
				_textRelatedRes.gameObject.SetActive(false);
				_textNoneResult.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 创建搜索列表Item
		/// </summary>
		/// <param name="result"></param>
		private void CreateSearchDropdownItems(string[] result)
		{
			// Keeps a pool of five entries. The first call clones the template until five exist,
			// and later calls reuse them by index. With three names, slots 0 to 2 are filled and
			// slots 3 and 4 are hidden; names beyond the fifth are not shown.
			ClearSearchDropdownResult();
			if (result != null && result.Length > 0)
			{
				for (int i = 0; i < 5; i++)
				{
					GameObject searchItem = null;
					if (_searchResultItems.Count < 5)
					{
						searchItem = GameObject.Instantiate(_searchItemPfb, _searchItemPfb.transform.parent);
						_searchResultItems.Add(searchItem);
					}
					else
					{
						searchItem = _searchResultItems[i];
					}

					if (i < result.Length)
					{
						searchItem.SetActive(true);
						// The name is a fresh local on each pass, so each entry's click handler
						// puts its own text into the field.
						string name = result[i];
						searchItem.GetComponent<Text>().text = name;
						searchItem.GetComponent<Button>().onClick.RemoveAllListeners();
						searchItem.GetComponent<Button>().onClick.AddListener(delegate
						{
							_inputSearch.text = name;
							OnSearch();
							_searchDropdownPanel.SetActive(false);
						});
					}
					else
					{
						searchItem.SetActive(false);
					}
				}
			}
			else
			{
				_textNoneResult.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 清除搜索列表
		/// </summary>
		private void ClearSearchDropdownResult()
		{
			_textRelatedRes.gameObject.SetActive(false);
			_textNoneResult.gameObject.SetActive(false);

			if (_searchResultItems != null)
			{
				for (int i = 0; i < _searchResultItems.Count; i++)
				{
					_searchResultItems[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// 点击搜索按钮
		/// </summary>
		private void OnBtnSearchClick()
		{
			OnSearch();
			//打点
			StatisticManager.Instance.StatisticEventMap(
                StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_Search),
				new Dictionary<string, string>
			{
                { "Keywords", _inputSearch?.text }
			});
		}
		/// <summary>
		/// 搜索
		/// </summary>
		private void OnSearch()
		{
			// In Recently Used mode, the recent list is filtered by the text and no search is
			// recorded. Otherwise SearchDataList records the text and queries within the current
			// second-level category.
			if (_btnShowRecentlyUsed.GetComponent<Image>().enabled)
			{
				ClearItems();
				_foregroundControl.GetRecentForegroundDatas(OnRecentlyUsedCallback, _inputSearch.text);
			}
			else
			{
				SearchDataList(_inputSearch.text, _currSecondCategory);
			}
		}

		private void OnEndEdit(string str)
		{
			// onEndEdit also fires when the field loses focus, so only a Return or keypad Enter in
			// the same frame runs the search, after which the field is refocused so typing can
			// continue.
			if (Input.GetKeyDown(KeyCode.Return) ||
				Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				_searchDropdownPanel?.SetActive(false);
				_inputSearch.selectionFocusPosition = 0;
				_inputSearch.selectionAnchorPosition = _inputSearch.text.Length - 1;
				OnSearch();
				_inputSearch.ActivateInputField();
			}
		}
		/// <summary>
		/// 点击清除按钮
		/// </summary>
		private void OnBtnClearClick()
		{
			// Running OnSearch with empty text reloads the current mode's list without a text
			// filter.
			_inputSearch.text = string.Empty;
			_currSearch = string.Empty;
			_btnClear.gameObject.SetActive(false);
			OnSearch();
		}

		/// <summary>
		/// 搜索
		/// </summary>
		/// <param name="searchContent"></param>
		/// <param name="category"></param>
		private void SearchDataList(string searchContent, string category)
		{
			// Records the text as _currSearch before the request, so ShowRecommendPanel can name
			// it if nothing is found.
			ClearItems();
			_currSearch = searchContent;
			_recommendPanel.SetActive(false);
			_foregroundControl.AddRecentlySearch(searchContent);
			_foregroundControl.SearchForegroundDatas(OnSearchCallback, category, searchContent);
		}

		/// <summary>
		/// Clears the list again before CreateItems, so on this path CreateItems finds no old items
		/// to reuse and creates every item anew.
		/// </summary>
		private void OnSearchCallback(List<ForegroundComponent.ForegroundDecoration> arg0, bool success)
		{
			ClearItems();
			CreateItems(arg0, success);
		}

		/// <summary>
		/// 清除前景列表items
		/// </summary>
		private void ClearItems()
		{
			// Each item is unsubscribed before it is destroyed, so later broadcasts never reach
			// destroyed components. Recommend items are not in _itemList and stay alive.
			for (int i = 0; i < _itemList.Count; i++)
			{
			    onChangeCurrForeground -= _itemList[i].SetCurrUsed;
				GameObject.Destroy(_itemList[i].gameObject);
			}
			_itemList.Clear();
		}

		/// <summary>
		/// 创建items
		/// </summary>
		/// <param name="dataList"></param>
		private void CreateItems(List<ForegroundComponent.ForegroundDecoration> dataList, bool success)
		{
			// A failure only shows the toast, and whatever dataList holds is still processed.
			if (!success)
			{
                DlgToast.ShowToast(MultiLanguageDef.Foreground_No_Network);
			}

			// Matches by data id. Old items whose id appears in the new data are kept, missing
			// ones are created and leftovers are destroyed. For example, old [A, B, C] and new [B,
			// D] keep B, create D and destroy A and C.
			List<UIForegroundItem> oldItemList = _itemList.ToList();
			_itemList.Clear();

			if (dataList.Count > 0)
			{
				_recommendPanel.SetActive(false);


				bool exist = false;
				for (int i = 0; i < dataList.Count; i++)
				{
					exist = false;
					var data = dataList[i];
					for (int index = 0; index < oldItemList.Count; index++)
					{
						UIForegroundItem item = oldItemList[index];
						if (item.Foreground.Data.id == data.Data.id)
						{
							exist = true;
							_itemList.Add(item);
							oldItemList.RemoveAt(index);
							break;
						}
					}
					if (!exist)
					{
						UIForegroundItem item = CreateItem(dataList[i], _itemContent);
						if (item != null)
						{
							_itemList.Add(item);
						}
					}
				}
				for (int i = 0; i < oldItemList.Count; i++)
				{
					onChangeCurrForeground -= oldItemList[i].SetCurrUsed;
					GameObject.Destroy(oldItemList[i].gameObject);
				}
				oldItemList.Clear();
			}
			else
			{
				// Puts the old items back into _itemList so that ClearItems both unsubscribes and
				// destroys them before the recommend panel is shown.
				_itemList.AddRange(oldItemList);
				oldItemList = null;
				ClearItems();
				ShowRecommendPanel();
			}
			SetCurrForeground();
		}

		/// <summary>
		/// 显示推荐页
		/// </summary>
		private void ShowRecommendPanel()
		{
			// The message names the last submitted search text, or uses the general no-result text
			// when there is none.
			_recommendPanel.SetActive(true);

			if (string.IsNullOrEmpty(_currSearch))
			{
				_recommendPanelText.text = MultiLanguageDef.Foreground_No_Result;
			}
			else
			{
				_recommendPanelText.text = string.Format(MultiLanguageDef.Foreground_Search_No_Result, _currSearch);
			}

			// Recommendations are requested only while none exist. They persist across searches
			// because ClearItems never removes them.
			if(_recommendItems.Count == 0)
			{
				_foregroundControl.SearchForegroundDatas(CreateRecommentItems, null);
			}
		}

		/// <summary>
		/// 创建推荐page中的items
		/// </summary>
		private void CreateRecommentItems(List<ForegroundComponent.ForegroundDecoration> dataList, bool success)
		{
			// Shows at most eight recommendations: 20 results give 8 items and 3 results give 3.
			int count = Mathf.Min(dataList.Count, 8);
			for (int i = 0; i < count; i++)
			{
				UIForegroundItem item = CreateItem(dataList[i], _recommendPanelContent.transform);
				if (item != null)
				{
					_recommendItems.Add(item.gameObject);
				}
			}
			SetCurrForeground();
		}

		/// <summary>
		/// Returns null for a null decoration. Otherwise the new item subscribes to the broadcast,
		/// and its apply button starts loading and applies the decoration; OnDownloadCompleted,
		/// subscribed in AddDelegate, broadcasts the decoration on success.
		/// </summary>
		private UIForegroundItem CreateItem(ForegroundComponent.ForegroundDecoration foreground, Transform parent = null)
		{
			if (null != foreground)
			{
				GameObject temp = GameObject.Instantiate(_itemPrefab);
				temp.transform.SetParent(parent, false);
				temp.SetActive(true);
				UIForegroundItem item = temp.AddComponent<UIForegroundItem>();
				onChangeCurrForeground += item.SetCurrUsed;
				item.SetData(foreground, _currSearch);
				item.BtnApplyCurrentPage.onClick.AddListener(delegate
				{
					DlgLoadingForeground.OpenLoading(MultiLanguageDef.Foreground_Loading);
					_foregroundControl.ApplyCurrentPage(foreground);
					//打点
					StatisticManager.Instance.StatisticEventMap(
                        StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_ApplyForegoundToCurrentPage),
						new Dictionary<string, string>
					{
                        {"BackId", foreground.Data.resourceId }
					});
				});
				return item;
			}
			return null;
		}

		/// <summary>
		/// A null argument is a valid broadcast and means no foreground is current.
		/// </summary>
		public void InvokeChangeCurrForeground(ForegroundComponent.ForegroundDecorationData data)
		{
			onChangeCurrForeground?.Invoke(data);
		}

		private void AddDelegate()
		{
			_foregroundControl.onDownloadCompleted += OnDownloadCompleted;
			PriviZo.InputEvent.MouseManager.Instance.AddMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Left, OnMouseEvent);
			PriviZo.InputEvent.MouseManager.Instance.AddMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Middle, OnMouseEvent);
			PriviZo.InputEvent.MouseManager.Instance.AddMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Right, OnMouseEvent);
            PPTStateManager.Instance.OnStateTransitionChanged += OnStateTransition;
		}

		private void RemoveDelegate()
		{
			_foregroundControl.onDownloadCompleted -= OnDownloadCompleted;
			PriviZo.InputEvent.MouseManager.Instance.RemoveMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Left, OnMouseEvent);
			PriviZo.InputEvent.MouseManager.Instance.RemoveMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Middle, OnMouseEvent);
			PriviZo.InputEvent.MouseManager.Instance.RemoveMouseEventListener(PriviZo.InputEvent.EMouseEvent.Down, PriviZo.InputEvent.EMouseKey.Right, OnMouseEvent);
			PPTStateManager.Instance.OnStateTransitionChanged -= OnStateTransition;
		}

        private void OnClose()
        {
            UIManager.Instance.Close(this);
			StatisticManager.Instance.StatisticEvent(StatisticEventImpl.Instance.GetEventId(StatisticEventType.DlgForeground_Close));
		}

        public void RegisterModal()
        {
            ModalProxy.Instance.RegisterModal(this);
        }
        
        public void UnregisterModal()
        {
            ModalProxy.Instance.UnregisterModal(this);
        }

		/// <summary>
		/// On success, the broadcast carries the downloaded decoration's data, which is null if the
		/// decoration itself is null.
		/// </summary>
		private void OnDownloadCompleted(bool success, ForegroundComponent.ForegroundDecoration foregroundDecoration)
		{
			if (success)
			{
				this.InvokeChangeCurrForeground(foregroundDecoration?.Data);
			}
			else
			{
				DlgToast.ShowToast(MultiLanguageDef.Foreground_No_Network);
			}
		}

        /// <summary>
        /// Broadcasts null when there is no current file, no current page or no foreground on that
        /// page.
        /// </summary>
        public void SetCurrForeground()
        {
            FileInstance fp = FileManager.Instance.CurrentFile;
            ForegroundComponent.ForegroundDecorationData foregroundDecorationData = null;

            if (fp?.CurrentPage != null)
            {
                foregroundDecorationData = ForegroundControl.GetForegroundDecorationFromPage(fp.CurrentPage)?.Data;
            }
            InvokeChangeCurrForeground(foregroundDecorationData);
        }

		/// <summary>
		/// Snaps the content to a whole-unit y position. Math.Round rounds halves to even by
		/// default, so 153.6 becomes 154 and 152.5 becomes 152.
		/// </summary>
		private void OnScrollBarChanged(float value)
		{
			if (_contentView != null)
			{
				var y = _contentView.anchoredPosition.y;
				var x = _contentView.anchoredPosition.x;

				y = (float)System.Math.Round(y, 0);

				_contentView.anchoredPosition = new Vector2(x, y);
			}
		}

		private GameObject _itemPrefab = null;
		/// <summary>
		/// Holds the category buttons in creation order. Every mode and tag handler loops over it
		/// to reset the highlights.
		/// </summary>
		private List<Button> _btnCategory = new List<Button>();
		/// <summary>
		/// The dropdown entry pool, capped at five by CreateSearchDropdownItems.
		/// </summary>
		private List<GameObject> _searchResultItems = new List<GameObject>();
		private List<GameObject> _recommendItems = new List<GameObject>();
		/// <summary>
		/// Items currently in the main list. Each one is subscribed to onChangeCurrForeground until
		/// ClearItems or CreateItems removes it.
		/// </summary>
		private List<UIForegroundItem> _itemList = new List<UIForegroundItem>();
		private List<GameObject> _itemCategoryList = new List<GameObject>();

		private ForegroundControl _foregroundControl;
		private ForegroundInputField _inputSearch;
		private Button _btnMoreClearForeground;
		private GameObject _btnCategoryPrefab;
		private Transform _itemContent;

		private Text _txtTitle;
		private Text _txtCurrCategory;
		private Text _txtSearchHolder;
		private string _currFirstCategory;//选中的第一列标签
		private string _currSecondCategory;//选中的第二列标签
		/// <summary>
		/// The last submitted search text; an empty value means there is no text filter.
		/// </summary>
		private string _currSearch;

		private GameObject _searchDropdownPanel;
		private Transform _searchPanel;
		private GameObject _searchRecently;
		private GameObject _recommendPanel;
		private GameObject _recommendPanelContent;
		private Text _recommendPanelText;
		private Button _btnClearSearch;
		private Button _btnClear;
		private Button _btnShowRecentlyUsed;
		private Button _btnShowAll;
		/// <summary>
		/// The category button whose tag popup is open or whose tag is applied; null in All and
		/// Recently Used modes.
		/// </summary>
		private Button _currCategoryBtn;
		private Text _textRelatedRes;
		private Text _textNoneResult;
		private GameObject _searchItemPfb;

		private const int _recentSearchCount = 5;
		/// <summary>
		/// The multicast used to tell every item, in the list and in the recommend panel, which
		/// decoration the current page uses.
		/// </summary>
		private UnityEngine.Events.UnityAction<ForegroundComponent.ForegroundDecorationData> onChangeCurrForeground;

		private UIFitterGroup _fitterGroup;

		private Scrollbar _scrollBar;
		private RectTransform _contentView;
	}
}
