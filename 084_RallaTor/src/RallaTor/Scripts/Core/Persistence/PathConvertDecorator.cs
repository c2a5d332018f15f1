/*
 * Wraps another IPersistence and places every relative path inside the current book folder before
 * passing the call on. ConvertRelativePath prepends GetBookDirectory, and the wrapped store then
 * prepends its own root. With book "Book1", the path "a.json" becomes "Book1/a.json" and then
 * root/Book1/a.json. Arguments are checked here before conversion, because Path.Combine would
 * otherwise throw its own exception for a null path.
 */
using System;
using System.IO;

namespace RallaTor.Scripts.Core.Persistence
{
    public class PathConvertDecorator : IPathConvertDecorator
    {
        /// <summary>
        /// The wrapped store; every call goes to it after the path is converted.
        /// </summary>
        private IPersistence _persistence;
        private IPersistenceDirectory _persistenceDirectory;

        public PathConvertDecorator(IPersistence persistence, IPersistenceDirectory persistenceDirectory)
        {
            if (persistence == null) throw new ArgumentNullException("persistence");
            if (persistenceDirectory == null) throw new ArgumentNullException("persistenceDirectory");
            _persistence = persistence;
            _persistenceDirectory = persistenceDirectory;
        }

        #region IPersistence 接口 实现
        public void Serialize(string relativePath, string data)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");
            if (string.IsNullOrEmpty(data)) throw new ArgumentNullException("data");

            string path = ConvertRelativePath(relativePath);
            _persistence.Serialize(path, data);

        }
        public void Serialize(string relativePath, byte[] data)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");
            // Stricter than JsonBookPersistence, which accepts an empty array: empty byte data is
            // rejected here.
            if (data == null || data.Length == 0) throw new ArgumentNullException("data");

            string path = ConvertRelativePath(relativePath);
            _persistence.Serialize(path, data);
        }
        public T Deserialize<T>(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");

            string path = ConvertRelativePath(relativePath);
            return _persistence.Deserialize<T>(path);
        }
        public string Deserialize(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");

            string path = ConvertRelativePath(relativePath);
            return _persistence.Deserialize(path);
        }
        public bool IsFileExist(string relativePath)
        {
            // Checked here even though JsonBookPersistence.IsFileExist checks nothing.
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");

            string path = ConvertRelativePath(relativePath);
            return _persistence.IsFileExist(path);
        }
        public void Add(string relativePath, string localPath)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");
            if (string.IsNullOrEmpty(localPath)) throw new ArgumentNullException("localPath");

            string path = ConvertRelativePath(relativePath);
            _persistence.Add(path, localPath);
        }

        public void Delete(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");

            string path = ConvertRelativePath(relativePath);
            _persistence.Delete(path);
        }
        public string GetAbsolutePath(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath)) throw new ArgumentNullException("relativePath");

            string path = ConvertRelativePath(relativePath);
            // Returns the full path of the converted path, such as root/Book1/a.json, not the path
            // relative to the book.
            return _persistence.GetAbsolutePath(path);
        }

        #endregion

        /// <summary>
        /// Virtual so that RootPathConvertDecorator can skip the book folder. With
        /// PersistenceDirectory, Initialize must run first, because GetBookDirectory returns null
        /// until then and Path.Combine throws ArgumentNullException.
        /// </summary>
        protected virtual string ConvertRelativePath(string relativePath)
        {
            return Path.Combine(_persistenceDirectory.GetBookDirectory(), relativePath);
        }
    }
}
