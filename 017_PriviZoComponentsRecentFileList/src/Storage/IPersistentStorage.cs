/*
 * Contract for writing the whole recent-file list to a path and reading it back.
 */
using System.Collections.Generic;

namespace PriviZo.Components.RecentFileList.Storage
{
    public interface IPersistentStorage
    {
        void Save(List<RecentFile> files, string savePath);
    
        List<RecentFile> Load(string savePath);
    
    }
}
