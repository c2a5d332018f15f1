/*
 * Exposes the single BaseInstance that a replacement handler works on.
 */
using UnityEngine;
using PriviZo.DataProvider.BaseData;

namespace EltaTix.ResReplacer
{
    public interface IReplaceResHandler
    {
        BaseInstance ItemInstance { get;  set; }
    }
}
