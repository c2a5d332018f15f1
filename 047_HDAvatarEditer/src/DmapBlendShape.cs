/*
 * Converts a 2048×2048 tangent-space offset texture into per-vertex offsets and stores them as
 * mesh blend shapes. ReadDataFromDMAP samples the texture at each vertex's uv2 coordinate and can
 * blend the result toward the vertex normal using a mask texture. WeldDmapVertexes then gives
 * every index in each listed group the group's average offset. createBlendShape adds the result as
 * a single frame at weight 100, named dmapId_bodyId. OnWeightChanged later finds a shape by that
 * same name to drive its weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class DmapBlendShape
{
    //dmap的宽高都是2048
    const int dMapSize = 2048;



    public DmapBlendShape()
	{
    }
    

	~DmapBlendShape()
	{
	}

    /// <summary>
    /// dmap,切线空间顶点偏移量图，已知模型的uv，可计算出dmap在模型表面对应的顶点偏移，
    /// 采用膨胀扩充查找，这里2048为dmap大小。
    /// </summary>
    public static void ReadDataFromDMAP(Color[] dmap, Mesh render, Texture2D maskMap, bool fattyDmap, out Vector3[] DMapData)
    {
        // uv2 and normals are indexed with ii up to this count, so uv2 must be empty or hold one
        // entry per vertex.
        int vertexCount = render.vertices.Length;

        Vector2[] UVs = render.uv2;

        //渲染mesh的法线方向
        Vector3[] normals = render.normals;

        DMapData = new Vector3[vertexCount];

        //没有DMap的mesh，不需要做偏移
        if (UVs.Length == 0 || render.name == "Muscle")
            return;
        //膨胀查找的偏移数组，一开始是0,向外递增
        int[] offsets = { 0, -1, 1, -2, 2, -3, 3, -4, 4, -5, 5 };

        //遍历所有的顶点
        for (int ii = 0; ii < vertexCount; ii++)
        {
            Vector2 uv = UVs[ii];
            //x需要翻转
            uv.x = 1 - uv.x;

            //uv映射到dmap上，拿到像素坐标x,y
            int u = Mathf.RoundToInt(dMapSize * (uv.x));
            // Example: uv2 (0.25, 0.5) becomes x 0.75 after the flip, giving pixel (1536, 1024).
            int v = Mathf.RoundToInt(dMapSize * (uv.y));
            UnityEngine.Color pixel = Color.white;
            bool Find = false;
           
            //膨胀扩充查找
            for (int jj = 0; jj < 4; jj++)
            {
                //假如已经找到了就跳出
                if (Find == true)
                    break;
                // Only the first four offsets {0,-1,1,-2} are tried on each axis, so the search
                // covers a 4×4 window. Rows are scanned outer and columns inner, and the first
                // pixel with nonzero alpha wins.
                for (int kk = 0; kk < 4; kk++)
                {
                    //横向纵向坐标
                    int xx = u + offsets[kk];
                    int yy = v + offsets[jj];
                    //normalx值限制在0,2048
                    xx = Mathf.Clamp(xx % dMapSize, 0, dMapSize);
                    //normaly值限制在0,2048
                    yy = Mathf.Clamp(yy % dMapSize, 0, dMapSize);
                    //顶点偏移值，某一像素对应的偏移值
                    pixel = dmap[yy * dMapSize + xx];
                    //值不为0就停止查找找到了相应的顶点偏移值
                    if (pixel.a != 0)
                    {
                        Find = true;
                        break;
                    }
                }
            }

            //切线空间顶点偏移值，没找到时为0
            Vector3 normalpixel = Vector3.zero;
            //找到了顶点
            if (Find == true)
            {
                //颜色值从[0,1]映射到[-1,1]
                normalpixel.x = pixel.r * 2 - 1;
                normalpixel.y = pixel.g * 2 - 1;
                normalpixel.z = pixel.b * 2 - 1;
                //用a通道缩放偏移量
                normalpixel *= pixel.a;
                pixel.a = 1.0F;
            }
                 DMapData[ii] = normalpixel;
            if (maskMap != null)
            {
                // The mask is sampled with the same flipped x, but at the mask texture's own size
                // rather than 2048.
                int pixelXMask = (int)Mathf.Round(uv.x * maskMap.width);
                int pixelYMask = (int)Mathf.Round(uv.y * maskMap.height);

                float mask = maskMap.GetPixel(pixelXMask, pixelYMask).r;
                float bodyNormalMask = maskMap.GetPixel(pixelXMask, pixelYMask).g;
                float fatty_BreastNormalMask = -maskMap.GetPixel(pixelXMask, pixelYMask).b;

                // fattyDmap selects the green channel; otherwise the negated blue channel scales
                // the normal.
                float normalMask = fatty_BreastNormalMask;
                if (fattyDmap)
                    normalMask = bodyNormalMask;

                // Mask 0 keeps the texture offset, and mask 1 replaces it with normal ×
                // normalMask. For example, mask 0.5 gives half the offset plus half the scaled
                // normal.
                float xp = normalpixel.x * (1 - mask) + normals[ii].x * mask * normalMask;
                float yp = normalpixel.y * (1 - mask) + normals[ii].y * mask * normalMask;
                float zp = normalpixel.z * (1 - mask) + normals[ii].z * mask * normalMask;

                DMapData[ii] = new Vector3(xp, yp, zp);
            }
        }
    }

    public static void AddDMapDataToOld(Color[] dmap, Mesh render, Texture2D maskMap, bool fattyDmap, Vector3[] oldVetexs, float weight, out Vector3[] DMapData)
    {
        ReadDataFromDMAP(dmap, render, maskMap, fattyDmap, out DMapData);
        for (int ii = 0; ii < DMapData.Length; ii++)
        {
            Vector3 vertexDis = DMapData[ii] * weight;
            // The offset is scaled by weight, added to the given vertices, and the sum replaces
            // the offset in DMapData.
            DMapData[ii] = oldVetexs[ii] + DMapData[ii] * weight;
        }
    }

    public static void WeldDmapVertexes(List<List<int>> sameVertexIndex, ref Vector3[] DMapData)
    {
        if (sameVertexIndex == null || sameVertexIndex.Count == 0)
            return;
        Vector3[] newDMapData = new Vector3[DMapData. Length];
        // This makes newDMapData the caller's own array, so the averaging is written in place. A
        // group that shares indices with an earlier group reads the values that group already
        // averaged.
        newDMapData = DMapData;
        foreach (List<int> item in sameVertexIndex)
        {
            Vector3 sum;
            sum = default(Vector3);
            foreach (int index in item)
            {
                sum += newDMapData[index];
            }
            // An empty group divides by zero, but the result is never written because that group
            // has no indices.
            sum /= (float)item. Count;
    foreach (int index in item)
            {
        newDMapData[index] = sum;
            }
        }
        DMapData = newDMapData;
    }

        public void OnWeightChanged(SkinnedMeshRenderer skin, float weight, bool isRealTime, string dmapId, string bodyId)
    {
        string blendName = dmapId + "_" + bodyId;
        // The name is built before this check, but nothing happens unless isRealTime is set.
        if (!isRealTime)
            return;
        if (skin.sharedMesh.blendShapeCount > 0)
        {
            int blendIndex = skin.sharedMesh.GetBlendShapeIndex(blendName);
            if (blendIndex >= 0 && blendIndex < skin.sharedMesh.blendShapeCount)
            {
                skin.SetBlendShapeWeight(blendIndex, weight);
            }
        }
    }

    public int createBlendShape(Mesh render, List<List<int>> sameVertexIndex, Color[] texDmap, Texture2D maskMap, int bodyId, string dmapId, bool fattyDmap)
    {
        var blendShapeIndex = -1; string blendName = dmapId + "_" + bodyId;
        // The shape is created only if the name is new; otherwise -1 is returned even though a
        // shape with that name exists.
        if (render.GetBlendShapeIndex(blendName) == -1)
        {
            ReadDataFromDMAP(texDmap, render, maskMap, fattyDmap, out Vector3[] DMapData);
            // Weld vertexes
            WeldDmapVertexes(sameVertexIndex, ref DMapData);
            // At frame weight 100, a blend weight of 100 applies the full offsets; normal and
            // tangent deltas are left null.
            render.AddBlendShapeFrame(blendName, 100f, DMapData, null, null);
            // A newly added shape is the last one, so its index is count − 1.
            blendShapeIndex = render.blendShapeCount - 1;
        }
        return blendShapeIndex;
    }


    public int createBlendShape(Mesh render, int bodyId, string dmapId, Vector3[] DMapData)
    {
        //创建dmap BlendShape
        var blendShapeIndex = -1; string blendName = dmapId + "_" + bodyId;
        // A null offset array also skips creation and returns -1.
        if (render.GetBlendShapeIndex(blendName) == -1 && DMapData != null)
        {
            render.AddBlendShapeFrame(blendName, 100f, DMapData, null, null);
            blendShapeIndex = render.blendShapeCount - 1;
        }
        return blendShapeIndex;
    }
}
