/*
 * Fades the UI graphics and renderers of a GameObject tree in or out by animating the alpha of
 * their colors. PlayFadeEffect clears the base class's records and lets an OnFadeEvent handler
 * supply extra graphics. It then uses the base helpers to record and copy the materials of the
 * Graphic and Renderer components under obj. It collects the resulting materials and runs
 * DoFadeActionByMt through ActionManager's coroutine runner. If nothing was collected, or this
 * component's object is inactive, it raises completion at once. The coroutine steps the alpha each
 * frame and finally raises OnFadeComplete, which the base class answers by restoring the recorded
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 控件和物体淡入淡出
    /// </summary>
    internal class FadeEffect : FadeEffectBase
    {
        private string _fadeEfctShaderName = string.Empty;

        public void PlayFadeEffect(GameObject obj, bool bFadeIn = true, float duration = 1)
        {
            dicGraphicColors.Clear();
            dicGraphicPreMaterials.Clear();
            dicPreRendererMaterials.Clear();
            isFadeEffectIn = bFadeIn;
            _fadeEfctShaderName = "UnlitAlphaFade";
            // A handler can return extra graphics in ListGraphics; each one is recorded and given
            // its own material copy, in the same way as the graphics found under obj.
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
                            BeginGraphicFade(graphic);
                        }
                    }
                }
            }
            // GetComponentsInChildren includes obj itself, and by default only active descendants,
            // so inactive children are neither recorded nor faded.
            var trans = obj.GetComponentsInChildren<Transform>();
            if (trans != null)
            {
                for (int i = 0; i < trans.Length; i++)
                {
                    BeginGraphicFade(trans[i].gameObject);
                    BeginRendererFade(trans[i].gameObject);
                }
            }
            List<Material> mts = new List<Material>();
            if (dicGraphicPreMaterials.Count > 0)
            {
                // At this point graphic.material is the copy made by BeginGraphicFade, so the
                // alpha changes land on the copies and not on the originals that are restored
                // later.
                foreach (var graphic in dicGraphicPreMaterials.Keys)
                {
                    mts.Add(graphic.material);
                }
            }
            if (dicPreRendererMaterials.Count > 0)
            {
                foreach (var renderer in dicPreRendererMaterials.Keys)
                {
                    // The materials collected here are the per-renderer copies that
                    // BeginRendererFade assigned.
                    if (renderer.materials != null && renderer.materials.Length > 0)
                    {
                        mts.AddRange(renderer.materials);
                    }
                    else
                    {
                        mts.Add(renderer.material);
                    }
                }
            }
            // activeSelf checks only this component's own GameObject, not whether its parents are
            // active.
            if (mts.Count > 0 && this.gameObject.activeSelf)
            {
                if (ActionManager.Instance != null)
                {
                    // The coroutine runs on ActionManager, and the handle is kept so that the base
                    // Revert can stop it there; when ActionManager.Instance is null, no coroutine
                    // starts and no completion is raised.
                    coroutineEffect = ActionManager.Instance.InvokeStartCoroutine(DoFadeActionByMt(bFadeIn, mts, duration));
                }
            }
            else
            {
                InvokeFadeCompelete();
            }
        }

        IEnumerator DoFadeActionByMt(bool isFadeIn, List<Material> mt, float duration)
        {
            if (mt != null)
            {
                float timer = 0;
                float offset = 1;
                // A fade-in first makes every material with _Color fully transparent, so the first
                // frame does not show the object at full alpha.
                if (isFadeIn && duration > 0)
                {
                    for (int i = 0; i < mt.Count; i++)
                    {
                        if (mt[i] != null && mt[i] != null)
                        {
                            if (mt[i].HasProperty("_Color"))
                            {
                                Color col = new Color(mt[i].color.r, mt[i].color.g, mt[i].color.b, 0);
                                mt[i].color = col;
                            }
                        }
                    }
                }
                // Only the alpha is replaced and RGB is kept. With a duration of 2, a fade-out at
                // timer 0.5 gives 1 - 0.5 * 0.5 = 0.75. With a duration of 0, the ternaries below
                // skip the offset and jump straight to alpha 1 (fade in) or 0 (fade out).
                offset = 1f / duration;
                // The loop runs while timer <= duration, so the last alpha applied can stop one
                // frame short of the end value; the completion handler restores the recorded state
                // anyway.
                while (timer <= duration)
                {
                    float alpah = 0;
                    if (isFadeIn)
                    {
                        alpah = duration > 0 ? timer * offset : 1;
                    }
                    else
                    {
                        alpah = duration > 0 ? 1 - timer * offset : 0;
                    }
                    for (int i = 0; i < mt.Count; i++)
                    {
                        if (mt[i] != null && mt[i] != null)
                        {
                            if (mt[i].HasProperty("_Color"))
                            {
                                Color col = new Color(mt[i].color.r, mt[i].color.g, mt[i].color.b, alpah);
                                try
                                {
                                    mt[i].color = col;
                                }
                                catch { }
                            }
                        }
                    }
                    // Graphic colors are faded next to their materials; graphics whose alpha was 0
                    // at the start were never recorded, so they stay hidden.
                    foreach (var graphic in dicGraphicColors.Keys)
                    {
                        try
                        {
                            if (graphic != null)
                            {
                                var col = graphic.color;
                                col = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpah);
                                graphic.color = col;
                            }
                        }
                        catch { }
                    }
                    // Uses scaled frame time, so the fade follows Time.timeScale.
                    timer += Time.deltaTime;
                    yield return null;
                }
            }
            // Completion is raised at most once, and only if the list holds at least one non-null
            // reference; ReferenceEquals also counts materials that Unity has already destroyed.
            for (int i = 0; i < mt.Count; i++)
            {
                if (!ReferenceEquals(mt[i], null))
                {
                    InvokeFadeCompelete();
                    break;
                }
            }
        }

        /// <summary>
        /// Records and copies every Graphic component on this single object; the Graphic overload
        /// in the base class does the per-graphic work.
        /// </summary>
        private void BeginGraphicFade(GameObject obj)
        {
            if (obj != null)
            {
                var graphics = obj.GetComponents<Graphic>();
                if (graphics != null && graphics.Length > 0)
                {
                    for (int i = 0; i < graphics.Length; i++)
                    {
                        BeginGraphicFade(graphics[i]);
                    }
                }
            }
        }
    }
}
