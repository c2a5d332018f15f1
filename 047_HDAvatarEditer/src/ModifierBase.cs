/*
 * Base modifier holding a type, a name and the target character; DoModifier does nothing here, so
 * derived modifiers override it.
 */
using System;
using System.Collections.Generic;

namespace HDAvatarEditer
{
    public class ModifierBase<Tin> : IModifier
    {
        public MODIFIER_TYPE Type
        {
            get;
        }

        public string Name
        {
            get;
        }

        public CharacterBase Role
        {
            get;
            set;
        }

        public virtual void DoModifier(List<Tin> ModifierinfoList, Action FinishedCallback)
        {
        }
    }
}
