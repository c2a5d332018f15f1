/*
 * Builds and updates a flat quad mesh that marks a range of characters in a laid-out 3D text
 * object. HightlightText makes one quad per line, and HightlightWord makes one quad per word
 * record. Both walk the text's line and word layout records and keep entries whose index falls in
 * [startPosition, endPosition). They turn those extents into four corner vertices per quad and
 * hand the list to UpdateMesh, which creates or refills the mesh object and its material. Passing
 * null for the highlight creates a new child of the text's transform, while passing back an
 * earlier result reuses it. The highlight is then moved to the text's position, pushed along its
 * forward axis and shifted by GetOffsetByTextAnchor.
 */
namespace PriviZo.FlyingText3D {
    using UnityEngine;
    using System.Collections.Generic;
    using PriviZo.FlyingText3D.Composition;
    /// <summary>
    /// Every member is static and the class has no fields, so all state lives in the passed
    /// TextObjectInfo and the highlight GameObject.
    /// </summary>
    public class GenerateHightlightMesh {
        #region static methods of public type
        /// <summary>
        /// Returns the highlight object, newly created when m_hightlight is null, with one quad for
        /// each line that holds at least one selected word; if no word index is in range the mesh
        /// is emptied but the object is still returned and positioned.
        /// </summary>
        public static GameObject HightlightText (TextObjectInfo m_textInfo, int startPosition, int endPosition, GameObject m_hightlight, Color color = default (Color)) {
            List<Vector3> vertices = new List<Vector3> ();
            var textDirection = m_textInfo.textDirection;
            float minLineX, maxLineX, minLineY, maxLineY;
            bool ishidden;
            // The extents and the flag are reset per line, so selected words on one line never
            // widen another line's quad.
            for (var lineIndex = 0; lineIndex < m_textInfo.lineInfos.Count; lineIndex++) {
                var lineInfo = m_textInfo.lineInfos[lineIndex];
                minLineX = float.MaxValue;
                maxLineX = float.MinValue;
                minLineY = float.MaxValue;
                maxLineY = float.MinValue;
                // Set once any word on this line is in range; only then does the line contribute a
                // quad.
                ishidden = false;
                for (int i = 0; i < lineInfo.wordInfos.Count; i++) {
                    var wordInfo = lineInfo.wordInfos[i];
                    bool IsRotateChar;
                    // Rotate90 and Rotate270 treat every glyph as rotated; under Vertical only
                    // glyphs that FlyingText.IsRoateInVertical accepts count, and Accumulation or
                    // Horizontal give false.
                    switch (textDirection) {
                        case (TextDirection.Rotate90):
                        case (TextDirection.Rotate270):
                        IsRotateChar = true;
                        break;
                        default:
                        IsRotateChar = (textDirection == TextDirection.Vertical && FlyingText.IsRoateInVertical (wordInfo));
                        break;
                    }
                    // Start is inclusive and end exclusive, so start 3 and end 5 select indices 3
                    // and 4, and start >= end selects nothing.
                    if (wordInfo.index >= startPosition && wordInfo.index < endPosition) {
                        ishidden = true;
                        switch (m_textInfo.textDirection) {
                            case TextDirection.Horizontal:
                            if (wordInfo.positionX < minLineX) {
                                minLineX = wordInfo.positionX;
                            }
                            // The right edge includes the word's padding: positionX 2, width 3,
                            // padding 1 extends maxLineX to 6, while minLineX takes the leftmost
                            // selected positionX.
                            if (wordInfo.positionX + wordInfo.width + wordInfo.padding > maxLineX) {
                                maxLineX = wordInfo.positionX + wordInfo.width + wordInfo.padding;
                            }
                            break;
                            case TextDirection.Vertical:
                            case TextDirection.Rotate90:
                            case TextDirection.Accumulation:
                            {
                                float meshPositionY = wordInfo.positionY;
                                if (!IsRotateChar) {
                                    // Unrotated glyphs are shifted by their font rect's yMin so
                                    // the extent follows the glyph rather than its baseline
                                    // position.
                                    meshPositionY += wordInfo.rectFont.yMin;
                                }
                                // Here padding extends the low end: positionY 10, width 5, padding
                                // 1 gives the span 9 to 15.
                                if (meshPositionY - wordInfo.padding < minLineY) {
                                    minLineY = meshPositionY - wordInfo.padding;
                                }
                                if (meshPositionY + wordInfo.width > maxLineY) {
                                    maxLineY = meshPositionY + wordInfo.width;
                                }
                                break;
                            }
                            case TextDirection.Rotate270:
                            {
                                // Rotate270 puts the padding on the high end instead: the same
                                // positionY 10, width 5, padding 1 gives 10 to 16.
                                float meshPositionY = wordInfo.positionY;
                                if (!IsRotateChar) {
                                    meshPositionY += wordInfo.rectFont.yMin;
                                }
                                if (meshPositionY < minLineY) {
                                    minLineY = meshPositionY;
                                }
                                if (meshPositionY + wordInfo.width + wordInfo.padding > maxLineY) {
                                    maxLineY = meshPositionY + wordInfo.width + wordInfo.padding;
                                }
                                break;
                            }
                        }
                    }
                }
                if (ishidden) {
                    if (FlyingText.IsVertical (m_textInfo.textDirection)) {
                        // Vertical layouts use the line's positionX and height for x and the
                        // collected Y extent for y; with box height 4 and zero padding, top is
                        // -max(0, -2) = 0.
                        float left = (-m_textInfo.GetTextBoxWidth () + m_textInfo.padding.left - m_textInfo.padding.right) * 0.5f;
                        float top = -Mathf.Max (0, (-m_textInfo.GetTextBoxHeight () + m_textInfo.padding.top - m_textInfo.padding.bottom) * 0.5f);
                        // Corners go top-left, top-right, bottom-right, bottom-left, the order
                        // GetTriangles splits into two triangles.
                        vertices.Add (new Vector3 (lineInfo.positionX + left, maxLineY + top - m_textInfo.addPos.y));
                        vertices.Add (new Vector3 (lineInfo.positionX + lineInfo.height + left, maxLineY + top - m_textInfo.addPos.y));
                        vertices.Add (new Vector3 (lineInfo.positionX + lineInfo.height + left, minLineY + top - m_textInfo.addPos.y));
                        vertices.Add (new Vector3 (lineInfo.positionX + left, minLineY + top - m_textInfo.addPos.y));
                    } else {
                        // Both offsets are clamped at zero: box width 10 with padding 1 and 1
                        // gives -5, so left becomes 0, while box height 4 with zero padding gives
                        // top 2.
                        float left = Mathf.Max (0, (-m_textInfo.GetTextBoxWidth () + m_textInfo.padding.left - m_textInfo.padding.right) * 0.5f);
                        float top = Mathf.Max (0, (m_textInfo.GetTextBoxHeight () - m_textInfo.padding.top + m_textInfo.padding.bottom) * 0.5f);
                        // The vertical band comes from the line's positionY and height, lifted by
                        // the yMin of the line's maxLineHeightChar font rect, not from the
                        // selected words.
                        float offsetTop = lineInfo.maxLineHeightChar.rectFont.yMin;
                        vertices.Add (new Vector3 (minLineX + left - m_textInfo.addPos.x, lineInfo.positionY + offsetTop + lineInfo.height + top));
                        vertices.Add (new Vector3 (maxLineX + left - m_textInfo.addPos.x, lineInfo.positionY + offsetTop + lineInfo.height + top));
                        vertices.Add (new Vector3 (maxLineX + left - m_textInfo.addPos.x, lineInfo.positionY + offsetTop + top));
                        vertices.Add (new Vector3 (minLineX + left - m_textInfo.addPos.x, lineInfo.positionY + offsetTop + top));
                    }
                }
            }
            // Materials are only chosen on creation; on reuse null is passed, so UpdateMesh leaves
            // the existing material, color and render queue unchanged.
            var create = (m_hightlight == null);
            // default(Color) is transparent black (0, 0, 0, 0), so passing exactly that value is
            // treated as no color.
            if (color != default(Color)) {
                var shader = Shader.Find ("3DText/Panel");
                if (shader == null) {
                    // The pooled material is copied so that setting _Color on it affects only this
                    // highlight; render queue 2900 is drawn before the 2920 used without a color.
                    m_hightlight = UpdateMesh (m_hightlight, vertices, create ? GameObject.Instantiate (ObjectPool<Material>.Get (StringDefine.HIGHTLIGHT_MAT)) as Material : null, 2900, color);
                } else {
                    m_hightlight = UpdateMesh (m_hightlight, vertices, create ? new Material (shader) : null, 2900, color);
                }
            } else {
                // Without a color the pooled material is used directly, so the render queue set in
                // UpdateMesh lands on the pooled instance.
                m_hightlight = UpdateMesh (m_hightlight, vertices, create ? ObjectPool<Material>.Get (StringDefine.HIGHTLIGHT_MAT) : null, 2920, color);
            }
            // Parent and layer are only set when the object is new; a reused object keeps whatever
            // parent and layer it already has.
            if (create) {
                m_hightlight.transform.SetParent (m_textInfo.transform, false);
                m_hightlight.layer = LayerID.LayerText3D;
                m_hightlight.transform.localPosition = m_textInfo.transform.localPosition;
            }

            m_hightlight.transform.localScale = Vector3.one;
            var zOffset = Text3DSetting.HightlightZOffset;
            // Scaling the push by lossyScale.z keeps the shift along the text's local z equal to
            // zOffset whatever the text's scale.
            m_hightlight.transform.position = m_textInfo.transform.position + m_textInfo.transform.forward * zOffset * m_textInfo.transform.lossyScale.z;
            // Subtracting the anchor offset moves the quads, which are laid out around the box
            // center, to match where the anchored text actually sits.
            m_hightlight.transform.localPosition = m_hightlight.transform.localPosition - GetOffsetByTextAnchor (m_textInfo);
            m_hightlight.transform.rotation = m_textInfo.transform.rotation;

            return m_hightlight;
        }
        /// <summary>
        /// Same flow as HightlightText, but each selected word record gets its own quad sized by
        /// its font's line height, and leading blank or newline records of each line are ignored.
        /// </summary>
        public static GameObject HightlightWord (TextObjectInfo m_textInfo, int startPosition, int endPosition, GameObject m_hightlight, Color color = default (Color)) {
            List<Vector3> vertices = new List<Vector3> ();
            var textDirection = m_textInfo.textDirection;
            float minLineX, maxLineX, minLineY, maxLineY;
            bool ishidden;
            for (var lineIndex = 0; lineIndex < m_textInfo.lineInfos.Count; lineIndex++) {
                var lineInfo = m_textInfo.lineInfos[lineIndex];
                bool isEmptyHightlihgtLine = true;
                for (int i = 0; i < lineInfo.wordInfos.Count; i++) {
                    var wordInfo = lineInfo.wordInfos[i];
                    // The flag is reset per line and cleared by the first other record, so only
                    // blanks and newlines before it are skipped; later blanks in range are
                    // highlighted.
                    if (isEmptyHightlihgtLine && (Composition.CompositionUtility.IsBlankSpace(wordInfo) || (wordInfo.charType == CharType.Char && wordInfo.character == '\n'))) {
                        continue;
                    }
                    isEmptyHightlihgtLine = false;
                    // Reset per word, so each quad spans just this word's extent rather than a
                    // whole line.
                    minLineX = float.MaxValue;
                    maxLineX = float.MinValue;
                    minLineY = float.MaxValue;
                    maxLineY = float.MinValue;
                    ishidden = false;
                    bool IsRotateChar;
                    switch (textDirection) {
                        case (TextDirection.Rotate90):
                        case (TextDirection.Rotate270):
                        IsRotateChar = true;
                        break;
                        default:
                        IsRotateChar = (textDirection == TextDirection.Vertical && FlyingText.IsRoateInVertical (wordInfo));
                        break;
                    }
                    if (wordInfo.index >= startPosition && wordInfo.index < endPosition) {
                        ishidden = true;
                        switch (m_textInfo.textDirection) {
                            case TextDirection.Horizontal:
                            if (wordInfo.positionX < minLineX) {
                                minLineX = wordInfo.positionX;
                            }
                            if (wordInfo.positionX + wordInfo.width + wordInfo.padding > maxLineX) {
                                maxLineX = wordInfo.positionX + wordInfo.width + wordInfo.padding;
                            }
                            break;
                            case TextDirection.Vertical:
                            case TextDirection.Rotate90:
                            case TextDirection.Accumulation:
                            {
                                float meshPositionY = wordInfo.positionY;
                                if (!IsRotateChar) {
                                    meshPositionY += wordInfo.rectFont.yMin;
                                }
                                if (meshPositionY - wordInfo.padding < minLineY) {
                                    minLineY = meshPositionY - wordInfo.padding;
                                }


                                if (meshPositionY + wordInfo.width > maxLineY) {
                                    maxLineY = meshPositionY + wordInfo.width;
                                }
                                break;
                            }
                            case TextDirection.Rotate270:
                            {
                                float meshPositionY = wordInfo.positionY;
                                if (!IsRotateChar) {
                                    meshPositionY += wordInfo.rectFont.yMin;
                                }
                                if (meshPositionY < minLineY) {
                                    minLineY = meshPositionY;
                                }


                                if (meshPositionY + wordInfo.width + wordInfo.padding > maxLineY) {
                                    maxLineY = meshPositionY + wordInfo.width + wordInfo.padding;
                                }
                                break;
                            }
                        }
                    }
                    if (ishidden) {
                        // Unlike HightlightText these offsets are not clamped: box width 10 with
                        // padding 1 and 1 gives left -5, and no addPos is subtracted.
                        float left = (-m_textInfo.GetTextBoxWidth () + m_textInfo.padding.left - m_textInfo.padding.right) * 0.5f;
                        float top = (m_textInfo.GetTextBoxHeight () - m_textInfo.padding.top + m_textInfo.padding.bottom) * 0.5f;
                        // Quad thickness is the font line height times the word's scaleFactor, so
                        // lineHeight 20 at scale 0.5 gives 10.
                        float height = FlyingText.GetGenerateFont (wordInfo.generateCharacter, wordInfo.fontFamilyName).lineHeight * wordInfo.scaleFactor;

                        if (FlyingText.IsVertical (m_textInfo.textDirection)) {
                            // Vertical quads run across x from the word's positionX plus its
                            // meshOffset.x, and along y over the collected extent.
                            float offsetLeft = wordInfo.meshOffset.x;
                            vertices.Add (new Vector3 (wordInfo.positionX + left + offsetLeft, maxLineY + top));
                            vertices.Add (new Vector3 (wordInfo.positionX + height + left + offsetLeft, maxLineY + top));
                            vertices.Add (new Vector3 (wordInfo.positionX + height + left + offsetLeft, minLineY + top));
                            vertices.Add (new Vector3 (wordInfo.positionX + left + offsetLeft, minLineY + top));
                        } else {
                            // Horizontal quads sit on the word's positionY, lifted by its font
                            // rect yMin plus meshOffset.y.
                            float offsetTop = wordInfo.rectFont.yMin + wordInfo.meshOffset.y;
                            vertices.Add (new Vector3 (minLineX + left, wordInfo.positionY + offsetTop + height + top));
                            vertices.Add (new Vector3 (maxLineX + left, wordInfo.positionY + offsetTop + height + top));
                            vertices.Add (new Vector3 (maxLineX + left, wordInfo.positionY + offsetTop + top));
                            vertices.Add (new Vector3 (minLineX + left, wordInfo.positionY + offsetTop + top));
                        }
                    }
                }
            }
            var create = (m_hightlight == null);
            if (color != default(Color)) {
                var shader = Shader.Find ("3DText/Panel");
                if (shader == null) {
                    m_hightlight = UpdateMesh (m_hightlight, vertices, create ? GameObject.Instantiate (ObjectPool<Material>.Get (StringDefine.HIGHTLIGHT_MAT)) as Material : null, 2900, color);
                } else {
                    m_hightlight = UpdateMesh (m_hightlight, vertices, create ? new Material (shader) : null, 2900, color);
                }
            } else {
                m_hightlight = UpdateMesh (m_hightlight, vertices, create ? ObjectPool<Material>.Get (StringDefine.HIGHTLIGHT_MAT) : null, 2920, color);
            }
            var transform = m_textInfo.transform;
            if (create) {
                m_hightlight.transform.SetParent (transform, false);
                m_hightlight.layer = LayerID.LayerText3D;
                m_hightlight.transform.localPosition = transform.localPosition;
            }
            // Like HightlightText, this resets scale to one, since the parent text already
            // applies its scale.
            m_hightlight.transform.localScale = Vector3.one;
            var zOffset = Text3DSetting.HightlightZOffset;
            m_hightlight.transform.position = transform.position + transform.forward * zOffset * transform.lossyScale.z;
            // Word highlights sit an extra 0.01 further along local z than line highlights placed
            // by HightlightText.
            m_hightlight.transform.localPosition = m_hightlight.transform.localPosition - GetOffsetByTextAnchor (m_textInfo) + new Vector3 (0, 0, 0.01f);
            m_hightlight.transform.rotation = transform.rotation;
            return m_hightlight;
        }
        /// <summary>
        /// Returns the vector from the box center to the anchor point: UpperLeft with width 4 and
        /// height 2 gives (-2, 1); MiddleCenter and any unlisted value give zero.
        /// </summary>
        public static Vector3 GetOffsetByTextAnchor (TextObjectInfo textInfo) {
            var pos = Vector3.zero;
            switch (textInfo.anchor) {
                case (TextAnchor.UpperLeft):
                pos = new Vector3 (-textInfo.width * 0.5f, textInfo.height * 0.5f, 0);
                break;
                case (TextAnchor.UpperCenter):
                pos = new Vector3 (0, textInfo.height * 0.5f, 0);
                break;
                case (TextAnchor.UpperRight):
                pos = new Vector3 (textInfo.width * 0.5f, textInfo.height * 0.5f, 0);
                break;
                case (TextAnchor.MiddleLeft):
                pos = new Vector3 (-textInfo.width * 0.5f, 0, 0);
                break;
                case (TextAnchor.MiddleCenter):
                break;
                case (TextAnchor.MiddleRight):
                pos = new Vector3 (textInfo.width * 0.5f, 0, 0);
                break;
                case (TextAnchor.LowerLeft):
                pos = new Vector3 (-textInfo.width * 0.5f, -textInfo.height * 0.5f, 0);
                break;
                case (TextAnchor.LowerCenter):
                pos = new Vector3 (0, -textInfo.height * 0.5f, 0);
                break;
                case (TextAnchor.LowerRight):
                pos = new Vector3 (textInfo.width * 0.5f, -textInfo.height * 0.5f, 0);
                break;
            }
            return pos;
        }
        /// <summary>
        /// Always builds a new object, so no existing highlight is reused, and no color is applied.
        /// </summary>
        public static GameObject CreateMesh (List<Vector3> verticesList, Material material, int renderQueue = 3000) {
            return UpdateMesh (null, verticesList, material, renderQueue);
        }

        /// <summary>
        /// Fills a quad mesh from vertices grouped in fours and returns the object; a null
        /// hightlightObj creates a new object named HightlightMesh with filter and renderer added.
        /// </summary>
        public static GameObject UpdateMesh (GameObject hightlightObj, List<Vector3> verticesList, Material material, int renderQueue = 3000, Color color = default (Color)) {
            // Queue and color are written before any object is touched, so they apply to the
            // passed material even when the object already exists.
            if (material != null) {
                material.renderQueue = renderQueue;
                if (color != default (Color)) {
                    material.SetColor ("_Color", color);
                }
            }
            if (hightlightObj == null) {
                hightlightObj = new GameObject ("HightlightMesh");
                var mesh = GetComponent<MeshFilter> (hightlightObj);
                var meshRenderer = GetComponent<MeshRenderer> (hightlightObj);
                if (material != null) {
                    meshRenderer.sharedMaterial = material;
                }
                // Reading MeshFilter.mesh yields a mesh instance owned by this filter; vertices
                // are assigned before triangles because triangle indices are checked against the
                // vertex count.
                mesh.mesh.vertices = verticesList.ToArray ();
                mesh.mesh.uv = GetUV (verticesList);
                mesh.mesh.triangles = GetTriangles (verticesList);
                mesh.mesh.RecalculateBounds ();
            } else {
                var meshFilter = hightlightObj.GetComponent <MeshFilter> ();
                if (meshFilter == null) {
                    // An existing object without a MeshFilter gets its components and a fresh mesh
                    // through the private overload.
                    CreateMesh (hightlightObj, verticesList, material);
                } else {
                    // Clearing first drops the old triangles, so assigning fewer vertices than
                    // before does not leave indices pointing past the new vertex array.
                    meshFilter.mesh.Clear ();
                    meshFilter.mesh.vertices = verticesList.ToArray ();
                    meshFilter.mesh.uv = GetUV (verticesList);
                    meshFilter.mesh.triangles = GetTriangles (verticesList);
                    meshFilter.mesh.RecalculateBounds ();
                }
            }
            return hightlightObj;
        }
        /// <summary>
        /// Adds any missing MeshFilter and MeshRenderer, builds a new Mesh from the vertices and
        /// assigns it, setting the material only when one is given.
        /// </summary>
        private static void CreateMesh (GameObject meshPlane, List<Vector3> verticesList, Material meshMaterial) {
            var meshFilter = GetComponent<MeshFilter> (meshPlane);
            var meshRenderer = GetComponent<MeshRenderer> (meshPlane);
            var mesh = new Mesh ();
            mesh.vertices = verticesList.ToArray ();
            mesh.uv = GetUV (verticesList);
            mesh.triangles = GetTriangles (verticesList);
            mesh.RecalculateBounds ();
            meshFilter.mesh = mesh;
            if (meshMaterial != null) {
                meshRenderer.sharedMaterial = meshMaterial;
            }
        }
        private static int[] GetTriangles (List<Vector3> verticesList) {
            // Integer division ignores a partial group; both highlight methods add vertices only
            // in fours, so none is left over.
            int quadsCount = verticesList.Count / 4;
            var result = new int[quadsCount * 6];
            int index = 0;
            int startIndex = 0;
            for (int i = 0; i < quadsCount; i++) {
                // Each quad becomes triangles 0,1,2 and 0,2,3 on its corners: eight vertices give
                // 0,1,2,0,2,3,4,5,6,4,6,7.
                result[index++] = 0 + startIndex;
                result[index++] = 1 + startIndex;
                result[index++] = 2 + startIndex;
                result[index++] = 0 + startIndex;
                result[index++] = 2 + startIndex;
                result[index++] = 3 + startIndex;
                startIndex += 4;
            }
            return result;
        }
        /// <summary>
        /// Maps every vertex into 0..1 across the bounding box of all vertices together, so UVs
        /// span the whole highlight rather than each quad; x -5 to 5 puts a vertex at x 0 at u 0.5.
        /// </summary>
        private static Vector2 [] GetUV (List<Vector3> vertices) {
            var UV = new Vector2 [vertices.Count];
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int i = 0; i < vertices.Count; i++) {
                if (vertices[i].x < minX) {
                    minX = vertices[i].x;
                }
                if (vertices[i].x > maxX) {
                    maxX = vertices[i].x;
                }
                if (vertices[i].y < minY) {
                    minY = vertices[i].y;
                }
                if (vertices[i].y > maxY) {
                    maxY = vertices[i].y;
                }
            }
            float width = maxX - minX;
            float height = maxY - minY;
            for (int i = 0; i < vertices.Count; i++) {
                UV[i] = new Vector2 ((vertices[i].x - minX) / width, (vertices[i].y - minY) / height);
            }
            return UV;
        }
        /// <summary>
        /// Returns the component of type T on obj, adding one when absent; a null obj returns null
        /// without adding anything.
        /// </summary>
        private static T GetComponent<T> (GameObject obj) where T : Component {
            if (obj == null) {
                return null;
            }
            var result = obj.GetComponent<T> ();
            if (result == null) {
                result = obj.AddComponent<T> ();
            }
            return result;
        }
        #endregion

    }
}
