/*
 * Bends the text meshes of a text object, or puts their original vertices back. Bend passes the
 * object's text box length along its reading direction to one DoTextBend kept across calls, whose
 * saved per-mesh vertices RestoreVertices writes back; Clear restores and then forgets them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对整个文本框里面的实例文字进行弯曲变换(目前支持横排以及竖排)
/// </summary>
namespace PriviZo.FlyingText3D.Bend
{
    public class TextBendWhole
    {
        DoTextBend _animation;
        public void Bend(GameObject textObject, float angle, BendDirection direction, BendAnchor anchor)
        {
            if (textObject != null)
            {
                // Negative angles are clamped to zero, so they restore the original vertices
                // instead of bending.
                if (angle < 0)
                {
                    angle = 0;
                }
                if (Mathf.Approximately(angle, 0))
                {
                    RestoreVertices();
                }
                else
                {
                    TextObjectInfo info = textObject.GetComponent<TextObjectInfo>();
                    if (textObject != null && info.width > 0)
                    {
                        if (_animation == null)
                            _animation = new DoTextBend();

                        float textLength = FlyingText.IsVertical(info.textDirection) ? info.GetTextBoxHeight() : info.GetTextBoxWidth();
                        // The start offset passed is minus half the length, for example -5 for a
                        // horizontal box 10 units wide.
                        _animation.SetBend(textObject, angle, direction, anchor, info.textDirection, textLength, -textLength * 0.5f, 0);
                    }
                }
            }
        }
        public void RestoreVertices()
        {
            if (_animation != null && _animation.originalVertices != null)
            {
                foreach (KeyValuePair<Mesh, Vector3[]> pair in _animation.originalVertices)
                {
                    pair.Key.vertices = pair.Value;
                }
            }
        }
        public void Clear()
        {
            // Restoring first puts the meshes back before the saved vertices are dropped.
            RestoreVertices();
            _animation = null;
        }
    }
}
