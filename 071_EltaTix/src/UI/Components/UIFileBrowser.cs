using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix.UI.Components
{
    /// <summary>
    /// The hyperlink dialog's file or web-page picker: a path field (PathContainer/PathInputField) whose text
    /// is the link, and the folder of the file it points at with that folder's files. Typing reports the
    /// path; submitting the field submits the link.
    /// </summary>
    public class UIFileBrowser : MonoBehaviour
    {
        public event Action onFileBrowserSubmitEvent;

        public event Action<string> onInputFieldChanged;

        /// <summary>
        /// The folder shown and its files (after GotoFile).
        /// </summary>
        public string CurrentDirectory { get; private set; }

        public string[] Files { get; private set; }

        private InputField _pathInputField;

        public void Init()
        {
            if (_pathInputField == null)
            {
                Transform input = transform.Find("PathContainer/PathInputField");
                if (input != null)
                {
                    _pathInputField = input.GetComponent<InputField>();
                }
                if (_pathInputField != null)
                {
                    _pathInputField.onValueChanged.AddListener(OnPathChanged);
                    _pathInputField.onSubmit.AddListener(OnPathSubmit);
                }
            }
            Files = new string[0];
        }

        public string GetPathText()
        {
            return _pathInputField != null ? _pathInputField.text : string.Empty;
        }

        public void SetPathInputFieldText(string text)
        {
            if (_pathInputField != null)
            {
                _pathInputField.text = text ?? string.Empty;
            }
        }

        /// <summary>
        /// Puts the caret after the last character of the path.
        /// </summary>
        public void SetInputFieldSelectLastPos()
        {
            if (_pathInputField != null)
            {
                _pathInputField.ActivateInputField();
                _pathInputField.caretPosition = _pathInputField.text.Length;
            }
        }

        /// <summary>
        /// Shows the folder of the file, with its files, and the file's path in the field.
        /// </summary>
        public void GotoFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return;
            }
            CurrentDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Files = Directory.GetFiles(CurrentDirectory);
            Array.Sort(Files, StringComparer.OrdinalIgnoreCase);
            SetPathInputFieldText(filePath);
        }

        private void OnPathChanged(string path)
        {
            if (onInputFieldChanged != null)
            {
                onInputFieldChanged(path);
            }
        }

        private void OnPathSubmit(string path)
        {
            if (onFileBrowserSubmitEvent != null)
            {
                onFileBrowserSubmitEvent();
            }
        }
    }
}
