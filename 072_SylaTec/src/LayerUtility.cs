/*
 * Sets GameObject layers, either unconditionally with SetLayer or only where the current layer
 * matches with ChangeLayer. Both walk the whole child hierarchy recursively unless told to stop at
 * the given object.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SylaTec
{
    /// <summary>
    /// 层级工具
    /// </summary>
    public class LayerUtility
    {
        /// <summary>
        /// 设置层级
        /// </summary>
        /// <param name="trans">对象物体</param>
        /// <param name="layer">层级</param>
        /// <param name="bIncludeChild">是否包含子物体</param>
        public static void SetLayer(Transform trans, int layer, bool bIncludeChild = true)
        {
            // trans must not be null, and layer should be in Unity's 0 to 31 range; a LayerId
            // value of -1 is outside it.
            trans.gameObject.layer = layer;
            if (bIncludeChild)
            {
                int childcount = trans.childCount;
                for (int i = 0; i < childcount; i++)
                {
                    Transform child = trans.GetChild(i);
                    child.gameObject.layer = layer;
                    // The recursive call reaches every descendant, not only direct children.
                    SetLayer(child, layer, true);
                }
            }
        }
        /// <summary>
        /// 改变层级
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="oriLayer"></param>
        /// <param name="targetLayer"></param>
        /// <param name="bIncludeChild"></param>
        public static void ChangeLayer(Transform trans, int oriLayer, int targetLayer, bool bIncludeChild = true)
        {
            if (trans == null)
            {
                return;
            }
            // Objects on another layer keep their layer, but their children are still visited. For
            // example, changing 5 to 8 under a root on 0 leaves the root on 0 and moves every
            // descendant on 5 to 8.
            if (trans.gameObject.layer == oriLayer)
            {
                trans.gameObject.layer = targetLayer;
            }
            if (bIncludeChild)
            {
                int childcount = trans.childCount;
                for (int i = 0; i < childcount; i++)
                {
                    Transform child = trans.GetChild(i);
                    if (child != null)
                    {
                        if (child.gameObject.layer == oriLayer)
                        {
                            child.gameObject.layer = targetLayer;
                        }
                        ChangeLayer(child, oriLayer, targetLayer, bIncludeChild);
                    }
                }
            }
        }

    }
}
