using System;
using System.Collections.Generic;

namespace HDAvatarEditer
{
    /// <summary>
    /// One part load of a role: the files it downloaded and the modifiers backed up before it.
    /// It is the load's subscription: disposing it (when the load ends) puts the backed-up
    /// modifiers back on the role.
    /// </summary>
    public class CharacterWorker : IDisposable
    {
        public List<string> LoadedFiles { get; private set; }
        public List<BackUpData> BackUps { get; private set; }
        bool disposed;

        public CharacterWorker(List<string> loadedFiles, List<BackUpData> backUps)
        {
            LoadedFiles = loadedFiles;
            BackUps = backUps;
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            if (BackUps != null)
                BackUps.ForEach(b => b.Restore());
        }
    }
}
