/*
 * Keeps one registry for the whole process that maps each shape's GameObject to its CutItemShape2D
 * wrapper, so code holding only a scene object can find the wrapper; CutShapeModule.GetShape reads
 * through it.
 */
using System.Collections.Generic;
using UnityEngine;
using PriviZo.ItemCut;

namespace PriviZo.ItemCut
{
    //形状item管理器
    internal class CutShapeItemManager
    {
        private static CutShapeItemManager instance = null;
        private static readonly object locker = new object();
        private CutShapeItemManager()
        {

        }

        internal static CutShapeItemManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating one.
                if (instance == null)
                {
                    lock (locker)     //获取互斥锁。  
                    {
                        if (instance == null)
                        {
                            instance = new CutShapeItemManager();
                        }
                    }
                }

                return instance;
            }
        }

        Dictionary<GameObject, CutItemShape2D> dicItemShape = new Dictionary<GameObject, CutItemShape2D>();

        internal void AddItemShape(GameObject objItemShape, CutItemShape2D itemShape)
        {
            // A second registration for the same GameObject is ignored, so the first wrapper stays
            // mapped.
            if (!dicItemShape.ContainsKey(objItemShape))
            {
                dicItemShape.Add(objItemShape, itemShape);
            }
        }

        public void RemoveItemShape(GameObject objItemShape)
        {
            if (dicItemShape.ContainsKey(objItemShape))
            {
                dicItemShape.Remove(objItemShape);
            }
        }

        internal CutItemShape2D GetItemShape(GameObject objItemShape)
        {
            // Needed before the lookup because a null key makes Dictionary.ContainsKey throw; with
            // Unity's overloaded equality a destroyed GameObject also compares equal to null and
            // returns null here.
            if (objItemShape == null)
                return null;

            if (dicItemShape.ContainsKey(objItemShape))
            {
                return dicItemShape[objItemShape];
            }

            return null;
        }

    }
}
