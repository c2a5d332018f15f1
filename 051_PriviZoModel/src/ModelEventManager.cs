/*
 * Provides a single shared instance that exposes a model import event whose handlers are stored in
 * a WeakEvent.
 */
using System;
using System.Collections.Generic;
using ND3DPPTCommon;
using UnityEngine;

namespace PriviZo.Model
{
    public class ModelEventManager
    {
        private static volatile ModelEventManager instance = null;
        private static object locker = new object();
        private ModelEventManager() { }
        /// <summary>
        /// Double-checked locking: the lock is taken only while the instance is unset, and volatile
        /// makes the assigned instance visible to other threads.
        /// </summary>
        public static ModelEventManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ModelEventManager();
                        }
                    }
                }
                return instance;
            }
        }
        public WeakEvent<EventHandler<ModelEventArgs>> modelEventDlgImport = new WeakEvent<EventHandler<ModelEventArgs>>();
        /// <summary>
        /// Add and remove forward to modelEventDlgImport, which is public, so code can also reach
        /// the handler list directly.
        /// </summary>
        public event EventHandler<ModelEventArgs> OnModelEventImport
        {
            add
            {
                modelEventDlgImport.Add(value);
            }
            remove
            {
                modelEventDlgImport.Remove(value);
            }
        }
    }
}
