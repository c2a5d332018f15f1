using System;

namespace EffectBackGround
{
    /// <summary>
    /// Marks the control class that builds the backgrounds of a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EffectBackStyleAttribute : Attribute
    {
        public EffectBackTypeEnum EffectBackType { get; private set; }

        public EffectBackStyleAttribute(EffectBackTypeEnum effectBackType)
        {
            EffectBackType = effectBackType;
        }
    }
}
