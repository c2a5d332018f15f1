/*
 * Shares Material instances per chart using reference counts kept in a static list of PoolInfo
 * records. Get returns a matching material and counts one more reference, or null on a miss; Set
 * adds a new entry with one reference. Since PoolInfo is a struct, each change is copied out,
 * edited and written back into the list. Delete with a material description drops one reference
 * and removes the entry at zero, while Delete by chart id and Clear remove entries whatever their
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace PriviZo.ThreeDChart
{
    /// <summary>
    /// 图表材质池（使用引用计数）
    /// </summary>
	public class ChartMaterialPool
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct PoolInfo
        {
            /// <summary>
            /// 所属图表ID
            /// </summary>
            public string chartId;
            /// <summary>
            /// 图表材质类型
            /// </summary>
            public ChartMaterialType materialType;
            /// <summary>
            /// 颜色1
            /// </summary>
            public Color32 color1;
            /// <summary>
            /// 颜色2
            /// </summary>
            public Color32 color2;
            /// <summary>
            /// 贴图
            /// </summary>
            public string texture;

            /// <summary>
            /// 该材质实例
            /// </summary>
            public Material material;
            /// <summary>
            /// 材质被引用的次数
            /// </summary>
            public int referenceCount;

            /// <summary>
            /// Compares the material properties only; callers check chartId separately.
            /// </summary>
            public bool Equal(ChartMaterialInfo info)
            {
                return materialType == info.materialType && color1.Equals(info.color1) && color2.Equals(info.color2) && texture == info.texture;
            }

            public void CopyFrom(ChartMaterialInfo info)
            {
                materialType = info.materialType;
                color1 = info.color1;
                color2 = info.color2;
                texture = info.texture;
            }
        }
        /// <summary>
        /// Static, so every chart shares one pool and entries are told apart by chartId.
        /// </summary>
        private static List<PoolInfo> materialPool = new List<PoolInfo>();

        /// <summary>
        /// 从材质池获取材质并增加引用计数
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static Material Get(string chartId, ChartMaterialInfo info)
        {
            for (int i = 0; i < materialPool.Count; i++)
            {
                PoolInfo poolInfo = materialPool[i];
                if (poolInfo.chartId == chartId && poolInfo.Equal(info))
                {
                    poolInfo.referenceCount++;
                    // Writes the incremented copy back; changing only the local struct would leave
                    // the list unchanged.
                    materialPool[i] = poolInfo;
                    return poolInfo.material;
                }
            }

            // A miss neither creates nor adds an entry.
            return null;
        }

        /// <summary>
        /// 设置到材质池
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="info"></param>
        /// <param name="material"></param>
        public static void Set(string chartId, ChartMaterialInfo info, Material material)
        {
            // Adds a new entry with a count of one without looking for an existing match.
            PoolInfo poolInfo = default(PoolInfo);
            poolInfo.CopyFrom(info);
            poolInfo.chartId = chartId;
            poolInfo.material = material;
            poolInfo.referenceCount = 1;
            materialPool.Add(poolInfo);
        }

        /// <summary>
        /// 从材质池删除材质
        /// </summary>
        /// <param name="chartId"></param>
        /// <param name="info"></param>
        public static void Delete(string chartId, ChartMaterialInfo info)
        {
            // The index advances only when nothing was removed, so the entry shifted into slot i
            // is checked too.
            for (int i = 0; i < materialPool.Count;)
            {
                PoolInfo poolInfo = materialPool[i];
                if (poolInfo.chartId == chartId && poolInfo.Equal(info))
                {
                    poolInfo.referenceCount--;
                    // At zero or below the entry leaves the list; the Material object itself is
                    // not touched here.
                    if (poolInfo.referenceCount <= 0)
                    {
                        materialPool.RemoveAt(i);
                        continue;
                    }
                    else
                    {
                        materialPool[i] = poolInfo;
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// 清理指定图表的引用
        /// </summary>
        /// <param name="chartId"></param>
        public static void Delete(string chartId)
        {
            // Removes every entry of the chart regardless of its reference count.
            for (int i = 0; i < materialPool.Count;)
            {
                PoolInfo poolInfo = materialPool[i];
                if (poolInfo.chartId == chartId)
                {
                    materialPool.RemoveAt(i);
                    continue;
                }
                i++;
            }
        }

        public static void Clear()
        {
            materialPool.Clear();
        }
    }
}
