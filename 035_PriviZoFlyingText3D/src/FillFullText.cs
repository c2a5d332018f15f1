/*
 * Scales and shifts the "TextRoot" child so that the combined renderer bounds of the text fill
 * textInfo.width by textInfo.height, centred on the parent's origin. CalcCenter measures those
 * bounds in the object's own units. To do that it briefly places the object at the world origin
 * with no rotation and unit world scale, then restores the local transform.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriviZo.FlyingText3D
{
    internal class FillFullText
    {
        public static void Fill(TextObjectInfo textInfo)
        {
            // Nothing happens unless realWidth and realHeight are positive.
            if(textInfo != null &&(textInfo.realWidth > 0) && (textInfo.realHeight > 0))
            {
                Transform trans = textInfo.transform.Find("TextRoot");
                if(trans != null)
                {
                    // TextRoot is reset first, so the bounds are measured without any earlier fill
                    // scale.
                    trans.localPosition = Vector3.zero;
                    trans.localScale = Vector3.one;
                    Bounds bounds = CalcCenter(textInfo);
                    // Example: width 10, measured size x 5 and centre x 1 give scaleX 2 and local
                    // x -2, which moves the centre onto the origin.
                    float scaleX = textInfo.width/bounds.size.x;
                    float scaleY = textInfo.height/bounds.size.y;
                    trans.localScale = new Vector3(scaleX, scaleY, 1f);
                    trans.localPosition = new Vector3(-bounds.center.x*scaleX, -bounds.center.y*scaleY, 0f);
                }
            }
        }

        private static Bounds CalcCenter(TextObjectInfo textInfo)
        {
            var trans = textInfo.transform;
            Vector3 localPos = trans.localPosition;
            Quaternion rotation = trans.localRotation;
            Vector3 localScale = trans.localScale;
            // Position is set in world space and rotation to identity, so the measured bounds are
            // axis-aligned and relative to the object itself.
            trans.position = Vector3.zero;
            trans.rotation = Quaternion.Euler(Vector3.zero);
            trans.localScale      = Vector3.one;
            // lossyScale read while the local scale is one is the parents' scale. Setting its
            // reciprocal as the local scale makes the world scale one.
            Vector3 scale         = trans.lossyScale;
            scale.x               = 1f / scale.x;
            scale.y               = 1f / scale.y;
            scale.z               = 1f / scale.z;
            trans.localScale      = scale;

            List<Renderer>  _renders = new List<Renderer>();
            Vector3 _renderCenter   = Vector3.zero;
            Renderer[] renderers = trans.GetComponentsInChildren<Renderer>();
            foreach (var render in renderers)
            {
                //粒子
                if (render.GetComponent<ParticleSystem>() == null)
                {
                    _renderCenter += render.bounds.center;
                    _renders.Add(render);
                }
            }
            _renderCenter /= _renders.Count;
            // The bounds start as a zero-size box at the average of the renderer centres and then
            // grow to enclose every counted renderer.
            Bounds bounds = new Bounds(_renderCenter, Vector3.zero);
            foreach (var _render in _renders)
            {
                bounds.Encapsulate(_render.bounds);
            }

            // Only local values are restored, which also undoes the world-space position and
            // rotation changes made above.
            trans.localPosition = localPos;
            trans.localRotation = rotation;
            trans.localScale = localScale;

            return bounds;
        }
    }
}
