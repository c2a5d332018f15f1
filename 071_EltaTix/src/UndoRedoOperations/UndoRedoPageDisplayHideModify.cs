/*
 * Records the shown or hidden state of a list of pages before and after an edit so the change can
 * be undone and redone. StartRecord keeps the page list and stores each page's IsShow. EndRecord
 * reads IsShow again for the same pages and then drops the list. Undo and Redo hand the chosen
 * dictionary's pages and flags to the file manager as two parallel lists.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.UndoRedo;
using PriviZo.PPTPage;
using SylaTec;
using GalroRo;
using System.Linq;

namespace EltaTix.UndoRedoOperations
{
    class UndoRedoPageDisplayHideModify : UndoRedoOperation
    {
        List<PageInstance> _pages = null;
        public Dictionary<PageInstance, bool> _startRecordPages = null;

        public Dictionary<PageInstance, bool> _endRecordPages = null;
        

        public void StartRecord(List<PageInstance> pages)
        {
            _pages = pages;
            if(_pages != null)
            {
                _startRecordPages = new Dictionary<PageInstance, bool>();
                for (int i = 0; i < _pages.Count; i++)
                {
                    // The indexer is used rather than Add, so a page listed twice keeps a single
                    // entry instead of throwing.
                    _startRecordPages[_pages[i]] = _pages[i].IsShow;
                }
            }
        }

        public void EndRecord()
        {
            if (_pages != null)
            {
                _endRecordPages = new Dictionary<PageInstance, bool>();
                for (int i = 0; i < _pages.Count; i++)
                {
                    var d = new PageData();
                    Tools.CopyField(_pages[i].pageData, d);
                    _endRecordPages[_pages[i]] = _pages[i].IsShow;
                }
            }
            // The list is cleared here, so calling EndRecord again without a new StartRecord
            // leaves the end record unchanged.
            _pages = null;
        }

        public override void Redo()
        {
            base.Redo();
            if (IsVaild())
            {
                SetUndoRedoData(_endRecordPages);
            }
        }

        public override void Undo()
        {
            base.Undo();
            if (IsVaild())
            {
                SetUndoRedoData(_startRecordPages);
            }
        }

        private void SetUndoRedoData(Dictionary<PageInstance, bool> pages)
        {
            // Keys and Values of the same unmodified dictionary enumerate in matching order, so
            // each flag lines up with its page.
            FileManager.Instance.SetPageDisplayHide(pages.Keys.ToList(), pages.Values.ToList());
        }

        public bool IsVaild()
        {
            return _startRecordPages != null && _endRecordPages != null;
        }
    }
}
