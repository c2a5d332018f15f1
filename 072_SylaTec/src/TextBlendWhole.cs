/*
 * Bends a whole text object onto one arc with a single DoTextBlend. Blend treats the text box as
 * running from minus half to plus half its width around the local origin (its height for vertical
 * layouts), with no extra offset. An angle at or below zero restores the originals, and a text of
 * zero width is left untouched.
 */
using PriviZo.ActionComponent;
using PriviZo.FlyingText3D;
using UnityEngine;

namespace SylaTec
{
    class TextBlendWhole
    {
        private DoTextBlend _animation;
        /// <summary>
        /// 记文本组件的网格变形一个朝向
        /// </summary>
        /// <param name="textInfo"></param>
        public void Blend(TextObjectInfo textInfo, float angle, BlendDirection direction, BlendAnchor anchor)
        {
            if (textInfo!= null)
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
                    if (textInfo != null && textInfo.width > 0)
                    {
                        // The blender is made once and kept, so its originals come from the first
                        // bend after creation or after Clear.
                        if(_animation == null)
                        {
                            _animation = new DoTextBlend();
                        }
                        float textWidth = FlyingText.IsVertical(textInfo.textDirection) ? textInfo.GetTextBoxHeight() : textInfo.GetTextBoxWidth();
                        _animation.SetBlend(textInfo.gameObject, angle, direction, anchor, textInfo.textDirection,textWidth, -textWidth * 0.5f, 0);
                    }
                }
            }
            
        }

        public void RestoreVertices()
        {
            if(_animation!= null && _animation.originalVertices != null)
            {
                foreach (System.Collections.Generic.KeyValuePair<Mesh, Vector3[]> kvpair in _animation.originalVertices)
                {
                    // Restoring keeps the blender and its cache, so a later Blend starts from the
                    // same originals; only Clear drops them.
                    kvpair.Key.vertices = kvpair.Value;
                }
            }
            
        }

        public void Clear()
        {
            RestoreVertices();
            _animation = null;
        }
    }
}
