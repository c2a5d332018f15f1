/*
 * Adds nothing to Property, so custom values use the base class's flat dictionary store.
 */
using UnityEngine;
using System.Reflection.Emit;

namespace SceneMgr
{
    class CustomProperty : Property
    {
    }
}
