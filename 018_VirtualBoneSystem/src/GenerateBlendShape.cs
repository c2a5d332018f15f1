/*
 * Builds blend shapes on the virtual-skin meshes of a VirtualBoneSystem by sampling them. For each
 * chosen blend shape on the renderer found by GetComponentInChildren on Xuan, the code sets the
 * weight to 0, calls vbs.Refresh and reads each target mesh's vertices, normals and tangents. It
 * then does the same at weight 100 and adds the differences to each target as a new frame of the
 * same name at weight 100. GenerateBlendShape first copies every shape whose name starts with a
 * global key onto all targets, then copies to each target the shapes whose names start with that
 * part's key letter, and GenerateBlendShapeWithAddtive adds one extra "+"-prefixed shape per part.
 * The two GenerateVirtualSystem classes run before this: they give plain meshes a skinned
 * renderer, attach VirtualSkin components and have SelfAdaptionSystem.singleton build the
 * VirtualBoneSystem that the blend-shape classes take in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CommonUtility;
namespace VirtualBoneSystem
{
    class GenerateBlendShape : IOperater<GameObject[]>
    {
        /// <summary>
        /// One renderer per entry of vbs.virtualSkins, taken once at construction and in the same
        /// order; the global pass indexes this array in parallel with its per-target sample lists.
        /// </summary>
        protected readonly SkinnedMeshRenderer[] target;
        protected readonly GameObject Xuan;
        protected readonly string[] GlobalKey;
        protected readonly VirtualBoneSystem vbs;
        public GenerateBlendShape(VirtualBoneSystem vbs,GameObject Xuan,string[] GlobalKey)
        {
            this.target = vbs.virtualSkins.Select(x => x.GetComponent<SkinnedMeshRenderer>()).ToArray();
            this.Xuan = Xuan;
            this.GlobalKey = GlobalKey;
            this.vbs = vbs;
        }

        /// <summary>
        /// Fixes the order: global shapes go onto every target before any part shapes, so in each
        /// mesh the global frames come first. bVirtualBoneEffect is cleared before any sampling and
        /// is not set back anywhere in this class.
        /// </summary>
        private void OnGenerateBlendShape()
        {
            vbs.bVirtualBoneEffect = false;
            GenerateDefalutBlendShape();
            foreach (var skin in target)
                OnGeneratePartBlendShape(skin);
        }

        /// <summary>
        /// Part shapes come before the additive shape for each mesh; in the base class the additive
        /// step does nothing.
        /// </summary>
        private void OnGeneratePartBlendShape(SkinnedMeshRenderer partSkin)
        {
            GeneratePartBlendShape(partSkin);
            GenerateAddtiveBlendShape(partSkin);
        }

        /// <summary>
        /// For each global shape, all targets are sampled at weight 0 and their arrays stored, then
        /// sampled again at weight 100 and subtracted per vertex. The weight is then set back to 0
        /// and Refresh called, so the next shape starts from the rest pose. Any non-zero weight the
        /// shape had before is lost, because it is forced to 0 first.
        /// </summary>
        private void GenerateDefalutBlendShape()
        {
            var Xuan = this.Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            int BlendShapeCount = Xuan.sharedMesh.blendShapeCount;
            for (int i = 0; i < BlendShapeCount; i++)
            {
                string blendShapeName = Xuan.sharedMesh.GetBlendShapeName(i);
                if (VerifyNameIsGlobal(blendShapeName))
                {
                    List<Vector3[]> frameVert = new List<Vector3[]>();
                    List<Vector3[]> frameNormal = new List<Vector3[]>();
                    List<Vector4[]> frameTangents = new List<Vector4[]>();
                    int BlendShapeIndex = Xuan.sharedMesh.GetBlendShapeIndex(blendShapeName);
                    Xuan.SetBlendShapeWeight(BlendShapeIndex, 0f);
                    vbs.Refresh();
                    foreach (var Skinner in target)
                    {
                        // Mesh.vertices, normals and tangents return new arrays, so these rest
                        // samples stay as they are after the next Refresh.
                        Vector3[] oriVert = Skinner.sharedMesh.vertices;
                        Vector3[] oriNormal = Skinner.sharedMesh.normals;
                        Vector4[] oriTangents = Skinner.sharedMesh.tangents;
                        frameVert.Add(oriVert);
                        frameNormal.Add(oriNormal);
                        frameTangents.Add(oriTangents);
                    }
                    Xuan.SetBlendShapeWeight(BlendShapeIndex, 100f);
                    vbs.Refresh();
                    for (int j = 0; j < target.Length; j++)
                    {
                        Vector3[] oriVert = frameVert[j];
                        Vector3[] oriNormal = frameNormal[j];
                        Vector4[] oriTangents = frameTangents[j];
                        // vertCount is read after the weight-100 Refresh; the loop relies on the
                        // rest arrays from the weight-0 pass having the same length.
                        int vertCount = target[j].sharedMesh.vertexCount;
                        Vector3[] vertDatas = target[j].sharedMesh.vertices;
                        Vector3[] normalDatas = target[j].sharedMesh.normals;
                        Vector4[] tangentDatas = target[j].sharedMesh.tangents;
                        Vector3[] newVert = new Vector3[vertCount];
                        Vector3[] newNormal = new Vector3[vertCount];
                        // Tangent deltas are Vector4 differences stored as Vector3, so the
                        // implicit conversion drops w. For example, rest (1,0,0,1) and posed
                        // (0,1,0,1) give (-1,1,0).
                        Vector3[] newTangents = new Vector3[vertCount];
                        for (int k = 0; k < vertCount; k++)
                        {
                            newVert[k] = vertDatas[k] - oriVert[k];
                            newNormal[k] = normalDatas[k] - oriNormal[k];
                            newTangents[k] = tangentDatas[k] - oriTangents[k];
                        }
                        Mesh mesh = target[j].sharedMesh;
                        // A single frame at weight 100 means a target weight of 100 reproduces the
                        // sampled offset, and smaller weights scale it linearly.
                        mesh.AddBlendShapeFrame(blendShapeName, 100f, newVert, newNormal, newTangents);
                        target[j].sharedMesh = mesh;
                    }
                    Xuan.SetBlendShapeWeight(BlendShapeIndex, 0f);
                    vbs.Refresh();
                }
            }
        }

        /// <summary>
        /// Case-insensitive prefix test against each global key. For example, with GlobalKey
        /// {"global"} the name "GlobalSmile" matches. An empty key array makes no shape global.
        /// </summary>
        private bool VerifyNameIsGlobal(string name)
        {
            for (int j = 0; j < GlobalKey.Length; j++)
            {
                if (name.StartsWith(GlobalKey[j],StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The delta arrays are allocated once per part and overwritten by each shape in turn.
        /// CaculateBlendShapeDelta writes every index below vertCount and adds that shape's frame
        /// before the next shape overwrites them.
        /// </summary>
        private void GeneratePartBlendShape(SkinnedMeshRenderer partSkin)
        {
            int vertCount = partSkin.sharedMesh.vertexCount;
            Vector3[] deltaVecs = new Vector3[vertCount];
            Vector3[] deltaNors = new Vector3[vertCount];
            Vector3[] deltaTans = new Vector3[vertCount];
            string[] partBlendShapes = FindPartBlendShapeByName(CommonUtility.CommonUtility.RemoveCloneString(partSkin.name));

            foreach (var name in partBlendShapes)
            {
                CaculateBlendShapeDelta(name, partSkin, ref deltaVecs, ref deltaNors, ref deltaTans);
            }
        }
        protected virtual void GenerateAddtiveBlendShape(SkinnedMeshRenderer partSkin) { }
        /// <summary>
        /// The key is only the single character after the last underscore, so "Coat_Upper" gives
        /// "U". A name with no underscore gives its first character, because LastIndexOf returns
        /// -1. Every Xuan shape that starts with that character, in any case, is chosen unless it
        /// starts with "Global".
        /// </summary>
        private string[] FindPartBlendShapeByName(string partName)
        {
            string NameKey = partName[partName.LastIndexOf("_") + 1].ToString();
            var Xuan = this.Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            var shapeName = new List<string>();
            for (int i = 0; i < Xuan.sharedMesh.blendShapeCount; i++)
            {
                shapeName.Add(Xuan.sharedMesh.GetBlendShapeName(i));
            }
            return shapeName.Where(x => x.StartsWith(NameKey, StringComparison.OrdinalIgnoreCase)
                && !x.StartsWith("Global", StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        /// <summary>
        /// Uses the same rest/posed sampling as the global pass, for one shape and one mesh: weight
        /// 0 and Refresh, read, weight 100 and Refresh, read, subtract, then back to 0 and Refresh
        /// before the frame is added. For example, a vertex at (0,1,0) at rest and (0,1.2,0) posed
        /// gets the delta (0,0.2,0). The caller's ref arrays must hold at least vertCount entries.
        /// </summary>
        private void CaculateBlendShapeDelta(string blendShapeName, SkinnedMeshRenderer skin, ref Vector3[] deltaVecs, ref Vector3[] deltaNors, ref Vector3[] deltaTans)
        {

            var Xuan = this.Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            int vertCount = skin.sharedMesh.vertexCount;
            int index = Xuan.sharedMesh.GetBlendShapeIndex(blendShapeName);
            Xuan.SetBlendShapeWeight(index, 0);
            vbs.Refresh();
            Vector3[] vertDatas = skin.sharedMesh.vertices;
            Vector3[] normalDatas = skin.sharedMesh.normals;
            Vector4[] tangentDatas = skin.sharedMesh.tangents;
            Xuan.SetBlendShapeWeight(index, 100);
            vbs.Refresh();
            Vector3[] tempVertDatas = skin.sharedMesh.vertices;
            Vector3[] tempNormalDatas = skin.sharedMesh.normals;
            Vector4[] tempTangentDatas = skin.sharedMesh.tangents;
            for (int i = 0; i < vertCount; i++)
            {
                deltaVecs[i] = tempVertDatas[i] - vertDatas[i];
                deltaNors[i] = tempNormalDatas[i] - normalDatas[i];
                deltaTans[i] = tempTangentDatas[i] - tangentDatas[i];
            }
            Xuan.SetBlendShapeWeight(index, 0);
            vbs.Refresh();
            Mesh mesh = skin.sharedMesh;
            mesh.AddBlendShapeFrame(blendShapeName, 100f, deltaVecs, deltaNors, deltaTans);
            skin.sharedMesh = mesh;
        }

        /// <summary>
        /// Changes each target's sharedMesh in place; GetResult then returns the targets'
        /// GameObjects in the same order.
        /// </summary>
        public void Do()
        {
            OnGenerateBlendShape();
        }

        public GameObject[] GetResult()
        {
            return target.Select(x => x.gameObject).ToArray();
        }
    }

    /// <summary>
    /// After each part's own shapes, adds one more shape, named "+" plus AddtiveBlendshapeName,
    /// sampled the same way.
    /// </summary>
    class GenerateBlendShapeWithAddtive : GenerateBlendShape
    {
        private readonly string AddtiveBlendshapeName;
        private readonly Func<string, bool> filter;
        public GenerateBlendShapeWithAddtive(VirtualBoneSystem vbs, GameObject Xuan, string[] globalKeys,string AddtiveBlendshapeName,Func<string,bool> filter) : base(vbs, Xuan, globalKeys)
        {
            this.AddtiveBlendshapeName = AddtiveBlendshapeName;
            this.filter = filter;
        }

        protected override void GenerateAddtiveBlendShape(SkinnedMeshRenderer partSkin)
        {
            CaculateAddtiveBlendShapeDelta(AddtiveBlendshapeName, partSkin);
        }

        void CaculateAddtiveBlendShapeDelta(string blendShapeName, SkinnedMeshRenderer skin)
        {
            var aintName = CommonUtility.CommonUtility.RemoveCloneString(skin.name);
            var partName = aintName[aintName.LastIndexOf("_") + 1].ToString();
            // filter receives the same one-character part key that FindPartBlendShapeByName uses;
            // returning true skips this part entirely.
            if (filter(partName)) return;
            var Xuan = this.Xuan.GetComponentInChildren<SkinnedMeshRenderer>();
            int vertCount = skin.sharedMesh.vertexCount;
            Vector3[] deltaVecs = new Vector3[vertCount];
            Vector3[] deltaNors = new Vector3[vertCount];
            Vector3[] deltaTans = new Vector3[vertCount];
            int index = Xuan.sharedMesh.GetBlendShapeIndex(blendShapeName);
            // A missing source shape is logged and this part gets nothing. The check runs before
            // any weight changes, so the rest state is untouched.
            if (index == -1)
            {
                Debug.LogFormat("The blendshape: {0} not exist", blendShapeName);
                return;
            }
            Xuan.SetBlendShapeWeight(index, 0);
            vbs.Refresh();
            Vector3[] vertDatas = skin.sharedMesh.vertices;
            Vector3[] normalDatas = skin.sharedMesh.normals;
            Vector4[] tangentDatas = skin.sharedMesh.tangents;
            Xuan.SetBlendShapeWeight(index, 100);
            vbs.Refresh();
            Vector3[] tempVertDatas = skin.sharedMesh.vertices;
            Vector3[] tempNormalDatas = skin.sharedMesh.normals;
            Vector4[] tempTangentDatas = skin.sharedMesh.tangents;
            // Counts vertices the shape does not move. float.Epsilon is the smallest positive
            // float, so in practice only identical positions are counted.
            int tempCheckCount = 0;
            for (int i = 0; i < vertCount; i++)
            {
                if (Vector3.Distance(tempVertDatas[i], vertDatas[i]) <= float.Epsilon) tempCheckCount++;
                deltaVecs[i] = tempVertDatas[i] - vertDatas[i];
                deltaNors[i] = tempNormalDatas[i] - normalDatas[i];
                deltaTans[i] = tempTangentDatas[i] - tangentDatas[i];
            }
            Xuan.SetBlendShapeWeight(index, 0);
            vbs.Refresh();
            // If the shape moves none of this mesh's vertices, no "+" frame is added; only
            // positions are checked, so a shape that changes only normals here is also dropped.
            // The weight has already been reset to 0 by this point.
            if (tempCheckCount == vertCount) { return; }
            Mesh mesh = skin.sharedMesh;
            mesh.AddBlendShapeFrame(string.Format("+{0}", blendShapeName), 100f, deltaVecs, deltaNors, deltaTans);
            skin.sharedMesh = mesh;
        }
    }

    /// <summary>
    /// Prepares the targets and builds the system through BuildVirtualBoneSystem_Vertex_SubMesh,
    /// passing subIndex on unchanged (null by default).
    /// </summary>
    class GenerateVirtualSystem_SubMesh : IOperater<VirtualBoneSystem>
    {
        readonly GameObject[] target;
        readonly GameObject Xuan;
        readonly int[] subIndex;
        VirtualBoneSystem vbs;
        /// <summary>
        /// Holds the targets after conversion, in target order, with a converted copy replacing its
        /// source.
        /// </summary>
        private List<GameObject> CookedResult = new List<GameObject>();

        public GenerateVirtualSystem_SubMesh(GameObject[] target, GameObject Xuan, int[] subIndex = null)
        {
            this.target = target;
            this.Xuan = Xuan;
            this.subIndex = subIndex;
        }

        public void Do()
        {
            OnGenerate();
        }

        /// <summary>
        /// Returns null until Do has run.
        /// </summary>
        public VirtualBoneSystem GetResult()
        {
            return vbs;
        }
        #region False
        /// <summary>
        /// A target with no SkinnedMeshRenderer anywhere under it is passed to
        /// ChangeStaicMeshToSkinMesh along with Xuan's own renderer (GetComponent, not in
        /// children). When that yields a new object, it is used in place of the original.
        /// </summary>
        private void OnGenerate()
        {
            foreach (var x in target)
            {
                GameObject newobj = null;
                if (x.GetComponentInChildren<SkinnedMeshRenderer>() == null)
                {
                   AutomaticBindpose.ChangeStaicMeshToSkinMesh(x, new SkinnedMeshRenderer[] { Xuan.GetComponent<SkinnedMeshRenderer>() }, out newobj);
                }
                CookedResult.Add(newobj == null ? x : newobj);
            }
            GenerateVirtualBone();
        }


        private void GenerateVirtualBone()
        {
            List<VirtualSkin> skinners = new List<VirtualSkin>();
            // An existing VirtualSkin is reused, otherwise one is added, so repeated runs do not
            // stack components.
            foreach (var x in CookedResult) { var vs = x.GetComponent<VirtualSkin>(); skinners.Add(vs != null ? vs : x.AddComponent<VirtualSkin>()); }
            SkinnedMeshRenderer aintSkin = Xuan.GetComponent<SkinnedMeshRenderer>();
            vbs = SelfAdaptionSystem.singleton.BuildVirtualBoneSystem_Vertex_SubMesh(skinners, aintSkin, subIndex);
        }
        #endregion
    }

    /// <summary>
    /// Does the same preparation as the sub-mesh variant, but builds through
    /// BuildVirtualBoneSystem_Vertex with no sub-mesh indices.
    /// </summary>
    class GenerateVirtualSystem : IOperater<VirtualBoneSystem>
    {
        readonly GameObject[] target;
        readonly GameObject Xuan;
        VirtualBoneSystem vbs;
        private List<GameObject> CookedResult = new List<GameObject>();

        public GenerateVirtualSystem(GameObject[] target, GameObject Xuan)
        {
            this.target = target;
            this.Xuan = Xuan;
        }

        public void Do()
        {
            OnGenerate();
        }

        public VirtualBoneSystem GetResult()
        {
            return vbs;
        }
        #region False
        private void OnGenerate()
        {
            foreach (var x in target)
            {
                GameObject newobj = null;
                if (x.GetComponentInChildren<SkinnedMeshRenderer>()==null) AutomaticBindpose.ChangeStaicMeshToSkinMesh(x, new SkinnedMeshRenderer[] { Xuan.GetComponent<SkinnedMeshRenderer>() }, out newobj);
                CookedResult.Add(newobj == null ? x : newobj);
            }
            GenerateVirtualBone();
        }


        private void GenerateVirtualBone()
        {
            List<VirtualSkin> skinners = new List<VirtualSkin>();
            foreach (var x in CookedResult) { var vs = x.GetComponent<VirtualSkin>(); skinners.Add(vs != null ? vs : x.AddComponent<VirtualSkin>()); }
            SkinnedMeshRenderer aintSkin = Xuan.GetComponent<SkinnedMeshRenderer>();
            vbs = SelfAdaptionSystem.singleton.BuildVirtualBoneSystem_Vertex(skinners, aintSkin);
        }
        #endregion
    }

}
