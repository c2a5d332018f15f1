/*
 * Base component for border visuals. Create loads a prefab from the asset bundle at
 * ImageCompInitialize's abPath, instantiates it as a child of this object, and copies this
 * object's layer onto it and all its descendants. The instance is destroyed together with this
 * component. Subclasses override Init and GetBorderFactor; the base Init only sets the init flag,
 * and the base factor is 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine.UI;

namespace _3DPPT_IMAGE
{
    public class UIBorderMediator : MonoBehaviour
    {
        public RectTransform additionalLayerParent;
        protected GameObject go;
        public virtual void Init()
        {
            init = true;
        }

        protected void Create(string prefabPath)
        {
            string abpath = Singleton<ImageCompInitialize>.Instance.abPath;
            // The bundle asset name is the prefab's full project path, so "Ui/Frame" becomes
            // "Assets/Resources/Ui/Frame.prefab".
            var res = LoadAB.GetPrefabFromAB(abpath, "Assets/Resources/" + prefabPath + ".prefab");
            go = GameObject.Instantiate(res);
            // false keeps the prefab's local position, rotation and scale relative to the new
            // parent.
            go.transform.SetParent(this.transform, false);
            SetGameObjectLayer(go, this.transform.gameObject.layer, true);
        }
        private void SetGameObjectLayer(GameObject gameObject, int layerId, bool containChildren = true)
        {
            try
            {
                if (gameObject != null)
                {
                    gameObject.layer = layerId;
                    if (containChildren)
                    {
                        List<GameObject> children = GetChildren(gameObject.transform);
                        if (children != null && children.Count > 0)
                        {
                            for (int i = 0; i < children.Count; i++)
                            {
                                children[i].layer = layerId;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Returns every descendant, inactive ones included, but not tran itself, whose layer the
        /// caller sets separately. Returns null only when tran is null.
        /// </summary>
        private List<GameObject> GetChildren(Transform tran)
        {
            List<GameObject> result = null;
            if (tran != null)
            {
                result = new List<GameObject>();
                // Finds all children, inactive ones included.
                var children = tran.GetComponentsInChildren<Transform>(true);
                Array.ForEach(children, x =>
                {
                    if (x != tran)
                    {
                        result.Add(x.gameObject);
                    }
                });
            }

            return result;
        }
        void OnDestroy()
        {
            Destroy(go);
        }


        protected bool init=false;
        public virtual float GetBorderFactor()
        {
            return 1;
        }
    }
}
