/*
 * Plays mask-shaped transitions by giving a target's graphics or renderers a material built from
 * an asset-bundle shader, then stepping that material's _Progress value over time.
 * PlayShapeFadeEffect first offers the target to the OnFadeEvent handler, and any graphics it
 * returns share one new material. Otherwise it records the originals for the target's graphics
 * (for RectTransform targets) or for its own renderers, and replaces them with a single shared
 * mask material. DoFadeShapeActionByMt drives _Reverse and _Progress on that one material and then
 * raises completion. The base class answers by restoring the recorded materials and, after an
 * exit, deactivating the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 控件和物体形状渐变(圆形/货车/擦除/圆形擦除/撕纸卷纸/滚动/下雨/方格/马赛克/左右滑进出/弹出/盘旋/下滑入/上滑入/上滑出/下滑出/右滑入出/左滑入出)
    /// </summary>
    internal class ShapeFadeEffect : FadeEffectBase
    {
        private string _fadeEfctShaderName = string.Empty;

        /// <summary>
        /// 控件和物体形状渐变
        /// </summary>
        public void PlayShapeFadeEffect(GameObject obj, bool isin = true, float duration = 1, string texturePath = "")
        {
            dicGraphicColors.Clear();
            dicGraphicPreMaterials.Clear();
            dicPreRendererMaterials.Clear();
            isFadeEffectIn = isin;
            _fadeEfctShaderName = "EffectAlphaMask";
            Material mat = null;
            if (ActionModule.Instance.OnFadeEvent != null)
            {
                var eventArgs = new OnFadeEventArgs();
                eventArgs.Target = obj;
                ActionModule.Instance.OnFadeEvent(this, eventArgs);
                var graphics = eventArgs.ListGraphics;
                if (graphics != null)
                {
                    for (int i = 0; i < graphics.Count; i++)
                    {
                        var graphic = graphics[i];
                        if (graphic != null)
                        {
                            // BeginGraphicFade records the color and the original material and
                            // assigns a copy; the mask material then replaces the copy, and the
                            // recorded original is what gets restored.
                            BeginGraphicFade(graphic);
                            // One mask material is shared by every graphic supplied by the handler,
                            // so a single progress value drives all of them.
                            if (mat == null)
                                mat = CreateGraphicFade(graphic, texturePath);
                            else
                                graphic.material = mat;
                        }
                    }
                }
            }
            // The target's own hierarchy is used only when no mask material exists yet, which
            // covers both a missing handler and a handler whose graphics could not get one.
            if (mat == null)
            {
                if (obj.transform is RectTransform)
                {
                    // BeginUIFade records the materials but not the colors, so RevertGraphicColor
                    // has nothing to restore on this path.
                    BeginUIFade(obj);
                    mat = CreateUIFade(obj, texturePath);
                }
                else
                {
                    // BeginRendererFade and CreateRendererFade both read only obj's own renderers,
                    // so child renderers keep their materials.
                    BeginRendererFade(obj);
                    mat = CreateRendererFade(obj, texturePath);
                }
            }
            // When the shader could not be loaded or this object is inactive, completion is raised
            // at once and nothing animates.
            if (mat != null && this.gameObject.activeSelf)
            {
                if (ActionManager.Instance != null)
                {
                    coroutineEffect = ActionManager.Instance.InvokeStartCoroutine(DoFadeShapeActionByMt(isin, mat, duration));
                }
            }
            else
            {
                InvokeFadeCompelete();
            }
        }

        private Material CreateGraphicFade(Graphic graphic, string texturePath = "")
        {
            Material mat = null;
            if (graphic != null)
            {
                mat = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
                graphic.material = mat;
            }
            return mat;
        }

        private Material CreateUIFade(GameObject obj, string texturePath = "")
        {
            var graphics = obj.GetComponentsInChildren<Graphic>();
            Material mat = null;
            if (graphics != null)
            {
                foreach (var graphic in graphics)
                {
                    // The material is created on the first graphic, so nothing is loaded from the
                    // bundle when there are no graphics; every graphic after that shares the same
                    // instance.
                    if (mat == null)
                        mat = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
                    graphic.material = mat;
                }
            }
            return mat;
        }

        private Material CreateRendererFade(GameObject obj, string texturePath = "")
        {
            Material mat = null;
            var renderers = obj.GetComponents<Renderer>();
            if (renderers != null && renderers.Length > 0)
            {
                mat = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
                for (int i = 0; i < renderers.Length; i++)
                {
                    var mats = renderers[i].materials;
                    if (mats != null && mats.Length > 0)
                    {
                        Material[] renderMats = new Material[mats.Length];
                        for (int j = 0; j < mats.Length; j++)
                        {
                            // Every slot on every renderer points at the same mask material: a
                            // renderer with three materials gets [mask, mask, mask].
                            renderMats[j] = mat;
                        }
                        renderers[i].materials = renderMats;
                    }
                }
            }
            return mat;
        }

        IEnumerator DoFadeShapeActionByMt(bool isIn, Material mt, float duration)
        {
            if (mt == null)
            {
                yield return null;
            }
            float timer = 0;
            float offset = 1;
            // Progress always rises from 0 toward 1 and _Reverse selects the direction: with a
            // duration of 2, timer 0.5 gives a progress of 0.25.
            offset = 1f / duration;
            float progressValue = 0;
            while (timer <= duration)
            {
                progressValue = timer * offset;
                if (isIn)
                {
                    mt.SetInt("_Reverse", 0);
                }
                else
                {
                    mt.SetInt("_Reverse", 1);
                }
                mt.SetFloat("_Progress", progressValue);
                timer += Time.deltaTime;
                yield return null;
            }
            // Completion is raised only after the loop, once more than the full duration has
            // passed.
            InvokeFadeCompelete();
        }

        private void BeginUIFade(GameObject obj)
        {
            var graphics = obj.GetComponentsInChildren<Graphic>();
            if (graphics != null)
            {
                foreach (var graphic in graphics)
                {
                    // The original material is recorded before the copy is made; CreateUIFade
                    // later replaces that copy with the mask material.
                    RecordGraphicMaterial(graphic, graphic.material);
                    var graphicMat = new Material(graphic.material);
                    graphic.material = graphicMat;
                }
            }
        }
    }
}
