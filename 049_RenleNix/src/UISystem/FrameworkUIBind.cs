/*
 * The constructor builds a name-to-Transform index of every descendant of a root, excluding the
 * root itself. Callers then look up nodes by name to fetch a component or a GameObject. The walk
 * is depth-first in child order, and when names repeat the first node met wins, so a later node
 * with the same name can't be reached.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenleNix.UISystem
{
    public class FrameworkUIBind
    {
        public Dictionary<string, Transform> dic;
        public FrameworkUIBind(Transform tran)
        {
            dic = new Dictionary<string, Transform>();
            InitPrefabUI(tran);
        }

        public void InitPrefabUI(Transform trans)
        {
            for (int i = 0; i < trans.childCount; i++)
            {
                Transform childTrans = trans.GetChild(i);

                // Both branches add the child the same way; only a node that has children is
                // recursed into.
                if (childTrans.childCount > 0)
                {
                    if (!dic.ContainsKey(childTrans.name))
                    {
                        dic.Add(childTrans.name, childTrans);
                    }
                    InitPrefabUI(childTrans);
                }
                else if (childTrans.childCount == 0)
                {
                    if (!dic.ContainsKey(childTrans.name))
                    {
                        dic.Add(childTrans.name, childTrans);
                    }
                }
            }
        }

        /// <summary>
        /// An unknown name or a destroyed node gives default(T), which is null for component types.
        /// </summary>
        public T GetComponent<T>(string nodeName)
        {
            if (dic.ContainsKey(nodeName))
            {
                Transform childTrans = dic[nodeName];
                if (childTrans != null)
                {
                    return childTrans.GetComponent<T>();
                }
            }
            return default(T);
        }

        public GameObject GetGameObject(string nodeName)
        {
            if (dic.ContainsKey(nodeName))
            {
                Transform childTrans = dic[nodeName];
                if (childTrans != null)
                {
                    return childTrans.gameObject;
                }
            }
            return null;
        }
    }
}
