/*
 * Maps each FileInstance to an integer operation count, held in a singleton and guarded by locking
 * the dictionary on every access. A write replaces any earlier count for the same file, and a read
 * falls back to zero.
 */
using PriviZo.PPTFile;
using SylaTec;
using System.Collections.Generic;

namespace EltaTix
{
    /// <summary>
    /// 记录文件的操作状态，为生成缩略图使用
    /// </summary>
    class FileOperationRecord 
    {

        private static FileOperationRecord instance = null;
        private static object locker = new object();
        public static FileOperationRecord Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileOperationRecord();
                        }
                    }
                }
                return instance;
            }
        }

        Dictionary<FileInstance, int> dicFileOperetionIndex = new Dictionary<FileInstance, int>();

        private FileOperationRecord()
        {

        }

        /// <summary>
        /// Stores the count and replaces any existing value for the file. A null file is ignored.
        /// </summary>
        public void Add(FileInstance file, int recordCount)
        {
            if (file != null)
            {
                lock (dicFileOperetionIndex)
                {
                    dicFileOperetionIndex[file] = recordCount;
                }
            }
        }

        /// <summary>
        /// Removing a null or untracked file does nothing.
        /// </summary>
        public void Remove(FileInstance file)
        {
            if (file != null)
            {
                lock (dicFileOperetionIndex)
                {
                    if (dicFileOperetionIndex.ContainsKey(file))
                    {
                        dicFileOperetionIndex.Remove(file);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for a null or untracked file and also for a file whose stored count is 0, so
        /// the result cannot tell these cases apart.
        /// </summary>
        public int GetRecordCount(FileInstance file)
        {
            var index = 0;
            if (file != null)
            {
                lock (dicFileOperetionIndex)
                {
                    if (dicFileOperetionIndex.ContainsKey(file))
                    {
                        index = dicFileOperetionIndex[file];
                    }
                }
            }

            return index;
        }

        public void Clear()
        {
            lock (dicFileOperetionIndex)
            {
                dicFileOperetionIndex.Clear();
            }
        }
    }
}
