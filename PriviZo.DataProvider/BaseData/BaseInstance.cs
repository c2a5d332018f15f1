// The project's own base of every run-time slide object (file, page, item): its data and the GameObject that shows it.
using System;
using UnityEngine;

namespace PriviZo.DataProvider.BaseData
{
    /// <summary>
    /// One file, page or item in the scene: Data is what is saved, Root the object built for it.
    /// </summary>
    public class BaseInstance
    {
        public BaseData Data { get; set; }

        public GameObject Root { get; set; }

        public BaseInstance()
        {
        }

        /// <summary>
        /// Builds the scene object. A subclass sets Root first; here Root is put under the parent.
        /// The subclass calls the callback once it has finished.
        /// </summary>
        public virtual void Create(GameObject parent, Action callback)
        {
            if (Root != null && parent != null)
            {
                Root.transform.SetParent(parent.transform, false);
            }
        }

        /// <summary>
        /// Writes the object's current place back into Data, before a save or a copy.
        /// </summary>
        public virtual void SyncData()
        {
            if (Root != null && Data != null)
            {
                Data.LocalPosition = Root.transform.localPosition;
                Data.LocalRotation = Root.transform.localEulerAngles;
                Data.LocalScale = Root.transform.localScale;
            }
        }

        public virtual void Destroy()
        {
            if (Root != null)
            {
                UnityEngine.Object.Destroy(Root);
                Root = null;
            }
        }
    }
}
