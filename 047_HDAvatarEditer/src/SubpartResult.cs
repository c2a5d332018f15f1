/*
 * Result type for subpart loads, plus static helpers that turn a loaded bundle's assets into a
 * model, blend-shape delta sets and per-vertex bone data. DeserlaizeInfo finds the model and sorts
 * the TextAssets into one JSON text and a set of named Vector3 arrays. It then hands the arrays to
 * GetSubpartInfo and the JSON to GetBWInfoByJSON.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace HDAvatarEditer
{
    public struct SubpartResult : IResCache
    {
        public ResId Resid { get; set; }


        public GameObject SubpartModel;
        public List<SubpartBSInfo> bsinfos;
        public List<VirtualVertexInfo_Bone> VertexBoneInfos;


        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(SubpartLoaderWorker).FullName };
        }

        /// <summary>
        /// If objs holds no GameObject, it returns early with a null model and both lists empty.
        /// </summary>
        public static void DeserlaizeInfo(object[] objs, out GameObject submodel, out  List<SubpartBSInfo> infos, out List<VirtualVertexInfo_Bone> verticesInfo)
        {
            submodel = null;
            infos = new List<SubpartBSInfo>();
            verticesInfo = new List<VirtualVertexInfo_Bone>();
            string verticesJSONStr = "";
            Dictionary<string, Vector3[]> veclist = new Dictionary<string, Vector3[]>();
            for (int i = 0; i < objs.Length; i++)
            {
                GameObject asset = objs[i] as GameObject;
                if (asset != null)
                {
                    submodel = asset;
                    break;
                }
            }
            if (submodel == null)
            {
                return;
            }

            // A TextAsset whose name contains the model's name supplies the vertex JSON, and the
            // last such asset wins. Other TextAssets with bytes become Vector3 arrays keyed by
            // asset name; Dictionary.Add throws on a repeated name.
            for (int k = 0; k < objs.Length; k++)
            {
                TextAsset kAsset = objs[k] as TextAsset;
                if (kAsset != null)
                {
                    if (kAsset.name.Contains(submodel.name))
                    {
                        verticesJSONStr = kAsset.text;
                    }
                    else if (kAsset.bytes != null)
                    {

                        Vector3[] vec3temp = RetargetAvatar.BytesToVector3List(kAsset.bytes);

                        if (vec3temp != null)
                        {
                            veclist.Add(kAsset.name, vec3temp);
                        }
                    }
                }
            }


            infos = GetSubpartInfo(veclist);

            // If no JSON text was found, GetBWInfoByJSON returns null, so verticesInfo ends up
            // null rather than empty.
            verticesInfo = GetBWInfoByJSON(verticesJSONStr);
        }


        /// <summary>
        /// Groups entries by name with the last underscore part removed, merging only neighbouring
        /// keys. For example, Nose_Vertex, Nose_Normal, Nose_Tangent, then Ear_Vertex give two
        /// entries: Nose with all three arrays and Ear with only vertices.
        /// </summary>
        public static List<SubpartBSInfo> GetSubpartInfo(Dictionary<string, Vector3[]> veclist)
        {
            string subName = "";

            List<SubpartBSInfo> result = new List<SubpartBSInfo>();
            SubpartBSInfo _info = new SubpartBSInfo();

            int i = 0;
            foreach (KeyValuePair<String, Vector3[]> kv in veclist)
            {
                string name = kv.Key;
                string[] names = name.Split('_');

                // A name without underscores stays as both the group name and the suffix, so its
                // array lands in DeltaTagents.
                string kname = name.Replace("_" + names[names.Length - 1], "");
                if (subName == "")
                {
                    subName = kname;
                    _info = new SubpartBSInfo();
                    _info.ByteName = kname;
                }
                else
                {
                    if (subName != kname)
                    {
                        result.Add(_info);
                        _info = new SubpartBSInfo();
                        _info.ByteName = kname;
                        subName = kname;
                    }
                }


                string second = names[names.Length - 1];
                // Any suffix that contains neither Vertex nor Normal is stored as the tangent
                // deltas.
                if (second.Contains("Vertex"))
                {
                    _info.DeltaVertices = kv.Value;
                }
                else if (second.Contains("Normal"))
                {
                    _info.DeltaNormals = kv.Value;
                }
                else
                {
                    _info.DeltaTagents = kv.Value;
                }


                // The open entry is added once the last key is processed, so an empty dictionary
                // yields an empty list.
                i++;
                if (i == veclist.Count)
                    result.Add(_info);

            }
            return result;
        }

        public static List<VirtualVertexInfo_Bone> GetBWInfoByJSON(string jsonstr)
        {
            // Logs and returns null on empty input; otherwise LitJson maps the text to a list.
            if (string.IsNullOrEmpty(jsonstr))
            {
                Debug.Log(" subpart的json文件为空，请检查资源是否正确！！！");
                return null;
            }

            List<VirtualVertexInfo_Bone> data = JsonMapper.ToObject<List<VirtualVertexInfo_Bone>>(jsonstr);

            return data;
        }
    }
}
