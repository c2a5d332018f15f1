/*
 * Describes and loads a dressed hair piece for a character. ModifierDataHairDressed holds the
 * serialisable choice and lists the resource ids it needs. LoaderHairDressedProxy uses that list
 * to get the hair model into the owner's slot cache, then reads the instance and its config back
 * from the cache into a LoadHairDressedResult. Loading textures for the model's material slots is
 * a separate step, driven by the renderer's shaders.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
   /// <summary>
   /// This is a value type, so saving and loading move copies, but the lists and dictionary inside
   /// are still shared references.
   /// </summary>
   public struct LoadHairDressedResult : ILoadedData,IResIdInfo
    {
        public string Name { get; set; }

        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.HairDressed; }
        }

        public List<ResId> RelativeResIdList {get;set;}

        public GameObject HairInst;
        public PLUGIN_CONFIG hairconfig ;
        public GameObject ExtraBoneForModify;

        public List<MatRelativeTex?> matlist;
        public Dictionary<string, Texture2D> hairTexes;

        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.HairDressedDatas = this;
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            // When the character has no stored hair result, this instance is left unchanged.
            LoadHairDressedResult? result = C.Data.HairDressedDatas;
            if(result!=null)
            this = (LoadHairDressedResult) result;
        }

        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }

        public List<MatRelativeTex?> GetMatRelativesInfo()
        {
            return matlist;
        }
    }

    /// <summary>
    /// 可写可读
    /// </summary>
    public struct ModifierDataHairDressed : IModifierData
    {
        public static string ModifierBoneName = "HairBone.assetbundle";

        public static string HairShaderName = "AR/Matcap_Unlit_Mutiply_hair_twopass";


        /// <summary>
        /// 指有没有这个MODIFIER
        /// </summary>
        public MODIFIER_TYPE Type { get { return MODIFIER_TYPE.HairDressed; } }

        /// <summary>
        /// 用PluginType代替
        /// </summary>
        public string Name { get { return PluginType + Unique; } }

        /// <summary>
        /// Name joins PluginType with the text of Unique: for example, PluginType "Hair" with
        /// Unique true gives "HairTrue".
        /// </summary>
        public string PluginType;
        public string Path;
        public string pluginName;
        public bool Unique;

        public ModifierDataHairDressed(string InhairType = "", string InassetPath = "", string InhairName = "", bool InisUnique = true)
        {
            PluginType = InhairType;
            Path = InassetPath;
            pluginName = InhairName;
            Unique = InisUnique;
        }

        public void Serialize(XmlNode parentnode)
        {
            // The element is created from the parent's owner document so it can be appended there.
            // It is attached before SerializeHelper fills it.
            XmlDocument xDoc = parentnode.OwnerDocument;
            XmlNode node = xDoc.CreateElement("ModifierData_HairDressed");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML(this, node);
        }

        public void Deserialize(XmlNode node)
        {
            // Passing ref this lets SerializeHelper overwrite this struct's fields in place.
            SerializeHelper.DeserializeXML(ref this, node);
        }

        /// <summary>
        /// Returns two ids in a fixed order: first the role-shape-specific hair bone bundle, then
        /// the bundle at Path. Each one is reused from the character's known ids when a local name
        /// matches; otherwise a new assetbundle id is built from the name.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<ResId> reslist = new List<ResId>();
            // The bone name comes from ModifierDataHair, not from this struct's own
            // ModifierBoneName field.
            string hairBoneguid = info.roleShape + "_" + ModifierDataHair.ModifierBoneName;
            ResId? bonetempguid = info.QueryRoleId(lid => lid.LocalResName == hairBoneguid);

            if (bonetempguid.HasValue)
            {
                reslist.Add(bonetempguid.Value);
            }
            else
            {
                reslist.Add(new ResId("", hairBoneguid, "assetbundle"));
            }

            string hairobjname = Path;
            ResId? hairobjtempguid = info.QueryRoleId(lid => lid.LocalResName == hairobjname);

            if (hairobjtempguid.HasValue)
            {
                reslist.Add(hairobjtempguid.Value);
            }
            else
            {
                reslist.Add(new ResId("", hairobjname, "assetbundle"));
            }

            return reslist;
        }

        public bool CheckExist(CharacterBase C)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For example, model "hair01", material slot 2 and property "_MainTex" give
        /// "hair01-2-_MainTex.assetbundle". GetHairDressedTexGuids builds and matches ids with
        /// names of this form.
        /// </summary>
        public static string GetHairDressedTexResName(string ModelName,int MatIndex,string PropertyName)
        {
            return ModelName + "-" + MatIndex + "-" + PropertyName + ".assetbundle";
        }

        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return float.Epsilon;
        }
    }

    public class LoaderHairDressedProxy : LoaderProxyBase<ModifierDataHairDressed, LoadHairDressedResult> , ILoaderProxy
    {
        public static string ModifierBoneName = "HairBone.assetbundle";


      public void LoadInfo()
        {
            LoadHairDressedResult finalResult = new LoadHairDressedResult();
            finalResult.RelativeResIdList = new List<ResId>();
            // The model is first brought into the owner's slot cache. The result is then read from
            // that cache by matching the slot's local resource name with InputData.Path, not
            // handed over by the callback. Both failure branches call Finish with no result.
            LoadHairDressedObj((err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    UnityEngine.Debug.Log("LoadHairDressedFailed! err: " + err);
                    Finish();
                }
                else
                {
                    // A load without an error can still leave no matching slot in the cache, and
                    // that is treated as a failure too.
                    if (!Owner.CacheData.SlotReses.IsExist(s => s != null && s.Value.Resid.LocalResName == this.InputData.Path))
                    {
                        UnityEngine.Debug.Log("LoadHairDressedFailed!");
                        Finish();
                    }
                    else
                    {
                        SlotResultInfo? hairresult = Owner.CacheData.SlotReses.FindData(s => s != null && s.Value.Resid.LocalResName == this.InputData.Path);
                        finalResult.HairInst = hairresult.Value.slotobj;
                        finalResult.hairconfig = hairresult.Value.SlotConfig;
                        finalResult.RelativeResIdList.Add(hairresult.Value.Resid);
                        Finish(finalResult);
                    }
                }
            });
        }


        /// <summary>
        /// Passes null to TexFinished when the model needs no textures. Otherwise it loads only the
        /// ids missing from the owner's texture cache, waits for all of them, and passes the full
        /// requested list, including ids that were already cached.
        /// </summary>
        public void LoadHairDressedTex(string style,GameObject model,Action<List<ResId>> TexFinished)
        {
            List<ResId> texlist = GetHairDressedTexGuids(style, model, Owner.CharacterSerializedata);
            if(texlist == null || texlist.Count == 0)
            {
                TexFinished(null);
                return;
            }
            List<LoaderWorkerInfo> LoaderInfoList = new List<LoaderWorkerInfo>();
            //先判断填充的贴图是不是已经被加载。
            if (Owner.CacheData != null && Owner.CacheData.TexReses != null && Owner.CacheData.TexReses.Datas != null)
            {
                foreach (ResId texid in texlist)
                {
                    if (!Owner.CacheData.TexReses.IsExist(texid))
                    {
                        LoaderWorkerInfo tempresinfo = new LoaderWorkerInfo(texid, "");
                        LoaderInfoList.Add(tempresinfo);
                    }
                }
            }
            else
            {
                // Without a usable texture cache, every id is scheduled for loading.
                foreach (ResId texid in texlist)
                {
                    LoaderWorkerInfo tempresinfo = new LoaderWorkerInfo(texid, "");
                    LoaderInfoList.Add(tempresinfo);
                }
            }

            List<IPromise> TexLoadPromises = new List<IPromise>();

            foreach (LoaderWorkerInfo resinfo in LoaderInfoList)
            {
                // Each worker is wrapped in a promise that resolves with the worker's error value,
                // so a failed texture still resolves rather than rejecting.
                Promise<object> tempLoadTexPromise = new Promise<object>((tp, data) =>
                {
                    TexLoaderWorker textempworker=new TexLoaderWorker(resinfo, Owner,(err) =>
                    {
                        tp.Resolve(err);
                    });
                    textempworker.LoadResinfo();

                });
                tempLoadTexPromise.Start(null);
                TexLoadPromises.Add(tempLoadTexPromise);
            }


            // The per-texture error values are not checked here.
            Promise.all<object>(TexLoadPromises.ToArray(), (ap, ad) =>
            {
                TexFinished(texlist);

            });
        }
        public LoaderHairDressedProxy(CharacterBase InOwner, ModifierDataHairDressed inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {

        }

        public LoaderHairDressedProxy()
        {

        }

        /// <summary>
        /// Only the first Renderer found under the model is inspected. For each material slot,
        /// every texture property listed for the style and shader that is still empty on the
        /// material gets an id named after the model, the slot index and the property.
        /// </summary>
        public List<ResId> GetHairDressedTexGuids(string style, GameObject model, CharacterInfo info)
        {
            Renderer hairmr = model.GetComponentInChildren<Renderer>();
            if (hairmr == null)
            {
                UnityEngine.Debug.Log("cannot find Renderer in hairdressed inst!!");
                return null;
            }
            //这个变量是以前的
            List<ResToLoaderInfo> oldresinfo = info.GetResInfoList();

            List<ResId> reslist = new List<ResId>();
            for (int index = 0; index < hairmr.sharedMaterials.Length; index++)
            {
                Material material = hairmr.sharedMaterials[index];
                if (material == null)
                    continue;
                string shadername = material.shader.name;
                List<string> shaderproptys = HDAvartarModule.HDModuleHandle.ResMgr.GetShaderProptery(style, shadername);
                foreach (string prop in shaderproptys)
                {
                    if (material.GetTexture(prop) != null)
                        continue;

                    string texname = ModifierDataHairDressed.GetHairDressedTexResName(model.name, index, prop);
                    if (reslist.Exists(t => t.Equal(texname)))
                        continue;

                    // An id already in the character's resource list is reused as is; otherwise a
                    // new assetbundle id is created from the name.
                    int resinfoindex = oldresinfo.FindIndex(t => t.resid.Equal(texname));
                    if (resinfoindex == -1)
                    {
                        ResId tempresid = new ResId("", texname, "assetbundle");
                        reslist.Add(tempresid);
                    }
                    else
                    {
                        reslist.Add(oldresinfo[resinfoindex].resid);
                    }
                }
            }
            return reslist;
        }

        /// <summary>
        /// 加载HairDressed实例
        /// </summary>
        /// <param name="Finished"></param>
        public void LoadHairDressedObj(Action<string> Finished)
        {
            // The hair model id is picked out of the collected ids by matching Path. If nothing
            // matches, Find returns the default value of ResId.
            List<ResId> Modelids = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            ResId Modelid = Modelids.Find(i => i.LocalResName == InputData.Path);

            // Only a model missing from the slot cache starts a SlotLoaderWorker. A cached model
            // reports success at once with a null error.
            if (!(Owner.CacheData != null && Owner.CacheData.SlotReses != null && Owner.CacheData.SlotReses.IsExist(Modelid)))
            {
                //先判断相应的插槽是不是已经被加载。

                LoaderWorkerInfo tempresinfo = new LoaderWorkerInfo(Modelid, "");

                SlotLoaderWorker tempworker = new SlotLoaderWorker(tempresinfo, Owner,
                    (err) =>
                    {
                        Finished(err);
                    });
                tempworker.LoadResinfo();
            }
            else
            {
                Finished(null);
            }
        }
    }
}
