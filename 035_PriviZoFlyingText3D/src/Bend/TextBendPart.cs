/*
 * Applies or removes a bend on the text meshes under a list of transforms. Bend works out the
 * word's start, width and centre on the run axis and passes them to one DoTextBend per transform
 * index. Those instances persist between calls, so each keeps its cached original vertices.
 * RestoreVertices writes those originals back, and Clear also drops the instances so the next bend
 * re-reads the meshes.
 */
namespace PriviZo.FlyingText3D.Bend
{
    using System.Collections.Generic;
    using PriviZo.FlyingText3D.Composition;

    using UnityEngine;

    public class TextBendPart
    {
        /// <summary>
        /// Kept in step with trans: entry a bends trans[a], and the list grows on demand.
        /// </summary>
        private List<DoTextBend> _animationList = new List<DoTextBend>();

        /// <summary>
        /// 텍스트 컴포넌트의 Bend를 변경한다
        /// </summary>
        /// <param name="textInfo">Bend를 변경한 Text Controller</param>
        /// <param name="lineInfo">Line Info</param>
        /// <param name="wordInfo">Word Info</param>
        public void Bend(TextObjectInfo textInfo, LineInfo lineInfo, WordInfo wordInfo, List<Transform> trans, float angle, BendDirection direction, BendAnchor anchor)
        {
            if (trans.Count > 0)
            {
                // Negative angles count as zero. A zero angle restores every mesh this part has
                // bent, because DoTextBend divides by the angle. An empty trans list does nothing,
                // not even a restore.
                if (angle < 0)
                    angle = 0;

                if (Mathf.Approximately(angle, 0))
                {
                    RestoreVertices();
                }
                else
                {
                    if (lineInfo != null)
                    {
                        var e = 0f;
                        // In Accumulation layouts the word is shifted by half the gap between 1.25
                        // times the line's tallest character height and the scaled glyph width.
                        if (textInfo.textDirection == TextDirection.Accumulation)
                            e = (lineInfo.maxLineHeightChar.rectFont.height * 1.25f - wordInfo.glyphData.width * wordInfo.scaleFactor) * 0.5f;

                        float leftX = 0;
                        float width = 0;
                        float offset = 0;
                        // Vertical layouts measure y from the word's upper end and negate it so
                        // DoTextBend can add y to it. In both branches offset is the word's
                        // centre; for example, horizontal leftX 40 and width 20 give offset 50.
                        if (FlyingText.IsVertical(textInfo.textDirection))
                        {
                            leftX = wordInfo.positionY + wordInfo.meshOffset.y + wordInfo.verticalTextMeshOffsetY - textInfo.addPos.y + wordInfo.width;
                            width = wordInfo.width;
                            offset = leftX - width * 0.5f;
                            leftX = -leftX;
                        }
                        else
                        {
                            leftX = wordInfo.positionX + e + wordInfo.meshOffset.x - textInfo.addPos.x;
                            width = wordInfo.width;
                            offset = leftX + width * 0.5f;
                        }

                        if (_animationList == null)
                        {
                            _animationList = new List<DoTextBend>();
                        }
                        for (int a = 0; a < trans.Count; a++)
                        {
                            DoTextBend animation = null;
                            if (_animationList.Count > a)
                            {
                                animation = _animationList[a];
                            }
                            else
                            {
                                animation = new DoTextBend();
                                _animationList.Add(animation);
                            }
                            animation.SetBend(trans[a].gameObject, angle, direction, anchor, textInfo.textDirection, width, leftX, offset);
                        }
                    }
                }
            }
        }
        public void RestoreVertices()
        {
            if (_animationList != null)
            {
                if (_animationList != null)
                {
                    for (int i = 0; i < _animationList.Count; i++)
                    {
                        DoTextBend animation = _animationList[i];
                        // Only writes back; the cached originals stay, so a later Bend still
                        // starts from the same vertices.
                        foreach (var pair in animation.originalVertices)
                        {
                            pair.Key.vertices = pair.Value;
                        }
                    }
                }
            }
        }

        public void Clear()
        {
            RestoreVertices();

            // Bend recreates a null list, so after this the next bend snapshots the meshes afresh.
            _animationList = null;
        }
    }
}
