/*
 * Lets callers reach an underlying Unity ComputeBuffer through one read-only property.
 */
using UnityEngine;

namespace GPUTools.Common.Scripts.PL.Abstract
{
    /// <summary>
    /// 表示缓冲区的包装器接口，用于抽象不同类型的缓冲区操作。
    /// </summary>
    public interface IBufferWrapper
    {
        ComputeBuffer ComputeBuffer { get; }
    }
}
