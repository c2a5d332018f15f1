/*
 * Keeps recent files in two structures that must stay in step: a path-keyed dictionary for lookup
 * and a list held in display order. Each add goes through AddInternal, which first drops any entry
 * with the same path. The list is then sorted with RecentFile.Comparison and trimmed from its tail
 * to the record limit. The collection subscribes to each held file's change event, so editing a
 * file re-sorts the list. Adds, removals, sorts and property changes are passed on through the
 * four events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace PriviZo.Components.RecentFileList.Collection
{
    class RecentFileCollection
    {
        private readonly Dictionary<string, RecentFile> _dictFiles = new Dictionary<string, RecentFile>();
        private readonly List<RecentFile> _files = new List<RecentFile>();
        /// <summary>
        /// Zero or less means no limit; see ClearOverflowFiles.
        /// </summary>
        private int _maxAmountOfRecords;
    
        public ReadOnlyCollection<RecentFile> AllFiles => _files.AsReadOnly();

        public event Action<RecentFile> FileAddedEvent;
        public event Action<RecentFile> FileRemovedEvent;
        public event Action<RecentFile> FilePropertyChangedEvent;
        public event Action OrderChangedEvent;
    
        public int MaxAmountOfRecords
        {
            get => _maxAmountOfRecords;
            set
            {
                if (_maxAmountOfRecords == value) return;

                _maxAmountOfRecords = value;
                // Raising the limit removes nothing; lowering it trims the tail at once.
                ClearOverflowFiles();
            }
        }
    
        public void Add(RecentFile file)
        {
            if(file == null) throw new ArgumentNullException(nameof(file));
            AddInternal(file);
            Sort();
            ClearOverflowFiles();
        }

        public void Add(List<RecentFile> files)
        {
            // Sorting and trimming run once after the whole batch, so with a limit of 3 and 5
            // incoming files only the top 3 by order stay.
            foreach (var file in files) AddInternal(file);
            Sort();
            ClearOverflowFiles();
        }

        public void Remove(RecentFile file)
        {
            if(file == null) throw new ArgumentNullException(nameof(file));
            // The membership check uses RecentFile.Equals, which compares every field, not the
            // path alone.
            if(!_files.Contains(file)) throw new KeyNotFoundException("File " + file.FilePath + " do not exist.");
            RemoveInternal(file);
        }

        public void RemoveInvalid()
        {
            RemoveUnReachableFiles();
        }

        public void RemoveAll()
        {
            while(_files.Count > 0) RemoveInternal(_files[0]);
        }
    
        public bool Contains(string filePath)
        {
            return _dictFiles.ContainsKey(filePath);
        }
    
        public RecentFile Get(string filePath)
        {
            _dictFiles.TryGetValue(filePath, out var file);
            return file;
        }

        public void Refresh()
        {
            Sort();
        }

        private void AddInternal(RecentFile file)
        {
            // Re-adding a path replaces the old object, so FileRemovedEvent for it fires before
            // FileAddedEvent for the new one.
            RemoveIdentity(file);
            _dictFiles[file.FilePath] = file;
            _files.Add(file);
            file.OnPropertyChanged += OnFilePropertyChanged;
            FileAddedEvent?.Invoke(file);
        }

        private void RemoveIdentity(RecentFile file)
        {
            if(Contains(file.FilePath)) RemoveInternal(_dictFiles[file.FilePath]);
        }

        private void RemoveInternal(RecentFile file)
        {
            _dictFiles.Remove(file.FilePath);
            _files.Remove(file);
            file.OnPropertyChanged -= OnFilePropertyChanged;
            FileRemovedEvent?.Invoke(file);
        }

        private void RemoveUnReachableFiles()
        {
            // Walks backwards so removing an entry does not shift the ones still to be visited.
            for (var i = _files.Count - 1; i >= 0;  --i)
            {
                RecentFile file = _files[i];
                if (file.IsReachable) continue;
                RemoveInternal(file);
            }
        }
    
        private void ClearOverflowFiles()
        {
            if (MaxAmountOfRecords <= 0) return;

            // The list is sorted, so the tail holds the lowest-ranked entries, oldest unpinned
            // ones before any pinned; with a limit of 3 and 5 files, overflow is 2 and the last
            // two go.
            var overflowAmount = _files.Count - _maxAmountOfRecords;
            for (var i = 0; i < overflowAmount; ++i)
                RemoveInternal(_files[_files.Count - 1]);
        }

        private void OnFilePropertyChanged(RecentFile rencentFile)
        {
            Sort();
            FilePropertyChangedEvent?.Invoke(rencentFile);
        }

        private void Sort()
        {
            _files.Sort(RecentFile.Comparison);
            OrderChangedEvent?.Invoke();
        }
    }
}
