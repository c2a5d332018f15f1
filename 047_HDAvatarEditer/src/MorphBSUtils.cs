/*
 * Provides mesh morphing helpers for avatar editing. LoadPresetMorphName reads MorphBs.xml from
 * ResourceProviderMgr.SavePath and keeps the morph entries whose part and id form an allowed key.
 * CheckBSList and MorphBS work as a pair: the check confirms that every blend shape mesh has the
 * base mesh's vertex count before MorphBS adds weighted offsets into a clone. No state is shared
 * between calls.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class MorphBSUtils
    {
        public struct MorphInfo
        {
            public int id;
            public string name;
        }

        public MorphBSUtils()
        {

        }

        //Key = Part_ModId  
        public bool LoadPresetMorphName(int part, List<string> valiedKey, ref List<MorphInfo> partInfo)
        {
            // The caller's list is cleared first, so entries from an earlier part never carry
            // over.
            partInfo.Clear();
            XmlDocument xmlDoc = new XmlDocument();
            XmlReaderSettings set = new XmlReaderSettings();
            set.IgnoreComments = true;
            XmlReader reader = XmlReader.Create(ResourceProviderMgr.SavePath + "/MorphBs.xml", set);
            xmlDoc.Load(reader);
            // The root element must be MorphBS; each child carries a part attribute, and its own
            // children carry id and name.
            XmlNodeList xmlNode = xmlDoc.SelectSingleNode("MorphBS").ChildNodes;
            foreach (XmlElement xe in xmlNode)
            {
                // Matching is by exact string, so part 3 matches part="3" but not part="03".
                if (xe.GetAttribute("part") == part + "")
                {
                    foreach (XmlElement x in xe.ChildNodes)
                    {
                        // For example, part 3 with id 7 gives the key "3_7", which must appear in
                        // valiedKey.
                        string key = part + "_" + x.GetAttribute("id");
                        if (valiedKey.Contains(key))
                        {
                            MorphInfo info;
                            info.id = int.Parse(x.GetAttribute("id"));
                            info.name = x.GetAttribute("name");
                            partInfo.Add(info);
                        }
                    }
                    // Only the first element for this part is read, and the result is true even
                    // when no id passed the filter.
                    reader.Close();
                    reader = null;
                    set = null;
                    xmlDoc = null;
                    return true;
                }
            }
            reader.Close();
            reader = null;
            set = null;
            xmlDoc = null;
            // False means no element had this part, and partInfo is left empty.
            return false;
        }

        public void SaveUserLocal()
        {

        }
        public void LoadUserLocal(int i)
        {

        }

        /// <summary>
        /// An empty list passes; the first mismatch is logged by index and stops the check.
        /// </summary>
        public bool CheckBSList(Mesh BaseMesh, List<Mesh> BSList)
        {
            for (int i = 0; i < BSList.Count; i++)
            {
                if (BSList[i].vertexCount != BaseMesh.vertexCount)
                {
                    Debug.Log("Vertex count is not the same! index :" + i);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// BSWeightList needs an entry for each mesh in BSList, and each mesh should pass
        /// CheckBSList first, because offsets are read into arrays sized by the base mesh's vertex
        /// count.
        /// </summary>
        public Mesh MorphBS(Mesh BaseMesh, List<Mesh> BSList, List<float> BSWeightList)
        {
            // Mesh.vertices and Mesh.normals return copies, so summing into them leaves BaseMesh
            // untouched.
            Vector3[] ShakedVertices = BaseMesh.vertices;
            Vector3[] ShakedNormals = BaseMesh.normals;
            for (int i = 0; i < BSList.Count; i++)
            {
                Mesh BSMesh = BSList[i];
                Vector3[] BSOffsetVertices = new Vector3[BaseMesh.vertexCount];
                Vector3[] BSOffsetNormals = new Vector3[BaseMesh.vertexCount];
                Vector3[] BSOffsetTangents = new Vector3[BaseMesh.vertexCount];

                // Reads frame 0 of blend shape 0 only.
                BSMesh.GetBlendShapeFrameVertices(0, 0, BSOffsetVertices, BSOffsetNormals, BSOffsetTangents);

                // For example, an offset of (0,2,0) with weight 0.5 moves the vertex up by 1.
                for (int j = 0; j < BaseMesh.vertexCount; j++)
                {
                    if (BSOffsetVertices[j] != Vector3.zero)
                    {
                        Debug.Log(BSOffsetVertices[j]);
                    }
                    // Offsets are scaled by each shape's weight and summed across shapes.
                    ShakedVertices[j] += BSOffsetVertices[j] * BSWeightList[i];
                    ShakedNormals[j] += BSOffsetNormals[j] * BSWeightList[i];
                }
            }
            // The clone keeps the base mesh's triangles and other data, and the name is reset
            // because Instantiate appends "(Clone)".
            Mesh MorphedMesh=MonoBehaviour.Instantiate(BaseMesh);
            MorphedMesh.vertices = ShakedVertices;
            MorphedMesh.normals = ShakedNormals;
            MorphedMesh.name = BaseMesh.name;


            return MorphedMesh;
        }
    }
}
