/*
 * Decides whether a GameObject's rendered meshes fall under a screen rectangle, or a small square
 * around a clicked point, and finds the hit world point nearest the camera. IsGameObjectSelected
 * widens a point into a square for IsGameObjectInBox, which gathers vertex, triangle, transform
 * and bounds lists with GetMesh. FilteringEffectMesh then drops meshes whose projected bounds miss
 * the box, and IsMeshInBox tests the remaining triangles using the ray test in Intersect. The four
 * lists are parallel, so index i in each describes one mesh and any removal must touch all four.
 * Transforms GetMesh borrows from RendererUtility's pool are handed back at the end of each query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BasicOperation
{
    /**
    *功能:选择Mesh功能类
    *1)检测选择、并获取选择点
    */
    public static class MeshSelection
    {
        //选中检测点半径
        private static int DETECTRADIUS = 3;

        //检测所选物体是否在选择框之类
        public static bool IsGameObjectInBox(GameObject target, Vector2 boxStart, Vector2 boxEnd, Camera cam, out Vector3 selectionWorldPoint, bool bPreciseIntersection = false)
        {
            // Callers get a zero point when nothing is hit or the target is null; fDist holds the
            // nearest hit distance found so far.
            selectionWorldPoint = Vector3.zero;
            float fDist = float.MaxValue;

            bool bInBox = false;

            if (target != null)
            {
                List<Vector3[]> verticeList;
                List<int[]> triangleList;
                List<Transform> meshParents;
                List<Bounds> boundsList;

                // When GetMesh reports failure, the object is counted as inside the box with no
                // geometric test, and the point stays zero.
                if (GetMesh(target, out verticeList, out triangleList, out meshParents, out boundsList))
                {
                    Vector2 newStart = Vector2.zero;
                    Vector2 newEnd = Vector2.zero;
                    // Orders the corners so newStart holds the smaller x and y and newEnd the
                    // larger; dragging from (50,80) to (10,20) gives newStart (10,20) and newEnd
                    // (50,80).
                    newStart.x = boxStart.x < boxEnd.x ? boxStart.x : boxEnd.x;
                    newStart.y = boxStart.y < boxEnd.y ? boxStart.y : boxEnd.y;
                    newEnd.x = boxStart.x > boxEnd.x ? boxStart.x : boxEnd.x;
                    newEnd.y = boxStart.y > boxEnd.y ? boxStart.y : boxEnd.y;
                    //剔除
                    FilteringEffectMesh(ref verticeList, ref triangleList, ref meshParents, ref boundsList, newStart, newEnd, cam);
                    if (meshParents != null)
                    {
                        // With bPreciseIntersection every remaining mesh is tested and the hit
                        // nearest the camera wins; without it the loop stops at the first mesh
                        // touching the box and keeps that mesh's point, whatever its distance.
                        for (int i = 0; i < meshParents.Count; i++)
                        {
                            Vector3 pos;
                            if (IsMeshInBox(verticeList[i], triangleList[i], meshParents[i], newStart, newEnd, cam, out pos, bPreciseIntersection))
                            {
                                bInBox = true;
                                float disf = Vector3.Distance(cam.transform.position, pos);
                                if (disf < fDist)
                                {
                                    fDist = disf;
                                    selectionWorldPoint = pos;
                                }
                                if (!bPreciseIntersection)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Returns the transforms GetMesh borrowed as parents for baked skinned meshes;
                    // this has to come after IsMeshInBox has used them, and it runs on both
                    // branches.
                    RendererUtility.ReturnAllTranToPool();

                }
                else
                {
                    bInBox = true;
                    RendererUtility.ReturnAllTranToPool();

                }
            }

            return bInBox;


        }

        //剔除不在盒子内的对象
        private static void FilteringEffectMesh(ref List<Vector3[]> vList, ref List<int[]> tList, ref List<Transform> pList, ref List<Bounds> bList, Vector2 min, Vector2 max, Camera cam)
        {
            // Each bounds is culled cheaply: its eight world corners are projected to the screen,
            // the 2D rectangle around them is built, and PolygonAlgrithom decides whether it meets
            // the selection box. Only meshes that pass go on to the per-triangle test.
            PolygonData psBox = new PolygonData();
            psBox.points.Add(min);
            psBox.points.Add(max);
            psBox.points.Add(new Vector2(min.x, max.y));
            psBox.points.Add(new Vector2(max.x, min.y));

            Vector3[] bPointArry = new Vector3[8];
            List<int> removeList = new List<int>();

            for (int j = 0; j < bList.Count; ++j)
            {
                Bounds bound = bList[j];
                Vector3 size = bound.size;
                Vector3 offset = size;
                // The eight corners are the center plus half the size with every combination of
                // signs; a box of size (2,4,6) centered at the origin yields (±1,±2,±3).
                bPointArry[0] = bound.center + offset * 0.5f;
                offset = new Vector3(-size.x, size.y, size.z);
                bPointArry[1] = bound.center + offset * 0.5f;
                offset = new Vector3(size.x, -size.y, size.z);
                bPointArry[2] = bound.center + offset * 0.5f;
                offset = new Vector3(size.x, size.y, -size.z);
                bPointArry[3] = bound.center + offset * 0.5f;
                offset = new Vector3(-size.x, -size.y, size.z);
                bPointArry[4] = bound.center + offset * 0.5f;
                offset = new Vector3(-size.x, size.y, -size.z);
                bPointArry[5] = bound.center + offset * 0.5f;
                offset = new Vector3(size.x, -size.y, -size.z);
                bPointArry[6] = bound.center + offset * 0.5f;
                offset = new Vector3(-size.x, -size.y, -size.z);
                bPointArry[7] = bound.center + offset * 0.5f;

                Vector2 mins = Vector2.zero;
                Vector2 maxs = Vector2.zero;
                Vector2[] points = new Vector2[8];
                for (int k = 0; k < bPointArry.Length; ++k)
                {
                    // The cast drops the screen depth, so only the x and y footprint is compared.
                    points[k] = (Vector2)cam.WorldToScreenPoint(bPointArry[k]);
                    if (k == 0)
                    {
                        mins = points[k];
                        maxs = points[k];
                    }
                    else
                    {
                        mins.x = Mathf.Min(mins.x, points[k].x);
                        mins.y = Mathf.Min(mins.y, points[k].y);
                        maxs.x = Mathf.Max(maxs.x, points[k].x);
                        maxs.y = Mathf.Max(maxs.y, points[k].y);
                    }
                }

                PolygonData map = new PolygonData();
                map.points.Add(mins);
                map.points.Add(new Vector2(mins.x, maxs.y));
                map.points.Add(maxs);
                map.points.Add(new Vector2(maxs.x, mins.y));

                if (!PolygonAlgrithom.IsInterSect(psBox, map))
                {
                    removeList.Add(j);
                }
            }

            // removeList is ascending, so walking it from the end removes higher indices first and
            // lower indices still point at the same entries; removing [1,3] drops 3, then 1. Each
            // index is removed from all four lists to keep them aligned.
            int max1 = removeList.Count - 1;

            for(int i=0;i<removeList.Count; ++i)
            {
                int id = removeList[max1- i];
                vList.RemoveAt(id);
                tList.RemoveAt(id);
                pList.RemoveAt(id);
                bList.RemoveAt(id);
            }


        }


        //点选特效
        public static bool IsGameObjectSelected(GameObject target, Vector2 screenPoint, Camera cam, out Vector3 selectionWorldPoint, bool bPreciseIntersect)
        {
            selectionWorldPoint = Vector3.zero;

            // With DETECTRADIUS 3, a click at (100,50) becomes the square (97,47) to (103,53), so
            // a mesh within about three pixels of the cursor is still picked.
            Vector2 boxStart = screenPoint - Vector2.one * DETECTRADIUS;
            Vector2 boxEnd = screenPoint + Vector2.one * DETECTRADIUS;

            return IsGameObjectInBox(target, boxStart, boxEnd, cam, out selectionWorldPoint, bPreciseIntersect);

        }

        //获取Mesh群组 SkinnMeshRenderer MeshRenderer
        private static bool GetMesh(GameObject target, out List<Vector3[]> verticeList, out List<int[]> triangleList, out List<Transform> meshParents, out List<Bounds> boundsList)
        {
            // The lists start empty so they exist even when nothing is found; an empty gather
            // still returns true, and IsGameObjectInBox then reports no hit.
            verticeList = new List<Vector3[]>();
            triangleList = new List<int[]>();
            meshParents = new List<Transform>();
            boundsList = new List<Bounds>();

            var handle = target.GetComponent<MouseEventHandler>();
            // A MouseEventHandler on the target that supplies mesh data takes precedence; child
            // renderers are scanned only if it is absent or returns false.
            if (handle != null && handle.GetMeshData(out verticeList, out triangleList, out meshParents, out boundsList))
            {
                Debug.Log("Get mesh data from " + handle);
            }
            else
            {
                // Only MeshFilters whose MeshRenderer on the same object is enabled are gathered,
                // and their world bounds come from that renderer.
                MeshFilter[] meshFilters = target.GetComponentsInChildren<MeshFilter>();
                if (meshFilters != null)
                {
                    for (int t = 0; t < meshFilters.Length; ++t)
                    {
                        MeshRenderer meshRenderer = meshFilters[t].transform.GetComponent<MeshRenderer>();
                        if (meshRenderer != null && meshRenderer.enabled)
                        {

                            // One unreadable mesh ends the gather with false, and anything already
                            // collected is dropped along with it.
                            if (!meshFilters[t].mesh.isReadable)
                                return false;
                            Vector3[] vecArr = meshFilters[t].mesh.vertices;

                            // Vertices and triangles are copied into new arrays held by the lists.
                            Vector3[] tempVArr = new Vector3[vecArr.Length];
                            vecArr.CopyTo(tempVArr, 0);
                            verticeList.Add(tempVArr);
                            int[] triArr = meshFilters[t].mesh.triangles;
                            int[] tempTArr = new int[triArr.Length];
                            triArr.CopyTo(tempTArr, 0);
                            triangleList.Add(tempTArr);
                            meshParents.Add(meshFilters[t].transform);
                            boundsList.Add(meshRenderer.bounds);
                        }
                    }
                }

                SkinnedMeshRenderer[] skinnedMeshRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();
                if (skinnedMeshRenderers != null)
                {
                    for (int t = 0; t < skinnedMeshRenderers.Length; ++t)
                    {
                        if (skinnedMeshRenderers[t].enabled)
                        {
                            // The ModelBoundsRange lookup is on the target itself, not on the
                            // child renderer. Without it, the shared mesh and the renderer's
                            // transform and bounds are used; with it, the current pose is baked
                            // and its bounds come from the component.
                            ModelBoundsRange mbr = target.GetComponent<ModelBoundsRange>();

                            Mesh mesh;
                            Bounds bounds;
                            Transform parent;
                            if (mbr == null)
                            {
                                mesh = skinnedMeshRenderers[t].sharedMesh;
                                bounds = skinnedMeshRenderers[t].bounds;
                                parent = skinnedMeshRenderers[t].transform;
                            }
                            else
                            {
                                mesh = RendererUtility.BakeMesh;
                                // Every skinned renderer bakes into the same BakeMesh, so its
                                // vertices and triangles are read out below before the next
                                // renderer bakes over it.
                                skinnedMeshRenderers[t].BakeMesh(mesh);
                                bounds = mbr.WordBounds;
                                parent = skinnedMeshRenderers[t].transform;
                                //从寄存器里取出一个Tran
                                Transform tran = RendererUtility.GetTranFromPool();
                                tran.position = parent.position;
                                tran.rotation = parent.rotation;
                                tran.localScale = Vector3.one;

                                parent = tran;
                            }

                            Vector3[] vecArr = mesh.vertices;

                            Vector3[] tempVArr = new Vector3[vecArr.Length];
                            vecArr.CopyTo(tempVArr, 0);
                            verticeList.Add(tempVArr);
                            int[] triArr = mesh.triangles;
                            int[] tempTArr = new int[triArr.Length];
                            triArr.CopyTo(tempTArr, 0);
                            triangleList.Add(mesh.triangles);
                            meshParents.Add(parent);
                            boundsList.Add(bounds);
                        }
                    }
                }
            }

            return true;
        }


        //检查检测点所拾取的包围盒子
        private static bool IsMeshSelected(Mesh mesh, Vector2 screenPoint, Transform meshParent, Camera cam)
        {
            // Casts one ray through screenPoint and returns true at the first triangle in any
            // submesh that, moved to world space by meshParent, is hit front-on in front of the
            // ray origin.
            Vector3[] verticesArr = new Vector3[mesh.vertices.Length];
            mesh.vertices.CopyTo(verticesArr, 0);

            Ray ray = cam.ScreenPointToRay(screenPoint);


            for (int j = 0; j < mesh.subMeshCount; ++j)
            {

                int[] trianglesArr = mesh.GetTriangles(j);

                for (int i = 0; i < trianglesArr.Length; i += 3)
                {
                    Vector3 a = verticesArr[trianglesArr[i + 0]];
                    Vector3 b = verticesArr[trianglesArr[i + 1]];
                    Vector3 c = verticesArr[trianglesArr[i + 2]];
                    a = meshParent.TransformPoint(a);
                    b = meshParent.TransformPoint(b);
                    c = meshParent.TransformPoint(c);

                    float esDistance = Intersect(a, b, c, ray.origin, ray.direction.normalized);

                    if (esDistance >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Möller–Trumbore ray–triangle test: it solves O + tD = V1 + u·e1 + v·e2 and returns t,
        /// the distance along D (a world distance when D is normalized), or -1 on a miss. With
        /// backfaceCulling, a determinant below Mathf.Epsilon rejects triangles seen from behind or
        /// edge-on. t is not range-checked, so a triangle behind O yields a negative value, which
        /// callers treat as a miss by testing for &gt;= 0.
        /// </summary>
        public static float Intersect(Vector3 V1, Vector3 V2, Vector3 V3, Vector3 O, Vector3 D, bool backfaceCulling = true)
        {
            Vector3 e1 = V2 - V1; Vector3 e2 = V3 - V1;
            //开始计算三角形的法线向量  
            Vector3 P = Vector3.Cross(D, e2);
            //判断射线是否与三角面平行  
            if (backfaceCulling)
            {
                if (Vector3.Dot(e1, P) < Mathf.Epsilon) return -1;
                if (Mathf.Abs(Vector3.Dot(e1, P)) < Mathf.Epsilon) return -1;
            }

            float inv_det = 1.0f / Vector3.Dot(e1, P);
            //开始求解P、Q、T三个方向上的向量  
            Vector3 T = O - V1;
            //求U方向的变量  
            float u = Vector3.Dot(T, P) * inv_det;
            // u and v are barycentric weights, and the hit is inside only when u ≥ 0, v ≥ 0 and u
            // + v ≤ 1; u = 0.6 with v = 0.5 sums to 1.1 and is rejected.
            if ((u < 0) || (u > 1)) return -1;
            Vector3 Q = Vector3.Cross(T, e1);
            //求V方向的变量  
            float v = Vector3.Dot(D, Q) * inv_det;
            if ((v < 0) || (u + v > 1)) return -1;
            //t为P、Q、T方向的变量  
            float t = Vector3.Dot(e2, Q) * inv_det;
            return t;
        }

        /// <summary>
        /// Each triangle is moved to world space by parent and projected to the screen; back-facing
        /// ones are skipped, and the rest are tested as 2D triangles against the box polygon. Any
        /// overlap marks the mesh selected. The world point comes from sample rays through the four
        /// box corners and then the center. The first ray that hits the triangle is intersected
        /// with the triangle's plane, and the nearest such point over all overlapping triangles is
        /// kept.
        /// </summary>
        private static bool IsMeshInBox(Vector3[] vertices, int[] triangles, Transform parent, Vector2 boxMin, Vector2 boxMax, Camera cam, out Vector3 selectionWorldPoint, bool bPreciseInterSection)
        {
            PolygonData psBox = new PolygonData();
            psBox.points.Add(boxMin);
            psBox.points.Add(new Vector2(boxMax.x, boxMin.y));
            psBox.points.Add(boxMax);
            psBox.points.Add(new Vector2(boxMin.x, boxMax.y));
            bool bSelect = false;
            selectionWorldPoint = Vector3.zero;
            float ffDistance = float.MaxValue;
            PolygonData pMesh = new PolygonData();
            //检查Mesh是否在包围盒子内
            for (int i = 0; i < triangles.Length;)
            {
                Vector3 a = vertices[triangles[i + 0]];
                Vector3 b = vertices[triangles[i + 1]];
                Vector3 c = vertices[triangles[i + 2]];
                a = parent.TransformPoint(a);
                b = parent.TransformPoint(b);
                c = parent.TransformPoint(c);

                // World positions are saved because a, b and c are overwritten with screen
                // positions, and the 3D ray tests below need the world ones.
                Vector3 oa = a;
                Vector3 ob = b;
                Vector3 oc = c;

                a = cam.WorldToScreenPoint(a);
                b = cam.WorldToScreenPoint(b);
                c = cam.WorldToScreenPoint(c);

                if (IsBackFromCam(a, b, c))
                {
                    i += 3;
                    continue;
                }

                // pMesh is reused for every triangle, so it is cleared before the three new screen
                // points go in.
                pMesh.points.Clear();
                pMesh.points.Add((Vector2)a);
                pMesh.points.Add((Vector2)b);
                pMesh.points.Add((Vector2)c);

                if (PolygonAlgrithom.IsInterSect(psBox, pMesh))
                {
                    bSelect = true;

                    //遍历顶点方向，查找距离摄像机最近的点
                    for (int iPsCounter = 0; iPsCounter < psBox.points.Count + 1; ++iPsCounter)
                    {

                        Vector2 tui;
                        // The extra pass after the four corners samples the box center.
                        if (iPsCounter == psBox.points.Count)
                        {
                            tui = (boxMin + boxMax) * 0.5f;
                        }
                        else
                        {
                            tui = psBox.points[iPsCounter];
                        }
                        Ray ray = cam.ScreenPointToRay(tui);

                        // If no sample ray hits this triangle, the mesh still counts as selected
                        // but the point is left unchanged, so a selected mesh can report a zero
                        // point.
                        if (Intersect(oa, ob, oc, ray.origin, ray.direction.normalized) >= 0)
                        {
                            Plane pslanne = new Plane(oa, ob, oc);
                            float isDistance = 0;
                            if (pslanne.Raycast(ray, out isDistance))
                            {
                                var nowPoint = ray.GetPoint(isDistance);
                                float nowf = Vector3.Distance(cam.transform.position, nowPoint);
                                if (nowf < ffDistance)
                                {
                                    ffDistance = nowf;
                                    selectionWorldPoint = nowPoint;
                                }
                            }
                            break;
                        }
                    }


                    // Outside precise mode the first overlapping triangle ends the search, with
                    // whatever point its sample rays gave.
                    if (!bPreciseInterSection)
                    {
                        return true;
                    }
                }
                i += 3;
            }
            return bSelect;
        }

        /// <summary>
        /// Works on screen positions, where y grows upward. A positive z in the cross product means
        /// the projected vertices run counterclockwise, and Unity treats clockwise winding as the
        /// front face, so such a triangle faces away from the camera.
        /// </summary>
        private static bool IsBackFromCam(Vector3 V1, Vector3 V2, Vector3 V3)
        {
            var e1 = V2 - V1;
            var e2 = V3 - V2;

            if (Vector3.Cross(e1, e2).z > 0)
            {
                return true;
            }
            return false;
        }


    }
}
