/*
 * Builds skinning data for a static mesh by borrowing it from nearby skinned meshes.
 * SetVertexBoneWeights moves the static vertices into the first renderer's model space.
 * FindVertexIndexsFromFoot then pairs every static vertex with the closest vertex among all
 * renderers' shared meshes. The four bone slots of each paired vertex are remapped by bone name
 * into one combined bone list through FindBoneIndexInNewBones and AddBonesToBoneArr, and
 * CaculateBindPose appends the matching bindpose so the two lists grow together. The results are
 * written back onto the static mesh, and ChangeStaicMeshToSkinMesh separately clones a static
 * object into a SkinnedMeshRenderer object.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonUtility;
using System.Linq;
using System;
using VirtualBoneSystem;
namespace VirtualBoneSystem
{
    public class AutomaticBindpose
    {
        public GameObject[] StaticObj = null;
        static ComputeShader FindNeartestVertexComputer = null;

        #region Testmethod
        // クックする時に使おう。
        void CopyBones(Transform[] Sourcebones, ref Transform[] targetBones)
        {// スケルトンの姿勢を保持して、繋ぎ変える。
            // Every target bone is compared by name with every source bone. A target with no
            // same-named source keeps its pose, and if several sources share a name the last one
            // in Sourcebones wins.
            for (int i = 0; i < targetBones.Length; i++)
            {
                for (int j = 0; j < Sourcebones.Length; j++)
                {
                    if (targetBones[i].name == Sourcebones[j].name)
                    {
                        targetBones[i].localPosition = Sourcebones[j].localPosition;
                        targetBones[i].localRotation = Sourcebones[j].localRotation;
                        targetBones[i].localScale = Sourcebones[j].localScale;
                    }
                }
            }

        }
        #endregion

        #region CreateVoneWeight

        /// <summary>
        /// Needs at least one renderer, since renderer 0's space is used for the transform, and
        /// every shared mesh must carry bone weights, because each matched vertex is read through
        /// boneWeights. StaticMesh is changed in place, and NewBones comes back in the same order
        /// as the bindposes written to the mesh, so index n in boneWeights refers to NewBones[n].
        /// </summary>
        public static void SetVertexBoneWeights(ref Mesh StaticMesh, SkinnedMeshRenderer[] SkinMeshRenders, out List<Transform> NewBones, GameObject objforbind)
        {// 法線方向に移動させる前のメッシュを渡して欲しい。

            // 1.足の分割された各オブジェクトのMeshの頂点を配列に格納する。ついでにすべて格納して保存する配列も作る。
            VertexIndexInfo[] vertexindexes;// 必要な要素だけからなる配列
            // true Vertex is StaticMesh's ,fake  one is SkinMeshes's
            Vector3[] TrueFootVertexes; Vector3[][] FalseFootVertexes = new Vector3[SkinMeshRenders.Length][];

            BoneWeight[] boneweights; List<Matrix4x4> bindposes; Vector2[] newuv2s; List<Color> vertexcolors;

            // Source positions stay in each mesh's own model space and are compared against static
            // vertices moved into renderer 0's space, so the nearest-vertex match only holds when
            // the renderers share one model space.
            for (int i = 0; i < SkinMeshRenders.Length; i++)
            {
                Mesh targetMesh = SkinMeshRenders[i].sharedMesh;
                FalseFootVertexes[i] = targetMesh.vertices;
            }

            // 2.足に含まれるSkiinMeshを探す
            ChangeVertexesToOtherModelSpace(StaticMesh.vertices, objforbind.transform.localToWorldMatrix, SkinMeshRenders[0].worldToLocalMatrix, out TrueFootVertexes);
            FindVertexIndexsFromFoot(TrueFootVertexes, FalseFootVertexes, out vertexindexes);//

            // 3.ここからどのようにメッシュが作用されているか、指数付きで見たい

            boneweights = new BoneWeight[StaticMesh.vertexCount];
            NewBones = new List<Transform>();// For New Mesh's bone Bind
            bindposes = new List<Matrix4x4>();
            newuv2s = new Vector2[TrueFootVertexes.Length];
            vertexcolors = new List<Color>();


            // Each static vertex copies all four slots of its matched source vertex. Example: if
            // static vertex 0 matches renderer 1 vertex 5, whose boneIndex0 is 3 and whose
            // bones[3] is named Foot, then Foot becomes NewBones[0] and renderer 1's bindposes[3]
            // becomes bindposes[0]. A later vertex whose slot points at a Foot transform of
            // renderer 0 finds index 0 by name and adds nothing.
            for (int i = 0; i < boneweights.Length; i++)
            {
                BoneWeight targetbone = new BoneWeight();
                VertexIndexInfo vertexindex = vertexindexes[i];// get skinmesh target and vertex.
                // 3.1 1st boneっと
                int currentVertexBone = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex0;
                // Slots are handled whatever their weight, so a slot with weight 0 still pulls the
                // bone it points at into NewBones and bindposes.
                string currentSkinmesheBone = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone].name;
                // Lookup is by name only, so same-named transforms from different renderers
                // collapse into one new index.
                int newBoneIndextoAssign = FindBoneIndexInNewBones(currentSkinmesheBone, NewBones);//2つめの配列にボーンがすでに入っているか。
                float weight = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].weight0;
                // Only a bone seen for the first time adds a bindpose; appending one on reuse
                // would shift bindposes away from NewBones.
                if (newBoneIndextoAssign == -1)
                {// 見つかっていない
                    newBoneIndextoAssign = AddBonesToBoneArr(currentSkinmesheBone, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);//配列になければ追加して、現在の配列の要素番号を。
                    // The bindpose comes from the source renderer's own mesh at the source index,
                    // not from the new index. CaculateBindPose appends it even when an equal matrix
                    // is already in the list, so bindposes stays index-aligned with NewBones.
                    CaculateBindPose(currentVertexBone, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);//このインデックスに対してバインドポーズ追加
                }

                // 3.2 2番目のボーン
                int currentVertexBone1 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex1;
                string currentSkinmesheBone1 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone1].name;
                int newBoneIndextoAssign1 = FindBoneIndexInNewBones(currentSkinmesheBone1, NewBones);//2つめの配列にボーンがすでに入っているか。
                float weight1 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].weight1;
                if (newBoneIndextoAssign1 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign1 = AddBonesToBoneArr(currentSkinmesheBone1, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone1, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }

                // 3.3 3番目のボーン
                int currentVertexBone2 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex2;
                string currentSkinmesheBone2 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone2].name;
                int newBoneIndextoAssign2 = FindBoneIndexInNewBones(currentSkinmesheBone2, NewBones);//2つめの配列にボーンがすでに入っているか。
                float weight2 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].weight2;
                if (newBoneIndextoAssign2 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign2 = AddBonesToBoneArr(currentSkinmesheBone2, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone2, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }
                // 3.4 4であっ図
                int currentVertexBone3 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex3;
                string currentSkinmesheBone3 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone3].name;
                int newBoneIndextoAssign3 = FindBoneIndexInNewBones(currentSkinmesheBone3, NewBones);//2つめの配列にボーンがすでに入っているか。
                float weight3 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].weight3;
                if (newBoneIndextoAssign3 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign3 = AddBonesToBoneArr(currentSkinmesheBone3, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone3, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }


                // 3.4 Asign BoneweightvaluetoBoneWeight
                targetbone.boneIndex0 = newBoneIndextoAssign;
                targetbone.boneIndex1 = newBoneIndextoAssign1;
                targetbone.boneIndex2 = newBoneIndextoAssign2;
                targetbone.boneIndex3 = newBoneIndextoAssign3;

                // Weights are copied unchanged, so the new vertex keeps the source vertex's slot
                // order and total weight.
                targetbone.weight0 = weight;
                targetbone.weight1 = weight1;
                targetbone.weight2 = weight2;
                targetbone.weight3 = weight3;

                boneweights[i] = targetbone;
            }

            // 4.create ShoesMesh
            StaticMesh.vertices = TrueFootVertexes;
            // The positions set just before this are in renderer 0's model space, not the static
            // object's. boneWeights must match the vertex count, which holds because both arrays
            // were built one-to-one from the original vertices.
            StaticMesh.boneWeights = boneweights;
            StaticMesh.bindposes = bindposes.ToArray();
            StaticMesh.colors = vertexcolors.ToArray();
            StaticMesh.uv2 = newuv2s;
        }
        // 1..足の静止メッシュの位置をワールドに持ってきてから別のメッシュのモデル空間に移動させ、移動させた向きの配列作る
        public static void ChangeVertexesToOtherModelSpace(Vector3[] StaticVertexes, Matrix4x4 ObjSpaceToWorldMatrix, Matrix4x4 staticMatrix, out Vector3[] vertexes)
        {
            // Each point goes from object space to world and then into the target model space.
            // Example: vertex (0,1,0) on an unrotated, unscaled object at (2,0,0) becomes world
            // (2,1,0); a renderer whose worldToLocalMatrix only undoes a move to (2,0,0) turns it
            // into (0,1,0). MultiplyPoint keeps the translation part, which a direction transform
            // would drop.
            vertexes = new Vector3[StaticVertexes.Length];
            for (int i = 0; i < vertexes.Length; i++)
            {
                Vector3 WorldPos = ObjSpaceToWorldMatrix.MultiplyPoint(StaticVertexes[i]);
                vertexes[i] = staticMatrix.MultiplyPoint(WorldPos);//これっでバラバラだった分割メッシュをスキンメッシュのオブジェクト空間に持ってきている

            }
        }
        // 2.BoneWeightの格納された配列の要素数を変えない方法
        public static int FindBoneIndexInNewBones(string BoneName, List<Transform> bones)
        {
            // Returns the first list index whose transform name equals BoneName, or -1 when none
            // does. The linear search costs one pass over the list per slot.
            for (int i = 0; i < bones.Count; i++)
            {
                if (BoneName == bones[i].name)
                {
                    return i;

                }
            }
            return -1;
        }
        public static int AddBonesToBoneArr(string bonename, Transform[] bones, ref List<Transform> targetBones)
        {
            // Scans the whole source array. Each same-named transform not yet in the list is
            // appended, and the first one already present returns its existing index. After the
            // loop it returns Count - 1, the last added bone; if nothing matched, that is the
            // previous last entry, or -1 for an empty list.
            foreach (Transform bone in bones)
            {
                if (bone.name == bonename)
                {
                    if (!targetBones.Contains(bone))
                    {
                        targetBones.Add(bone);
                    }
                    else
                    {
                        return targetBones.IndexOf(bone);
                    }
                }
            }

            return targetBones.Count - 1;
        }
        // 当てた骨からbindposの計算
        public static void CaculateBindPose(int boneindex, Matrix4x4[] bindpose, ref List<Matrix4x4> targetbindpose)
        {
            // boneindex is a slot index of the source mesh, so it indexes that mesh's bones and
            // bindposes alike; an index past the array throws.
            targetbindpose.Add(bindpose[boneindex]);

        }
        #endregion
        // ここからアイテムキットの作成の為の編集機能追加。

        /// <summary>
        /// アイテム作成のためにスタティックメッシュを仮のスキンメッシュに入れ替え
        /// </summary>
        public static void ChangeStaicMeshToSkinMesh(GameObject staticMeshObj, SkinnedMeshRenderer[] SkinmeshforCook, out GameObject Skinmesh)
        {
            // とりあえずターゲットのMeshを複製
            Skinmesh = new GameObject(staticMeshObj.name);
            // The new object has no parent, so the copied position and rotation are world values
            // matching the source, while localScale is copied as is.
            Skinmesh.transform.position = staticMeshObj.transform.position;
            Skinmesh.transform.rotation = staticMeshObj.transform.rotation;
            Skinmesh.transform.localScale = staticMeshObj.transform.localScale;
            SkinnedMeshRenderer SkinnedMeshRenderer = Skinmesh.AddComponent<SkinnedMeshRenderer>();
            // Only the first MeshFilter and MeshRenderer in the source or its children are used.
            // The mesh is instantiated so that later edits go to the copy and not the shared
            // asset.
            Mesh staticMesh = staticMeshObj.GetComponentInChildren<MeshFilter>().sharedMesh;
            Mesh TargetMesh = GameObject.Instantiate(staticMesh);
            TargetMesh.name = staticMesh.name;//シェイプキーを設定する際の名前ずれ防止
            SkinnedMeshRenderer.sharedMaterials = staticMeshObj.GetComponentInChildren<MeshRenderer>().sharedMaterials;
            SkinnedMeshRenderer.sharedMesh = TargetMesh;
        }

        /// <summary>
        /// 従者のメッシュのバーテックスを法線分動かす前の状態を渡して欲しい。
        /// </summary>
        public static void FindVertexIndexsFromFoot(Vector3[] StaticMeshVertexes, Vector3[][] SkinMeshVertexes, out VertexIndexInfo[] VertexIndexes)
        {
            // Brute-force nearest neighbour: N static vertices against M source vertices in total
            // take N×M distance checks.
            VertexIndexes = new VertexIndexInfo[StaticMeshVertexes.Length];
            for (int i = 0; i < StaticMeshVertexes.Length; i++)
            {
                int skinindextmep = 0;
                int VertexIndextmep = 0;// 一時的に距離近いSkinning先情報の格納。
                // Because the test is strictly less, ties keep the earliest renderer and vertex.
                // If no source vertex is closer than this bound, or there are none, the vertex
                // falls back to renderer 0, vertex 0.
                float tmepmin = 100000000;// 十分遠い距離
                                          // i 1つ目の頂点
                for (int j = 0; j < SkinMeshVertexes.Length; j++)
                {
                    for (int k = 0; k < SkinMeshVertexes[j].Length; k++)
                    {
                        float dist = Vector3.Distance(StaticMeshVertexes[i], SkinMeshVertexes[j][k]);
                        if (dist < tmepmin)
                        {
                            tmepmin = dist;
                            skinindextmep = j;
                            VertexIndextmep = k;
                        }

                    }
                }
                // skinIndex indexes SkinMeshVertexes, which callers fill in renderer order, so it
                // also selects the renderer.
                VertexIndexInfo VertexIndex;
                VertexIndex.skinIndex = skinindextmep;
                VertexIndex.VertexIndexInSkin = VertexIndextmep;
                VertexIndexes[i] = VertexIndex;
            }
        }

        // 独立したメッシュのバーテックスをそれぞれ法線分動かす前に行う処理は必要ない。
        public void returnSetVertexBoneWeights(ref MeshFilter MyShoesMeshFilter, BoneWeight[] MyBoneWeight, Matrix4x4 loc, SkinnedMeshRenderer[] SkinMeshRenders, out List<Transform> NewBones)
        {

            #region SearchBoneIndexFromFootCollider
            // 1.Get Each skinnedmesh and the footcollider each vertex skinneing information ,and keep them
            VertexIndexInfo[] vertexindexes;
            // Unlike SetVertexBoneWeights, positions go through the caller's loc matrix into
            // renderer 1's space, so at least two renderers are needed.
            Vector3[] TrueFootVertexes; Vector3[][] FalseFootVertexes = new Vector3[SkinMeshRenders.Length][];// true is footClosedMesh's and fake is SkinMesh's
            BoneWeight[] boneweights; List<Matrix4x4> bindposes;

            for (int i = 0; i < SkinMeshRenders.Length; i++)
            {
                Mesh targetMesh = SkinMeshRenders[i].sharedMesh;
                FalseFootVertexes[i] = targetMesh.vertices;
            }
            ChangeVertexesToOtherModelSpace(MyShoesMeshFilter.sharedMesh.vertices, loc, SkinMeshRenders[1].worldToLocalMatrix, out TrueFootVertexes);

            FindVertexIndexsFromFoot(TrueFootVertexes, FalseFootVertexes, out vertexindexes);
            #endregion


            // The loop below only builds NewBones and bindposes in first-seen order. The weights
            // written to the mesh are the caller's MyBoneWeight, so their bone indices must follow
            // that same order.
            boneweights = new BoneWeight[MyShoesMeshFilter.sharedMesh.vertexCount];
            NewBones = new List<Transform>();// For New Mesh's bone Bind
            bindposes = new List<Matrix4x4>();

            for (int i = 0; i < boneweights.Length; i++)
            {
                VertexIndexInfo vertexindex = vertexindexes[i];
                // 1st bone
                int currentVertexBone = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex0;
                string currentSkinmesheBone = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone].name;

                int newBoneIndextoAssign = FindBoneIndexInNewBones(currentSkinmesheBone, NewBones);//2つめの配列にボーンがすでに入っているか。
                if (newBoneIndextoAssign == -1)
                {// 見つかっていない
                    newBoneIndextoAssign = AddBonesToBoneArr(currentSkinmesheBone, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);
                }
                // 2nd bone
                int currentVertexBone1 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex1;
                string currentSkinmesheBone1 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone1].name;

                int newBoneIndextoAssign1 = FindBoneIndexInNewBones(currentSkinmesheBone1, NewBones);//2つめの配列にボーンがすでに入っているか。
                if (newBoneIndextoAssign1 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign1 = AddBonesToBoneArr(currentSkinmesheBone1, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone1, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }
                // 3rd bone
                int currentVertexBone2 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex2;
                string currentSkinmesheBone2 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone2].name;

                int newBoneIndextoAssign2 = FindBoneIndexInNewBones(currentSkinmesheBone2, NewBones);//2つめの配列にボーンがすでに入っているか。
                if (newBoneIndextoAssign2 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign2 = AddBonesToBoneArr(currentSkinmesheBone2, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone2, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }
                // 4th bone
                int currentVertexBone3 = SkinMeshRenders[vertexindex.skinIndex].sharedMesh.boneWeights[vertexindex.VertexIndexInSkin].boneIndex3;
                string currentSkinmesheBone3 = SkinMeshRenders[vertexindex.skinIndex].bones[currentVertexBone3].name;

                int newBoneIndextoAssign3 = FindBoneIndexInNewBones(currentSkinmesheBone3, NewBones);//2つめの配列にボーンがすでに入っているか。
                if (newBoneIndextoAssign3 == -1)
                {// 見つかっていない
                    newBoneIndextoAssign3 = AddBonesToBoneArr(currentSkinmesheBone3, SkinMeshRenders[vertexindex.skinIndex].bones, ref NewBones);
                    CaculateBindPose(currentVertexBone3, SkinMeshRenders[vertexindex.skinIndex].sharedMesh.bindposes, ref bindposes);

                }
            }

            // Create ShoesMesh
            MyShoesMeshFilter.sharedMesh.vertices = TrueFootVertexes;
            MyShoesMeshFilter.sharedMesh.boneWeights = MyBoneWeight;
            MyShoesMeshFilter.sharedMesh.bindposes = bindposes.ToArray();
        }



    }
}
