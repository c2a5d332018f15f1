/*
 * Stores files under the root from IPersistenceDirectory.GetDirectory, and MakeFullPath joins each
 * relative path to that root. Text writes and raw text reads go through IFileManager. Byte writes,
 * JSON reads, copies, deletes and existence checks use System.IO directly. Every write creates the
 * parent folder first, because FileManager.Writer opens files with Create or CreateNew, and both
 * fail when the folder is missing.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace RallaTor.Scripts.Core.Persistence
{
    public class JsonBookPersistence : IPersistence
    {
        /// <summary>
        /// Protected so that subclasses overriding MakeFullPath can resolve paths against a
        /// different root.
        /// </summary>
        protected IPersistenceDirectory _persistenceDirectory;

        private readonly IFileManager _fileMgr;

        public JsonBookPersistence(IPersistenceDirectory persistenceDirectory, IFileManager binaryFile)
        {
            if (persistenceDirectory == null)
                throw new ArgumentNullException("persistenceDirectory");

            if (binaryFile == null)
            {
                throw new ArgumentNullException("binaryFile");
            }
            _persistenceDirectory = persistenceDirectory;
            _fileMgr = binaryFile;
        }
        public void Serialize(string relativePath, string data)
        {

            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");
            if (string.IsNullOrEmpty(data))
                throw new ArgumentNullException("data");

            string fullPath = MakeFullPath(relativePath);
            string dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            _fileMgr.Writer(fullPath, data);
        }
        /// <summary>
        /// Only null is rejected here, so an empty array writes an empty file; the text overload
        /// rejects empty data.
        /// </summary>
        public void Serialize(string relativePath, byte[] data)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");
            if (data == null)
                throw new ArgumentNullException("data");

            string fullPath = MakeFullPath(relativePath);
            string dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            File.WriteAllBytes(fullPath, data);
        }

        public T Deserialize<T>(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            string fullPath = MakeFullPath(relativePath);
            // ReadAllText throws FileNotFoundException for a missing file, whereas
            // Deserialize(string) returns null.
            string dataString = File.ReadAllText(fullPath);
            if (string.IsNullOrEmpty(dataString))
                throw new NullReferenceException(relativePath + " content is empty");

            // JsonUtility fills the serializable fields of T from the text, so T must be a class
            // or struct that JsonUtility supports.
            return JsonUtility.FromJson<T>(dataString);
        }
        public string Deserialize(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            string fullPath = MakeFullPath(relativePath);
            return _fileMgr.Reader(fullPath);
        }
        /// <summary>
        /// There is no argument check here; a null path makes Path.Combine throw
        /// ArgumentNullException.
        /// </summary>
        public bool IsFileExist(string relativePath)
        {

            string fullPath = MakeFullPath(relativePath);
            return File.Exists(fullPath);
        }
        public void Add(string relativePath, string localPath)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");
            if (string.IsNullOrEmpty(localPath))
                throw new ArgumentNullException("localPath");

            string fullPath = MakeFullPath(relativePath);
            string dir = Path.GetDirectoryName(fullPath);
            Directory.CreateDirectory(dir);

            // Copying without overwrite throws IOException if the destination already exists.
            File.Copy(localPath, fullPath);
        }
        public void Delete(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            string fullPath = MakeFullPath(relativePath);
            // File.Delete does not treat a missing file in an existing folder as an error.
            File.Delete(fullPath);
        }
        public string GetAbsolutePath(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentNullException("relativePath");

            return MakeFullPath(relativePath);
        }

        /// <summary>
        /// Path.Combine adds the platform separator, so "data" and "a.json" give "data/a.json". A
        /// rooted relativePath replaces the root entirely.
        /// </summary>
        protected virtual string MakeFullPath(string relativePath)
        {
            return Path.Combine(_persistenceDirectory.GetDirectory(), relativePath);
        }
    }
}
