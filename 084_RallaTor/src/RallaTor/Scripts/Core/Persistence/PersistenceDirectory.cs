/*
 * Chooses where files are stored and remembers the current book name. On Windows the root is the
 * roaming application-data folder plus Application.productName; on other platforms it is
 * Application.persistentDataPath. Initialize creates root/bookName, but GetBookDirectory returns
 * only the bare name, which PathConvertDecorator joins to relative paths.
 */
using System;
using System.IO;

using Autofac;
using UnityEngine;

namespace RallaTor.Scripts.Core.Persistence
{
    [Register(Singleton = true)]
    public class PersistenceDirectory : IPersistenceDirectory
    {
        private string directory;
        /// <summary>
        /// Null until Initialize runs; because the class is registered as a singleton, every
        /// consumer shares this value.
        /// </summary>
        private string _bookName;
        public void Initialize(string bookName)
        {
            if (string.IsNullOrEmpty(bookName))
                throw new ArgumentNullException("bookName");

            _bookName = bookName;
            directory = Path.Combine(GetDirectory(), bookName);
            Directory.CreateDirectory(directory);
        }
        public string GetDirectory()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer
                  || Application.platform == RuntimePlatform.WindowsEditor)
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName);

                return dir;
            }
            else
            {
                return Application.persistentDataPath;
            }
        }
        public string GetBookDirectory()
        {
            return _bookName;
        }
    }
}
