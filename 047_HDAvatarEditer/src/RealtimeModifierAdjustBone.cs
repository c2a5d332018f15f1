/*
 * Adjusts an avatar's skeleton at runtime from per-bone position, rotation and scale offsets, then
 * reskins the body-part meshes against the changed bones. Cache builds a parent-linked list of
 * bone data with world matrices for the current and origin poses, then bakes each body part's rest
 * vertices and normals with dmap and morph deltas, optionally uploading them to compute buffers.
 * ModifyBone merges new offsets into BoneOffsets and runs ApplyModificationToBone, which rewrites
 * bone data, recomputes matrices and bind poses, and calls ApplyBone to publish bone infos and
 * possibly rebuild the Avatar. Apply repeats ApplyBone and reskins parts when a human bone is
 * targeted. Cache must run before ModifyBone and Apply do anything.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

//note using bone offset from base bone instead of base pose

namespace HDAvatarEditer
{
    /// <summary>
    /// Keeps two views of the edit: BoneOffsets holds the requested offsets, while
    /// ModifiedBoneInfos holds the derived per-bone pose tree that skinning, bind poses and avatar
    /// rebuilding all read.
    /// </summary>
    public class RealtimeModifierAdjustBone : RealtimeModifierBase<RealtimeModifierAdjustBone.CachedDataType, RealtimeModifierAdjustBone.ModifiedDataType>
    {
        /// <summary>
        /// Loaded in CacheVertices only when compute shaders are enabled; GPU skinning binds its
        /// buffers to Kernel, which is looked up by the name "CSMain".
        /// </summary>
        private ComputeShader ComputeVertexShader = null;
        private int Kernel = -1;

        /// <summary>
        /// Requested offsets; ModifyBone keeps at most one entry per bone name and AdjustType, but
        /// entries passed to the constructor are added as they are.
        /// </summary>
        private List<ModifiedBoneOffset> BoneOffsets = new List<ModifiedBoneOffset>();
        /// <summary>
        /// Set only at the end of Cache; ModifyBone returns at once while it is false.
        /// </summary>
        public bool IsCached = false;

        /// <summary>
        /// Set by the first ModifyBone call that passes the IsCached check; Apply does nothing
        /// until then.
        /// </summary>
        public bool IsModifier = false;

        /// <summary>
        /// Filled depth-first from the root bone by CollectModifiedBoneInfo, so a parent is added
        /// before its children; the single-pass matrix composition in UpdateModifiedBoneInfo and
        /// ApplyModificationToBone depends on that order.
        /// </summary>
        private List<ModifiedBoneData> ModifiedBoneInfos = new List<ModifiedBoneData>();

        /// <summary>
        /// AddRange copies the struct elements, so later changes to the caller's list are not seen
        /// here.
        /// </summary>
        public RealtimeModifierAdjustBone(RealtimeModifierManager Mgr, List<ModifiedBoneOffset> offset)
        {
            OwnerManager = Mgr;
            BoneOffsets.AddRange(offset);
        }

        /// <summary>
        /// The result keeps the renderer's bone order, so slot i lines up with bone index i in the
        /// mesh's bone weights; a bone with no matching name yields null in its slot.
        /// </summary>
        ModifiedBoneData[] GetBoneInfos(Transform[] Bones)
        {
            List<ModifiedBoneData> _boneinfos = new List<ModifiedBoneData>();
            foreach (Transform bone in Bones)
            {
                ModifiedBoneData _data = ModifiedBoneInfos.Find(i => i.BoneName == bone.name);

                _boneinfos.Add(_data);
            }
            return _boneinfos.ToArray();
        }

        /// <summary>
        /// Root motion is switched off around the avatar swap and is always switched back on
        /// afterward, whatever its earlier value was.
        /// </summary>
        public void ChangeAvatar(BoneInfo[] boneinfos)
        {
            Animator animator = Owner.AvatarRole.GetComponent<Animator>();
            animator.applyRootMotion = false;
            Avatar newavatar = Owner.AvatarRole.CreateNewAvatar(boneinfos);
            Owner.AvatarRole.avatar = newavatar;
            animator.applyRootMotion = true;
        }
        /// <summary>
        /// Composes world matrices in list order: a root uses its local TRS, a child uses its
        /// parent's matrix times its own local TRS. BoneMatrix is built from the current local
        /// values and OrginBoneMatrix from the origin values. Example: a parent at (0,1,0) with no
        /// rotation or scale and a child at local (0,0.5,0) gives the child a world position of
        /// (0,1.5,0).
        /// </summary>
        private void UpdateModifiedBoneInfo()
        {
            CollectModifiedBoneInfo(ref ModifiedBoneInfos, Owner.AvatarRole.RootBone);

            foreach (ModifiedBoneData bonedata in ModifiedBoneInfos)
            {
                if (bonedata.Parent == null)
                {
                    bonedata.BoneMatrix = Matrix4x4.TRS(bonedata.BonePosition, bonedata.BoneRotation, bonedata.BoneScale);
                    bonedata.OrginBoneMatrix = Matrix4x4.TRS(bonedata.OrginPosition, bonedata.OrginRotation, bonedata.OrginScale);
                }
                else
                {
                    // The parent's matrix is already final here because parents come earlier in
                    // the list.
                    bonedata.BoneMatrix = bonedata.Parent.BoneMatrix * Matrix4x4.TRS(bonedata.BonePosition, bonedata.BoneRotation, bonedata.BoneScale);
                    bonedata.OrginBoneMatrix = bonedata.Parent.OrginBoneMatrix * Matrix4x4.TRS(bonedata.OrginPosition, bonedata.OrginRotation, bonedata.OrginScale);
                }
            }
        }

        /// <summary>
        /// Walks the transform tree depth-first, adding one entry per node that has a BoneInfo; a
        /// node without one ends the walk for its whole subtree. Parent is resolved by name among
        /// entries already added, so the starting node gets a parent only if an earlier entry
        /// carries its parent's name.
        /// </summary>
        private void CollectModifiedBoneInfo(ref List<ModifiedBoneData> datalist, Transform node)
        {
            BoneInfo? bone = Owner.AvatarRole.QueryBoneInfo(info => info.BoneName == node.name);

            // The null test alone already covers a missing value; both checks end the walk for
            // this subtree.
            if (bone == null || bone.HasValue == false)
                return;
            BoneInfo b = bone.Value;
            ModifiedBoneData _data = new ModifiedBoneData()
            {
                BoneName = node.gameObject.name,
                BonePosition = b.LocalTranslate,
                BoneRotation = b.LocalRotation,
                BoneScale = b.LocalScale,
                OrginPosition = b.OriginTranslation,
                OrginRotation = b.OriginRotation,
                OrginScale = b.OriginScale,
                ShapeBindPose = b.BindPoseForShapeMatrix,
                AnimBindPose = b.BindPoseForAnimMatrix,
                ShapeBindPoseWithoutModelBone = b.BPoseForShapeWithoutModelBone,
                Parent = node.parent == null ? null : datalist.Find(d=>d.BoneName == node.parent.gameObject.name),
            };
            datalist.Add(_data);

            int ChildCount = node.childCount;

            // Children are visited only after this node is added, which is what lets their Parent
            // lookup find it.
            for (int i = 0; i < ChildCount; i++)
            {
                CollectModifiedBoneInfo(ref datalist, node.GetChild(i));
            }
        }

        /// <summary>
        /// Must run before ModifyBone, which checks IsCached, and before any skinning, which reads
        /// CachedData.
        /// </summary>
        public override void Cache()
        {
            // Update Nodes Infomations
            UpdateModifiedBoneInfo();

            // This loop only logs a warning for each offset with an empty bone name and stops at
            // the first offset on a human bone.
            foreach (ModifiedBoneOffset offset in BoneOffsets)
            {
                if (string.IsNullOrEmpty(offset.BoneName))
                {
                    Debug.LogWarning("the bonename is null!!!!");
                    continue;
                }

                if (Owner.AvatarRole.IsHumanBone(offset.BoneName))
                {
                    break;
                }
            }

            CacheVertices();
            IsCached = true;
        }

        /// <summary>
        /// Each body part with vertices gets one CachedPartData keyed by part name. Weighted dmap
        /// and morph deltas are summed into zeroed arrays and then added to the rest vertices and
        /// normals. Example: a vertex with a dmap delta (0,0.1,0) at value 0.5 and a morph delta
        /// (0,0.2,0) at weight 0.25 gains (0,0.05,0)+(0,0.05,0)=(0,0.1,0).
        /// </summary>
        void CacheVertices()
        {
            List<CachedPartData> caches = new List<CachedPartData>();

            CharactorDataGroup<CacheMeshInfo> meshdatas = Owner.Data.CombineBodyPartDatas;

            foreach (CacheMeshInfo? _data in meshdatas.Datas)
            {
                string BodypartType = _data.Value.PartName;
                CacheMeshInfo data = _data.Value;

                if (data.VertexCount == 0)
                {
                    continue;
                }

                // A second mesh with the same part name reuses the first entry, so its deltas are
                // added on top of that entry's vertices instead of replacing them.
                int index = caches.FindIndex(d => d.PartName == BodypartType);

                CachedPartData temData;
                if (index == -1)
                {
                    temData = new CachedPartData();
                    temData.PartName = BodypartType;
                    temData.SetInputVertices(data.Vertices);
                    temData.SetInputNormals(data.Normals);
                    // The output array is seeded with the raw vertices only so that it has the
                    // length the output buffer needs.
                    temData.SetOutputVertices(data.Vertices);
                    caches.Add(temData);
                    index = caches.Count - 1;
                }
                else
                {
                    temData = caches[index];
                }

                // Both arrays start at zero and collect every weighted delta before being added
                // once to the inputs.
                Vector3[] deltamesh = new Vector3[data.VertexCount];
                Vector3[] deltanormals = new Vector3[data.VertexCount];

                foreach (DMapLoadResult? _dmapinfo in Owner.Data.CombineDmapDatas.Datas)
                {
                    if (_dmapinfo == null || _dmapinfo.HasValue == false)
                    {
                        continue;
                    }

                    DmapVerticesInfo? _SkinInfo = _dmapinfo.Value.GetVerticesInfoByName(BodypartType,data.ModelName);

                    if (_SkinInfo == null || _SkinInfo.HasValue == false)
                    {
                        continue;
                    }
                    // A dmap's vertex deltas count only when their length equals the cached vertex
                    // count; a mismatch skips them silently. Normals are checked on their own, so
                    // one can apply without the other.
                    if (_SkinInfo.Value.vertices != null 
                        && _SkinInfo.Value.vertices.Length > 0 
                        && temData.InputVertices.Length == _SkinInfo.Value.vertices.Length)
                    {
                        for (int i = 0; i < temData.InputVertices.Length; i++)
                        {
                            // The dmap's weight scales every delta, so a weight of 0 contributes
                            // nothing and a weight of 1 adds the full delta.
                            deltamesh[i] += _SkinInfo.Value.vertices[i] * _dmapinfo.Value.Value;
                        }
                    }
                    if (_SkinInfo.Value.normals != null 
                        && _SkinInfo.Value.normals.Length > 0 
                        && temData.InputNormals.Length == _SkinInfo.Value.normals.Length)
                    {
                        for (int i = 0; i < temData.InputNormals.Length; i++)
                        {
                            deltanormals[i] += _SkinInfo.Value.normals[i] * _dmapinfo.Value.Value;
                        }
                    }
                }

                RolePartDescriptor? partinfo = Owner.AvatarRole.GetPartDescriptor(BodypartType);

                // Morphs apply only when the part has a descriptor that accepts them; a missing
                // descriptor means no morph deltas.
                if (partinfo != null && partinfo.HasValue && partinfo.Value.isAcceptMorph)
                {
                    for (int i = 0; i < Owner.Data.CombineMorphdatas.Datas.Length; i++)
                    {
                        LoadedMorphData? _morphdata = Owner.Data.CombineMorphdatas.Datas[i];
                        if (_morphdata == null)
                            continue;
                        LoadedMorphData morphData = _morphdata.Value;

                        // The morph is skipped unless its vertex and normal delta counts both
                        // match the cached vertex and normal counts.
                        if (temData.InputVertices.Length != morphData.BSInfo.deltVerts.Length
                            || morphData.BSInfo.deltVerts.Length != temData.InputNormals.Length
                            || morphData.BSInfo.deltVerts.Length != morphData.BSInfo.deltNormals.Length)
                            continue;
                        for (int j = 0; j < temData.InputVertices.Length; j++)
                        {
                            deltamesh[j] += morphData.BSInfo.deltVerts[j] * morphData.MorphValue;
                            deltanormals[j] += morphData.BSInfo.deltNormals[j] * morphData.MorphValue;
                        }
                    }
                }

                // Adds the summed deltas element-wise into the cached arrays in place.
                temData.AddInputVertices(deltamesh);
                temData.AddInputNormals(deltanormals);

                if(GlobalConfig.isEnableComputeShader)
                {
                    // Strides in bytes: 16 floats of 4 bytes hold one Matrix4x4 per bone, 32 bytes
                    // hold one Unity BoneWeight (four floats and four ints) per vertex, and 12
                    // bytes hold one Vector3.
                    temData.BoneMatrix = new ComputeBuffer(data.BoneNames.Length, 16 * 4);
                    temData.VertexBoneWeight = new ComputeBuffer(data.VertexCount, 4 * 4 + 4 * 4);
                    temData.VertexBoneWeight.SetData(data.BoneWeights);
                    temData.VertexInput = new ComputeBuffer(temData.InputVertices.Length, 3 * 4);
                    temData.VertexInput.SetData(temData.InputVertices);
                    temData.VertexOutput = new ComputeBuffer(temData.OutputVertices.Length, 3 * 4);
                }

                // CachedPartData is a struct, so the copy with the buffers just assigned has to be
                // written back; without this the list would keep the earlier copy that has no
                // buffers.
                caches[index] = temData;
            }

            CachedDataType temCacheData = new CachedDataType();
            temCacheData.PartDatas = caches.ToArray();

            if(GlobalConfig.isEnableComputeShader)
            {
                ComputeVertexShader = Resources.Load<ComputeShader>("HDAvatarPlugin/ComputerShader/VertexPositionByBone");
                Kernel = ComputeVertexShader.FindKernel("CSMain");
            }

            CachedData = temCacheData;
        }

        /// <summary>
        /// Returns a copy of the first entry with a matching name, or null when nothing is cached
        /// or no name matches; the copy still shares its arrays and compute buffers with the cached
        /// entry.
        /// </summary>
        CachedPartData? QueryPartCache(string name)
        {
            if (CachedData.PartDatas == null)
                return null;
            foreach (CachedPartData data in CachedData.PartDatas)
            {
                if (data.PartName == name)
                    return data;
            }
            return null;
        }

        /// <summary>
        /// The CPU or GPU path is chosen per call from the global flag, while the compute buffers
        /// are created only by a Cache run with the flag on.
        /// </summary>
        private void UpdateVertices()
        {
            foreach (RolePartObj part in Owner.AvatarRole.ModelsInBody)
            {
                if(GlobalConfig.isEnableComputeShader)
                {
                    CaculateMeshByBone_GPU(part);
                }
                else
                {
                    CaculateMeshByBone_CPU(part);
                }
            }
        }

        /// <summary>
        /// Skins the cached rest vertices with the current bone matrices and writes them into the
        /// shared mesh, then swaps in the anim bind poses and refreshes bounds and normals. A part
        /// without a cache entry is left unchanged.
        /// </summary>
        void CaculateMeshByBone_CPU(RolePartObj part)
        {
            CachedPartData? partdatas = QueryPartCache(part.PartName);

            if(partdatas == null)
            {
                return;//继续运行会导致onanim之间角色闪烁
            }

            var renderer = part.model.GetComponent<SkinnedMeshRenderer>();

            Matrix4x4[] matrixes = CaculateAllBonesMatrixes(renderer.bones, part.isinflueceByModelBone);

            Vector3[] _VertexBuffer = new Vector3[partdatas.Value.InputVertices.Length];

            // The renderer's bone weights index into matrixes, which CaculateAllBonesMatrixes
            // builds in the same order as renderer.bones.
            VertexProcessHelper.SkinVertex(partdatas.Value.InputVertices, renderer.sharedMesh.boneWeights, matrixes, ref _VertexBuffer);

            // The shared mesh is written, so every renderer using that mesh asset shows the new
            // shape.
            renderer.sharedMesh.SetVertices(new List<Vector3>(_VertexBuffer));

            Matrix4x4[] _bindposes = new Matrix4x4[renderer.bones.Length];
            {
                for (int i = 0; i < _bindposes.Length; i++)
                {
                    // If any renderer bone has no bone data, the method returns here: vertices are
                    // already written, but bind poses, bounds and normals keep their old values.
                    int index = ModifiedBoneInfos.FindIndex(binfo => binfo.BoneName == renderer.bones[i].name);
                    if (index == -1)
                    {
                        Debug.LogError("the boneinfo:" + renderer.bones[i].name + " is null!");
                        return;
                    }
                    _bindposes[i] = ModifiedBoneInfos[index].AnimBindPose;
                }
            }
            renderer.sharedMesh.bindposes = _bindposes;

            renderer.sharedMesh.RecalculateBounds();

            NormalSolver.RecalculateNormals(renderer.sharedMesh, 60.0f);
        }


        /// <summary>
        /// Same result as the CPU path, except that the skinning runs in the compute kernel using
        /// the buffers created in CacheVertices.
        /// </summary>
        void CaculateMeshByBone_GPU(RolePartObj part)
        {
            CachedPartData? partdatas = QueryPartCache(part.PartName);

            if(partdatas == null || partdatas.HasValue == false)
            {
                return;
            }
            Vector3[] _VertexBuffer = new Vector3[partdatas.Value.InputVertices.Length];

            var renderer = part.model.GetComponent<SkinnedMeshRenderer>();

            Matrix4x4[] matrixes = CaculateAllBonesMatrixes(renderer.bones, part.isinflueceByModelBone);

            #region compute

            // The buffer was sized from the mesh's bone names at cache time, so it expects one
            // matrix per renderer bone.
            partdatas.Value.BoneMatrix.SetData(matrixes);

            //通过ComputeVertexShader.SetBuffer函数传入ComputeShader里的Kernel

            ComputeVertexShader.SetBuffer(Kernel, "BoneMatrix", partdatas.Value.BoneMatrix);

            ComputeVertexShader.SetBuffer(Kernel, "InputVertices", partdatas.Value.VertexInput);

            ComputeVertexShader.SetBuffer(Kernel, "VertexBoneWeight", partdatas.Value.VertexBoneWeight);

            ComputeVertexShader.SetBuffer(Kernel, "VertexOutput", partdatas.Value.VertexOutput);

            // This is ceil(count / 4096) using integer math; for example, 10000 vertices give 9999
            // / 4096 + 1 = 3, so the kernel runs on a 16 by 3 grid of groups.
            int dispatchCount = (partdatas.Value.VertexInput.count - 1) / 4096 + 1; 

            // ComputeVertexShader.Dispatch函数用于调用GPU,传入dispatchX,dispatchY, dispatchZ总共调用了X*Y*Z个线程组
            ComputeVertexShader.Dispatch(Kernel, 16, dispatchCount, 1);

            // 通过GetData把计算结果取回来
            partdatas.Value.VertexOutput.GetData(_VertexBuffer);

            #endregion compute

            renderer.sharedMesh.SetVertices(new List<Vector3>(_VertexBuffer));

            Matrix4x4[] _bindposes = new Matrix4x4[renderer.bones.Length];
            {
                for (int i = 0; i < _bindposes.Length; i++)
                {
                    // Bind poses are rebuilt exactly as in the CPU path, with the same early
                    // return when a bone is missing.
                    int index = ModifiedBoneInfos.FindIndex(binfo => binfo.BoneName == renderer.bones[i].name);
                    if (index == -1)
                    {
                        Debug.LogError("the boneinfo:" + renderer.bones[i].name + " is null!");
                        return;
                    }
                    _bindposes[i] = ModifiedBoneInfos[index].AnimBindPose;
                }
            }
            renderer.sharedMesh.bindposes = _bindposes;

            renderer.sharedMesh.RecalculateBounds();

            NormalSolver.RecalculateNormals(renderer.sharedMesh, 60.0f);
        }

        /// <summary>
        /// Each matrix is the mesh rotation times the bone's world matrix times its shape bind
        /// pose. Human bones use their modified BoneMatrix, while other bones use OrginBoneMatrix,
        /// so only human-bone edits move the vertices baked here; other bones are moved through
        /// their transforms instead. The flag picks the bind pose without the model-bone influence.
        /// </summary>
        Matrix4x4[] CaculateAllBonesMatrixes(Transform[] bones, bool UseBposeWithModelInfluence)
        {
            ModifiedBoneData[] _boneDatas = GetBoneInfos(bones);
            List<Matrix4x4> _matrixes = new List<Matrix4x4>();
            Matrix4x4 _meshRotationMatrix = GetMeshRotationMatrix();

            for (int i = 0; i < _boneDatas.Length; i++)
            {
                Matrix4x4 _bindpose = UseBposeWithModelInfluence ? _boneDatas[i].ShapeBindPoseWithoutModelBone : _boneDatas[i].ShapeBindPose;

                if (Owner.AvatarRole.IsHumanBone(_boneDatas[i].BoneName))
                {
                    _matrixes.Add(_meshRotationMatrix * _boneDatas[i].BoneMatrix * _bindpose);
                }
                else
                {
                    _matrixes.Add(_meshRotationMatrix * _boneDatas[i].OrginBoneMatrix * _bindpose);
                }
            }
            return _matrixes.ToArray();
        }

        /// <summary>
        /// Releases each cached part's compute buffers when compute shaders are enabled; nothing
        /// happens when no part is cached, and CachedData itself is left in place.
        /// </summary>
        public override void Clean()
        {
            if (CachedData.PartDatas == null || CachedData.PartDatas.Length == 0)
            {
                return;
            }
            if(GlobalConfig.isEnableComputeShader)
            {
                foreach (CachedPartData _data in CachedData.PartDatas)
                {
                    _data.VertexBoneWeight.Dispose();
                    _data.VertexInput.Dispose();
                    _data.VertexOutput.Dispose();
                    _data.BoneMatrix.Dispose();

                    _data.VertexBoneWeight.Dispose();
                }
            }
        }

        /// <summary>
        /// Sets the first transform with this name to these values as full local position, rotation
        /// and scale, replacing them rather than adding to them.
        /// </summary>
        void AdjustBoneTransform(string bonename,List<Transform> bones ,Vector3 positionoffset ,Quaternion rotationoffset ,Vector3 scaleoffset)
        {
            Transform bone = bones.Find(b => b.name == bonename);

            bone.localPosition = positionoffset;
            bone.localRotation = rotationoffset;
            bone.localScale = scaleoffset;
        }

        /// <summary>
        /// Works in three passes. First, requested offsets are rewritten: a scale on a human bone
        /// with children becomes position pushes on those children, and position offsets on the
        /// same bone are summed. Second, the results are written into ModifiedBoneInfos, and
        /// non-human transforms are moved directly. Third, world matrices and human-bone anim bind
        /// poses are rebuilt, and ApplyBone publishes them.
        /// </summary>
        void ApplyModificationToBone()
        {
            Transform[] _allbones = Owner.AvatarRole.GetComponentsInChildren<Transform>();
            List<Transform> allbones = new List<Transform>(_allbones);
            List<ModifiedBoneOffset> RealModifiedBoneOffsets = new List<ModifiedBoneOffset>();
            
            // calculate offset
            foreach (ModifiedBoneOffset info in BoneOffsets)
            {
                if (info.type == AdjustType.Scale)
                {
                    // calculate offset and add to position
                    if (Owner.AvatarRole.IsHumanBone(info.BoneName))
                    {
                        ModifiedBoneData _cacheData = ModifiedBoneInfos.Find(i => i.BoneName == info.BoneName);

                        if (_cacheData == null)
                            continue;
                        List<ModifiedBoneData> _children = ModifiedBoneInfos.FindAll(i => i.Parent != null && i.Parent.BoneName == info.BoneName);

                        // This is the difference from the origin scale, not a ratio. Example: an
                        // origin of (1,1,1) and a request of (1.2,1,1) give (0.2,0,0), and a child
                        // whose origin position is (0.3,0.1,0) is pushed by (0.06,0,0).
                        Vector3 localScaleOffset = info.LocalScaleOffset - _cacheData.OrginScale;

                        if (_children != null && _children.Count > 0)
                        {
                            foreach (ModifiedBoneData item in _children)
                            {
                                // push aside the bone..
                                Vector3 _localPositionOffset = new Vector3
                                    (
                                        item.OrginPosition.x * (localScaleOffset.x),
                                        item.OrginPosition.y * (localScaleOffset.y),
                                        item.OrginPosition.z * (localScaleOffset.z)
                                    );
                                // Pushes from several scaled parents, or from a scale plus an
                                // explicit position request, add up in one position entry for the
                                // child.
                                int index = RealModifiedBoneOffsets.FindIndex(o => o.BoneName == item.BoneName && o.type == AdjustType.Position);

                                if (index == -1)
                                {
                                    ModifiedBoneOffset _offsetData = new ModifiedBoneOffset();
                                    _offsetData.BoneName = item.BoneName;
                                    _offsetData.LocalPositionOffset = _localPositionOffset;
                                    _offsetData.type = AdjustType.Position;
                                    RealModifiedBoneOffsets.Add(_offsetData);
                                }
                                else
                                {
                                    ModifiedBoneOffset _offsetData = RealModifiedBoneOffsets[index];
                                    _offsetData.LocalPositionOffset += _localPositionOffset;
                                    RealModifiedBoneOffsets[index] = _offsetData;
                                }
                            }
                        }
                        else
                        {
                            // A human bone with no children keeps its scale request unchanged.
                            RealModifiedBoneOffsets.Add(info);
                        }
                    }
                    else
                    {
                        RealModifiedBoneOffsets.Add(info);
                    }
                }
                else
                {
                    // Only position requests are merged; rotation requests are always appended as
                    // separate entries.
                    int posIndex = info.type == AdjustType.Position ? RealModifiedBoneOffsets.FindIndex(o => o.BoneName == info.BoneName && o.type == AdjustType.Position) : -1;
                    if (posIndex == -1)
                    {
                        RealModifiedBoneOffsets.Add(info);
                    }
                    else
                    {
                        ModifiedBoneOffset _merged = RealModifiedBoneOffsets[posIndex];
                        _merged.LocalPositionOffset += info.LocalPositionOffset;
                        RealModifiedBoneOffsets[posIndex] = _merged;
                    }
                }

            }
            
            // applybone
            foreach (ModifiedBoneOffset info in RealModifiedBoneOffsets)
            {
                int index = ModifiedBoneInfos.FindIndex(i => i.BoneName == info.BoneName);
                // The first offset whose bone has no data ends the whole method, so the later
                // offsets, the matrix rebuild and ApplyBone are all skipped.
                if (index == -1)
                {
                    return;
                }


                ModifiedBoneData _data = ModifiedBoneInfos[index];
                switch (info.type)
                {
                    case AdjustType.Position:
                        // Offsets are measured from the origin pose, so repeating the same request
                        // gives the same result instead of piling up.
                        _data.BonePosition = _data.OrginPosition + info.LocalPositionOffset;

                        break;
                    case AdjustType.Rotation:
                        
                        // Rotations combine by adding Euler angles; for example, an origin of
                        // (0,90,0) plus an offset of (0,10,0) gives (0,100,0).
                        _data.BoneRotation = Quaternion.Euler(_data.OrginRotation.eulerAngles + info.LocalRotationOffset.eulerAngles);

                        break;
                    case AdjustType.Scale:
                        // Scale multiplies the origin scale per axis; for example, an origin of
                        // (1,2,1) times (1.5,1,1) gives (1.5,2,1).
                        _data.BoneScale.x = _data.OrginScale.x * info.LocalScaleOffset.x;
                        _data.BoneScale.y = _data.OrginScale.y * info.LocalScaleOffset.y;
                        _data.BoneScale.z = _data.OrginScale.z * info.LocalScaleOffset.z;
                        break;
                }
                ModifiedBoneInfos[index] = _data;
                // if isn't humane bone
                if (!Owner.AvatarRole.IsHumanBone(info.BoneName))
                {
                    AdjustBoneTransform(info.BoneName, allbones, _data.BonePosition, _data.BoneRotation, _data.BoneScale);
                }
            }
            
            // recaculate boneinfo
            Matrix4x4 _meshRotationMatrix = new Matrix4x4();
            {
                // rotate the mesh

                float radian = 90.0f * Mathf.Deg2Rad;

                // These columns build the same 90-degree rotation about X that
                // GetMeshRotationMatrix returns.
                _meshRotationMatrix.SetColumn(0, new Vector4(1, 0, 0, 0));
                _meshRotationMatrix.SetColumn(1, new Vector4(0, Mathf.Cos(radian), Mathf.Sin(radian), 0));
                _meshRotationMatrix.SetColumn(2, new Vector4(0, -Mathf.Sin(radian), Mathf.Cos(radian), 0));
                _meshRotationMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));
            }
            Matrix4x4 _inverseMeshRotationMatrix = _meshRotationMatrix.inverse;

            // change the bonedata 
            foreach (ModifiedBoneData item in ModifiedBoneInfos)
            {
                // Human bones use a unit scale in their matrix, so their own scale does not reach
                // their descendants; non-human bones pass their scale down the chain.
                Vector3 parentscale = Owner.AvatarRole.IsHumanBone(item.BoneName) ? Vector3.one : item.BoneScale;

                if (item.Parent == null)
                {
                    item.BoneMatrix = Matrix4x4.TRS( item.BonePosition, item.BoneRotation, parentscale);
                }
                else
                {
                    // The parent's BoneMatrix is rebuilt earlier in this same loop because parents
                    // come first in the list.
                    item.BoneMatrix = item.Parent.BoneMatrix * Matrix4x4.TRS( item.BonePosition, item.BoneRotation,parentscale);
                }

                if (Owner.AvatarRole.IsHumanBone(item.BoneName))
                {
                    // Only human bones get a new anim bind pose, the inverse of their world matrix
                    // followed by the inverse mesh rotation; other bones keep the value collected
                    // from BoneInfo.
                    item.AnimBindPose = item.BoneMatrix.inverse * _inverseMeshRotationMatrix;
                }
            }

            ApplyBone();

        }

        /// <summary>
        /// Compares the vertical gap between "Bip_root" and the given bone in the origin pose with
        /// the same gap in the supplied bone infos. It returns the change and writes the new gap to
        /// distanceInBone. Example: an origin of 1.0 and 0.0 with new values of 1.1 and 0.0 returns
        /// 0.1 and sets distanceInBone to 1.1. Both names must be present in both lists.
        /// </summary>
        float CaculateDeltaPos(string BottomBoneName , List<BoneInfo> boneinfos,  ref float distanceInBone)
        {
            string MidlleBoneName = "Bip_root";

            int middleboneindex = ModifiedBoneInfos.FindIndex(i => i.BoneName == MidlleBoneName);
            ModifiedBoneData _Midllebonedata = ModifiedBoneInfos[middleboneindex];
            Vector3 MiddleBoneOrginPositon = _Midllebonedata.OrginBoneMatrix.MultiplyPoint(Vector3.zero);

            int _MiddleOrginIndex = boneinfos.FindIndex(i => i.BoneName == MidlleBoneName);

            Vector3 MiddleBoneOffset = boneinfos[_MiddleOrginIndex].BoneMatrixToWorld.MultiplyPoint(Vector3.zero);

            int bottomboneindex = ModifiedBoneInfos.FindIndex(i => i.BoneName == BottomBoneName);

            ModifiedBoneData _bottomdata = ModifiedBoneInfos[bottomboneindex];

            Vector3 BottomBoneOrginPositon = _bottomdata.OrginBoneMatrix.MultiplyPoint(Vector3.zero);

            BoneInfo _buttomorginbone = boneinfos.Find(i => i.BoneName == BottomBoneName);
            Vector3 BottomBoneOffset = _buttomorginbone.BoneMatrixToWorld.MultiplyPoint(Vector3.zero);

            Vector3 OrginRelativelyPosition = MiddleBoneOrginPositon - BottomBoneOrginPositon;
            Vector3 RelativelyPosition = MiddleBoneOffset - BottomBoneOffset;

            Vector3 DeltaPos = RelativelyPosition - OrginRelativelyPosition;

            distanceInBone = RelativelyPosition.y;

            return DeltaPos.y;
        }

        /// <summary>
        /// Builds new bone infos in the order of the avatar's current list, falling back to the
        /// existing info for bones without data. It then publishes every requested offset, rebuilds
        /// the Avatar only when a human bone is targeted, and always saves the skeleton infos.
        /// </summary>
        void ApplyBone()
        {
            List<BoneInfo> _newBoneInfosList = new List<BoneInfo>();

            // calculate modifieddata
            foreach (BoneInfo info in Owner.AvatarRole.BoneInfos)
            {
                ModifiedBoneData _data = ModifiedBoneInfos.Find(i => i.BoneName == info.BoneName);

                if(_data == null || _data.Equals(null))
                {
                    Debug.Log("can not find modiferinfo in ModifiedBoneInfos ,bonename: " + info.BoneName);

                    _newBoneInfosList.Add(info);

                    continue;
                }

                BoneInfo _newBoneInfo = new BoneInfo()
                {
                    BoneName = _data.BoneName,
                    LocalTranslate = _data.BonePosition,
                    LocalRotation = _data.BoneRotation,
                    LocalScale = Owner.AvatarRole.IsHumanBone(_data.BoneName) ? Vector3.one : _data.BoneScale, 
                    BoneParentMatrixToWorld = _data.Parent == null ? Matrix4x4.identity : _data.Parent.BoneMatrix,
                    BindPoseForShapeMatrix = _data.ShapeBindPose,
                    BindPoseForAnimMatrix = _data.AnimBindPose,
                    OriginTranslation = _data.OrginPosition,
                    OriginRotation = _data.OrginRotation,
                    OriginScale = _data.OrginScale, 
                    OrginParentMatrixToWorld = info.OrginParentMatrixToWorld,
                    BPoseForShapeWithoutModelBone = _data.ShapeBindPoseWithoutModelBone,
                };

                _newBoneInfosList.Add( _newBoneInfo);
            }

            foreach(ModifiedBoneOffset offset in BoneOffsets)
            {
                ModifierDataAdjustBone _mdoffset = new ModifierDataAdjustBone();

                _mdoffset.BoneName = offset.BoneName;
                // The modifyType codes 0, 1 and 2 match the order of AdjustType; rotations are
                // published as Euler angles.
                switch (offset.type)
                {
                    case AdjustType.Position:
                        _mdoffset.modifyParam = offset.LocalPositionOffset;
                        _mdoffset.modifyType = 0;
                        break;
                    case AdjustType.Rotation:
                        Quaternion _euler = offset.LocalRotationOffset;
                        _mdoffset.modifyParam = _euler.eulerAngles;
                        _mdoffset.modifyType = 1;
                        break;
                    case AdjustType.Scale:
                        _mdoffset.modifyParam = offset.LocalScaleOffset;
                        _mdoffset.modifyType = 2;
                        break;
                }
                Owner.Data.AdjustBones.UpdateData(_mdoffset);
                Owner.UpdateModifierData(_mdoffset);
            }
            
            // Any single offset on a human bone is enough to rebuild the Animator's avatar.
            bool IsUseBPose = false;
            foreach (ModifiedBoneOffset offset in BoneOffsets)
            {
                if(Owner.AvatarRole.IsHumanBone(offset.BoneName))
                {
                    IsUseBPose = true;
                    break;
                }
            }

            if(IsUseBPose)
            {
                ChangeAvatar(_newBoneInfosList.ToArray());
            }
            Owner.AvatarRole.SaveSkeletonInfos(_newBoneInfosList.ToArray());
        }

        /// <summary>
        /// Runs only after ModifyBone has set IsModifier. It republishes the bone state and reskins
        /// the meshes only when some offset targets a human bone, because non-human edits are
        /// already applied to their transforms.
        /// </summary>
        public override void Apply()
        {
            if (IsModifier == false)
                return;
            ApplyBone();

            bool IsUseBPose = false;
            foreach (ModifiedBoneOffset offset in BoneOffsets)
            {
                if (Owner.AvatarRole.IsHumanBone(offset.BoneName))
                {
                    IsUseBPose = true;
                    break;
                }
            }
            if(IsUseBPose)
            {
                UpdateVertices();
            }
        }

        /// <summary>
        /// Inserts or replaces offsets keyed by bone name and type, so a later entry with the same
        /// key, even in the same batch, wins. It then applies them at once and is ignored before
        /// Cache.
        /// </summary>
        public void ModifyBone(List<ModifiedBoneOffset> offsets)
        {
            if (IsCached == false)
                return;
            IsModifier = true;
            foreach (ModifiedBoneOffset info in offsets)
            {
                int index = BoneOffsets.FindIndex(b => b.BoneName == info.BoneName && b.type == info.type);
                if (index == -1)
                {
                    BoneOffsets.Add(info);
                }
                else
                {
                    BoneOffsets[index] = info;
                }
            }

            ApplyModificationToBone();
        }

        /// <summary>
        /// Returns the anim bind poses in renderer bone order; a bone with no data keeps a default
        /// all-zero matrix in its slot.
        /// </summary>
        Matrix4x4[] CaculateBindPose(SkinnedMeshRenderer renderer)
        {
            Matrix4x4[] _bindposes = new Matrix4x4[renderer.bones.Length];
            Transform[] _bones = renderer.bones;

            for (int boneIndex = 0; boneIndex < _bones.Length; boneIndex++)
            {
                string bonename = _bones[boneIndex].name;
                int index = ModifiedBoneInfos.FindIndex(info => info.BoneName == bonename);

                if (index == -1)
                {
                    continue;
                }
                ModifiedBoneData _data = ModifiedBoneInfos[index];
                _bindposes[boneIndex] = _data.AnimBindPose;
            }
            
            return _bindposes;
        }

        /// <summary>
        /// Builds a 90-degree rotation about X that maps +Y to +Z and +Z to -Y, used in front of
        /// every skinning matrix.
        /// </summary>
        Matrix4x4 GetMeshRotationMatrix()
        {
            Matrix4x4 _meshRotationMatrix = new Matrix4x4();

            float radian = 90.0f * Mathf.Deg2Rad;

            _meshRotationMatrix.SetColumn(0, new Vector4(1, 0, 0, 0));
            _meshRotationMatrix.SetColumn(1, new Vector4(0, Mathf.Cos(radian), Mathf.Sin(radian), 0));
            _meshRotationMatrix.SetColumn(2, new Vector4(0, -Mathf.Sin(radian), Mathf.Cos(radian), 0));
            _meshRotationMatrix.SetColumn(3, new Vector4(0, 0, 0, 1));

            return _meshRotationMatrix;
        }

        /// <summary>
        /// Holds the baked per-part data that CacheVertices produces and the skinning paths read by
        /// part name.
        /// </summary>
        public struct CachedDataType
        {
            public CachedPartData[] PartDatas;
        }

        public struct ModifiedMeshDeltaData
        {
            public string MeshDeltaID;
            public float Weight;
        }

        /// <summary>
        /// Only the field that matches type is read: a position is added to the origin position, a
        /// rotation's Euler angles are added to the origin's, and a scale multiplies the origin
        /// scale, or pushes the children aside for a human bone that has children.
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
        }
        /// <summary>
        /// A class, so Parent links point to the same objects held in ModifiedBoneInfos and edits
        /// made through the list are seen by their children. The Bone* fields hold the current
        /// local pose and the Orgin* fields hold the original pose; BoneMatrix and OrginBoneMatrix
        /// are the matching world matrices.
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
            public ModifiedBoneData Parent;
            public Matrix4x4 BoneMatrix;

            public Matrix4x4 OrginBoneMatrix;
            public Vector3 OrginPosition;
            public Quaternion OrginRotation;
            public Vector3 OrginScale;
            public Matrix4x4 ShapeBindPoseWithoutModelBone;
        }


        /// <summary>
        /// A struct whose copies share arrays and compute buffers but not field assignments, which
        /// is why CacheVertices writes its copy back into the list.
        /// </summary>
        public struct CachedPartData
        {
            public string PartName;
            public Vector3[] InputVertices { get; private set; }
            public Vector3[] InputNormals { get; private set; }
            public Vector3[] OutputVertices { get; private set; }
            public ComputeBuffer BoneMatrix;
            public ComputeBuffer VertexBoneWeight;
            public ComputeBuffer VertexInput;
            public ComputeBuffer VertexOutput;

            public int DispatchCount;

            /// <summary>
            /// Reuses the existing array when the lengths match and reallocates otherwise, then
            /// copies the values in.
            /// </summary>
            public void SetInputVertices(List<Vector3> InputVerts)
            {
                if (InputVertices == null || InputVertices.Length != InputVerts.Count)
                    InputVertices = new Vector3[InputVerts.Count];
                for (int i = 0; i < InputVertices.Length; i++)
                {
                    InputVertices[i] = InputVerts[i];
                }
            }
            public void SetInputVertices(Vector3[] InputVerts)
            {
                if (InputVertices == null || InputVertices.Length != InputVerts.Length)
                    InputVertices = new Vector3[InputVerts.Length];
                for (int i = 0; i < InputVertices.Length; i++)
                {
                    InputVertices[i] = InputVerts[i];
                }
            }
            public void SetInputNormals(List<Vector3> InputNorms)
            {
                if (InputNormals == null || InputNormals.Length != InputNorms.Count)
                    InputNormals = new Vector3[InputNorms.Count];
                for (int i = 0; i < InputNormals.Length; i++)
                {
                    InputNormals[i] = InputNorms[i];
                }
            }
            public void SetInputNormals(Vector3[] InputNorms)
            {
                if (InputNormals == null || InputNormals.Length != InputNorms.Length)
                    InputNormals = new Vector3[InputNorms.Length];
                for (int i = 0; i < InputNormals.Length; i++)
                {
                    InputNormals[i] = InputNorms[i];
                }
            }
            public void SetOutputVertices(Vector3[] OutputVerts)
            {
                if (OutputVertices == null || OutputVertices.Length != OutputVerts.Length)
                    OutputVertices = new Vector3[OutputVerts.Length];
                for (int i = 0; i < OutputVertices.Length; i++)
                {
                    OutputVertices[i] = OutputVerts[i];
                }
            }
            /// <summary>
            /// Adds element-wise over the current array's length, starting from zeros when no array
            /// exists yet; AddVertices must be at least that long.
            /// </summary>
            public void AddInputVertices(Vector3[] AddVertices)
            {
                if (AddVertices == null || AddVertices.Length == 0)
                    return;
                if (InputVertices == null)
                    InputVertices = new Vector3[AddVertices.Length];
                for (int i = 0; i < InputVertices.Length; i++)
                {
                    InputVertices[i] += AddVertices[i];
                }
            }

            /// <summary>
            /// Works like AddInputVertices, but on the normals array.
            /// </summary>
            public void AddInputNormals(Vector3[] AddNormals)
            {
                if (AddNormals == null || AddNormals.Length == 0)
                    return;
                if (InputNormals == null)
                    InputNormals = new Vector3[AddNormals.Length];
                for (int i = 0; i < InputNormals.Length; i++)
                {
                    InputNormals[i] += AddNormals[i];
                }
            }

        }

        /// <summary>
        /// The member order gives Position 0, Rotation 1 and Scale 2, the same codes that ApplyBone
        /// publishes as modifyType.
        /// </summary>
        public enum AdjustType
        {
            Position,
            Rotation,
            Scale,
        }
    }
}
