/*
 * Lets the user pick an AI assistant character before editing. On entering, it builds its layout,
 * fills AIManager's data list from local character data when that list is empty, and clears a
 * leftover Selected flag. Each enable resets the tag filter, disables Next, subscribes to list,
 * network and state events, and preselects the current AI's character. OnSearch is the single
 * refresh path, called on open, from the All tag, the search box, network changes and the offline
 * panel link; it either fills the list or shows the offline panel. Next hands the chosen character
 * to ExitChoose, while closing or switching from edit to play calls ExitEdit.
 */
using AIAssistant;
using SylaTec;
using PriviZo.NetMonitor;
using PriviZo.UIFitter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EltaTix
{
	[UIResInfo(ResPath = "ThirdPlugins/3DPPTEditor/dlgaiassistantchoose.ab")]
	public class DlgAIAssistantChoose : DlgFocusable
	{
		private Transform _container;
		private Button _closeBtn;
		private Button _searchBtn;
		private Button _nextBtn;
		private InputField _input;
		private GameObject _inputPlaceHolder;
		private Transform _tagList;
		private Toggle _allToggle;
		private AIAssistantList _aIAssistantList;
		private GameObject _offlineGo;
        private UIFitterGroup _UIFitterGroup;
        private Text _nextBtnText; 
        private Text _searchTitleText;
        private Text TitleText;
        private Text _offlineNetError;

        /// <summary>
        /// 缓存的上一次 的AIData
        /// </summary>
        private AIAssistantData _preData = null;

		protected override void OnEnter()
		{
			base.OnEnter();
			_container = transform.Find("Container");
			_container.gameObject.AddComponent<UIMiddleCenterAdapter>();

            _UIFitterGroup = _container.gameObject.AddComponent<UIFitterGroup>();
            var verticalFitter = _container.Find("Top")?.AddComponent<UIVerticalFitter>();
            verticalFitter.Layer = 1;
            // The top area fits vertically between 400 units scaled by the screen ratio and the
            // container's full height.
            verticalFitter.MinValue = (int)400 * ScreenResolutionHelper.ScaleRatio;
            verticalFitter.MaxValue = (_container.transform as RectTransform).sizeDelta.y;
            _UIFitterGroup.AddVerticalFitter(verticalFitter);

            _closeBtn = _container.FindComponent<Button>("Window/CloseButton", action: OnCloseButtonClick);
			_searchBtn = _container.FindComponent<Button>("Top/Search/SearchBar/SearchButton", action: OnSearchButtonClick);
			_nextBtn = _container.FindComponent<Button>("Top/Bottom/NextButton", action: OnNextButtonClick);
			_input = _container.FindComponent<InputField>("Top/Search/SearchBar/InputField");
			_inputPlaceHolder = _input.placeholder.gameObject;
			_input.onEndEdit.AddListener(OnEndEdit);
			_input.AddEventTrigger(EventTriggerType.Select, OnInputSelect);
			_input.AddEventTrigger(EventTriggerType.Deselect, OnInputDeselect);
			_aIAssistantList = _container.Find("Top/Scroll View").gameObject.AddComponent<AIAssistantList>();
			_tagList = _container.Find("Top/Search/Tag/List");
			_allToggle = _tagList.FindComponent<Toggle>("TagName");
			_allToggle.onValueChanged.AddListener(OnToggleSelect);
			_offlineGo = _container.Find("Top/Scroll View/Offline").gameObject;
			_offlineGo.transform.FindComponent<global::LinkImageText>("Text").onHrefClick.AddListener(OnRefreshClick);

			SetAIData();
            // Clears the Selected flag of the first entry that still carries one from an earlier
            // use.
            AIAssistantData dataalready = AIManager.Instance.CurrentDataList.Find(d => d.Selected);
            if (dataalready != null)
            {
                dataalready.Selected = false;
            }

            _nextBtnText = _nextBtn.transform.Find("Text").GetComponent<Text>();
            TitleText = _container.Find("Window/Title").GetComponent<Text>();
            _searchTitleText = _container.Find("Top/Search/Text").GetComponent<Text>();
            _offlineNetError = _offlineGo.transform.Find("Text").GetComponent<Text>();
            SetLanguage();
		}

		private void SetAIData()
		{
            // The list is filled only when it is null or empty; each local character becomes an
            // entry marked local.
            if (AIManager.Instance.CurrentDataList == null||AIManager.Instance.CurrentDataList.Count < 1)
			{
				List<AIAssistantData> currentDataList = new List<AIAssistantData>();
				List<CharacterDataEx> list = CharacterModuleManager.Instance.LocalCharacterDataSet.characterDataList;
				for (int i = 0; i < list.Count; i++)
				{
                    AIAssistantData aIAssistantData = new AIAssistantData()
                    {
                        Data = list[i],
                        local = true,

                    };
					currentDataList.Add(aIAssistantData);
				}
                AIManager.Instance.CurrentDataList= currentDataList;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Switching on the All tag runs OnToggleSelect when its state changes, which clears
			// the search text; the OnSearch("") call below covers the case where it was already
			// on.
			_allToggle.isOn = true;
			// Next stays disabled until the list reports a selection.
			_nextBtn.interactable = false;
			_aIAssistantList.OnSelectedChangedAction += _aIAssistantList_OnSelectedChangedAction;
			UIFitterGroupManager.Instance.AddGroup(_UIFitterGroup);
            NetMonitorSingleton.Instance.OnNetChanged += Instance_OnNetChanged;
			PPTStateManager.Instance.OnBeforeStateTransition += Instance_OnBeforeStateTransitionChanged;

			// 预选择
			if(AIManager.Instance.CurrentAI != null)
            {
				// Preselects the entry whose character URL matches the URL of the current AI's
				// character.
				_preData = AIManager.Instance.CurrentDataList.Find(d => d.Data.Url.Equals(AIManager.Instance.CurrentAI.itemAIAAssistantData.characterData.Url));
			}

			OnSearch("");
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_aIAssistantList.OnSelectedChangedAction -= _aIAssistantList_OnSelectedChangedAction;
			UIFitterGroupManager.Instance.RemoveGroup(_UIFitterGroup);
			NetMonitorSingleton.Instance.OnNetChanged -= Instance_OnNetChanged;
			PPTStateManager.Instance.OnBeforeStateTransition -= Instance_OnBeforeStateTransitionChanged;
		}

		void OnCloseButtonClick()
		{
			LostFocus();
			CloseSelf();
			AIManager.Instance.ExitEdit();
		}
		void OnNextButtonClick()
		{
			LostFocus();
			// Uses the list's current selection, or else the cached _preData.
			CharacterDataEx data = _aIAssistantList?.SelectedData?.Data == null ? _preData.Data : _aIAssistantList.SelectedData.Data;
			AIManager.Instance.ExitChoose(data);
            CloseSelf();
		}
		void OnSearchButtonClick()
		{
			if (string.IsNullOrEmpty(_input.text))
			{
				// An empty box searches with a single space rather than an empty string.
				OnSearch(" ");
			}
			else
			{
				OnSearch(_input.text);
			}
		}
        /// <summary>
        /// AI 列表的选中事件
        /// </summary>
        /// <param name="data"></param>
		private void _aIAssistantList_OnSelectedChangedAction(AIAssistantData data)
		{
			if (data?.Data != null)
			{
                _preData = data;// 缓存的行为应该是只有成功选取之后才会有   否则大量的跳转之后 会有大量的缓存
				_nextBtn.interactable = true;
			}
			else
			{
				_nextBtn.interactable = false;
			}
		}

		#region 文本框操作
		/// <summary>
		///  当键盘敲击回到点击搜索
		/// </summary>
		/// <param name="str"></param>
		void OnEndEdit(string str)
		{
			// onEndEdit also fires when the field only loses focus; checking for Return or keypad
			// Enter in this frame limits searching to the Enter key.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				OnSearchButtonClick();
			}
		}
		#endregion

		/// <summary>
		/// 点击第一个toggle
		/// </summary>
		/// <param name="isOn"></param>
		void OnToggleSelect(bool isOn)
		{
			if (isOn)
			{
				_input.text = "";
				OnSearch(_input.text);
			}
		}
		/// <summary>
		/// 搜索
		/// </summary>
		/// <param name="key"></param>
		private void OnSearch(string key)
		{
            if (NetMonitorSingleton.Instance.HasNetwork)
            { 
                List<AIAssistantData> list = new List<AIAssistantData>();
                // Builds other than Native show only the entries whose names equal one of the two
                // fixed strings below; Native builds pass the full list itself, the same
                // reference.
                if (RunEnvironment.Instance.BuildType != BuildType.Native)
                {
                    for (int i = 0; i < AIManager.Instance.CurrentDataList?.Count; i++)
                    {
                        string name = AIManager.Instance.CurrentDataList[i]?.Data?.Name;
                        if (name.Equals("刘博士") || name.Equals("小猴子"))
                        {
                            list.Add(AIManager.Instance.CurrentDataList[i]);
                        }
                    }
                }
                else
                {
                    list = AIManager.Instance.CurrentDataList;
                }
                _aIAssistantList.SetDataList(list, key);
                if (_offlineGo.activeSelf)
                {
                    _offlineGo.SetActive(false);
                }
                // The cached selection is reapplied to the list after each online refresh.
                if (_preData != null)
                {
                    _aIAssistantList.SetSelectedData(_preData);
                }
            }
            else
            {
                // Without a network the offline panel is shown and the list selection is cleared;
                // the list contents are left as they were.
                if (!_offlineGo.activeSelf)
                {
                    _offlineGo.SetActive(true);
                }
                _aIAssistantList.ClearSelectedData();
            }
		}
		/// <summary>
		/// 断网状态下的刷新
		/// </summary>
		private void OnRefreshClick(string str)
		{
			OnSearch("");
		}
		/// <summary>
		/// 断网/连接，通知刷新
		/// </summary>
		/// <param name="hasNetwork"></param>
		private void Instance_OnNetChanged(bool hasNetwork)
		{
			OnSearch("");
		}

		public void OnInputSelect(BaseEventData eventData)
		{
			_inputPlaceHolder.SetActive(false);
		}

		public void OnInputDeselect(BaseEventData eventData)
		{
			_inputPlaceHolder.SetActive(true);
		}

        protected override void SetLanguage()
        {
            _nextBtnText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantChoose_NextBtnText");
            _searchTitleText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantChoose_SearchTitle");
            TitleText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantChoose_Title");
            // The localized text holds a literal backslash followed by n, which is turned into a
            // real line break.
            _offlineNetError.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantChoose_NetworkError").Replace("\\n", "\n");
        }

        private void Instance_OnBeforeStateTransitionChanged(object sender, StateBeforeTransitionEventArgs e)
		{
            // Going from edit to play closes the dialog the same way as the close button,
            // including AIManager.ExitEdit.
            if (e.TargetState == FSMStateEnum.Play && e.CurState == FSMStateEnum.Edit)
			{
				OnCloseButtonClick();
			}
		}
	}
}
