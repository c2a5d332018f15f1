/*
 * Makes the mesh on FrontObject follow the mesh on BackObject while an AttachMeshToObject
 * component fits the back mesh, with all per-vertex work done by kernels of one compute shader
 * loaded from Resources. Init snapshots both meshes through the ChangeCordinate kernel with each
 * object's localToWorldMatrix; when called again on the same meshes it writes those snapshots back
 * through worldToLocalMatrix instead. StartAttachMesh binds every front vertex to the back mesh,
 * records front-to-back distances along back normals, adds a fresh AttachMeshToObject and sets
 * StartAttach. Update then runs one attach step per frame and moves the front vertices after the
 * back ones until the attach component reports finish, when a last normal-based adjustment runs
 * and the finish callback fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VerticesWeight = HDAvatarEditer.AttachMeshToObject.VerticesWeight;

namespace HDAvatarEditer
{
    public class AttachDoubleMesh : MonoBehaviour
    {
        /// <summary>
        /// Mesh that is moved to follow BackObject; its vertices are rewritten every frame while
        /// attaching.
        /// </summary>
        public GameObject FrontObject = null;

        /// <summary>
        /// Mesh that AttachMeshToObject fits; the component is added to this object by
        /// StartAttachMesh.
        /// </summary>
        public GameObject BackObject = null;

        /// <summary>
        /// Replaced by Init with the shader from Resources and set to null when an attach finishes,
        /// so Init must run again before the next StartAttachMesh.
        /// </summary>
        public ComputeShader compShader = null;

        public bool adjustPosAlongNormal = false;

        public bool finish = false;

        /// <summary>
        /// While true, Update runs one attach step per frame; StartAttachMesh sets it, the
        /// finishing step clears it.
        /// </summary>
        public bool StartAttach = false;

        /// <summary>
        /// Set only at the end of a successful Init and cleared when an attach finishes;
        /// StartAttachMesh and the per-frame step do nothing without it.
        /// </summary>
        private bool Initialized = false;


        private Mesh backMesh = null;
        private Mesh frontMesh = null;

        /// <summary>
        /// One entry per front vertex, filled by the BindVertex kernel; its buffers use a 40-byte
        /// stride, which has to match the size of VerticesWeight.
        /// </summary>
        private VerticesWeight[] Weights = new VerticesWeight[] { };
        /// <summary>
        /// Side of the square dispatch grid, computed in Init and reused by every dispatch on
        /// either mesh.
        /// </summary>
        private int GroupCount = 0;

        private AttachMeshToObject attachMeshScript = null;

        /// <summary>
        /// Vertex snapshots made with localToWorldMatrix; Init writes them back into the meshes
        /// when it is called again for the same meshes.
        /// </summary>
        private Vector3[] backVerticesBeforeAttach=null,
            frontVerticesBeforeAttach=null;
        /// <summary>
        /// World-space positions taken at StartAttachMesh; every frame the front vertices are moved
        /// again from frontOrgVerticesWorld, so moves from earlier frames do not add up.
        /// </summary>
        private Vector3[] backOrgVerticesWorld;
        private Vector3[] frontOrgVerticesWorld;
        /// <summary>
        /// One 16-byte entry per front vertex from CalDistanceBetweenBackAndFront, used only in the
        /// final adjustment.
        /// </summary>
        private DistanceAmongNormal[] distancesAmongNormal;


        /// <summary>
        /// obj, pendant and skins are only kept to be handed to finishCallBack.
        /// </summary>
        private Transform obj = null;
        private AttachDoubleMesh pendant = null;
        private SkinnedMeshRenderer[] skins = null;
        public delegate void FinishAttach(Transform obj, AttachDoubleMesh pendant, SkinnedMeshRenderer[] skins);
        /// <summary>
        /// Kept across calls: StartAttachMesh only replaces it when given a non-null delegate.
        /// </summary>
        private FinishAttach finishCallBack = null;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (StartAttach) AttachDoubleMeshToSkin();
        }

        private void OnDestroy()
        {
            if (null != compShader)
            {

                compShader = null;
            }
        }

        /// <summary>
        /// Every early return below leaves Initialized false, so StartAttachMesh will refuse to
        /// run.
        /// </summary>
        public void Init(GameObject front, GameObject back)
        {


            Initialized = false;
            finish = false;
            StartAttach = false;

            if (StartAttach)
            {
                Debug.Log("wait for finish");
                return;
            }

            if (null == front || null == back) return;

            Mesh oldFrontMesh = frontMesh, oldBackMesh = backMesh;

            FrontObject = front;
            BackObject = back;

            MeshFilter frontFilter = FrontObject.GetComponent<MeshFilter>();
            // MeshFilter.mesh gives this object its own mesh instance; the SkinnedMeshRenderer
            // path uses sharedMesh, so writes there reach every renderer that shares that mesh.
            frontMesh = null != frontFilter ? frontFilter.mesh : null;

            if (null == frontMesh)
            {
                frontMesh = FrontObject.GetComponent<SkinnedMeshRenderer>().sharedMesh;

                if (null == frontMesh)
                {

                    Debug.Log("cannot get mesh from frontobject!");
                    return;
                }
            }

            MeshFilter backFilter = BackObject.GetComponent<MeshFilter>();
            backMesh = null != backFilter ? backFilter.mesh : null;

            if (null == backMesh)
            {
                backMesh = BackObject.GetComponent<SkinnedMeshRenderer>().sharedMesh;

                if (null == backMesh)
                {

                    Debug.Log("cannot get mesh from backobject!");
                    return;
                }
            }

            // Stored copies belong to the earlier meshes; they cannot be applied to other meshes.
            if (oldFrontMesh != frontMesh || oldBackMesh != backMesh)
            {
                backVerticesBeforeAttach = null;
                frontVerticesBeforeAttach = null;
            }

            compShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/AttachMeshToObject");

            if (null == compShader)
            {
                Debug.Log("cannot load computeshader");
                return;
            }

            ComputeBuffer verticesBuffer, ChangeMatrixBuffer;

            int kernelID = compShader.FindKernel("ChangeCordinate");

            // Grid size comes from the larger mesh, so one GroupCount serves dispatches on both
            // meshes.
            int maxCount = Mathf.Max(frontMesh.vertexCount, backMesh.vertexCount);



            // Worked example: 10000 vertices gives 10000/64+1 = 157, then (int)sqrt(157)+1 = 13,
            // so each dispatch is a 13 by 13 grid of 169 groups, at least the 157 needed. With no
            // vertices the result is still 2.
            GroupCount = maxCount / 64 + 1;
            GroupCount = (int)Mathf.Sqrt(GroupCount) + 1;

            // Both snapshots exist only after an earlier successful Init on the same meshes; this
            // branch restores the meshes from them rather than taking new ones.
            if (null != backVerticesBeforeAttach && null != frontVerticesBeforeAttach)
            {
                // Strides of 12 and 64 bytes are the sizes of Vector3 and Matrix4x4, so SetData
                // and GetData map one element to one entry.
                Vector3[] deal = new Vector3[backMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(backVerticesBeforeAttach);
                // worldToLocalMatrix of the current transform is used, so the restore follows the
                // object's present placement, not the one it had when the snapshot was taken.
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { BackObject.transform.worldToLocalMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", backMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();


                Vector3[] deal1 = new Vector3[frontMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(frontVerticesBeforeAttach);
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { FrontObject.transform.worldToLocalMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", frontMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal1);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();


                // Normals and bounds are recalculated after writing vertices so shading and
                // culling match the restored shape.
                backMesh.vertices = deal;
                NormalSolver.RecalculateNormals(backMesh, 60f);
                backMesh.RecalculateBounds();

                frontMesh.vertices = deal1;
                NormalSolver.RecalculateNormals(frontMesh, 60f);
                frontMesh.RecalculateBounds();
            }
            else
            {
                // First Init on these meshes: take the snapshots from the current vertices with
                // localToWorldMatrix.
                backVerticesBeforeAttach = new Vector3[backMesh.vertexCount];
                frontVerticesBeforeAttach = new Vector3[frontMesh.vertexCount];

                Vector3[] deal = new Vector3[backMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(backMesh.vertices);
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { BackObject.transform.localToWorldMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", backMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal);
                deal.CopyTo(backVerticesBeforeAttach, 0);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();


                Vector3[] deal1 = new Vector3[frontMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(frontMesh.vertices);
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { FrontObject.transform.localToWorldMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", frontMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal1);
                deal1.CopyTo(frontVerticesBeforeAttach, 0);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();

            }

            verticesBuffer = null;
            ChangeMatrixBuffer = null;




            Initialized = true;
        }

        /// <summary>
        /// Expects a successful Init first. Every argument is optional; with none, the earlier
        /// callback is kept and the callback receives nulls.
        /// </summary>
        public void StartAttachMesh(Transform obj=null, AttachDoubleMesh pendant=null, SkinnedMeshRenderer[] skins =null, FinishAttach func = null)
        {
            // These are stored before the Initialized check, so a rejected call still replaces the
            // values handed to the callback.
            this.obj = obj;
            this.pendant = pendant;
            this.skins = skins;

            if (!Initialized)
            {
                Debug.Log("Need init first");
                return;
            }



            if (null != func) finishCallBack = func;

            attachMeshScript = BackObject.GetComponent<AttachMeshToObject>();
            // DestroyImmediate removes the old component at once; plain Destroy waits until the
            // end of the frame, so AddComponent would run while it still existed.
            if (attachMeshScript != null) DestroyImmediate(attachMeshScript);
            attachMeshScript = BackObject.AddComponent<AttachMeshToObject>();
            attachMeshScript.adjustPosAlongNormal = adjustPosAlongNormal;
            // The new component's initialized flag gates the per-frame step, which returns until
            // it becomes true.
            attachMeshScript.Init(BackObject);


            ComputeBuffer verticesBuffer, ChangeMatrixBuffer;
            int kernelID = compShader.FindKernel("ChangeCordinate");

            // After a successful Init both snapshots are set, so this refreshes them from the
            // current vertices.
            if (null != backVerticesBeforeAttach)
            {
                backVerticesBeforeAttach = new Vector3[backMesh.vertexCount];
                frontVerticesBeforeAttach = new Vector3[frontMesh.vertexCount];

                Vector3[] deal = new Vector3[backMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(backMesh.vertices);
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { BackObject.transform.localToWorldMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", backMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal);
                deal.CopyTo(backVerticesBeforeAttach, 0);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();
            }

            if (null != frontVerticesBeforeAttach)
            {


                Vector3[] deal1 = new Vector3[frontMesh.vertexCount];

                verticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
                ChangeMatrixBuffer = new ComputeBuffer(1, 64);

                verticesBuffer.SetData(frontMesh.vertices);
                ChangeMatrixBuffer.SetData(new Matrix4x4[] { FrontObject.transform.localToWorldMatrix });

                compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
                compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
                compShader.SetInt("VertexCount", frontMesh.vertexCount);
                compShader.SetInt("GroupWeight", GroupCount);
                compShader.SetInt("GroupHeight", GroupCount);

                compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

                verticesBuffer.GetData(deal1);
                deal1.CopyTo(frontVerticesBeforeAttach, 0);

                ChangeMatrixBuffer.Release();
                verticesBuffer.Release();
            }

            // Same kernel and matrices as the snapshots just made; these copies are the positions
            // the binding, the distances and every per-frame move start from.
            backOrgVerticesWorld = new Vector3[backMesh.vertexCount];
            frontOrgVerticesWorld = new Vector3[frontMesh.vertexCount];

            Vector3[] deal0 = new Vector3[backMesh.vertexCount];

            verticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
            ChangeMatrixBuffer = new ComputeBuffer(1, 64);

            verticesBuffer.SetData(backMesh.vertices);
            ChangeMatrixBuffer.SetData(new Matrix4x4[] { BackObject.transform.localToWorldMatrix });

            compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
            compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
            compShader.SetInt("VertexCount", backMesh.vertexCount);
            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);

            compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

            verticesBuffer.GetData(deal0);
            deal0.CopyTo(backOrgVerticesWorld, 0);

            ChangeMatrixBuffer.Release();
            verticesBuffer.Release();


            deal0 = new Vector3[frontMesh.vertexCount];

            verticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
            ChangeMatrixBuffer = new ComputeBuffer(1, 64);

            verticesBuffer.SetData(frontMesh.vertices);
            ChangeMatrixBuffer.SetData(new Matrix4x4[] { FrontObject.transform.localToWorldMatrix });

            compShader.SetBuffer(kernelID, "Vertices", verticesBuffer);
            compShader.SetBuffer(kernelID, "ChangeMatrix", ChangeMatrixBuffer);
            compShader.SetInt("VertexCount", frontMesh.vertexCount);
            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);

            compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

            verticesBuffer.GetData(deal0);
            deal0.CopyTo(frontOrgVerticesWorld, 0);

            ChangeMatrixBuffer.Release();
            verticesBuffer.Release();


            ComputeBuffer BackOrgVertices = new ComputeBuffer(backMesh.vertexCount, 12);
            ComputeBuffer FrontOrgVertices = new ComputeBuffer(frontMesh.vertexCount, 12);
            // One VerticesWeight per front vertex, so the buffer is sized by the front mesh and
            // uses the 40-byte stride.
            ComputeBuffer WeightBuffer = new ComputeBuffer(frontMesh.vertexCount, 40);

            BackOrgVertices.SetData(backOrgVerticesWorld);
            FrontOrgVertices.SetData(frontOrgVerticesWorld);

            Weights = new VerticesWeight[frontMesh.vertexCount];
            VerticesWeight[] veticesWeights = new VerticesWeight[frontMesh.vertexCount];
            // BindVertex reads the back and front world positions and writes one weight entry per
            // front vertex; it needs both vertex counts set below.
            kernelID = compShader.FindKernel("BindVertex");

            compShader.SetBuffer(kernelID, "BackVertices", BackOrgVertices);
            compShader.SetBuffer(kernelID, "FrontVertices", FrontOrgVertices);
            compShader.SetBuffer(kernelID, "Weights", WeightBuffer);
            compShader.SetInt("BackVertexCount", backMesh.vertexCount);
            compShader.SetInt("FrontVertexCount", frontMesh.vertexCount);
            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);

            compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

            WeightBuffer.GetData(veticesWeights);
            veticesWeights.CopyTo(Weights, 0);

            BackOrgVertices.Release();
            FrontOrgVertices.Release();
            WeightBuffer.Release();




            // BackVertexCount and FrontVertexCount are not set again here; ComputeShader.SetInt
            // applies to every kernel of the shader, so the values set for BindVertex still hold.
            kernelID = compShader.FindKernel("CalDistanceBetweenBackAndFront");
            distancesAmongNormal = new DistanceAmongNormal[frontOrgVerticesWorld.Length];
            DistanceAmongNormal[] tempdis = new DistanceAmongNormal[frontOrgVerticesWorld.Length];

            BackOrgVertices = new ComputeBuffer(backMesh.vertexCount, 12);
            FrontOrgVertices = new ComputeBuffer(frontMesh.vertexCount, 12);
            // Fresh buffers are made because the ones above were released; the same arrays are
            // uploaded again.
            WeightBuffer = new ComputeBuffer(frontMesh.vertexCount, 40);

            BackOrgVertices.SetData(backOrgVerticesWorld);
            FrontOrgVertices.SetData(frontOrgVerticesWorld);
            WeightBuffer.SetData(Weights);

            ComputeBuffer DisBuffer = new ComputeBuffer(frontMesh.vertexCount, 16);
            ComputeBuffer NormalBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
            // Normals are turned into world space to match the positions.
            NormalBuffer.SetData(NormalsToWorld(backMesh.normals, BackObject.transform));

            compShader.SetBuffer(kernelID, "BackVertices", BackOrgVertices);
            compShader.SetBuffer(kernelID, "FrontVertices", FrontOrgVertices);
            compShader.SetBuffer(kernelID, "Weights", WeightBuffer);
            compShader.SetBuffer(kernelID, "Distances", DisBuffer);
            compShader.SetBuffer(kernelID, "Normals", NormalBuffer);

            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);

            compShader.Dispatch(kernelID, GroupCount, GroupCount, 1);

            DisBuffer.GetData(tempdis);
            tempdis.CopyTo(distancesAmongNormal, 0);

            DisBuffer.Release();
            NormalBuffer.Release();

            BackOrgVertices.Release();
            FrontOrgVertices.Release();
            WeightBuffer.Release();


            BackOrgVertices = null;
            FrontOrgVertices = null;
            WeightBuffer = null;
            DisBuffer = null;



            verticesBuffer = null;
            ChangeMatrixBuffer = null;
            NormalBuffer = null;



            // From the next Update on, AttachDoubleMeshToSkin runs once per frame.
            StartAttach = true;
        }

        /// <summary>
        /// One attach step: AttachIteratively advances the back mesh, then AfterAttachBackMesh
        /// moves the front mesh. The finish flag is read after the step, so the step that finishes
        /// also gets the final normal adjustment.
        /// </summary>
        void AttachDoubleMeshToSkin()
        {
            if (!Initialized) return;
            if (!attachMeshScript.initialized) return;
            if (null == FrontObject || null == BackObject)
            {
                Debug.Log("Object is null");
                return;
            }

            attachMeshScript.AttachIteratively();
            bool lastTime = attachMeshScript.finish;
            this.AfterAttachBackMesh(lastTime);

            if (lastTime)
            {
                Debug.Log("finish");
                Initialized = false;
                lastTime = true;
                StartAttach = false;
                // The shader reference is dropped, so a new attach needs Init to load it again.
                compShader = null;

                // Called after the flags are cleared, so the callback may start a new Init and
                // attach.
                if(null!=finishCallBack) finishCallBack(obj, pendant, skins);
            }

            return;
        }

        /// <summary>
        /// Takes the current back vertices to world space, moves the front vertices from their
        /// StartAttachMesh world positions using the back movements and the bound weights,
        /// optionally adjusts them along back normals, then writes them back in front local space.
        /// </summary>
        void AfterAttachBackMesh(bool lastTime)
        {
            int kernelIdx = compShader.FindKernel("ChangeCordinate");
            int kernelIdx_1 = compShader.FindKernel("CalMov");
            int kernelIdx_2 = compShader.FindKernel("MoveFrontVertex");
            ComputeBuffer verticesBuffer, ChangeMatrixBuffer;
            var movements = new Vector3[backMesh.vertexCount];
            // The back movement buffer is sized by backMesh.vertexCount, so the array from the
            // attach component is uploaded into a buffer of that length.
            movements = attachMeshScript.movements;

            verticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
            ChangeMatrixBuffer = new ComputeBuffer(1, 64);
            // deal0 holds the current back positions and is read only in the final adjustment
            // below.
            var deal0 = new Vector3[backMesh.vertexCount];
            verticesBuffer.SetData(backMesh.vertices);
            ChangeMatrixBuffer.SetData(new Matrix4x4[] { BackObject.transform.localToWorldMatrix });
            compShader.SetBuffer(kernelIdx, "Vertices", verticesBuffer);
            compShader.SetBuffer(kernelIdx, "ChangeMatrix", ChangeMatrixBuffer);
            compShader.SetInt("VertexCount", backMesh.vertexCount);
            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);
            compShader.Dispatch(kernelIdx, GroupCount, GroupCount, 1);
            verticesBuffer.GetData(deal0);
            verticesBuffer.Release();
            ChangeMatrixBuffer.Release();

            // Despite its name this buffer holds Weights, hence the 40-byte stride.
            ComputeBuffer frontOrgVerticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 40);
            ComputeBuffer frontVerticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
            ComputeBuffer backVerticesBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
            var deal1 = new Vector3[frontMesh.vertexCount];
            // Starting from frontOrgVerticesWorld each frame means the result depends only on the
            // current back movement, not on earlier frames.
            frontOrgVerticesWorld.CopyTo(deal1, 0);
            frontOrgVerticesBuffer.SetData(Weights);
            frontVerticesBuffer.SetData(deal1);
            backVerticesBuffer.SetData(movements);
            compShader.SetBuffer(kernelIdx_2, "BackMoveVertices", backVerticesBuffer);
            compShader.SetBuffer(kernelIdx_2, "FrontVertices", frontVerticesBuffer);
            compShader.SetBuffer(kernelIdx_2, "Weights", frontOrgVerticesBuffer);
            compShader.SetInt("BackVertexCount", backMesh.vertexCount);
            compShader.SetInt("FrontVertexCount", frontMesh.vertexCount);
            compShader.SetInt("GroupWeight", GroupCount);
            compShader.SetInt("GroupHeight", GroupCount);
            compShader.Dispatch(kernelIdx_2, GroupCount, GroupCount, 1);
            frontVerticesBuffer.GetData(deal1);
            frontOrgVerticesBuffer.Release();
            frontVerticesBuffer.Release();
            backVerticesBuffer.Release();

            if (lastTime)
            {
                // Final step only: AdjustFrontAccordingNormal gets the fitted back positions, the
                // back normals in world space, the weights and the distances recorded before
                // attaching.
                var DisBuffer = new ComputeBuffer(distancesAmongNormal.Length, 16);

                var NormalBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
                var backBuffer = new ComputeBuffer(backMesh.vertexCount, 12);
                frontVerticesBuffer = new ComputeBuffer(frontMesh.vertexCount, 12);
                var WeightBuffer = new ComputeBuffer(frontMesh.vertexCount, 40);

                int kernelIdx1 = compShader.FindKernel("AdjustFrontAccordingNormal");
                DisBuffer.SetData(distancesAmongNormal);
                NormalBuffer.SetData(NormalsToWorld(backMesh.normals, BackObject.transform));
                backBuffer.SetData(deal0);
                frontVerticesBuffer.SetData(deal1);
                WeightBuffer.SetData(Weights);

                compShader.SetBuffer(kernelIdx1, "BackVertices", backBuffer);
                compShader.SetBuffer(kernelIdx1, "FrontVertices", frontVerticesBuffer);
                compShader.SetBuffer(kernelIdx1, "Normals", NormalBuffer);
                compShader.SetBuffer(kernelIdx1, "Weights", WeightBuffer);
                compShader.SetBuffer(kernelIdx1, "Distances", DisBuffer);
                compShader.Dispatch(kernelIdx1, GroupCount, GroupCount, 1);

                frontVerticesBuffer.GetData(deal1);


                DisBuffer.Release();
                NormalBuffer.Release();
                backBuffer.Release();
                frontVerticesBuffer.Release();
                WeightBuffer.Release();
            }

            // The front results are in world space; worldToLocalMatrix brings them back to the
            // front object's local space before they are written to the mesh.
            ComputeBuffer VerticesBuffer = new ComputeBuffer(deal1.Length, 12);
            ChangeMatrixBuffer = new ComputeBuffer(1, 64);
            VerticesBuffer.SetData(deal1);
            ChangeMatrixBuffer.SetData(new Matrix4x4[] { FrontObject.transform.worldToLocalMatrix });

            compShader.SetBuffer(kernelIdx, "Vertices", VerticesBuffer);
            compShader.SetBuffer(kernelIdx, "ChangeMatrix", ChangeMatrixBuffer);
            compShader.SetInt("VertexCount", frontMesh.vertexCount);
            // GroupWeight and GroupHeight are not set again here; the values set earlier in this
            // method still hold for every kernel.
            compShader.Dispatch(kernelIdx, GroupCount, GroupCount, 1);


            VerticesBuffer.GetData(deal1);
            frontMesh.vertices = deal1;

            ChangeMatrixBuffer.Release();
            VerticesBuffer.Release();

            // Recalculated every frame because the vertices changed; bounds keep culling in line
            // with the moved mesh.
            NormalSolver.RecalculateNormals(frontMesh, 60f);
            frontMesh.RecalculateBounds();

            frontOrgVerticesBuffer = null;
            frontVerticesBuffer = null;
            backVerticesBuffer = null;
            ChangeMatrixBuffer = null;
            VerticesBuffer = null;
        }

        /// <summary>
        /// Uses the transpose of worldToLocalMatrix, which is the inverse transpose of
        /// localToWorldMatrix, so normals stay perpendicular to surfaces under non-uniform scale.
        /// MultiplyVector ignores translation, and normalized restores unit length lost to scale; a
        /// zero normal stays zero.
        /// </summary>
        private static Vector3[] NormalsToWorld(Vector3[] normals, Transform t)
        {
            Matrix4x4 m = t.worldToLocalMatrix.transpose;
            Vector3[] result = new Vector3[normals.Length];
            for (int i = 0; i < normals.Length; i++) result[i] = m.MultiplyVector(normals[i]).normalized;
            return result;
        }

        public void Test1()
        {
            // With the same meshes and snapshots in place this restores the meshes instead of
            // taking new snapshots.
            Init(FrontObject, BackObject);
        }

        public void Test2()
        {
            // No arguments, so the current callback is kept and it will receive null values.
            StartAttachMesh();
        }
    }
}
