/*
 * Edits one AI entrance or exit talk entry in the assistant panel, bound in Awake to the manager's
 * EnterTalk or ExitTalk object by the GameObject's name. The entry is either typed text, shown in
 * an InputField with a length counter, or an uploaded audio file, shown as a shortened file name
 * with a delete button that reverts it to default text. User changes from the disable toggle,
 * upload, delete and typing clone the data into undo operations around mutating the shared data
 * object. Toggling and typing also stop AI playback. Listeners are attached in OnEnable and
 * detached in OnDisable, and OnDataChange refreshes the widgets from the data without recording
 * new undo entries.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using EltaTix.UndoRedoOperations;
using PriviZo.UndoRedo;
using ND3DPPTCommon;
using GalroRo;
using AIAssistantComponent;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using PriviZo.InputEvent;
using SylaTec;
namespace EltaTix
{
    /// <summary>
    /// Implements IFocusable so the focus system can route Undo and Redo shortcut keys to this item
    /// while it has focus.
    /// </summary>
    public class AIAssistantEnterExitItem : MonoBehaviour, IFocusable
    {
        Toggle _disableToggle;
        Button _previewButton;
        Button _uploadAudioButton;
        Button _deletBtn;
        InputField _input;
        Text _text;
        Text _title;
        Text _textCounter;
        Image _bg;
        Color _btnColorNor;
        Color _textColorNor;
        Color _textColorDis;
        Sprite _spriteNor;
        Sprite _spriteDis;
        /// <summary>
        /// Set when a press lands on an editable input and the text cursor style was pushed, so
        /// OnPointerExit pops that cursor only if it was pushed.
        /// </summary>
        bool _isEditing;
        /// <summary>
        /// Pending debounced undo coroutine started by OnInputChanged; it is stopped and replaced
        /// on each new text change.
        /// </summary>
        Task _task;
        /// <summary>
        /// When false, the next OnInputChanged treats the text change as coming from the data
        /// rather than the user, records no undo entry and resets the flag to true.
        /// </summary>
        private bool _addunDoRedo = true;
        /// <summary>
        /// Text as of the last change event or data load; OnEndEdit compares the final text against
        /// it before recording.
        /// </summary>
        private string _lastContent;
        private UndoRedoAITalkDataContentChange _undoredo;
        /// <summary>
        /// AI 入场/退场对话数据
        /// </summary>
        public AITalkingData data;

        Text _disableTglText;

        Text _btnUploadAudioText;

        Text _deleteText;


        private void Awake()
        {
            _bg = gameObject.GetComponent<Image>();
            _title = transform.FindComponent<Text>("Top/Title");
            _previewButton =
                transform.FindComponent<Button>("Top/PreviewButton", OnPreviewButtonClick);
            _uploadAudioButton =
                transform.FindComponent<Button>("Top/UpLoadAudio", OnUploadAudioClick);
            _deletBtn =
                transform.FindComponent<Button>("Delete", OnDeleteButtonClick);
            MouseHoverTip.AddMouseHoverTip(_previewButton.gameObject, MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_Tip_Preview"), TextAnchor.MiddleLeft);
            // Any name other than "Enter" binds the exit talk, so the GameObject name decides
            // which shared data object this item edits.
            if (transform.name.Equals("Enter"))
            {
                data = AITalkingDataManager.Instance.EnterTalk;
            }
            else
            {
                data = AITalkingDataManager.Instance.ExitTalk;
            }
            _disableToggle = transform.FindComponent<Toggle>("Top/DisableToggle");
            _input = transform.FindComponent<InputField>("InputField");
            _input.AddEventTrigger(EventTriggerType.PointerDown, OnPointerDown);
            _input.AddEventTrigger(EventTriggerType.PointerExit, OnPointerExit);
            _input.AddEventTrigger(EventTriggerType.Deselect, OnDeselect);
            _text = _input.textComponent;
            _textCounter = transform.FindComponent<Text>("InputField/TextCounter");


            // The toggle and both buttons must have children named "Label" or "Text"; SetLanguage
            // localises these labels and measures the first two.
            _disableTglText = _disableToggle.transform.Find("Label").GetComponent<Text>();
            _btnUploadAudioText = _uploadAudioButton.transform.Find("Text").GetComponent<Text>();
            _deleteText = _deletBtn.transform.Find("Text").GetComponent<Text>();

            // SetLanguage reads data.Type, so data must already be bound above before this call.
            SetLanguage();
            // Each time the text mesh is rebuilt, SetMyText swaps its spaces for non-breaking
            // ones.
            _text.RegisterDirtyVerticesCallback(SetMyText);

            ColorUtility.TryParseHtmlString("#63B3DEFF", out _textColorNor);
            ColorUtility.TryParseHtmlString("#FFFFFF", out _textColorNor);
            ColorUtility.TryParseHtmlString("#ABABAC", out _textColorDis);
            // Enabled and disabled background sprites come from the AI manager's asset bundle path
            // with the resolution suffix appended.
            _spriteNor = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "textfield-nor" + ScreenResolutionHelper.AddDirExtension);
            _spriteDis = LoadAssetsByAssetBundle.Instance.LoadAssetAndAutoUnload<Sprite>(AIManager.Instance.abPath, "textfield-dis" + ScreenResolutionHelper.AddDirExtension);

        }

        /// <summary>
        /// Removes this item from the focus system so shortcut keys stop being routed to a
        /// destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            FocusControl.Instance.LostFocus(this);
        }

        private void OnEnable()
        {
            // Each enable starts in user-edit mode.
            _addunDoRedo = true;
            // The toggle means disabled, so it is the inverse of IsActive; its listener is not
            // attached yet, so this assignment records no undo entry.
            _disableToggle.isOn = !data.IsActive;
            UpdateUI(_disableToggle.isOn);
            if (data.ContentType == AIAssistantComponent.AIContentType.Text)
            {
                // The text is set before the onValueChanged listener is attached, so loading data
                // neither starts a debounced undo nor stops playback.
                _lastContent = data.Content;
                _input.text = data.Content;
                _deletBtn.gameObject.SetActive(false);


                // Keeps the part after '/' as the limit: for "12/200" and a 5-character text the
                // counter becomes "5/200". The counter text must contain a '/' or indexing [1]
                // throws.
                string[] _contentlength = _textCounter.text.Split(new char[] { '/' });
                _textCounter.text = string.Format("{0}/{1}", _input.text.Length.ToString(), _contentlength[1]);
            }
            else
            {
                // File entries are shown one frame later through DoStrimFileNameInput, which reads
                // the input's width.
                Task.CreateTask(DoStrimFileNameInput(data.FileName), true);
            }
            _uploadAudioButton.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            _previewButton.interactable = GetPreviewInteractable();
            // Listeners are attached last, and OnDisable removes the same set.
            _input.onValueChanged.AddListener(OnInputChanged);
            _input.onEndEdit.AddListener(OnEndEdit);
            AIManager.Instance.OnGenerateCompleted += OnGenerateCompleted;
            AITalkingDataManager.Instance.OnDataChanged += OnDataChange;
            _disableToggle.onValueChanged.AddListener(OnDisableToggleChanged);
        }

        /// <summary>
        /// Waits one frame, then shows the file name with the change listener detached so the
        /// programmatic text does not start an undo record. The listener is reattached only while
        /// active and enabled, because if the item was disabled meanwhile OnDisable has already run
        /// and OnEnable will add it again.
        /// </summary>
        System.Collections.IEnumerator DoStrimFileNameInput(string fileName)
        {
            yield return null;
            _input.onValueChanged.RemoveListener(OnInputChanged);
            StrimFileNameInput(fileName);
            if (isActiveAndEnabled)
            {
                _input.onValueChanged.AddListener(OnInputChanged);
            }
        }
        private void OnDisable()
        {
            AIManager.Instance.OnGenerateCompleted -= OnGenerateCompleted;
            AITalkingDataManager.Instance.OnDataChanged -= OnDataChange;
            _disableToggle.onValueChanged.RemoveListener(OnDisableToggleChanged);
            _input.onValueChanged.RemoveListener(OnInputChanged);
            _input.onEndEdit.RemoveListener(OnEndEdit);
        }

        #region[自修改]

        /// <summary>
        /// Replacing ordinary spaces with U+00A0 keeps words joined when the Text component wraps
        /// lines. Assigning the text dirties it again, and the Contains check ends that repetition
        /// once no ordinary space remains.
        /// </summary>
        public void SetMyText()
        {
            if (_text.text.Contains(" "))
            {
                _text.text = _text.text.Replace(" ", "\u00A0");
            }
        }

        /// <summary>
        /// Preview needs the item enabled, some text in the input and a loaded character on the
        /// current AI.
        /// </summary>
        bool GetPreviewInteractable()
        {
            return !_disableToggle.isOn && !string.IsNullOrEmpty(_input.text) && AIManager.Instance.CurrentAI.character != null;
        }

        /// <summary>
        /// Only text entries have their input interactability changed here; file entries keep the
        /// locked input set by StrimFileNameInput.
        /// </summary>
        void UpdateUI(bool isDisable)
        {
            if (data.ContentType == AIAssistantComponent.AIContentType.Text)
            {
                _input.interactable = !isDisable;
            }
            _previewButton.interactable = GetPreviewInteractable();
            _uploadAudioButton.interactable = !isDisable;
            _deletBtn.interactable = !isDisable;
            if (isDisable)
            {
                _bg.sprite = _spriteDis;
                _input.textComponent.color = _textColorDis;
                _title.color = _textColorDis;
            }
            else
            {
                _bg.sprite = _spriteNor;
                _input.textComponent.color = _textColorNor;
                _title.color = _textColorNor;
            }
        }

        void SetLanguage()
        {
            if (data.Type == AIAssistantComponent.AITalkingDataType.Enter)
            {
                _title.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIEnterTitle");
            }
            else if (data.Type == AIAssistantComponent.AITalkingDataType.Exit)
            {
                _title.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_AIExitTitle");
            }
            // Widths are measured before and after localisation so the toggle and upload button
            // can grow or shrink by the difference.
            float lengthBefore = ComputeTextLength(_disableTglText);
            float toggleBtnLengthBefore = ComputeTextLength(_btnUploadAudioText);
            _disableTglText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_toggleAIDisable");
            _btnUploadAudioText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_BtnUploadAudio");
            _deleteText.text = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("AIAssistantEdit_Tip_DeleteTalk");
            float lengthAfter = ComputeTextLength(_disableTglText);
            float toggleBtnLengthAfter = ComputeTextLength(_btnUploadAudioText);

            var mask = _disableToggle.transform as RectTransform;
            var mask2 = _uploadAudioButton.transform as RectTransform;


            // Example: the toggle label goes from 40 to 60 and the upload label from 50 to 70. The
            // toggle widens by 20, while the upload button widens by 20 + 20 = 40 and its anchored
            // x drops by 40, covering its own growth plus the toggle's.
            float changeToggleBtn = lengthAfter - lengthBefore;
            float changeToggleBtn2 = toggleBtnLengthAfter - toggleBtnLengthBefore + changeToggleBtn;
            mask.sizeDelta = mask.sizeDelta + new Vector2(changeToggleBtn, 0);
            mask2.sizeDelta = mask2.sizeDelta + new Vector2(changeToggleBtn2, 0);
            mask2.anchoredPosition = mask2.anchoredPosition - new Vector2(changeToggleBtn2, 0);

        }

        /// <summary>
        /// Preferred single-line width of the label's current text, measured with the label's own
        /// font settings and no size limit.
        /// </summary>
        float ComputeTextLength(Text textcomponent)
        {
            TextGenerationSettings settings = textcomponent.GetGenerationSettings(Vector2.zero);
            TextGenerator generator = new TextGenerator();
            return generator.GetPreferredWidth(textcomponent.text,settings);
        }
        /// <summary>
        /// Switches the widgets to file mode: shows the delete button, writes the file name and
        /// trims it with an ellipsis, locks the input and zeroes the counter. Width example: an
        /// input 300.4 wide rounds to 300, leaving 240 for the text.
        /// </summary>
        void StrimFileNameInput(string fileName)
        {
            _deletBtn.gameObject.SetActive(true);
            int maskWidth = Mathf.RoundToInt((_input.transform as RectTransform).rect.width) - 60;
            _input.text = fileName;
            _text.SetTextWithEllipsis(maskWidth, _input);
            _input.interactable = false;


            string[] _contentlength = _textCounter.text.Split(new char[] { '/' });
            _textCounter.text = string.Format("{0}/{1}", 0, _contentlength[1]);
        }
        /// <summary>
        /// isDisable is the toggle value, the inverse of IsActive. Both snapshots are cloned from
        /// the unchanged data and only afterData gets the new flag, so the undo operation holds the
        /// old and new state before data itself is updated.
        /// </summary>
        void OnDisableToggleChanged(bool isDisable)
        {
            UpdateUI(isDisable);
            _uploadAudioButton.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
            AITalkingData afterData = new AITalkingData();
            AITalkingData beforeData = new AITalkingData();
            beforeData.Clone(data);
            afterData.Clone(data);
            afterData.IsActive = !isDisable;
            UndoRedoAITalkDataChange undoRedoAITalkDataChange =
                new UndoRedoAITalkDataChange(FileManager.Instance.CurrentFile,
                    FileManager.Instance.CurrentFile.CurrentPage,
                    AIManager.Instance.CurrentAI,
                    data,
                    afterData,
                    beforeData
                    );
            UndoRedoManager.Instance.AddOperation(undoRedoAITalkDataChange);
            data.IsActive = !isDisable;
            OnDataChanged();

        }


        /// <summary>
        /// The guard reads the input, not data, so a file entry showing its file name still passes
        /// it.
        /// </summary>
        void OnPreviewButtonClick()
        {
            if (string.IsNullOrEmpty(_input.text))
            {
                return;
            }
            AIManager.Instance.AISpeak(data);
        }

        /// <summary>
        /// Requires an open file and page, which the undo operation is created with; an empty path
        /// from the picker leaves everything unchanged.
        /// </summary>
        void OnUploadAudioClick()
        {
            if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
            {
                string filter = FileExtendHelper.Instance.GetActionAudioFilter();
                string resPath = FilePickerUtility.OpenFilePicker(filter, "", "选择文件");
                if (!string.IsNullOrEmpty(resPath))
                {
                    AITalkingData afterData = new AITalkingData();
                    AITalkingData beforeData = new AITalkingData();
                    beforeData.Clone(data);
                    // The type switches to File and the previous audio is removed before the new
                    // file is stored.
                    data.ContentType = AIAssistantComponent.AIContentType.File;
                    AITalkingDataManager.Instance.DeleteAudio(data);
                    // afterData is only filled inside this callback, taking the stored uid as
                    // content and the picked file's name.
                    AITalkingDataManager.Instance.StoreAudio(data, resPath, (path, uid) =>
                    {
                        data.UpdateContent(uid);
                        data.FileName = System.IO.Path.GetFileName(resPath);
                        afterData.Clone(data);
                        StrimFileNameInput(data.FileName);
                    });
                    UndoRedoAITalkDataChange undoRedoAITalkDataChange =
                         new UndoRedoAITalkDataChange(FileManager.Instance.CurrentFile,
                             FileManager.Instance.CurrentFile.CurrentPage,
                             AIManager.Instance.CurrentAI,
                             data,
                             afterData,
                             beforeData
                             );
                    UndoRedoManager.Instance.AddOperation(undoRedoAITalkDataChange);
                }
            }
        }

        /// <summary>
        /// Reverts a file entry to text: removes its audio, restores the default enter or exit
        /// line, unlocks the input, hides the delete button and records the change for undo.
        /// </summary>
        void OnDeleteButtonClick()
        {
            AITalkingData afterData = new AITalkingData();

            AITalkingData beforeData = new AITalkingData();
            beforeData.Clone(data);
            AITalkingDataManager.Instance.DeleteAudio(data);
            data.ContentType = AIAssistantComponent.AIContentType.Text;
            string defaultTalking = string.Empty;
            if (data.Type == AIAssistantComponent.AITalkingDataType.Enter)
            {
                defaultTalking = AIManager.Instance.defaultEnter;
            }
            else
            {
                defaultTalking = AIManager.Instance.defaultExit;
            }
            data.UpdateContent(defaultTalking);
            afterData.Clone(data);
            _input.text = data.Content;
            _input.interactable = true;
            _deletBtn.gameObject.SetActive(false);
            UndoRedoAITalkDataChange undoRedoAITalkDataChange =
                         new UndoRedoAITalkDataChange(FileManager.Instance.CurrentFile,
                             FileManager.Instance.CurrentFile.CurrentPage,
                             AIManager.Instance.CurrentAI,
                             data,
                             afterData,
                             beforeData
                             );
            UndoRedoManager.Instance.AddOperation(undoRedoAITalkDataChange);
        }

        /// <summary>
        /// Runs on every text change. User typing is debounced: each call stops the pending task
        /// and starts a new 0.3 s one, so a burst of keystrokes yields one undo entry with the
        /// final text.
        /// </summary>
        void OnInputChanged(string text)
        {
            _previewButton.interactable = GetPreviewInteractable();
            if (data.ContentType == AIAssistantComponent.AIContentType.Text)
            {
                string[] contentlegth = _textCounter.text.Split(new char[] { '/' });
                _textCounter.text = string.Format("{0}/{1}", text.Length.ToString(), contentlegth[1]);
            }
            _task?.Stop();
            if (_addunDoRedo)
            {
                _task = Task.CreateTask(AddUndoRedo(text), true);
            }
            else
            {
                // A change pushed from data records nothing; the caret moves to the end and the
                // flag returns to true for the next user edit.
                _input.MoveTextEnd(false);
                _addunDoRedo = true;
            }
            _lastContent = text;
            OnDataChanged();
        }

        /// <summary>
        /// Applies a change announced by the data manager to the widgets, only when the changed
        /// object is this item's data reference.
        /// </summary>
        void OnDataChange(AITalkingData obj)
        {
            if (obj == data)
            {
                // Clearing the flag makes the OnInputChanged fired by the text assignment skip
                // undo recording. It is set back below in case the text was unchanged and no
                // change event fired.
                _addunDoRedo = false;
                if (data.ContentType == AIAssistantComponent.AIContentType.Text)
                {
                    _deletBtn.gameObject.SetActive(false);
                    _input.text = data.Content;
                    _input.interactable = true;
                }
                else
                {
                    StrimFileNameInput(data.FileName);
                }
                _addunDoRedo = true;
                // The toggle is updated without OnDisableToggleChanged, so no undo entry is added.
                _disableToggle.onValueChanged.RemoveListener(OnDisableToggleChanged);
                _disableToggle.isOn = !data.IsActive;
                _disableToggle.onValueChanged.AddListener(OnDisableToggleChanged);
                UpdateUI(_disableToggle.isOn);
                _uploadAudioButton.GetComponent<MultiSelectBehaviour>()?.RefreshSelectionState();
                OnDataChanged();
            }
        }

        /// <summary>
        /// Runs only if no later text change stopped it within 0.3 s; it records the content change
        /// for the current file and page, then writes the text into data only for text entries.
        /// </summary>
        IEnumerator<WaitForSeconds> AddUndoRedo(string content)
        {
            yield return new WaitForSeconds(0.3f);
            AITalkingData afterContent = new AITalkingData();
            afterContent.Clone(data);
            afterContent.UpdateContent(content);
            _undoredo = new UndoRedoAITalkDataContentChange(
                                       FileManager.Instance.CurrentFile,
                                           FileManager.Instance.CurrentFile.CurrentPage,
                                           data,
                                           content);
            UndoRedoManager.Instance.AddOperation(_undoredo);

            if (data.ContentType == AIAssistantComponent.AIContentType.Text)
            {
                data.UpdateContent(content);
            }
        }

        /// <summary>
        /// Records a final content change when editing ends with text different from _lastContent,
        /// which OnInputChanged updates on every change.
        /// </summary>
        void OnEndEdit(string content)
        {
            if (!content.Equals(_lastContent))
            {
                UndoRedoAITalkDataContentChange undoRedoAITalkContentChange = new UndoRedoAITalkDataContentChange(
                                        FileManager.Instance.CurrentFile,
                                            FileManager.Instance.CurrentFile.CurrentPage,
                                            data,
                                            content);
                UndoRedoManager.Instance.AddOperation(undoRedoAITalkContentChange);

                if (data.ContentType == AIAssistantComponent.AIContentType.Text)
                {
                    data.UpdateContent(content);
                }
            }
        }

        /// <summary>
        /// 更改有聊天内容时，停止ai播放
        /// </summary>
        void OnDataChanged()
        {
            AIManager.Instance.AIStop(true);
        }

        /// <summary>
        /// Pushes the text-input cursor style at priority 50, bound to this GameObject, only when
        /// the input can be edited.
        /// </summary>
        public void OnPointerDown(BaseEventData eventData)
        {
            if (_input.interactable)
            {
                _isEditing = true;
                CursorSystem.CursorManager.Enqueue(new CursorSystem.CursorInfo { cursorStyle = CursorSystem.CursorStyle.Input_V, bindObj = gameObject, priority = 50 });
            }
        }

        /// <summary>
        /// Pops that cursor only if this item pushed it, so an exit without a prior press leaves
        /// the cursor queue alone.
        /// </summary>
        public void OnPointerExit(BaseEventData eventData)
        {
            if (_isEditing)
            {
                CursorSystem.CursorManager.Dequeue(CursorSystem.CursorStyle.Input_V);
                _isEditing = false;
            }
        }
        /// <summary>
        /// Moving the caret to the start on deselect shows the beginning of long text.
        /// </summary>
        void OnDeselect(BaseEventData obj)
        {
            _input.MoveTextStart(false);
        }

        /// <summary>
        /// Preview depends on the current AI having a character, which may differ once generation
        /// completes.
        /// </summary>
        void OnGenerateCompleted()
        {
            _previewButton.interactable = GetPreviewInteractable();
        }

        /// <summary>
        /// Registers this GameObject for keyboard events while focused; LostFocus removes it.
        /// </summary>
        public void GotFocus()
        {
            KeyboardInputControl.Instance.AddResponseKeyboardTarget(this.gameObject, OnKeyboardEventListener);
        }

        public void LostFocus()
        {
            KeyboardInputControl.Instance.RemoveResponseKeyboardTarget(this.gameObject);
        }
        /// <summary>
        /// Null events are ignored; Undo is checked before Redo and at most one of them runs per
        /// event.
        /// </summary>
        void OnKeyboardEventListener(KeyboardManager.ResonseInfo eventinfo)
        {
            if (eventinfo != null)
            {
                if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Undo, eventinfo))
                {
                    UndoRedoManager.Instance.Undo();//撤销
                    return;
                }
                else if (ShortcutKeysManager.Instance.GetShortcutKeysPressed(ShortcutKeysManager.ShortcutKeysFunctionName.Redo, eventinfo))
                {
                    UndoRedoManager.Instance.Redo();//重做
                    return;
                }
            }
        }
        #endregion
    }
}
