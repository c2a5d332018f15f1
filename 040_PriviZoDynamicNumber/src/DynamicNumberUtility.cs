/*
 * Writes culling parameters into the materials of every MeshRenderer under a GameObject, for
 * shaders exposing _CullingRatio and _CullingDirection. A material that lacks either property is
 * left unchanged for that property.
 */
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    internal class DynamicNumberUtility
    {
        /// <summary>
        /// 裁剪属性名
        /// </summary>
        public const string CullingRatio = "_CullingRatio";
        public const string CullingDirection = "_CullingDirection";
        public const string MainTex = "_MainTex";

        /// <summary>
        /// 裁剪一个动态数字对象。
        ///
        /// 若要裁剪GameObject推荐通过Gameobject实例化，这样相同的描边数字只会存在于一个材质球中
        /// 所以属性改变的只有第一个材质球属性，相同内容的属性效果会一起作用于同种材质编号的材质球。
        /// 没有做过效率测试，但推荐所有裁剪方法都调用同一个方法。
        /// </summary>
        /// <param name="obj">裁剪目标。</param>
        /// <param name="up2Down">裁剪方向。</param>
        /// <param name="ratio">裁剪比率。</param>
        public static void CullingGameObject(GameObject obj, bool up2Down, float ratio)
        {
            // A null object gives a null array, so the call does nothing.
            var meshRenderers = obj?.GetComponentsInChildren<MeshRenderer>();
            if (meshRenderers != null)
            {
                for (int i = 0; i < meshRenderers.Length; ++i)
                {
                    // 不知道为什么要使用materials来取值。sharedMaterials会改变共享材质的性质，materials会拷贝材质，不会更改原材质。反正文档是这样说的。
                    // 另外shaderProperty有缓存机制以此来提升效率。
                    Material[] mats = meshRenderers[i].materials;
                    for (int j = 0; j < mats.Length; ++j)
                    {
                        if (mats[j] != null)
                        {
                            if (mats[j].HasProperty(CullingRatio))
                            {
                                mats[j].SetFloat(CullingRatio, ratio);
                            }

                            if (mats[j].HasProperty(CullingDirection))
                            {
                                // Direction is stored as 1 for top-to-bottom culling and -1
                                // otherwise.
                                mats[j].SetFloat(CullingDirection, up2Down ? 1 : -1);
                            }
                        }
                    }
                }
            }
        }
    }
}
