/*
 * Builds blend shapes for a shoe from the Global_ shapes on the Xuan object and adds them to a
 * target mesh. GenerateBlendShape combines the current shoe into one skinned mesh and asks
 * VirtualBone for the deformation data. GenerateFootBlendshape moves each shape's deltas to world
 * space, ties decoration vertex blocks to their nearest base vertex, appends an x-mirrored copy
 * and adds the frame in the target's local space. ApplyBlendShapeData then zeroes every shape
 * weight.
 */
using UnityEngine;
using System.Collections.Generic;
using VirtualBoneSystem;
using System.Linq;
using CommonUtility;
using DecoratorCore;
using System;
using ShoeCore;
using BlendShapeData = VirtualBoneSystem.BlendShapeData;

public class ShoeBSGenerator : BlendShapeGenerator {

	/// <summary>
	/// Base vertex positions searched by the KD tree to find the vertex each decoration sits
	/// nearest.
	/// </summary>
	protected readonly Vector3[] CacheVers;

    public ShoeBSGenerator(GameObject target, GameObject XuanObject, Vector3[] CacheVers):
        base(target, XuanObject){
		this.CacheVers = CacheVers;
	}

    //计算BlendShape国际码规则 第一步：求组装后的服饰模型，形变数据集类
    public override void CaculateBlendShapeData(string Keyword = "Global_")
    {
        results = GenerateBlendShape();
    }

    //计算BlendShape国际码规则 第二步：把计算好的形变数据集手动添加到显示层
    public override void ApplyBlendShapeData(GameObject shoeObj)
    {
        // results is only filled here; GenerateFootBlendshape calls GenerateBlendShape again for
        // its own data.
        if (CommonUtility.CommonUtility.IsNullOrEmpty(results))
        {
            CaculateBlendShapeData();
        }
        GenerateFootBlendshape(target, CacheVers, shoeObj);
        SkinnedMeshRenderer skinnedMeshRenderer = shoeObj.GetComponent<SkinnedMeshRenderer>();
        int shapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;
        skinnedMeshRenderer.sharedMesh = skinnedMeshRenderer.sharedMesh;
        for (int i = 0; i < shapeCount; i++)
        {
            // Every shape, old or new, starts at weight 0, so the shoe shows undeformed until
            // weights are set.
            skinnedMeshRenderer.SetBlendShapeWeight(i, 0f);
        }
    }

    // 网格坐标右乘 转置的 全球到本地 得到本地坐标系下的 网格坐标
    private void GenerateFootBlendshape(GameObject combine, Vector3[] RightVers, GameObject footObj)
    {
        var footBlendshape = GenerateBlendShape();
        if (footBlendshape == null)
        {
            return;
        }
        Matrix4x4 foot2World = combine.transform.localToWorldMatrix; //局部坐标矩阵
        var Decos = ShoeMaster.singleton.GetCurrentShoe().GetPartsDeco();
        var matchIndex = new List<int>();
        List<int> closetPIndex = null;
        // When Decos is null, closetPIndex stays null, but matchIndex stays empty, so the merge
        // step below is skipped.
        if (Decos != null && Decos.Count >= 0)
        {
            KDTree originPoints = new KDTree(RightVers, 16);
            matchIndex = GetTheShoeDecoIndexRange(originPoints, out closetPIndex);
        }

        foreach (var shapeData in footBlendshape)
        {
            Matrix4x4 World2Local = footObj.transform.worldToLocalMatrix;
            int length = shapeData.deltaVecs.Length;
			var deltaVers = shapeData.deltaVecs;
			var deltaNormals = shapeData.deltaNormals;
			var deltaTans = shapeData.deltaTans;

			var footBS_origin_v3 = new List<Vector3> ();
			var footBS_origin_normal = new List<Vector3> ();
			var footBS_origin_tan = new List<Vector3> ();

			for (int i = 0; i < length; i++) {
				// MultiplyVector applies rotation and scale but no translation, which suits
				// offsets rather than positions.
				footBS_origin_v3.Add (foot2World.MultiplyVector(deltaVers [i]));
				footBS_origin_normal.Add (foot2World.MultiplyVector(deltaNormals[i]));
				footBS_origin_tan.Add (foot2World.MultiplyVector(deltaTans[i]));
			}

            //将多余的顶点合并到最近的顶点
            int minLength = 0;
            if (matchIndex != null && !matchIndex.IsNullOrEmpty())
            {
                // Decoration vertices are taken to sit as consecutive blocks at the end of the
                // mesh, in matchIndex order, so blocks are walked from the last. Example: with
                // length 100, matchIndex [10, 5] and closetPIndex [3, 7], indices 95 to 99 copy
                // the deltas of vertex 7, then 85 to 94 copy those of vertex 3, so each decoration
                // moves rigidly with its nearest base vertex.
                for (int i = matchIndex.Count - 1; i >= 0; i--)
                {
                    for (int j = length - minLength - matchIndex[i]; j < length - minLength; j++)
                    {
                        footBS_origin_v3[j] = footBS_origin_v3[closetPIndex[i]];
                        footBS_origin_normal[j] = footBS_origin_normal[closetPIndex[i]];
                        footBS_origin_tan[j] = footBS_origin_tan[closetPIndex[i]];
                    }
                    minLength += matchIndex[i];
                }
            }
            
            // Appends an x-negated copy of every delta, doubling the arrays to 2 × length, so the
            // target mesh must have exactly that many vertices for AddBlendShapeFrame to accept
            // them.
            for (int i = 0; i < length; i++)
            {
                footBS_origin_v3.Add(new Vector3(-footBS_origin_v3[i].x, footBS_origin_v3[i].y, footBS_origin_v3[i].z));
                footBS_origin_normal.Add(new Vector3(-footBS_origin_normal[i].x, footBS_origin_normal[i].y, footBS_origin_normal[i].z));
                footBS_origin_tan.Add(new Vector3(-footBS_origin_tan[i].x, footBS_origin_tan[i].y, footBS_origin_tan[i].z));
            }

            // Deltas go from world space back into footObj's local space, since blend shape deltas
            // are stored in mesh space.
            footObj.GetComponent<SkinnedMeshRenderer>().sharedMesh.
				AddBlendShapeFrame(shapeData.name, shapeData.Weight, 
					footBS_origin_v3.Select(x=>World2Local.MultiplyVector(x)).ToArray(),
					footBS_origin_normal.Select(x=>World2Local.MultiplyVector(x)).ToArray(),  
					footBS_origin_tan.Select(x=>World2Local.MultiplyVector(x)).ToArray());
        
        }
	}

    private List<int> GetTheShoeDecoIndexRange(KDTree points, out List<int> closetPIndex)
    {
        var result = new List<int>();
        closetPIndex = new List<int>();

        var Decos = ShoeMaster.singleton.GetCurrentShoe().GetPartsDeco();
        foreach (var deco in Decos)
        {
            if (deco.obj == null || deco.skinMeshRender.sharedMesh.vertexCount == 0)
            {
                continue;
            }
            var Idxs = new List<int>();
            KDQuery query = new KDQuery(2048);
            // Idxs[0] is the base vertex nearest the decoration's position, and its deltas are
            // reused for all of that decoration's vertices.
            query.ClosestPoint(points, deco.obj.position, Idxs);
            closetPIndex.Add(Idxs[0]);
        }

        // Decorations with a null obj or no vertices are filtered here as in the loop above,
        // so the two lists stay paired.
        Decos.Where(x => x.obj != null).ToList().ForEach(x =>
        {
            if (x.skinMeshRender.sharedMesh.vertexCount != 0)
            {
                // Each entry is the decoration's vertex count, which is the block length used by
                // the merge loop.
                result.Add(x.skinMeshRender.sharedMesh.vertexCount);
            }
        });
        
        return result;
    }

    
    private List<BlendShapeData> GenerateBlendShape()
	{
        // Step 1：先将所有的鞋部件链接起来形成一个新的静态Mesh
        GameObject workingCombine = ShoeMaster.singleton.GetCurrentShoe().CombindWholeShoe();
        // Step 2：将新的静态Mesh转成蒙皮网格
        GameObject newComBind = ChangeStaicMeshToSkinMesh(workingCombine);
        // Step 3：找到XuanObject上的所有名字以Global前缀的blendshape名字传给VirtualBone
        // 获取鞋的XuanObject
        List<string> Globals = new List<string>();
        
		GameObject XuanObject = XuanManager.singleton.GetComponentInChildren<SkinnedMeshRenderer>(true).gameObject;
        SkinnedMeshRenderer XuanRen = ShoeMaster.singleton.GetCurrentShoe().GetComponentInChildren<SkinnedMeshRenderer>();
		SkinnedMeshRenderer tempRen = XuanObject.GetComponent<SkinnedMeshRenderer>();

        // Keeps a copy of the renderer's mesh, because sharedMesh is swapped for GetCurrentMesh's
        // result while shape names are read and must be restored on both return paths.
        Mesh Temp = UnityEngine.Object.Instantiate(tempRen.sharedMesh) as Mesh;
        tempRen.sharedMesh = CommonUtility.CommonUtility.GetCurrentMesh(tempRen);
        int shapeCount = tempRen.sharedMesh.blendShapeCount;
        for (int i = 0; i < shapeCount; i++)
        {
            string shapeName = tempRen.sharedMesh.GetBlendShapeName(i);
            // Only shapes with the Global_ prefix are passed on; the Keyword argument of
            // CaculateBlendShapeData does not reach here.
            if (shapeName.StartsWith("Global_"))
            {
                Globals.Add(shapeName);
            }
        }
        
        if (Globals.IsNullOrEmpty())
        {
            // Restore the renderer's mesh and destroy newComBind before the early return.
            tempRen.sharedMesh = Temp;
            GameObject.Destroy(newComBind);
            return null;
        }

        var PartsGo = ShoeMaster.singleton.GetCurrentShoe().GetPartsGo();

		List<BlendShapeData> results = null;
        // VirtualBone builds the deltas for the combined shoe from the named shapes on XuanObject,
        // and the temporary skinned object is destroyed right after.
        results = VirtualBone.AutoGenerateBlendShape(newComBind, XuanObject, Globals.ToArray());
   
        tempRen.sharedMesh = Temp;
        GameObject.Destroy(newComBind);
		return results;
	}  
}
