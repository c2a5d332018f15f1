/*
 * Abstract base for an operation applied to a character: the owning CharacterBase is fixed at
 * construction, and subclasses supply the type, the apply step and its removal.
 */
using System;

namespace HDAvatarEditer
{
    public abstract class ApplyBase:IApply
    {
        public abstract ApplyType Type
        {
            get; 
        }

        public CharacterBase Owner
        {
            get;
            private set;
        }


        public ApplyBase(CharacterBase C)
        {
            Owner = C;
        }

        public abstract void Apply(Action callback);

        public abstract void  RemoveApply();

    }
}
