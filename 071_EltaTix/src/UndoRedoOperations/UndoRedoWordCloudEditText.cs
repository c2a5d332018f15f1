/*
 * Holds the word cloud text list from before and after an edit in the text dialog, and hands one
 * of them back to that dialog on undo or redo. Every record and replay goes through
 * WordCloudMenuBar.CloneText. Nothing happens when the dialog is not open or the matching record
 * is missing.
 */
using UnityEngine;
using PriviZo.UndoRedo;
using System.Collections.Generic;
using PriviZo.WordCloud;

namespace EltaTix.UndoRedoOperations
{
    public class UndoRedoWordCloudEditText : UndoRedoOperation
    {
        private List<WordCloudText> _startRecordData = null;
        private List<WordCloudText> _endRecordData = null;
        public void StartRecord(List<WordCloudText> data)
        {
            // A null argument leaves any earlier record in place.
            if (data != null)
            {
                _startRecordData = WordCloudMenuBar.CloneText(data);
            }
        }
        public void EndRecord(List<WordCloudText> data)
        {
            if (data != null)
            {
                _endRecordData = WordCloudMenuBar.CloneText(data);
            }
        }


        public override void Undo()
        {
            base.Undo();
            var dlgWordCloudEditText = UIManager.Instance.GetExistDlg<DlgWordCloudEditText>();
            if (dlgWordCloudEditText != null && _startRecordData != null)
            {
                // Passes a CloneText result rather than the stored list, so the stored list itself
                // is never handed to the dialog.
                dlgWordCloudEditText.OnDoUndo(WordCloudMenuBar.CloneText(_startRecordData));
            }
        }

        public override void Redo()
        {
            base.Redo();
            var dlgWordCloudEditText = UIManager.Instance.GetExistDlg<DlgWordCloudEditText>();
            if (dlgWordCloudEditText != null && _endRecordData != null)
            {
                dlgWordCloudEditText.OnDoRedo(WordCloudMenuBar.CloneText(_endRecordData));
            }
        }
    }
}
