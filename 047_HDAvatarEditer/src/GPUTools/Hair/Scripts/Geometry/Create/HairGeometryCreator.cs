/*
 * Awake flattens the Vertices of every group in Geomery.List into one list, then maps each strand
 * to a scalp vertex, or to all zeros when ScalpProvider does not validate. The getters only return
 * what Awake stored, so before it runs they give an empty list and an empty map.
 */
using System.Collections.Generic;
using System.Linq;
using GPUTools.Common.Scripts.Geometry.Importer;
using GPUTools.Hair.Scripts.Geometry.Abstract;
using GPUTools.Hair.Scripts.Geometry.Tools;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.Create
{
    /// <summary>
    /// Hair grown from a scalp mesh: the strands of all its geometry groups, Segments vertices a
    /// strand, in the scalp's local space. Awake gathers them.
    /// </summary>
    public class HairGeometryCreator : GeometryProviderBase
    {
        public int Segments = 5;
        public ScalpMeshProvider ScalpProvider = new ScalpMeshProvider();
        public CreatorGeometry Geomery = new CreatorGeometry();

        private List<Vector3> vertices = new List<Vector3>();
        private int[] hairRootToScalpMap = new int[0];

        public void Awake()
        {
            vertices = Geomery.List.SelectMany(group => group.Vertices).ToList();
            // Runs after vertices is assigned, because GetStandsNum counts the new list.
            hairRootToScalpMap = ScalpProvider.Validate()
                ? ScalpProcessingTools.HairRootToScalpIndices(ScalpProvider.Mesh.vertices.ToList(), vertices, Segments).ToArray()
                : new int[GetStandsNum()];
        }

        public override List<Vector3> GetVertices()
        {
            return vertices;
        }

        public override int[] GetHairRootToScalpMap()
        {
            return hairRootToScalpMap;
        }

        public override int GetSegmentsNum()
        {
            return Segments;
        }

        public override int GetStandsNum()
        {
            // Integer division: 23 vertices with Segments 5 give 4 strands, and the last 3
            // vertices count toward none. Segments must not be 0.
            return vertices.Count / Segments;
        }
    }
}
