// 选中物体的高亮效果
using UnityEngine;
using System.Collections.Generic;
using CanvasPlugin;
using HighlightingSystem;

namespace PriviZo.ThreeDChart
{
    public class SelectedEffMgr : SingletonBase<SelectedEffMgr>
    {
        /// <summary>
        /// The HighlightingRenderer in use, kept on whichever camera Select last picked.
        /// </summary>
        private HighlightingRenderer highlightRenderer = null;

        /// <summary>
        /// Highlighter components added by Select; Clear destroys them.
        /// </summary>
        private List<Highlighter> selectedHighlighters = new List<Highlighter>();

        /// <summary>
        /// UI graphics whose material was swapped for the outline material; ClearSpriteHighLight
        /// resets them.
        /// </summary>
        private List<GameObject> mlistSpriteHighLightObj = new List<GameObject>();
        /// <summary>
        /// 选中一个物体
        /// </summary>
        /// <param name="target"></param>
        /// <param name="clearAll">清掉当前已有的高亮显示</param>
        public void Select(GameObject target, bool clearAll = true)
        {
            // Disabled first so that, if a different camera is picked below, the old renderer
            // stays off.
            if (highlightRenderer != null)
            {
                highlightRenderer.enabled = false;
            }

            ViewCanvasComp viewCanvasComp = CameraManager.MainCamera.GetComponent<ViewCanvasComp>();
            // The main camera is used on the first call or while its ViewCanvasComp is active;
            // otherwise the role camera is used. A renderer added on either camera gets the same
            // blur settings, and the role camera branch also calls Calibrate.
            if (highlightRenderer == null || viewCanvasComp.isActiveAndEnabled)
            {
                var camera = CameraManager.MainCamera;
                highlightRenderer = camera.GetComponent<HighlightingRenderer>();

                if (highlightRenderer == null)
                {
                    highlightRenderer = camera.gameObject.AddComponent<HighlightingRenderer>();
                    if (highlightRenderer == null)
                    {
                        return;
                    }
                    highlightRenderer.blurMinSpread = 0.65f;
                    highlightRenderer.blurSpread = 0.3f;
                    highlightRenderer.blurIntensity = 0.4f;
                }
            }
            else if (!viewCanvasComp.isActiveAndEnabled)
            {
                var camera = CameraManager.RoleCamera;
                // Without a role camera, the renderer from the previous call is kept and
                // re-enabled below.
                if (camera != null)
                {
                    highlightRenderer = camera.GetComponent<HighlightingRenderer>();

                    if (highlightRenderer == null)
                    {
                        highlightRenderer = camera.AddComponent<HighlightingRenderer>();
                        if (highlightRenderer == null)
                        {
                            return;
                        }
                        highlightRenderer.Calibrate();
                        highlightRenderer.blurMinSpread = 0.65f;
                        highlightRenderer.blurSpread = 0.3f;
                        highlightRenderer.blurIntensity = 0.4f;
                    }
                }
            }
            highlightRenderer.enabled = true;

            if (clearAll)
                Clear();

            // A null target acts as a deselect: with clearAll it drops existing highlights, then
            // the renderer is switched off.
            if (target == null)
            {
                highlightRenderer.enabled = false;
                return;
            }

            // UI graphics are outlined through their material instead of a Highlighter component.
            if (target.GetComponent<UnityEngine.UI.Graphic>() != null)
            {
                SelectSpriteItem(target, clearAll);
                return;
            }

            var highlighter = target.AddComponent<Highlighter>();
            if (highlighter == null)
            {
                return;
            }
            highlightRenderer.enabled = true;
            // Turns on see-through and flashing between yellow and orange, then records the
            // component so Clear can destroy it.
            highlighter.SeeThroughOn();
            highlighter.FlashingOn(Color.yellow, new Color(.9f, .55f, 0.12f, 1), 0.3f);

            selectedHighlighters.Add(highlighter);
        }

        private void SelectSpriteItem(GameObject target, bool clearAll = true) 
        {
            if (target == null)
                return;

            //生成一个临时材质来高亮
            if(clearAll)
            {
                ClearSpriteHighLight();
            }
             Material material = null;
            // An outline material already on the target is reused and updated, so repeated
            // selection does not create another material.
            if (target.GetComponent<UnityEngine.UI.Graphic>().material.shader.name == "Custom/SpriteOutline")
            {
                material = target.GetComponent<UnityEngine.UI.Graphic>().material;
            }
            else
            {
                material = new Material(Shader.Find("Custom/SpriteOutline"));
            }
           float  image_rect_y = target.GetComponent<UnityEngine.UI.Graphic>().rectTransform.rect.height;
            float image_rect_x = target.GetComponent<UnityEngine.UI.Graphic>().rectTransform.rect.width;

            // The outline shader receives the graphic's rect size and a red colour.
            material.SetFloat("_Height",image_rect_y);
            material.SetFloat("_Width",image_rect_x);
            material.SetColor("_Color", Color.red);
            material.name = "HighLighting";
            target.GetComponent<UnityEngine.UI.Graphic>().material = material;
            mlistSpriteHighLightObj.Add(target);
        }

        //清除高亮材质显示
        private void ClearSpriteHighLight()
        {
            // One shared white default UI material is put back on every tracked graphic, and then
            // the list is emptied.
            Material material = new Material(Shader.Find("UI/Default"));
            material.color = Color.white;
            for(int i=0;i< mlistSpriteHighLightObj.Count;i++)
            {
                mlistSpriteHighLightObj[i].GetComponent<UnityEngine.UI.Graphic>().material = material;
            }
            mlistSpriteHighLightObj.Clear();
        }

        /// <summary>
        /// 清除所有已经高亮了的物体
        /// </summary>
        public void Clear()
        {
            while (selectedHighlighters.Count > 0)
            {
                // Each Highlighter is removed from the front of the list before it is destroyed;
                // DestroyImmediate removes it at once rather than at the end of the frame.
                Highlighter i = selectedHighlighters[0]; selectedHighlighters.RemoveAt(0);
                GameObject.DestroyImmediate(i);
            }
            ClearSpriteHighLight();
        }
    }
}
