/*
 * Bends the meshes under a game object onto a circular arc by rewriting their vertices. SetBlend
 * scales each vertex's position along the text by the text width to a 0..1 value. That value picks
 * an angle on an arc whose length equals the text width, and the vertex moves onto that arc in the
 * plane chosen by the bend direction. Original vertices are captured per mesh on first use, and
 * every later call starts from them, so repeated calls with changing angles do not build on each
 * other.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    class DoTextBlend
    {
        /// <summary>
        /// Exposed so callers can write the captured originals back to each mesh to undo the bend.
        /// </summary>
        public Dictionary<Mesh, Vector3[]> originalVertices { get { return _meshVertices; } }

        /// <summary>
        /// Vertices as first read from each mesh; they are the input of every later SetBlend call
        /// on that mesh.
        /// </summary>
        private Dictionary<Mesh, Vector3[]> _meshVertices = new Dictionary<Mesh, Vector3[]>();

        /// <summary>
        /// Per-mesh output buffer, written and assigned back to the mesh on every call.
        /// </summary>
        private Dictionary<Mesh, Vector3[]> _tempMeshVertices = new Dictionary<Mesh, Vector3[]>();

        public void SetBlend(GameObject obj, float angle, BlendDirection direction, BlendAnchor anchor, TextDirection textDirection, float textWidth, float leftX, float offset)
        {
            // spent is the arc radius for an arc of angle degrees whose length is textWidth: width
            // 10 at 90 degrees gives 10 * 360 / 90 / 2π ≈ 6.37. angle must not be zero; the
            // callers shown restore vertices instead of calling here when it is near zero.
            float spent = textWidth * 360 / angle / (2 * Mathf.PI);
            float factor = 1.0f / textWidth;
            float init = 0;
            // init is the arc angle at the end where dif is 1, and the other end lies at init +
            // angle, so the anchor picks which part of the arc the text covers and shifts offset
            // to match.
            switch (anchor)
            {
                case BlendAnchor.None:
                    // Centred: at 90 degrees the text spans 45 to 135, symmetric about straight
                    // up, so the middle keeps its depth and both ends curve away.
                    init = 90 - angle * 0.5f;
                    break;
                case BlendAnchor.Bottom:
                    switch (textDirection)
                    {
                        case TextDirection.Vertical:
                        case TextDirection.Accumulation:
                        case TextDirection.Rotate90:
                            init = 90 - angle;
                            offset += -textWidth * 0.5f;
                            break;
                        default:
                            // The dif = 1 end lands at 90 degrees, where cos is 0 and sin equals
                            // the radius, so that end keeps its depth and sits at offset, moved
                            // half a width to that edge; Top mirrors this for the other end.
                            init = 90;
                            offset += textWidth * 0.5f;
                            break;
                    }
                    break;
                case BlendAnchor.Top:
                    switch (textDirection)
                    {
                        case TextDirection.Vertical:
                        case TextDirection.Accumulation:
                        case TextDirection.Rotate90:
                            init = 90;
                            offset += textWidth * 0.5f;
                            break;
                        default:
                            init = 90 - angle;
                            offset += -textWidth * 0.5f;
                            break;
                    }
                    break;
                default:
                    init = 90 - angle * 0.5f;
                    break;
            }
            // All meshes under the object share one text width and left edge, so the pieces of one
            // word or text stay on the same arc.
            MeshFilter[] filters = obj.GetComponentsInChildren<MeshFilter>();
            float dif = 0;
            for (int i = 0; i < filters.Length; i++)
            {
                Vector3[] oris = null;
                Vector3[] vertices = null;
                // MeshFilter.mesh is used as the cache key; for a mesh seen before, the originals
                // captured then are used, so later changes to that mesh by other code are not
                // read.
                if (_meshVertices.ContainsKey(filters[i].mesh))
                {
                    oris = _meshVertices[filters[i].mesh];
                    vertices = _tempMeshVertices[filters[i].mesh];
                }
                else
                {
                    oris = filters[i].mesh.vertices;
                    _meshVertices[filters[i].mesh] = oris;
                    vertices = new Vector3[oris.Length];
                    _tempMeshVertices[filters[i].mesh] = vertices;
                }
                for (int j = 0; j < oris.Length; j++)
                {
                    switch (textDirection)
                    {
                        case TextDirection.Horizontal:
                        default:
                            // dif goes from 0 at leftX to 1 one text width to the right; the
                            // vertex's own x is replaced by its arc position while y is kept.
                            dif = (oris[j].x - leftX) * factor;
                            float angleRad = ((1 - dif) * angle + init) * Mathf.Deg2Rad;
                            // With width 10, leftX -5, 90 degrees and no anchor, x -5 maps to 135
                            // degrees and x 5 to 45, so x becomes about -4.5 and 4.5 plus offset,
                            // and Forward moves both ends 6.37 - 4.5 ≈ 1.87 along -z.
                            Vector2 posDif = new Vector2(Mathf.Cos(angleRad) * spent, Mathf.Sin(angleRad) * spent);
                            switch (direction)
                            {
                                // Forward and Back push the curve along z in opposite senses; Left
                                // and Right push it along y instead and keep z.
                                case BlendDirection.Forward:
                                    vertices[j].x = posDif.x + offset;
                                    vertices[j].y = oris[j].y;
                                    vertices[j].z = oris[j].z + posDif.y - spent;
                                    break;
                                case BlendDirection.Back:
                                    vertices[j].x = posDif.x + offset;
                                    vertices[j].y = oris[j].y;
                                    vertices[j].z = oris[j].z - posDif.y + spent;
                                    break;
                                case BlendDirection.Left:
                                    vertices[j].x = posDif.x + offset;
                                    vertices[j].y = oris[j].y - posDif.y + spent;
                                    vertices[j].z = oris[j].z;
                                    break;
                                case BlendDirection.Right:
                                    vertices[j].x = posDif.x + offset;
                                    vertices[j].y = oris[j].y + posDif.y - spent;
                                    vertices[j].z = oris[j].z;
                                    break;
                            }
                            break;
                        case TextDirection.Vertical:
                        case TextDirection.Accumulation:
                        case TextDirection.Rotate90:
                            // Vertical layouts measure along y: dif is 1 where y equals -leftX and
                            // drops by 1 per text width on either side, and the arc position
                            // replaces y instead of x.
                            dif = 1 - Mathf.Abs((oris[j].y + leftX) * factor);
                            angleRad = ((1 - dif) * angle + init) * Mathf.Deg2Rad;
                            posDif = new Vector2(Mathf.Cos(angleRad) * spent, Mathf.Sin(angleRad) * spent);
                            switch (direction)
                            {
                                case BlendDirection.Forward:
                                    vertices[j].x = oris[j].x;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z + posDif.y - spent;
                                    break;
                                case BlendDirection.Back:
                                    vertices[j].x = oris[j].x;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z - posDif.y + spent;
                                    break;
                                case BlendDirection.Left:
                                    vertices[j].x = oris[j].x - posDif.y + spent;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z;
                                    break;
                                case BlendDirection.Right:
                                    vertices[j].x = oris[j].x + posDif.y - spent;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z;
                                    break;
                            }
                            break;
                        // Matches the vertical case except that Left and Right flip the sign of
                        // the x shift.
                        case TextDirection.Rotate270:
                            dif = 1 - Mathf.Abs((oris[j].y + leftX) * factor);
                            angleRad = ((1 - dif) * angle + init) * Mathf.Deg2Rad;
                            posDif = new Vector2(Mathf.Cos(angleRad) * spent, Mathf.Sin(angleRad) * spent);
                            switch (direction)
                            {
                                case BlendDirection.Forward:
                                    vertices[j].x = oris[j].x;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z + posDif.y - spent;
                                    break;
                                case BlendDirection.Back:
                                    vertices[j].x = oris[j].x;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z - posDif.y + spent;
                                    break;
                                case BlendDirection.Left:
                                    vertices[j].x = oris[j].x + posDif.y - spent;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z;
                                    break;
                                case BlendDirection.Right:
                                    vertices[j].x = oris[j].x - posDif.y + spent;
                                    vertices[j].y = posDif.x + offset;
                                    vertices[j].z = oris[j].z;
                                    break;
                            }
                            break;
                    }
                }
                // Assigning the buffer back is the only write to the mesh and is what makes the
                // bend show.
                filters[i].mesh.vertices = vertices;
            }
        }
    }
}
