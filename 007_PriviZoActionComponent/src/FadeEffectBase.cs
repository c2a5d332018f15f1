/*
 * Holds the shared state and restore logic for effects that temporarily swap materials and colors
 * on UI graphics and renderers. Subclasses call BeginGraphicFade and BeginRendererFade to record
 * the original colors and materials in three dictionaries and to put copies in their place; they
 * then run a coroutine and call InvokeFadeCompelete. While enabled, the component listens to its
 * own OnFadeComplete. On completion, or on disable, DoRevert puts each recorded material and color
 * back and clears the records, and a fade-out also deactivates the GameObject. Revert and Complete
 * stop the running coroutine through ActionManager before restoring. CreateFadeMaterial builds a
 * material from a shader loaded out of the module's asset bundle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PriviZo.ActionComponent
{
    /// <summary>
    /// 控件和物体淡入淡出+形状渐变
    /// </summary>
    internal class FadeEffectBase : EffectBase
    {
        /// <summary>
        /// Read by OnComplete: when it is false (a fade-out), the object is deactivated after the
        /// restore.
        /// </summary>
        protected bool isFadeEffectIn = true;
        /// <summary>
        /// Maps each renderer to the material array it had before the fade, stored as a list.
        /// </summary>
        protected Dictionary<Renderer, List<Material>> dicPreRendererMaterials = new Dictionary<Renderer, List<Material>>();
        /// <summary>
        /// Holds the starting colors only for graphics whose alpha was nonzero.
        /// </summary>
        protected Dictionary<Graphic, Color> dicGraphicColors = new Dictionary<Graphic, Color>();
        protected Dictionary<Graphic, Material> dicGraphicPreMaterials = new Dictionary<Graphic, Material>();
        public event System.EventHandler OnFadeComplete;
        /// <summary>
        /// The coroutine is started on ActionManager, so it must also be stopped there.
        /// </summary>
        protected Coroutine coroutineEffect = null;

        private void OnDestroy()
        {
            OnFadeComplete -= OnComplete;
        }

        private void OnEnable()
        {
            // OnEnable runs when the component is added to an active object, before any external
            // subscriber is attached. The restore handler is therefore registered first and runs
            // before, for example, an action's completion handler.
            OnFadeComplete += OnComplete;
        }

        private void OnDisable()
        {
            // OnDisable also fires when OnComplete deactivates the object after a fade-out; by
            // then the dictionaries are empty, so this second DoRevert changes nothing.
            DoRevert();
            OnFadeComplete -= OnComplete;
        }

        private void OnComplete(object sender, System.EventArgs e)
        {
            DoRevert();
            // Restoring the materials alone would make a faded-out object visible again, so the
            // object is hidden after the restore.
            if (!isFadeEffectIn)
            {
                this.transform.gameObject.SetActive(false);
            }
        }

        protected void DoRevert()
        {
            RevertUIFade();
            RevertObjFade();
            RevertGraphicColor();
            // Clearing the records makes any later DoRevert a no-op until a new fade records fresh
            // state.
            dicGraphicColors.Clear();
            dicGraphicPreMaterials.Clear();
            dicPreRendererMaterials.Clear();
        }

        protected void InvokeFadeCompelete()
        {
            // The event field is null when there are no subscribers, for example after OnDisable
            // has removed the internal handler and no one else has subscribed.
            if (OnFadeComplete != null)
            {
                OnFadeComplete(this, System.EventArgs.Empty);
            }
        }

        internal override void Revert()
        {
            if (coroutineEffect != null)
            {
                if (ActionManager.Instance != null)
                {
                    // StopCoroutine has to be called on the same MonoBehaviour that started the
                    // coroutine, which here is ActionManager, not this component.
                    ActionManager.Instance.StopCoroutine(coroutineEffect);
                }
                coroutineEffect = null;
            }
            DoRevert();
            base.Revert();
        }

        internal override void Complete()
        {
            // Complete here is the same as Revert: it stops the coroutine and restores the
            // original state without raising OnFadeComplete or deactivating the object.
            Revert();
            base.Complete();
        }

        protected void BeginGraphicFade(Graphic graphic)
        {
            if (graphic != null)
            {
                // The color is captured before the material swap.
                RecordGraphicColor(graphic);
                RecordGraphicMaterial(graphic, graphic.material);
                // The graphic gets a copy of its material, so the fade edits the copy while the
                // shared original is kept for RevertUIFade to put back.
                var graphicMat = new Material(graphic.material);
                graphic.material = graphicMat;
            }
        }

        protected void BeginRendererFade(GameObject obj)
        {
            // Looks only at this object's own renderers, not its children; FadeEffect covers a
            // tree by calling this for each transform.
            var renderers = obj.GetComponents<Renderer>();
            if (renderers != null && renderers.Length > 0)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    // The first pass records each renderer's current materials, and the second
                    // pass replaces them with new copies, so the recorded list always holds the
                    // materials from before the swap.
                    var mats = renderers[i].materials;
                    if (mats != null && mats.Length > 0)
                    {
                        var tempRenderFades = new List<Material>();
                        tempRenderFades.AddRange(mats);
                        RecordRendererMaterial(renderers[i], tempRenderFades);
                    }
                }

                for (int i = 0; i < renderers.Length; i++)
                {
                    var mats = renderers[i].materials;
                    if (mats != null && mats.Length > 0)
                    {
                        Material[] newMats = new Material[mats.Length];
                        for (int j = 0; j < mats.Length; j++)
                        {
                            newMats[j] = new Material(mats[j]);
                        }
                        renderers[i].materials = newMats;
                    }
                }
            }
        }

        private void RecordGraphicColor(Graphic graphic)
        {
            // Graphics that start fully transparent are skipped, so they are neither faded nor
            // given their color back.
            if (graphic != null && graphic.color.a != 0)
            {
                dicGraphicColors[graphic] = graphic.color;
            }
        }

        protected void RecordGraphicMaterial(Graphic graphic, Material material)
        {
            if (graphic != null && material != null)
            {
                // The indexer overwrites any earlier entry, so a graphic that is begun more than
                // once keeps only the latest record.
                dicGraphicPreMaterials[graphic] = material;
            }
        }

        private void RecordRendererMaterial(Renderer renderer, List<Material> materials)
        {
            if (renderer != null && materials != null && materials.Count > 0)
            {
                dicPreRendererMaterials[renderer] = materials;
            }
        }

        private void RevertUIFade()
        {
            foreach (var graphic in dicGraphicPreMaterials.Keys)
            {
                // Each assignment is wrapped on its own, so one graphic that fails does not stop
                // the others from being restored.
                try
                {
                    graphic.material = dicGraphicPreMaterials[graphic];
                }
                catch { }
            }
            // The Graphic on the effect's own object goes through the module's SVG hooks as well.
            // If the getter returns a material, the setter is handed the recorded original.
            var rawImage = this.gameObject.GetComponent<Graphic>();
            if (rawImage != null && dicGraphicPreMaterials.ContainsKey(rawImage))
            {
                if (ActionModule.Instance.OnGetSVGImageContent != null)
                {
                    var material = ActionModule.Instance.OnGetSVGImageContent(this.gameObject);
                    if (material != null)
                    {
                        ActionModule.Instance.OnSetSVGImageContent(this.gameObject, dicGraphicPreMaterials[rawImage]);
                    }
                }
            }
        }

        private void RevertObjFade()
        {
            foreach (var renderer in dicPreRendererMaterials.Keys)
            {
                // A renderer destroyed during the fade compares equal to null in Unity and is
                // skipped.
                if (renderer != null && dicPreRendererMaterials[renderer] != null)
                {
                    renderer.materials = dicPreRendererMaterials[renderer].ToArray();
                }
            }
        }

        private void RevertGraphicColor()
        {
            foreach (var graphic in dicGraphicColors.Keys)
            {
                try
                {
                    graphic.color = dicGraphicColors[graphic];
                }
                catch { }
            }
        }

        protected Material CreateFadeMaterial(string shaderName, string texturePath = "")
        {
            // The bundle is loaded on each call and unloaded once the shader and texture have been
            // read from it.
            AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath);
            Material mtRevert = null;
            if (ab != null)
            {
                var shader = AssetBundleLoader.Instance.LoadObjFromAB<Shader>(ab, shaderName);
                if (shader != null)
                {
                    mtRevert = new Material(shader);
                    if (!string.IsNullOrEmpty(texturePath))
                    {
                        // The asset name is the third '/'-separated segment of the path:
                        // "a/b/mask" gives "mask". A path with fewer than three segments throws
                        // IndexOutOfRangeException.
                        string textureName = texturePath.Split('/')[2];
                        var textureObj = AssetBundleLoader.Instance.LoadObjFromAB<Texture>(ab, textureName);
                        if (textureObj != null)
                        {
                            // The mask texture is bound to the shader's _AlphaBlendTex property.
                            mtRevert.SetTexture("_AlphaBlendTex", textureObj);
                        }
                        else
                        {
                            Debug.LogError(string.Format("Action module load asset fail {0}", textureName));
                        }
                    }
                }
                else
                {
                    Debug.LogError(string.Format("Action module load asset fail {0}", shaderName));
                }
                AssetBundleLoader.Instance.UnloadAssetBundle(ActionModule.Instance.AssetBundleAssetsPath, ab);
            }
            else
            {
                Debug.LogError(string.Format("Action module load asset fail {0}", ActionModule.Instance.AssetBundleAssetsPath));
            }
            // Returns null when the bundle or the shader cannot be loaded; ShapeFadeEffect then
            // treats the fade as having nothing to animate.
            return mtRevert;
        }
    }
}
