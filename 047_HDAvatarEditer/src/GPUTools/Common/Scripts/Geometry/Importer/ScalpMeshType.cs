/*
 * Tells the geometry importer whether a scalp mesh is static or skinned, as one of two enum
 * values.
 */
using UnityEngine;
using GPUTools.Common.Scripts.Tools.Commands;
using GPUTools.Common.Scripts.PL.Abstract;
using GPUTools.Common.Scripts.PL.Tools;
namespace GPUTools.Common.Scripts.Geometry.Importer
{
   public enum ScalpMeshType
    {
        Static,
        Skinned
    }
}
