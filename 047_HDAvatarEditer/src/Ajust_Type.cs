/*
 * Enumerates the adjustment kinds: position, rotation, scale, morpher and DMap.
 */
using HDAvatarEditer;
using UnityEngine;

public enum Ajust_Type
{
    Position,
    Rotation,
    Scale,
    Morpher,
    DMap,
}
