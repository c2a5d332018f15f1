/*
 * Persists the recent-file list as a single BinaryFormatter stream at the given path. Save creates
 * a missing parent folder and serializes the whole list. Load returns an empty list when the file
 * does not exist, so a first run needs no file. Otherwise it deserializes through a binder that
 * limits which types can appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PriviZo.Components.RecentFileList.Storage
{
    class BinaryStorage : IPersistentStorage
    {
        public void Save(List<RecentFile> files, string savePath)
        {
            if (files == null) throw new ArgumentNullException(nameof(files));
            if(string.IsNullOrEmpty(savePath)) throw new ArgumentNullException(nameof(savePath));
            CreateDir(savePath);
            using (FileStream fs = File.Open(savePath, FileMode.OpenOrCreate))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, files);
            }
        }

        public List<RecentFile> Load(string savePath)
        {
            if(string.IsNullOrEmpty(savePath)) throw new ArgumentNullException(nameof(savePath));

            if (!File.Exists(savePath))
            {
                var emptyList = new List<RecentFile>();
                return emptyList;
            }

            using (FileStream fs = File.Open(savePath, FileMode.OpenOrCreate))
            {
                var bf = new BinaryFormatter();
                // Only RecentFile (or a subclass of it) and a List of it may be deserialized; any other type throws.
                bf.Binder = new RecentFileBinder();
                // The cast throws InvalidCastException if the stored root is a single RecentFile
                // rather than a list.
                var items = (List<RecentFile>)bf.Deserialize(fs);
                return items;
            }
        }

        private static void CreateDir(string savePath)
        {
            // A bare file name yields no directory part, so nothing is created and the path
            // resolves against the current directory.
            var dir = Path.GetDirectoryName(savePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// Matches on type name only, ignoring the assembly name. An entry may be a RecentFile subclass
        /// of the same assembly (the editor stores its RecentlyFileInfo).
        /// </summary>
        private sealed class RecentFileBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The exact name is checked first, before the broader lookup in the same assembly.
                if (typeName == typeof(RecentFile).FullName) return typeof(RecentFile);
                Type entry = typeof(RecentFile).Assembly.GetType(typeName);
                if (entry != null && typeof(RecentFile).IsAssignableFrom(entry)) return entry;
                // A generic list's type name embeds the element's full name followed by its
                // assembly details; matching up to the comma ignores those details.
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[" + typeof(RecentFile).FullName + ",", StringComparison.Ordinal))
                    return typeof(List<RecentFile>);
                throw new SerializationException("Unexpected type " + typeName + " in recent file storage.");
            }
        }
    }
}
