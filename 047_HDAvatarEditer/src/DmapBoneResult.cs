using System.Collections.Generic;

namespace HDAvatarEditer
{
    /*! \brief dmap 骨骼数据 集合 */
	public struct DmapBoneResult : IResCache
	{
        /*! \brief 变换矩阵 调节骨骼数据集合 */
        public List<RangeValue> AdjustBones; 
        /*! \brief 资源ID 读资源路径一致 */
        public ResId Resid { get; set; }

        /// <summary>
        /// Names DmapBoneLoaderWorker as the worker that reloads this entry.
        /// </summary>
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo { resid = Resid, LoaderName = typeof(DmapBoneLoaderWorker).FullName };
        }
    }
}
