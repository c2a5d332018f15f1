/*
 * Provides the side panel for editing every currently selected dynamic-number item at once: scale,
 * start and end values, duration and playback options. RefreshPanel loads the selection from
 * DynamicNumberUtility and fills each control with the value the items share, or a neutral default
 * when they differ. Each control handler writes the new value into all selected items between
 * StartRecord and EndRecord, which captures one undo operation and snapshots the current page.
 * When controls are filled from code, their listeners are removed and then re-added, so refreshing
 * never writes back or records an undo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using PriviZo.DynamicNumber;
using SylaTec;
using EltaTix.UndoRedoOperations;
using GalroRo;
using PriviZo.UndoRedo;

namespace EltaTix
{
	/// <summary>
	/// Controls are looked up by child path in OnInitialise, and any that are missing stay null and
	/// are skipped everywhere except the two time-step clocks.
	/// </summary>
	class DynamicNumberPartMenuBar : MenuBarBase
	{
		#region UI
		private Dropdown _dropdownStartScale = null;
		private Dropdown _dropdownEndScale = null;
		private InputField _inputStartNum = null;
		private InputField _inputEndNum = null;
		private Text _txtStartNumTip = null;

		private Text _txtChangeTotalTime = null;
		/// <summary>
		/// The duration stepper moves in 0.5 steps within 0.5 to 5.0, so at most nine steps span
		/// the range.
		/// </summary>
		private const float TIME_CHANGE_DELTA = 0.5f;
		private const float TIME_CHANGE_MAX = 5.0f;
		private const float TIME_CHANGE_MIN = 0.5f;
		/// <summary>
		/// Clocks are added at runtime onto the up and down buttons, and RefreshTimeClockButton
		/// toggles their interactable flag at the range limits.
		/// </summary>
		private ButtonPressTimeClock _btnTimeUpClock = null;
		private ButtonPressTimeClock _btnTimeDownClock = null;
		private Text _txtTotalTime = null;

		private Dropdown _dropdownStartPlay = null;

		private Dropdown _dropdownPlayEnd = null;
		private Toggle _togglePlayEndRewind = null;
		private Toggle _togglePlaySound = null;
		#endregion

		/// <summary>
		/// The selection being edited, reloaded on every RefreshPanel; every change handler applies
		/// to all of its items.
		/// </summary>
		private List<PriviZo.DynamicNumber.ItemDynamicNumber> _editDynamicNumbers;

		/// <summary>
		/// Set through SetGroupId; "CountDown" changes the input length limit and "Dislocation"
		/// relaxes the end-value checks in OnEndValueEnd.
		/// </summary>
		private string _groupId;
		public String groupId { get { return _groupId; } }
		/// <summary>
		/// Binds every control by child path and hooks its change listener; the listeners are later
		/// swapped out by RefreshPanel while it fills values.
		/// </summary>
		protected override void OnInitialise()
		{
			base.OnInitialise();
			Transform trans = transform;

			#region 风格设置
			_btnChangeStyle = BindButton("Style/BtnChangeStyle", OnChangeStyle);
			_dropdownStartScale = FindObject<Dropdown>(trans, "Style/StartScaleGroup/Dropdown");
			if (_dropdownStartScale != null)
			{
				_dropdownStartScale.onValueChanged.AddListener(OnStartScaleValueChange);
				Button button = FindObject<Button>(trans, "Style/StartScaleGroup/Dropdown/Button");
				if (button != null)
				{
					// The extra button over each dropdown only opens its list; the value change
					// still arrives through onValueChanged.
					button.onClick.AddListener(delegate () { _dropdownStartScale.Show(); });
				}
			}
			_dropdownEndScale = FindObject<Dropdown>(trans, "Style/EndScaleGroup/Dropdown");
			if (_dropdownEndScale != null)
			{
				_dropdownEndScale.onValueChanged.AddListener(OnEndScaleValueChange);
				Button button = FindObject<Button>(trans, "Style/EndScaleGroup/Dropdown/Button");
				if (button != null)
				{
					button.onClick.AddListener(delegate () { _dropdownEndScale.Show(); });
				}
			}
			#endregion 风格设置

			#region 数字设置
			_inputStartNum = FindObject<InputField>(trans, "NumberSetting/StartNumGroup/InputField");
			if (_inputStartNum != null)
			{
				// Digit filtering happens per typed character, and the value is committed only on
				// end edit.
				_inputStartNum.onValidateInput += OnStartValidateInput;
				_inputStartNum.onEndEdit.AddListener(OnStartValueEnd);
				// The hover tip reads the field's text when shown, so it always shows the current,
				// possibly truncated, content.
				MouseHoverTip.AddMouseHoverTip(_inputStartNum.gameObject, delegate () { return _inputStartNum.text; }, TextAnchor.MiddleCenter);
			}

			_inputEndNum = FindObject<InputField>(trans, "NumberSetting/EndNumGroup/InputField");
			if (_inputEndNum != null)
			{
				_inputEndNum.onValidateInput += OnEndValidateInput;
				_inputEndNum.onEndEdit.AddListener(OnEndValueEnd);
				MouseHoverTip.AddMouseHoverTip(_inputEndNum.gameObject, delegate () { return _inputEndNum.text; }, TextAnchor.MiddleCenter);
			}

			_txtStartNumTip = FindObject<Text>(trans, "NumberSetting/StartNumGroup/TxtNumber");
			if (_txtStartNumTip != null)
			{
				MouseHoverTip.AddMouseHoverTip(_txtStartNumTip.gameObject, delegate () { return _txtStartNumTip.text; }, TextAnchor.MiddleCenter);
			}

			#endregion 数字设置

			#region 时间设置
			_txtTotalTime = FindObject<Text>(trans, "NumberSetting/TimeGroup/TxtTime");

			_txtChangeTotalTime = FindObject<Text>(trans, "NumberSetting/TimeSettingGroup/TextTime/Text");
			Button btnTimeUp = FindObject<Button>(trans, "NumberSetting/TimeSettingGroup/TextTime/BtnUp");
			if (btnTimeUp != null)
			{
				// The up and down buttons commit on the clock's end event rather than on click, so
				// a press changes only the label until it ends.
				_btnTimeUpClock = btnTimeUp.gameObject.AddComponent<ButtonPressTimeClock>();
				_btnTimeUpClock.onTimingClock.AddListener(OnAddTime);
				_btnTimeUpClock.onTimingClockEnd.AddListener(OnAddTimeEnd);
			}
			Button btnTimeDown = FindObject<Button>(trans, "NumberSetting/TimeSettingGroup/TextTime/BtnDown");
			if (btnTimeDown != null)
			{
				_btnTimeDownClock = btnTimeDown.gameObject.AddComponent<ButtonPressTimeClock>();
				_btnTimeDownClock.onTimingClock.AddListener(OnReduceTime);
				_btnTimeDownClock.onTimingClockEnd.AddListener(OnReduceTimeEnd);
			}

			#endregion // 时间设置

			#region 播放设置
			_dropdownStartPlay = FindObject<Dropdown>(trans, "PlaySetting/StartGroup/Dropdown");
			if (_dropdownStartPlay != null)
			{
				_dropdownStartPlay.onValueChanged.AddListener(OnStartPlayTypeValueChange);
				Button button = FindObject<Button>(trans, "PlaySetting/StartGroup/Dropdown/Button");
				if (button != null)
				{
					button.onClick.AddListener(delegate () { _dropdownStartPlay.Show(); });
				}
			}

			_togglePlayEndRewind = FindObject<Toggle>(trans, "PlaySetting/PlayOverToggle");
			if (_togglePlayEndRewind != null)
			{
				_togglePlayEndRewind.onValueChanged.AddListener(OnPlayOverValueChange);
			}
			_togglePlaySound = FindObject<Toggle>(trans, "PlaySetting/SoundToggle");
			if (_togglePlaySound != null)
			{
				_togglePlaySound.onValueChanged.AddListener(OnOpenSoundValueChange);
			}

			_dropdownPlayEnd = FindObject<Dropdown>(trans, "PlaySetting/EndGroup/Dropdown");
			if (_dropdownPlayEnd != null)
			{
				_dropdownPlayEnd.onValueChanged.AddListener(OnPlayOverTypeChange);
				Button button = FindObject<Button>(trans, "PlaySetting/EndGroup/Dropdown/Button");
				if (button != null)
				{
					button.onClick.AddListener(delegate () { _dropdownPlayEnd.Show(); });
				}
			}
			#endregion // 播放设置

		}

		/// <summary>
		/// Re-reads the selection each time the panel becomes active, so it never shows values from
		/// a previous selection.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			RefreshPanel();
		}

		/// <summary>
		/// Pulls the current selection and pushes its shared values into every control, with
		/// listeners detached so that no handler fires or records undo.
		/// </summary>
		protected override void RefreshPanel()
		{
			base.RefreshPanel();

			_editDynamicNumbers = DynamicNumberUtility.GetEditDynamicNumber();

			#region 风格设置
			if (_dropdownStartScale != null)
			{
				// A scale of 0 means the items disagree or none are selected, and it is shown as 1
				// (index 2) instead.
				float scale = GetStartScale(_editDynamicNumbers);
				if (scale == 0)
				{
					scale = 1;
				}
				// Setting Dropdown.value raises onValueChanged, so the listener is removed first
				// to stop the refresh from writing the scale back into the items.
				_dropdownStartScale.onValueChanged.RemoveAllListeners();
				_dropdownStartScale.value = GetIndexByScale(scale);
				_dropdownStartScale.onValueChanged.AddListener(OnStartScaleValueChange);
			}
			if (_dropdownEndScale != null)
			{
				float scale = GetEndScale(_editDynamicNumbers);
				if (scale == 0)
				{
					scale = 1;
				}
				_dropdownEndScale.onValueChanged.RemoveAllListeners();
				_dropdownEndScale.value = GetIndexByScale(scale);
				_dropdownEndScale.onValueChanged.AddListener(OnEndScaleValueChange);
			}
			#endregion // 风格设置

			#region 数字设置
			if (_inputStartNum != null)
			{
				_inputStartNum.text = GetStartValue(_editDynamicNumbers);
			}

			if (_inputEndNum != null)
			{
				_inputEndNum.text = GetEndValue(_editDynamicNumbers);
			}

			RefreshStartValueTip();
			#endregion 数字设置

			#region 时间设置
			if (_txtChangeTotalTime != null)
			{
				float time = GetTotalTime(_editDynamicNumbers);
				// A mixed or unset duration returns 0, which is below the 0.5 minimum and so shows
				// an empty label; the stepper buttons are still enabled from that 0.
				_txtChangeTotalTime.text = time < TIME_CHANGE_MIN ? "" : time.ToString();
				RefreshTimeClockButton(time);
			}

			// Runs after both inputs are filled, because it parses their texts rather than the
			// items.
			RefreshTotalTime();
			#endregion // 时间设置

			#region 播放设置
			if (_dropdownStartPlay != null)
			{
				_dropdownStartPlay.onValueChanged.RemoveAllListeners();
				DynamicNumberPlayType type = GetStartPlayType(_editDynamicNumbers);
				// Only ClickPlay maps to index 1; AutoPlay, a mixed selection (0) and any other
				// value all show index 0.
				_dropdownStartPlay.value = type == DynamicNumberPlayType.ClickPlay ? 1 : 0;
				_dropdownStartPlay.onValueChanged.AddListener(OnStartPlayTypeValueChange);
			}

			if (_togglePlayEndRewind != null)
			{
				_togglePlayEndRewind.onValueChanged.RemoveAllListeners();
				DynamicNumberPlayOver type = GetPlayOverType(_editDynamicNumbers);
				_togglePlayEndRewind.isOn = type == DynamicNumberPlayOver.ReturnStart;
				_togglePlayEndRewind.onValueChanged.AddListener(OnPlayOverValueChange);
			}

			if (_togglePlaySound != null)
			{
				_togglePlaySound.onValueChanged.RemoveAllListeners();
				_togglePlaySound.isOn = GetOpenSound(_editDynamicNumbers);
				_togglePlaySound.onValueChanged.AddListener(OnOpenSoundValueChange);
			}

			if (_dropdownPlayEnd != null)
			{
				_dropdownPlayEnd.onValueChanged.RemoveAllListeners();
				// The dropdown index is the enum's integer value, so the option order must match
				// DynamicNumberPlayOver.
				_dropdownPlayEnd.value = (int)GetPlayOverType(_editDynamicNumbers);
				_dropdownPlayEnd.onValueChanged.AddListener(OnPlayOverTypeChange);
			}

			#endregion // 播放设置


		}


		/// <summary>
		/// Must be called by the owner to set the group; it also sets the input length limits, so
		/// calling it before OnInitialise leaves the limits unset.
		/// </summary>
		public void SetGroupId(string groupId)
		{
			_groupId = groupId;
			if (_groupId == "CountDown")
			{
				if (_inputStartNum != null)
				{
					// "CountDown" caps both inputs at 10 characters.
					_inputStartNum.characterLimit = 10;
				}
				if (_inputEndNum != null)
				{
					_inputEndNum.characterLimit = 10;
				}
			}
			else
			{
				if (_inputStartNum != null)
				{
					// In Unity a characterLimit of 0 means no limit.
					_inputStartNum.characterLimit = 0;
				}
				if (_inputEndNum != null)
				{
					_inputEndNum.characterLimit = 0;
				}
			}
		}

		/// <summary>
		/// Raised only after a style pick actually changed the type of at least one item.
		/// </summary>
		public System.Action onStyleChange;

		#region 风格设置

		private Button _btnChangeStyle;
		/// <summary>
		/// Opens the style dialog just below the style button and passes the type the selection
		/// shares (0 if mixed) along with the callback overload below.
		/// </summary>
		private void OnChangeStyle()
		{
			DlgDynamicNumber dlg = UIManager.Instance.Open<DlgDynamicNumber>();
			if (dlg != null)
			{
				// GetWorldCorners fills four corners starting at bottom-left, so ds[0] is the
				// button's lower-left corner.
				Vector3[] ds = new Vector3[4];
				(_btnChangeStyle.transform as RectTransform).GetWorldCorners(ds);
				Vector2 pos1 = RectTransformUtility.WorldToScreenPoint(CameraManager.UICamera, ds[0]);
				// Subtracting the screen height turns the screen-space y into a negative offset
				// from the top edge; a corner at y 200 on a 1080 screen gives -880.
				pos1.y -= Screen.height;

				dlg.SetData(pos1, groupId, GetNumberType(_editDynamicNumbers), OnChangeStyle);
			}
		}

		/// <summary>
		/// Applies the picked style only to items whose type differs, copying the text depth and
		/// sound path before ChangeTo switches the type.
		/// </summary>
		private void OnChangeStyle(DynamicNumberItemJson data)
		{
			if (_editDynamicNumbers != null)
			{
				bool hasChange = false;
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					if (x.ItemData.numberData.type != data.data.type)
					{
						hasChange = true;
						x.ItemData.numberData.textInfo.richInfo.depth = data.data.textInfo.richInfo.depth;
						x.ItemData.numberData.soundPath = data.data.soundPath;
						x.ChangeTo(data.data.type);
					}

				});
				if (hasChange)
				{
					// The record is closed only when something changed, so the opened
					// UndoRedoDynamicNumberModify is dropped unused if every item already had the
					// type.
					EndRecord(_editDynamicNumbers, undoRedo);

					if (onStyleChange != null) { onStyleChange(); }
				}
			}
		}

		/// <summary>
		/// Index-to-scale mapping comes from GetScaleByIndex, and each item redraws its start text
		/// so the change shows at once.
		/// </summary>
		private void OnStartScaleValueChange(int index)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.numberData.startScale = GetScaleByIndex(index);
					x.ShowStartText();
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		private void OnEndScaleValueChange(int index)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.numberData.endScale = GetScaleByIndex(index);
					x.ShowStartText();
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// Returns the start scale shared by all items, or 0 when the list is null, empty or the
		/// items disagree; RefreshPanel relies on that 0 to choose its default.
		/// </summary>
		private float GetStartScale(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			float scale = 0f;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						scale = items[i].ItemData.numberData.startScale;
					}
					else
					{
						if (scale != items[i].ItemData.numberData.startScale)
						{
							scale = 0;
							break;
						}
					}
				}
			}
			return scale;
		}

		private float GetEndScale(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			float scale = 0f;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						scale = items[i].ItemData.numberData.endScale;
					}
					else
					{
						if (scale != items[i].ItemData.numberData.endScale)
						{
							scale = 0;
							break;
						}
					}
				}
			}
			return scale;
		}

		/// <summary>
		/// Returns the type shared by all items, or the enum's 0 value when mixed or empty.
		/// </summary>
		private PriviZo.DynamicNumber.DynamicNumberType GetNumberType(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			PriviZo.DynamicNumber.DynamicNumberType type = 0;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						type = items[i].ItemData.numberData.type;
					}
					else
					{
						if (type != items[i].ItemData.numberData.type)
						{
							type = 0;
							break;
						}
					}
				}
			}
			return type;
		}

		/// <summary>
		/// Dropdown options run from largest to smallest scale: 4, 2, 1, 0.66, 0.5, 0.33; an
		/// unknown index falls back to 1.
		/// </summary>
		private float GetScaleByIndex(int index)
		{
			switch (index)
			{
				case 0:
					return 4f;
				case 1:
					return 2f;
				case 2:
					return 1f;
				case 3:
					return 0.66f;
				case 4:
					return 0.5f;
				case 5:
					return 0.33f;
				default:
					return 1f;
			}
		}

		/// <summary>
		/// Inverse of GetScaleByIndex, rounding into the next larger bucket: 0.75 gives index 2
		/// (scale 1), and 3 gives index 0 (scale 4).
		/// </summary>
		private int GetIndexByScale(float scale)
		{
			if (scale <= 0.33f)
			{
				return 5;
			}
			else if (scale <= 0.5f)
			{
				return 4;
			}
			else if (scale <= 0.66f)
			{
				return 3;
			}
			else if (scale <= 1f)
			{
				return 2;
			}
			else if (scale <= 2f)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}
		#endregion 风格设置

		#region 数字设置

		private char OnStartValidateInput(string text, int pos, char ch)
		{
			return OnValidateInput(_inputStartNum, text, pos, ch);
		}

		private char OnEndValidateInput(string text, int pos, char ch)
		{
			return OnValidateInput(_inputEndNum, text, pos, ch);
		}

		/// <summary>
		/// Returning '\0' from onValidateInput makes Unity drop the typed character, so only digits
		/// reach the field.
		/// </summary>
		private char OnValidateInput(InputField input, string text, int pos, char ch)
		{
			// While the field is disabled, any character is let through unchanged.
			if (input == null || !input.enabled)
				return ch;

			if (ch >= '0' && ch <= '9')
			{
				return ch;
			}
			return '\0';
		}

		/// <summary>
		/// Commits the start value to all items unless it is empty or equals the shared end value,
		/// and in either of those cases the field is restored from the items.
		/// </summary>
		private void OnStartValueEnd(string text)
		{
			if (_editDynamicNumbers != null)
			{
				if (string.IsNullOrEmpty(text))
				{
					_inputStartNum.text = GetStartValue(_editDynamicNumbers);
				}
				else
				{
					// Leading zeros are stripped, e.g. "007" becomes "7" and "000" becomes "0".
					text = text.TrimStart(new char[] { '0' });
					if (string.IsNullOrEmpty(text))
					{
						text = "0";
					}
					_inputStartNum.text = text;
					// When the end values are mixed, GetEndValue returns an empty string, which
					// never equals a non-empty text, so the value is committed.
					if (text == GetEndValue(_editDynamicNumbers))
					{
						_inputStartNum.text = GetStartValue(_editDynamicNumbers);
					}
					else
					{
						UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
						_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
						{
							x.ItemData.numberData.startValue = text;
							x.ShowStartText();
						});

						// The total time is computed from the input texts, which already hold the
						// new value.
						RefreshTotalTime();

						EndRecord(_editDynamicNumbers, undoRedo);
					}
				}
			}
		}

		/// <summary>
		/// Commits the end value with the same zero trimming as the start value, but rejects "0"
		/// when the start tip exists and rejects a value equal to the start, unless the group is
		/// "Dislocation".
		/// </summary>
		private void OnEndValueEnd(string text)
		{
			if (_editDynamicNumbers != null)
			{
				if (string.IsNullOrEmpty(text))
				{
					_inputEndNum.text = GetEndValue(_editDynamicNumbers);
				}
				else
				{
					text = text.TrimStart(new char[] { '0' });
					if (string.IsNullOrEmpty(text))
					{
						text = "0";
					}
					_inputEndNum.text = text;
					if (_txtStartNumTip != null && text == "0" && groupId != "Dislocation")
					{
						// The field is reset from the items, so a rejected entry leaves the data
						// untouched and records no undo.
						_inputEndNum.text = GetEndValue(_editDynamicNumbers);
					}
					else if (text == GetStartValue(_editDynamicNumbers) && groupId != "Dislocation")
					{
						_inputEndNum.text = GetEndValue(_editDynamicNumbers);
					}
					else
					{
						UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
						_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
						{
							x.ItemData.numberData.endValue = text;
							x.ShowStartText();
						});

						RefreshTotalTime();

						EndRecord(_editDynamicNumbers, undoRedo);

						// The start tip's length follows the end value's digit count, so it is
						// refreshed only after a committed change.
						RefreshStartValueTip();
					}
				}
			}
		}
		#endregion 数字设置

		#region 时间设置

		/// <summary>
		/// Steps the label up by 0.5, clamped at 5.0; a blank or unparsable label parses as 0, so
		/// the first step shows 0.5.
		/// </summary>
		private void OnAddTime()
		{
			float time;
			float.TryParse(_txtChangeTotalTime.text, out time);
			time += TIME_CHANGE_DELTA;
			if (time > TIME_CHANGE_MAX)
			{
				time = TIME_CHANGE_MAX;
			}
			_txtChangeTotalTime.text = time.ToString();
			RefreshTimeClockButton(time);
		}
		/// <summary>
		/// Parses the label on press end and writes it to every item as one undo record.
		/// </summary>
		private void OnAddTimeEnd()
		{
			if (_editDynamicNumbers != null)
			{
				float time;
				float.TryParse(_txtChangeTotalTime.text, out time);
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.numberData.time = time;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// Steps the label down, clamped at 0.5; as with adding, nothing is written to the items
		/// here.
		/// </summary>
		private void OnReduceTime()
		{
			float time;
			float.TryParse(_txtChangeTotalTime.text, out time);
			time -= TIME_CHANGE_DELTA;
			if (time < TIME_CHANGE_MIN)
			{
				time = TIME_CHANGE_MIN;
			}
			_txtChangeTotalTime.text = time.ToString();
			RefreshTimeClockButton(time);

		}

		/// <summary>
		/// The up step disables at 5.0 and the down step at 0.5, so the buttons cannot push the
		/// value past the range.
		/// </summary>
		private void RefreshTimeClockButton(float time)
		{
			_btnTimeUpClock.interactable = time < TIME_CHANGE_MAX;
			_btnTimeDownClock.interactable = time > TIME_CHANGE_MIN;
		}

		private void OnReduceTimeEnd()
		{
			if (_editDynamicNumbers != null)
			{
				float time;
				float.TryParse(_txtChangeTotalTime.text, out time);
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.numberData.time = time;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// Returns the start value shared by all items, or an empty string when they differ or none
		/// are selected.
		/// </summary>
		private string GetStartValue(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			string value = string.Empty;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						value = items[i].ItemData.numberData.startValue;
					}
					else
					{
						if (value != items[i].ItemData.numberData.startValue)
						{
							value = string.Empty;
							break;
						}
					}
				}
			}
			return value;
		}

		private string GetEndValue(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			string value = string.Empty;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						value = items[i].ItemData.numberData.endValue;
					}
					else
					{
						if (value != items[i].ItemData.numberData.endValue)
						{
							value = string.Empty;
							break;
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// A mixed or empty selection gives 0, which RefreshPanel shows as a blank label.
		/// </summary>
		private float GetTotalTime(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			float value = 0;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						value = items[i].ItemData.numberData.time;
					}
					else
					{
						if (value != items[i].ItemData.numberData.time)
						{
							value = 0;
							break;
						}
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Shows the count of values from start to end inclusive, read as seconds: start "10" and
		/// end "100" give 100 - 10 + 1 = 91, shown as "91s".
		/// </summary>
		private void RefreshTotalTime()
		{
			if (_txtTotalTime != null)
			{
				decimal startValue = 0;
				if (_inputStartNum != null)
				{
					decimal.TryParse(_inputStartNum.text, out startValue);
				}

				decimal endValue = 0;
				if (_inputEndNum != null)
				{
					decimal.TryParse(_inputEndNum.text, out endValue);
				}

				if (_inputStartNum != null && _inputEndNum != null)
				{
					// Unparsable or empty texts count as 0, so a blank start with end "9999" gives
					// 10000, shown as "2.78h".
					_txtTotalTime.text = ConvertTime(decimal.Add(startValue > endValue ? decimal.Subtract(startValue, endValue) : decimal.Subtract(endValue, startValue), decimal.One));
				}
				else
				{
					_txtTotalTime.text = "";
				}
			}
		}

		/// <summary>
		/// Picks the largest unit whose threshold the seconds reach, with months of 30 days, years
		/// of 365 days and thousands of years, and shows at most two decimals; "#.##" drops
		/// trailing zeros.
		/// </summary>
		private string ConvertTime(decimal time)
		{
			if (time >= 31536000000)
			{
				decimal year = time / 31536000000;
				return string.Format("{0:#.##}KY", year);
			}
			else if (time >= 31536000)
			{
				decimal year = time / 31536000;
				return string.Format("{0:#.##}Y", year);
			}
			else if (time >= 2592000)
			{
				decimal Month = time / 2592000;
				return string.Format("{0:#.##}M", Month);
			}
			else if (time >= 86400)
			{
				decimal day = time / 86400;
				return string.Format("{0:#.##}D", day);
			}
			else if (time >= 3600)
			{
				decimal day = time / 3600;
				return string.Format("{0:#.##}h", day);
			}
			else if (time >= 600)
			{
				// Minutes start at 600 seconds, so 700 seconds gives 700 / 60 = 11.67 and is shown
				// as "11.67m".
				decimal min = time / 60;
				return string.Format("{0:#.##}m", min);
			}
			else
			{
				// Below 600 seconds the whole decimal is printed, e.g. "599s".
				return string.Format("{0}s", time);
			}
		}
		#endregion 时间设置

		#region 播放设置
		/// <summary>
		/// The start tip shows one zero per character of the shared end value, e.g. end "12345"
		/// gives "00000"; a mixed or empty end value gives "0".
		/// </summary>
		private void RefreshStartValueTip()
		{
			if (_txtStartNumTip != null)
			{
				string endValue = GetEndValue(_editDynamicNumbers);
				if (string.IsNullOrEmpty(endValue))
				{
					_txtStartNumTip.text = "0";
				}
				else
				{
					StringBuilder s = new StringBuilder();
					for (int i = 0; i < endValue.Length; i++)
					{
						s.Append("0");
					}
					_txtStartNumTip.text = s.ToString();
				}
			}
		}

		/// <summary>
		/// Dropdown index 0 means AutoPlay and any other index means ClickPlay, matching the
		/// mapping RefreshPanel uses.
		/// </summary>
		private void OnStartPlayTypeValueChange(int index)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.startPlayType = index == 0 ? DynamicNumberPlayType.AutoPlay : DynamicNumberPlayType.ClickPlay;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// The toggle writes the same endPlayDo field as the play-end dropdown: on means
		/// ReturnStart, off means StopEnd.
		/// </summary>
		private void OnPlayOverValueChange(bool b)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.endPlayDo = b ? DynamicNumberPlayOver.ReturnStart : DynamicNumberPlayOver.StopEnd;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		private void OnOpenSoundValueChange(bool b)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.numberData.isSound = b;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// Casts the dropdown index straight to DynamicNumberPlayOver, so the option order has to
		/// follow the enum's values.
		/// </summary>
		private void OnPlayOverTypeChange(int index)
		{
			if (_editDynamicNumbers != null)
			{
				UndoRedoDynamicNumberModify undoRedo = StartRecord(_editDynamicNumbers);
				_editDynamicNumbers.ForEach(delegate (PriviZo.DynamicNumber.ItemDynamicNumber x)
				{
					x.ItemData.endPlayDo = (DynamicNumberPlayOver)index;
				});
				EndRecord(_editDynamicNumbers, undoRedo);
			}
		}

		/// <summary>
		/// Returns the play type shared by all items, or the enum's 0 value when mixed or empty.
		/// </summary>
		private DynamicNumberPlayType GetStartPlayType(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			DynamicNumberPlayType type = 0;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						type = items[i].ItemData.startPlayType;
					}
					else
					{
						if (type != items[i].ItemData.startPlayType)
						{
							type = 0;
							break;
						}
					}
				}
			}
			return type;
		}

		/// <summary>
		/// Returns the end action shared by all items, or the enum's 0 value when mixed or empty;
		/// both the toggle and the dropdown read it.
		/// </summary>
		private DynamicNumberPlayOver GetPlayOverType(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			DynamicNumberPlayOver type = 0;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						type = items[i].ItemData.endPlayDo;
					}
					else
					{
						if (type != items[i].ItemData.endPlayDo)
						{
							type = 0;
							break;
						}
					}
				}
			}
			return type;
		}

		/// <summary>
		/// A mixed selection reads as false, so the toggle shows off until every item has sound on.
		/// </summary>
		private bool GetOpenSound(List<PriviZo.DynamicNumber.ItemDynamicNumber> items)
		{
			bool b = false;
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					if (i == 0)
					{
						b = items[i].ItemData.numberData.isSound;
					}
					else
					{
						if (b != items[i].ItemData.numberData.isSound)
						{
							b = false;
							break;
						}
					}
				}
			}
			return b;
		}
		#endregion // 播放设置

		/// <summary>
		/// Captures the items' state before a change; every handler calls it before mutating and
		/// passes the result to EndRecord afterwards.
		/// </summary>
		private UndoRedoDynamicNumberModify StartRecord(List<PriviZo.DynamicNumber.ItemDynamicNumber> dynamicNumbers)
		{
			UndoRedoDynamicNumberModify undoRedo = new UndoRedoDynamicNumberModify();
			undoRedo.StartRecord(dynamicNumbers);
			return undoRedo;
		}

		/// <summary>
		/// Closes the record and queues it on the undo stack only when IsVaild reports a real
		/// change, but the page snapshot is taken either way.
		/// </summary>
		private void EndRecord(List<PriviZo.DynamicNumber.ItemDynamicNumber> dynamicNumbers, UndoRedoDynamicNumberModify undoRedo)
		{
			if (undoRedo != null)
			{
				undoRedo.EndRecord();
				if (undoRedo.IsVaild())
				{
					UndoRedoManager.Instance.AddOperation(undoRedo);
				}

				OnSanpshot();
			}
		}

		/// <summary>
		/// Snapshots the current page of the current file, so both FileManager.Instance.CurrentFile
		/// and its CurrentPage must be set whenever an edit is committed.
		/// </summary>
		private void OnSanpshot()
		{
			SnapshotHelper.SnapshotPage(FileManager.Instance.CurrentFile.CurrentPage);
		}

		/// <summary>
		/// Looks up a descendant by slash-separated path and returns its component of type T, or
		/// null when the path or component is absent.
		/// </summary>
		private T FindObject<T>(Transform tran, string name) where T : UnityEngine.Object
		{
			Transform child = tran.Find(name);
			if (child != null)
			{
				return child.GetComponent<T>();
			}
			return default(T);
		}
	}
}
