// Stands in for Unity's UnityEngine.ComputeBuffer: a GPU buffer kept in memory; GetData reads back what SetData wrote
// (no compute shader runs, see ComputeShader).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public sealed class ComputeBuffer : IDisposable
    {
        private readonly int m_Stride;
        private byte[] m_Data;

        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
            m_Stride = stride;
            m_Data = new byte[count * stride];
        }

        public int count { get; private set; }

        /// <summary>Copies the array's elements (as raw bytes) to the buffer's start.</summary>
        public void SetData(Array data)
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int size = Math.Min(m_Data.Length, data.Length * Marshal.SizeOf(data.GetType().GetElementType()));
                Marshal.Copy(handle.AddrOfPinnedObject(), m_Data, 0, size);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>Copies the list's elements (as raw bytes) to the buffer's start.</summary>
        public void SetData<T>(System.Collections.Generic.List<T> data) where T : struct
        {
            SetData(data.ToArray());
        }

        /// <summary>Copies the buffer's bytes into the array (as many as it holds).</summary>
        public void GetData(Array data)
        {
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                int size = Math.Min(m_Data.Length, data.Length * Marshal.SizeOf(data.GetType().GetElementType()));
                Marshal.Copy(m_Data, 0, handle.AddrOfPinnedObject(), size);
            }
            finally
            {
                handle.Free();
            }
        }

        public void Release()
        {
            m_Data = new byte[0];
        }

        public void Dispose()
        {
            Release();
        }
    }
}
