/*
 * Defines three physique kinds: Woman, Man and Origin.
 */
using UnityEngine;
using LitJson;

namespace VirtualBoneSystem
{
    public enum PHYSIQUE_TYPE
    {
        Woman,
        Man,
        Origin
    }

}
