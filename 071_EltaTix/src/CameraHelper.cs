/*
 * Declares an empty public class with no members or behaviour.
 */
using UnityEngine;
using SylaTec;
using BasicOperation;
using PriviZo.DataProvider.BaseData;

namespace EltaTix
{
    public class CameraHelper
    {
        
    }
}
