/*
 * Snaps this object to the nearest vertex of a set of skinned meshes and keeps it there as they
 * animate. SegmentateVertexToContent first fills a uniform grid of boxes with the vertices of
 * submesh 1 of the eligible renderers. FindNearestPointInSkinMesh then maps a world point into the
 * first renderer's local space, picks the non-empty box or boxes nearest to it and the closest
 * vertex in them, and stores that vertex in vertexInfoForBind. Once isAttachFinished is set,
 * LateUpdate calls UpdatePos every frame, which gathers renderers from ObjToAttach and recomputes
 * that vertex's skinned world position on the CPU. Each vertex records only its renderer's
 * position in the array, so the renderer order must match between grid building and UpdatePos.
 */
using UnityEngine;
using System.Collections.Generic;
using VertexIndexInfo = VirtualBoneSystem.VertexIndexInfo;
using ObjTransformData = VirtualBoneSystem.ObjTransformData;
namespace HDAvatarEditer {
    public class DynamicAttachObj : MonoBehaviour
    {
        /// <summary>
        /// One grid entry: point is the vertex in its mesh's local space, index is its slot in that
        /// mesh's vertex array, and skinIndex is the renderer's position in the array given to
        /// SegmentateVertexToContent.
        /// </summary>
        public struct vetexInfo
        {
            public Vector3 point;
            public int index;
            public int skinIndex;
        }
        /// <summary>
        /// An axis-aligned grid cell from its minimum to its maximum corner. Because it is a struct
        /// holding a List reference, a copy read out of boxlistforVertex still adds to the same
        /// shared vertex list.
        /// </summary>
        public struct Box
        {
            public Vector3 lefDownCorner;
            public Vector3 rightUpCorner;
            public List<vetexInfo> vetex;
        }

        private Vector3 attachpoint = new Vector3();
        public GameObject ObjToAttach = null;
        /// <summary>
        /// Flattened grid of splitSize cubed boxes, ordered x-major then y then z, so a cell (x, y,
        /// z) sits at x*splitSize*splitSize + y*splitSize + z.
        /// </summary>
        public List<Box> boxlistforVertex = new List<Box>();
        /// <summary>
        /// Cells per axis; the default of 5 gives 125 boxes.
        /// </summary>
        public int splitSize = 5;
        private Vector3 MinVectorInMesh = new Vector3();
        private Vector3 PieceInMesh = new Vector3();

        private Vector3 OrginPos = new Vector3();
        private Vector3 TmpAngle = Vector3.zero;
        /// <summary>
        /// Result of the last nearest-vertex search, which UpdatePos reads every frame.
        /// </summary>
        private VertexIndexInfo vertexInfoForBind = new VertexIndexInfo();
        public bool isAttaching 
        {
            get;
            set;
        }
        /// <summary>
        /// Only this flag is read here; it gates the per-frame repositioning in LateUpdate.
        /// </summary>
        public bool isAttachFinished 
        {
            get;
            set;
        }
        public void FindNearestPointInSkinMesh(SkinnedMeshRenderer[] skins,Transform AttachPointTrans,out VertexIndexInfo vertexinfo)
        {
            vertexinfo = new VertexIndexInfo();
            attachpoint = AttachPointTrans.position ;
            
            // The search runs in the first renderer's local space, the same space the grid bounds
            // came from. The position used is the world position of AttachPointTrans.
            Vector3 inSkinPoint = skins[0].transform.worldToLocalMatrix.MultiplyPoint(attachpoint);
            attachpoint = inSkinPoint;
            // May return several boxes when their centres tie in distance, or none when the grid
            // is empty.
            List<Box> boxes = FindboxInBoxList(inSkinPoint);
            
            // Yields skinIndex and VertexIndexInSkin of -1 when no candidate vertex was found.
            vertexinfo = FindNearestVertex(boxes,inSkinPoint);
            vertexInfoForBind = vertexinfo;
            
            
        }
        

		public void UpdatePos()
        {
            
			// Sharing the avatar's parent puts this object beside the avatar in the hierarchy; the
			// world position set below is unaffected by the parent.
			transform.parent = ObjToAttach.transform.parent;
            List<RolePartObj> models = ObjToAttach.GetComponent<RetargetAvatar>().ModelsInBody;
			List<SkinnedMeshRenderer> skinrenders = new List<SkinnedMeshRenderer>();
            // Takes the first SkinnedMeshRenderer under each part model, in ModelsInBody order, so
            // that skinIndex values index the same renderers as when the grid was built.
            foreach(RolePartObj obj in models)
            {
                SkinnedMeshRenderer trans = obj.model.GetComponentInChildren<SkinnedMeshRenderer>();
                skinrenders.Add(trans);
            }
            ObjTransformData data = UpdateAttachPos(vertexInfoForBind, skinrenders.ToArray());
            // Only the position is applied; the rotation computed from the normal is discarded
            // here.
            transform.position = data.Position;
            
        }
        /// <summary>
        /// Linear blend skinning on the CPU: each bone's localToWorldMatrix times its bind pose
        /// maps the mesh-space vertex into world space, and the four results are blended by the
        /// bone weights. Calling it after animation, as LateUpdate does, keeps it in step with the
        /// posed bones.
        /// </summary>
        public ObjTransformData UpdateAttachPos(VertexIndexInfo info,SkinnedMeshRenderer[] skins)
        {
            Vector3 vertex = new Vector3();
			SkinnedMeshRenderer skin = skins[info.skinIndex];
			vertex = skin.sharedMesh.vertices[info.VertexIndexInSkin];

			BoneWeight bw = new BoneWeight();
            bw = skin.sharedMesh.boneWeights[info.VertexIndexInSkin];
            // Assigns a fresh color array to the shared mesh, so the chosen vertex is green and
            // every other vertex gets the default all-zero color.
            Color[] colors = new Color[skin.sharedMesh.vertexCount];
            colors[info.VertexIndexInSkin] = Color.green;
            skin.sharedMesh.colors = colors;
            Transform b0 = skin.bones[bw.boneIndex0];
            Transform b1 = skin.bones[bw.boneIndex1];
            Transform b2 = skin.bones[bw.boneIndex2];
            Transform b3 = skin.bones[bw.boneIndex3];
            Matrix4x4 m0 = b0.localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex0];
            Matrix4x4 m1 = b1.localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex1];
            Matrix4x4 m2 = b2.localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex2];
            Matrix4x4 m3 = b3.localToWorldMatrix * skin.sharedMesh.bindposes[bw.boneIndex3];
            Vector3 v3 = m0.MultiplyPoint(vertex) * bw.weight0 + m1.MultiplyPoint(vertex) * bw.weight1 + m2.MultiplyPoint(vertex) * bw.weight2 + m3.MultiplyPoint(vertex) * bw.weight3;
            
            Vector3 nor = skin.sharedMesh.normals[info.VertexIndexInSkin];
            // The normal is blended the same way with MultiplyVector, which drops translation;
            // LookRotation below then makes its forward axis point along this normal.
            nor = m0.MultiplyVector(nor) * bw.weight0 + m1.MultiplyVector(nor) * bw.weight1 + m2.MultiplyVector(nor) * bw.weight2 + m3.MultiplyVector(nor) * bw.weight3;
            ObjTransformData data = new ObjTransformData();
            Vector3 vu = Vector3.Cross(Vector3.up,nor);
            Vector3 vv = Vector3.Cross(vu,Vector3.up);
            Quaternion rotation = Quaternion.LookRotation(nor);
            data.Position = v3;    
            data.Rotation = rotation;
            data.Scale = Vector3.one;
            return data;
        }
        /// <summary>
        /// Unskinned counterpart of UpdateAttachPos: it moves the raw vertex and normal through the
        /// renderer's own transform and ignores bones, so it gives the bind-pose location.
        /// </summary>
        public ObjTransformData GetAttachPosition(VertexIndexInfo info,SkinnedMeshRenderer[] skins)
        {
            SkinnedMeshRenderer skin = skins[info.skinIndex];
            Vector3 vertex = skin.sharedMesh.vertices[info.VertexIndexInSkin];
            Vector3 vertexPos = skin.gameObject.transform.localToWorldMatrix.MultiplyPoint(vertex);
            
            Vector3 normal = skin.sharedMesh.normals[info.VertexIndexInSkin];
            normal = skin.transform.localToWorldMatrix.MultiplyVector(normal);
            ObjTransformData data = new ObjTransformData();
            data.Position = vertexPos;
            Quaternion rotation = Quaternion.LookRotation(normal);
            data.Scale = Vector3.one;
            data.Rotation = rotation;
            Color[] colors = new Color[skin.sharedMesh.vertexCount];
            colors[info.VertexIndexInSkin] = Color.green;
            skin.sharedMesh.colors = colors;
            return data;

        }

        /// <summary>
        /// Walks up the parent chain recursively and returns the root transform, or the object
        /// itself when it has no parent.
        /// </summary>
        public Transform GetTopParent(Transform obj)
        {
            if (obj.parent == null)
            {
                return obj;
            }
            else
            {
                return GetTopParent(obj.parent);
            }
        }
        public void SegmentateVertexToContent(SkinnedMeshRenderer[] skinrenders)
        {
            // The grid is built only once; later calls keep the existing boxes even if different
            // renderers are passed.
            if(boxlistforVertex.Count > 0)
            {
                return;
            }
            float xmin = 10000000;
            float xmax = -10000000;
            float ymin = 10000000;
            float ymax = -10000000;
            float zmin = 10000000;
            float zmax = -10000000;
            // Bounds come from mesh-local vertex positions of every renderer not tagged OITModel,
            // pooled as if all meshes shared one space.
            foreach (var skins in skinrenders)
            {
				if ( skins.gameObject.tag == "OITModel")
				{
					continue;
				}
                Vector3[] Vertexs = skins.sharedMesh.vertices;
                foreach (var v in Vertexs)
                {
                    if (v.x < xmin) xmin = v.x;
                    if (v.x > xmax) xmax = v.x;
                    if (v.y < ymin) ymin = v.y;
                    if (v.y > ymax) ymax = v.y;
                    if (v.z < zmin) zmin = v.z;
                    if (v.z > zmax) zmax = v.z;
                }

            }
            // Cell size per axis. For example, x from -1 to 4 with splitSize 5 gives xdis 1.
            float xdis = (xmax - xmin) / splitSize;
            float ydis = (ymax - ymin) / splitSize;
            float zdis = (zmax - zmin) / splitSize;
            
            float tmpx = xmin;
            float tmpy = ymin;
            float tmpz = zmin;
            
            // The loop nesting (x outer, z inner) produces the same order as the trueIndex formula
            // below.
            for (int i = 0; i < splitSize; i++)
            {
                tmpy = ymin;
                for (int j = 0; j < splitSize; j++)
                {
                    tmpz = zmin;
                    for (int k = 0; k < splitSize; k++)
                    {
                        Box box;
                        box.vetex = new List<vetexInfo>();
                        box.lefDownCorner = new Vector3(tmpx,tmpy,tmpz);
                        box.rightUpCorner = new Vector3(tmpx+xdis,tmpy+ydis,tmpz+zdis);
                        tmpz += zdis;
                        boxlistforVertex.Add(box);
                    }
                    tmpy += ydis;

                }
                tmpx += xdis;
            }
            
            MinVectorInMesh = new Vector3(xmin, ymin, zmin);
            PieceInMesh = new Vector3(xdis, ydis, zdis);

            for (int m = 0; m < skinrenders.Length; m++)
            {
                var skins = skinrenders[m];
				if ( skins.gameObject.tag == "OITModel")
				{
					continue;
				}
                // Renderers with a single material or named Head are skipped, and only vertices
                // referenced by submesh 1 are indexed.
                if(skins.sharedMaterials.Length <= 1 || skins.gameObject.name == "Head")
                {
                    continue;
                }
                int[] indices = skins.sharedMesh.GetIndices(1);
                List<int> indexList = new List<int>();
                foreach (int index in indices)
                {
                    // Contains makes this deduplication quadratic in the index count, but each
                    // vertex enters the grid once.
                    if(!indexList.Contains(index))
                    {
                       indexList.Add(index);
                    }
                }
                Vector3[] Vertexs = skins.sharedMesh.vertices;
                
                
                for (int i = 0; i < indexList.Count; i++)
                {
                    int index = indexList[i];
                    Vector3 v = Vertexs[index];
                    Vector3 tmpVector =  v - new Vector3(xmin, ymin, zmin);
                    tmpVector.x /= xdis;
                    tmpVector.y /= ydis;
                    tmpVector.z /= zdis;
                    // Truncation picks the cell. With xmin -1 and xdis 1, x = 1.3 gives 2.3, so
                    // conx is 2; x = 4, the maximum, gives 5, which the clamp below pulls back
                    // into cell 4.
                    int conx = (int)tmpVector.x;
                    int cony = (int)tmpVector.y;
                    int conz = (int)tmpVector.z;
                    conx = Mathf.Min(conx,splitSize-1);
                    cony = Mathf.Min(cony,splitSize-1);
                    conz = Mathf.Min(conz,splitSize-1);
                    int trueIndex = conx * ( splitSize * splitSize ) +  cony * splitSize + conz;
                    vetexInfo info;
                    info.index = index;
                    info.point = v;
                    info.skinIndex = m;
                    // An out-of-range cell logs an error and stops indexing the rest of this
                    // renderer's vertices.
                    if(trueIndex >= boxlistforVertex.Count || trueIndex < 0)
                    {
                        Debug.Log("ERROR : trueIndex max:" + trueIndex);
                        break;
                    }
                    boxlistforVertex[trueIndex].vetex.Add(info);
                }

            }
        }

        /// <summary>
        /// Compares pos with the centre of each non-empty box and returns every box whose centre
        /// distance equals the smallest one. Empty boxes record -1 so that mins stays aligned with
        /// boxlistforVertex.
        /// </summary>
        public List<Box> FindboxInBoxList(Vector3 pos)
        {
            List<Box> boxes = new List<Box>();
            List<float> mins = new List<float>();
            float min = -1;
            foreach (var box in boxlistforVertex)
            {
                if(box.vetex.Count == 0)
                {
                    mins.Add(-1);
                    continue;
                }
                Vector3 pointCenter = (box.lefDownCorner + box.rightUpCorner) / 2;
                if(min < 0)
                {
                    min = (pos - pointCenter).magnitude;
                    mins.Add(min);
                }
                else
                {
                    float tmp = (pos - pointCenter).magnitude;
                    if(tmp < min)
                    {
                        min = tmp;
                    }
                    mins.Add(tmp);
                }          
            }
            List<int> indexs = new List<int>();
            for (int i = 0; i < mins.Count;i ++  )
            {
                // The >= 0 check keeps empty boxes out when min is still -1, so an empty grid
                // returns an empty list.
                if(mins[i] == min && mins[i] >= 0)
                {
                    boxes.Add(boxlistforVertex[i]);
                }
            }
            return boxes;
        }

        
        /// <summary>
        /// Returns the box at trueindex or, if it is empty, the next non-empty box after it; past
        /// the end it returns a box with a null list, which FindNearestVertex skips.
        /// </summary>
        public Box Getbox(int trueindex)
        {
            if(trueindex >= boxlistforVertex.Count || trueindex < 0)
            {
                Debug.Log("ERROR : trueIndex max:" + trueindex);
                Box tmpbox = new Box();
                tmpbox.vetex = null;
                return tmpbox;
            }
            Box TBox = boxlistforVertex[trueindex];
            if(TBox.vetex.Count == 0)
            {
                return Getbox(trueindex+1);
            }
            else
            {
                return TBox;
            }
        }
        public VertexIndexInfo FindNearestVertex(List<Box> boxes,Vector3 pos)
        {
            VertexIndexInfo info = new VertexIndexInfo();
            info.skinIndex = -1;
            info.VertexIndexInSkin = -1;
            if(boxes == null)
            {
                return info;
            }
            // A negative min marks that no vertex has been measured yet, so the first one seeds
            // it.
            float min  = -1;
            foreach(var TBox in boxes)
            {
                if(TBox.vetex == null)
                    continue;
                foreach(var p in TBox.vetex)
                {
                    if(min < 0)
                    {
                        min = (pos - p.point).magnitude;
                        info.skinIndex = p.skinIndex;
                        info.VertexIndexInSkin = p.index;
                    }
                    else
                    {
                        float tmp = (pos - p.point).magnitude;
                        if(tmp < min)
                        {
                            info.skinIndex = p.skinIndex;
                            info.VertexIndexInSkin = p.index;
                            min = tmp;
                        }
                    }
                }
                return info;
            }
            return info;
            
        }
        /// <summary>
        /// Runs after animation has posed the bones each frame, so the skinned position matches the
        /// rendered mesh.
        /// </summary>
        public void LateUpdate()
        {
            if(isAttachFinished)
                UpdatePos();

        }
        /// <summary>
        /// Places the three axes as matrix columns, a frame-to-world rotation, and returns its
        /// inverse, which maps world directions into that frame.
        /// </summary>
        public Matrix4x4 BuildRotationMatrix(Vector3 xaxis, Vector3 yaxis, Vector3 zaxis)
        {
            Matrix4x4  wmForRotation = new Matrix4x4();
            Matrix4x4 camera2worldMatrix = new Matrix4x4();
            camera2worldMatrix.SetColumn(0, new Vector4(xaxis.x, xaxis.y, xaxis.z, 0f));
            camera2worldMatrix.SetColumn(1, new Vector4(yaxis.x, yaxis.y, yaxis.z, 0f));
            camera2worldMatrix.SetColumn(2, new Vector4(zaxis.x, zaxis.y, zaxis.z, 0f));
            camera2worldMatrix.SetColumn(3, new Vector4(0f, 0f, 0f, 1f));
            Matrix4x4 world2cameraMatrix = camera2worldMatrix.inverse;
            wmForRotation = world2cameraMatrix;
            return wmForRotation;
        }

        


    }
}
