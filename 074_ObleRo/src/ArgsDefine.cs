/*
 * Defines the EventArgs subclasses that carry state for notifications about opening, loading,
 * saving and cancelling files, starting a scene load, and loading pages and item groups. Each
 * class is a mutable set of properties backed by private fields with default values. The raiser
 * fills in what it knows, and a handler reads it back. The classes do not reference each other.
 * Most of them use BaseInstance to pass along the file, page or items involved. No setter
 * validates its input, so values such as Progress or PageIndex are exactly what the raiser
 * assigns.
 */
using System;
using System.Collections.Generic;
using PriviZo.DataProvider.BaseData;

namespace ObleRo
{
    /// <summary>
    /// 打开文件开始读取的事件参数
    /// </summary>
    public class FileOpenProgeressEventArgs : EventArgs
    {
        /// <summary>
        /// Backed by a field that starts as an empty string rather than null, so a handler can read
        /// it before any assignment without a null check.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        /// <summary>
        /// Stored exactly as assigned, with no clamping, and starts at 0; this class does not fix
        /// the scale of the value.
        /// </summary>
        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        private string filePath = string.Empty;

        private float progress = 0;

    }
    /// <summary>
    /// 打开文件完成的事件参数
    /// </summary>
    public class FileOpenCompeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false, so an event raised without setting Result reports failure.
        /// </summary>
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        /// <summary>
        /// Starts as null and is never filled in here, so a handler that reads it without checking
        /// Result can get null.
        /// </summary>
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }

        private bool result = false;
        private string filePath = string.Empty;
        private BaseInstance fileInstance = null;
    }
    /// <summary>
    /// Unlike the other classes, none of its three string fields has an initializer, so ResID,
    /// SceneID and BuildParam start as null, not empty.
    /// </summary>
    public class StartLoadSceneEventArgs : EventArgs
    {
        private string _resID;
		/// <summary>
		/// 课件或者视频资源ID.
		/// </summary>
        public string ResID
        {
            get { return _resID; }
            set { _resID = value; }
        }
        private string _sceneID;
		/// <summary>
		/// 课件或视频资源中元素的ID(预留)
		/// </summary>
        public string SceneID
        {
            get { return _sceneID; }
            set { _sceneID = value; }
        }
        /// <summary>
        /// Kept as an opaque string; nothing in this class parses or checks it.
        /// </summary>
        private string _buildParam;

        /// <summary>
        /// 构建参数
        /// </summary>
        public string BuildParam
        {
            get { return _buildParam; }
            set { _buildParam = value; }
        }
	}
    /// <summary>
    /// Has the same properties and defaults as FileOpenCompeletedEventArgs, but as a separate type
    /// it can back its own event signature.
    /// </summary>
    public class FileLoadCompeletedEventArgs : EventArgs
    {
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }

        private bool result = false;
        private string filePath = string.Empty;
        private BaseInstance fileInstance = null;
    }
    /// <summary>
    /// itme-group批量读取的事件参数
    /// </summary>
    public class ItemLoadCompeletedEventArgs : EventArgs
    {
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }
        public BaseInstance PageInstance
        {
            get { return pageInstance; }
            set { pageInstance = value; }
        }
        /// <summary>
        /// Starts as an empty list, so it can be enumerated before any assignment. The setter,
        /// however, accepts null and stores the caller's list by reference, so later changes to
        /// that list are seen through this property.
        /// </summary>
        public List<BaseInstance> Items
        {
            get { return listItems; }
            set { listItems = value; }
        }


        private BaseInstance fileInstance = null;
        private BaseInstance pageInstance = null;
        private List<BaseInstance> listItems = new List<BaseInstance>();
    }
    /// <summary>
    /// 读取页开始的事件参数
    /// </summary>
    public class PageLoadStartEventArgs : EventArgs
    {
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }
        /// <summary>
        /// PageIndex and PageCount both default to 1, so an event raised without setting them
        /// describes page 1 of 1.
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        private BaseInstance fileInstance = null;
        private int pageIndex = 1;
        private int pageCount = 1;
    }
    /// <summary>
    /// 读取页完成的事件参数
    /// </summary>
    public class PageLoadCompeletedEventArgs : EventArgs
    {
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }
        public BaseInstance PageInstance
        {
            get { return pageInstance; }
            set { pageInstance = value; }
        }
        /// <summary>
        /// Defaults to 0 here, whereas PageLoadStartEventArgs defaults to 1. A raiser that leaves
        /// both unset reports page 1 starting and page 0 completing.
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            set { pageIndex = value; }
        }

        private bool result = false;
        private BaseInstance fileInstance = null;
        private BaseInstance pageInstance = null;
        private int pageIndex = 0;
    }
    /// <summary>
    /// 保存文件进度事件参数
    /// </summary>
    public class FileSaveProgressEventArgs : EventArgs
    {
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }
        public float Progress
        {
            get { return progress; }
            set { progress = value; }
        }
        /// <summary>
        /// An untyped value passed from the raiser to the handler unchanged; the handler must cast
        /// it back to whatever type the raiser stored.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private string filePath = string.Empty;
        private BaseInstance fileInstance = null;
        private float progress = 0;
        private object tag = null;
    }
    /// <summary>
    /// 保存文件完成的事件参数
    /// </summary>
    public class FileSaveCompeletedEventArgs : EventArgs
    {
        public bool Result
        {
            get { return result; }
            set { result = value; }
        }
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }
        public BaseInstance FileInstance
        {
            get { return fileInstance; }
            set { fileInstance = value; }
        }
        /// <summary>
        /// Passed through unchanged, like the Tag on FileSaveProgressEventArgs, so a raiser can
        /// carry the same object from the progress events to this completion.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private bool result = false;
        private string filePath = string.Empty;
        private BaseInstance fileInstance = null;
        private object tag = null;
    }
    /// <summary>
    /// 打开文件取消的事件参数
    /// </summary>
    public class FileOpenCancelEventArgs : EventArgs
    {
        /// <summary>
        /// The only data a cancellation carries is the path; there is no Result or BaseInstance, so
        /// a handler learns which file was cancelled but not why.
        /// </summary>
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        private string filePath = string.Empty;
    }

}
