/*
 * Adds a flowing-light overlay to 3D text, driven by the action module's flow-light start, update
 * and stop events. On start, each mesh renderer under the text's "TextRoot" child is hidden, and a
 * sibling "flow" object is put in its place. That object draws the same mesh, plus one extra
 * submesh that carries a flow-light material. Each update pushes the param's runtime into those
 * materials. Stop destroys the overlays and re-shows the hidden text. The FlowLightParam instance
 * holds all the state between these calls, and nothing reacts to the events until Init has
 * subscribed.
 */
using System;
using System.Collections.Generic;
using PriviZo.ActionComponent;
using static PriviZo.ActionComponent.ActionTextFlowLight;
using PriviZo.FlyingText3D;
using UnityEngine;
using StringDefine = PriviZo.FlyingText3D.StringDefine;

namespace SylaTec
{
    internal class ActionTextFlowLightEffect
    {
        internal static void Init()
        {
            // The flag keeps a repeated Init from adding the listeners twice, which would make
            // every event run twice. Release clears the flag so that a later Init can subscribe
            // again.
            if (_isInit) return;
            ActionModuleEvent.OnFlowLightStartEvent.AddListener(OnStart);
            ActionModuleEvent.OnFlowLightStopEvent.AddListener(OnStop);
            ActionModuleEvent.OnFlowLightUpdateEvent.AddListener(OnUpdate);
            _isInit = true;
        }

        internal static void Release()
        {
            ActionModuleEvent.OnFlowLightStartEvent.RemoveListener(OnStart);
            ActionModuleEvent.OnFlowLightStopEvent.RemoveListener(OnStop);
            ActionModuleEvent.OnFlowLightUpdateEvent.RemoveListener(OnUpdate);
            _isInit = false;
        }

        public static void OnStart(FlowLightParam param)
        {
            var textInfo = param?.Target?.GetComponentInChildren<TextObjectInfo>();
            if (textInfo == null)
                return;
            // The lists are replaced on every start, so OnStop only undoes the objects made by the
            // latest start.
            param.FlowRoots = new List<GameObject>();
            param.TextRoots = new List<GameObject>();
            param.FlowLightMaterials = new List<Material>();
            var textRenderers = textInfo.transform.Find("TextRoot")?.GetComponentsInChildren<MeshRenderer>();
            if (textRenderers == null)
                return;
            foreach (var textRenderer in textRenderers)
            {
                // Overlays from an earlier start sit under the same parent and carry this name, so
                // they are skipped rather than wrapped again.
                if (textRenderer.gameObject.name == "flow")
                {
                    continue;
                }

                var mesh = textRenderer.GetComponent<MeshFilter>();
                if (mesh == null)
                    return;
                // TextRoot下的每个文字物体
                GameObject root = new GameObject("flow", typeof(MeshFilter), typeof(MeshRenderer));
                // Passing false keeps the overlay's local position, rotation and scale at identity
                // under the text's parent.
                root.transform.SetParent(textRenderer.transform.parent, false);

                // Only the overlay draws while the effect runs; OnStop re-activates this object
                // through TextRoots.
                textRenderer.gameObject.SetActive(false);
                // 取得文字物体上的材质，和流光材质一起显示
                Material[] materials = new Material[textRenderer.materials.Length + 1];
                List<int> changedMatIndexes = new List<int>();

                // For example, materials [A, B, C] where only B is a main material give
                // changedMatIndexes [1] and a four-slot array whose last slot stays free.
                for (var i = 0; i < textRenderer.materials.Length; i++)
                {
                    materials[i] = textRenderer.materials[i];
                    if (materials[i].name.Contains(StringDefine.TEXT_3D_MAINT) ||
                        materials[i].name.Contains(StringDefine.ART_MAGMA_MAT) ||
                        materials[i].name.Contains(StringDefine.ART2_NEON_MAIN_MAT) ||
                        materials[i].name.Contains(StringDefine.ART_CRYSTAL_MAIN_MAT))
                    {
                        changedMatIndexes.Add(i);
                    }
                }


                var triangles = new List<int>();

                // 添加TextRoot下文字物体的Mesh（顶点），生成新的Mesh，只有符合条件的Mesh才会显示流光
                var tmp = new List<int>();
                // The triangle indices of every matching submesh are joined into one list, so
                // submeshes 0 and 2 with 30 and 12 indices give 42.
                changedMatIndexes.ForEach((index) =>
                {
                    mesh.mesh.GetTriangles(tmp, index);
                    triangles.AddRange(tmp);
                    tmp.Clear();
                });

                
                root.GetComponent<MeshFilter>().mesh = mesh.mesh;

                var meshFilter = root.GetComponent<MeshFilter>();
                // The added last submesh lines up with the last material slot, so the flow light
                // draws only over matching parts. With no match, this submesh is empty and no flow
                // light shows.
                meshFilter.mesh.subMeshCount = mesh.mesh.subMeshCount + 1;
                meshFilter.mesh.SetTriangles(triangles, meshFilter.mesh.subMeshCount - 1);

                // 设置流光材质
                var shader = ShaperHelper.GetShader("TextFlowLight");
                // Without the shader, the overlay gets no materials and none are tracked, but its
                // root and text are still recorded so that OnStop cleans them up.
                if (shader != null)
                {
                    Material flowLight = new Material(shader);
                    // These properties stay fixed for the whole run; only _Runtime changes
                    // afterwards.
                    flowLight.SetColor("_FlashColor", param.Param.flash);
                    flowLight.SetFloat("_Width", param.Width);
                    flowLight.SetFloat("_LoopTime", param.Param.loopTime);
                    flowLight.SetFloat("_Interval", param.Param.intervalTime);
                    flowLight.SetInt("_Direction", param.Direction);
                    materials[materials.Length - 1] = flowLight;
                    root.GetComponent<MeshRenderer>().materials = materials;
                    root.GetComponent<MeshRenderer>().receiveShadows = Text3DSetting.ReceiveShadows;
                    param.FlowLightMaterials.Add(flowLight);
                }

                param.FlowRoots.Add(root);
                param.TextRoots.Add(textRenderer.gameObject);
            }
        }

        public static void OnUpdate(FlowLightParam param)
        {
            // The animation lives in the shader, which is fed the param's current runtime on each
            // update.
            param?.FlowLightMaterials.ForEach(meterial => meterial.SetFloat("_Runtime", param.Runtime));
        }

        public static void OnStop(FlowLightParam param)
        {
            // This returns when OnStart never ran or left before creating the lists.
            if (param?.FlowRoots == null || param?.TextRoots == null)
                return;

            // DestroyImmediate removes the overlays within the same frame, and the null check
            // passes over objects Unity has already destroyed.
            param.FlowRoots.ForEach(root =>
            {
                if (root != null)
                    UnityEngine.Object.DestroyImmediate(root);
            });
            param.FlowRoots.Clear();

            param.TextRoots.ForEach(root =>
            {
                if (root != null)
                    root.SetActive(true);
            });
            param.TextRoots.Clear();
        }

        private static bool _isInit;
    }
}
