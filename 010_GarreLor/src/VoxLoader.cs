/*
 * Loader that only reports its type as VoxTerrain; its constructor sets no result holder, and all
 * other behaviour is inherited from ResLoader.
 */
using UnityEngine;

namespace GarreLor
{
    internal class VoxLoader : ResLoader
    {
        #region 构造
        public VoxLoader() 
        {
        }
        #endregion

        #region 获取资源类型
        /// <summary>
        /// 获取资源类型
        /// </summary>
        public override LoaderResType GetResType()
        {
            return LoaderResType.VoxTerrain;
        }
        #endregion

    }
}
