/*
 * Fades a GameObject's hierarchy in or out by driving alpha on materials and UI colours, then
 * restores everything it changed. PlayFadeEffect records the original Graphic colours and
 * materials and the Renderer materials in three dictionaries and swaps in copies. It also asks
 * TransitionFadeModule listeners for extra Graphics, which get a shader-based fade material from
 * an asset bundle, and gathers all current materials into one list. A Task runs DoFadeActionByMt
 * over that list each frame and raises OnFadeComplete at the end; OnComplete then restores the
 * originals through DoRevert and deactivates the object after a fade-out. Revert and Complete stop
 * a running fade and restore without raising the event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ND3DPPTCommon;
using System.Collections.Generic;

namespace SylaTec
{
/// <summary>
/// 淡入淡出特效实现
/// </summary>
public class FadeAction : MonoBehaviour {

    #region enevt&function
    /// <summary>
    /// Raised when a fade finishes or when there is nothing to fade; OnComplete is attached only
    /// while the component is enabled.
    /// </summary>
    public event System.EventHandler OnFadeComplete;

    private void OnDestroy()
    {
        OnFadeComplete -= OnComplete;
    }

    private void OnEnable()
    {
        OnFadeComplete += OnComplete;
    }

    /// <summary>
    /// Disabling in the middle of a fade restores the originals first, so materials and colours are
    /// not left as copies.
    /// </summary>
    private void OnDisable()
    {
        DoRevert();
        OnFadeComplete -= OnComplete;
    }

    /// <summary>
    /// The restore runs for both directions because the recorded colours were taken before the
    /// fade; only a fade-out then hides the object, which in turn runs OnDisable.
    /// </summary>
    private void OnComplete(object sender, System.EventArgs e)
    {
        DoRevert();
        if (!isFadeEffectIn)
        {
            this.transform.gameObject.SetActive(false);
        }
    }

    protected void InvokeFadeCompelete()
    {
        if (OnFadeComplete != null)
        {
            OnFadeComplete(this, System.EventArgs.Empty);
        }
    }

    /// <summary>
    /// 淡入淡出
    /// </summary>
    /// <param name="bFadeIn"></param>
    /// <param name="duration"></param>
    public void PlayFadeEffect(bool bFadeIn = true, float duration = 1.0f/*持续时间*/)
    {
        //先清空
        Revert();
        // Starting from empty dictionaries makes each Record call below capture the state as it
        // was before this fade.
        dicGraphicColors.Clear();
        dicGraphicPreMaterials.Clear();
        dicPreRendererMaterials.Clear();

        isFadeEffectIn = bFadeIn;
        // The fade shader is looked up by this name in the bundle at AssetBundleAssetsPath
        // whenever a fade material is needed.
        _fadeEfctShaderName = "EffectAlphaMask";

        List<Material> materials = new List<Material>();
        // The walk covers this object and its active descendants, since inactive ones are skipped
        // by default.
        Transform[] trans = this.gameObject.GetComponentsInChildren<Transform>();
        if (trans != null)
        {
            for (int i = 0; i < trans.Length; i++)
            {
                GameObject go = trans[i].gameObject;

                // The object's own Graphics and Renderers are recorded and switched to material
                // copies, so the fade writes to the copies and the originals can be put back.
                BeginGraphicFade(go);
                BeginRendererFade(go);

               
                //相关触发事件
                OnTransitionFadeEventArgs arg = new OnTransitionFadeEventArgs();
                arg.Target = go;
                // Listeners may fill arg.ListGraphics with Graphics that should also fade through
                // the mask shader.
                TransitionFadeModule.Instance.InvokeOnFadeEvent(arg);
                List<Graphic> listGraphic = arg.ListGraphics;
                if (listGraphic != null && listGraphic.Count > 0)
                {
                    //如果当前物体挂了组件，那么也要更改其他渐变
                    for (int j = 0; j < listGraphic.Count; j++)
                    {
                        Graphic graphicGraph = listGraphic[j];
                        if (graphicGraph != null)
                        {
                            // A Graphic already handled for go keeps its first recorded material,
                            // because RecordGraphicMaterial ignores keys it already has.
                            BeginGraphicFade(graphicGraph);
                            //Graphics
                            Material mateiral = CreateGraphicFade(graphicGraph);
                            if (mateiral == null)
                            {
                                //UI
                                if (go.transform is RectTransform)
                                {
                                    BeginUIFade(go);
                                    mateiral = CreateUIFade(go);
                                }
                                else//3D
                                {
                                    BeginRendererFade(go);
                                    mateiral = CreateRendererFade(go);
                                }
                            }
                            if (mateiral != null)
                            {
                                materials.Add(mateiral);
                            }
                        }
                    }
                }
            }
        }

        // These are the materials now assigned to the recorded Graphics, that is the copies or
        // fade materials, not the saved originals.
        if (dicGraphicPreMaterials.Count > 0)
        {
            foreach (var key in dicGraphicPreMaterials.Keys)
            {
                materials.Add(key.material);
            }
        }

        if (dicPreRendererMaterials.Count > 0)
        {
            foreach (var key in dicPreRendererMaterials.Keys)
            {
                // A Renderer with several slots contributes every current material; otherwise its
                // single material is used.
                if (key.materials!=null && key.materials.Length>0)
                {
                    materials.AddRange(key.materials);
                }
                else
                {
                    materials.Add(key.material);
                }
            }
        }
        // With nothing to animate, or with this object inactive, completion fires at once, so a
        // fade-out here simply restores and hides the object.
        if (materials.Count > 0 && this.gameObject.activeSelf)
        {
            // TaskEffect_Finished clears taskEffect once the task ends.
            taskEffect = Task.CreateTask(DoFadeActionByMt(bFadeIn, materials, duration), true);
            taskEffect.Finished += TaskEffect_Finished;
        }
        else
        {
            InvokeFadeCompelete();
        }
    }

    /// <summary>
    /// Clearing the reference keeps Revert from trying to stop a task that has already finished.
    /// </summary>
    private void TaskEffect_Finished(Task task, bool manual)
    {
        taskEffect.Finished -= TaskEffect_Finished;
        taskEffect = null;
    }

    /// <summary>
    /// 淡入淡出
    /// </summary>
    /// <param name="isFadeIn"></param>
    /// <param name="materials"></param>
    /// <param name="duration"></param>
    /// <returns></returns>
    private IEnumerator DoFadeActionByMt(bool isFadeIn, List<Material> materials, float duration/*持续时间*/)
    {
        // Alpha moves linearly with elapsed time: with duration 2 and frames of 0.5 s, timer takes
        // 0, 0.5, 1, 1.5 and 2, giving fade-in alpha 0, 0.25, 0.5, 0.75 and 1 (a fade-out runs the
        // reverse), and a timer of 2.5 ends the loop. A duration of 0 or less skips the animation
        // and only raises completion.
        if (materials != null)
        {
            if (duration > 0)
            {
                float timer = 0.0f;
                float offset = 1 / duration;
                float progressValue = 0.0f;
                float alpah = 0f;
                while (timer <= duration)
                {
                    // Progress is timer/duration and stays between 0 and 1 inside the loop, since
                    // timer never exceeds duration there.
                    progressValue = timer * offset;
                    if (isFadeIn)
                    {
                        alpah = timer * offset;
                        if (alpah > 1)
                        {
                            alpah = 1;
                        }
                    }
                    else
                    {
                        alpah = 1 - timer * offset;
                        if (alpah < 0)
                        {
                            alpah = 0;
                        }
                    }
                    for (int i = 0; i < materials.Count; i++)
                    {
                        Material material = materials[i];
                        if (material != null)
                        {
                            // Only alpha is replaced; RGB is kept from the material's current
                            // colour.
                            if (material.HasProperty("_Color"))
                            {
                                try
                                {
                                    Color mtColor = new Color(material.color.r, material.color.g, material.color.b, alpah);
                                    material.color = mtColor;
                                }
                                catch
                                {
                                }
                            }
                            // _Reverse gives the shader the direction: 0 for fade-in, 1 for
                            // fade-out.
                            if (material.HasProperty("_Reverse"))
                            {
                                if (isFadeIn == true)
                                {
                                    material.SetInt("_Reverse", 0);
                                }
                                else
                                {
                                    material.SetInt("_Reverse", 1);
                                }
                            }

                            if (material.HasProperty("_Progress"))
                            {
                                try
                                {
                                    material.SetFloat("_Progress", progressValue);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }

                    //graphic同时进行调整
                    foreach (var key in dicGraphicColors.Keys)
                    {
                        // Graphics with a recorded colour get the same alpha on their colour,
                        // which also covers Graphics whose material has no _Color; Graphics
                        // recorded with alpha 0 are absent here and stay invisible.
                        try
                        {
                            if (key != null)
                            {
                                Color preColor = key.color;
                                //如果是组件要透明，那么graphic亦要变化颜色达到透明的效果
                                Color newColor = new Color(key.color.r, key.color.g, key.color.b, alpah);
                                key.color = newColor;
                            }
                        }
                        catch
                        {
                        }
                    }
                    // The timer advances once per frame, after this frame's values have been
                    // applied.
                    timer += Time.deltaTime;
                    yield return null;
                }
            }
        }

        // Reached after the last frame, or at once for empty input; raising the event starts the
        // restore in OnComplete.
        InvokeFadeCompelete();
    }

    /// <summary>
    /// Stops a running fade without raising OnFadeComplete, so a stopped fade-out leaves the object
    /// active. The handler is detached before Stop, and the field is cleared here instead.
    /// </summary>
    public void Revert()
    {
        if (taskEffect != null)
        {
            taskEffect.Finished -= TaskEffect_Finished;
            taskEffect.Stop();
            taskEffect = null;
        }
        DoRevert();
    }

    /// <summary>
    /// Puts back the original Graphic materials, Renderer material arrays and Graphic colours, then
    /// forgets them, so a second call does not touch the objects again.
    /// </summary>
    protected void DoRevert()
    {
        RevertUIFade();
        RevertObjFade();
        RevertGraphicColor();
        dicGraphicColors.Clear();
        dicGraphicPreMaterials.Clear();
        dicPreRendererMaterials.Clear();
        AssetUnloadHelper.UnloadUnusedAssets();
    }

    public void Complete()
    {
        Revert();
    }
    #endregion

    #region record
    #region  UI & Obj

    /// <summary>
    /// Looks only at components on obj itself; PlayFadeEffect does the walk through the hierarchy.
    /// </summary>
    private void BeginGraphicFade(GameObject obj)
    {
        if (obj != null)
        {
            Graphic[] graphics = obj.GetComponents<Graphic>();
            if (graphics != null && graphics.Length > 0)
            {
                for (int i = 0; i < graphics.Length; i++)
                {
                    BeginGraphicFade(graphics[i]);
                }
            }
        }
    }

    /// <summary>
    /// Records the colour and the current material, then replaces the material with a copy; a
    /// repeated call records nothing new but assigns another copy of the copy.
    /// </summary>
    protected void BeginGraphicFade(Graphic graphic)
    {
        if (graphic != null)
        {
            RecordGraphicColor(graphic);
            //record material
            RecordGraphicMaterial(graphic, graphic.material);
            Material mate = new Material(graphic.material);
            graphic.material = mate;
        }
    }

    protected void BeginRendererFade(GameObject obj)
    {
        Renderer[] renderers = obj.GetComponents<Renderer>();

        // Two passes: every Renderer's material array is recorded first, then each slot gets a new
        // copy of its material, so the fade never changes the recorded originals.
        if (renderers != null && renderers.Length > 0)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Material[] renderMaterials = renderers[i].materials;
                if (renderMaterials != null && renderMaterials.Length > 0)
                {
                    List<Material> materials = new List<Material>();
                    materials.AddRange(renderMaterials);
                    RecordRendererMaterial(renderers[i], materials);
                }
            }
            for (int i = 0; i < renderers.Length; i++)
            {
                Material[] renderMaterials = renderers[i].materials;

                if (renderMaterials != null && renderMaterials.Length > 0)
                {
                    Material[] mates = new Material[renderMaterials.Length];
                    for (int j = 0; j < renderMaterials.Length; j++)
                    {
                        mates[j] = new Material(renderMaterials[j]);
                    }
                    renderers[i].materials = mates;
                }
            }
        }
    }

    /// <summary>
    /// Unlike BeginGraphicFade, this covers every Graphic under obj and records only materials, not
    /// colours.
    /// </summary>
    private void BeginUIFade(GameObject obj)
    {
        Graphic[] graphs = obj.GetComponentsInChildren<Graphic>();
        if (graphs != null)
        {
            foreach (var graph in graphs)
            {
                RecordGraphicMaterial(graph, graph.material);
                Material mate = new Material(graph.material);
                graph.material = mate;
            }
        }
    }
    #endregion

    /// <summary>
    /// 记录颜色的值
    /// </summary>
    /// <param name="graphic"></param>
    private void RecordGraphicColor(Graphic graphic)
    {
        // A Graphic that is already fully transparent is not recorded, so the fade leaves its
        // colour alone and the revert does not touch it.
        if (graphic != null && graphic.color.a != 0)
        {
            dicGraphicColors[graphic] = graphic.color;
        }
    }

    protected void RecordGraphicMaterial(Graphic graphic, Material material)
    {
        // The first material recorded for a Graphic wins, which keeps the true original when the
        // same Graphic is begun more than once.
        if (graphic != null && material != null && !dicGraphicPreMaterials.ContainsKey(graphic))
        {
            dicGraphicPreMaterials[graphic] = material;
        }
    }

    private void RecordRendererMaterial(Renderer renderer, List<Material> materials)
    {
        // The same first-wins rule applies to Renderers; a null or empty list is not stored.
        if (renderer != null && materials != null && materials.Count > 0 && !dicPreRendererMaterials.ContainsKey(renderer))
        {
            dicPreRendererMaterials[renderer] = materials;
        }
    }

    private void RevertUIFade()
    {
        foreach (var key in dicGraphicPreMaterials.Keys)
        {
            // An exception from one Graphic is swallowed so that the remaining ones are still
            // reverted.
            try
            {
                key.material = dicGraphicPreMaterials[key];
            }
            catch
            {
            }
        }
    }

    private void RevertObjFade()
    {
        foreach (var key in dicPreRendererMaterials.Keys)
        {
            // Destroyed Renderers compare equal to null in Unity and are skipped.
            if (key != null && dicPreRendererMaterials[key] != null)
            {
                key.materials = dicPreRendererMaterials[key].ToArray();
            }
        }
    }

    private void RevertGraphicColor()
    {
        foreach (var key in dicGraphicColors.Keys)
        {
            try
            {
                key.color = dicGraphicColors[key];
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Replaces the Graphic's material with a new fade material and returns it; when the shader
    /// cannot be loaded the result is null and null is assigned.
    /// </summary>
    private Material CreateGraphicFade(Graphic graphic, string texturePath = "")
    {
        Material material = null;
        if (graphic != null)
        {
            material = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
            graphic.material = material;
        }
        return material;
    }

    /// <summary>
    /// At most one fade material is created and shared by every Graphic under obj; while creation
    /// returns null, it is tried again for the next Graphic.
    /// </summary>
    private Material CreateUIFade(GameObject obj, string texturePath = "")
    {
        Graphic[] graphs = obj.GetComponentsInChildren<Graphic>();
        Material material = null;
        if (graphs != null)
        {
            foreach (var graph in graphs)
            {
                if (material == null)
                {
                    material = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
                }
                graph.material = material;
            }
        }
        return material;
    }

    /// <summary>
    /// One fade material fills every slot of every Renderer on obj itself, keeping each Renderer's
    /// slot count.
    /// </summary>
    private Material CreateRendererFade(GameObject obj, string texturePath = "")
    {
        Material material = null;
        Renderer[] renderers = obj.GetComponents<Renderer>();
        if (renderers != null && renderers.Length > 0)
        {
            material = CreateFadeMaterial(_fadeEfctShaderName, texturePath);
            for (int i = 0; i < renderers.Length; i++)
            {

                Material[] renderMaterials = renderers[i].materials;
                if (renderMaterials != null && renderMaterials.Length > 0)
                {
                    Material[] mates = new Material[renderMaterials.Length];
                    for (int j = 0; j < renderMaterials.Length; j++)
                    {
                        mates[j] = material;
                    }
                    renderers[i].materials = mates;
                }
            }
        }
        return material;
    }
    /// <summary>
    /// Builds a material from the named shader in the bundle at AssetBundleAssetsPath; returns null
    /// when the name is null or when the bundle or the shader is missing.
    /// </summary>
    protected Material CreateFadeMaterial(string shaderName, string texturePath = "")
    {
        Material material = null;
        if (shaderName != null)
        {
            AssetBundle ab = AssetBundleLoader.Instance.LoadAssetBundle(AssetBundleAssetsPath);
            if (ab != null)
            {
                Shader shader = AssetBundleLoader.Instance.LoadObjFromAB<Shader>(ab, shaderName);
                if (shader != null)
                {
                    material = new Material(shader);
                     if (!string.IsNullOrEmpty(texturePath))
                    {
                        // The texture name is the third '/'-separated segment, so "a/b/mask" gives
                        // "mask"; a path with fewer than three segments throws
                        // IndexOutOfRangeException.
                        string[] texSplits = texturePath.Split('/');
                        string texName = texSplits[2];
                        Texture tex = AssetBundleLoader.Instance.LoadObjFromAB<Texture>(ab, texName);
                        if (tex != null) material.SetTexture("_AlphaBlendTex", tex);
                    }
                }
                // The bundle is not unloaded here; it is queued for deferred unloading, where
                // LoadAssetBundle has already put it.
                AssetBundleLoader.Instance.UnloadAssetBundle(AssetBundleAssetsPath, ab);
            }
        }
        return material;
    }
    #endregion

    //ab包路径
    public static string AssetBundleAssetsPath = string.Empty;

    private string _fadeEfctShaderName = string.Empty;
    protected bool isFadeEffectIn = true;
    /// <summary>
    /// Originals saved for restoring, keyed by component: Renderer material lists here, Graphic
    /// colours and materials below. DoRevert empties all three after restoring.
    /// </summary>
    protected Dictionary<Renderer, List<Material>> dicPreRendererMaterials = new Dictionary<Renderer, List<Material>>();

    protected Dictionary<UnityEngine.UI.Graphic, Color> dicGraphicColors = new Dictionary<UnityEngine.UI.Graphic, Color>();
    protected Dictionary<UnityEngine.UI.Graphic, Material> dicGraphicPreMaterials = new Dictionary<UnityEngine.UI.Graphic, Material>();

    /// <summary>
    /// The running fade task, or null when no fade is running.
    /// </summary>
    protected Task taskEffect = null;
}
}
