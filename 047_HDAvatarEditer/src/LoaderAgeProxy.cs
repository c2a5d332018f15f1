/*
 * Loads everything an age modifier needs for a character and reports the combined result once all
 * of it has arrived. LoadInfo reads the age entries for the owner's style, physique and AgeID, and
 * starts one promise for each morph or DMAP entry. It then adds a last promise that preloads the
 * age textures, and waits for every promise before it calls Finish. The texture path first
 * downloads the guids that CollectTextureResources gathers. LoadTexureGroupsAsync then turns the
 * role's age config into one AgeData, which holds blend weights and per-part texture groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    public class LoaderAgeProxy : LoaderProxyBase<ModifierDataAge, ModifierDataAgeLoaded>, ILoaderProxy
    {
        public LoaderAgeProxy(CharacterBase InOwner, ModifierDataAge inputData, Action OnLoadFinish) :
            base(InOwner, inputData, OnLoadFinish)
        {
        }

        public LoaderAgeProxy()
        {
        }

        /// <summary>
        /// Every promise resolves through the finish callback of a child loader or a resource
        /// request, so the result is ready only inside the Promise.all handler at the end.
        /// </summary>
        public void LoadInfo()
        {
            //1.加载模型材料信息
            var morphInfo = HDAvartarModule.HDModuleHandle.ResMgr.GetAgeInfo(Owner.CharacterStyle,
                Owner.RolePhysique,
                InputData.AgeID);

            List<IPromise> promiseAll = new List<IPromise>();

            foreach (var v in morphInfo.AgeMorphInfo)
            {
                // An entry with a morph name always takes this branch, even if it also has a
                // dmapID. Its morph channel is driven by the input Age.
                if (v.morphName != "")
                {
                    var mData = new ModifierDataMorph()
                    {
                        ChannelValue = InputData.Age,
                        MorphName = v.morphName
                    };

                    var morphpromise = new Promise<object>((promise, data) =>
                    {
                        ModifierDataMorph b = (ModifierDataMorph)data;
                        // The promise resolves with null when the morph loader reports that it has
                        // finished, so it adds no data to the aggregate result.
                        var morphload = new LoaderMorphProxy(Owner, b, () =>
                        {
                            promise.Resolve(null);
                        });
                        morphload.LoadInfo();
                    });

                    morphpromise.Start(mData);
                    promiseAll.Add(morphpromise);
                }
                else if (v.dmapID != "" && v.dmapID.Length > 0)
                {
                    //2.加载DMAP信息
                    string[] items = v.dmapID.Split('_');
                    var dmapData = new ModifierDataDmap()
                    {
                        DmapId = items[0],
                        isfatty = int.Parse(items[1]),
                        value = InputData.Age
                    };

                    var promiseDmap = new Promise<object>((promise, data) =>
                    {
                        ModifierDataDmap temp = (ModifierDataDmap)data;
                        var load = new LoaderDmapProxy(Owner, temp, () =>
                        {
                            promise.Resolve(null);
                        });
                        load.LoadInfo();
                    });
                    promiseDmap.Start(dmapData);
                    promiseAll.Add(promiseDmap);
                }
            }
            #region 预加载年龄纹理

            // The texture promise is added after every morph and DMAP promise, which puts it last
            // in promiseAll. The final handler reads the last result as the age data.
            Promise<ModifierDataAgeLoaded> texpromise = new Promise<ModifierDataAgeLoaded>((promise, data) => {
                List<ResId> guids = this.CollectTextureResources(Owner.CharacterStyle, Owner.RolePhysique);
                // When no texture guids are configured, the promise resolves with the default
                // value instead of requesting resources.
                if (guids.Count > 0)
                {
                    HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuidList(guids, Owner.CharacterStyle, Owner.CharacterLodLevel, new LoadResourcelistFinished((RequestCharacterInfo result) =>
                    {
                        // The request counts as failed when nothing was downloaded or the first
                        // entry has a non-empty Error. Only that first entry is checked.
                        if (result.downLoadList == null || result.downLoadList.Count == 0
                            || (result.downLoadList[0].Error != null && result.downLoadList[0].Error.Length > 0))
                        {
                            // The log names only the first guid, along with the style and LOD
                            // level.
                            string error = string.Format("加载{0}失败！====（风格：{1}，精度：{2}）====", guids[0].LocalResName, Owner.CharacterStyle, Owner.CharacterLodLevel);
                            Debug.Log(error);
                            promise.Resolve(default(ModifierDataAgeLoaded));
                        }
                        else
                        {
                            // Once the bundles are downloaded, the textures are grouped per body
                            // part. The resolved value pairs the input Age and AgeID with the
                            // grouped data.
                            LoadTexureGroupsAsync(Owner.CharacterStyle, Owner.RolePhysique, agedata =>
                            {
                                ModifierDataAgeLoaded re = new ModifierDataAgeLoaded()
                                {
                                    Age = InputData.Age,
                                    AgeID = InputData.AgeID,
                                    AgeDatas = agedata
                                };
                                promise.Resolve(re);
                            });
                        }
                    }));
                }
                else
                {
                    promise.Resolve(default(ModifierDataAgeLoaded));
                }
            });
            texpromise.Start(null);
            promiseAll.Add(texpromise);
            #endregion

            Promise.all(new Action<Promise<ModifierDataAgeLoaded>, object>((promise, data) =>
            {
                // The morph and DMAP promises resolve with null. The last item, from the texture
                // promise, is the only one cast to ModifierDataAgeLoaded.
                object[] items = data as object[];
                if (items == null || items.Length == 0)
                {
                }
                object last = items[items.Length - 1];
                ModifierDataAgeLoaded modifier = (ModifierDataAgeLoaded)last;
                Finish(modifier);
                promise.Resolve(modifier);
            }), promiseAll.ToArray());
        }

        /// <summary>
        /// Gathers the texture guids from every age entry in the role config. Both strings of each
        /// texesPath inner pair are included, and duplicates across entries are dropped. The method
        /// returns null when the role has no config.
        /// </summary>
        public List<ResId> CollectTextureResources(string styleName, string roleType)
        {
            List<string> texguids = new List<string>();
            DEFORMATIONCONFIG config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleConfig(styleName, roleType);
            if (config == null)
                return null;
            ModelAgeInfo agefInfo = config.AllModelAgeConfig;
            foreach (var item in agefInfo.AgeMorphInfo)
            {
                if (item.texesPath.Count != 0)
                {
                    List<string> temp = GetTexGuids(item.texesPath);
                    foreach (var v in temp)
                    {
                        if (!texguids.Contains(v))
                            texguids.Add(v);
                    }
                }
            }
            // Each guid becomes a ResId with an empty first argument, loaded as an "assetbundle".
            return texguids.ConvertAll(v => new ResId("", v, "assetbundle"));
        }
        /// <summary>
        /// Builds one AgeData from the role's age config and passes it to callback as a one-element
        /// array. If blendWeights is null, the callback receives null instead.
        /// </summary>
        private void LoadTexureGroupsAsync(string styleName, string roleType, Action<AgeData[]> callback)
        {
            List<AgeData> AgeDataList = new List<AgeData>();
            DEFORMATIONCONFIG config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleConfig(styleName, roleType);
            if (config == null)
                return;
            ModelAgeInfo agefInfo = config.AllModelAgeConfig;
            AgeData ageData = new AgeData();
            ageData.AgeID = agefInfo.AgeId;
            List<AgeBlendWeightInfo> AgeBlendWeightList = new List<AgeBlendWeightInfo>();

            if (agefInfo.blendWeights == null)
            {
                Debug.Log("item.blendWeights is null");
                callback(null);
                return;
            }
            // Each blend-weight pair becomes an AgeBlendWeightInfo. The key is the blend shape
            // name and the value is its weight.
            foreach (var v in agefInfo.blendWeights)
            {
                AgeBlendWeightInfo temp = new AgeBlendWeightInfo();
                temp.BSName = v.Key;
                temp.Value = v.Value;
                AgeBlendWeightList.Add(temp);
            }
            ageData.blendWeights = AgeBlendWeightList.ToArray();
            List<AgePartData> agePartList = new List<AgePartData>();

            List<IPromise> promiseAll = new List<IPromise>();

            foreach (ModelAgeMorphInfo part in agefInfo.AgeMorphInfo)//每个身体部位对应了一组ModelAgeMorphInfo（albedo、norm等属性）
            {
                AgePartData PartData = new AgePartData();
                PartData.bodypart = part.BodyPart;
                PartData.morphName = part.morphName;
                PartData.name = part.name;
                PartData.materialName = part.materialName;

                Dictionary<string, string> texwithropterties = new Dictionary<string, string>();
                // Textures are loaded only for parts that have paths but no textures yet. Other
                // parts get no promise and are never added to agePartList.
                if (part.texes.Count == 0 && part.texesPath.Count != 0)
                {
                    List<ResId> texguids = new List<ResId>();
                    foreach (var v in part.texesPath)
                    {
                        // Entries whose guid is empty are skipped. The guid-to-property map needs
                        // each guid only once per part, because Dictionary.Add throws on a
                        // repeated key.
                        if (string.IsNullOrEmpty(v.Value.Value))
                        {
                            continue;
                        }
                        texwithropterties.Add(v.Value.Value, v.Key);
                        texguids.Add(new ResId("", v.Value.Value, "assetbundle"));
                    }

                    // Unlike CollectTextureResources, this part loads only the inner Value of each
                    // path pair. The map links each loaded texture's LocalName back to its
                    // material property.
                    var promiseloadTex = new Promise<TexDownResult>((tp, data) =>
                    {
                        List<ResId> texguids1 = data as List<ResId>;
                        LoaderTexProxyWorker texload = new LoaderTexProxyWorker(texguids1, Owner.CharacterStyle, Owner.CharacterLodLevel, Owner, texresult =>
                        {
                            //未加载到贴图或者当前已更改LOD
                            if (texresult.Equals(default(TexDownResult)) || texresult.Texlist == null || texresult.Texlist.Count == 0)
                            {
                                if (texresult.lodlevel == Owner.CharacterLodLevel)
                                {
                                    tp.Resolve(texresult);
                                }
                                return;
                            }
                            // A result for an outdated LOD is ignored entirely, so the part is
                            // neither filled in nor added to the list.
                            if (texresult.lodlevel == Owner.CharacterLodLevel)
                            {
                                foreach (var v in texresult.Texlist)
                                {
                                    var tex = v.tex;
                                    var target = texwithropterties[v.LocalName];
                                    // New textures are stored as the pair's Value, with a null
                                    // Key, and appended to part.texes. This changes the shared
                                    // config entry.
                                    KeyValuePair<Texture2D, Texture2D> value = new KeyValuePair<Texture2D, Texture2D>(null, tex);
                                    part.texes.Add(new KeyValuePair<string, KeyValuePair<Texture2D, Texture2D>>(target, value));
                                }

                                //赋值材质
                                List<AgeTextureGroup> AgeTextureGroupList = new List<AgeTextureGroup>();
                                for (int i = 0; i < part.texes.Count; i++)
                                {
                                    var baseTex = part.texes[i].Value.Key;
                                    var modTex = part.texes[i].Value.Value;
                                    // The modified texture falls back to the base texture. Entries
                                    // where both are null produce no group.
                                    if (modTex == null)
                                        modTex = baseTex;

                                    if (modTex != null)
                                    {
                                        AgeTextureGroup temp = new AgeTextureGroup();
                                        temp.texName = part.texes[i].Key;
                                        temp.modTex = modTex;
                                        AgeTextureGroupList.Add(temp);
                                    }
                                }

                                PartData.textureGroups = AgeTextureGroupList.ToArray();

                                // Parts are appended in the order their loads complete, not in
                                // config order.
                                agePartList.Add(PartData);

                                tp.Resolve(texresult);
                            }
                        });
                        texload.LoadInfo();
                    });
                    promiseloadTex.Start(texguids);

                    promiseAll.Add(promiseloadTex);
                }
            }

            // Runs after every part's texture promise resolves. If no part needed loading, ageData
            // gets an empty AgeParts array.
            Promise.all<object>(promiseAll.ToArray(), (promisein, datain) =>
            {

                ageData.AgeParts = agePartList.ToArray();
                AgeDataList.Add(ageData);
                promisein.Resolve(null);
                callback(AgeDataList.ToArray());
            });
        }

        /// <summary>
        /// Returns the inner Key and Value strings of every path entry in first-seen order, with
        /// repeats removed. For example, pairs (a,b) and (b,c) give [a, b, c].
        /// </summary>
        private List<string> GetTexGuids(List<KeyValuePair<string, KeyValuePair<string, string>>> texesPath)
        {
            List<string> re = new List<string>();
            foreach (var v in texesPath)
            {
                if (!re.Contains(v.Value.Key))
                    re.Add(v.Value.Key);
                if (!re.Contains(v.Value.Value))
                    re.Add(v.Value.Value);
            }
            return re;
        }
    }
}
