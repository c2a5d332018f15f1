/*
 * Handles a decal that has no scene object of its own: it owns one SourceTextureInfo entry in the
 * shared DecalPainter and edits it. PaintToPart must run first, because it creates that entry,
 * adds it to the painter and runs a full PaintDecal; info is null until then. Each editor (mirror,
 * alpha, scale, rotation, colour, Move) changes one field of the entry and repaints. The repaint
 * uses the painter's cache when tempCacheRT and tempTM are both set, and otherwise falls back to a
 * full paint.
 */
using System;
using UnityEngine;
using UniRx;

namespace DecoratorCore
{
    public class Decorator_Decal : Decorator
    {
        public Rect    hitRect      = new Rect();
        public Vector3 decalTexCoord;
        public Vector3 AtObjPos     = new Vector3(0, 0, 0);
        public Vector3 localDecalPos = new Vector3(0, 0, 0);
        public Vector3  decalforward = new Vector3(0, 0, 0);


        public BoolReactiveProperty bDeSerializeFinished = new BoolReactiveProperty(false);
        public BoolReactiveProperty bSlicedOver          = new BoolReactiveProperty(false);
        SourceTextureInfo info;
        /// <summary>
        /// The size is 100 pixels expressed in UV units; with a 2048 texture that is 100/2048 ≈
        /// 0.0488 on each axis.
        /// </summary>
        private Vector2 rectSize => painter != null ? new Vector2(100f / painter.RTSizeW, 100f / painter.RTSizeH) : new Vector2(100f / CommonUtility.CommonUtility.UV_CanvasSize, 100f / CommonUtility.CommonUtility.UV_CanvasSize);

        public Vector2 uvPos
        {
            set
            {
                // Centres the rectangle on the value: with value (0.5, 0.5) and a 2048 texture, x
                // = 0.5 − 0.0244 = 0.4756.
                hitRect.x    = value.x - rectSize.x / 2;
                hitRect.y    = value.y - rectSize.y / 2;
            
                hitRect.size = rectSize;
            }
        }

        public override void FlushDecoratorPosition()
        {
            base.FlushDecoratorPosition();
            Vector3 retpos = CommonUtility.CommonUtility.CalculateTriangleWorldPositionInMesh(skinMeshRender, m_triangleIndex, skinMeshRender.GetComponent<MeshCollider>().sharedMesh);
        }

        public void PaintToPart(Texture2D texture, Vector2 coord)
        {
            uvPos               = coord;
            // The Vector2 widens to a Vector3 with z = 0.
            decalTexCoord       = coord;
            
            CreateSourceTextureInfo(texture, coord);

            painter.AddDecal(info);
            painter.PaintDecal();
        }

        private void CreateSourceTextureInfo(Texture2D texture, Vector2 coord)
        {
            info               = new SourceTextureInfo();
            // xy is the decal centre in target UV space (0 to 1); uv zero with the default uvsize
            // of one samples the whole source texture.
            info.xy            = coord;
            info.uv            = Vector2.zero;
            info.sourcetexture = texture;
        }

        public void OnMirrorX()
        {
            // The flip components are ±1 multipliers on the quad's UVs, so negating x mirrors
            // horizontally and a second call restores it.
            Vector2 OldFlip = info.flip;
            info.flip = new Vector2(-OldFlip.x,OldFlip.y);

            PaintDecalUseCache();
        }

        public void OnMirrorY()
        {
            Vector2 OldFlip = info.flip;
            info.flip = new Vector2(OldFlip.x, -OldFlip.y);

            PaintDecalUseCache();
        }

        public void OnChangeAlpha(float alpha)
        {
            // The alpha is given as a percentage, so 50 becomes a _TransVal of 0.5.
            info._TransVal = alpha / 100.0f;
            PaintDecalUseCache();
        }

        public void OnChangeScale(float ret)
        {
            // The scale is uniform; RenderItemProxy draws at scale × 0.1, so 1 covers a tenth of
            // the target.
            info.scale = new Vector3(ret, ret, ret);
            PaintDecalUseCache();
        }

        public void OnChangeRotation(float ret)
        {
            // Degrees of rotation about the view's z axis.
            info.eular = ret;
            PaintDecalUseCache();
        }

        public void OnChangeColor(Color color)
        {
            info.AdditiveColor = color;
            PaintDecalUseCache();
        }


        public void Move(Vector2 uv,Action callback = null)
        {
            info.xy = uv;
            PaintDecalUseCache(callback);
        }

        public SourceTextureInfo GetDecalInfo()
        {
            return info;
        }
        void PaintDecalUseCache( Action callback = null)
        {
            if (painter.tempCacheRT != null && painter.tempTM != null)
            {
                painter.PaintDecalUseCache(callback);
            }
            else
            {
                Debug.LogWarning("tempCacheRT or tempTM is null");
                painter.PaintDecal();
            }  
        }
    }
}
