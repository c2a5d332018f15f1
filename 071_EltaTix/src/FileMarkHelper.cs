/*
 * Broadcasts requests to set or clear a mark on a file, carrying a sprite in the set case. A
 * single lazily created instance holds two events whose handlers live in WeakEvent containers.
 * ClearFileMark and SetFileMark only raise these events and keep no record of which files are
 * marked. The argument classes simply carry the file and the sprite to the handlers.
 */
using System;
using PriviZo.PPTFile;
using UnityEngine;
using ND3DPPTCommon;

namespace EltaTix
{
    class FileMarkHelper
    {
        internal static FileMarkHelper Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads from both constructing it.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new FileMarkHelper();
                        }
                    }
                }
                return instance;
            }
        }
        private WeakEvent<EventHandler<FileMarkClearArgs>> onFileMarkClear = new WeakEvent<EventHandler<FileMarkClearArgs>>();
        public event EventHandler<FileMarkClearArgs> FileMarkClear
        {
            add
            {
                onFileMarkClear.Add(value);
            }
            remove
            {
                onFileMarkClear.Remove(value);
            }
        }
        private WeakEvent<EventHandler<FileMarkSetArgs>> onFileMarkSet = new WeakEvent<EventHandler<FileMarkSetArgs>>();
        public event EventHandler<FileMarkSetArgs> FileMarkSet
        {
            add
            {
                onFileMarkSet.Add(value);
            }
            remove
            {
                onFileMarkSet.Remove(value);
            }
        }
        private FileMarkHelper() { }
        private static FileMarkHelper instance = null;
        private static object locker = new object();

        public void ClearFileMark(FileInstance file)
        {
            // A null file raises nothing.
            if (null != file)
            {
                onFileMarkClear.Raise(this, new FileMarkClearArgs(file));
            }
        }

        public void SetFileMark(FileInstance file, Sprite sprite)
        {
            // Nothing is raised unless both the file and the sprite are non-null.
            if (null != file && null != sprite)
            {
                onFileMarkSet.Raise(this, new FileMarkSetArgs(file, sprite));
            }
        }
    }

    /// <summary>
    /// Read-only payload naming the file whose mark is to be removed.
    /// </summary>
    class FileMarkClearArgs : EventArgs
    {
        private FileInstance file;
        public FileMarkClearArgs(FileInstance file)
        {
            this.file = file;
        }
        public FileInstance File { get { return file; } }
    }

    /// <summary>
    /// Read-only payload pairing the file with the sprite to show as its mark.
    /// </summary>
    class FileMarkSetArgs : EventArgs
    {
        private FileInstance file;
        private Sprite sprite;

        public FileInstance File { get { return file; } }
        public Sprite Sprite { get { return sprite; } }

        public FileMarkSetArgs(FileInstance file, Sprite sprite)
        {
            this.file = file;
            this.sprite = sprite;
        }
    }
}
