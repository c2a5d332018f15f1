/*
 * Copies blend shapes whose names share a prefix from a rig mesh onto another mesh.
 * CaculateBlendShapeData records the target's local-to-world matrix and swaps the target for a
 * skinned copy, destroying the original object. It then gathers the rig's shape names that start
 * with the keyword and stores what VirtualBone.AutoGenerateBlendShape returns for them.
 * ApplyBlendShapeData re-expresses each stored delta from the target's old space in applyObj's
 * space and adds it as a frame, calculating first with "Global_" when nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using CommonUtility;
using VirtualBoneSystem;

/// <summary>
/// VirtualBone向けのBlendShape姿勢補間アイテムを作成するクラス。
/// XuanリグのローカルBlendShapeに同じ名前のShapeKeyを持っているメッシュに作用する。
/// Virtual　BoneのTrasformの移動量に合わせて、補間された姿勢になるように動く。
/// </summary>
public class BlendShapeGenerator
{
    /// <summary>
    /// BlendShapeを追加する相手を指定する。
    /// </summary>
    protected readonly GameObject target;
    /// <summary>
    /// XuanリグのSkinnedMeshRendererのあるGameObjectの情報。
    /// </summary>
    protected readonly GameObject XuanObject;
    /// <summary>
    /// Filled by CaculateBlendShapeData; an empty list makes ApplyBlendShapeData run the
    /// calculation itself.
    /// </summary>
    protected List<BlendShapeData> results = new List<BlendShapeData>();
    /// <summary>
    /// Kept because the target object is destroyed during calculation; it stays identity until a
    /// calculation runs.
    /// </summary>
    private Matrix4x4 targetLocalToWorld = Matrix4x4.identity;
    /// <summary>
    /// 作成したclassインスタンスを返す。
    /// </summary>
    public BlendShapeGenerator(GameObject target, GameObject XuanObject)
    {
        this.target = target;
        this.XuanObject = XuanObject;
    }
    /// <summary>
    /// 1.対象のBlendShapeを姿勢を保ったままに参照できる形に変換。
    /// 2.Xuanリグが持つBLendShapeから対応するものを探す。
    /// 3.差分を計算し、保存。
    /// </summary>
    public virtual void CaculateBlendShapeData(string Keyword = "Global_")
    {
        targetLocalToWorld = target.transform.localToWorldMatrix;
        GameObject newTarget = ChangeStaicMeshToSkinMesh(target);
        // 1. Xuanリグが持つブレンドシェイプから対応するものを探す。
        List<string> shapeKeyIndexes = new List<string>();// Xuanが持つシェイプキーをシェイプキー名から探して格納。
        SkinnedMeshRenderer XuanRenderer = XuanObject.GetComponent<SkinnedMeshRenderer>();
        
                for (int i = 0; i < XuanRenderer.sharedMesh.blendShapeCount; i++)
                {
                    string blendShapeName = XuanRenderer.sharedMesh.GetBlendShapeName(i);
                    if (blendShapeName.StartsWith(Keyword))
                    {
                        shapeKeyIndexes.Add(blendShapeName);
                    }}
               
        // With no matching names this returns early and keeps any earlier results.
        if (CommonUtility.CommonUtility.IsNullOrEmpty(shapeKeyIndexes)) return;
        // 一致したものに対して、それぞれxyzの差分を計算している。
       results = VirtualBone.AutoGenerateBlendShape(newTarget, XuanObject, shapeKeyIndexes.ToArray());
UnityEngine.Object.Destroy(newTarget);
    }


    public virtual void ApplyBlendShapeData(GameObject applyObj)
    {
        if (CommonUtility.CommonUtility.IsNullOrEmpty(results))
        {
            CaculateBlendShapeData("Global_");
        }
        Matrix4x4 localToWorld = targetLocalToWorld;

        foreach (BlendShapeData data in results)
        {
            // Normals and tangents are read with the same count, so each shape's three arrays must
            // be equally long.
            int length = data.deltaVecs.Length;
            Vector3[] workingVec = data.deltaVecs;// Positionを格納している。
            Vector3[] workingNormals = data.deltaNormals;
            Vector3[] workingTans = data.deltaTans;
            List<Vector3> myDeltaV = new List<Vector3> { };
            List<Vector3> myDeltaN = new List<Vector3> { };
            List<Vector3> myDeltaT = new List<Vector3> { };
            for (int i = 0; i < length; i++)
            {

                // MultiplyVector skips translation, which fits deltas: an offset must follow the
                // object's rotation and scale but not its placement.
                myDeltaV.Add(localToWorld.MultiplyVector(workingVec[i]));
                myDeltaN.Add(localToWorld.MultiplyVector(workingNormals[i]));
                myDeltaT.Add(localToWorld.MultiplyVector(workingTans[i]));
            }
            Matrix4x4 WorldToLocal = applyObj.transform.worldToLocalMatrix;
            // AddBlendShapeFrame edits the shared mesh, so every renderer using it gets the shape,
            // and the delta arrays must match that mesh's vertex count.
            applyObj.GetComponent<SkinnedMeshRenderer>().sharedMesh.AddBlendShapeFrame(data.name, data.Weight, myDeltaV.Select(x => WorldToLocal.MultiplyVector(x)).ToArray(), myDeltaN.Select(x => WorldToLocal.MultiplyVector(x)).ToArray(), myDeltaT.Select(x => WorldToLocal.MultiplyVector(x)).ToArray());
        }
    }

    protected GameObject ChangeStaicMeshToSkinMesh(GameObject staticMeshObj)
    {
        // とりあえずターゲットのMeshを複製
        GameObject cook = new GameObject(staticMeshObj.name);
        SkinnedMeshRenderer SkinnedMeshRenderer = cook.AddComponent<SkinnedMeshRenderer>();
        Mesh staticMesh = staticMeshObj.GetComponentInChildren<MeshFilter>().sharedMesh;
        Mesh TargetMesh = GameObject.Instantiate(staticMesh);
        SkinnedMeshRenderer.sharedMaterials = staticMeshObj.GetComponentInChildren<MeshRenderer>().sharedMaterials;
        SkinnedMeshRenderer.sharedMesh = TargetMesh;
        // The object passed in is destroyed here, which is why the caller saves its matrix first.
        UnityEngine.Object.Destroy(staticMeshObj);
        return cook;
    }
}
