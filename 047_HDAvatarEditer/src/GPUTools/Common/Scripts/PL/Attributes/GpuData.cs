using System;

namespace GPUTools.Common.Scripts.PL.Attributes
{
    /// <summary>
    /// Marks a kernel property bound to the compute shader under Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GpuData : Attribute
    {
        public string Name { get; private set; }

        public GpuData(string name)
        {
            Name = name;
        }
    }
}
