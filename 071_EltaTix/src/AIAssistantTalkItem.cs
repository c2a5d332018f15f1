/*
 * Represents one editable talk line of the AI assistant in a draggable tree list, bound to the
 * AITalkingData held in treeData.data. Typing flows through OnInputChanged, which strips newlines,
 * delays recording an undoable content change by 0.3 s and appends the data to
 * AITalkingDataManager's TalkList if it is missing. OnEndEdit records a final change when the text
 * still differs from the last value seen. Changes sent back by the manager, such as undo or redo,
 * arrive through OnDataChanged and are written into the field without recording a new operation.
 * The owning tree calls SetNumber to give the item its 1-based position, which also decides
 * whether it may be deleted or dragged.
 */
using AIAssistantComponent;
using ND3DPPTCommon;
using GalroRo;
using EltaTix.CursorSystem;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.UIFitter;
using PriviZo.UndoRedo;
using PriviZo.InputEvent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MultiLanguage;

namespace EltaTix
{

	public class AIAssistantTalkItem : UIDragItem, IFocusable
	{
		private InputField _input;
		private Text _text;
		private Text _numberUI;
		private GameObject _inputPlaceHolder;
		private Button _deleteBtn;
		private Button _previewBtn;
		private Transform _line;
		private GameObject _left;
		private GameObject _dragUI;

		/// <summary>
		/// 1-based position set by SetNumber; the delete operation receives it as the zero-based
		/// index _index - 1.
		/// </summary>
		private int _index;

		private bool _isEditing;
		private bool _isHovering;

		private bool _canDrag;
		/// <summary>
		/// Text as of the last newline-free change; OnEndEdit compares against it to decide whether
		/// an extra undo step is needed.
		/// </summary>
		private string _lastContent = string.Empty;
		private UndoRedoAITalkDataContentChange _undoredo;
		/// <summary>
		/// Pending delayed undo recording; it is stopped and restarted on every change, so only the
		/// text 0.3 s after the last keystroke is recorded.
		/// </summary>
		private Task _task;
		/// <summary>
		/// When false, the next OnInputChanged call records no undo step; OnDataChanged clears it
		/// around its own text write so that applying stored content creates no new operation.
		/// </summary>
		private bool _addunDoRedo;

		private Text _inputPlaceHolderText;

		#region 生命周期
		protected override void InitAwakeItem()
		{
			base.InitAwakeItem();
			_left = transform.Find("Left").gameObject;
			_input = transform.FindComponent<InputField>("InputField");
			_inputPlaceHolder = _input.placeholder.gameObject;
			_text = _input.textComponent;
			_numberUI = transform.FindComponent<Text>("Left/Number");
			_dragUI = transform.Find("Left/DragUI").gameObject;
			_deleteBtn = transform.FindComponent<Button>("InputField/Right/DeleteButton",action: OnDeleteButtonClick);
			MouseHoverTip.AddMouseHoverTip(_deleteBtn.gameObject, MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_Tip_DeleteTalk"));
			_previewBtn = transform.FindComponent<Button>("InputField/Right/PreviewButton",action: OnPreviewButtonClick);
			MouseHoverTip.AddMouseHoverTip(_previewBtn.gameObject, MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_Tip_Preview"));
			_line = transform.Find("InputField/Right/line");

			// Dragging is allowed by default; SetNumber turns it off when the item is the only
			// entry.
			_canDrag = true;

			_input.AddEventTrigger(EventTriggerType.PointerDown, OnInputPointerDown);
			_input.AddEventTrigger(EventTriggerType.Select, OnInputSelect);
			_input.AddEventTrigger(EventTriggerType.Deselect, OnInputDeselect);
			_input.AddEventTrigger(EventTriggerType.PointerExit, OnInputPointerExit);
			_inputPlaceHolderText = _inputPlaceHolder.transform.GetComponent<Text>();

            SetLanguage();
        }

		void OnDestroy()
		{
			FocusControl.Instance.LostFocus(this);
		}

		private void OnEnable()
		{
			// These subscriptions are paired with the removals in OnDisable, so a disabled item
			// gets no generation or data-change callbacks.
			AIManager.Instance.OnGenerateCompleted += OnGenerateCompleted;
			AITalkingDataManager.Instance.OnDataChanged += OnDataChanged;
		}

		private void OnDisable()
		{
			AIManager.Instance.OnGenerateCompleted -= OnGenerateCompleted;
			AITalkingDataManager.Instance.OnDataChanged -= OnDataChanged;
		}
		void Start()
		{
			if (treeData.data is AITalkingData)
			{
				_addunDoRedo = true;
				// The text is filled before the listeners below are attached, so loading the
				// stored content neither records an undo step nor appends to TalkList.
				_input.text = (treeData.data as AITalkingData).Content;
				// Preview needs both some text and a character on the current AI.
				if (string.IsNullOrEmpty(_input.text) || AIManager.Instance.CurrentAI.character == null)
				{
					_previewBtn.interactable = false;
				}
				_input.onValueChanged.AddListener(OnInputChanged);
				_input.onEndEdit.AddListener(OnEndEdit);
			}

		}
		#endregion

		public void SetNumber(int pageNumber, bool isActivateInput)
		{
			// Only the first item decides delete and drag availability: with fewer than two talks
			// it hides the delete button, its separator and the drag handle, so the sole line
			// cannot be removed or moved.
			if (pageNumber == 1)
			{
				if (AITalkingDataManager.Instance.TalkList.Count < 2)
				{
					_deleteBtn.gameObject.SetActive(false);
					_line.gameObject.SetActive(false);
					_dragUI.gameObject.SetActive(false);
					_canDrag = false;
				}
				else
				{
					_deleteBtn.gameObject.SetActive(true);
					_line.gameObject.SetActive(true);
					_dragUI.gameObject.SetActive(true);
					_canDrag = true;
				}
			}
			else
			{
				// For later items, isActivateInput puts the caret into the field.
				if (isActivateInput)
				{
					_input.ActivateInputField();
				}

			}

			if (_numberUI != null)
			{
				// A negative number shows an empty label, but the object name still takes the
				// number.
				_numberUI.text = pageNumber < 0 ? "" : pageNumber.ToString();
			}
			_index = pageNumber;
			gameObject.name = pageNumber.ToString();
		}

        protected override void DestoryItem()
		{
			base.DestoryItem();
			treeData = null;
		}

		public void GotFocus()
		{
			// While focused, keyboard events for this object go to OnKeyboardEventListener, which
			// maps only the undo and redo shortcuts to the global UndoRedoManager.
			KeyboardInputControl.Instance.AddResponseKeyboardTarget(gameObject, OnKeyboardEventListener);
		}
		public void LostFocus()
		{
			KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(gameObject);
		}

		private void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
		{
			if (null != eventinfo)
			{
				if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
				{
					UndoRedoManager.Instance.Undo();
				}
				else if(ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo,eventinfo))
				{
					UndoRedoManager.Instance.Redo();
				}
			}
		}
        void SetLanguage()
        {
            _inputPlaceHolderText.text = MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AITalkDefaultText");
        }
        private void OnInputChanged(string text)
		{
			// Newlines are removed and the stripped text is assigned back; that assignment raises
			// onValueChanged again, so the else branch then runs on the cleaned text.
			if (text.Contains("\n"))
			{
				string s = text.Replace("\n", "");
				_input.text = s;
			}
			else
			{
				//处理撤销重做
				if (treeData.data is AITalkingData)
				{
					if (AITalkingDataManager.Instance.TalkList.Contains(treeData.data as AITalkingData))
					{
						// Stopping the previous task turns rapid typing into one undo step: with
						// keystrokes 0.1 s apart, only the task started by the last keystroke
						// outlives its 0.3 s wait.
						if (_task != null)
						{
							_task.Stop();
						}
						if (_addunDoRedo)
						{
							_task = Task.CreateTask(AddUndoRedo(text), true);
						}
						else
						{
							// This branch runs for text written by OnDataChanged: no step is
							// recorded, the caret moves to the end and recording is switched back
							// on.
							_input.MoveTextEnd(false);
							_addunDoRedo = true;
						}
					}
					else
					{
						// A talk not yet in the list is added on its first edit instead of
						// recording an undo step.
						AITalkingDataManager.Instance.TalkList.Add(treeData.data as AITalkingData);
					}
					_previewBtn.interactable = true;
					// Any edit stops the AI's current playback.
					AIManager.Instance.AIStop(true);
				}
				if (string.IsNullOrEmpty(text))
				{
					_previewBtn.interactable = false;
				}
				_lastContent = text;
			}
		}

		private IEnumerator AddUndoRedo(string content)
		{
			yield return new WaitForSeconds(0.3f);

			AITalkingData afterContent = new AITalkingData();
			afterContent.Clone(treeData.data as AITalkingData);
			afterContent.UpdateContent(content);
			// After the wait, the operation is registered with the new content, and only then is
			// the content applied to the data.
			_undoredo = new UndoRedoAITalkDataContentChange(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, treeData.data as AITalkingData, content);
			UndoRedoManager.Instance.AddOperation(_undoredo);
			
			
			(treeData.data as AITalkingData).UpdateContent(content);
		}

		private void OnEndEdit(string content)
		{
			// Records a step only when the final text differs from the last value seen by
			// OnInputChanged.
			if (!content.Equals(_lastContent))
			{
				UndoRedoAITalkDataContentChange _undoredo = new UndoRedoAITalkDataContentChange(FileManager.Instance.CurrentFile, FileManager.Instance.CurrentFile.CurrentPage, treeData.data as AITalkingData, content);
				UndoRedoManager.Instance.AddOperation(_undoredo);
				(treeData.data as AITalkingData).UpdateContent(content);
			}
		}

		private void OnDataChanged(AITalkingData data)
		{
			// Only a notification about this item's own data is applied; the false/true pair
			// around the assignment keeps it from being recorded as an undo step.
			if(treeData?.data is AITalkingData && data == treeData.data as AITalkingData)
			{
				_addunDoRedo = false;
				_input.text = data.Content;
				_addunDoRedo = true;
			}
		}


		#region 文本框操作
		private void OnPreviewButtonClick()
		{
			if (string.IsNullOrEmpty(_input.text))
				return;

			AIManager.Instance.AISpeak(treeData.data as AITalkingData, null);
		}

		private void OnDeleteButtonClick()
		{
			if (AITalkingDataManager.Instance.TalkList.Contains(treeData.data as AITalkingData))
			{
				//添加REDO UNDO 操作
				UndoRedoAITalkDataDelete undo = new UndoRedoAITalkDataDelete(FileManager.Instance.CurrentFile,FileManager.Instance.CurrentFile.CurrentPage, treeData.data as AITalkingData,_index -1);
				UndoRedoManager.Instance.AddOperation(undo);
				AITalkingDataManager.Instance.RemoveTalkData(treeData.data as AITalkingData);
			}
		}
		#endregion

		#region 光标处理
		public void OnInputPointerDown(BaseEventData eventData)
		{
			_isEditing = true;
			// The I-beam cursor is bound to this object with priority 50; OnInputPointerExit
			// removes it only if a press here set it.
			CursorManager.Enqueue(new CursorInfo { cursorStyle = CursorStyle.Input_V, bindObj = this.gameObject, priority = 50 });
		}
		public void OnInputSelect(BaseEventData eventData)
		{
			_inputPlaceHolder.SetActive(false);
		}

		public void OnInputDeselect(BaseEventData eventData)
		{
			_inputPlaceHolder.SetActive(true);
			// On losing selection the view scrolls back to the start of the text.
			_input.MoveTextStart(false);
		}
		public void OnInputPointerExit(BaseEventData eventData)
		{
			if (_isEditing)
			{
				CursorManager.Dequeue(CursorStyle.Input_V);
				_isEditing = false;
			}
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			// The hand cursor appears only when dragging is allowed and the pointer is over the
			// drag handle or the number label.
			if (_canDrag && (eventData.hovered.Contains(_dragUI) || eventData.hovered.Contains(_numberUI.gameObject)))
			{
				_isHovering = true;
				CursorManager.Enqueue(new CursorInfo { cursorStyle = CursorStyle.Hand, bindObj = this.gameObject, priority = 50 });
			}
			base.OnPointerEnter(eventData);
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			// During a drag the hand cursor stays when the pointer leaves; OnEndDrag removes it
			// instead.
			if (!IsDraging)
			{
				if (_isHovering)
				{
					CursorManager.Dequeue(CursorStyle.Hand);
					_isHovering = false;
				}
			}
			base.OnPointerExit(eventData);
		}
		#endregion

		public override void OnBeginDrag(PointerEventData eventData)
		{
			// Drags are ignored entirely while the item is the only entry.
			if (!_canDrag)
				return;
			base.OnBeginDrag(eventData);
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (!_canDrag)
				return;
			if (_isHovering)
			{
				CursorManager.Dequeue(CursorStyle.Hand);
				_isHovering = false;
			}
			base.OnEndDrag(eventData);
		}

		private void OnGenerateCompleted()
		{
			// After generation finishes, preview availability again follows whether the field has
			// text.
			_previewBtn.interactable = !string.IsNullOrEmpty(_input.text);
		}
	}
}
