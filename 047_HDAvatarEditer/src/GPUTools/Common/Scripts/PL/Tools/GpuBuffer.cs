using System;
using UnityEngine;

namespace GPUTools.Common.Scripts.PL.Tools
{
    /// <summary>
    /// A compute buffer paired with the array it mirrors: PushData copies Data to the GPU,
    /// PullData reads the GPU copy back into Data.
    /// </summary>
    public class GpuBuffer<T> where T : struct
    {
        public ComputeBuffer ComputeBuffer { get; private set; }

        public T[] Data { get; set; }

        public int Count
        {
            get { return Data.Length; }
        }

        public GpuBuffer(T[] data, int stride)
        {
            Data = data;
            ComputeBuffer = new ComputeBuffer(data.Length, stride);
            ComputeBuffer.SetData(data);
        }

        public GpuBuffer(int count, int stride)
        {
            Data = new T[count];
            ComputeBuffer = new ComputeBuffer(count, stride);
        }

        public void PushData()
        {
            ComputeBuffer.SetData(Data);
        }

        public void PullData()
        {
            ComputeBuffer.GetData(Data);
        }

        public void Dispose()
        {
            if (ComputeBuffer != null)
                ComputeBuffer.Dispose();
        }
    }
}
