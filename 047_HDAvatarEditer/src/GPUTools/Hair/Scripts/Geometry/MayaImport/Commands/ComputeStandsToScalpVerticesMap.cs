/*
 * Fills the hair data's root-to-scalp map, one index per strand. For a skinned scalp the scalp
 * mesh's vertices are compared with the hair vertices and segment count to find each root's scalp
 * vertex; for any other scalp type every index stays 0. Data.Vertices and Data.Segments must be
 * set before this command runs.
 */
using System.Linq;
using GPUTools.Common.Scripts.Geometry.Importer;
using GPUTools.Common.Scripts.Tools.Commands;
using GPUTools.Hair.Scripts.Geometry.MayaImport.Data;
using GPUTools.Hair.Scripts.Geometry.Tools;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.MayaImport.Commands
{
	/// <summary>
	/// Calculates the mapping between hair roots and vertices in given scalp mesh that belongs to these roots.
	/// </summary>
	public class ComputeStandsToScalpVerticesMap : CacheChainCommand
	{
		readonly MayaHairGeometryImporter importer;
		readonly MayaHairData data;

		public ComputeStandsToScalpVerticesMap(MayaHairGeometryImporter importer)
		{
			this.importer = importer;
			this.data = importer.Data;
		}


		protected override void OnCache()
		{
			// The result replaces any earlier map on the importer's data.
			importer.Data.HairRootToScalpMap = ProcessHairRootToScalpMap();
		}


		int[] ProcessHairRootToScalpMap()
		{
			if (importer.ScalpProvider.Type == ScalpMeshType.Skinned) {
				var verticesInBindPose = importer.ScalpProvider.Mesh.vertices.ToList();
				return ScalpProcessingTools.HairRootToScalpIndices(verticesInBindPose,
																	importer.Data.Vertices,
																	importer.Data.Segments).ToArray();
			}
			// Strand count is vertices divided by segments: 120 vertices with 10 segments gives 12
			// zero entries.
			return new int[importer.Data.Vertices.Count / importer.Data.Segments];
		}
	}
}
