/*
 * Loads a character's skin-compensation data in stages. LoadInfo fetches the named XML through the
 * resource manager, and ReadSkinCompXML parses it into allSkinCompInfos. GetNeedGuids keeps
 * entries whose type matches a skin-compensation part category and copies them into OutputData
 * under the part name. LoadSkinCompensationInfo downloads each kept entry's dmap and fills in its
 * vertices, then Finish stores OutputData on the owner's data. The callback reports false on an
 * empty download or empty selection, and true only from Finish.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
namespace HDAvatarEditer
{
    public class LoaderSkinCompWorker
    {
        CharacterBase Owner { get; }

        string xmlName;

        System.Action<bool> callback = null;

        /// <summary>
        /// Entries chosen for this character, renamed to part names; LoadInfo replaces this object
        /// on each call.
        /// </summary>
        LoadSkinCompResult OutputData;

        /// <summary>
        /// Every entry parsed from the XML; its list is created once at first use, and
        /// ReadSkinCompXML appends to it on each read.
        /// </summary>
        LoadSkinCompResult allSkinCompInfos;
        public LoaderSkinCompWorker(CharacterBase InOwner, string InXmlName, System.Action<bool> OnLoadFinish)
        {
            Owner = InOwner;
            xmlName = InXmlName;
            callback = OnLoadFinish;
        }

        public void LoadInfo()
        {
            OutputData = new LoadSkinCompResult();
            OutputData.skinCompList = new List<SkinCompensationInfo>();
            List<ResId> resids = new List<ResId>();
            resids.Add(new ResId("", xmlName, "assetbundle"));

            string filepath = null;

            HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuidList(resids, Owner.CharacterStyle, Owner.CharacterLodLevel,
                (RequestCharacterInfo result) =>
                {
                    // An empty download list means the XML could not be obtained, so loading stops
                    // here.
                    if (result.downLoadList == null || result.downLoadList.Count == 0)
                    {
                        callback(false);
                        return;
                    }
                    // Collapses doubled slashes in the local path, so "a//b.xml" becomes
                    // "a/b.xml".
                    filepath = result.downLoadList[0].LocalPath.Replace("//", "/");
                    if (filepath != "" && filepath.Length > 0)
                    {                        
                        List<string> guidList = new List<string>();
                        if (allSkinCompInfos.skinCompList == null) allSkinCompInfos.skinCompList = new List<SkinCompensationInfo>();
                        // Order matters: the XML must be parsed before GetNeedGuids filters it,
                        // and the filtered entries must exist before their dmaps are fetched.
                        ReadSkinCompXML(filepath);
                        guidList = GetNeedGuids();
                        LoadSkinCompensationInfo(guidList);
                    }
                    else
                    {
                        Debug.Log("[LoadSkinCompensationInfo] xmlname is null ===" + filepath);
                        callback(false);
                    }
                }
            );
        }

        public void LoadSkinCompensationInfo(List<string> guids)
        {
            // No matching entries means there is nothing to compensate, which is reported as
            // failure.
            if (!(guids.Count > 0))
            {
                Debug.Log("[LoadSkinCompensationInfo] no SkinComoensatioin");
                callback(false);
                return;
            }

            // First stage: turns the guid strings passed to Start into assetbundle ResIds and
            // resolves with the resource manager's result.
            var promige = new Promise<object>((promise, data) =>
            {
                var inGuids = new List<ResId>();
                foreach (string g in (List<string>)data) inGuids.Add(new ResId("", g, "assetbundle"));
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuidList(inGuids, Owner.CharacterStyle, Owner.CharacterLodLevel,
                    (RequestCharacterInfo result) =>
                    {
                        promise.Resolve(result);
                    });
            });
            promige.Start(guids);
            promige.then<object>((promise, data) =>
            {
                RequestCharacterInfo result = (RequestCharacterInfo)data;
                List<IPromise> promiseList = new List<IPromise>();

                // Only the first download entry's error is checked; an empty list or an error
                // there fails the whole load.
                if (result.downLoadList == null || result.downLoadList.Count == 0 || (result.downLoadList[0].Error != null && result.downLoadList[0].Error.Length > 0))
                {
                    Debug.Log("the SkinCompensationdmap:{0} is Download failed！");
                    callback(false);                
                    promise.Resolve(OutputData);
                    return;
                }
                for (int i = 0; i < OutputData.skinCompList.Count; ++i)
                {
                    // Copies the loop counter so each asynchronous callback writes to its own
                    // entry rather than to the counter's final value.
                    int index = i;
                    var promige2 = new Promise<object>((p, ddata) =>
                    {
                        // The entry is read inside the callback, and the modified copy is written
                        // back to the list by index.
                        var sinfo = OutputData.skinCompList[index];
                        var dmapname = new ResId("", (string)ddata, "assetbundle");
                        ResourceFactory.LoadAsset(dmapname, (guid, style, lod, objs) =>
                        {
                            byte[] tranfromByte = null;
                            Vector3[] vertice = null;
                            if (objs != null)
                            {
                                // Only the first loaded object is used, as raw bytes decoded into
                                // a Vector3 array.
                                tranfromByte = (byte[])objs[0];
                                if (tranfromByte != null) { vertice = RetargetAvatar.BytesToVector3List(tranfromByte); }
                                if (vertice != null)
                                {
                                    sinfo.vertices = vertice;
                                    OutputData.skinCompList[index] = sinfo;
                                }
                            }
                            else
                            {
                                Debug.Log("dmap bytes 数据为空： " + dmapname);
                            }
                            // Resolves in both branches, so a missing dmap only leaves that
                            // entry's vertices unchanged.
                            p.Resolve(null);
                        },
                        HDAvartarModule.HDModuleHandle.IsLoadResChe,
                        Owner.CharacterStyle, Owner.CharacterLodLevel);
                    });
                    promige2.Start(OutputData.skinCompList[i].dmapname);
                    promiseList.Add(promige2);
                }
                // When every per-entry dmap promise has resolved, Finish publishes the result;
                // each kept guid produced one entry, so this group is not empty here.
                var promiges = Promise.all<object>(promiseList.ToArray(), (p, d) =>
                {
                    p.Resolve(null);
                    Finish();
                });
            });
        }

        void Finish()
        {
            Owner.Data.SkinComp = OutputData;
            callback(true);
        }

        public List<string> GetNeedGuids()
        {
            if (Owner == null) return null;
            List<string> guidLists = new List<string>();
            RolePartDescriptor[] des = Owner.AvatarRole.StyleConfig.QueryPartDescriptor(d =>
            {
                return d.isSkinCompensation;
            });
            foreach (RolePartDescriptor de in des)
            {
                // An entry is copied once for each descriptor whose CategoryName equals its type.
                // For example, type "A" with a descriptor for part "B" adds the entry's dmap name
                // and an entry typed "B".
                for (int i = 0; i < allSkinCompInfos.skinCompList.Count; ++i)
                {
                    var item = allSkinCompInfos.skinCompList[i];
                    if (item.type == de.CategoryName)
                    {
                        guidLists.Add(item.dmapname);
                        item.type = de.PartName;
                        OutputData.skinCompList.Add(item);
                    }
                }
            }
            return guidLists;
        }

        public void ReadSkinCompXML(string xmlpath)
        {
            // A null, empty or missing path returns without adding entries, which later leaves the
            // selection empty and fails the load.
            if (xmlpath == null || xmlpath.Length == 0)
            {
                return;
            }
            if (!System.IO.File.Exists(xmlpath))
            {
                return;
            }
            string path = xmlpath;
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings set = new XmlReaderSettings();
            // Needed because the loop below casts every child node to XmlElement, and a comment
            // node would fail that cast.
            set.IgnoreComments = true;//这个设置是忽略xml里的注释文字   
            XmlReader reader = XmlReader.Create(path, set);
            doc.Load(reader);
            XmlNode booksNode = doc.SelectSingleNode("SkinCompensation");

            if (booksNode == null) { return; }

            foreach (XmlElement xe in booksNode.ChildNodes)
            {
                SkinCompensationInfo info = new SkinCompensationInfo();
                string type = xe.GetAttribute("type");
                info.type = type;
                string bn1 = xe.GetAttribute("BoneName1");
                string bn2 = xe.GetAttribute("BoneName2");
                string bn3 = xe.GetAttribute("BoneName3");
                // Bone names are kept only when all three attributes are non-empty; GetAttribute
                // returns an empty string for a missing attribute.
                if (bn1 != "" && bn2 != "" && bn3 != "")
                {
                    info.boneName1 = bn1;
                    info.boneName2 = bn2;
                    info.boneName3 = bn3;
                }

                string dmap = xe.GetAttribute("DmapName");
                if (dmap != "")
                {
                    info.dmapname = dmap;
                }
                // Nested elements may carry min and max; a later element overwrites an earlier
                // value, and float.Parse throws on text it cannot read.
                foreach (XmlElement xe2 in xe)
                {
                    string min = xe2.GetAttribute("min");
                    string max = xe2.GetAttribute("max");

                    if (min != null && min.Length > 0)
                    {
                        info.minAngle = float.Parse(min);
                    }
                    if (max != null && max.Length > 0)
                    {
                        info.maxAngle = float.Parse(max);
                    }
                }
                allSkinCompInfos.skinCompList.Add(info);
            }
            reader.Close();
            doc = null;
            set = null;

        }
    }
}
