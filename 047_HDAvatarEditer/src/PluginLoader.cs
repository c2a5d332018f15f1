/*
 * Holds a subpart model's loaded data and rebuilds it from a bundle's raw objects. DeserlaizeInfo
 * picks the model, its bone-weight JSON and its binary delta meshes out of the object array.
 * GetSubpartInfo groups the delta meshes by name into blend-shape entries, and GetBWInfoByJSON
 * parses the per-vertex bone data. Each LoadSubpartResult is kept by name in the character's
 * Subparts group.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace HDAvatarEditer
{
    public struct BoneWeightInfo
    {
        public string boneName0 { get; set; }
        public string boneName1 { get; set; }
        public string boneName2 { get; set; }
        public string boneName3 { get; set; }

        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
    }

    public struct LoadSubpartResult : ILoadedData
    {
        public string Name { get; set; }

        public string PartName { get; set; }

        public MODIFIER_TYPE Type
        {
            // Reports Eyebrow for every subpart result, whatever PartName holds.
            get { return MODIFIER_TYPE.Eyebrow; }
        }

        public GameObject SubpartModel;

        public List<SubpartBSInfo> bsinfos;

        public List<VirtualVertexInfo_Bone> VertexBoneInfos;

        public string AttachBoneName;

        public List<ResId> RelativeResIdList { get; set; }

        public void LoadFromCharacterData(CharacterBase C)
        {
            CharactorDataGroup<LoadSubpartResult> lists= C.Data.Subparts;
            if(lists!=null)
                this= C.Data.Subparts.GetData(Name).Value;
        }

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.Subparts.UpdateData(this);
        }

        public bool Equal(LoadSubpartResult result)
        {
            if (result.PartName != PartName)
                return false;
            // Returns true only when both models exist and their names match.
            if (result.SubpartModel != null && SubpartModel != null && result.SubpartModel.name == SubpartModel.name)
                return true;
            if(result.SubpartModel==null&&SubpartModel!=null)
                return false;
            return false;
        }

        public static void DeserlaizeInfo(object[] objs, out GameObject submodel, out List<SubpartBSInfo> infos,
            out List<VirtualVertexInfo_Bone> verticesInfo)
        {
            submodel = null;
            infos = new List<SubpartBSInfo>();
            verticesInfo = new List<VirtualVertexInfo_Bone>();
            string jsonstr = "";
            Dictionary<string, Vector3[]> temposList = new Dictionary<string, Vector3[]>();
            // The first GameObject in the array is taken as the subpart model. Without one, the
            // method returns with submodel null and both lists empty.
            for (int i = 0; i< objs.Length; i++)
            {
                GameObject obj = objs[i] as GameObject;
                if (obj != null)
                {
                    submodel = obj;
                    break;
                }
            }

            if (submodel == null)
                return;
            for (int i = 0; i < objs.Length; i++)
            {
                TextAsset temptxt = objs[i] as TextAsset;
                if (temptxt != null)
                {
                    // A text asset whose name contains the model's name is the bone-weight JSON.
                    // Any other text asset with bytes is read as a Vector3 array, keyed by its
                    // asset name.
                    if (temptxt.name.Contains(submodel.name))
                    {
                        jsonstr = temptxt.text;
                    }
                    else if (temptxt.bytes != null)
                    {
                        Vector3[] verdelta = RetargetAvatar.BytesToVector3List(temptxt.bytes);
                        if(verdelta!=null)
                            temposList.Add(temptxt.name, verdelta);
                    }
                }
            }

            infos = GetSubpartInfo(temposList);
            verticesInfo = GetBWInfoByJSON(jsonstr);
        }

        /// <summary>
        /// binary文件中包含pos，noraml， tagent三种信息，
        /// </summary>
        /// <param name="veclist">保证pos在前面，因为dictionary是按顺序存储键值对的。</param>
        /// <returns>节点数组</returns>
        public static List<SubpartBSInfo> GetSubpartInfo(Dictionary<string, Vector3[]> veclist)
        {
            // Keys are grouped by prefix, which is the name minus its last underscore segment:
            // "brow_01_Vertex" has prefix "brow_01" and suffix "Vertex". Consecutive keys sharing
            // a prefix fill one SubpartBSInfo whose ByteName is that prefix. Keys with the same
            // prefix must therefore be enumerated next to each other, or they form separate
            // entries.
            string postfix = "";
            List<SubpartBSInfo> hairpartInfos = new List<SubpartBSInfo>();
            SubpartBSInfo tempinfo=new SubpartBSInfo();
            int cnt = 0;
            foreach (KeyValuePair<string, Vector3[]> keyval in veclist)
            {
                string[] str = keyval.Key.Split('_');
                // Replace removes every occurrence of "_" plus the last segment, not only the
                // trailing one. A key with no underscore keeps its whole name as the prefix.
                string tempprefix = keyval.Key.Replace("_" + str[str.Length - 1], "");
                if (postfix == "")
                {
                    postfix = tempprefix;
                    tempinfo = new SubpartBSInfo();
                    tempinfo.ByteName = tempprefix;
                }
                else
                {
                    if (postfix != tempprefix)
                    {
                        hairpartInfos.Add(tempinfo);
                        tempinfo = new SubpartBSInfo();
                        tempinfo.ByteName = tempprefix;
                        postfix = tempprefix;
                    }
                }
                string posttemptostfix = str[str.Length - 1];
                // A suffix containing Vertex fills DeltaVertices, one containing Normal fills
                // DeltaNormals, and any other suffix is taken as tangents.
                if (posttemptostfix.Contains("Vertex"))
                {
                    tempinfo.DeltaVertices = keyval.Value;
                }
                else if (posttemptostfix.Contains("Normal"))
                    tempinfo.DeltaNormals = keyval.Value;
                else
                    tempinfo.DeltaTagents = keyval.Value;
                // The last group is added when the final entry is reached, and an empty dictionary
                // gives an empty list.
                cnt++;
                if (cnt == veclist.Count)
                    hairpartInfos.Add(tempinfo);
            }
            return hairpartInfos;
        }

        public static List<VirtualVertexInfo_Bone> GetBWInfoByJSON(string jsonstr)
        {

            // An empty string yields null rather than an empty list, so callers must check for
            // null.
            if (string.IsNullOrEmpty(jsonstr))
            {
                UnityEngine.Debug.Log(" subpart的json文件为空，请检查资源是否正确！！！");
                return null;
            }
            return JsonMapper.ToObject<List<VirtualVertexInfo_Bone>>(jsonstr);
        }

        public SubpartBSInfo? GetBsinfoByName(string deltameshId)
        {
            // Returns null when no entry has the requested ByteName; if several do, the first one
            // is returned.
            int index = bsinfos.FindIndex((info) => { return info.ByteName == deltameshId; });
            if ( index== -1)
                return null;
            return bsinfos[index];
        }
    }

}
