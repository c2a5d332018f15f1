/*
 * Reads a bone-edit XML asset into a list of RangeValue entries, keeping only adjustments whose
 * limits differ from the neutral value. The async path treats the first loaded object as the
 * XmlDocument. GetDmapBoneInfo is static, so it also works on a document obtained elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace HDAvatarEditer
{
    class DmapBoneLoader : ResourceLoader< List<RangeValue>>
    {
        public DmapBoneLoader(bool isCacheLoaded)
        {
            isCacheLoadedResource = isCacheLoaded;
        }

        public override void InvokeLoadRequest(ResId guid, string style, int lod,
            Action<ResId, string, int, List<RangeValue>> action)
        {
            HDAvartarModule.HDModuleHandle.ResMgr.LoadAssetsAsyc(guid, style, lod, new ReLoadAssetCallBack((data) =>
            {
                var doc = data[0] as XmlDocument;
                var infos = GetDmapBoneInfo(doc);
                action.Invoke(guid, style, lod, infos);
            }));
        }




        public static List<RangeValue> GetDmapBoneInfo(XmlDocument doc)
        {
            //bone config
            XmlNode nInfoNode = doc.SelectSingleNode("BoneEdit");
            List<RangeValue> boneInfos = new List<RangeValue>();
            foreach (XmlNode each in nInfoNode.ChildNodes)
            {
                // Comments and text nodes are skipped before RangeValue parses the element.
                if (each is XmlElement)
                {
                    XmlElement element = each as XmlElement;
                    RangeValue rv = new RangeValue(element);
                    // An entry is kept only when both max and min differ from neutral, which is
                    // zero for Position and Rotation and one for Scale. For example, a Scale entry
                    // with min (1,1,1) and max (1.2,1.2,1.2) is dropped, and entries of any other
                    // type are never kept.
                    if ((rv.type == Ajust_Type.Position && (rv.maxValue != Vector3.zero && rv.minValue != Vector3.zero))
                        || (rv.type == Ajust_Type.Rotation && (rv.maxValue != Vector3.zero && rv.minValue != Vector3.zero))
                        || (rv.type == Ajust_Type.Scale && (rv.maxValue != Vector3.one && rv.minValue != Vector3.one)))
                    {
                        boneInfos.Add(rv);
                    }
                }
            }
            doc = null;
            return boneInfos;
        }

        public override void Release(List<RangeValue> Resource)
        {
            // Clears the list in place, so anything else holding the same list also sees it empty.
            Resource.Clear();
        }

    }
}
