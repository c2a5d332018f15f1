/*
 * Re-skins the skinned mesh of Hairobj to a temporary bone hierarchy, lets a VirtualBoneSystem
 * move those bones, then bakes the deformed shape back into the mesh and rebinds it to its first
 * bones. Adaption drives the pass: it records world-space skin matrices for the current bones,
 * swaps the renderer to a cloned root, and BindPosForMeshVertex weights every vertex to its three
 * nearest bones by inverse-square distance. After AdjustVirtualBone, ChangeVBoneAdjustToVertex
 * skins each vertex with the moved bones into this component's local space. Adaption then restores
 * the first bones, weights and fresh bindposes, and destroys the clone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;


namespace HDAvatarEditer
{
    /// <summary>
    /// Stores a bone's current and origin local TRS plus parent-to-world and bind-pose matrices;
    /// the properties rebuild local and world matrices from these fields on each read.
    /// </summary>
    public struct BoneInfo
    {
        public string BoneName;
        public Vector3 LocalTranslate;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;
        public Matrix4x4 BoneParentMatrixToWorld;
        public Matrix4x4 OrginParentMatrixToWorld;
        public Matrix4x4 BindPoseForShapeMatrix;
        public Matrix4x4 BindPoseForAnimMatrix;
        public Matrix4x4 BPoseForShapeWithoutModelBone;
        public Vector3 OriginTranslation;
        public Quaternion OriginRotation;
        public Vector3 OriginScale;
        /// <summary>
        /// Built fresh from LocalTranslate, LocalRotation and LocalScale on every read, so edits to
        /// those fields show up immediately.
        /// </summary>
        public Matrix4x4 BoneLocalMatrix
        {
            
            get
            {
                return Matrix4x4.TRS(LocalTranslate, LocalRotation, LocalScale);
            }
            
        }
        public Matrix4x4 OrginBoneLocalMatrix
        {
            get
            {
                return Matrix4x4.TRS(OriginTranslation,OriginRotation,OriginScale);
            }
        }
        /// <summary>
        /// Parent times local: a point in bone space is first placed by the bone's own TRS, then
        /// carried to world by BoneParentMatrixToWorld.
        /// </summary>
        public Matrix4x4 BoneMatrixToWorld
        {
            get
            {
                return BoneParentMatrixToWorld*BoneLocalMatrix;
            }
        }
        /// <summary>
        /// Same composition as BoneMatrixToWorld, but from the origin parent matrix and the origin
        /// TRS, so current and origin poses can be compared.
        /// </summary>
        public  Matrix4x4 OrginBoneMatrixToWorld
        {
            get
            {
                return OrginParentMatrixToWorld * OrginBoneLocalMatrix;
            }
        }
    }


    public class SelfAdaptionSystem : MonoBehaviour
    {
        
        /// <summary>
        /// Holds the skinned mesh being re-skinned; Adaption reads its MirrorSkeletonRenderer and
        /// RootBone and adds a VirtualBoneSystem to its GameObject.
        /// </summary>
        public MirrorSkeleton Hairobj = null;

        /// <summary>
        /// Hierarchy cloned as the temporary root for the re-skin; while it is null, Adaption does
        /// nothing.
        /// </summary>
        public Transform ExtraBoneForModify = null;
        public string TestBoneName = "TestHair_04";
       
        public VirtualSkeleton VirtualSkin = null;

        /// <summary>
        /// Assigned only inside Adaption, so UpdateVBoneSys works only after an Adaption call that
        /// had ExtraBoneForModify set.
        /// </summary>
        private VirtualBoneSystem VBoneSys = null;



        public bool IsUpdateAdationForFrame { get; set; }

        public RetargetAvatar Role { get; set; }
        /// <summary>
        /// Number of nearest bones each vertex is weighted to; FindNearestBoneForMesh reads this
        /// many entries, so the renderer needs at least three bones.
        /// </summary>
        public const int VERTEXBINDBONE_COUNT = 3;
        /// <summary>
        /// Slot count of a Unity BoneWeight; GetBoneWeight pads the unused fourth slot with index 0
        /// and weight 0.
        /// </summary>
        public const int MAX_VERTEXBONE_COUNT = 4;
        
        /// <summary>
        /// Replaces the bone list with every Transform under NewRootBone, root first, in
        /// GetComponentsInChildren order; bone indices in weights and bindposes refer to that order
        /// from then on.
        /// </summary>
        private void ChangeToNewBones(SkinnedMeshRenderer Render,Transform NewRootBone)
        {
           var allnewbones = NewRootBone.GetComponentsInChildren<Transform>();
           Render.bones = allnewbones;
           Render.rootBone = NewRootBone;
        }

        /// <summary>
        /// Linear search that returns the first Transform with a matching name, or null when none
        /// matches.
        /// </summary>
        private Transform FindBoneByName(Transform[] bones,string BoneName)
        {
            foreach (var item in bones)
            {
                if(item.name == BoneName)
                {
                    return item;
                }
            }
            return null;
        }
        private struct VertexDistanceInfo
        {
            public string BoneName;
            public float  Distance;
        }

        /// <summary>
        /// Inverse-square distance weights, normalised to sum to 1. For example, distances 1, 2 and
        /// 4 give 1, 0.25 and 0.0625, which sum to 1.3125, so the weights are about 0.762, 0.190
        /// and 0.048.
        /// </summary>
        private BoneWeight GetBoneWeight(int vertexindex,SkinnedMeshRenderer meshRender,List<VertexDistanceInfo> Vertexinfos)
        {
            
            BoneWeight newWeight = new BoneWeight();
            float distanceSum = 0f;
            List<KeyValuePair<int, float>> boneweights = new List<KeyValuePair<int, float>>();
            for (int i = 0; i < Vertexinfos.Count; i++)
            {
                // Sum of 1/d² over the chosen bones; it is the divisor that makes the weights add
                // up to 1.
                distanceSum += 1/Mathf.Pow(Vertexinfos[i].Distance,2f);
            }
            var tempweights = new List<float>();

            for (int i = 0; i < Vertexinfos.Count;i++ )
            {
                    // Looks the bone up by name in the renderer's current bone list, so the index
                    // follows the order ChangeToNewBones set.
                    var boneIndex = GetBoneIndexInMeshRender(meshRender, Vertexinfos[i].BoneName);
                    var weight = 1 / Mathf.Pow(Vertexinfos[i].Distance, 2f) / distanceSum;
                    boneweights.Add(new KeyValuePair<int, float>(boneIndex, weight));
                    tempweights.Add(weight);
            }

            // Pads up to four entries so the fixed boneIndex0..3 assignments below always find
            // data.
            for (int j = Vertexinfos.Count; j < MAX_VERTEXBONE_COUNT;j++ )
            {
                boneweights.Add(new KeyValuePair<int, float>(0, 0f));
            }

            newWeight.boneIndex0 = boneweights[0].Key;
            newWeight.weight0    = boneweights[0].Value;
            newWeight.boneIndex1 = boneweights[1].Key;
            newWeight.weight1    = boneweights[1].Value;
            newWeight.boneIndex2 = boneweights[2].Key;
            newWeight.weight2    = boneweights[2].Value;
            newWeight.boneIndex3 = boneweights[3].Key;
            newWeight.weight3    = boneweights[3].Value;
           
            
            return newWeight;
        }

        /// <summary>
        /// OldMatrixes must be the world-space skin matrices (bone localToWorld times bindpose) of
        /// the bones the mesh had before ChangeToNewBones. They let each vertex's old drawn
        /// position be rebuilt while the renderer already points to the new bones.
        /// </summary>
        private void BindPosForMeshVertex(SkinnedMeshRenderer meshRender,Transform biproot,Matrix4x4[] OldMatrixes)
        {
            if(biproot == null || meshRender == null)
            {
                UnityEngine.Debug.LogError("the biproot or meshrender is null");
                return;
            }
            // Times the nearest-bone search and the vertex loop, but only the loop time is logged,
            // because the watch is reset in between.
            Stopwatch  mywatch = new Stopwatch();
            mywatch.Start();
            // Distances are measured against meshRender.bones, which at this point are already the
            // new bones.
            var BestBones = FindNearestBoneForMesh(meshRender, meshRender.bones,OldMatrixes);
            mywatch.Stop();
            mywatch.Reset();
            mywatch.Start();
            BoneWeight[] newBoneweights = new BoneWeight[meshRender.sharedMesh.vertexCount];
            Vector3[] newmeshVertices   = new Vector3[meshRender.sharedMesh.vertexCount];
            for (int i = 0; i < meshRender.sharedMesh.vertexCount;i++ )
            {

                BoneWeight newWeight = GetBoneWeight(i, meshRender, BestBones[i]);
                newBoneweights[i] = newWeight;
                var pos = meshRender.sharedMesh.vertices[i];

                // Moves the old skinned world position into the renderer's local space, so the new
                // vertex starts where it was drawn before.
                newmeshVertices[i] = meshRender.transform.worldToLocalMatrix.MultiplyPoint(ChangeMeshVertextoWorld(pos, meshRender.sharedMesh.boneWeights[i], OldMatrixes));
                
            }
            mywatch.Stop();
            UnityEngine.Debug.Log("loopvertexcount:"+mywatch.ElapsedMilliseconds);
            // Edits a copy, so the source mesh keeps its data; the copy replaces sharedMesh at the
            // end.
            Mesh NewMesh = GameObject.Instantiate(meshRender.sharedMesh);

            
            var worldToOldLocalMatrix = meshRender.transform.localToWorldMatrix;
            // Own bone for mesh matrixes
            List<Matrix4x4> newmeshBindPoses = new List<Matrix4x4>();
            for (int i = 0; i < meshRender.bones.Length;i++ )
            {
                Matrix4x4 newMatrix = new Matrix4x4();
                // Each bindpose is bone.worldToLocal times the renderer's localToWorld. With the
                // bones as they stand now, the bindpose cancels the bone's current transform, so
                // the mesh draws unchanged until a bone moves.
                newMatrix = meshRender.bones[i].worldToLocalMatrix*worldToOldLocalMatrix;
                newmeshBindPoses.Add(newMatrix);
            }
            NewMesh.bindposes = newmeshBindPoses.ToArray();
            NewMesh.boneWeights = newBoneweights;
            NewMesh.vertices = newmeshVertices;
            meshRender.sharedMesh = NewMesh;
        }

        /// <summary>
        /// Scans every bone and returns the index of the last one with the name, or -1 when none
        /// matches.
        /// </summary>
        private int GetBoneIndexInMeshRender(SkinnedMeshRenderer render,string Bonename)
        {
            int result = -1;
            for (int i = 0; i < render.bones.Length;i++ )
            {
                if(render.bones[i].name == Bonename)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each vertex index to its three nearest bones in world space, nearest first.
        /// Vertices are placed by skinning with Oldmatrixes, and bones by their Transform
        /// positions.
        /// </summary>
        private Dictionary<int, List<VertexDistanceInfo>> FindNearestBoneForMesh(SkinnedMeshRenderer render,Transform[] Hairbones,Matrix4x4[] Oldmatrixes)
        {
            Dictionary<int,List<VertexDistanceInfo>> result = new Dictionary<int, List<VertexDistanceInfo>>();
            var meshVertices = render.sharedMesh.vertices;
            for (int i = 0; i < meshVertices.Length; i++)
            {
                Vector3 VertexPosInWorld = ChangeMeshVertextoWorld(meshVertices[i], render.sharedMesh.boneWeights[i], Oldmatrixes);


                List<VertexDistanceInfo> neastinfo = new List<VertexDistanceInfo>();

                foreach (var item in Hairbones)
                {
                    VertexDistanceInfo dinfo = new VertexDistanceInfo();
                    dinfo.BoneName = item.name;
                    dinfo.Distance = Vector3.Distance(VertexPosInWorld, item.transform.position); ;
                    neastinfo.Add(dinfo);
                }

                // Sorts ascending by distance; List.Sort does not keep a fixed order among equal
                // distances.
                neastinfo.Sort((a, b) => a.Distance > b.Distance ? 1 : a.Distance < b.Distance ? -1 : 0);

                List<VertexDistanceInfo> nearestInfo = new List<VertexDistanceInfo>();
                for (int j = 0; j < VERTEXBINDBONE_COUNT; j++)
                {
                    nearestInfo.Add(neastinfo[j]);
                }
                result.Add(i, nearestInfo);
            }
            return result;
        }

        /// <summary>
        /// Linear blend skinning: each of the four matrices transforms the point, and the results
        /// are summed by weight. With weights 0.5, 0.5, 0 and 0 the result is the midpoint of the
        /// first two transformed points.
        /// </summary>
        private Vector3 ChangeMeshVertextoWorld(Vector3 VPosInMesh,BoneWeight bw,Matrix4x4[] matrixs)
        {
            int id0 = Mathf.Clamp(bw.boneIndex0, 0, matrixs.Length);
            int id1 = Mathf.Clamp(bw.boneIndex1, 0, matrixs.Length);
            int id2 = Mathf.Clamp(bw.boneIndex2, 0, matrixs.Length);
            int id3 = Mathf.Clamp(bw.boneIndex3, 0, matrixs.Length);

            float wei0 = bw.weight0;
            float wei1 = bw.weight1;
            float wei2 = bw.weight2;
            float wei3 = bw.weight3;

            var vertexPos = matrixs[id0].MultiplyPoint(VPosInMesh) * wei0 + matrixs[id1].MultiplyPoint(VPosInMesh) * wei1 +
                            matrixs[id2].MultiplyPoint(VPosInMesh) * wei2 + matrixs[id3].MultiplyPoint(VPosInMesh) * wei3;
            return vertexPos;
        }


        /// <summary>
        /// Bakes the current skinned pose into the vertices. Skin matrices are the current bone
        /// transforms times the mesh's bindposes, and each skinned world position is written in the
        /// local space of this component's Transform. The matrix count comes from Hairobj's
        /// renderer, which is the renderer Adaption passes in.
        /// </summary>
        private void ChangeVBoneAdjustToVertex(SkinnedMeshRenderer MeshRender)
        {
            int VertexCount = MeshRender.sharedMesh.vertexCount;
            var newPosInMesh = new Vector3[VertexCount];
            var Bonematrixs = new Matrix4x4[Hairobj.MirrorSkeletonRenderer.bones.Length];
            for (int i = 0;i < Bonematrixs.Length;i++ )
            {
                var bindpose = MeshRender.sharedMesh.bindposes[i];
                var localToWorld = MeshRender.bones[i].transform.localToWorldMatrix;
                Bonematrixs[i] = localToWorld * bindpose;

            }
            for (int i = 0;i < newPosInMesh.Length; i++)
            {
                var bw = MeshRender.sharedMesh.boneWeights[i];
                var posInMesh = MeshRender.sharedMesh.vertices[i];
                Vector3 VertexPosInWorld = ChangeMeshVertextoWorld(posInMesh, bw, Bonematrixs);
                Vector3 VertexPosInBonelocal = base.transform.worldToLocalMatrix.MultiplyPoint(VertexPosInWorld);
                newPosInMesh[i] = VertexPosInBonelocal;
            }
            // Writes into sharedMesh; within Adaption this is the copy made by
            // BindPosForMeshVertex.
            MeshRender.sharedMesh.vertices = newPosInMesh;
        }

        #region SelfAdation Bones 
        /// <summary>
        /// Runs only when ExtraBoneForModify is set, and the order matters. World skin matrices
        /// must be taken before the bone swap, vertices must be rebound before VirtualBoneSystem
        /// moves bones, and the deformed shape must be baked before the first bones are restored.
        /// </summary>
        public void Adaption(bool  isNeedUpdateLater,bool IsUpdateForAnim, string RoleType = "Woman")
        {
           
            // Original weights and bone array, kept to restore the renderer once the temporary
            // bones are gone.
            var myweights = Hairobj.MirrorSkeletonRenderer.sharedMesh.boneWeights;
           
            var bones = Hairobj.MirrorSkeletonRenderer.bones;
            if (ExtraBoneForModify != null)
            {
                GameObject newroot = GameObject.Instantiate(ExtraBoneForModify.gameObject);
                newroot.name = ExtraBoneForModify.name;
                newroot.transform.parent = Hairobj.transform;
                // Copies the current root's local TRS so the clone starts at the same place under
                // Hairobj.
                newroot.transform.localPosition = Hairobj.RootBone.transform.localPosition;
                newroot.transform.localRotation = Hairobj.RootBone.transform.localRotation;
                newroot.transform.localScale = Hairobj.RootBone.transform.localScale;


                var BindPosesToWorld = new List<Matrix4x4>();
                int boneindex = 0;
                foreach (Transform eachbone in Hairobj.MirrorSkeletonRenderer.bones)
                {
                    var bindmatrix = Hairobj.MirrorSkeletonRenderer.sharedMesh.bindposes[boneindex];
                    // World-space skin matrix per original bone, used to rebuild each vertex's
                    // drawn position after the bones are swapped.
                    var newMatrix = eachbone.localToWorldMatrix * bindmatrix;
                    BindPosesToWorld.Add(newMatrix);
                    ++boneindex;
                }

                var Oldroot = Hairobj.RootBone.transform;
                ChangeToNewBones(Hairobj.MirrorSkeletonRenderer, newroot.transform);

               

                BindPosForMeshVertex(Hairobj.MirrorSkeletonRenderer, newroot.transform,BindPosesToWorld.ToArray());
                
                newroot.name = "myhairrootbone";
                Hairobj.RootBone = newroot;
                // The component is added to Hairobj's GameObject and stays there after this
                // method; its fields are set before Init and AdjustVirtualBone run.
                VBoneSys = Hairobj.gameObject.AddComponent<VirtualBoneSystem>();
                VBoneSys.iSupadate = false;
                VBoneSys.TestBoneName = TestBoneName;
                VBoneSys.Mirror = Hairobj;
                VBoneSys.Virtual = VirtualSkin;
                VBoneSys.Role = Role;

                VBoneSys.Init(RoleType);
                
                VBoneSys.AdjustVirtualBone();
                var allnewbones = newroot.GetComponentsInChildren<Transform>();
                
                // Bakes the pose left by AdjustVirtualBone into the vertices while the renderer
                // still uses the clone's bones.
                ChangeVBoneAdjustToVertex(Hairobj.MirrorSkeletonRenderer);
                    
                ChangeToNewBones(Hairobj.MirrorSkeletonRenderer, Oldroot);
                Hairobj.RootBone = Oldroot.gameObject;
                Hairobj.MirrorSkeletonRenderer.bones = bones;
                // Vertices were baked in this Transform's local space, so bindposes built from
                // bone.worldToLocal times this matrix make the mesh show the baked shape under the
                // first bones as they stand now.
                var BoneCombineMatrix = base.transform.localToWorldMatrix;
                // current bone Combine Models bindpose and modelbone transform 
                Hairobj.MirrorSkeletonRenderer.sharedMesh.boneWeights = myweights;
                // Set Back myBone matrix
                var modelbindpose = new List<Matrix4x4>();
                for (int i = 0; i < Hairobj.MirrorSkeletonRenderer.bones.Length; i++)
                {
                    Matrix4x4 newMatrix = new Matrix4x4();
                    newMatrix = Hairobj.MirrorSkeletonRenderer.bones[i].worldToLocalMatrix * BoneCombineMatrix;
                    modelbindpose.Add(newMatrix);
                }
                Hairobj.MirrorSkeletonRenderer.sharedMesh.bindposes = modelbindpose.ToArray();
                // Removes the clone at once; by this point the renderer's bones and root have been
                // switched back to the first hierarchy.
                UnityEngine.GameObject.DestroyImmediate(newroot);

            }
           
        }


        /// <summary>
        /// Re-runs AdjustVirtualBone only; it does not re-bake vertices or bindposes.
        /// </summary>
        public void UpdateVBoneSys()
        {
            VBoneSys.AdjustVirtualBone();
        }
        #endregion
    }

}
