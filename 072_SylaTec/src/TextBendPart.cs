/*
 * Bends the pieces of a single word onto an arc for the word-by-word swing. Blend works out the
 * word's start, width and centre from its layout data. It gives each transform in the list its own
 * DoTextBlend, kept by list index across calls so each keeps the originals it captured. An angle
 * at or below zero restores every cached mesh instead.
 */
using System.Collections.Generic;
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    class TextBendPart
    {
        /// <summary>
        /// One blender per transform index; Clear sets it to null and Blend builds a new list when
        /// needed.
        /// </summary>
        private List<DoTextBlend> _animationList = new List<DoTextBlend>();

        public void Blend(TextObjectInfo textInfo, LineInfo lineInfo, WordInfo wordInfo, List<Transform> trans, float angle, BlendDirection direction,BlendAnchor anchor)
        {
            if (textInfo != null && trans.Count > 0)
            {
                if (angle < 0)
                {
                    angle = 0;
                }
                //说明是第一次,或者还原到没有变化
                if (Mathf.Approximately(angle, 0))
                {
                    RestoreVertices();
                }
                else
                {
                    // Without a line nothing is bent, so the word keeps the vertices from the last
                    // call.
                    if (lineInfo != null)
                    {
                        float adjustAlignOffset = 0;
                        if (textInfo.textDirection == TextDirection.Rotate90)
                        {
                            // Rotate90 shifts the start by half the gap between 1.25 times the
                            // line's tallest font height and the scaled glyph width.
                            adjustAlignOffset = (lineInfo.maxLineHeightChar.rectFont.height * 1.25f - wordInfo.glyphData.width * wordInfo.scaleFactor) * 0.5f;
                        }
                        float textPosition = 0;
                        float textWidth = 0;
                        float textOffset = 0;
                        if (FlyingText.IsVertical(textInfo.textDirection))
                        {
                            // Vertical layouts measure along y: textOffset is the word's centre,
                            // and the start is negated so DoTextBlend's y + leftX term becomes the
                            // distance from it.
                            textPosition = wordInfo.positionY + wordInfo.meshOffset.y + wordInfo.verticalTextMeshOffsetY - textInfo.addPos.y + wordInfo.width;
                            textWidth = wordInfo.width;
                            textOffset = textPosition - (textWidth * 0.5f);
                            textPosition = -textPosition;
                        }
                        else
                        {
                            // Horizontal: textPosition is the word's left edge in mesh space and
                            // textOffset its centre, which DoTextBlend adds back to x after
                            // bending.
                            textPosition = wordInfo.positionX + adjustAlignOffset + wordInfo.meshOffset.x - textInfo.addPos.x;
                            textWidth = wordInfo.width;
                            textOffset = textPosition + (textWidth * 0.5f);
                        }
                        if (_animationList == null)
                        {
                            _animationList = new List<DoTextBlend>();
                        }
                        for (int i = 0; i < trans.Count; i++)
                        {
                            DoTextBlend tb = null;
                            if (_animationList != null && _animationList.Count > i)
                            {
                                tb = _animationList[i];
                            }
                            else
                            {
                                tb = new DoTextBlend();
                                _animationList.Add(tb);
                            }
                            tb.SetBlend(trans[i].gameObject, angle, direction, anchor, textInfo.textDirection, textWidth, textPosition, textOffset);
                        }
                    }
                }
            }
        }
        public void RestoreVertices()
        {
            if (_animationList != null && _animationList != null)
            {
                for (int i = 0; i < _animationList.Count; i++)
                {
                    foreach (System.Collections.Generic.KeyValuePair<Mesh, Vector3[]> kvpair in _animationList[i].originalVertices)
                    {
                        // Writes each captured original array back to its mesh.
                        kvpair.Key.vertices = kvpair.Value;
                    }
                }
            }
        }

        public void Clear()
        {
            RestoreVertices();
            _animationList = null;
        }
    }
}
