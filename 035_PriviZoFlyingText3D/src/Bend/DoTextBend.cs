/*
 * Bends the meshes of one text object onto a circular arc, in place. SetBend gathers the object's
 * word meshes and rich-effect meshes. It maps each vertex's fraction along the run axis to an
 * angle on a circle whose arc length equals the text width, then writes the bent positions back to
 * the mesh. The first time a mesh is seen, its vertices are cached as the original along with a
 * scratch buffer, and every later call bends from that cached original. As a result, repeated
 * calls with different angles do not accumulate, and callers can undo the bend by writing the
 * cache back.
 */
namespace PriviZo.FlyingText3D.Bend
{
    using System.Collections.Generic;
    using UnityEngine;

    internal class DoTextBend
    {
        /// <summary>
        /// Vertices of each mesh as read on its first bend. Every later bend starts from these, and
        /// a restore writes them back.
        /// </summary>
        private Dictionary<Mesh, Vector3[]> _meshVertices = new Dictionary<Mesh, Vector3[]>();
        /// <summary>
        /// Per-mesh output buffer of the same length as the original, reused on each call, so a
        /// mesh's buffer is allocated only on its first visit.
        /// </summary>
        private Dictionary<Mesh, Vector3[]> _tempMeshVertices = new Dictionary<Mesh, Vector3[]>();

        public Dictionary<Mesh, Vector3[]> originalVertices
        {
            get { return _meshVertices; }
        }

        /// <summary>
        /// angle is the whole arc in degrees and textWidth the word length; both must be non-zero
        /// because both are divisors below. offset arrives as the word's centre on the run axis and
        /// is moved here to whichever edge the anchor pins.
        /// </summary>
        public void SetBend(GameObject obj, float angle, BendDirection direction, BendAnchor anchor, TextDirection textDirection, float textWidth, float leftX, float offset)
        {
            // This is the radius of a circle on which an arc of angle degrees has length
            // textWidth. Example: width 10 and angle 90 give r ≈ 6.37, and 6.37 × π/2 ≈ 10, so the
            // text keeps its length when bent.
            var mAngle = textWidth * 360 / angle / (Mathf.PI * 2);
            var inverseWidth = 1f / textWidth;
            // start is the angle in degrees at the hx = 1 end of the run, and the hx = 0 end sits
            // at start + angle. At 90° the bend adds no depth.
            var start = 0f;

            // The anchor picks the point that stays put. Horizontal example with angle 60: Left
            // gives start 30, so the near edge lands on 90° at x = leftX. Right gives start 90, so
            // the far edge stays at leftX + width. Center spans 60° to 120° around the word's
            // centre.
            switch (anchor)
            {
                case BendAnchor.Left:
                    // For vertical-type layouts, Left pins the hx = 1 end and Right the hx = 0
                    // end, the reverse of horizontal.
                    switch (textDirection)
                    {
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            start = 90;
                            offset += textWidth * 0.5f;
                            break;
                        default:
                            start = 90 - angle;
                            offset += -textWidth * 0.5f;
                            break;
                    }
                    break;
                case BendAnchor.Right:
                    switch (textDirection)
                    {
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            start = 90 - angle;
                            offset += -textWidth * 0.5f;
                            break;
                        default:
                            start = 90;
                            offset += textWidth * 0.5f;
                            break;
                    }
                    break;
                default:
                    start = 90 - angle * 0.5f;
                    break;
            }

            // Word meshes and rich-effect meshes are bent with the same arc, and either list may
            // be absent.
            List<TextObjectInfo.MeshObjectInfo> meshList = new List<TextObjectInfo.MeshObjectInfo>();
            TextObjectInfo textObject = obj.GetComponent<TextObjectInfo>();
            if (textObject.wordMeshObjectInfo != null)
            {
                meshList.AddRange(textObject.wordMeshObjectInfo);
            }
            if (textObject.richEffectMeshObjectInfo != null)
            {
                meshList.AddRange(textObject.richEffectMeshObjectInfo);

            }

            float hx = 0;
            Vector3[] ts;
            Vector2 pos;

            for (int m = 0; m < meshList.Count; m++)
            {
                Vector3[] original = null;
                ts = null;
                // On a cache hit the stored original and buffer are reused. On a miss, the mesh's
                // current vertices become the original.
                if (_meshVertices.ContainsKey(meshList[m].mesh))
                {
                    original = _meshVertices[meshList[m].mesh];
                    ts = _tempMeshVertices[meshList[m].mesh];
                }
                else
                {
                    original = meshList[m].mesh.vertices;
                    _meshVertices[meshList[m].mesh] = original;
                    ts = new Vector3[original.Length];
                    _tempMeshVertices[meshList[m].mesh] = ts;
                }


                for (int j = 0; j < original.Length; j++)
                {
                    switch (textDirection)
                    {
                        // Any text direction not listed is bent as horizontal text.
                        default:
                        case TextDirection.Horizontal:
                            // hx is 0 at leftX and 1 at leftX + textWidth, so the angle falls from
                            // start + angle to start across the word. Example: angle 60, Center
                            // (start 60), hx 0.25 gives 0.75 × 60 + 60 = 105°.
                            hx = (original[j].x - leftX) * inverseWidth;
                            float hy = ((1f - hx) * angle + start) * Mathf.Deg2Rad;

                            // pos.x replaces the run coordinate, and pos.y - mAngle is the drop
                            // from the apex: zero at 90° and negative on either side.
                            pos = new Vector2(Mathf.Cos(hy) * mAngle, Mathf.Sin(hy) * mAngle);

                            // Forward and Down add the drop to z or y, bending the ends toward -z
                            // or -y. Back and Up subtract it, bending the ends the other way. The
                            // remaining axis keeps its original value.
                            switch (direction)
                            {
                                case BendDirection.Forward:
                                    ts[j].x = pos.x + offset;
                                    ts[j].y = original[j].y;
                                    ts[j].z = original[j].z + pos.y - mAngle;
                                    break;
                                case BendDirection.Back:
                                    ts[j].x = pos.x + offset;
                                    ts[j].y = original[j].y;
                                    ts[j].z = original[j].z - pos.y + mAngle;
                                    break;
                                case BendDirection.Up:
                                    ts[j].x = pos.x + offset;
                                    ts[j].y = original[j].y - pos.y + mAngle;
                                    ts[j].z = original[j].z;
                                    break;
                                case BendDirection.Down:
                                    ts[j].x = pos.x + offset;
                                    ts[j].y = original[j].y + pos.y - mAngle;
                                    ts[j].z = original[j].z;
                                    break;
                            }
                            break;
                        case TextDirection.Vertical:
                        case TextDirection.Rotate90:
                        case TextDirection.Accumulation:
                            // Here the run axis is y, and the caller passes leftX negated. hx is 1
                            // at y = -leftX and 0 one textWidth below it.
                            hx = 1 - Mathf.Abs((original[j].y + leftX) * inverseWidth);
                            float h = ((1f - hx) * angle + start) * Mathf.Deg2Rad;
                            pos = new Vector2(Mathf.Cos(h) * mAngle, Mathf.Sin(h) * mAngle);

                            // pos.x becomes y. The drop goes into z for Forward and Back, and into
                            // x for Up and Down, where Up moves the ends toward +x.
                            switch (direction)
                            {
                                case BendDirection.Forward:
                                    ts[j].x = original[j].x;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z + pos.y - mAngle;
                                    break;
                                case BendDirection.Back:
                                    ts[j].x = original[j].x;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z - pos.y + mAngle;
                                    break;
                                case BendDirection.Up:
                                    ts[j].x = original[j].x - pos.y + mAngle;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z;
                                    break;
                                case BendDirection.Down:
                                    ts[j].x = original[j].x + pos.y - mAngle;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z;
                                    break;
                            }
                            break;
                        // Same as the vertical case except that Up and Down swap the sign of the x
                        // shift, so Up moves the ends toward -x.
                        case TextDirection.Rotate270:
                            hx = 1 - Mathf.Abs((original[j].y + leftX) * inverseWidth);
                            float ha = ((1f - hx) * angle + start) * Mathf.Deg2Rad;
                            pos = new Vector2(Mathf.Cos(ha) * mAngle, Mathf.Sin(ha) * mAngle);

                            switch (direction)
                            {
                                case BendDirection.Forward:
                                    ts[j].x = original[j].x;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z + pos.y - mAngle;
                                    break;
                                case BendDirection.Back:
                                    ts[j].x = original[j].x;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z - pos.y + mAngle;
                                    break;
                                case BendDirection.Up:
                                    ts[j].x = original[j].x + pos.y - mAngle;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z;
                                    break;
                                case BendDirection.Down:
                                    ts[j].x = original[j].x - pos.y + mAngle;
                                    ts[j].y = pos.x + offset;
                                    ts[j].z = original[j].z;
                                    break;
                            }
                            break;
                    }
                }
                // Assigning Mesh.vertices copies the buffer into the mesh, so ts can be reused on
                // the next call.
                meshList[m].mesh.vertices = ts;
            }
        }
    }
}
