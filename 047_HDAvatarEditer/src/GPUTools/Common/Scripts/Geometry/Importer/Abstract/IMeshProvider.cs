using UnityEngine;
using GPUTools.Common.Scripts.PL.Tools;
using GPUTools.Common.Scripts.PL.Abstract;
namespace GPUTools.Common.Scripts.Geometry.Importer.Abstract
{
    /// <summary>
    /// 网格提供器接口。
    /// 定义了获取网格相关数据的属性和方法。
    /// </summary>
    public interface IMeshProvider
    {
        /// <summary>
        /// 获取从本地空间到世界空间的变换矩阵。
        /// </summary>
        Matrix4x4 ToWorldMatrix { get; }

        /// <summary>
        /// 获取本地空间到世界空间变换矩阵的计算缓冲区。
        /// </summary>
        GpuBuffer<Matrix4x4> ToWorldMatricesBuffer { get; }

        /// <summary>
        /// 获取网格对象。
        /// </summary>
        Mesh Mesh { get; }

        /// <summary>
        /// 验证网格提供器的有效性。
        /// </summary>
        /// <returns>如果网格提供器有效返回 true，否则返回 false。</returns>
        bool Validate();

        /// <summary>
        /// 分发资源，如计算缓冲区。
        /// </summary>
        void Dispatch();

        /// <summary>
        /// 释放网格提供器占用的资源。
        /// </summary>
        void Dispose();
    }
}
