/*
 * Static entry points and extension methods that chain the operator classes: each creates an
 * IOperater, calls Do, then reads GetResult. The blend-shape path first builds a sub-mesh
 * VirtualBoneSystem and then generates shapes on its virtual skins. The system's bone data can
 * also be written to JSON with LitJson and rebuilt, as a whole system or as one target's vertex
 * list, from saved data.
 */
using CommonUtility;
using LitJson;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace VirtualBoneSystem
{
    public static class VirtualBone
    {
        public static void AutoGenerateBlendShape(GameObject[] target, GameObject Xuan, string[] GlobalKeys, int[] subIndex, string AddtiveBlendShapeName = "", Func<string, bool> filter = null)
        {
            var aint = GenerateVirtualSystem_SubMesh(target, Xuan, subIndex);
            aint.GenerateBlendShapes(Xuan, GlobalKeys, AddtiveBlendShapeName, filter);
        }
        public static List<BlendShapeData> AutoGenerateBlendShape(GameObject target, GameObject Xuan, string[] BlendShapeName) {
            var appliedTarget = target.GetComponent<VirtualSkin>();
            IOperater<List<BlendShapeData>> operater;
            // A system is built only when target has no VirtualSkin or its skin has no owner. The
            // built system is not kept here, and DmapGetter then reads from target's own
            // SkinnedMeshRenderer.
            if (appliedTarget == null || appliedTarget.owner == null) {
                IOperater<VirtualBoneSystem> generater = new GenerateVirtualSystem(new[] { target }, Xuan);
                generater.Do();
            }
            operater = new DmapGetter(target.GetComponent<SkinnedMeshRenderer>(), Xuan, BlendShapeName);
            operater.Do();
            return operater.GetResult();
        }
        public static VirtualBoneSystem GenerateVirtualSystem_SubMesh(GameObject[] target, GameObject Xuan, int[] subIndex = null)
        {
            var sw = new Stopwatch();
            sw.Start();
            IOperater<VirtualBoneSystem> generater = new GenerateVirtualSystem_SubMesh(target, Xuan, subIndex);
            generater.Do();
            sw.Stop();
            // Elapsed time is logged in milliseconds.
            UnityEngine.Debug.Log("GenerateSubVBS Time:" + sw.ElapsedMilliseconds);
            return generater.GetResult();
        }
        public static void GenerateBlendShapes(this VirtualBoneSystem vbs, GameObject Xuan, string[] GlobalKeys, string AddtiveBlendshapeName = "", Func<string, bool> filter = null) {
            var sw = new Stopwatch();
            sw.Start();
            IOperater<GameObject[]> generater;
            // The additive variant needs both a filter and a non-empty name; if either is missing,
            // the plain generator runs and no "+" shapes are made.
            if (filter != null && AddtiveBlendshapeName != "") generater = new GenerateBlendShapeWithAddtive(vbs, Xuan, GlobalKeys, AddtiveBlendshapeName, filter);
            else generater = new GenerateBlendShape(vbs, Xuan, GlobalKeys);
            generater.Do();
            sw.Stop();
            UnityEngine.Debug.Log("GenerateBlendShape Time:" + sw.ElapsedMilliseconds);
        }
        public static string SerializeToJson(this VirtualBoneSystem vbs) {
            return JsonMapper.ToJson(vbs.GetVirtualBoneData());
        }
        public static void DeSerializeVBS(this VirtualBoneSystemData vbs,List<GameObject> target,GameObject Xuan) {
            // Reuses or adds a VirtualSkin on each target, in target order, before the list and
            // saved data go to the cached builder.
            var aint = target.Select(x => { var vs = x.GetComponent<VirtualSkin>(); return vs != null ? vs : x.AddComponent<VirtualSkin>(); }).ToList();
            var aintSkin = Xuan.GetComponent<SkinnedMeshRenderer>();
            SelfAdaptionSystem.singleton.BuildVirtualBoneSystem_Vertex_Cached(aint, aintSkin, vbs);
        }
        public static void DeSerializeVirtualVertex(this List<VirtualVertexInfo_Vetex> vbs,GameObject target,GameObject Xuan) {
            var aintSkin = Xuan.GetComponent<SkinnedMeshRenderer>();
            var applyvs = target.GetComponent<VirtualSkin>();
            if (applyvs == null) applyvs = target.AddComponent<VirtualSkin>();
            // The list itself is assigned, not copied, so later changes to it show on the
            // component.
            applyvs.virtualVertexs = vbs;
        }
    }
}
