/*
 * Applies a temporary alpha to the graphics and renderers of items and restores them later. The
 * first SetAlpah call after a restore records each graphic's color and material and each
 * renderer's materials under every item root. It then gives each of them fresh material copies and
 * collects those copies in resMats, and later calls reuse that record while any of it remains.
 * Alpha below 1 is written into the collected materials and recorded graphic colors. Alpha of
 * exactly 1 puts the recorded materials and colors back and clears all four collections, so the
 * next fade records anew.
 */
using PriviZo.ActionComponent;
using PriviZo.DataProvider.BaseData;
using PriviZo.MediaComponent;
using PriviZo.ShapeComponent;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EltaTix
{
    /// <summary>
    /// 组件透明度快捷键
    /// </summary>
    internal class ShortcutChangeItemAlpah
    {

        /// <summary>
        /// Colors before fading, keyed by graphic; the keys are also the graphics whose color alpha
        /// a fade changes.
        /// </summary>
        private Dictionary<Graphic, Color> dicGraphicColors = new Dictionary<Graphic, Color>();
        /// <summary>
        /// Material each graphic had before it was given a copy; RevertUIFade assigns these back.
        /// </summary>
        private Dictionary<Graphic, Material> dicGraphicPreMaterials = new Dictionary<Graphic, Material>();
        /// <summary>
        /// Materials each renderer had before they were replaced with copies.
        /// </summary>
        private Dictionary<Renderer, List<Material>> dicPreRendererMaterials = new Dictionary<Renderer, List<Material>>();
        /// <summary>
        /// Materials whose color alpha a fade sets, filled from both material dictionaries while
        /// recording.
        /// </summary>
        private List<Material> resMats = new List<Material>();

        /// <summary>
        /// 设置透明度
        /// </summary>
        /// <param name="items"></param>
        /// <param name="alpah"></param>
        public void SetAlpah(BaseInstance[] items, float alpah = 1)
        {
            // Passing null skips recording, so a later call can still fade or restore whatever an
            // earlier call recorded.
            if (items != null)
            {
                GetItemMaterialAndGraphic(items);
            }

            // Example: alpah 0.5 keeps each r, g and b and sets alpha to 0.5 on every collected
            // material and recorded graphic. A value above 1 matches neither branch, so nothing
            // changes here.
            if (alpah < 1)//部分透明
            {
                if (resMats != null && resMats.Count > 0)
                {
                    for (int i = 0; i < resMats.Count; i++)
                    {
                        if (resMats[i] != null && resMats[i] != null)
                        {
                            Color color = new Color(resMats[i].color.r, resMats[i].color.g, resMats[i].color.b, alpah);
                            // A failure while setting one material color is ignored so the
                            // remaining materials are still processed.
                            try
                            {
                                resMats[i].color = color;
                            }
                            catch
                            {

                            }
                        }
                    }
                }

                foreach (var item in dicGraphicColors.Keys)
                {
                    if (item != null)
                    {
                        Color color = new Color(item.color.r, item.color.g, item.color.b, alpah);
                        item.color = color;
                    }
                }
            }
            else if (alpah == 1)//显示
            {
                // Restoring works from the record, not from these items, except for the SVG
                // hand-off in RevertUIFade.
                ReverMat(items);
            }
        }

        /// <summary>
        /// 记录图片透明度前的颜色
        /// </summary>
        /// <param name="items"></param>
        private void GetItemMaterialAndGraphic(BaseInstance[] items)
        {
            if (items != null)
            {
                // Recording happens only when all four collections are empty, after construction
                // or after a restore. A second fade before restoring reuses the old record, and
                // items new to that call are not included.
                if (dicGraphicColors.Count == 0 && dicGraphicPreMaterials.Count == 0 && dicPreRendererMaterials.Count == 0 && resMats.Count == 0)
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        BaseInstance item = items[i];

                        var obj = item?.Root;
                        if (obj == null) continue;

                        //记录图片的颜色
                        List<Graphic> graphics = new List<Graphic>();
                        // Shape and video items first add their specific graphics: SVG content and
                        // stroke for shapes, the player screen proxy for video.
                        if (item is ItemShape2D)
                        {
                            if (graphics != null)
                            {
                                SVGImporter.SVGImageContent content = obj.GetComponentInChildren<SVGImporter.SVGImageContent>();
                                if (content != null)
                                {
                                    Graphic graphic = content;
                                    graphics.Add(graphic);
                                }
                                SVGImporter.SVGImageStroke stroke = obj.GetComponentInChildren<SVGImporter.SVGImageStroke>();
                                if (stroke != null)
                                {
                                    Graphic graphic = stroke;
                                    graphics.Add(graphic);
                                }
                            }
                        }
                        else if (item is ItemVideo)
                        {
                            if (graphics != null)
                            {
                                PriviZo.MediaComponent.MediaPlayerView mpv = obj.GetComponentInChildren<PriviZo.MediaComponent.MediaPlayerView>();
                                if (mpv != null)
                                {
                                    Graphic graphic = mpv.PlayerScreenProxy;
                                    graphics.Add(graphic);
                                }
                            }
                        }

                        if (graphics != null)
                        {
                            for (int j = 0; j < graphics.Count; j++)
                            {
                                Graphic graphic = graphics[j];
                                if (graphic != null)
                                {
                                    BeginGraphicFade(graphic);
                                }
                            }
                        }

                        // GetComponentsInChildren includes the root's own transform and, with
                        // default arguments, only active children.
                        Transform[] transforms = obj.GetComponentsInChildren<Transform>();
                        if (transforms != null)
                        {
                            for (int y = 0; y < transforms.Length; y++)
                            {
                                BeginGraphicFade(transforms[y].gameObject);
                                BeginRendererFade(transforms[y].gameObject);
                            }
                        }

                        // These loops read the whole dictionaries after each item, so materials of
                        // earlier items are added again. A material repeated in resMats just gets
                        // the same alpha more than once.
                        if (dicGraphicPreMaterials.Count > 0)
                        {
                            foreach (var graphic in dicGraphicPreMaterials.Keys)
                            {
                                resMats.Add(graphic.material);
                            }
                        }

                        if (dicPreRendererMaterials.Count > 0)
                        {
                            foreach (var renderer in dicPreRendererMaterials.Keys)
                            {
                                if (renderer.materials != null && renderer.materials.Length > 0)
                                {
                                    resMats.AddRange(renderer.materials);
                                }
                                else
                                {
                                    resMats.Add(renderer.material);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records color and material first, then gives the graphic a copy, so alpha changes land
        /// on the copy and not on the recorded material.
        /// </summary>
        private void BeginGraphicFade(Graphic graphic)
        {
            if (graphic != null)
            {
                RecordGraphicColor(graphic);
                RecordGraphicMaterial(graphic, graphic.material);
                Material newmat = new Material(graphic.material);
                graphic.material = newmat;
            }
        }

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

        private void BeginRendererFade(GameObject obj)
        {
            Renderer[] renderers = obj.GetComponents<Renderer>();
            if (renderers != null && renderers.Length > 0)
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    // Two passes: the first records every renderer's current materials, the second
                    // swaps in copies, so the recorded lists keep the materials from before
                    // copying.
                    Material[] materials = renderers[i].materials;
                    if (materials != null && materials.Length > 0)
                    {
                        List<Material> matList = new List<Material>();
                        matList.AddRange(materials);
                        RecordRendererMaterial(renderers[i], matList);
                    }
                }

                for (int i = 0; i < renderers.Length; i++)
                {
                    Material[] materials = renderers[i].materials;
                    if (materials != null && materials.Length > 0)
                    {
                        var newMats = new Material[materials.Length];
                        for (int j = 0; j < materials.Length; j++)
                        {
                            newMats[j] = new Material(materials[j]);
                        }
                        renderers[i].materials = newMats;
                    }
                }
            }
        }

        private void RecordGraphicColor(Graphic graphic)
        {
            // Fully transparent graphics are not recorded, so a fade never raises their alpha and
            // a restore leaves their color alone.
            if (graphic != null && graphic.color.a != 0)
            {
                dicGraphicColors[graphic] = graphic.color;
            }
        }

        private void RecordGraphicMaterial(Graphic graphic, Material material)
        {
            if (graphic != null && material != null)
            {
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

        /// <summary>
        /// Puts the recorded material back on every graphic. For each item whose root carries a
        /// recorded Graphic, it also hands that material to the SVG setter of ActionModule when the
        /// getter returns a material.
        /// </summary>
        private void RevertUIFade(BaseInstance[] items)
        {
            // The restore loop does not depend on items; every recorded graphic is
            // restored once.
            foreach (var graphic in dicGraphicPreMaterials.Keys)
            {
                graphic.material = dicGraphicPreMaterials[graphic];
            }

            if (items != null && items.Length > 0)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    var root = items[i]?.Root;
                    if (root == null) continue;
                    GameObject obj = root.gameObject;

                    // Only a Graphic on the root object itself is checked, not one on its
                    // children.
                    Graphic svg = obj.GetComponent<Graphic>();
                    if (svg != null)
                    {
                        if (dicGraphicPreMaterials.ContainsKey(svg))
                        {
                            if (ActionModule.Instance.OnGetSVGImageContent != null)
                            {
                                Material tempMat = ActionModule.Instance.OnGetSVGImageContent.Invoke(obj);
                                if (tempMat != null)
                                {
                                    ActionModule.Instance.OnSetSVGImageContent.Invoke(obj, dicGraphicPreMaterials[svg]);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RevertObjFade()
        {

            foreach (var renderer in dicPreRendererMaterials.Keys)
            {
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
                graphic.color = dicGraphicColors[graphic];
            }
        }

        /// <summary>
        /// Restores materials before colors, then clears all four collections, which lets the next
        /// fade record again.
        /// </summary>
        private void ReverMat(BaseInstance[] items)
        {
            if (dicGraphicPreMaterials != null && dicGraphicPreMaterials.Count > 0)
            {
                RevertUIFade(items);
            }

            if (dicPreRendererMaterials != null && dicPreRendererMaterials.Count > 0)
            {
                RevertObjFade();
            }

            if (dicGraphicColors != null && dicGraphicColors.Count > 0)
            {
                RevertGraphicColor();
            }

            // Clearing happens even when a restore step was skipped, so SetAlpah with alpha 1 and
            // nothing recorded only empties the collections.
            dicGraphicColors.Clear();

            dicGraphicPreMaterials.Clear();

            dicPreRendererMaterials.Clear();

            resMats.Clear();
        }
    }
}
