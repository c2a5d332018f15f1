// Stands in for Unity's UnityEngine.ComputeShader: a GPU program (a blank placeholder). Kernels are found by name and the
// values and buffers set are kept; Dispatch runs nothing, so the output buffers keep what they held.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ComputeShader : Object
    {
        private readonly List<string> m_Kernels = new List<string>();
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        private ComputeShader()
        {
        }

        public int FindKernel(string name)
        {
            if (!m_Kernels.Contains(name))
            {
                m_Kernels.Add(name);
            }
            return m_Kernels.IndexOf(name);
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer)
        {
            m_Values[kernelIndex + "/" + name] = buffer;
        }

        public void SetFloat(string name, float val)
        {
            m_Values[name] = val;
        }

        public void SetFloats(string name, params float[] values)
        {
            m_Values[name] = values;
        }

        public void SetInt(string name, int val)
        {
            m_Values[name] = val;
        }

        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ)
        {
        }
    }
}
