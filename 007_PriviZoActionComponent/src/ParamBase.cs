/*
 * Base for action settings; Clone is a shallow MemberwiseClone, so reference fields are shared.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace PriviZo.ActionComponent
{
    public class ParamBase
    {
        public string strName = string.Empty;
		public int ActionInstId=0;

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
