using UnityEngine;

namespace EffectBackGround
{
    /// <summary>
    /// Marks a background node with the type it was built for.
    /// </summary>
    public class EffectObject : MonoBehaviour
    {
        public EffectBackTypeEnum EffectType;
    }
}
