/*
 * Keeps one process-wide, in-memory list of copied objects and passes copy, cut, paste and
 * content-change notifications to subscribers that are held only through weak references.
 * Initialize gives the window handle to the Windows listener, which then fills the list through
 * Add each time the system clipboard changes. Release tears the listener down and empties
 * everything. Every read or write of the object list happens under a lock on the list itself, and
 * readers get a new copy rather than the live list. Format codes flow the other way:
 * GetClipboardFormats asks the listener, and the listener's callbacks append each code through
 * AddClipboardFormat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.Clipboard
{
    public class ClipboardManager
    {
        private static ClipboardManager instance = null;
        static readonly object locker = new object();

        public static ClipboardManager Instance
        {
            get
            {
                // The outer null test skips the lock once the instance exists. The inner test
                // under the lock stops two threads that both saw null from each creating an
                // instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ClipboardManager();
                        }
                    }
                }

                return instance;
            }

        }

        /// <summary>
        /// Current clipboard contents; it may mix text, image and file entries with any objects
        /// passed to the public Add.
        /// </summary>
        private List<object> listObject = new List<object>();
        /// <summary>
        /// Format codes collected by the listener's type callback; GetClipboardFormats empties and
        /// refills it on each call.
        /// </summary>
        private List<int> listClipboardTypes = new List<int>();
        private IntPtr windowHandler = IntPtr.Zero;

        private bool isInit = false;

        private ClipboardManager()
        {
        }

        public void Initialize(IntPtr mainWindowHandler)
        {
            // Repeated Initialize calls are ignored until Release resets the flag, so the first
            // handle passed is the one used.
            if (!isInit)
            {
                windowHandler = mainWindowHandler;
                WindowsClipboardListener.Instance.Initialize(windowHandler);
                isInit = true;
            }
        }

        /// <summary>
        /// Stopping the listener before Clear means a late native callback cannot put data back
        /// after the list is emptied. Clear still raises OnContentChanged.
        /// </summary>
        public void Release()
        {
            WindowsClipboardListener.Instance.Destory();

            Clear();
            listClipboardTypes.Clear();
            isInit = false;
        }

        /// <summary>
        /// Handlers are stored as weak references, so subscribing does not keep the subscriber
        /// alive; once that object is collected it simply stops receiving calls.
        /// </summary>
        private WeakEvent<EventHandler<EventArgs>> weakOnCopy = new WeakEvent<EventHandler<EventArgs>>();
        public event EventHandler<EventArgs> OnCopy
        {
            add { weakOnCopy.Add(value); }
            remove { weakOnCopy.Remove(value); }
        }
        /// <summary>
        /// Only raises OnCopy; it neither reads nor changes the stored contents.
        /// </summary>
        public void InvokeCopy()
        {
            weakOnCopy.Raise(this, EventArgs.Empty);
        }
        
        private WeakEvent<EventHandler<ClipboardPasteEventArgs>> weakOnPaste = new WeakEvent<EventHandler<ClipboardPasteEventArgs>>();
        public event EventHandler<ClipboardPasteEventArgs> OnPaste
        {
            add { weakOnPaste.Add(value); }
            remove { weakOnPaste.Remove(value); }
        }
        /// <summary>
        /// Handlers receive a copy of the stored list, so they can modify it without touching the
        /// manager's contents. When the clipboard is empty, no paste event is raised at all.
        /// </summary>
        public void InvokePaste()
        {
            List<object> list = GetClipboardContent();

            if(list != null && list.Count > 0)
            {
                ClipboardPasteEventArgs args = new ClipboardPasteEventArgs();
                args.ClipboardObjects = list;

                weakOnPaste.Raise(this, args);
            }
        }

        private WeakEvent<EventHandler<EventArgs>> weakOnCut = new WeakEvent<EventHandler<EventArgs>>();
        public event EventHandler<EventArgs> OnCut
        {
            add { weakOnCut.Add(value); }
            remove { weakOnCut.Remove(value); }
        }
        public void InvokeCut()
        {
            weakOnCut.Raise(this, EventArgs.Empty);
        }

        private WeakEvent<EventHandler<EventArgs>> weakOnOnContentChanged = new WeakEvent<EventHandler<EventArgs>>();
        public event EventHandler<EventArgs> OnContentChanged
        {
            add { weakOnOnContentChanged.Add(value); }
            remove { weakOnOnContentChanged.Remove(value); }
        }

        /// <summary>
        /// Replaces the contents rather than extending them: holding [text] and adding [image,
        /// file] leaves [image, file]. A null or empty list is ignored and raises no event.
        /// </summary>
        public void Add(List<object> list)
        {
            if(list != null && list.Count >0)
            {
                lock (this.listObject)
                {
                    this.listObject.Clear();
                    this.listObject.AddRange(list);
                }

                // The event is raised after the lock is released, so handlers run without holding
                // it.
                weakOnOnContentChanged.Raise(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Wraps one entry in a list so that it replaces everything; the listener stores each new
        /// system clipboard item this way.
        /// </summary>
        internal void Add(ClipboardData data)
        {
            if(data != null)
            {
                List<object> list = new List<object>();
                list.Add(data);

                Add(list);
            }
        }
        /// <summary>
        /// Unlike Add, keeps the existing entries and puts the new one at the end.
        /// </summary>
        internal void Append(ClipboardData data)
        {
            if (data != null)
            {
                lock (this.listObject)
                {
                    this.listObject.Add(data);
                }

                weakOnOnContentChanged.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises OnContentChanged even when the list was already empty.
        /// </summary>
        public void Clear()
        {
            lock (this.listObject)
            {
                this.listObject.Clear();
            }

            weakOnOnContentChanged.Raise(this, EventArgs.Empty);
        }

        public bool IsClipboardEmpty()
        {
            bool result = false;

            lock (this.listObject)
            {
                // result is true when there is content, so the negated return is true for an empty
                // list.
                result = this.listObject.Count > 0;
            }

            return !result;
        }

        public List<object> GetClipboardContent()
        {
            List<object> list = new List<object>();

            lock (this.listObject)
            {
                for(int index = 0; index < this.listObject.Count; index++)
                {
                    list.Add(this.listObject[index]);
                }
            }

            return list;

        }

        /// <summary>
        /// A match is the exact type or its immediate base class only: a ClipboardTextData matches
        /// T = ClipboardTextData or T = ClipboardData, but a class two levels below T does not
        /// match. Interfaces are not considered.
        /// </summary>
        public List<T> GetClipboardContent<T>()
        {
            List<T> list = new List<T>();

            lock (this.listObject)
            {
                for (int index = 0; index < this.listObject.Count; index++)
                {
                    if(this.listObject[index]!= null)
                    {
                        Type type = this.listObject[index].GetType();
                        if (type == typeof(T) || type.BaseType == typeof(T))
                        {
                            list.Add((T)this.listObject[index]);
                            // Stops at the first match, so the returned list holds zero or one
                            // item even when several entries match.
                            break;
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Uses the same exact-or-direct-base test as GetClipboardContent&lt;T&gt;, so the two
        /// agree on what counts as a match.
        /// </summary>
        public bool IsClipboardContain<T>()
        {
            bool result = false;

            lock (this.listObject)
            {
                for (int index = 0; index < this.listObject.Count; index++)
                {
                    if (this.listObject[index] != null)
                    {
                        Type type = this.listObject[index].GetType();
                        if (type == typeof(T) || type.BaseType == typeof(T))
                        {
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        internal void AddClipboardFormat(int format)
        {
            // Duplicate codes are kept as they arrive.
            listClipboardTypes.Add(format);
        }

        /// <summary>
        /// The result is built straight after GetSysClipboardTypes returns, so it holds only the
        /// codes whose type callbacks ran during that call. Codes that arrive later are not in this
        /// result and are wiped by the next call. Returns null, not an empty list, when no format
        /// was reported.
        /// </summary>
        public List<int> GetClipboardFormats()
        {
            List<int> list = null;
            listClipboardTypes.Clear();

            WindowsClipboardListener.Instance.GetClipboardTypes();

            if (listClipboardTypes.Count > 0)
            {
                list = new List<int>();
                list.AddRange(listClipboardTypes.ToArray());
            }

            return list;
        }
    }
}
