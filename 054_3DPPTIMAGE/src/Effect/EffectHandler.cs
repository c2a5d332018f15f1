/*
 * Declares an empty class in the effect namespace, with no members.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _3DPPT_IMAGE.Effect
{
    class EffectHandler
    {
    }
}
