/*
 * Edits an avatar's body in real time from weighted mesh-delta IDs together with bone offsets. The
 * IDs are dmaps, which have a fatty and a thin side, or morphs. Cache loads missing delta
 * resources, then collects the skeleton from the root bone into ModifiedBoneInfos. It then builds
 * one CachedPartData per combined body part: the base mesh with unrequested deltas baked in and
 * skinned on the GPU, plus the requested deltas, kept either as raw arrays or as blend-shape
 * channels. Until CacheMesh sets bCacheFinished, Apply and ApplyData return early and UpdateWeight
 * only stores its inputs. Afterwards, Update recomputes bone matrices, bind poses and vertices or
 * blend-shape weights, and ApplyData writes the weights back into the owner's dmap and morph data.
 */
using static HDAvatarEditer.HDAvartarModule;
using System.Collections.Generic;
using UnityEngine;


namespace HDAvatarEditer
{
    /// <summary>
    /// Uses CachedDataType as the shape of CachedData and ModifiedDataType as the modified-data
    /// type given to RealtimeModifierBase.
    /// </summary>
    public class RealtimeModifyUnified : RealtimeModifierBase<RealtimeModifyUnified.CachedDataType, RealtimeModifyUnified.ModifiedDataType>
    {
        /// <summary>
        /// Requested delta IDs. CacheDeltaWeights holds the weight for the ID at the same index, so
        /// the two arrays must keep the same length. LoadCacheInfo reads the length of this array,
        /// so it must be set before Cache runs.
        /// </summary>
        public string[] MeshDeltaIDs = null;
        /// <summary>
        /// Signed weight per ID. For a dmap, a positive value selects the fatty side and a negative
        /// value the thin side, and the magnitude is the strength. For a morph, it is the morph
        /// value itself.
        /// </summary>
        public float[] CacheDeltaWeights { get; private set; }
    
        /// <summary>
        /// Bone offsets from the caller, rebuilt on every UpdateWeight. Whether any of them names a
        /// human bone decides the path taken by Apply, Update and CacheMesh.
        /// </summary>
        public List<ModifiedBoneOffset> BoneOffsets = new List<ModifiedBoneOffset>();
        /// <summary>
        /// One entry per collected bone in depth-first order from the root, so every parent comes
        /// before its children. The matrix passes depend on that order. Name lookups use Find or
        /// FindIndex and take the first match.
        /// </summary>
        private List<ModifiedBoneData> ModifiedBoneInfos = new List<ModifiedBoneData>();
        private List<ModifiedMeshDeltaData> ModifiedMeshDeltaDatas = new List<ModifiedMeshDeltaData>();
        /// <summary>
        /// Bone offsets produced by dmaps that adjust bones. GetDmapBoneOffset appends one entry
        /// per such ID each time it runs.
        /// </summary>
        private List<MeshDeltaBoneOffset> MeshDeltaBoneOffsets = new List<MeshDeltaBoneOffset>();
        /// <summary>
        /// Set only at the end of a CacheMesh run that covers every part. Apply and ApplyData
        /// return early until then, and UpdateWeight skips Update.
        /// </summary>
        private bool bCacheFinished = false;
        /// <summary>
        /// Loaded from Resources on every CaculateBoneAndMeshDeltaVertices call. CacheMesh uses a
        /// local shader of its own instead.
        /// </summary>
        private ComputeShader ComputeVertexShader = null;
      
        /// <summary>
        /// Working state of one bone. The Bone* members are the edited local transform and the
        /// Orgin* members are the transform that offsets start from. BoneMatrix is the product of
        /// the parent chain, and AnimBindPose is derived from its inverse. Because this is a class,
        /// changes made inside foreach loops stay in ModifiedBoneInfos.
        /// </summary>
        public class ModifiedBoneData
        {
            public string BoneName;
            public Vector3 BonePosition;
            public Quaternion BoneRotation;
            public Vector3 BoneScale;
            public Vector3 ScaleOffset;
            public Matrix4x4 ShapeBindPose;
            public Matrix4x4 AnimBindPose;
            /// <summary>
            /// Points to the parent's entry in ModifiedBoneInfos. It is null for the root and for a
            /// bone whose parent was not collected.
            /// </summary>
            public ModifiedBoneData Parent = null;
            public Matrix4x4 BoneMatrix;
            public Matrix4x4 OrginBoneMatrix;
            public Vector3 OrginPosition;
            public Quaternion OrginRotation;
            public Vector3 OrginScale;
        }

        /// <summary>
        /// Declared in the order Position, Rotation, Scale, so the values are 0, 1 and 2. Integer
        /// codes from outside are cast straight to this enum.
        /// </summary>
        public enum AdjustType
        {
            Position, Rotation, Scale
        }

        public struct AdjustBoneInfo
        {
            public string BoneName;
            public Vector3 BonePosition;
            public Quaternion BoneRotation;
            public Vector3 BoneScale;
            public int type;
        }


        public struct CachedDataType
        {
            public CachedPartData[] PartDatas;
        }

        /// <summary>
        /// Cache for one body part. After CacheMesh, InputVertices holds skinned base positions and
        /// InputNormals holds unskinned base normals, with unrequested deltas baked into both. The
        /// four ComputeBuffers belong to the cache and are freed by ReleasePartBuffers.
        /// </summary>
        public struct CachedPartData
        {
            public string PartName;
            public Vector3[] InputVertices;
            public Vector3[] InputNormals;
            /// <summary>
            /// The requested deltas that stay driven by weight for this part.
            /// </summary>
            public DeltaIDInfo[] EffectiveDeltaIDs;
            public Vector3[] OutputVertices;
            public ComputeBuffer BoneMatrix;
            public ComputeBuffer VertexBoneWeight;
            public ComputeBuffer VertexInput;
            public ComputeBuffer VertexOutput;
        }


        /// <summary>
        /// One weight-driven delta. For a dmap, the fatty side is stored as Positive and the thin
        /// side as Negative; a morph uses only the positive channel. When raw arrays are stored,
        /// the matching channel is -1, and when a channel is registered, the arrays are null.
        /// </summary>
        public struct DeltaIDInfo
        {
            public string DeltaIDName;
            public bool isMorph;
            public bool isModifyBone;
            public Vector3[] PositiveDeltaVertex;
            public Vector3[] NegativeDeltaVertex;
            public Vector3[] PositiveDeltaNormal;
            public Vector3[] NegativeDeltaNormal;
            public int PositiveBlendShapeChannel;
            public int NegativeBlendShapeChannel;
        }

        /// <summary>
        /// A requested change to one bone, applied against that bone's origin transform. Only the
        /// member that matches type is read.
        /// </summary>
        public struct ModifiedBoneOffset
        {
            public string BoneName;
            public Vector3 LocalPositionOffset;
            public Quaternion LocalRotationOffset;
            public Vector3 LocalScaleOffset;
            public AdjustType type;
        }

        public struct ModifiedDataType
        {
            public ModifiedBoneData[] BoneDatas;
            public ModifiedMeshDeltaData[] MeshDeltaDatas;
        }

        public struct ModifiedMeshDeltaData
        {
            public string MeshDeltaID;
            public float Weight;
        }

        public struct ModifiedMeshDelta
        {
            public string MeshDeltaID;
            public Vector3[] PositiveDeltaVertices;
            public Vector3[] NagativeDeltaVertices;
            public Vector3[] PositiveDeltaNormals;
            public Vector3[] NagativeDeltaNormals;
            public float weight;
        }

        /// <summary>
        /// Groups the bone offsets that GetDmapBoneOffset derives from one dmap ID.
        /// </summary>
        public struct MeshDeltaBoneOffset
        {
            public string MeshDeltaID;
            public ModifiedBoneOffset[] OffsetDatas;
        }

        /// <summary>
        /// With a human bone offset, only the skeleton info is saved again. Otherwise the skeleton
        /// is saved and every part's vertices are also rebuilt on the CPU from the cached base. In
        /// both cases ApplyData then writes the weights back into the owner's data.
        /// </summary>
        public override void Apply()
        {
            // Nothing can be applied until CacheMesh has built the part cache and the bone list.
            if (!bCacheFinished)
            {
                
                return;
            }
            // Apply Bone
            if (HasHumanBone(BoneOffsets))
            {
                ApplyBone();
            }
            else
            {
                ApplyBone();
                ApplyVertices();
            }
            // Apply Data 
            ApplyData();
        }

        /// <summary>
        /// Writes each ID's weight into the owner's stored data and modifier records. A dmap ID is
        /// split across its fatty and thin dmaps. A positive weight goes to fatty and sets thin to
        /// 0; a negative weight goes to thin as its magnitude and sets fatty to 0. Example: weight
        /// -0.4 gives fatty 0 and thin 0.4. A morph ID stores the signed weight as its morph value.
        /// </summary>
        private void ApplyData()
        {
            if (!bCacheFinished)
            {
                Debug.Log("cache is ing!!!!");
                return;
            }
            Debug.Log("MeshDeltaID in apply:" + MeshDeltaIDs + "value:" + CacheDeltaWeights);
            foreach (var MeshDeltaID in MeshDeltaIDs)
            {
                float weight = GetDeltaWeight(MeshDeltaID);
                if (IsDmapID(MeshDeltaID))
                {
                    //fatty
                    string dmapname = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID, true);
                    // The fatty dmap is found under the name derived from the ID with the fatty
                    // flag true.
                    var dmapdata = Owner.Data.DMapDatas.GetData(dmapname);
                    if (!dmapdata.HasValue)
                    {
                        // A missing dmap ends the whole loop, so later IDs in MeshDeltaIDs are not
                        // written on this call.
                        break;
                    }
                    // DMapLoadResult is a value type, because it sits inside a Nullable. The copy
                    // is therefore changed and then written back through UpdateData.
                    DMapLoadResult temp = dmapdata.Value;
                    if (weight > 0f)
                    {
                        temp.Value = weight;
                    }
                    else
                    {
                        temp.Value = 0;
                    }
                    Owner.Data.DMapDatas.UpdateData(temp);
                    ModifierDataDmap ddata = default(ModifierDataDmap);
                    ddata.DmapId = MeshDeltaID;
                    ddata.value = (weight > 0f) ? weight : 0;
                    // isfatty tells which side the record describes: 1 here and 0 in the thin
                    // record below. Both records share the same DmapId.
                    ddata.isfatty = 1;
                    Owner.UpdateModifierData(ddata);
                    //thin
                    string dmapnamethin = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID, false);
                    var dmapdatathin = Owner.Data.DMapDatas.GetData(dmapnamethin);
                    if (!dmapdatathin.HasValue)
                    {
                        break;
                    }
                    var dmapdatathintemp = dmapdatathin.Value;
                    if (weight > 0f)
                    {
                        dmapdatathintemp.Value = 0f;
                    }
                    else
                    {
                        dmapdatathintemp.Value = weight * -1f;
                    }
                    Owner.Data.DMapDatas.UpdateData(dmapdatathintemp);
                    ModifierDataDmap ddatathin = default(ModifierDataDmap);
                    ddatathin.DmapId = MeshDeltaID;
                    ddatathin.value = (weight > 0f) ? 0 : weight * -1f;
                    ddatathin.isfatty = 0;
                    Owner.UpdateModifierData(ddatathin);
                }
                else
                {
                    // Only morphs the owner already holds are updated. Unknown IDs are passed over
                    // without a message.
                    var morphdata = Owner.Data.MorphDatas.GetData(MeshDeltaID);
                    if (morphdata.HasValue)
                    {   
                    LoadedMorphData morphdatatemp = morphdata.Value;
                    morphdatatemp.MorphValue = weight;
                    Owner.Data.MorphDatas.UpdateData(morphdatatemp);
                    ModifierDataMorph mdata;
                    mdata.MorphName = MeshDeltaID;
                    mdata.ChannelValue = weight;
                    Owner.UpdateModifierData(mdata);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the requested bone offsets and delta weights. Bone offsets are always rebuilt.
        /// When the input has no mesh deltas, the method returns before touching MeshDeltaIDs, so
        /// the previous IDs and weights stay and Update does not run. Update runs only once the
        /// cache is finished; earlier calls just store values for Cache to use.
        /// </summary>
        public void UpdateWeight(RealtimeModifierManager.ModifyUnifiedData data)
        {
            BoneOffsets.Clear();

            foreach (var info in data.BoneOffset)
            {
                ModifiedBoneOffset temp = new ModifiedBoneOffset();
                temp.BoneName = info.BoneName;
                temp.LocalPositionOffset = info.LocalPositionOffset;
                temp.LocalScaleOffset = info.LocalScaleOffset;
                temp.LocalRotationOffset = info.LocalRotationOffset;
                // The integer is cast directly, so 0, 1 and 2 mean Position, Rotation and Scale.
                temp.type = (AdjustType)info.type;
                BoneOffsets.Add(temp);
            }
            if (data.MeshDelta.Count == 0)
            {
                Debug.Log("data.MeshDelta.Count is zero");
                return;
            }

            // Both arrays are created anew from the same count, so IDs and weights match in length
            // and index.
            MeshDeltaIDs = new string[data.MeshDelta.Count];
            CacheDeltaWeights = new float[data.MeshDelta.Count];
           for (int i=0;i<data.MeshDelta.Count;i++)
            {
                MeshDeltaIDs[i] = data.MeshDelta[i].MeshDeltaID;
                CacheDeltaWeights[i] = data.MeshDelta[i].Weight;

            }
            if (bCacheFinished)
            {
                Update();
            }
        }
        /// <summary>
        /// When any offset names a human bone, bone matrices and bind poses are recomputed, each
        /// part is re-skinned on the GPU from its cached base plus weighted deltas, and the
        /// Animator avatar is rebuilt. The first two branches do the same work. With neither a
        /// human bone nor a dmap bone offset, bone transforms are set directly and only blend-shape
        /// weights change. A dmap bone offset without a human bone matches no branch.
        /// </summary>
        public void Update()
        {
            // Must run before the branch test, which uses its result. It also appends to
            // MeshDeltaBoneOffsets.
            var isHaveDmapOffset = GetDmapBoneOffset();
            var isHaveHumanBone = HasHumanBone(BoneOffsets);
            if (isHaveDmapOffset && isHaveHumanBone)
            {
                // have dmap & have humanbone , cache bonemodify and boneoffset
                ApplyBoneInfo();
                foreach (var part in Owner.AvatarRole.ModelsInBody)
                {
                    // Vertices are computed before bind poses. Both read the bone matrices that
                    // ApplyBoneInfo has just recomputed.
                    CaculateBoneAndMeshDeltaVertices(part);
                    CaculateBindPose(part);
                }
                // Builds a new avatar from the skeleton info that ApplyBoneInfo has just saved.
                ChangeAvatar();
            }
            if (isHaveHumanBone && !isHaveDmapOffset)
            {
                // dont have dmap but have humanbone , cache bonemodify
                ApplyBoneInfo();
                foreach (var part in Owner.AvatarRole.ModelsInBody)
                {
                    CaculateBoneAndMeshDeltaVertices(part);
                    CaculateBindPose(part);
                }
                ChangeAvatar();
            }
            if (!isHaveHumanBone && !isHaveDmapOffset)
            {
                // dont have dmap and humanbone, cache nothing, but need apply boneoffset to bone
                ApplyBoneInfo();
                // In this path, non-human bones are changed through their scene transforms instead
                // of through re-skinned vertices.
                ApplyBoneOffsetToBoneTransform();
                // Only blend-shape weights change here. The cached vertices and the mesh vertices
                // are left as they are.
                CacheMeshByBlendShape();
            }
        }

        
        
        /// <summary>
        /// Copies the cached base, adds each raw-array delta scaled by the magnitude of its clamped
        /// weight, then skins the result on the GPU with the current bone matrices. The shared mesh
        /// receives the skinned positions and the unskinned, delta-adjusted normals. Deltas
        /// registered as blend shapes have null arrays and are skipped by the check below.
        /// </summary>
        private void CaculateBoneAndMeshDeltaVertices(RolePartObj part)
        {
            var data = QueryPartCache(part.PartName);
            if (!data.HasValue) return;

            Vector3[] vertices = new Vector3[data.Value.InputVertices.Length];
            Vector3[] normals = new Vector3[data.Value.InputVertices.Length];
            // Working on copies keeps the cached base unchanged, so repeated updates start from
            // the same input.
            data.Value.InputVertices.CopyTo(vertices, 0);
            data.Value.InputNormals.CopyTo(normals, 0);
            // QueryPartCache returns a struct copy. Its arrays and buffers are still the cached
            // objects, so the GPU read-back below lands in the cache's OutputVertices.
            var partdata = QueryPartCache(part.PartName);
            if (!partdata.HasValue) return;

            var thispart = part.model.GetComponent<SkinnedMeshRenderer>();
            if (thispart == null) return;

            foreach (var ID in partdata.Value.EffectiveDeltaIDs)
            {
                var weight = GetDeltaWeight(ID.DeltaIDName);
                // Only a weight exactly equal to float.Epsilon is skipped. A weight of zero still
                // runs the loop and adds nothing.
                if (weight.Equals(float.Epsilon)) continue;
                // Example: weight -1.5 clamps to -1, so w is 1 and the negative arrays are used.
                // Weight 0.3 uses the positive arrays with w equal to 0.3.
                weight = Mathf.Clamp(weight, -1f, 1f);
                var w = weight > 0 ? weight : weight * -1f;
                var deltavertices = weight > 0f ? ID.PositiveDeltaVertex : ID.NegativeDeltaVertex;
                var deltanormals = weight > 0f ? ID.PositiveDeltaNormal : ID.NegativeDeltaNormal;
                // A delta whose length differs from the vertex count is ignored rather than
                // indexed out of range.
                if (deltavertices != null && deltavertices.Length == vertices.Length)
                {
                    for (int i = 0; i < partdata.Value.InputVertices.Length; i++)
                    {
                       vertices[i] += w * deltavertices[i];
                       if (deltanormals != null)
                       {
                                normals[i] += deltanormals[i] * w;
                       }
                    }
                }
            }
            ComputeVertexShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/VertexPositionByBone");
            int Kernel = ComputeVertexShader.FindKernel("CSMain");
            // One matrix per renderer bone, in renderer order: the fixed X rotation times the
            // bone's accumulated matrix times its shape bind pose.
            Matrix4x4[] matrix4 = CaculateAllBonesMatrixes(thispart.bones);
            partdata.Value.VertexInput.SetData(vertices);
            partdata.Value.BoneMatrix.SetData(matrix4);
            ComputeVertexShader.SetBuffer(Kernel, "BoneMatrix", partdata.Value.BoneMatrix);
            ComputeVertexShader.SetBuffer(Kernel, "InputVertices", partdata.Value.VertexInput);
            ComputeVertexShader.SetBuffer(Kernel, "VertexBoneWeight", partdata.Value.VertexBoneWeight);
            ComputeVertexShader.SetBuffer(Kernel, "VertexOutput", partdata.Value.VertexOutput);
            // One group per 4096 vertices, rounded up, used as the second dispatch dimension.
            // Example: 10000 vertices give 9999 / 4096 + 1 = 3, so the dispatch is 16 by 3 by 1
            // groups.
            int threadGroupsX = (partdata.Value.VertexInput.count - 1) / 4096 + 1;
            ComputeVertexShader.Dispatch(Kernel, 16, threadGroupsX, 1);

            // GetData waits until the GPU results are read back into OutputVertices.
            partdata.Value.VertexOutput.GetData(partdata.Value.OutputVertices);

            thispart.sharedMesh.SetVertices(new List<Vector3>(partdata.Value.OutputVertices));
            thispart.sharedMesh.SetNormals(new List<Vector3>(normals));
        }

        /// <summary>
        /// Fills the part mesh's bind poses, in renderer bone order, from the AnimBindPose of the
        /// bone with the same name. If the list is empty or any renderer bone has no entry, the
        /// method logs and returns without assigning, so the previous bind poses stay.
        /// </summary>
        private void CaculateBindPose(RolePartObj part)
        {
           SkinnedMeshRenderer renderer =  part.model.GetComponent<SkinnedMeshRenderer>();
            Matrix4x4[] bindPose = new Matrix4x4[renderer.bones.Length];
            if (ModifiedBoneInfos == null|| ModifiedBoneInfos.Count==0)
            {
                Debug.Log("ModifiedBoneInfos is null");
                return;
            }
            for (int i = 0; i < bindPose.Length; i++)
            {
                int index = ModifiedBoneInfos.FindIndex(binfo => { return binfo.BoneName == renderer.bones[i].name; });
                if (index == -1)
                {
                    Debug.LogError("the boneinfo:"+ renderer.bones[i].name+" is null!");
                    return;
                }
                bindPose[i] = ModifiedBoneInfos[index].AnimBindPose;
            } 
            renderer.sharedMesh.bindposes = bindPose;
        }


        /// <summary>
        /// Adds each weighted delta straight into the cached InputVertices and InputNormals arrays,
        /// so the change persists in the cache and stacks with any later call. The signed weight is
        /// the factor. The method returns at the first part with no cache or renderer, leaving
        /// later parts untouched.
        /// </summary>
        private void CacheMeshByModifyVertice()
        {
            foreach (var part in Owner.AvatarRole.ModelsInBody)
            {
                var cacheddata = QueryPartCache(part.PartName);
                if (!cacheddata.HasValue) return; 

                var thispart = part.model.GetComponent<SkinnedMeshRenderer>();
                if (thispart == null) return; 

                foreach (var ID in cacheddata.Value.EffectiveDeltaIDs)
                {                 
                    var weight = GetDeltaWeight(ID.DeltaIDName);
                    var deltavertices = weight > 0f ? ID.PositiveDeltaVertex : ID.NegativeDeltaVertex;
                    var deltanormals = weight > 0f ? ID.PositiveDeltaNormal : ID.NegativeDeltaNormal;
                    for (int i = 0; i < cacheddata.Value.InputVertices.Length; i++)
                    {
                        cacheddata.Value.InputVertices[i] += weight * deltavertices[i];
                        if (deltanormals != null)
                        {
                            cacheddata.Value.InputNormals[i] += deltanormals[i] * weight;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies BoneOffsets to the bone list, recomputes every bone's accumulated matrix
        /// top-down along with its animation bind pose, and saves the result as the avatar's
        /// skeleton info. Each parent's BoneMatrix must be final before its children read it; the
        /// depth-first list order ensures this.
        /// </summary>
        private void ApplyBoneInfo()
        {
            ApplyOffsetToModifierBones(BoneOffsets);
            Matrix4x4 matrix;
            matrix = new Matrix4x4();
            // Builds a 90 degree rotation about the X axis, which maps Y to Z and Z to -Y. Its
            // inverse is folded into every AnimBindPose below.
            float r = Mathf.PI / 2;
            matrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            matrix.SetColumn(1, new Vector4(0, Mathf.Cos(r), Mathf.Sin(r), 0));
            matrix.SetColumn(2, new Vector4(0, -Mathf.Sin(r), Mathf.Cos(r), 0));
            matrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            Matrix4x4 Matrixinv = matrix.inverse;
            foreach (var bone in ModifiedBoneInfos)
            {
                // A human bone gets unit scale in its matrix, so its scale does not reach children
                // through matrix multiplication. It reaches them as a position offset instead.
                Vector3 bonescale = Owner.AvatarRole.IsHumanBone(bone.BoneName) ? Vector3.one : bone.BoneScale;
                Vector3 editscaleoffset = Vector3.zero;
                if (bone.Parent != null)
                {
                    if (Owner.AvatarRole.IsHumanBone(bone.Parent.BoneName))
                    {
                        // Example: a parent with origin scale (1,1,1) edited to (1.2,1,1) gives
                        // editscale (0.2,0,0). A child at origin position (0.5,0.3,0) then moves
                        // by (0.1,0,0).
                        Vector3 editscale = bone.Parent.BoneScale - bone.Parent.OrginScale;
                        editscaleoffset = new Vector3(bone.OrginPosition.x * editscale.x, bone.OrginPosition.y * editscale.y, bone.OrginPosition.z * editscale.z);
                        bone.ScaleOffset = editscaleoffset;
                    }
                }
                if (bone.Parent == null)
                {   
                    bone.BoneMatrix = Matrix4x4.TRS(bone.BonePosition+ editscaleoffset, bone.BoneRotation, bonescale);
                }
                else
                {
                    // The parent's BoneMatrix is already updated, because parents come before
                    // children in the list.
                    bone.BoneMatrix = bone.Parent.BoneMatrix *Matrix4x4.TRS(bone.BonePosition+ editscaleoffset, bone.BoneRotation, bonescale);
                }
                // It follows that AnimBindPose times the X rotation equals the inverse of
                // BoneMatrix.
                bone.AnimBindPose = bone.BoneMatrix.inverse* Matrixinv;
            }
            ApplyBone();
        }



        /// <summary>
        /// Starts loading any missing delta resources. CacheInfo runs only after all of them
        /// resolve, so the cache is not ready when this method returns.
        /// </summary>
        public override void Cache()
        {
            LoadCacheInfo(()=> {  CacheInfo();});
            
        }

        /// <summary>
        /// The bone list must exist before CacheMesh runs, because CacheMesh reads bone matrices
        /// and bind poses from it.
        /// </summary>
        public void CacheInfo()
        {
            UpdateModifiedBoneInfo();

            CacheMesh();
        }


        /// <summary>
        /// For each combined body part, starts from the combined vertices and normals. Each dmap
        /// and morph either becomes a weight-driven delta kept for later or is baked in at its
        /// current value. The baked result is skinned on the GPU and written to the part's mesh
        /// along with new bind poses. Only when every part succeeds are the old cache's buffers
        /// released, the new cache stored and bCacheFinished set.
        /// </summary>
        private void CacheMesh()
        {
            // With a human bone offset, requested dmaps are stored as raw arrays for GPU
            // re-skinning. Without one, they are registered as blend shapes.
            bool HasModifiedBone = HasHumanBone(BoneOffsets);
            List<CachedPartData> _datalists = new List<CachedPartData>();
            var combineparts = Owner.Data.CombineBodyPartDatas;
            foreach (var parts in combineparts.Datas)
            {
                var part = parts.Value; 
                string BodypartType = part.PartName;
                var CacheMeshData = combineparts.GetData(BodypartType);
                CachedPartData partInfo;
                // Parts are keyed by name, so a repeated name reuses the existing entry and its
                // buffers.
                int cindex = _datalists.FindIndex(d=> { return d.PartName == BodypartType; });
                if (cindex == -1)
                {
                    partInfo = new CachedPartData();
                    partInfo.PartName = BodypartType;
                    partInfo.InputVertices = CacheMeshData.Value.Vertices;
                    partInfo.InputNormals = CacheMeshData.Value.Normals;
                    partInfo.OutputVertices = new Vector3[CacheMeshData.Value.VertexCount]; //vertices.Length
                    _datalists.Add(partInfo);
                    // partInfo is a struct, so the copy added to the list lacks the buffers
                    // created below. The completed copy is written back at index cindex after
                    // skinning.
                    cindex = _datalists.Count - 1;
                    // A stride of 64 bytes holds one Matrix4x4 of 16 floats, 32 bytes holds two
                    // Vector4 per vertex, and 12 bytes holds one Vector3.
                    partInfo.BoneMatrix = new ComputeBuffer(CacheMeshData.Value.BoneNames.Length, 64); //BoneWeight.size = 64
                    partInfo.VertexBoneWeight = new ComputeBuffer(CacheMeshData.Value.VertexCount, 32);  //Vector4(16)Vector4(16)
                    partInfo.VertexBoneWeight.SetData(CacheMeshData.Value.BoneWeights);
                    partInfo.VertexInput = new ComputeBuffer(partInfo.InputVertices.Length, 12); //Vector3 = 12
                    partInfo.VertexOutput = new ComputeBuffer(partInfo.OutputVertices.Length, 12);
                }
                else
                {
                    partInfo = _datalists[cindex];
                }
                // The requested IDs, used to decide which dmaps and morphs stay driven by weight.
                List<string> ModifiedMeshDeltaIDs = new List<string>(MeshDeltaIDs);
                List<DeltaIDInfo> _delataInfolists = new List<DeltaIDInfo>();
                //Dmap
                for (int i = 0; i < Owner.Data.CombineDmapDatas.Datas.Length; i++)
                {
                    var dmap = Owner.Data.CombineDmapDatas.Datas[i];
                    if (dmap == null)
                    {
                        continue;
                    }
                    var dmapvert = dmap.Value.GetVerticesInfoByName(BodypartType, CacheMeshData.Value.ModelName);
                    if (dmapvert == null)
                    {
                        continue;
                    }
                    // Only dmaps without adjust bones are handled below. A dmap that adjusts bones
                    // is neither stored nor baked here, so every entry this loop creates has
                    // isModifyBone false.
                    bool hasModifyBone = dmap.Value.AdjustBonesInDmap != null && dmap.Value.AdjustBonesInDmap.Count > 0;
                    if(!hasModifyBone)
                    {
                        if (ModifiedMeshDeltaIDs.Exists(id => {
                            //判断是否改变身材
                            var dmapname = DMapLoadResult.GetDmapNameByDmapId(id, true);
                            return dmap.Value.Name == dmapname; })){
                        // A dmap that shares its DMapID with an existing entry fills that entry's
                        // positive side, so one entry can hold both the fatty and the thin side.
                        int blendindex = _delataInfolists.FindIndex(e => { return e.DeltaIDName == dmap.Value.DMapID; });
                        if (blendindex == -1)
                        {
                            _delataInfolists.Add(new DeltaIDInfo
                            {
                                DeltaIDName = dmap.Value.DMapID,
                                isMorph = false,
                                isModifyBone = hasModifyBone,
                                PositiveDeltaVertex = HasModifiedBone ? dmapvert.Value.vertices : null,
                                PositiveDeltaNormal = HasModifiedBone ? dmapvert.Value.normals : null,
                                PositiveBlendShapeChannel = !HasModifiedBone? Owner.AvatarRole.AddBlendShape(BodypartType, dmap.Value.Name, dmapvert.Value.vertices, dmapvert.Value.normals,null): -1
                            });
                        }
                        else
                        {
                            // The struct entry is copied out, edited and stored back into the
                            // list.
                            var edata = _delataInfolists[blendindex];
                            edata.PositiveDeltaVertex = HasModifiedBone ? dmapvert.Value.vertices : null;
                            edata.PositiveDeltaNormal = HasModifiedBone ? dmapvert.Value.normals : null;
                            edata.PositiveBlendShapeChannel = !HasModifiedBone ? Owner.AvatarRole.AddBlendShape(BodypartType, dmap.Value.Name, dmapvert.Value.vertices, dmapvert.Value.normals, null) : -1;
                            _delataInfolists[blendindex] = edata;
                        }
                    }
                     else if (ModifiedMeshDeltaIDs.Exists(id =>
                        {
                        //判断是否改变身材
                        var dmapname = DMapLoadResult.GetDmapNameByDmapId(id, false);
                        return dmap.Value.Name == dmapname;
                    }))
                    {
                        int blendindex = _delataInfolists.FindIndex(e => { return e.DeltaIDName == dmap.Value.DMapID; });
                        if (blendindex == -1)
                        {
                            _delataInfolists.Add(new DeltaIDInfo
                            {
                                DeltaIDName = dmap.Value.DMapID,
                                isMorph = false,
                                isModifyBone = hasModifyBone,
                                NegativeDeltaVertex = HasModifiedBone ? dmapvert.Value.vertices : null,
                                NegativeDeltaNormal = HasModifiedBone ? dmapvert.Value.normals : null,
                                NegativeBlendShapeChannel = !HasModifiedBone ? Owner.AvatarRole.AddBlendShape(BodypartType, dmap.Value.Name, dmapvert.Value.vertices, dmapvert.Value.normals, null) : -1
                            });
                        }
                        else
                        {
                            var edata = _delataInfolists[blendindex];
                            edata.NegativeDeltaVertex = HasModifiedBone ? dmapvert.Value.vertices : null;
                            edata.NegativeDeltaNormal = HasModifiedBone ? dmapvert.Value.normals : null;
                            edata.NegativeBlendShapeChannel = !HasModifiedBone ? Owner.AvatarRole.AddBlendShape(BodypartType, dmap.Value.Name, dmapvert.Value.vertices, dmapvert.Value.normals, null) : -1;
                            _delataInfolists[blendindex] = edata;
                        }
                    }
                    else
                        {
                            // Unrequested dmaps are baked in at their current value,
                            // dmap.Value.Value. Example: a value of 0.5 adds half of each delta
                            // vertex and delta normal.
                            if (dmapvert.Value.vertices != null && dmapvert.Value.vertices.Length > 0)
                            {
                                for (int num = 0; num < partInfo.InputVertices.Length; num++)
                                    partInfo.InputVertices[num] += dmapvert.Value.vertices[num] * dmap.Value.Value;
                            }
                            if (dmapvert.Value.normals != null && dmapvert.Value.normals.Length > 0)
                            {
                                for (int j = 0; j < partInfo.InputNormals.Length; j++)
                                    partInfo.InputNormals[j] += dmapvert.Value.normals[j] * dmap.Value.Value;
                            }
                        }
                    }
                }   //Morph
                    // Morphs apply only to parts whose descriptor accepts them. A part with no
                    // descriptor skips morph handling.
                    var partdesccr = Owner.AvatarRole.GetPartDescriptor(BodypartType);
                if (partdesccr != null)
                {
                    if (partdesccr.Value.isAcceptMorph && Owner.Data.CombineMorphdatas.Datas != null && Owner.Data.CombineMorphdatas.Datas.Length > 0)
                    {
                        for (int i = 0; i < Owner.Data.CombineMorphdatas.Datas.Length; i++)
                        {
                            var morph = Owner.Data.CombineMorphdatas.Datas[i];
                            if (morph == null)
                            {
                                continue;
                            }
                            // Requested morphs always become blend shapes, even when this part's
                            // dmaps are stored as raw arrays. CaculateMesh and
                            // CacheMeshByBlendShape later read their channel.
                            if (ModifiedMeshDeltaIDs.Exists(id => { return morph.Value.Name == id; }))
                            {
                                _delataInfolists.Add(new DeltaIDInfo
                                {
                                    DeltaIDName = morph.Value.Name,
                                    isMorph = true,
                                    isModifyBone = false,
                                    PositiveDeltaVertex = null,
                                    NegativeDeltaVertex = null,
                                    PositiveBlendShapeChannel = Owner.AvatarRole.AddBlendShape(BodypartType,
                                        morph.Value.Name, morph.Value.BSInfo.deltVerts, morph.Value.BSInfo.deltNormals, morph.Value.BSInfo.deltTangents)
                                });
                            }
                            else
                            {
                                // Unrequested morphs are baked in at their current MorphValue. The
                                // loop is bounded by the normal count and uses the same index for
                                // the vertex array.
                                for (int vi = 0; vi < partInfo.InputNormals.Length; vi++)
                                {
                                    partInfo.InputVertices[vi] += morph.Value.BSInfo.deltVerts[vi] * morph.Value.MorphValue;
                                    partInfo.InputNormals[vi] += morph.Value.BSInfo.deltNormals[vi] * morph.Value.MorphValue;
                                }
                            }

                        }
                    }
                }
                // Stored before skinning, so the later CPU and blend-shape passes know which
                // deltas remain.
                partInfo.EffectiveDeltaIDs = _delataInfolists.ToArray();
                ComputeShader ComputeVertexShader = null;
                ComputeVertexShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/VertexPositionUnified");
                int Kernel = ComputeVertexShader.FindKernel("CSMain");
                // Skins InputVertices in place. From here on the cached input holds the skinned
                // base positions.
                UpdateMeshCacheByBone(CacheMeshData.Value, ref partInfo, ComputeVertexShader, Kernel);
                // Writes the finished struct, including the buffers created above, back into the
                // list.
                _datalists[cindex] = partInfo;
                var ModelInBody = Owner.AvatarRole.ModelsInBody.Find(p => { return p.PartName == BodypartType; });
                if(ModelInBody.model != null)
                {
                    SkinnedMeshRenderer skinrenderer = ModelInBody.model.GetComponent<SkinnedMeshRenderer>();
                    // The mesh receives the skinned base without any weight-driven delta. Those
                    // deltas are added later by Update, by Apply or through blend-shape weights.
                    skinrenderer.sharedMesh.vertices = partInfo.InputVertices;
                    skinrenderer.sharedMesh.normals = partInfo.InputNormals; 
                    Matrix4x4[] bindPose = new Matrix4x4[skinrenderer.bones.Length];
                    for (int i = 0; i < bindPose.Length; i++)
                    {
                        int index = ModifiedBoneInfos.FindIndex(binfo => { return binfo.BoneName == skinrenderer.bones[i].name; });
                        // A renderer bone missing from the bone list aborts the whole build. Every
                        // buffer created so far is released, the old cache stays, and
                        // bCacheFinished is not set.
                        if (index == -1)
                        {
                            Debug.LogError("the boneinfo:" + skinrenderer.bones[i].name + " is null!");
                            ReleasePartBuffers(_datalists.ToArray());
                            return;
                        }
                        bindPose[i] = ModifiedBoneInfos[index].AnimBindPose;
                    }
                    skinrenderer.sharedMesh.bindposes = bindPose;
                }
            }

            CachedDataType newCacheData = new CachedDataType();
            newCacheData.PartDatas = _datalists.ToArray();
            // Old buffers are released only after every part has succeeded, so an aborted build
            // leaves the previous cache in place.
            ReleasePartBuffers(CachedData.PartDatas);
            CachedData = newCacheData;
            ApplyBone();
            bCacheFinished = true;
        }

        /// <summary>
        /// Rebuilds every part's vertices on the CPU from its cached base. A dmap ID adds its fatty
        /// or thin dmap, chosen by the sign of the weight and scaled by its magnitude. A morph ID
        /// adds its deltas scaled by the signed weight, only on parts that accept morphs. Deltas
        /// whose length differs from the mesh vertex count are skipped. No skinning happens here.
        /// </summary>
        private void ApplyVertices()
        {
            foreach (var part in Owner.AvatarRole.ModelsInBody)
            {
                var cacheddata = QueryPartCache(part.PartName);
                // A part with no cache ends the loop for all remaining parts.
                if (!cacheddata.HasValue) return;

                var thispart = part.model.GetComponent<SkinnedMeshRenderer>();
                int vertexcount = thispart.sharedMesh.vertexCount;
                if (thispart == null) return;
                // Copies keep the cached base from being changed by the additions below.
                Vector3[] newvertices = (new List<Vector3>(cacheddata.Value.InputVertices)).ToArray();
                Vector3[] newnormals = (new List<Vector3>(cacheddata.Value.InputNormals)).ToArray();
                for (int index = 0; index < MeshDeltaIDs.Length; index++)
                {
                    string ID = MeshDeltaIDs[index];
                    if (IsDmapID(ID))
                    {
                        // Example: weight -0.3 selects the thin dmap and adds 0.3 times its
                        // deltas. Weight 0.3 selects the fatty dmap with the same factor.
                        string dmapname = (CacheDeltaWeights[index] > 0f) ? DMapLoadResult.GetDmapNameByDmapId(ID, true) : DMapLoadResult.GetDmapNameByDmapId(ID, false);
                        var dmap = Owner.Data.CombineDmapDatas.GetData(dmapname);
                        if (dmap == null)  continue;
                        // Each dmap holds vertex info per body part, and the entry for this part's
                        // name is used.
                        int dmapinfo = dmap.Value.DmapInfos.FindIndex(p => p.BodypartCate == part.PartName);
                        if (dmapinfo == -1)
                        {
                            continue;
                        }
                        var dmapvert = dmap.Value.DmapInfos[dmapinfo];
                        var deltavertices = dmapvert.vertices;
                        var deltanormals = dmapvert.normals;
                        float weight = (CacheDeltaWeights[index] > 0f) ? CacheDeltaWeights[index] : (CacheDeltaWeights[index] * -1f);
                        if (deltavertices.Length == vertexcount)
                        {
                            for (int i = 0; i < vertexcount; i++)
                            {
                                 newvertices[i] += deltavertices[i] * weight;
                            }
                        }
                        if (deltanormals != null && deltanormals.Length == vertexcount)
                        {
                            for (int i = 0; i < vertexcount; i++)
                            {
                                newnormals[i] += deltanormals[i] * weight;
                            }
                        }
                 }
                    else {
                        RolePartDescriptor? partcriptor = Owner.AvatarRole.GetPartDescriptor(part.PartName);
                        if (partcriptor == null)  continue;
                        if (partcriptor.Value.isAcceptMorph && Owner.Data.CombineMorphdatas.Datas != null && Owner.Data.CombineMorphdatas.Datas.Length > 0)
                        {
                            var morphdata= Owner.Data.CombineMorphdatas.GetData(ID);
                            if (morphdata == null)
                            {
                                continue;
                            }
                            if (morphdata.Value.BSInfo.deltVerts != null && morphdata.Value.BSInfo.deltVerts.Length == vertexcount)
                            {
                                for (int i = 0; i < vertexcount; i++)
                                {
                                    newvertices[i] += morphdata.Value.BSInfo.deltVerts[i] * CacheDeltaWeights[index];
                                }
                            }
                            if (morphdata.Value.BSInfo.deltNormals != null && morphdata.Value.BSInfo.deltNormals.Length == vertexcount)
                            {
                                for (int i = 0; i < vertexcount; i++)
                                {
                                    newnormals[i] += morphdata.Value.BSInfo.deltNormals[i] * CacheDeltaWeights[index];
                                }
                            }
                        } 
                    }
                }
                thispart.sharedMesh.vertices = newvertices;      
                thispart.sharedMesh.normals = newnormals;
            }
        }

        /// <summary>
        /// Reports whether any requested ID names a dmap that adjusts bones. For each such dmap it
        /// appends a MeshDeltaBoneOffset built from the dmap's adjust-bone ranges. The ID itself
        /// serves as the dmap name here.
        /// </summary>
        private bool GetDmapBoneOffset()
        {
            bool hasboneoffset = false;
            foreach (var MeshDeltaID in MeshDeltaIDs)
            {
                
                string Dmapname = MeshDeltaID;
                var dmap = Owner.Data.DMapDatas.GetData(Dmapname);
                var weight = GetDeltaWeight(MeshDeltaID);
                if (dmap != null)
                {
                    bool hasModifyBone = dmap.HasValue && dmap.Value.AdjustBonesInDmap != null && dmap.Value.AdjustBonesInDmap.Count > 0;
                    if (hasModifyBone)
                    {
                        hasboneoffset = true; 
                        List<ModifiedBoneOffset> _boneOffset = new List<ModifiedBoneOffset>();
                        foreach (var aboneinfo in dmap.Value.AdjustBonesInDmap)
                        {
                            var boneinfo = aboneinfo;
                            Vector3 offsetpos = Vector3.zero, offsetrot = Vector3.zero, offsetscale = Vector3.one;
                            var ModifyType = (MODIFYBONETYPE)(boneinfo.modifyType);
                            // Mathf.Lerp clamps its t to [0,1], so a negative weight yields
                            // minValue. Example: min 0, max 2 and weight 0.25 give 0.5.
                            Vector3 offsetvalue = new Vector3(Mathf.Lerp(boneinfo.minValue.x, boneinfo.maxValue.x, weight), Mathf.Lerp(boneinfo.minValue.y, boneinfo.maxValue.y, weight), Mathf.Lerp(boneinfo.minValue.z, boneinfo.maxValue.z, weight));
                            switch (ModifyType)
                            {
                                case MODIFYBONETYPE.Position:
                                    offsetpos = offsetvalue;
                                    break;
                                case MODIFYBONETYPE.Rotation:
                                    offsetrot = offsetvalue;
                                    break;
                                case MODIFYBONETYPE.Scale:
                                    offsetscale = offsetvalue;
                                    break;
                            }
                            // Quaternion.Euler reads the rotation values as angles in degrees.
                            var offset = new ModifiedBoneOffset
                            {
                                BoneName = boneinfo.BoneName,
                                LocalPositionOffset = offsetpos,
                                LocalRotationOffset = Quaternion.Euler(offsetrot),
                                type = (AdjustType)boneinfo.modifyType
                            };
                            _boneOffset.Add(offset);
                        }
                        var temp = new MeshDeltaBoneOffset();
                        temp.MeshDeltaID = MeshDeltaID;
                        temp.OffsetDatas = _boneOffset.ToArray();
                        MeshDeltaBoneOffsets.Add(temp);
                    }
                }
            }
            return hasboneoffset;
        }

        /// <summary>
        /// Searches the cache by part name and returns null before any cache exists or when the
        /// name is absent. The result is a struct copy, but its array and buffer fields refer to
        /// the cached objects.
        /// </summary>
        private CachedPartData? QueryPartCache(string name)
        {
            if (CachedData.PartDatas == null)
            {
                return null;
            }
            foreach (var part in CachedData.PartDatas)
            {
                if (part.PartName == name)
                    return part;
            }
            return null;
        }

        /// <summary>
        /// True when at least one offset names a bone the avatar reports as human. An empty list
        /// gives false.
        /// </summary>
        private bool HasHumanBone(List<ModifiedBoneOffset> offsets)
        {
            foreach (var info in offsets)
            {
                if (Owner.AvatarRole.IsHumanBone(info.BoneName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies weights to one part without GPU work. Bone-modifying deltas set vertices to the
        /// cached base plus the signed weight times the delta; each assigns rather than adds, so
        /// with several of them the last one decides. Their normals receive the delta unscaled.
        /// Other deltas set blend-shape weights instead. The mesh is written only when a
        /// bone-modifying delta was seen.
        /// </summary>
        public void CaculateMesh(RolePartObj part)
        {
            var Data = QueryPartCache(part.PartName);
            if (!Data.HasValue) return;

            SkinnedMeshRenderer partRenderer = part.model.GetComponent<SkinnedMeshRenderer>();
            if (partRenderer == null) return;

            Vector3[] vertices = new List<Vector3>(Data.Value.InputVertices).ToArray();
            Vector3[] normals = new List<Vector3>(Data.Value.InputNormals).ToArray();

            bool modified = false;
            foreach (var ID in Data.Value.EffectiveDeltaIDs)
            {
                var weight = GetDeltaWeight(ID.DeltaIDName);
                if (ID.isModifyBone)
                {
                    var deltavertices = weight > 0f ? ID.PositiveDeltaVertex : ID.NegativeDeltaVertex;
                    var deltanormals = weight > 0f ? ID.PositiveDeltaNormal : ID.NegativeDeltaNormal;
                    for (int j = 0; j < vertices.Length; j++)
                    {
                        vertices[j] = Data.Value.InputVertices[j] + weight * deltavertices[j];
                        if (deltanormals != null)
                        {
                            normals[j] = Data.Value.InputNormals[j] + deltanormals[j];
                        }
                    }
                    modified = true;
                }
                else
                {
                    if (IsDmapID(ID.DeltaIDName))
                    {
                        var channelpos = ID.PositiveBlendShapeChannel;
                        var channelneg = ID.NegativeBlendShapeChannel;
                        // Example: weight -0.6 sets the positive channel to 0 and the negative
                        // channel to 0.6.
                        float posweight = weight > 0f ? weight : 0f;
                        float negweight = weight > 0f ? 0f : weight * -1f;
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelpos, posweight);
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelneg, negweight);
                    }
                    else
                    {
                        var channelpos = ID.PositiveBlendShapeChannel;
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelpos, weight);
                    }
                }
            }

            if (modified)
            {
                partRenderer.sharedMesh.vertices = vertices;
                partRenderer.sharedMesh.normals = normals;
            }
        }

        /// <summary>
        /// Sets blend-shape weights for every part's weight-driven deltas the same way CaculateMesh
        /// does, without touching vertices. It returns at the first part with no cache or renderer.
        /// </summary>
        private void CacheMeshByBlendShape()
        {
            foreach (var part in Owner.AvatarRole.ModelsInBody)
            {
                var cacheddata = QueryPartCache(part.PartName);
                if (!cacheddata.HasValue) return;

                var thispart = part.model.GetComponent<SkinnedMeshRenderer>();
                if (thispart == null) return;

                foreach (var ID in cacheddata.Value.EffectiveDeltaIDs)
                {
                    var weight = GetDeltaWeight(ID.DeltaIDName);
                    // loaded blendshape channel
                    if (IsDmapID(ID.DeltaIDName))
                    {
                        var channelpos = ID.PositiveBlendShapeChannel;
                        var channelneg = ID.NegativeBlendShapeChannel;
                        float posweight = weight > 0f ? weight : 0f;
                        float negweight = weight > 0f ? 0f : weight * -1f;
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelpos, posweight);
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelneg, negweight);
                    }
                    else
                    {
                        var channelpos = ID.PositiveBlendShapeChannel;
                        Owner.AvatarRole.SetBlendShapeWeight(part.PartName, channelpos, weight);
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the weight of the first matching ID, or 0 when the name is not requested.
        /// MeshDeltaIDs must not be null, because the List constructor throws on null.
        /// </summary>
        public float GetDeltaWeight(string name)
        {
            List<string> ModifiedMeshDeltaIDs = new List<string>(MeshDeltaIDs);
            int meshIndex = ModifiedMeshDeltaIDs.FindIndex(w => {
                return w == name;
            });
            if (meshIndex < 0) return 0f;
            return CacheDeltaWeights[meshIndex];
        }

        
        /// <summary>
        /// Copies the edited local transform of each non-human offset bone onto the scene transform
        /// with the same name under the avatar. Human bones are skipped. The loop returns at the
        /// first offset bone missing from ModifiedBoneInfos.
        /// </summary>
        private void ApplyBoneOffsetToBoneTransform()
        {
            Transform[] bonetransform = Owner.AvatarRole.GetComponentsInChildren<Transform>();
            List<Transform> BoneTransformlist = new List<Transform>(bonetransform);
            foreach (var info in BoneOffsets)
            {
                if (!Owner.AvatarRole.IsHumanBone(info.BoneName))
                {
                    int index = ModifiedBoneInfos.FindIndex(i => { return i.BoneName == info.BoneName; });
                    if (index == -1) return;
                    var ModifyInfo = ModifiedBoneInfos[index];
                    AdjustBoneTransform(info.BoneName, BoneTransformlist,
                       ModifyInfo.BonePosition, ModifyInfo.BoneRotation, ModifyInfo.BoneScale);
                }
            }
        }
        /// <summary>
        /// The three values are set as the absolute local position, rotation and scale, not added
        /// to the current ones. The first transform with a matching name is used.
        /// </summary>
        private void AdjustBoneTransform(string bonename, List<Transform> bones, Vector3 positionoffset, Quaternion rotationoffset, Vector3 scaleoffset)
        {
            Transform bone = bones.Find(b => { return b.name == bonename; });
            bone.localPosition = positionoffset;
            bone.localRotation = rotationoffset;
            bone.localScale = scaleoffset;
        }

        /// <summary>
        /// Sets each offset bone's edited transform from its origin. Position is origin plus
        /// offset, rotation is origin times offset, and scale is origin times offset per axis.
        /// Starting from the origin means repeated calls do not stack. Example: origin scale
        /// (1,2,1) with offset (1.5,1,1) gives (1.5,2,1). The loop reads BoneOffsets and returns at
        /// the first name not in the bone list.
        /// </summary>
        private void ApplyOffsetToModifierBones(List<ModifiedBoneOffset> offsets)
        {
            foreach (var info in BoneOffsets)
            {
                int index = ModifiedBoneInfos.FindIndex(i => { return i.BoneName == info.BoneName; });
                if (index == -1) return;
                var ModifyInfo = ModifiedBoneInfos[index];
                switch (info.type)
                {
                    case AdjustType.Position:
                        ModifyInfo.BonePosition = ModifyInfo.OrginPosition + info.LocalPositionOffset;
                        break;

                    case AdjustType.Rotation:
                        ModifyInfo.BoneRotation = ModifyInfo.OrginRotation * info.LocalRotationOffset;
                        break;

                    case AdjustType.Scale:
                        ModifyInfo.BoneScale = new Vector3
                        {
                            x = ModifyInfo.OrginScale.x * info.LocalScaleOffset.x,
                            y = ModifyInfo.OrginScale.y * info.LocalScaleOffset.y,
                            z = ModifyInfo.OrginScale.z * info.LocalScaleOffset.z
                        };
                        break;
                }
                ModifiedBoneInfos[index] = ModifyInfo;
            }
        }

        /// <summary>
        /// Repeats the ApplyBoneInfo steps, but first updates the scene transforms of non-human
        /// bones. Here a child of a human bone is shifted by its origin position times the parent's
        /// edited scale minus the child's own origin scale.
        /// </summary>
        private void ApplyModificationToBone()
        {
            ApplyOffsetToModifierBones(BoneOffsets);
            ApplyBoneOffsetToBoneTransform();
            Matrix4x4 matrix;
            matrix = new Matrix4x4();
            float r = Mathf.PI / 2;
            matrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            matrix.SetColumn(1, new Vector4(0, Mathf.Cos(r), Mathf.Sin(r), 0));
            matrix.SetColumn(2, new Vector4(0, -Mathf.Sin(r), Mathf.Cos(r), 0));
            matrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            Matrix4x4 Matrixinv = matrix.inverse;
            foreach (var bone in ModifiedBoneInfos)
            {
                Vector3 bonescale = Owner.AvatarRole.IsHumanBone(bone.BoneName) ? Vector3.one : bone.BoneScale;            
                Vector3 editscaleoffset = Vector3.zero;
                if (bone.Parent != null)
                {
                    if (Owner.AvatarRole.IsHumanBone(bone.Parent.BoneName))
                    {
                        Vector3 editscale = bone.Parent.BoneScale - bone.OrginScale;
                        editscaleoffset = new Vector3(bone.OrginPosition.x * editscale.x, bone.OrginPosition.y * editscale.y, bone.OrginPosition.z * editscale.z);
                        bone.ScaleOffset = editscaleoffset;
                    }
                }
                if (bone.Parent == null)
                {
                    bone.BoneMatrix = Matrix4x4.TRS(bone.BonePosition+ editscaleoffset, bone.BoneRotation, bonescale);
                }
                else
                {
                    bone.BoneMatrix = bone.Parent.BoneMatrix * Matrix4x4.TRS(bone.BonePosition+ editscaleoffset, bone.BoneRotation, bonescale);
                }
                bone.AnimBindPose = bone.BoneMatrix.inverse * Matrixinv;
            }
            ApplyBone();
        }

        /// <summary>
        /// Turns the bone list into BoneInfo records, in the order of the avatar's existing
        /// BoneInfos, and saves them. Bones not in the list pass through unchanged. A root bone
        /// gets the identity as its parent-to-world matrix.
        /// </summary>
        private void ApplyBone()
        {
            List<BoneInfo> binfos = new List<BoneInfo>();
            foreach (var orginbone in Owner.AvatarRole.BoneInfos)
            {
                var inds = ModifiedBoneInfos.Find(i => { return i.BoneName == orginbone.BoneName; });
                if (inds == null || inds.Equals(null))
                {
                    binfos.Add(orginbone);
                    continue;
                }
                BoneInfo info = new BoneInfo
                {
                    BoneName = inds.BoneName,
                    LocalTranslate = inds.BonePosition,
                    LocalRotation = inds.BoneRotation,
                    LocalScale = inds.BoneScale,
                    BoneParentMatrixToWorld = (inds.Parent == null) ? Matrix4x4.identity : inds.Parent.BoneMatrix,
                    BindPoseForShapeMatrix = inds.ShapeBindPose,
                    BindPoseForAnimMatrix = inds.AnimBindPose,
                    OriginTranslation = inds.OrginPosition,
                    OriginRotation = inds.OrginRotation,
                    OriginScale = inds.OrginScale
                };
                binfos.Add(info);
            }
            Owner.AvatarRole.SaveSkeletonInfos(binfos.ToArray());
        }


        /// <summary>
        /// Builds a new avatar from the avatar's BoneInfos. The controller is detached during the
        /// swap and reattached afterwards, then the state named EditorPose is played. An Animator
        /// component must be present.
        /// </summary>
        public void ChangeAvatar()
        {
            Animator animator = Owner.AvatarRole.GetComponent<Animator>();
            RuntimeAnimatorController controller = animator.runtimeAnimatorController;
            animator.runtimeAnimatorController = null;
            Avatar currAvatar = Owner.AvatarRole.CreateNewAvatar(Owner.AvatarRole.BoneInfos);
            Owner.AvatarRole.avatar = currAvatar;
            animator.runtimeAnimatorController = controller;
            animator.Play("EditorPose");
        }
       
        /// <summary>
        /// Matches bones by name in the given order. A bone with no entry leaves a null element at
        /// its index.
        /// </summary>
        private ModifiedBoneData[] GetBoneInfos(Transform[] Bonesname)
        {
            List<ModifiedBoneData> meshbonedata = new List<ModifiedBoneData>();
            foreach (var bone in Bonesname)
            {
                var data = ModifiedBoneInfos.Find(i => { return i.BoneName == bone.name; });
                meshbonedata.Add(data);
            }
            return meshbonedata.ToArray();
        }
        private ModifiedBoneData[] GetBoneInfosByName(string[] Bonesname)
        {
            List<ModifiedBoneData> meshbonedata = new List<ModifiedBoneData>();
            foreach (var bonename in Bonesname)
            {
                var data = ModifiedBoneInfos.Find(i => { return i.BoneName == bonename; });
                meshbonedata.Add(data);
            }
            return meshbonedata.ToArray();
        }

        /// <summary>
        /// Returns one skinning matrix per bone, in the given order: the fixed X rotation times the
        /// accumulated bone matrix times the shape bind pose. The overload below does the same from
        /// bone names.
        /// </summary>
        private Matrix4x4[] CaculateAllBonesMatrixes(Transform[] bones)
        {
            ModifiedBoneData[] meshbonedata = GetBoneInfos(bones);
            List<Matrix4x4> modifybonematrix = new List<Matrix4x4>();
            Matrix4x4 matrix;
            matrix = new Matrix4x4();
            float r = Mathf.PI / 2;
            matrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            matrix.SetColumn(1, new Vector4(0, Mathf.Cos(r), Mathf.Sin(r), 0));
            matrix.SetColumn(2, new Vector4(0, -Mathf.Sin(r), Mathf.Cos(r), 0));
            matrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            for (int i = 0; i < meshbonedata.Length; i++)
            {
                Matrix4x4 matrix4x4 = matrix* meshbonedata[i].BoneMatrix * meshbonedata[i].ShapeBindPose;
                modifybonematrix.Add(matrix4x4);
            }
            return modifybonematrix.ToArray();
        }
        private Matrix4x4[] CaculateAllBonesMatrixes(string[] bones)
        {
            ModifiedBoneData[] meshbonedata = GetBoneInfosByName(bones);
            List<Matrix4x4> modifybonematrix = new List<Matrix4x4>();
            Matrix4x4 matrix;
            matrix = new Matrix4x4();
            float r = Mathf.PI / 2;
            matrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            matrix.SetColumn(1, new Vector4(0, Mathf.Cos(r), Mathf.Sin(r), 0));
            matrix.SetColumn(2, new Vector4(0, -Mathf.Sin(r), Mathf.Cos(r), 0));
            matrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            for (int i = 0; i < meshbonedata.Length; i++)
            {
                Matrix4x4 matrix4x4 = matrix * meshbonedata[i].BoneMatrix * meshbonedata[i].ShapeBindPose;
                modifybonematrix.Add(matrix4x4);
            }
            return modifybonematrix.ToArray();
        }

        /// <summary>
        /// Skins data.InputVertices on the GPU using temporary buffers sized from the part's bone
        /// names and bone weights. It reads the result straight back into InputVertices and
        /// releases all four buffers before returning. The buffers stored in data are not used.
        /// Dispatch sizing matches CaculateBoneAndMeshDeltaVertices.
        /// </summary>
        private void UpdateMeshCacheByBone(CacheMeshInfo part, ref CachedPartData data, ComputeShader ComputeVertexShader, int Kernel)
        {
            List<Vector3> vertices = new List<Vector3>(data.InputVertices);
            //only for debug
            Vector3[] deltamana = new Vector3[vertices.Count];
            Vector3[] outvertices = new Vector3[vertices.Count];
            Matrix4x4[] matrix4 = CaculateAllBonesMatrixes(part.BoneNames);
            ComputeBuffer bonematrix = new ComputeBuffer(part.BoneNames.Length, 64);
            bonematrix.SetData(matrix4);
            ComputeBuffer BoneWeight = new ComputeBuffer(part.BoneWeights.Length, 32);
            BoneWeight.SetData(part.BoneWeights);
            ComputeBuffer InputVertice = new ComputeBuffer(data.InputVertices.Length, 12);
            InputVertice.SetData(data.InputVertices);
            ComputeBuffer OutputVertice = new ComputeBuffer(data.InputVertices.Length, 12);
            ComputeVertexShader.SetBuffer(Kernel, "BoneMatrix", bonematrix);
            ComputeVertexShader.SetBuffer(Kernel, "InputVertices", InputVertice);
            ComputeVertexShader.SetBuffer(Kernel, "VertexBoneWeight", BoneWeight);
            ComputeVertexShader.SetBuffer(Kernel, "VertexOutput", OutputVertice);
            int threadGroupsX = (data.InputVertices.Length - 1) / 4096 + 1;
            ComputeVertexShader.Dispatch(Kernel, 16, threadGroupsX, 1);
            // The read-back overwrites the input array, so cached positions become skinned while
            // cached normals stay unskinned.
            OutputVertice.GetData(data.InputVertices);
            bonematrix.Release();
            BoneWeight.Release();
            InputVertice.Release();
            OutputVertice.Release();
        }

        /// <summary>
        /// Collects the bone list from the root bone, then computes each accumulated matrix from
        /// the stored local values, parents first. The list is appended to, not cleared, and later
        /// name lookups take the first entry.
        /// </summary>
        private void UpdateModifiedBoneInfo()
        {
            CollectModifiedBoneInfo(ref ModifiedBoneInfos, Owner.AvatarRole.RootBone);
            foreach (ModifiedBoneData boneinfo in ModifiedBoneInfos)
            {
                if (boneinfo.Parent == null)
                {
                    boneinfo.BoneMatrix = Matrix4x4.TRS(boneinfo.BonePosition, boneinfo.BoneRotation, boneinfo.BoneScale);
                }
                else
                {
                    boneinfo.BoneMatrix = boneinfo.Parent.BoneMatrix * Matrix4x4.TRS(boneinfo.BonePosition, boneinfo.BoneRotation, boneinfo.BoneScale);
                }
            }
        }
        /// <summary>
        /// Depth-first preorder: a bone is added before its children, so a child finds its parent
        /// in the list by name. A bone with no BoneInfo returns early, which also skips its whole
        /// subtree. The root's scene parent is not in the list, so Find yields null and the root
        /// gets no parent.
        /// </summary>
        private void CollectModifiedBoneInfo(ref List<ModifiedBoneData> datalist, Transform node)
        {
            var sceneInfo = Owner.AvatarRole.QueryBoneInfo(info => { return info.BoneName == node.name; });
            if (sceneInfo == null || sceneInfo == null) return;
            BoneInfo info = sceneInfo.Value;
            ModifiedBoneData data = new ModifiedBoneData
            {
                BoneName = node.gameObject.name,
                BonePosition = info.LocalTranslate,
                BoneRotation = info.LocalRotation,
                BoneScale = info.LocalScale,
                OrginPosition = info.OriginTranslation,
                OrginRotation = info.OriginRotation,
                OrginScale = info.OriginScale,
                ShapeBindPose = info.BindPoseForShapeMatrix,
                AnimBindPose = info.BindPoseForAnimMatrix,
                Parent = !node.parent ? null : datalist.Find(d => { return d.BoneName == node.parent.gameObject.name; })
            };
            datalist.Add(data);
            int numchild = node.childCount;
            for (int i = 0; i < numchild; i++)
            {
                CollectModifiedBoneInfo(ref datalist, node.GetChild(i));
            }
        }
       

        /// <summary>
        /// Resets all weights to 0, then starts one promise per ID that either reads the current
        /// value from combined data or loads the missing resource. A dmap ID checks its fatty and
        /// thin dmaps separately and loads each one that is missing. A morph ID takes its
        /// MorphValue or starts morph loading. Once every promise resolves, the owner's data is
        /// combined and Finished runs.
        /// </summary>
        private void LoadCacheInfo(System.Action Finished)
        {
            CacheDeltaWeights = new float[MeshDeltaIDs.Length];
            List<IPromise> AllProcess = new List<IPromise>();
            for (int IDIndex = 0; IDIndex < MeshDeltaIDs.Length; IDIndex++)
            {
                Promise<object> process = new Promise<object>((p, data) =>
                {
                    string MeshDeltaID = MeshDeltaIDs[IDIndex];
                    if (IsDmapID(MeshDeltaID))
                    {
                        List<IPromise> DmapAllProcess = new List<IPromise>();
                        string fattyid = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID, true);
                        var fattydata = Owner.Data.CombineDmapDatas.GetData(fattyid);
                        if (fattydata == null)
                        {
                            Promise<object> cprocess = new Promise<object>((fp, fdata) =>
                            {
                                ResId fresid = new ResId("", fattyid, RESTYPE.XmlFile.ToString());
                                Owner.ChangeDmap(fresid,() => { fp.Resolve(null); },0.0f);
                            });
                            cprocess.Start();
                            DmapAllProcess.Add(cprocess);
                        }
                        else
                        {
                            // Only a positive fatty value or a positive thin value (taken as
                            // negative) sets the weight; otherwise it stays 0.
                            if (fattydata.Value.Value > 0)
                                CacheDeltaWeights[IDIndex] = fattydata.Value.Value;
                        }
                        //Thin
                        string thinid = DMapLoadResult.GetDmapNameByDmapId(MeshDeltaID, false);
                        var thindata = Owner.Data.CombineDmapDatas.GetData(thinid);
                        if (thindata == null)
                        {
                            Promise<object> cprocess = new Promise<object>((tp, tdata) =>
                            {
                                // The thin resource is loaded under the ID with "_0" appended,
                                // while the fatty load above uses the derived fatty name.
                                string thinidstring = MeshDeltaID + "_0";
                                ResId tresid = new ResId("", thinidstring, RESTYPE.XmlFile.ToString());
                                Owner.ChangeDmap(tresid, () => { tp.Resolve(null); }, 0.0f);
                            });
                            cprocess.Start();
                            DmapAllProcess.Add(cprocess);
                        }
                        else
                        {
                            // Example: fatty 0.6 with thin 0 keeps 0.6. Thin 0.3 stores -0.3 and
                            // replaces any fatty value set above.
                            if (thindata.Value.Value > 0)
                                CacheDeltaWeights[IDIndex] = -thindata.Value.Value;
                        }
                        // When both dmaps are already present nothing is pending, so this ID's
                        // promise resolves at once.
                        if (DmapAllProcess == null || DmapAllProcess.Count == 0)
                        {
                            p.Resolve(null);
                        }
                        else
                        {
                            Promise.all(DmapAllProcess.ToArray(), (allp, allpdata) => 
                            {
                               
                                p.Resolve(null); 
                            });
                        }
                    }
                    else
                    {
                        var morphedata = Owner.Data.CombineMorphdatas.GetData(MeshDeltaID);
                        if (morphedata != null)
                        {
                            CacheDeltaWeights[IDIndex] = morphedata.Value.MorphValue;
                            p.Resolve(null);
                        }
                        else
                        {
                            LoadMorphRes(() => { p.Resolve(null); });
                        }
                    }
                });
                process.Start();
                AllProcess.Add(process);
            }
            Promise.all(AllProcess.ToArray(), (ap, data)=> {
                Owner.Data.CombineDatas(Owner.CharacterStyle);
                Finished();
                    });
        }
        /// <summary>
        /// Starts a morph download for every ID in MeshDeltaIDs, dmap IDs included. Finished is
        /// passed to each download, so it can run once per ID.
        /// </summary>
        public void LoadMorphRes(System.Action Finished)
        {
            List<IPromise> AllProcess = new List<IPromise>();
            for (int IDIndex = 0; IDIndex < MeshDeltaIDs.Length; IDIndex++)
            {
                string MeshDeltaID = MeshDeltaIDs[IDIndex];
                ResId morphid = new ResId("", MeshDeltaID, RESTYPE.XmlFile.ToString());
                Owner.DownLoadMorph(morphid,()=> { Finished();}, 0f);
            }
        }

        /// <summary>
        /// An ID counts as a dmap when the resource manager has dmap info for it under the owner's
        /// style and physique. int.TryParse sets index to 0 on failure, so the first check rejects
        /// only the text "-1". A non-numeric ID such as "abc" still reaches the lookup.
        /// </summary>
        private bool IsDmapID(string id)
        {
            int index = -1;
            int.TryParse(id, out index);
            if (index == -1)
            {
               return false;
            }

            DmapInfo dinfo = HDModuleHandle.ResMgr.GetDmapInfoByID(Owner.CharacterStyle, Owner.RolePhysique,id);
            if (dinfo == null)
            {
                return false;
            }
            else return true;

        }

        /// <summary>
        /// Frees the GPU buffers and empties the cache, after which QueryPartCache returns null for
        /// every part.
        /// </summary>
        public override void Clean()
        {
            ReleasePartBuffers(CachedData.PartDatas);
            CachedData = new CachedDataType();
        }

        /// <summary>
        /// Releases each non-null buffer of every part. A null array is ignored.
        /// </summary>
        private static void ReleasePartBuffers(CachedPartData[] parts)
        {
            if (parts == null) return;
            foreach (var part in parts)
            {
                if (part.BoneMatrix != null) part.BoneMatrix.Release();
                if (part.VertexBoneWeight != null) part.VertexBoneWeight.Release();
                if (part.VertexInput != null) part.VertexInput.Release();
                if (part.VertexOutput != null) part.VertexOutput.Release();
            }
        }
    }
}
