/*
 * Builds a CPU-side copy of a skinned mesh's vertices, normals and tangents in world space, and
 * sorts the vertex indices into a uniform 3D grid of boxes so that nearby vertices can be found
 * quickly. Init fills that grid once and caches each blend shape's frame-0 deltas by name. It also
 * keeps baked per-body-type arrays in static fields so later instances can reuse them.
 * FindNearestVertexIndices walks the grid cells that touch a query sphere and records every index
 * it returns. UpdateCachedVertices then rebuilds only those recorded vertices from the current
 * blend-shape weights and bone transforms, so Init must run before either.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
namespace HDAvatarEditer {
    public class MeshHelper {
        /// <summary>
        /// One grid cell: an axis-aligned box plus the indices of the skinned vertices that fell
        /// inside it during Init; VertexIndices stays null for a cell that received none.
        /// </summary>
        struct AABB {
            public Vector3 Min;
            public Vector3 Max;
            public List<int> VertexIndices;
            /// <summary>
            /// Clamps each coordinate into [Min, Max], giving the closest point of the box, and a
            /// point inside returns itself. E.g. Min (0,0,0), Max (1,1,1) and Point (2,0.5,-1) give
            /// (1,0.5,0).
            /// </summary>
            public Vector3 NearestPoint(Vector3 Point) {
                return new Vector3(Mathf.Clamp(Point.x, Min.x, Max.x), Mathf.Clamp(Point.y, Min.y, Max.y), Mathf.Clamp(Point.z, Min.z, Max.z));
            }

        }
        /// <summary>
        /// Integer cell coordinates into the grid arrays.
        /// </summary>
        struct INT3 {
            public INT3(int inx, int iny, int inz) {
                this.x = inx;
                this.y = iny;
                this.z = inz;
            }
            public int x, y, z;
        }
        SkinnedMeshRenderer _Mesh;
        /// <summary>
        /// Per-vertex skinned data, indexed like the shared mesh. Init fills every entry,
        /// UpdateCachedVertices rewrites recorded entries, and the Get accessors read them.
        /// </summary>
        Vector3[] _Vertices;
        Vector3[] _Normals;
        Vector4[] _Tangents;
        /// <summary>
        /// One bone weight per vertex, read again on each UpdateCachedVertices.
        /// </summary>
        BoneWeight[] _BoneWeights;
        /// <summary>
        /// Nullable so that cells holding no vertices stay null and are skipped by
        /// FindOverlapGrids; the array is null until Init runs.
        /// </summary>
        AABB?[, ,] _Grids = null;
        /// <summary>
        /// Edge length of each cubic cell, in the units of the renderer bounds.
        /// </summary>
        float _GridUnits = 1.0f;
        Bounds _Bounds;
        /// <summary>
        /// Name of the blend shape whose frame-0 deltas are added to the base mesh to form the Man
        /// data.
        /// </summary>
        private static string SexBlendshapeNmae = "12_1_0";
        /// <summary>
        /// Every vertex index ever returned by FindNearestVertexIndices, without duplicates;
        /// UpdateCachedVertices recomputes only these.
        /// </summary>
        List<int> VertexIndexsAsVirtualBone = new List<int>();
        /// <summary>
        /// Static, so shared by every MeshHelper instance and kept across Init calls. The Man
        /// arrays hold the base mesh plus the SexBlendshapeNmae deltas, unskinned.
        /// </summary>
        public static Vector3[] ManVertexes = null;
        public static Vector3[] ManNormals = null;
        public static Vector4[] ManTangents = null;
        public static Vector3[] WomanVertexs = null;
        public static Vector3[] WomanNormals = null;
        public static Vector4[] WomanTangents = null;

        /// <summary>
        /// Copies of the shared mesh bind poses taken by ReadOrginVertexes; in this class only
        /// WomanBindPose is read back, in the Origin branch of Init.
        /// </summary>
        public static Matrix4x4[] ManBindPose = null;
        public static Matrix4x4[] WomanBindPose = null;

        /// <summary>
        /// Skinned results cached by Init. Once they are non-null they are copied into the working
        /// arrays instead of being recomputed, so they reflect the bone pose from when they were
        /// first built.
        /// </summary>
        public static Vector3[] FinalManVertexes=null;
        public static Vector3[] FinalManNormals = null;
        public static Vector4[] FinalManTangents = null;

        public static Vector3[] FinalWomanVertexs = null;
        public static Vector3[] FinalWomanNormals = null;
        public static Vector4[] FinalWomanTangents = null;

        /// <summary>
        /// Reads through sharedMesh, which returns the asset data without the renderer's blend
        /// weights or skinning applied.
        /// </summary>
        Mesh CachedMesh { get { return _Mesh.sharedMesh; } }

        /// <summary>
        /// Frame-0 deltas per blend shape, keyed by name. Dictionary.Add throws on a repeated key
        /// and this dictionary is never cleared, so Init can run only once per instance.
        /// </summary>
        public Dictionary<string, DeltaBlendShapes> Blendshapes = new Dictionary<string, DeltaBlendShapes>();
        /// <summary>
        /// Each array holds one entry per vertex, as GetBlendShapeFrameVertices fills it; the
        /// tangent deltas are 3D and are applied through TangentAdd.
        /// </summary>
        public struct DeltaBlendShapes {
            public Vector3[] deltapos;
            public Vector3[] deltanor;
            public Vector3[] deltatan;
        }

        /// <summary>
        /// Number of cells along x, y and z.
        /// </summary>
        INT3 _aabbcount;
        Vector3 _start;//区域起始点

        /// <summary>
        /// Needs the renderer's bones and the bind poses used below, since skinning indexes them
        /// through the bone weights. GirdUnits must be positive, or the cell counts divide by zero.
        /// </summary>
        public void Init(SkinnedMeshRenderer Mesh, float GirdUnits, string RoleType) {
            RoleType =PHYSIQUE_TYPE.Man.ToString();
            _GridUnits = GirdUnits;//分割区域的默认大小
            Mesh.sharedMesh.RecalculateBounds();//重新计算Bound
            _Mesh = Mesh;//赋值Mesh
            _Bounds = Mesh.bounds;//获取所绑定对应体型的Mesh大小
            var aabb = Mesh.bounds;//赋值aabb
            var max = aabb.max;
            var min = aabb.min;
            // The +1 adds a spare cell, so the grid, centred on the bounds below, overhangs each
            // side by at least half a cell. E.g. a width of 2.3 with cell size 1 gives ceil(2.3)+1
            // = 4 cells, overhanging 0.85 on each side.
            int countx = Mathf.CeilToInt((max.x - min.x) / _GridUnits) + 1;//长宽高各自需要分割的区域数量
            int county = Mathf.CeilToInt((max.y - min.y) / _GridUnits) + 1;
            int countz = Mathf.CeilToInt((max.z - min.z) / _GridUnits) + 1;

            _aabbcount.x = countx;//记录下长宽高区域数量
            _aabbcount.y = county;
            _aabbcount.z = countz;


            // The lower corner of the grid is half its total extent below the bounds centre, which
            // keeps the bounds in the middle of the cells.
            float startx = -(countx * _GridUnits) * 0.5f + aabb.center.x;//起始点由Bound中心点位置开始计算
            float starty = -(county * _GridUnits) * 0.5f + aabb.center.y;
            float startz = -(countz * _GridUnits) * 0.5f + aabb.center.z;
            _start.x = startx;
            _start.y = starty;
            _start.z = startz;
            // A plain struct array is used while sorting vertices into cells; afterwards, only
            // cells that received vertices are copied into the nullable _Grids.
            AABB[, ,] templist = new AABB[countx, county, countz];
            for (int x = 0 ; x < countx ; x++) {
                for (int y = 0 ; y < county ; y++) {
                    for (int z = 0 ; z < countz ; z++) {
                        // Cell (x,y,z) spans [start + index*unit, start + (index+1)*unit) on each
                        // axis, which matches the flooring in FindAABBIndex.
                        templist[x , y , z].Min = new Vector3(startx + x * _GridUnits , starty + y * _GridUnits , startz + z * _GridUnits);
                        templist[x , y , z].Max = templist[x , y , z].Min + new Vector3(_GridUnits , _GridUnits , _GridUnits);
                    }
                }
            }
            _BoneWeights = Mesh.sharedMesh.boneWeights;


            int noneBoundsCount = 0;
            Boolean isNeedGenManFV = false;
            Boolean isNeedGenWomanFV = false;

            // Frame-0 deltas of the SexBlendshapeNmae shape. They stay zero when the Man arrays
            // are already cached or when the mesh lacks that shape.
            var vex = new Vector3[Mesh.sharedMesh.vertexCount];//男体动态捏脸所需的捏臀型Blenshapes
            var nor = new Vector3[Mesh.sharedMesh.vertexCount];
            var tan = new Vector3[Mesh.sharedMesh.vertexCount];


            // Allocating the arrays only marks them for regeneration; the vertex loop below fills
            // them.
            if ((FinalWomanVertexs == null || FinalWomanNormals == null) || FinalWomanTangents == null)//坐标/法线/切线有一项为空,则需要重新生成Vertexs/Normals/Tangents
            {
                FinalWomanVertexs = new Vector3[_Mesh.sharedMesh.vertexCount];
                FinalWomanNormals = new Vector3[_Mesh.sharedMesh.vertexCount];
                FinalWomanTangents = new Vector4[_Mesh.sharedMesh.vertexCount];

                isNeedGenWomanFV = true;


            }
            // Same check for the Man arrays. When they are rebuilt, the unskinned Man arrays are
            // reallocated too, and the loop below refills them.
            if ((FinalManVertexes == null || FinalManNormals == null) || FinalManTangents == null) {
                FinalManVertexes = new Vector3[_Mesh.sharedMesh.vertexCount];
                FinalManNormals = new Vector3[_Mesh.sharedMesh.vertexCount];
                FinalManTangents = new Vector4[_Mesh.sharedMesh.vertexCount];

                isNeedGenManFV = true;
                int vc = Mesh.sharedMesh.vertexCount;
                ManVertexes = new Vector3[vc];
                ManNormals = new Vector3[vc];
                ManTangents = new Vector4[vc];

                // GetBlendShapeIndex returns -1 for an unknown name, which leaves the deltas at
                // zero.
                int bidex = Mesh.sharedMesh.GetBlendShapeIndex(SexBlendshapeNmae);

                if (bidex >= 0) {
                    var wight = Mesh.GetBlendShapeWeight(bidex);
                    Mesh.sharedMesh.GetBlendShapeFrameVertices(bidex, 0, vex, nor, tan);
                }


            }



            {
                // Reallocated on every Init, so the working arrays are separate from the static
                // ones; the loop below copies values into them element by element.
                _Vertices = new Vector3[Mesh.sharedMesh.vertexCount];
                _Normals = new Vector3[Mesh.sharedMesh.vertexCount];
                _Tangents = new Vector4[Mesh.sharedMesh.vertexCount];
            }


            Stopwatch watch = new Stopwatch();

            watch.Start();
            // For each vertex, the loop takes skinned values either by computing them or from the
            // static cache, stores them in the working arrays, and files the index under the cell
            // that contains its skinned position.
            for (int i = 0 ; i < Mesh.sharedMesh.vertices.Length ; i++) {
                Vector3 fv = Vector3.zero;
                Vector3 fnor = Vector3.zero;
                Vector4 ftan = Vector4.zero;

                // Bone weights are indexed like vertices, so the mesh must provide one per vertex.
                var weight = _BoneWeights[i];
                // This branch skins with WomanBindPose, which ReadOrginVertexes must have filled
                // beforehand.
                if ((RoleType == PHYSIQUE_TYPE.Origin.ToString() || RoleType == PHYSIQUE_TYPE.Origin.ToString())) {
                    
                    if (isNeedGenWomanFV) {
                        SkinVertex(fv, fnor, ftan, weight, WomanBindPose, out fv, out fnor, out ftan);
                        FinalWomanVertexs[i] = fv;
                        FinalWomanNormals[i] = fnor;
                        FinalWomanTangents[i] = ftan;

                    }//如果不需要重新生成女体动态捏脸的数据
                    else {
                        fv = FinalWomanVertexs[i];
                        fnor = FinalWomanNormals[i];
                        ftan = FinalWomanTangents[i];
                    }
                }
                else if (RoleType == PHYSIQUE_TYPE.Man.ToString()) {
                    if (isNeedGenManFV) {
                        // Base vertex plus the blend-shape delta at full strength, saved unskinned
                        // in the Man arrays, then skinned with the mesh's own bind poses and saved
                        // in the Final Man arrays.
                        fv = Mesh.sharedMesh.vertices[i] + vex[i];
                        fnor = Mesh.sharedMesh.normals[i] + nor[i];
                        ftan = TangentAdd(Mesh.sharedMesh.tangents[i], tan[i]);
                        ManVertexes[i] = fv;
                        ManNormals[i] = fnor;
                        ManTangents[i] = ftan;
                        SkinVertex(fv, fnor, ftan, weight, Mesh.sharedMesh.bindposes, out fv, out fnor, out ftan);
                        FinalManVertexes[i] = fv;
                        FinalManNormals[i] = fnor;
                        FinalManTangents[i] = ftan;

                    }
                    
                    //如果不需要重新生成男体动态捏脸的数据
                    else {
                        fv = FinalManVertexes[i];
                        fnor = FinalManNormals[i];
                        ftan = FinalManTangents[i];
                    }
                }
                // If neither branch matches RoleType, fv, fnor and ftan keep their zero start
                // values.
                _Vertices[i] = fv;
                _Normals[i] = fnor;
                _Tangents[i] = ftan;

                // Vertices are sorted into cells by skinned position, so later queries must pass
                // positions in that same space.
                var index = FindAABBIndex(fv);

                if (index.HasValue)//顶点在区域范围内，则加入对应Block的顶点队列；
                {
                    INT3 pos = index.Value;
                    if (templist[pos.x, pos.y, pos.z].VertexIndices == null)//为顶点队列分配空间；
                        templist[pos.x, pos.y, pos.z].VertexIndices = new List<int>();
                    templist[pos.x , pos.y , pos.z].VertexIndices.Add(i);
                }
                else {
                    // A vertex outside the grid is only counted here and joins no cell, so queries
                    // can never return it.
                    noneBoundsCount++;
                }
            }

            // Cells left without vertices stay null in _Grids, which lets FindOverlapGrids skip
            // them.
            _Grids = new AABB?[countx, county, countz];//给_Grids分配 
            for (int x = 0 ; x < countx ; x++) {
                for (int y = 0 ; y < county ; y++) {
                    for (int z = 0 ; z < countz ; z++) {
                        if (templist[x , y , z].VertexIndices == null)//如果对应的block不在判定的范围内，无法赋值
                        {
                            continue;
                        }
                        else
                            _Grids[x , y , z] = templist[x , y , z];//在范围内，赋值
                    }
                }
            }
            // Caches each blend shape's frame-0 deltas by name for UpdateCachedVertices, which
            // later scales them linearly by the renderer weight.
            int BlendCount = CachedMesh.blendShapeCount;
            for (int i = 0 ; i < BlendCount ; i++) {

                var weight_ = _Mesh.GetBlendShapeWeight(i);
                var shapename = CachedMesh.GetBlendShapeName(i);
                // A fresh set of arrays for each shape is needed because the dictionary keeps
                // references to the filled arrays.
                Vector3[] tmpv = new Vector3[_Vertices.Length];
                Vector3[] tmpn = new Vector3[_Normals.Length];
                Vector3[] tmpt = new Vector3[_Tangents.Length];
                CachedMesh.GetBlendShapeFrameVertices(i, 0, tmpv, tmpn, tmpt);
          
                DeltaBlendShapes dres;
                dres.deltanor = tmpn;
                dres.deltapos = tmpv;
                dres.deltatan = tmpt;
                Blendshapes.Add(shapename, dres);
            }
        }

        // 读取原始坐标，法线，切线
        //此功能主要是为后面进行身体捏脸手动修改原始数据提供
        public static void ReadOrginVertexes(PHYSIQUE_TYPE roletype, SkinnedMeshRenderer Mesh) {
            // Fills the static unskinned base arrays for one body type from the shared mesh. It
            // rebuilds them only when the cached arrays are null, empty or sized for another
            // vertex count, so repeat calls with the same mesh do nothing.
            if (roletype == PHYSIQUE_TYPE.Origin || roletype == PHYSIQUE_TYPE.Origin) {
                if (WomanVertexs == null || WomanVertexs.Length == 0 || !(WomanVertexs.Length == Mesh.sharedMesh.vertexCount)) {
                    // Bind poses are copied only while the cached copy is null or empty; after
                    // that, a mesh with a different bone count keeps the first copy.
                    if (WomanBindPose == null || WomanBindPose.Length == 0) {
                        WomanBindPose = new Matrix4x4[Mesh.sharedMesh.bindposes.Length];
                        var bindposes = Mesh.sharedMesh.bindposes;
                        for (int i = 0 ; i < bindposes.Length ; i++) {
                            WomanBindPose[i] = bindposes[i];
                        }
                    }
                    int vc = Mesh.sharedMesh.vertexCount;
                    WomanVertexs = new Vector3[vc];
                    WomanNormals = new Vector3[vc];
                    WomanTangents = new Vector4[vc];
                    // No blend shape is applied here, so the Woman arrays are the raw base mesh.
                    Mesh.sharedMesh.vertices.CopyTo(WomanVertexs, 0);
                    Mesh.sharedMesh.normals.CopyTo(WomanNormals, 0);
                    Mesh.sharedMesh.tangents.CopyTo(WomanTangents, 0);
                }
                        
            }
            else if(roletype==PHYSIQUE_TYPE.Man)
            {
                if (ManBindPose == null || ManBindPose.Length == 0) {
                    ManBindPose = new Matrix4x4[Mesh.sharedMesh.bindposes.Length];
                    var bindposes = Mesh.sharedMesh.bindposes;
                    for (int i = 0 ; i < bindposes.Length ; i++) {
                        ManBindPose[i] = bindposes[i];
                    }
                }
                if (ManVertexes == null || ManVertexes.Length == 0 || !(ManVertexes.Length == Mesh.sharedMesh.vertexCount)) {
                    int vc = Mesh.sharedMesh.vertexCount;
                    ManVertexes = new Vector3[vc];
                    ManNormals = new Vector3[vc];
                    ManTangents = new Vector4[vc];

                    Vector3[] tmpv = new Vector3[Mesh.sharedMesh.vertexCount];
                    Vector3[] tmpn = new Vector3[Mesh.sharedMesh.vertexCount];
                    Vector3[] tmpt = new Vector3[Mesh.sharedMesh.vertexCount];
                    // Same name lookup as in Init; here the deltas are added at full frame
                    // strength, whatever weight the renderer currently shows.
                    var index = Mesh.sharedMesh.GetBlendShapeIndex(SexBlendshapeNmae);

                    if (index >= 0) {
                        var wight = Mesh.GetBlendShapeWeight(index);
                        Mesh.sharedMesh.GetBlendShapeFrameVertices(index,0, tmpv, tmpn, tmpt);
                        for (int i = 0 ; i < Mesh.sharedMesh.vertexCount ; i++) {
                            // E.g. base (0,1,0) with delta (0.1,0,0) stores (0.1,1,0), and
                            // TangentAdd keeps each tangent's w.
                            ManVertexes[i] = Mesh.sharedMesh.vertices[i] + tmpv[i];
                            ManNormals[i] = Mesh.sharedMesh.normals[i] + tmpn[i];
                            ManTangents[i] = TangentAdd(Mesh.sharedMesh.tangents[i], tmpt[i]);

                        }
                    }
                    else {//如果模型BlendShapes没有男体捏臀，那么永固为八分脸
                        Mesh.sharedMesh.vertices.CopyTo(ManVertexes, 0);
                        Mesh.sharedMesh.normals.CopyTo(ManNormals, 0);
                        Mesh.sharedMesh.tangents.CopyTo(ManTangents, 0);
                    }
                }
            }
            
        }

        //刷新顶点信息
        public void UpdateCachedVertices() {
            // Starts the recorded vertices again from the unskinned shared mesh data; all others
            // keep their baked Init values.
            Vector3[] meshVertices = CachedMesh.vertices;
            Vector3[] meshNormals = CachedMesh.normals;
            Vector4[] meshTangents = CachedMesh.tangents;
            for (int j = 0 ; j < VertexIndexsAsVirtualBone.Count ; j++) {
                int id = VertexIndexsAsVirtualBone[j];
                _Vertices[id] = meshVertices[id];
                _Normals[id] = meshNormals[id];
                _Tangents[id] = meshTangents[id];
            }
            // Read again so the skinning step below uses the mesh's current weights.
            _BoneWeights = CachedMesh.boneWeights;

            #region Update by Blendshapes
            // Blend shapes are added to the unskinned data in index order, before skinning.
            for (int i = 0 ; i < CachedMesh.blendShapeCount ; i++) {

                var w = _Mesh.GetBlendShapeWeight(i);
                var name = CachedMesh.GetBlendShapeName(i);

                // Weights at or below float.Epsilon, negative weights included, are skipped.
                if (w < float.Epsilon || w.Equals(float.Epsilon)) {
                    continue;
                }
                // Converts the renderer's 0-100 weight into a factor: 50 gives 0.5, so half of
                // each delta is added.
                w *= 0.01f;

                // The indexer throws when a shape name was not cached by Init.
                Vector3[] deltaVertices = Blendshapes[name].deltapos;
                Vector3[] deltanormals = Blendshapes[name].deltanor;
                Vector3[] deltatangents = Blendshapes[name].deltatan;

                // Only vertices recorded by earlier nearest-vertex queries are updated; all others
                // keep their baked Init values.
                for (int j = 0 ; j < VertexIndexsAsVirtualBone.Count ; j++) {
                    int id = VertexIndexsAsVirtualBone[j];
                    _Vertices[id] += deltaVertices[id] * w;
                    _Normals[id] += deltanormals[id] * w;
                    // Tangent deltas are 3D, and TangentAdd keeps the existing w.
                    _Tangents[id] = TangentAdd(_Tangents[id], deltatangents[id] * w);
                }
            }
            #endregion

            // Last, each recorded vertex is skinned with the current bone transforms, replacing
            // the morphed values in place.
            for (int i = 0 ; i < VertexIndexsAsVirtualBone.Count ; i++) {
                int VertexIndex = VertexIndexsAsVirtualBone[i];
                var vertex = _Vertices[VertexIndex];
                var normal = _Normals[VertexIndex];
                var tangent = _Tangents[VertexIndex];
                var weight = _BoneWeights[VertexIndex];
                SkinVertex(vertex, normal, tangent, weight, _Mesh.sharedMesh.bindposes, out vertex, out normal, out tangent);
                _Vertices[VertexIndex] = vertex;
                _Normals[VertexIndex] = normal;
                _Tangents[VertexIndex] = tangent;
            }
        }

        //获得顶点对于骨骼的位置数据
        public void SkinVertex(Vector3 InVertex, Vector3 InNormal, Vector4 InTangent, BoneWeight boneweights, Matrix4x4[] bindposes, out Vector3 outVertex, out Vector3 outNormal, out Vector4 outTangent) {
            // Linear blend skinning with up to four influences. The position uses w = 1 so that
            // bone translation applies, and the result is in world space because each bone matrix
            // includes localToWorldMatrix.
            Vector4 vertex = new Vector4(InVertex.x, InVertex.y, InVertex.z, 1);
            Transform[] bones = _Mesh.bones;
            // Bone matrix = current localToWorldMatrix times that bone's bind pose. A zero weight
            // skips the matrix, so its bone index is never read.
            Matrix4x4 m0 = (boneweights.weight0 > 0) ? (bones[boneweights.boneIndex0].localToWorldMatrix * bindposes[boneweights.boneIndex0]) : Matrix4x4.identity;
            Matrix4x4 m1 = (boneweights.weight1 > 0) ? (bones[boneweights.boneIndex1].localToWorldMatrix * bindposes[boneweights.boneIndex1]) : Matrix4x4.identity;
            Matrix4x4 m2 = (boneweights.weight2 > 0) ? (bones[boneweights.boneIndex2].localToWorldMatrix * bindposes[boneweights.boneIndex2]) : Matrix4x4.identity;
            Matrix4x4 m3 = (boneweights.weight3 > 0) ? (bones[boneweights.boneIndex3].localToWorldMatrix * bindposes[boneweights.boneIndex3]) : Matrix4x4.identity;

            Vector4 _v0 = (boneweights.weight0 > 0) ? m0 * vertex : Vector4.zero;
            Vector4 _v1 = (boneweights.weight1 > 0) ? m1 * vertex : Vector4.zero;
            Vector4 _v2 = (boneweights.weight2 > 0) ? m2 * vertex : Vector4.zero;
            Vector4 _v3 = (boneweights.weight3 > 0) ? m3 * vertex : Vector4.zero;

            // The blend assumes the weights sum to 1. E.g. weights 0.75 and 0.25 on bones that
            // move the point to (1,0,0) and (0,1,0) give (0.75,0.25,0). The w component is dropped
            // when assigned to the Vector3 output.
            vertex = _v0 * boneweights.weight0 + _v1 * boneweights.weight1 + _v2 * boneweights.weight2 + _v3 * boneweights.weight3;
            outVertex = vertex;

            // w = 0 means only rotation and scale act on normals and tangents; the blended vectors
            // are not renormalised.
            Vector4 normal = new Vector4(InNormal.x, InNormal.y, InNormal.z, 0);
            Vector4 _n0 = (boneweights.weight0 > 0) ? m0 * normal : Vector4.zero;
            Vector4 _n1 = (boneweights.weight1 > 0) ? m1 * normal : Vector4.zero;
            Vector4 _n2 = (boneweights.weight2 > 0) ? m2 * normal : Vector4.zero;
            Vector4 _n3 = (boneweights.weight3 > 0) ? m3 * normal : Vector4.zero;

            normal = _n0 * boneweights.weight0 + _n1 * boneweights.weight1 + _n2 * boneweights.weight2 + _n3 * boneweights.weight3;
            outNormal = normal;


            // The tangent's w is carried over unchanged, so the bone matrices never act on it.
            float w = InTangent.w;
            Vector4 tangent = new Vector4(InTangent.x, InTangent.y, InTangent.z, 0);
            Vector4 _t0 = (boneweights.weight0 > 0) ? m0 * tangent : Vector4.zero;
            Vector4 _t1 = (boneweights.weight1 > 0) ? m1 * tangent : Vector4.zero;
            Vector4 _t2 = (boneweights.weight2 > 0) ? m2 * tangent : Vector4.zero;
            Vector4 _t3 = (boneweights.weight3 > 0) ? m3 * tangent : Vector4.zero;

            tangent = _t0 * boneweights.weight0 + _t1 * boneweights.weight1 + _t2 * boneweights.weight2 + _t3 * boneweights.weight3;
            tangent.w = w;
            outTangent = tangent;
        }

        /// <summary>
        /// 计算新的Tangent向量（顶点坐标+切线）
        /// </summary>
        /// <param name="Tangent"></param>
        /// <param name="deltaTangent"></param>
        /// <returns></returns>
        public static Vector4 TangentAdd(Vector4 Tangent, Vector3 deltaTangent) {
            // Adds the xyz delta and keeps w, which GetBinormal uses as a sign. E.g. (1,0,0,-1)
            // plus (0,0.5,0) gives (1,0.5,0,-1).
            return new Vector4(Tangent.x + deltaTangent.x, Tangent.y + deltaTangent.y, Tangent.z + deltaTangent.z, Tangent.w);
        }

        #region 为维护新的顶点表。重写部分方法
        /// <summary>
        /// 获得当前模型中某个顶点的坐标
        /// </summary>
        /// <param name="VertexIndex"></param>
        /// <returns></returns>
        public Vector3 GetVertexPosition(int VertexIndex) {
            // Values date from Init, or from the last UpdateCachedVertices for recorded vertices;
            // an index outside the vertex count throws.
            return _Vertices[VertexIndex];
        }
        /// <summary>
        /// 获得当前模型中某个顶点的法线
        /// </summary>
        /// <param name="VertexIndex"></param>
        /// <returns></returns>
        public Vector3 GetNormal(int VertexIndex) {
            return _Normals[VertexIndex];
        }
        /// <summary>
        /// 获得当前模型中某个顶点的切线(向量+大小)
        /// </summary>
        /// <param name="VertexIndex"></param>
        /// <returns></returns>
        public Vector4 GetTangent(int VertexIndex) {
            return _Tangents[VertexIndex];
        }
        /// <summary>
        /// 获得当前模型中某个顶点的切线方向
        /// </summary>
        /// <param name="VertexIndex"></param>
        /// <returns></returns>
        public Vector3 GetBinormal(int VertexIndex) {
            Vector3 tangent = new Vector3(_Tangents[VertexIndex].x, _Tangents[VertexIndex].y, _Tangents[VertexIndex].z);
            float w = _Tangents[VertexIndex].w;
            // cross(normal, tangent) scaled by w, so a w of -1 flips the direction; the result is
            // not normalised.
            return Vector3.Cross(_Normals[VertexIndex], tangent) * w;
        }

        /// <summary>
        /// 通过原始坐标寻找距离最近的顶点索引
        /// </summary>
        /// <param name="Position">坐标</param>
        /// <param name="Range">范围</param>
        /// <param name="MaxCount">设定多少个顶点</param>
        /// <param name="VertexIndices">返回的顶点集合</param>
        public void FindNearestVertexIndices(Vector3 Position, float Range, int MaxCount, ref List<int> VertexIndices) {
            // Collects up to MaxCount of the vertices nearest Position, drawn from all grid cells
            // that touch the sphere of radius Range. Distances are used only for ranking and are
            // not compared with Range.
            List<KeyValuePair<int, float>> _result = new List<KeyValuePair<int, float>>();  //顶点索引和距离集合

            List<AABB?> _overlap = new List<AABB?>();//范围内区域集合
            FindOverlapGrids(Position, Range, ref _overlap);//查找范围内的区域

            Mesh mesh = CachedMesh;
            // When there is no shared mesh, the method returns and leaves VertexIndices unchanged.
            if (mesh == null)
                return;
            foreach (AABB? aabb in _overlap) {

                // Every cell in _overlap is non-null with at least one index, because only filled
                // cells are stored in _Grids.
                foreach (var VertexIndex in aabb.Value.VertexIndices) {//在给定区域上套用顶点索引集合

                    Vector3 VertexPosition = _Vertices[VertexIndex];//查找该顶点的坐标
                    float distance = Vector3.Distance(Position, VertexPosition);//求顶点到原始坐标的距离
                    _result.Add(new KeyValuePair<int, float>(VertexIndex, distance));//加入到顶点索引和距离集合中

                    // Sorting after each insert and then dropping the farthest keeps, in ascending
                    // order, the nearest MaxCount vertices seen so far. E.g. with MaxCount 2,
                    // distances 3, 1, 2 keep [1,3] and then [1,2]; a MaxCount of 0 or less returns
                    // nothing.
                    _result.Sort(delegate (KeyValuePair<int, float> a, KeyValuePair<int, float> b) {
                        return a.Value > b.Value ? 1 : a.Value < b.Value ? -1 : 0;//依据距离排序
                    });
                    if (_result.Count > MaxCount)//保持设定的顶点个数
                    {
                        _result.RemoveAt(_result.Count - 1);//删掉最大的特定个数，以此确保范围内的最小距离在集合中

                    }


                }
            }

            // Results are appended nearest first and VertexIndices is not cleared, so the caller's
            // existing entries stay in front. Each result is also recorded for
            // UpdateCachedVertices.
            foreach (var IndexDistance in _result) {
                VertexIndices.Add(IndexDistance.Key);
                // The Contains check keeps the recorded list free of duplicates.
                if (VertexIndexsAsVirtualBone != null && VertexIndexsAsVirtualBone.Contains(IndexDistance.Key) == false) {
                    VertexIndexsAsVirtualBone.Add(IndexDistance.Key);
                }
            }
        }
        /// <summary>
        /// 检查范围内的区域；range line
        /// </summary>
        /// <param name="Position"></param>
        /// <param name="Range"></param>
        /// <param name="Grids"></param>
        private void FindOverlapGrids(Vector3 Position, float Range, ref List<AABB?> Grids) {
            // The cube from Position-Range to Position+Range bounds the query sphere. Its corner
            // cells are clamped into the grid, so a query lying partly outside still scans the
            // edge cells.
            Vector3 MinPosition = Position - new Vector3(Range, Range, Range);//取左上角
            Vector3 MaxPosition = Position + new Vector3(Range, Range, Range);//取右下角
            INT3 xyz_min = FindAABBIndexClamp(MinPosition);//寻找对应左上角的区域Block
            INT3 xyz_max = FindAABBIndexClamp(MaxPosition);//寻找对应右下角的区域Block
            for (int x = xyz_min.x ; x <= xyz_max.x ; x++) {//检查左上角和右下角之间区域Block（左上角对应区域小于右下角对应区域）
                for (int y = xyz_min.y ; y <= xyz_max.y ; y++) {
                    for (int z = xyz_min.z ; z <= xyz_max.z ; z++) {
                        AABB? t = _Grids[x , y , z];//获得对应索引区域，BoundingBox
                        if (t == null) {
                            continue;
                        }
                        // A cell passes when its closest point lies within Range, meaning the box
                        // meets the sphere. E.g. cell (0,0,0)-(1,1,1), Position (2,0.5,0.5) and
                        // Range 1 give nearest (1,0.5,0.5) at distance 1, so the cell is included.
                        var nearest_pose = t.Value.NearestPoint(Position);//寻找该Block内离原始点最近的顶点坐标
                        float distance = Vector3.Distance(Position, nearest_pose);//算出区域最近point到原始坐标的距离
                        if (distance <= Range)
                            Grids.Add(t);//小于范围，该区域可以加入到集合中
                    }
                }
            }
        }
        /// <summary>
        /// 寻找区域块
        /// </summary>
        /// <param name="Position"></param>
        /// <returns></returns>
        private INT3? FindAABBIndex(Vector3 Position) {
            // Flooring maps a position to the cell whose box contains it, so 1.6 maps to cell 1.
            int x = Mathf.FloorToInt((Position.x - _start.x) / _GridUnits);
            // Returns null as soon as any axis falls outside. A position exactly on the far face
            // maps to index count and is rejected.
            if (x < 0 || x >= _aabbcount.x) {
                return null;
            }
            int y = Mathf.FloorToInt((Position.y - _start.y) / _GridUnits);
            if (y < 0 || y >= _aabbcount.y) {
                return null;
            }
            int z = Mathf.FloorToInt((Position.z - _start.z) / _GridUnits);
            if (z < 0 || z >= _aabbcount.z) {
                return null;
            }

            INT3 result = new INT3(x , y , z);
            return result;

        }
        /// <summary>
        /// Same mapping as FindAABBIndex, but each axis is clamped into 0..count-1 instead of being
        /// rejected. E.g. with 4 cells, -3 becomes 0 and 7 becomes 3.
        /// </summary>
        private INT3 FindAABBIndexClamp(Vector3 Position) {
            int x = Mathf.FloorToInt((Position.x - _start.x) / _GridUnits);
            x = Mathf.Clamp(x, 0, _aabbcount.x - 1);

            int y = Mathf.FloorToInt((Position.y - _start.y) / _GridUnits);
            y = Mathf.Clamp(y, 0, _aabbcount.y - 1);

            int z = Mathf.FloorToInt((Position.z - _start.z) / _GridUnits);
            z = Mathf.Clamp(z, 0, _aabbcount.z - 1);

            INT3 result = new INT3(x , y , z);

            return result;

        }
        #endregion
    }


}
