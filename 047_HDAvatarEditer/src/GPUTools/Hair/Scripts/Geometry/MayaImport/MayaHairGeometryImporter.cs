using GPUTools.Common.Scripts.Geometry.Importer;
using GPUTools.Hair.Scripts.Geometry.MayaImport.Data;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.MayaImport
{
    /// <summary>
    /// Imports hair strips (the meshes under HairContainer) grown on the scalp of ScalpProvider.
    /// </summary>
    public class MayaHairGeometryImporter : MonoBehaviour
    {
        public GameObject HairContainer;
        public ScalpMeshProvider ScalpProvider = new ScalpMeshProvider();
        public MayaHairData Data = new MayaHairData();
    }
}
