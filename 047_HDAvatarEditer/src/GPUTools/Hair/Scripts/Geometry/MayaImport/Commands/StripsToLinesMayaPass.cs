/*
 * Turns each hair strip mesh under the importer's hair container into a list of points in the
 * scalp's local space, then stores all points, strand after strand in child order, as Data.Lines.
 * Data.Segments is written after each strand, so it ends as the last strand's point count and fits
 * every strand only when all have the same count.
 */
using System.Collections.Generic;
using GPUTools.Hair.Scripts.Geometry.MayaImport;
using GPUTools.Common.Scripts.Tools.Commands;
using GPUTools.Hair.Scripts.Geometry.MayaImport.Data;
using UnityEngine;

namespace GPUTools.Hair.Scripts.Geometry.MayaImport.Commands
{
	/// <summary>
	/// Converts triangle strip data to lines data in Local-Scalp space.
	/// </summary>
	public class StripsToLinesMayaPass : ICacheCommand
	{
		readonly MayaHairGeometryImporter importer;

		public StripsToLinesMayaPass (MayaHairGeometryImporter importer)
		{
			this.importer = importer;
		}

		public void Cache() {
			// Includes MeshFilters on the container itself and all descendants, active or not.
			var stands = importer.HairContainer.GetComponentsInChildren<MeshFilter>();
			var allLines = new List<Vector3>();
			for (var i = 0; i < stands.Length; i++) {
				var lines = CacheStand(stands[i]);
				allLines.AddRange(lines);
				importer.Data.Segments = lines.Count;
			}
			importer.Data.Lines = allLines;
		}

		List<Vector3> CacheStand(MeshFilter meshFilter)
		{
			var vertices = meshFilter.sharedMesh.vertices;
			var triangles = meshFilter.sharedMesh.triangles;
			var lines = new List<Vector3>();
			// Each group of six indices is one quad of two triangles, giving one point per quad: a
			// strip with 60 indices yields 10 points.
			for (var i = 0; i < triangles.Length; i+=6) {
				// The third index of the quad's first triangle picks the point taken for that
				// quad.
				var origin = triangles[i+2];
				var line = ToScalpSpace(meshFilter, vertices[origin]);
				lines.Add(line);
			}
			return lines;
		}

		Vector3 ToScalpSpace(MeshFilter filter, Vector3 point)
		{
			// Inverse of the scalp's local-to-world matrix maps world points back into scalp
			// space.
			var toLocalSpace = importer.ScalpProvider.ToWorldMatrix.inverse;
			var pointInWorldSpace = filter.transform.TransformPoint(point);
			// MultiplyPoint3x4 applies rotation, scale and translation without a projective
			// divide.
			return toLocalSpace.MultiplyPoint3x4(pointInWorldSpace);
		}
	}
}
