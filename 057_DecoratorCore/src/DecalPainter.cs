/*
 * Keeps a material, its background texture and a list of decal entries, and redraws the material's
 * main texture as the background with every decal on top, using a TextureMerger. PaintDecal
 * creates its own merger object and temporary render texture on each call and queues one merge
 * task. When that task finishes, the callback puts the result on the material, destroys the
 * texture made by the previous paint, and removes the temporary objects. PaintDecalUseCache reuses
 * tempCacheRT and tempTM instead, and both must be assigned from outside first. AddDecal and
 * RemoveDecal only change the list; nothing is redrawn until the next paint call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DecoratorCore
{
    public class DecalPainter
    {
        public Material           targetMat;
        private Texture            mainTex;
        /// <summary>
        /// Entries are drawn in list order on each paint, so later entries land over earlier ones.
        /// </summary>
        protected List<SourceTextureInfo> listSTInfo = new List<SourceTextureInfo>();//decalObj data

        /// <summary>
        /// The constructor replaces these defaults with the background's size through
        /// RefreshBackGround; Decorator_Decal reads them to size its hit rectangle.
        /// </summary>
        public int RTSizeW = 2048;
        public int RTSizeH = 2048;

        /// <summary>
        /// Both must be set by outside code before PaintDecalUseCache does anything.
        /// </summary>
        public RenderTexture tempCacheRT = null;
        public TextureMerger tempTM = null;

        public static string ImgPrefabPath = "DecalPainter/DecalImage";

        /// <summary>
        /// mat.mainTexture must be non-null, because RefreshBackGround reads its width and height.
        /// </summary>
        public DecalPainter(Material mat)
        {
            RefreshBackGround(mat);
        }

        void OnDestroy()
        {
        }

        public void RemoveDecal(SourceTextureInfo info)
        {
            listSTInfo.Remove(info);
        }

        public void AddDecal(SourceTextureInfo info)
        {
            listSTInfo.Add(info);
        }

        public void PaintDecal(Action callback = null)
        {
            var Textureobj = new GameObject();
            Textureobj.name = "TextureCombineObj1111";
            Debug.Log("TextureCombineObj1111");
            // The merger's Update drives the task to completion, so its host object is kept across
            // scene loads until the completion callback destroys it.
            GameObject.DontDestroyOnLoad(Textureobj);

            var merger = Textureobj.AddComponent<TextureMerger>();
            merger.Init();

            // The size comes from the material's current main texture rather than mainTex; sRGB is
            // off, so values are stored without sRGB conversion.
            RenderTextureDescriptor textureDescrip = new RenderTextureDescriptor(targetMat.mainTexture.width, targetMat.mainTexture.height, RenderTextureFormat.ARGB32);
            textureDescrip.sRGB = false;

            var TargetTexture = RenderTexture.GetTemporary(textureDescrip);
            TargetTexture.name = targetMat.mainTexture.name;

            var task = new MergeTask();
            task.TargetTexture     = TargetTexture;
            task.BackgroundTexture = mainTex;
            // ToArray takes a snapshot, so Add or Remove calls after this point do not change the
            // queued task.
            task.SourceTextures    = listSTInfo.ToArray();
            task.isNormalTexture = false;
            merger.EnqueueTask(task, finalRenderTex =>
            {
                var oldTex = targetMat.mainTexture;
                targetMat.mainTexture = CommonUtility.CommonUtility.SafeCastToTexutre2D(finalRenderTex.TargetTexture);
                targetMat.mainTexture.name = string.Format("TempRT{0}", targetMat.mainTexture.GetInstanceID());
                // The old texture is destroyed only when it is a Texture2D that an earlier paint
                // produced (TempRT prefix) and is neither the background nor the new result, so
                // the original background is kept.
                if (oldTex is Texture2D && oldTex != mainTex && oldTex != targetMat.mainTexture && oldTex.name.StartsWith("TempRT"))
                    UnityEngine.Object.Destroy(oldTex);

                // The temporary render texture is released only after the conversion has produced
                // the Texture2D; destroying the host object also removes the merger.
                RenderTexture.ReleaseTemporary(TargetTexture);
                UnityEngine.GameObject.Destroy(Textureobj);

                callback?.Invoke();
            });
        }

        public void PaintDecalUseCache(Action callback = null)
        {
            if (tempCacheRT == null || tempTM == null)
            {
                Debug.LogWarning("tempCacheRT or tempTM is null"); 
                return;
            }

            // The merger names its camera object after the target texture.
            tempCacheRT.name = targetMat.mainTexture.name;

            var task = new MergeTask();
            task.TargetTexture = tempCacheRT;
            task.BackgroundTexture = mainTex;
            task.SourceTextures = listSTInfo.ToArray();
            task.isNormalTexture = false;
            tempTM.EnqueueTask(task, finalRenderTex =>
            {
                // Only a cached paint made while the material holds a non-RenderTexture swaps in
                // the cache RT; when the material already shows the cache RT, the merge redraws it
                // in place.
                if ( targetMat.mainTexture.GetType() != typeof(UnityEngine.RenderTexture) )
                {
                    targetMat.mainTexture = (RenderTexture)finalRenderTex.TargetTexture;
                    targetMat.mainTexture.name = string.Format("TempRT{0}", targetMat.mainTexture.GetInstanceID());
                }

                if (callback != null)
                {
                    callback?.Invoke();
                }
            });
        }

        //change back ground
        public void RefreshBackGround(Texture2D tex)
        {
            // Only the background for the next paint changes; targetMat keeps its current texture
            // until a paint runs.
            mainTex  = tex;
            RTSizeH = mainTex.height;
            RTSizeW = mainTex.width;
        }

        public void RefreshBackGround(Material mat)
        {
            targetMat = mat;
            mainTex  = mat.mainTexture;
            RTSizeH = mainTex.height;
            RTSizeW = mainTex.width;
        }

        public void SetMatMTByTempRT()
        {
            if (tempCacheRT != null)
            {
                // The prefix lets a later PaintDecal recognise and destroy this converted copy.
                targetMat.mainTexture = CommonUtility.CommonUtility.SafeCastToTexutre2D(tempCacheRT);
                targetMat.mainTexture.name = string.Format("TempRT{0}", targetMat.mainTexture.GetInstanceID());
            }
        }

        public bool HasDecal()
        {
            if (listSTInfo.Count > 0)
                return true;
            return false;
        }

        public void JustRefreshMaterial(Material mat)
        {
            // mainTex is not updated here, so the previous background is painted onto the new
            // material, sized by the new material's texture.
            targetMat = mat;
            PaintDecal(null);
        }
    }
}
