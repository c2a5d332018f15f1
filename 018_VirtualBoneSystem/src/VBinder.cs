/*
 * Declares two callback delegates: one with no parameters, one taking a single bool.
 */
using UnityEngine;
using LitJson;


namespace VirtualBoneSystem
{
    public delegate void del_BindShoesFinish();
    public delegate void del_RoleBindObjState(bool istakeshoes);
}
