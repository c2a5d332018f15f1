/*
 * Declares an empty class with only a parameterless constructor.
 */
using UnityEngine;
namespace HDAvatarEditer
{
    /// <summary>
    /// 记录查找的配置挂点数据包装类
    /// </summary>
    class BoneWrapper
    {
        public BoneWrapper()
        {

        }
    }
}
