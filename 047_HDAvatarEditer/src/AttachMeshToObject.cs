/*
 * Deforms an object's mesh so it settles onto colliders on the "Cloth" physics layer. Init reads
 * the vertices into world space, lays a square grid of control points across them, and finds the
 * grid points nearest the surface along the parent's reversed forward axis. It then binds each
 * vertex to grid points through a compute shader and shifts the grid toward the surface. After
 * StartAttach, FixedUpdate calls AttachIteratively each physics step; that method walks outward in
 * rings from the attached points, steps each point unless a distance or raycast check stops it,
 * and rebuilds the mesh from its rest pose. FinishHandle then snaps vertices along their normals,
 * clears the state and calls the callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace HDAvatarEditer
{
    public class AttachMeshToObject : MonoBehaviour
    {
        /// <summary>
        /// The object whose mesh is deformed. Init overwrites it, and the object's parent supplies
        /// the origin and direction of the first surface search.
        /// </summary>
        public GameObject objectToAttach = null;
        /// <summary>
        /// Length of one grid-point step, and, doubled, the reach of the final normal snap. A
        /// successful Init replaces this start value with one derived from the grid's edge lengths
        /// and deformationFactor.
        /// </summary>
        private float moveDistance = 0.005f;
        /// <summary>
        /// Largest allowed stretch of a grid spacing, as a ratio of its rest length, so 1.2 allows
        /// 20 %. Init also derives moveDistance from deformationFactor - 1, so a value of 1 gives a
        /// zero step and a value below 1 gives a negative one.
        /// </summary>
        public float deformationFactor = 1.2f;
        /// <summary>
        /// Public output of offsets from the rest pose, and its length changes. It holds one entry
        /// per grid point while AttachMeshToPoints feeds the shader, and one entry per vertex after
        /// each step, after FinishHandle, and when AttachIteratively is called without a run.
        /// </summary>
        public Vector3[] movements;// 移动数组
        /// <summary>
        /// Gate for FixedUpdate. StartAttach sets it and FinishHandle clears it.
        /// </summary>
        public bool auto = false;// 自动吸附
        /// <summary>
        /// AttachIteratively ends the run once its step count exceeds this value, so 700 allows up
        /// to 701 steps.
        /// </summary>
        public int maxIterator = 700;// 最大迭代次数
        /// <summary>
        /// When set, DistanceConstraint also checks the four diagonal neighbours and
        /// QueuePointsAroundCenter also spreads diagonally. FindAroundPoints and the tie test in
        /// FindMinMovement always use all eight neighbours.
        /// </summary>
        public bool eightDirectDetect = false;// 八方向检测
        /// <summary>
        /// When set, FinishHandle runs at the end of the next AttachIteratively step, whatever the
        /// progress.
        /// </summary>
        public bool finishManually = false;// 是否手动控制结束
        /// <summary>
        /// When set, Init turns the parent's forward axis to the surface normal it hit, rebuilds
        /// the vertices and the grid from the new pose, and searches again.
        /// </summary>
        public bool adjustPosAlongNormal = false;// 是否沿着法线方向调整对齐位置
        /// <summary>
        /// Side length of the control grid. The grid holds rowAndColumn squared points, indexed row
        /// * rowAndColumn + column. Init divides by rowAndColumn - 1, so the value needs to be at
        /// least 2.
        /// </summary>
        public int rowAndColumn = 11;// 影响衣服形变程度
        private Mesh meshToAttach = null;// 模型mesh
        /// <summary>
        /// Grid indices that FindMinMovement picks as closest to the surface. Init marks them
        /// attached, and BeginAttachIteratively leaves their step vector at zero.
        /// </summary>
        private List<int> centerPoint = null;// 初始吸附点
        public bool initialized = false;// 是否初始化
        /// <summary>
        /// Grid indices already resting on the surface. AttachIteratively grows outward from them
        /// and stops once the count equals the grid size, which relies on each index being added
        /// only once.
        /// </summary>
        private List<int> finishAttachedPoints = null;// 完成吸附的点
        /// <summary>
        /// Rebuilt by QueuePointsAroundCenter, listing the attached points first and then their
        /// surroundings ring by ring.
        /// </summary>
        private List<int> seqPointsAroundCenter = null;// 从内向外按次序排列的吸附点
        public bool finish = false;// 是否完成
        /// <summary>
        /// Counts the AttachIteratively steps since Init; the count is compared with maxIterator.
        /// </summary>
        private int iteratorTime = 0;// 当前迭代次数
        /// <summary>
        /// Invoked at the end of FinishHandle. FinishHandle does not clear it, so a later
        /// StartAttach without an argument reuses it.
        /// </summary>
        private AttachMeshToObject.FinishAttach finishCallBackFunc = null;// 完成回调调用

        /// <summary>
        /// Draws each grid point as a small cross (blue once attached, yellow otherwise) and each
        /// step vector as a red ray; the lines last 30 seconds.
        /// </summary>
        public bool drawLine = false;

        /// <summary>
        /// Signature of the completion callback that StartAttach accepts.
        /// </summary>
        public delegate void FinishAttach();
        // 吸附点成员
        public class CAttachPoint
        {
            /// <summary>
            /// Position set when Init lays out the grid. DistanceConstraint measures rest lengths
            /// from it, and AttachMeshToPoints measures offsets from it.
            /// </summary>
            public Vector3 m_orgPos = Vector3.zero;// 初始位置
            /// <summary>
            /// Current position. Init shifts it toward the surface, and AttachIteratively then
            /// moves it step by step.
            /// </summary>
            public Vector3 m_position = Vector3.zero;// 当前位置
            /// <summary>
            /// Step vector, not normalised. Each move adds moveDistance times this vector, and
            /// DistanceConstraint adds its correction to it, so its length scales the step.
            /// </summary>
            public Vector3 m_direc = Vector3.zero;// 方向
            /// <summary>
            /// Added to the ray origin in CollisionContraint and reset to zero after every move.
            /// </summary>
            public Vector3 m_collisionOffset = Vector3.zero;// 碰撞点偏移值
            /// <summary>
            /// Set by Init for the closest points and by DetectPointFinish. It is read only to
            /// choose the debug colour.
            /// </summary>
            public bool isAttached = false;// 是否完成吸附
            public int adjustTime = 0;// 已经调整位置次数
        }
        /// <summary>
        /// Control grid of rowAndColumn squared points. Rows run along one UV-derived edge of the
        /// mesh and columns along the other.
        /// </summary>
        private CAttachPoint[] attachPoints;// 吸附点集合

        /// <summary>
        /// Working world-space vertices. AttachMeshToPoints resets them to orgverticesWorld before
        /// each deformation, so every step starts from the rest pose rather than from the previous
        /// result.
        /// </summary>
        private Vector3[] verticesWorld = null; // 模型世界顶点集合
        /// <summary>
        /// World-space vertices as Init read them. This is the rest pose that the deformation and
        /// the movements output are measured from.
        /// </summary>
        private Vector3[] orgverticesWorld = null;// 模型世界顶点集合
        // 顶点权重
        [System.Serializable]
        public struct VerticesWeight
        {
            /// <summary>
            /// Five grid-point indices, then five weights, for each vertex, produced by the
            /// BindVertex kernel. The ten 4-byte fields make up the 40-byte stride of the Weights
            /// buffer. The buffer is copied raw, so the field order decides what the kernel reads.
            /// </summary>
            public int Index0;
            public int Index1;
            public int Index2;
            public int Index3;
            public int Index4;
            public float Weight0;
            public float Weight1;
            public float Weight2;
            public float Weight3;
            public float Weight4;
        }
        /// <summary>
        /// One entry per mesh vertex. BindMeshToSimpleVerts fills it, every AttachMeshToPoints call
        /// reads it, and FinishHandle drops it.
        /// </summary>
        private VerticesWeight[] Weights = null;// 权重关系
        private void Start()
        {
        }

        private void Update()
        {
        }
        // 递归收集子物体的mesh及其变换
        private void FindChildWithMesh(Transform root,ref List<KeyValuePair<Mesh, Matrix4x4>> meshAndTransform)
        {
            // Adds each MeshFilter on root, paired with root's local-to-world matrix, and then
            // recurses depth-first into every child, appending to the caller's list.
            MeshFilter[] meshFilters = root.GetComponents<MeshFilter>();
            if (meshFilters.Length != 0)
            {
                foreach(MeshFilter meshf in meshFilters)
                {
                    meshAndTransform.Add(new KeyValuePair<Mesh, Matrix4x4>(meshf.mesh, root.localToWorldMatrix));
                }
            }
            for(int i=0;i<root.childCount;i++)
            {
                FindChildWithMesh(root.GetChild(i),ref meshAndTransform);
            }
        }

        private void FixedUpdate()
        {
            // Runs one attachment step per physics step while a started and initialized run is
            // unfinished.
            if (auto && initialized && !finish)
            {
                AttachIteratively();
            }
        }
        // 最终吸附处理
        private void FinishHandle()
        {
            // Uses the mesh chosen in Init, which may come from a MeshFilter or a
            // SkinnedMeshRenderer.
            Mesh face = meshToAttach;

            Vector3[] vertices = new Vector3[face.vertexCount];
            Matrix4x4 topW = objectToAttach.transform.worldToLocalMatrix;
            // The transpose of the world-to-local matrix is the inverse-transpose of
            // local-to-world, which is the matrix that carries local normals into world space
            // correctly under non-uniform scale.
            Matrix4x4 normalToWorld = topW.transpose;
            // The normals read here were recomputed by the AttachMeshToPoints call that
            // AttachIteratively makes just before FinishHandle, so they match the deformed shape.
            for(int i=0;i<face.vertexCount;i++)
            {
                RaycastHit hitInfo;
                // A last snap: each vertex is cast against its own normal, turned into world space
                // as the vertices are, for twice the step. A hit places it on the cloth surface;
                // otherwise it moves the full distance anyway.
                Vector3 normal = normalToWorld.MultiplyVector(face.normals[i]).normalized;
                // The ray starts at the deformed world vertex and reaches only 2 × moveDistance
                // inward, so only vertices already close to a Cloth collider land exactly on it.
                if (Physics.Raycast(verticesWorld[i], -normal, out hitInfo, moveDistance * 2, 1 << LayerMask.NameToLayer("Cloth")))
                {
                    verticesWorld[i] = hitInfo.point;
                }
                else
                {
                    verticesWorld[i] += -normal * moveDistance * 2;
                }
            }
            // movements becomes per-vertex offsets from the rest pose, including the final snap.
            movements = new Vector3[verticesWorld.Length];
            for (int i = 0; i < face.vertexCount; i++)
            {
                movements[i] = verticesWorld[i] - orgverticesWorld[i];
                vertices[i] = topW.MultiplyPoint(verticesWorld[i]);
            }
            
            // Writes into the same Mesh instance that was deformed throughout the run, now with
            // local coordinates.
            face.vertices = vertices;
            // 处理法线
            NormalSolver.RecalculateNormals(face, 60.0f);
            // 设置边界
            face.RecalculateBounds();
            // Setting finish stops FixedUpdate and AttachIteratively. The working arrays and lists
            // are dropped next, so Init must run again before another StartAttach.
            finish = true;

            auto = false;
            attachPoints = null;
            verticesWorld = null;
            orgverticesWorld = null;
            Weights = null;
            centerPoint.Clear();
            centerPoint = null;
            initialized = false;
            finishAttachedPoints.Clear();
            finishAttachedPoints = null;
            seqPointsAroundCenter.Clear();
            seqPointsAroundCenter = null;
            // The callback runs after the state is cleared, so it sees finish as true and
            // initialized as false.
            if (finishCallBackFunc != null)
                finishCallBackFunc();
        }
        // 找到移动距离最小的吸附点
        private bool FindMinMovement(out RaycastHit hitInfo, out Vector3 minMovement,Vector3 d/*方向*/)
        {
            // Casts a ray from every grid point along -d, up to 100 units against the Cloth layer,
            // and keeps the points with the shortest hit distance in centerPoint. minMovement
            // becomes the vector from the winning point to its hit, and hitInfo ends up describing
            // that hit.
            Vector3 direc = d;
            minMovement = Vector3.zero;
            hitInfo = new RaycastHit();

            bool found = false;
            int firIndex = -1;
            // 循环匹配最小移动量的吸附点(同时存在多个点的情况)
            for (int i = 0; i < attachPoints.Length; i++)
            {
                // The first point whose ray hits seeds the minimum. centerPoint is not cleared
                // here, so a second call adds to it unless the caller clears it first, as Init
                // does.
                if (Physics.Raycast(attachPoints[i].m_position, -direc, out hitInfo, 100, 1 << LayerMask.NameToLayer("Cloth")))
                {
                    firIndex = i;
                    minMovement = hitInfo.point - attachPoints[i].m_position;
                    found = true;
                    centerPoint.Add(i);
                    break;
                }
            }
            
            // No grid point's ray hit anything, so Init returns with initialized still false.
            if (!found)
            {
                Debug.Log("FindMinMovement fail");
                return false;
            }
            // 排除中心点右侧的点
            for (int i = firIndex + 1; i < attachPoints.Length; i++)
            {
                // Later points compete against the current minimum. Earlier points had no hit, so
                // starting after firIndex skips nothing.
                if (Physics.Raycast(attachPoints[i].m_position, -direc, out hitInfo, 100, 1 << LayerMask.NameToLayer("Cloth")))
                {
                    // 大致相等的情况
                    if (Mathf.Abs(Vector3.Distance(hitInfo.point, attachPoints[i].m_position) - minMovement.magnitude) < 0.001)
                    {
                        // A hit within 0.001 units of the minimum joins centerPoint only if it is
                        // one of the eight grid neighbours of a point already there. This keeps
                        // tied points in one connected patch, and non-adjacent ties are dropped.
                        bool notOnlyArround = false;
                        // 排除非周围八个点
                        foreach (int c in centerPoint)
                        {
                            // For a grid index c, rowLeft and rowRight are the first and last
                            // indices of its row, colTop is the same column in the top row, and
                            // colBottom is the same column in the bottom row. With rowAndColumn 11
                            // and c = 25 they are 22, 32, 3 and 113.
                            int rowLeft = (c / rowAndColumn) * rowAndColumn;
                            int rowRight = (c / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
                            int colTop = c - rowLeft;
                            int colBottom = attachPoints.Length - 1 - (rowRight - c);
                            // Each test pairs a neighbour offset with the edge checks that keep it
                            // inside the grid, so a point at the end of a row is never matched
                            // across the wrap to the next row.
                            if ((c != rowLeft && i == c - 1) || (c != rowRight && i == c + 1) || (c != colBottom && i == c + rowAndColumn) || (c != colTop && i == c - rowAndColumn) ||
                                (c != rowLeft && c != colBottom && i == c - 1 + rowAndColumn) || (c != rowRight && c != colBottom && i == c + 1 + rowAndColumn) ||
                                (c != rowLeft && c != colTop && i == c - 1 - rowAndColumn) || (c != rowRight && c != colTop && i == c + 1 - rowAndColumn))
                            {
                                notOnlyArround = true;
                                break;
                            }
                        }
                        if (notOnlyArround)
                            centerPoint.Add(i);
                    }
                    else if (Vector3.Distance(hitInfo.point, attachPoints[i].m_position) < minMovement.magnitude)
                    {
                        // A strictly shorter hit replaces the whole patch, discarding any ties
                        // recorded so far.
                        centerPoint.Clear();
                        centerPoint.Add(i);
                        minMovement = hitInfo.point - attachPoints[i].m_position;
                    }
                }
            }
            // Casts again from the first centre point, because the loop left hitInfo holding the
            // last ray tested, which may be a different point.
            Physics.Raycast(attachPoints[centerPoint[0]].m_position, -direc, out hitInfo, 100,1 << LayerMask.NameToLayer("Cloth"));
            return true;
        }
        // 绑定模型点和吸附点
        private void BindMeshToSimpleVerts()
        {
            // Computes on the GPU which grid points each vertex follows and how strongly. Both
            // point sets are world positions taken before Init shifts the grid, so the binding is
            // made in the rest pose.
            Mesh meshface = meshToAttach;
            Matrix4x4 matrixFace = objectToAttach.transform.localToWorldMatrix;
            // ModelVerticesToAttachPoints
            ComputeShader shader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/AttachMeshToObject");
            int maxVertexCount = Mathf.Max(meshface.vertexCount,attachPoints.Length);
            // Dispatches a groupNum × groupNum square of groups, so that 64 times the group count
            // covers the larger of the vertex and grid counts. For example, 5000 vertices give
            // 5000 / 64 + 1 = 79, then (int)√79 + 1 = 9, so 81 groups, and 81 × 64 = 5184.
            int groupNum = maxVertexCount / 64 + 1;
            groupNum = (int)Mathf.Sqrt(groupNum) + 1;
            // Strides are byte sizes: 12 for a Vector3 of floats, and 40 for the five ints and
            // five floats of VerticesWeight.
            ComputeBuffer verticesOfMesh = new ComputeBuffer(attachPoints.Length, 3 * 4);
            ComputeBuffer verticesOfCloth = new ComputeBuffer(meshface.vertexCount, 3 * 4);
            ComputeBuffer clothWeightInfo = new ComputeBuffer(meshface.vertexCount, (4 + 1) * 4 * 2);
            Vector3[] verticesSend = new Vector3[attachPoints.Length];
            for (int i = 0; i < attachPoints.Length; i++)
                verticesSend[i] = attachPoints[i].m_position;

            // set data to buffer
            verticesOfMesh.SetData(verticesSend);
            verticesOfCloth.SetData(verticesWorld);

            // 计算权重
            Weights = new VerticesWeight[meshface.vertexCount];
            VerticesWeight[] result = new VerticesWeight[meshface.vertexCount];

            int kernel = shader.FindKernel("BindVertex");
            shader.SetBuffer(kernel, "BackVertices", verticesOfMesh);
            shader.SetBuffer(kernel, "FrontVertices", verticesOfCloth);
            shader.SetBuffer(kernel, "Weights", clothWeightInfo);
            shader.SetInt("BackVertexCount", verticesSend.Length);
            shader.SetInt("FrontVertexCount", meshface.vertexCount);
            shader.SetInt("GroupWeight", groupNum);
            shader.SetInt("GroupHeight", groupNum);
            // GetData right after Dispatch waits for the GPU result, so the buffers can be
            // released afterwards.
            shader.Dispatch(kernel, groupNum, groupNum, 1);
            clothWeightInfo.GetData(result);
            result.CopyTo(Weights, 0);

            // The buffers are created anew on each call and released here.
            verticesOfMesh.Release();
            verticesOfCloth.Release();
            clothWeightInfo.Release();
            shader = null;
            Resources.UnloadAsset(shader);
        }
        // 填充中心点周围序列
        private void QueuePointsAroundCenter(List<int> selectedPoints)
        {
            // 填充顶点序列
            int maxCen = 0;
            // maxCen is the largest number of grid steps from any selected point to a grid edge,
            // counted in columns or rows. For index 25 on an 11-wide grid the offsets are 3, 7, 8
            // and 2, so maxCen is 8 and the ring loop below runs nine passes.
            foreach (int index in selectedPoints)
            {
                int rowLeft = (index / rowAndColumn) * rowAndColumn;
                int rowRight = (index / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
                int colTop = index - rowLeft;
                int colBottom = attachPoints.Length - 1 - (rowRight - index);
                maxCen = Mathf.Max(maxCen, Mathf.Max(index - rowLeft, Mathf.Max(rowRight - index, Mathf.Max((colBottom - index) / rowAndColumn, (index - colTop) / rowAndColumn))));
            }
            // att holds the current ring; it starts as the selected points themselves.
            int[] att = new int[selectedPoints.Count];
            selectedPoints.CopyTo(att);

            // The sequence is rebuilt from scratch, with the selected points first.
            seqPointsAroundCenter.Clear();
            foreach (int index in selectedPoints)
            {
                seqPointsAroundCenter.Add(index);
            }
            // Each pass appends the current ring and gathers the neighbours not yet in the
            // sequence as the next ring. temp can list an index twice, but the Contains check
            // keeps the sequence free of duplicates.
            for (int i = 0; i <= maxCen; i++)
            {
                List<int> temp = new List<int>();
                foreach (int index in att)
                {
                    if (!seqPointsAroundCenter.Contains(index))
                        seqPointsAroundCenter.Add(index);
                    int rowLeft = (index / rowAndColumn) * rowAndColumn;
                    int rowRight = (index / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
                    int colTop = index - rowLeft;
                    int colBottom = attachPoints.Length - 1 - (rowRight - index);
                    // Left, down, right and up are always tried; the diagonal directions are tried
                    // only with eightDirectDetect.
                    if (index != rowLeft && !seqPointsAroundCenter.Contains(index - 1))
                    {// 左侧未超出
                        temp.Add(index - 1);
                    }
                    if (eightDirectDetect)
                    {
                        if (index != rowLeft && index != colBottom && !seqPointsAroundCenter.Contains(index + rowAndColumn - 1))
                        {// 左侧未超出,下边未超出
                            temp.Add(index + rowAndColumn - 1);
                        }
                    }
                    if (index != colBottom && !seqPointsAroundCenter.Contains(index + rowAndColumn))
                    {// 下边未超出
                        temp.Add(index + rowAndColumn);
                    }
                    if (eightDirectDetect)
                    {
                        if (index != rowRight && index != colBottom && !seqPointsAroundCenter.Contains(index + rowAndColumn + 1))
                        {// 右侧未超出,下边未超出
                            temp.Add(index + rowAndColumn + 1);
                        }

                    }
                    if (index != rowRight && !seqPointsAroundCenter.Contains(index + 1))
                    {// 右侧未超出
                        temp.Add(index + 1);
                    }
                    if (eightDirectDetect)
                    {
                        if (index != rowRight && index != colTop && !seqPointsAroundCenter.Contains(index - rowAndColumn + 1))
                        {// 右侧未超出,上边未超出
                            temp.Add(index - rowAndColumn + 1);
                        }
                    }
                    if (index != colTop && !seqPointsAroundCenter.Contains(index - rowAndColumn))
                    {// 上边未超出
                        temp.Add(index - rowAndColumn);
                    }
                    if (eightDirectDetect)
                    {
                        if (index != rowLeft && index != colTop && !seqPointsAroundCenter.Contains(index - rowAndColumn - 1))
                        {// 左侧未超出,上边未超出
                            temp.Add(index - rowAndColumn - 1);
                        }
                    }
                }
                att = new int[temp.Count];
                temp.CopyTo(att);
            }
        }
        // 初始化
        public void Init(GameObject objectToAttach)
        {
            // State is reset first, so any early return below leaves the component uninitialized
            // and FixedUpdate idle.
            initialized = false;
            finish = false;
            iteratorTime = 0;
            if (objectToAttach == null)
            {
                Debug.Log("objectToAttach is null");
                return;
            }
            this.objectToAttach = objectToAttach;

            // 此处默认模型工装模型物体下进行比较(目前不设置工装模型结构)
            if (objectToAttach.GetComponent<MeshFilter>() == null)
            {
                // A MeshFilter takes precedence, and a SkinnedMeshRenderer's sharedMesh is the
                // fallback.
                if (objectToAttach.GetComponent<SkinnedMeshRenderer>() == null)
                {
                    Debug.Log("cannot get mesh from object");
                    return;
                }
                meshToAttach = objectToAttach.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                if (meshToAttach == null)
                {
                    Debug.Log("cannot get mesh from object");
                    return;
                }
            }
            else
            {
                meshToAttach = objectToAttach.GetComponent<MeshFilter>().mesh;
                if (meshToAttach == null)
                {
                    Debug.Log("cannot get mesh from object");
                    return;
                }
            }
            // Shows the search ray for 100 seconds. The object must have a parent, because the
            // parent's position and forward axis are read here and below.
            Debug.DrawRay(objectToAttach.transform.parent.position, -objectToAttach.transform.parent.forward, Color.red, 100);
            // 获取需要绑定的面片
            RaycastHit hitInfo;
            // Nothing on the Cloth layer lies within 100 units behind the parent, so no grid is
            // built.
            if (!Physics.Raycast(objectToAttach.transform.parent.position, -objectToAttach.transform.parent.forward, out hitInfo, 100, 1 << LayerMask.NameToLayer("Cloth")))
            {
                Debug.Log("cannot find targetobject");
                return;
            }
            // The working lists are created only after a surface has been found.
            centerPoint = new List<int>();
            finishAttachedPoints = new List<int>();
            seqPointsAroundCenter = new List<int>();
            // 初始化移动数组
            movements = new Vector3[meshToAttach.vertexCount];

            Matrix4x4 top = objectToAttach.transform.localToWorldMatrix;
            // 获取工装模型顶点
            if (objectToAttach.GetComponent<MeshFilter>())
                meshToAttach = objectToAttach.GetComponent<MeshFilter>().mesh;
            else
                meshToAttach = objectToAttach.GetComponent<SkinnedMeshRenderer>().sharedMesh;
            // World positions come from the object's own transform, and orgverticesWorld keeps a
            // copy as the rest pose.
            verticesWorld = new Vector3[meshToAttach.vertexCount];
            orgverticesWorld = new Vector3[meshToAttach.vertexCount];
            // Vertex 0 seeds the corner points and the UV extremes, so the loop starts at 1. The
            // mesh needs at least one vertex and a UV channel.
            verticesWorld[0] = top.MultiplyPoint(meshToAttach.vertices[0]);
            orgverticesWorld[0] = verticesWorld[0];
            Vector3 center = verticesWorld[0];
            Vector3 middleLeft = verticesWorld[0];
            Vector3 middleRight = verticesWorld[0];
            Vector3 middleTop = verticesWorld[0];
            // A vertex replaces slot 0 when its u and v are both no greater, slot 1 when u is no
            // smaller and v no greater, slot 2 when u is no greater and v no smaller, and slot 3
            // when both are no smaller. Only the first slot it qualifies for is updated.
            Vector2[] uvPoints = new Vector2[] { meshToAttach.uv[0], meshToAttach.uv[0], meshToAttach.uv[0], meshToAttach.uv[0] };
            // uvIndex records which vertex filled each slot, so the corners can be found again
            // after the object is turned.
            int[] uvIndex = new int[4];
            for (int i = 1; i < meshToAttach.vertexCount; i++)
            {
                verticesWorld[i] = top.MultiplyPoint(meshToAttach.vertices[i]);
                orgverticesWorld[i] = verticesWorld[i];
                if (meshToAttach.uv[i].x <= uvPoints[0].x && meshToAttach.uv[i].y <= uvPoints[0].y)
                {
                    uvPoints[0] = meshToAttach.uv[i];
                    center = top.MultiplyPoint(meshToAttach.vertices[i]);
                    uvIndex[0] = i;
                }
                else if (meshToAttach.uv[i].x >= uvPoints[1].x && meshToAttach.uv[i].y <= uvPoints[1].y)
                {
                    uvPoints[1] = meshToAttach.uv[i];
                    middleLeft = top.MultiplyPoint(meshToAttach.vertices[i]);
                    uvIndex[1] = i;
                }
                else if (meshToAttach.uv[i].x <= uvPoints[2].x && meshToAttach.uv[i].y >= uvPoints[2].y)
                {
                    uvPoints[2] = meshToAttach.uv[i];
                    middleRight = top.MultiplyPoint(meshToAttach.vertices[i]);
                    uvIndex[2] = i;
                }
                else if (meshToAttach.uv[i].x >= uvPoints[3].x && meshToAttach.uv[i].y >= uvPoints[3].y)
                {
                    uvPoints[3] = meshToAttach.uv[i];
                    middleTop = top.MultiplyPoint(meshToAttach.vertices[i]);
                    uvIndex[3] = i;
                }
            }
            // 布置吸附点
            attachPoints = new CAttachPoint[rowAndColumn * rowAndColumn];
            for (int i = 0; i < attachPoints.Length; i++)
            {
                attachPoints[i] = new CAttachPoint();
            }
            // The grid is a parallelogram: column steps run from center toward middleLeft and row
            // steps toward middleRight, each edge split into rowAndColumn - 1 equal parts. With
            // 11, the point at row 2, column 3 sits at center + 0.3 × (middleLeft - center) + 0.2
            // × (middleRight - center).
            for (int row = 0; row <= rowAndColumn - 1; row++)
            {
                for (int column = 0; column <= rowAndColumn - 1; column++)
                {
                    attachPoints[row * rowAndColumn + column].m_orgPos = center + column * (middleLeft - center) / (float)(rowAndColumn - 1) + row * (middleRight - center) / (float)(rowAndColumn - 1);
                    attachPoints[row * rowAndColumn + column].m_position = attachPoints[row * rowAndColumn + column].m_orgPos;
                }
            }
            // 找到最小移动
            Vector3 targetPoint = objectToAttach.transform.parent.forward;
            Vector3 minMovement;
            // No grid point sees the surface, so Init returns with initialized still false.
            if (!FindMinMovement( out hitInfo, out minMovement, targetPoint))
                return;

            // 根据设置的目标点来决定是否沿着目标点方向调整位置
            if (adjustPosAlongNormal)
            {
                if (Vector3.Angle(targetPoint, hitInfo.normal) > 30)
                    adjustPosAlongNormal = true;
                // 转法线
                objectToAttach.transform.parent.forward = hitInfo.normal;
                top = objectToAttach.transform.localToWorldMatrix;
                for (int i = 0; i < meshToAttach.vertexCount; i++)
                {
                    verticesWorld[i] = top.MultiplyPoint(meshToAttach.vertices[i]);
                    orgverticesWorld[i] = verticesWorld[i];
                    if (uvIndex[0] == i)
                        center = verticesWorld[i];
                    else if (uvIndex[1] == i)
                        middleLeft = verticesWorld[i];
                    else if (uvIndex[2] == i)
                        middleRight = verticesWorld[i];
                    else if (uvIndex[2] == i)
                        middleTop = verticesWorld[i];
                }
                for (int row = 0; row <= rowAndColumn - 1; row++)
                {
                    for (int column = 0; column <= rowAndColumn - 1; column++)
                    {
                        attachPoints[row * rowAndColumn + column].m_orgPos = center + column * (middleLeft - center) / (float)(rowAndColumn - 1) + row * (middleRight - center) / (float)(rowAndColumn - 1);
                        attachPoints[row * rowAndColumn + column].m_position = attachPoints[row * rowAndColumn + column].m_orgPos;
                    }
                }
                // 重新进行位置匹配
                centerPoint.Clear();
                // The search still uses the untouched targetPoint direction, not the new normal.
                FindMinMovement(out hitInfo, out minMovement, targetPoint);
            }
            // 设置容忍系数
            moveDistance = Mathf.Min(Vector3.Distance(center, middleLeft), Vector3.Distance(center, middleRight)) * (deformationFactor - 1) / 5;// 通过控制调整距离达到控制吸附程度
            // 绑定顶点和点
            BindMeshToSimpleVerts();
            // 根据最小移动量调整点的位置 = 整个布料已经保持对齐脉冲位置同时处于紧贴状态
            minMovement -= minMovement.normalized* moveDistance;
            // Every grid point shifts by the same vector, which is minMovement shortened by
            // moveDistance, so the closest points stop moveDistance short of the surface. For
            // example, edges of 0.3 and 0.2 with deformationFactor 1.2 give moveDistance = 0.2 ×
            // 0.2 / 5 = 0.008, and a 0.05 gap becomes a 0.042 shift. A gap smaller than
            // moveDistance reverses the shift, moving the grid away from the surface.
            for (int i = 0; i < attachPoints.Length; i++)
            {
                attachPoints[i].m_position += minMovement;
            }
            // 设置已经吸附的点
            foreach (int i in centerPoint)
            {
                // The closest points count as attached from the start and form the seed that
                // AttachIteratively grows from.
                attachPoints[i].isAttached = true;
                finishAttachedPoints.Add(i);
            }
            // 设置吸附点序列
            QueuePointsAroundCenter(finishAttachedPoints);
            // initialized is set before BeginAttachIteratively, which returns early otherwise.
            initialized = true;
            // 默认进行迭代吸附
            BeginAttachIteratively(-objectToAttach.transform.parent.forward);
        }
        // 将吸附点的偏移应用到衣服顶点上
        public void AttachMeshToPoints()
        {
            // First pass: movements holds one offset per grid point, the point's shift from its
            // laid-out position.
            movements = new Vector3[attachPoints.Length];
            for (int i = 0; i < attachPoints.Length; i++)
            {
                movements[i] = attachPoints[i].m_position - attachPoints[i].m_orgPos;
            }
            // 设置衣服顶点此时位置为原始位置
            Mesh meshface = meshToAttach;
            // Resetting to the rest pose makes each call deform the original shape, so repeated
            // calls do not compound.
            for (int i = 0; i < verticesWorld.Length; i++)
            {
                verticesWorld[i] = orgverticesWorld[i];
            }
            Vector3[] verticesLast = new Vector3[verticesWorld.Length];
            // 吸附变形顶点
            ComputeShader shader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/AttachMeshToObject");
            // MoveFrontVertex is given the grid offsets, the rest-pose vertices and the stored
            // weights, and its results are read back from FrontVertices. Weights only exists after
            // Init, so this method works only after Init.
            int kernel = shader.FindKernel("MoveFrontVertex");

            // Group count is computed as in BindMeshToSimpleVerts.
            int maxVertexCount = Mathf.Max(meshface.vertexCount, attachPoints.Length);
            int groupNum = maxVertexCount / 64 + 1;
            groupNum = (int)Mathf.Sqrt(groupNum) + 1;
            ComputeBuffer verticesOfMesh = new ComputeBuffer(attachPoints.Length, 3 * 4);
            ComputeBuffer verticesOfCloth = new ComputeBuffer(meshface.vertexCount, 3 * 4);
            ComputeBuffer clothWeightInfo = new ComputeBuffer(meshface.vertexCount, (4 + 1) * 4 * 2);
            ComputeBuffer verticesOfMove = new ComputeBuffer(movements.Length, 3 * 4);
            // set data to buffer
            clothWeightInfo.SetData(Weights);
            verticesOfCloth.SetData(verticesWorld);
            verticesOfMove.SetData(movements);
            shader.SetBuffer(kernel, "BackMoveVertices", verticesOfMove);
            shader.SetBuffer(kernel, "FrontVertices", verticesOfCloth);
            shader.SetBuffer(kernel, "Weights", clothWeightInfo);
            shader.SetInt("BackVertexCount", attachPoints.Length);
            shader.SetInt("FrontVertexCount", meshface.vertexCount);
            shader.SetInt("GroupWeight", groupNum);
            shader.SetInt("GroupHeight", groupNum);
            shader.Dispatch(kernel, groupNum, groupNum, 1);
            // The moved world positions are read back from the same buffer that the rest pose was
            // uploaded to.
            verticesOfCloth.GetData(verticesLast);
            verticesLast.CopyTo(verticesWorld, 0);

            verticesLast = new Vector3[meshface.vertexCount];
            // Second pass: movements is reallocated to the vertex count and holds each vertex's
            // offset from its rest position.
            movements = new Vector3[meshface.vertexCount];
            // The mesh stores local coordinates, so the world results are mapped back through the
            // object's current transform.
            Matrix4x4 topW = objectToAttach.transform.worldToLocalMatrix;

            // 设置变化值
            for (int i = 0; i < meshface.vertexCount; i++)
            {
                movements[i] = verticesWorld[i] - orgverticesWorld[i];
                verticesLast[i] = topW.MultiplyPoint(verticesWorld[i]);
            }
            // 最终设置
            meshface.vertices = verticesLast;
            // 处理重新法线
            NormalSolver.RecalculateNormals(meshface, 60.0f);
            // 设置边界
            meshface.RecalculateBounds();
            // All four buffers are created on each call and released before returning.
            verticesOfMove.Release();
            verticesOfMesh.Release();
            verticesOfCloth.Release();
            clothWeightInfo.Release();
            shader = null;
            Resources.UnloadAsset(shader);
        }
        // 距离约束
        private bool DistanceConstraint(int center,ref List<int> attached)
        {
            // Tests a tentative step of moveDistance × m_direc for grid point center against each
            // existing neighbour. The new distance must stay between rest length ×
            // deformationFactor and rest length / 1.2, or / 1.5 for diagonals. The edge indices
            // follow the same scheme as in FindMinMovement.
            int rowLeft = (center / rowAndColumn) * rowAndColumn;
            int rowRight = (center / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
            int colTop = center - rowLeft;
            int colBottom = attachPoints.Length - 1 - (rowRight - center);

            // The diagonal values stay zero and their flags stay true unless eightDirectDetect is
            // set, so without it they add nothing to the correction.
            float deltaCenter = 0, deltaRight = 0, deltaBottom = 0, deltaTop = 0, deltaLeftBottom = 0, deltaRightBottom = 0, deltaRightTop = 0, deltaLeftTop = 0;
            bool flagCenter = true, flagRight = true, flagBottom = true, flagTop = true, flagLeftBottom = true, flagRightBottom = true, flagLeftTop = true, flagRightTop = true;
            Vector3 directCenter = Vector3.zero, directRight = Vector3.zero, directBottm = Vector3.zero, directTop = Vector3.zero, directLeftBottom = Vector3.zero, directRightBottom = Vector3.zero, directRightTop = Vector3.zero, directLeftTop = Vector3.zero;
            if (center != rowLeft)
            {
                // The rest length uses laid-out positions, while the tentative length uses the
                // neighbour's current position, which may already have moved earlier in the same
                // ring.
                float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center - 1].m_orgPos);
                Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                float afterDistance = Vector3.Distance(tempPos, attachPoints[center - 1].m_position);
                // The direction toward the neighbour is taken from the current position, not the
                // tentative one.
                directCenter = (attachPoints[center - 1].m_position - attachPoints[center].m_position).normalized;
                // For example, a rest length of 0.1 with deformationFactor 1.2 allows a distance
                // from 0.0833 to 0.12.
                if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.2)
                    flagCenter = false;
                deltaCenter = afterDistance - orgDistance;
            }
            if (center != rowRight)
            {
                float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center + 1].m_orgPos);
                Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                float afterDistance = Vector3.Distance(tempPos, attachPoints[center + 1].m_position);
                directRight = (attachPoints[center + 1].m_position - attachPoints[center].m_position).normalized;
                if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.2)
                    flagRight = false;
                deltaRight = afterDistance - orgDistance;
            }
            if (center != colBottom)
            {
                float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center + rowAndColumn].m_orgPos);
                Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                float afterDistance = Vector3.Distance(tempPos, attachPoints[center + rowAndColumn].m_position);
                directBottm = (attachPoints[center + rowAndColumn].m_position - attachPoints[center].m_position).normalized;
                if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.2)
                    flagBottom = false;
                deltaBottom = afterDistance - orgDistance;
            }
            if (center != colTop)
            {
                float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center - rowAndColumn].m_orgPos);
                Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                float afterDistance = Vector3.Distance(tempPos, attachPoints[center - rowAndColumn].m_position);
                directTop = (attachPoints[center - rowAndColumn].m_position - attachPoints[center].m_position).normalized;
                if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.2)
                    flagTop = false;
                deltaTop = afterDistance - orgDistance;
            }
            if (eightDirectDetect)
            {
                if (center != rowLeft && center != colBottom)
                {
                    float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center + rowAndColumn - 1].m_orgPos);
                    Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                    float afterDistance = Vector3.Distance(tempPos, attachPoints[center + rowAndColumn - 1].m_position);
                    directLeftBottom = (attachPoints[center + rowAndColumn - 1].m_position - attachPoints[center].m_position).normalized;
                    if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.5)
                        flagLeftBottom = false;
                    deltaLeftBottom = afterDistance - orgDistance;
                }
                if (center != rowRight && center != colBottom)
                {
                    float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center + rowAndColumn + 1].m_orgPos);
                    Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                    float afterDistance = Vector3.Distance(tempPos, attachPoints[center + rowAndColumn + 1].m_position);
                    directRightBottom = (attachPoints[center + rowAndColumn + 1].m_position - attachPoints[center].m_position).normalized;
                    if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.5)
                        flagRightBottom = false;
                    deltaRightBottom = afterDistance - orgDistance;
                }
                if (center != rowLeft && center != colTop)
                {
                    float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center - rowAndColumn - 1].m_orgPos);
                    Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                    float afterDistance = Vector3.Distance(tempPos, attachPoints[center - rowAndColumn - 1].m_position);
                    directLeftTop = (attachPoints[center - rowAndColumn - 1].m_position - attachPoints[center].m_position).normalized;
                    if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.5)
                        flagLeftTop = false;
                    deltaLeftTop = afterDistance - orgDistance;
                }
                if (center != rowRight && center != colTop)
                {
                    float orgDistance = Vector3.Distance(attachPoints[center].m_orgPos, attachPoints[center - rowAndColumn + 1].m_orgPos);
                    Vector3 tempPos = attachPoints[center].m_position + moveDistance * attachPoints[center].m_direc;
                    float afterDistance = Vector3.Distance(tempPos, attachPoints[center - rowAndColumn + 1].m_position);
                    directRightTop = (attachPoints[center - rowAndColumn + 1].m_position - attachPoints[center].m_position).normalized;
                    if (afterDistance > orgDistance * deformationFactor || afterDistance < orgDistance / 1.5)
                        flagRightTop = false;
                    deltaRightTop = afterDistance - orgDistance;
                }
            }

            // 根据距离约束修改方向
            if (flagCenter && flagRight && flagBottom && flagTop &&
                flagLeftBottom && flagRightBottom && flagLeftTop && flagRightTop)
            {
            }
            else
            {
                // Each neighbour adds its length change times its absolute value, along the
                // direction toward it, scaled by 500. Stretched links pull the step toward their
                // neighbour and compressed ones push it away, and neighbours within range still
                // contribute. A 0.13 distance against a 0.1 rest length adds 0.03 × 0.03 × 500 =
                // 0.45 toward that neighbour.
                attachPoints[center].m_direc = attachPoints[center].m_direc +
                   (deltaCenter * Mathf.Abs(deltaCenter) * directCenter + deltaRight * Mathf.Abs(deltaRight) * directRight + deltaBottom * Mathf.Abs(deltaBottom) * directBottm + deltaTop * Mathf.Abs(deltaTop) * directTop
                   + deltaLeftBottom * Mathf.Abs(deltaLeftBottom) * directLeftBottom + deltaRightBottom * Mathf.Abs(deltaRightBottom) * directRightBottom + deltaLeftTop * Mathf.Abs(deltaLeftTop) * directLeftTop + deltaRightTop * Mathf.Abs(deltaRightTop) * directRightTop) * 500;
                // false means the point does not move in this pass. Its step vector has already
                // been corrected for the collision test that follows and for later steps.
                return false;
            }
            return true;
        }
        // 碰撞约束(射线检测的方式,穿过物体会失效)
        private bool CollisionContraint(int center)
        {
            RaycastHit hitInfo;
            // The ray covers exactly the segment the step would travel, |m_direc| × moveDistance
            // along m_direc, so a hit means the step would reach a Cloth collider.
            if (Physics.Raycast(attachPoints[center].m_position + attachPoints[center].m_collisionOffset, attachPoints[center].m_direc.normalized, out hitInfo, attachPoints[center].m_direc.magnitude * moveDistance, 1 << LayerMask.NameToLayer("Cloth")))
            {
                return false;
            }
            return true;
        }
        // 开始迭代吸附
        private void BeginAttachIteratively(Vector3 initVelocity)
        {
            if (!initialized)
                return;
            // Every grid point except the closest ones gets the same starting step vector: the
            // parent's reversed forward axis as passed by Init, after any turn made by
            // adjustPosAlongNormal.
            for (int i = 0; i < attachPoints.Length; i++)
            {
                if (centerPoint.Contains(i))
                    continue;
                attachPoints[i].m_direc = initVelocity;
            }
        }
        // 检测吸附点是否已经完成
        private void DetectPointFinish(int point)
        {
            // Called only when a step would hit the surface; it decides whether the point joins
            // the attached set.
            int rowLeft = (point / rowAndColumn) * rowAndColumn;
            int rowRight = (point / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
            int colTop = point - rowLeft;
            int colBottom = attachPoints.Length - 1 - (rowRight - point);
            bool isFinish = false;

            // 绑定四个方向
            if (point != rowLeft && finishAttachedPoints.Contains(point - 1) && point != rowRight && finishAttachedPoints.Contains(point + 1) &&
                 point != colBottom && finishAttachedPoints.Contains(point + rowAndColumn) && (point != colTop && finishAttachedPoints.Contains(point - rowAndColumn)))
            {
                // The point has attached neighbours on all four sides, so no length check is made.
                // A point on the grid border can never take this branch.
                isFinish = true;
            }
            else
            {
                // Otherwise each attached side neighbour must sit between rest length / 1.5 and
                // rest length × deformationFactor. One bad neighbour returns at once, and a point
                // with no attached neighbour stays unfinished.
                if (point != rowLeft && finishAttachedPoints.Contains(point - 1))
                {
                    float distance1 = Vector3.Distance(attachPoints[point].m_position, attachPoints[point - 1].m_position);
                    float distance2 = Vector3.Distance(attachPoints[point].m_orgPos, attachPoints[point - 1].m_orgPos);
                    if (distance1 <= deformationFactor * distance2 && distance1 >= distance2 / 1.5)
                        isFinish = true;
                    else
                        return;
                }
                if (point != rowRight && finishAttachedPoints.Contains(point + 1))
                {
                    float distance1 = Vector3.Distance(attachPoints[point].m_position, attachPoints[point + 1].m_position);
                    float distance2 = Vector3.Distance(attachPoints[point].m_orgPos, attachPoints[point + 1].m_orgPos);
                    if (distance1 <= deformationFactor * distance2 && distance1 >= distance2 / 1.5)
                        isFinish = true;
                    else
                        return;
                }
                if (point != colBottom && finishAttachedPoints.Contains(point + rowAndColumn))
                {
                    float distance1 = Vector3.Distance(attachPoints[point].m_position, attachPoints[point + rowAndColumn].m_position);
                    float distance2 = Vector3.Distance(attachPoints[point].m_orgPos, attachPoints[point + rowAndColumn].m_orgPos);
                    if (distance1 <= deformationFactor * distance2 && distance1 >= distance2 / 1.5)
                        isFinish = true;
                    else
                        return;
                }
                if (point != colTop && finishAttachedPoints.Contains(point - rowAndColumn))
                {
                    float distance1 = Vector3.Distance(attachPoints[point].m_position, attachPoints[point - rowAndColumn].m_position);
                    float distance2 = Vector3.Distance(attachPoints[point].m_orgPos, attachPoints[point - rowAndColumn].m_orgPos);
                    if (distance1 <= deformationFactor * distance2 && distance1 >= distance2 / 1.5)
                        isFinish = true;
                    else
                        return;
                }
            }
            // Each index is added only once. AttachIteratively passes each point that was outside
            // the attached set at the start of the step exactly once, so the Count test there can
            // reach the grid size exactly.
            if (isFinish)
            {
                finishAttachedPoints.Add(point);
                attachPoints[point].isAttached = true;
                // The ordered sequence is rebuilt after every new attachment.
                QueuePointsAroundCenter(finishAttachedPoints);
            }
        }
        // 测试
        public void Test()
        {
            // Starts a run with no new callback; Init must already have succeeded.
            StartAttach();
        }
        // 吸附点周围序列
        private void FindAroundPoints(List<int> points,out List<int> arounfPoints)
        {
            // Returns the ring of in-grid neighbours around points that are not in points
            // themselves, each listed once. For every input index the order is left, lower-left,
            // lower, lower-right, right, upper-right, upper, upper-left. A null or empty input
            // gives an empty list.
            arounfPoints = new List<int>();
            if (points == null || points.Count <= 0)
                return;
            foreach (int index in points)
            {
                int rowLeft = (index / rowAndColumn) * rowAndColumn;
                int rowRight = (index / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
                int colTop = index - rowLeft;
                int colBottom = attachPoints.Length - 1 - (rowRight - index);

                if (index != rowLeft && !arounfPoints.Contains(index - 1) && !points.Contains(index - 1))
                {// 左侧未超出
                    arounfPoints.Add(index - 1);
                }
                if (index != rowLeft && index != colBottom && !arounfPoints.Contains(index + rowAndColumn - 1) && !points.Contains(index + rowAndColumn - 1))
                {// 左侧未超出,下边未超出
                    arounfPoints.Add(index + rowAndColumn - 1);
                }
                if (index != colBottom && !arounfPoints.Contains(index + rowAndColumn) && !points.Contains(index + rowAndColumn))
                {// 下边未超出
                    arounfPoints.Add(index + rowAndColumn);
                }
                if (index != rowRight && index != colBottom && !arounfPoints.Contains(index + rowAndColumn + 1) && !points.Contains(index + rowAndColumn + 1))
                {// 右侧未超出,下边未超出
                    arounfPoints.Add(index + rowAndColumn + 1);
                }
                if (index != rowRight && !arounfPoints.Contains(index + 1) && !points.Contains(index + 1))
                {// 右侧未超出
                    arounfPoints.Add(index + 1);
                }
                if (index != rowRight && index != colTop && !arounfPoints.Contains(index - rowAndColumn + 1) && !points.Contains(index - rowAndColumn + 1))
                {// 右侧未超出,上边未超出
                    arounfPoints.Add(index - rowAndColumn + 1);
                }
                if (index != colTop && !arounfPoints.Contains(index - rowAndColumn) && !points.Contains(index - rowAndColumn))
                {// 上边未超出
                    arounfPoints.Add(index - rowAndColumn);
                }
                if (index != rowLeft && index != colTop && !arounfPoints.Contains(index - rowAndColumn - 1) && !points.Contains(index - rowAndColumn - 1))
                {// 左侧未超出,上边未超出
                    arounfPoints.Add(index - rowAndColumn - 1);
                }
            }
        }
        // 迭代吸附(采用外层遍历)
        public void AttachIteratively()
        {
            // Before Init or after FinishHandle, the call only resets movements to zeros, which
            // still needs meshToAttach to exist.
            if (finish || !initialized)
            {
                movements = new Vector3[meshToAttach.vertexCount];
                return;
            }
            // Debug lines and rays stay visible for 30 seconds.
            float timeDuration = 30;
            // 画出射线
            if(drawLine)
            {
                foreach (CAttachPoint cap in attachPoints)
                {
                    Color c = Color.yellow;
                    if (cap.isAttached)
                        c = Color.blue;
                    Vector3 pos = cap.m_position;
                    Debug.DrawLine(pos, pos + new Vector3(0.01f, 0, 0), c, timeDuration);
                    Debug.DrawLine(pos, pos + new Vector3(-0.01f, 0, 0), c, timeDuration);
                    Debug.DrawLine(pos, pos + new Vector3(0, 0.01f, 0), c, timeDuration);
                    Debug.DrawLine(pos, pos + new Vector3(0, -0.01f, 0), c, timeDuration);
                    Debug.DrawLine(pos, pos + new Vector3(0, 0, 0.01f), c, timeDuration);
                    Debug.DrawLine(pos, pos + new Vector3(0, 0, -0.01f), c, timeDuration);
                }
            }
            // 先不加已吸附的约束
            List<int> attachedCopy = new List<int>();
            // attachedCopy starts as the attached set and grows by one ring per pass, so the rings
            // move outward without revisiting points.
            foreach (int attached in finishAttachedPoints)
            {// 复制已吸附的点，用于距离判断
                attachedCopy.Add(attached);
            }
            int maxCen=0;
            // maxCen is the largest edge distance of any attached point. Here rowRight holds the
            // row's first index and rowLeft its last, and the max over both offsets gives the same
            // result as in QueuePointsAroundCenter. That many rings reach every grid point.
            foreach(int count in finishAttachedPoints)
            {
                int rowRight = (count / rowAndColumn) * rowAndColumn;
                int rowLeft = (count / rowAndColumn) * rowAndColumn + rowAndColumn - 1;
                int colTop = count - rowRight;
                int colBottom = attachPoints.Length - 1 - (rowLeft - count);
                maxCen = Mathf.Max(maxCen, Mathf.Max(count - rowRight, Mathf.Max(rowLeft - count, Mathf.Max((colBottom - count) / rowAndColumn, (count - colTop) / rowAndColumn))));
            }
            List<int> att = new List<int>();
            FindAroundPoints(attachedCopy, out att);
            // One pass per ring, starting with the ring right around the attached points. Within a
            // ring, points are handled in list order, so later points see the new positions of
            // earlier ones.
            for(int cen = 1;cen<=maxCen;cen++)
            {
                foreach (int pointIndex in att)
                {
                    // Both checks run for every point. DistanceConstraint may change m_direc even
                    // when it fails, and the collision test then uses the changed vector.
                    bool finishFlag = !DistanceConstraint(pointIndex, ref attachedCopy);
                    bool finishFlagCollion = !CollisionContraint(pointIndex);

                    if (drawLine)
                        Debug.DrawRay(attachPoints[pointIndex].m_position, attachPoints[pointIndex].m_direc * 0.1f, Color.red, timeDuration);
                    // A point moves only when both checks pass. A hit hands the point to
                    // DetectPointFinish, while a distance failure without a hit leaves it in place
                    // with its corrected direction for the next step.
                    if (!finishFlagCollion && !finishFlag)
                    {
                        Vector3 temp = attachPoints[pointIndex].m_position + moveDistance * attachPoints[pointIndex].m_direc;
                        attachPoints[pointIndex].m_position = temp;
                        attachPoints[pointIndex].m_collisionOffset = Vector3.zero;
                    }// 碰撞约束若是为false说明非法情况较多了，需要检测是否完成吸附
                    else if (finishFlagCollion)
                    {// 完成吸附检测
                        DetectPointFinish(pointIndex);
                    }
                }
                // The processed ring joins attachedCopy before the next ring is found, including
                // points that did not move.
                foreach (int i in att)
                {
                    attachedCopy.Add(i);
                }
                FindAroundPoints(attachedCopy,out att);
            }
            att.Clear();
            att = null;
            attachedCopy.Clear();
            attachedCopy = null;
            // The mesh is rebuilt after every step, so it visibly deforms throughout the run.
            iteratorTime++;
            AttachMeshToPoints();
            // The run ends when every grid point is attached, when iteratorTime passes
            // maxIterator, or at once if finishManually is set.
            if (!(finishAttachedPoints.Count != attachPoints.Length && iteratorTime <= maxIterator) || finishManually)
            {// 全部吸附完成或达到最大迭代次数
                FinishHandle();
            }
            else
            {
                return;
            }
        }
        // 开始吸附操作
        public void StartAttach(FinishAttach callBackFunc = null)
        {
            // Requires a successful Init. A null callback keeps any earlier one, and FixedUpdate
            // drives the run from here.
            if (!initialized)
                return;
            if (callBackFunc != null)
                finishCallBackFunc = callBackFunc;
            auto = true;
        }
    }
}
