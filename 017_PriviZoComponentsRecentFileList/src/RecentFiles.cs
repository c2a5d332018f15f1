/*
 * Public front for the recent-file list: it wraps a RecentFileCollection, forwards its events, and
 * writes the whole list through an IPersistentStorage after every change. Load must run first;
 * Save and each mutating call check for it, so an empty list never overwrites stored data. Changes
 * to a held file's properties reach OnFilePropertyChanged and are saved the same way. Contains and
 * Get read memory without that check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PriviZo.Components.RecentFileList.Collection;
using PriviZo.Components.RecentFileList.Storage;

namespace PriviZo.Components.RecentFileList
{
    public class RecentFiles
    {
        private readonly string _persistentPath;
        private readonly IPersistentStorage _persistentStorage;
        private readonly RecentFileCollection _files = new RecentFileCollection();
        private bool _isInitialized;

        /// <summary>
        /// Uses binary storage; a record limit of zero or less keeps every entry.
        /// </summary>
        public RecentFiles(string persistentPath, int maxAmountOfRecords = 0)
            :this(new BinaryStorage(), persistentPath, maxAmountOfRecords)
        {
        }

        public RecentFiles(IPersistentStorage persistentStorage, string persistentPath, int maxAmountOfRecords = 0)
        {
            // The FileInfo constructor throws on a null or empty path, so such a path fails here
            // rather than at the first save.
            CheckFilePathValide(persistentPath);
            _persistentStorage = persistentStorage ?? throw new ArgumentNullException(nameof(persistentStorage));
            _persistentPath = persistentPath;
            _files.MaxAmountOfRecords = maxAmountOfRecords;
            _files.FilePropertyChangedEvent += OnFilePropertyChanged;
        }

        public ReadOnlyCollection<RecentFile> AllFiles => _files.AllFiles;
        
        public event Action<RecentFile> FileAddedEvent
        {
            add => _files.FileAddedEvent += value;
            remove => _files.FileAddedEvent -= value;
        }

        public event Action<RecentFile> FileRemovedEvent
        {
            add => _files.FileRemovedEvent += value;
            remove => _files.FileRemovedEvent -= value;
        }

        public event Action OrderChangedEvent
        {
            add => _files.OrderChangedEvent += value;
            remove => _files.OrderChangedEvent -= value;
        }

        /// <summary>
        /// Runs once; after a load that succeeded later calls do nothing, so reloading from disk
        /// needs a new instance. A load that threw leaves the list uninitialized, to be loaded again.
        /// </summary>
        public void Load()
        {
            if (_isInitialized) return;
            // Clears whatever a failed earlier attempt may have added, so a retry starts empty.
            _files.RemoveAll();
            List<RecentFile> savedFiles = _persistentStorage.Load(_persistentPath);
            // Loaded entries are sorted and trimmed to the record limit, and FileAddedEvent fires
            // for each, but nothing is saved here.
            _files.Add(savedFiles);
            _isInitialized = true;
        }

        public void Save()
        {
            ThrowExceptionIfNotInitialized();
            // Writes a copy of the list in its current sorted order.
            _persistentStorage.Save(_files.AllFiles.ToList(), _persistentPath);
        }

        public void Add(RecentFile file)
        {
            ThrowExceptionIfNotInitialized();
            _files.Add(file);
            Save();
        }

        public void Remove(RecentFile file)
        {
            ThrowExceptionIfNotInitialized();
            _files.Remove(file);
            Save();
        }

        public void RemoveAll()
        {
            ThrowExceptionIfNotInitialized();
            _files.RemoveAll();
            Save();
        }

        public void RemoveInvalid()
        {
            ThrowExceptionIfNotInitialized();
            _files.RemoveInvalid();
            Save();
        }
    

        public bool Contains(string filePath)
        {
            return _files.Contains(filePath);
        }

        public RecentFile Get(string filePath)
        {
            return _files.Get(filePath);
        }

        public void Refresh()
        {
            ThrowExceptionIfNotInitialized();
            // Re-sorting raises OrderChangedEvent even when the order is unchanged, then the list
            // is written again.
            _files.Refresh();
            Save();
        }
    
        private void CheckFilePathValide(string filePath)
        {
            var unused = new FileInfo(filePath);
        }

        private void ThrowExceptionIfNotInitialized()
        {
            if(!_isInitialized) throw new ApplicationException("RecentFiles not initialized, invoke method Load to initialized. As a bonus, data loss is prevented!");
        }

        /// <summary>
        /// Runs when any held file's property changes, after the collection has re-sorted.
        /// </summary>
        private void OnFilePropertyChanged(RecentFile recentFile)
        {
            Save();
        }
    }
}
