/*
 * Describes one remembered file: its path, fixed at construction, plus a pin flag, name, time and
 * thumbnail path that can change. Each changeable setter raises OnPropertyChanged only when the
 * value really differs, which is what lets a holding collection re-sort and persist. Comparison
 * defines the list order: pinned entries first, then newest first.
 */
using System;
using System.IO;

namespace PriviZo.Components.RecentFileList
{
    [Serializable]
    public class RecentFile
    {
        private bool _isPinned;
        private DateTime _lastModifiedTime;
        private string _name;
        private string _thumbnailFilePath;

        public RecentFile()
        {
            
        }

        public RecentFile(string filePath)
        {
            if(string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(filePath);

            FilePath = filePath;
            LastModifiedTime = DateTime.Now;
        }

        public RecentFile(string filePath, DateTime lastModifiedTime)
        {
            if (string.IsNullOrEmpty(filePath)) throw new ArgumentNullException(filePath);

            FilePath = filePath;
            LastModifiedTime = lastModifiedTime;
        }

        /// <summary>
        /// Checks the disk on every read, so the answer can change between calls.
        /// </summary>
        public bool IsReachable => File.Exists(FilePath);

        public bool IsPinned
        {
            get => _isPinned;
            set
            {
                if(_isPinned == value) return;
                _isPinned = value;
                OnPropertyChanged?.Invoke(this);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if(_name == value) return;
                _name = value;
                OnPropertyChanged?.Invoke(this);
            }
        }

        public DateTime LastModifiedTime
        {
            get => _lastModifiedTime;
            set
            {
                if(_lastModifiedTime == value) return;
                _lastModifiedTime = value;
                OnPropertyChanged?.Invoke(this);
            }
        }

        public string FilePath { get; }

        public string ThumbnailFilePath
        {
            get => _thumbnailFilePath;
            set
            {
                if(_thumbnailFilePath == value) return;
                _thumbnailFilePath = value;
                OnPropertyChanged?.Invoke(this);
            }
        }

        /// <summary>
        /// Not serialized, so stored data carries no subscribers and a loaded file has none until a
        /// collection subscribes to it.
        /// </summary>
        [field: NonSerialized]
        public event Action<RecentFile> OnPropertyChanged;
        protected void OnPropertyChangedEvent()
        {
            OnPropertyChanged?.Invoke(this);
        }
        protected bool Equals(RecentFile other)
        {
            // Compares every field, so two entries for the same path differ once one is pinned or
            // renamed.
            return _isPinned == other._isPinned && _lastModifiedTime.Equals(other._lastModifiedTime) && string.Equals(_name, other._name) && string.Equals(FilePath, other.FilePath) && string.Equals(ThumbnailFilePath, other.ThumbnailFilePath);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((RecentFile) obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the path; objects equal by the Equals above share a path, so equal
            // objects hash alike.
            var hashCode = (FilePath != null ? FilePath.GetHashCode() : 0);
            return hashCode;
        }

        public static int Comparison(RecentFile a, RecentFile b)
        {
            // When both share a pin state the times decide, with arguments swapped so newer sorts
            // first: a at 10:00 and b at 9:00 gives Compare(9:00, 10:00) below zero, so a comes
            // first; otherwise the pinned one leads.
            if (a.IsPinned == b.IsPinned)
                return DateTime.Compare(b.LastModifiedTime, a.LastModifiedTime);
            else if (a.IsPinned)
                return -1;
            else if (b.IsPinned)
                return 1;
            else
                return 0;
        }
    }
}
