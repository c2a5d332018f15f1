/*
 * Static registry of text objects with no duplicates. UpdateActiveText rebuilds each object whose
 * Font2DChange flag is set and whose GameObject is active in the hierarchy, then clears its flag.
 * Inactive objects keep the flag and are rebuilt on a later call once they are active.
 */
using UnityEngine;
using System.Collections.Generic;
using PriviZo;

namespace PriviZo.FlyingText3D
{
    internal class TextObjectPool
    {
        /// <summary>
        /// Null until the first Add.
        /// </summary>
        static List<TextObjectInfo> _objs = null;

        public static int Count
        {
            get
            {
                if (_objs == null) return 0;
                return _objs.Count;
            }
        }

        public static void Add(TextObjectInfo obj)
        {
            if (obj != null)
            {
                if (_objs == null)
                {
                    _objs = new List<TextObjectInfo>();
                }
                // Contains is a linear search, so each Add costs time in proportion to the pool
                // size.
                if (!_objs.Contains(obj))
                {
                    _objs.Add(obj);
                }
            }
        }

        /// <summary>
        /// Returns null for an index outside the list or when the pool was never created.
        /// </summary>
        public static TextObjectInfo Get(int index)
        {
            if (_objs != null)
            {
                if (index >= 0 && index < _objs.Count)
                {
                    return _objs[index];
                }
            }
            return null;
        }

        public static void Remove(TextObjectInfo obj)
        {
            if (obj != null && _objs != null)
            {
                if (_objs.Contains(obj))
                {
                    _objs.Remove(obj);
                }
            }
        }

        public static void UpdateActiveText()
        {
            if(_objs != null)
            {
                for (int i = 0; i < _objs.Count; ++i)
                {
                    if(_objs[i] != null)
                    {
                        //只有显示的对象需要刷新
                        if (_objs[i].Font2DChange && _objs[i].gameObject.activeInHierarchy)
                        {
                            // The rebuild uses text settings parsed back from the object itself,
                            // passed to FlyingText.GetObject with its own GameObject.
                            FlyingText.GetObject(_objs[i].gameObject, null, TextInfo.ParseTextInfo(_objs[i]), false);
                            _objs[i].Font2DChange = false;
                        }
                    }
                }
            }
        }
    }
}
