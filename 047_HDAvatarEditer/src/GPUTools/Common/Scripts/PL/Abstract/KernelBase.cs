/*
 * Binding is redone by reflection on every Dispatch, so a buffer replaced between calls is bound
 * afresh. If the shader asset is not found in Resources, KernelId stays 0 and Dispatch returns at
 * once. Subclasses supply the X group count and may override Dispose, which does nothing here.
 */
using System.Reflection;
using GPUTools.Common.Scripts.PL.Attributes;
using GPUTools.Common.Scripts.PL.Tools;
using UnityEngine;

namespace GPUTools.Common.Scripts.PL.Abstract
{
    /// <summary>
    /// One kernel of a compute shader loaded from Resources: Dispatch binds every [GpuData]
    /// buffer property to the kernel under its name and runs GetGroupsNumX groups.
    /// </summary>
    public abstract class KernelBase : IPass
    {
        protected ComputeShader Shader;
        protected int KernelId;

        protected KernelBase(string shaderPath, string kernelName)
        {
            Shader = Resources.Load<ComputeShader>(shaderPath);
            if (Shader != null)
                KernelId = Shader.FindKernel(kernelName);
        }

        public virtual void Dispatch()
        {
            if (Shader == null)
                return;
            // GetProperties with no flags lists public properties only, so a non-public [GpuData]
            // property is never bound.
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                var attribute = (GpuData)System.Attribute.GetCustomAttribute(property, typeof(GpuData));
                if (attribute == null)
                    continue;
                var value = property.GetValue(this, null);
                // A property is skipped when its value is null or has no ComputeBuffer property.
                var bufferProperty = value == null ? null : value.GetType().GetProperty("ComputeBuffer");
                if (bufferProperty != null)
                    Shader.SetBuffer(KernelId, attribute.Name, (ComputeBuffer)bufferProperty.GetValue(value, null));
            }
            // Buffers are bound even when the count is zero or negative; only the dispatch itself
            // is skipped, and Y and Z are always 1.
            int groups = GetGroupsNumX();
            if (groups > 0)
                Shader.Dispatch(KernelId, groups, 1, 1);
        }

        public abstract int GetGroupsNumX();

        public virtual void Dispose()
        {
        }
    }
}
