/*
 * Defines the data, result and loader types that fetch eyebrow, morph, skeleton-info, bone-weight
 * and material resources for a character and store them in the owner's CacheData. The modifier
 * structs describe a request, serialize to XML, and resolve their resource id from the character
 * info. When the info has no match, they fall back to an assetbundle ResId built from the local
 * name. The proxies check the cache first, start a worker only on a miss, and then read the entry
 * back from the cache to build the result passed to Finish. The shown workers download through
 * ResMgr.LoadResByGuid, parse or load through ResourceFactory, fill OutputData, and write it to a
 * CacheData collection in FinishFile before calling the base completion.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
namespace HDAvatarEditer{
    /// <summary>
    /// Eyebrow request. PluginType is matched against style part categories in
    /// LoaderEyebrowProxy.LoadInfo and is also what Name returns. Path is the local resource name
    /// used for id lookup and for the cache search.
    /// </summary>
    public struct ModifierDataEyebrow : IModifierData
    {
        public string PluginType;
        public string Path;
        public string pluginName;
        public bool Unique;
        public static string EyeBrowShader
        {
            get { return "Unlit/CustomTransparent"; }
        }
        /// <summary>
        /// Every parameter is optional, but for a struct a bare new ModifierDataEyebrow() does not
        /// call this constructor. It yields default values instead, so Unique is false there rather
        /// than true.
        /// </summary>
        public ModifierDataEyebrow(string InpluginType = "", string InassetPath = "", string pInluginName = "", bool InisUnique = true)
        {
            PluginType = InpluginType;
            Path = InassetPath;
            pluginName = pInluginName;
            Unique = InisUnique;

        }
        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Eyebrow; }
        }

        /// <summary>
        /// Name returns PluginType, not Path. The proxy passes it as the worker name when it builds
        /// LoaderWorkerInfo.
        /// </summary>
        public string Name
        {
            get
            {
                return PluginType;
            }
        }

        /// <summary>
        /// Appends a new ModifierData_Eyebrow child under parentnode and lets SerializeHelper write
        /// this struct into that child. The caller's node only receives the child.
        /// </summary>
        public void Serialize(System.Xml.XmlNode parentnode)
        {
            System.Xml.XmlDocument doc = parentnode.OwnerDocument;

            System.Xml.XmlNode node = doc.CreateElement("ModifierData_Eyebrow");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML(this, node);
        }

        /// <summary>
        /// Because it uses ref this, the method fills the struct it is called on. Calling it on a
        /// copy, such as a value read from a list indexer, discards the result.
        /// </summary>
        public void Deserialize(System.Xml.XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this, node);
        }

        /// <summary>
        /// Always returns a one-element list; styleName is not used. If the character info holds a
        /// ResId whose LocalResName equals Path, that id is returned. Otherwise a new assetbundle
        /// ResId is built with an empty first argument and Path. For example, Path "b1" with no
        /// match gives ResId("", "b1", "assetbundle").
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<ResId> retall = new List<ResId>();
            // The path is copied into a local because a lambda inside a struct cannot capture this
            // or its instance fields.
            string eyeobjname = Path;
            ResId? guid = info.QueryRoleId((ResId lid) =>
            {
                return lid.LocalResName == eyeobjname;
            });
            if (guid.HasValue)
            {
                retall.Add(guid.Value);
            }
            else
            {
                retall.Add(new ResId("", eyeobjname, RESTYPE.assetbundle.ToString()));
            }
            return retall;
        }
        /// <summary>
        /// Eyebrow data is stored through LoadEyeBrowResult, so this method writes nothing and
        /// CheckExist always reports false.
        /// </summary>
        public void SaveToCharacterData(CharacterBase C)
        {
        }

        public bool CheckExist(CharacterBase C)
        {
            return false;
        }

        /// <summary>
        /// Marks eyebrow as not a single scalar modifier. GetValue therefore returns float.Epsilon,
        /// the smallest positive float, rather than a channel value.
        /// </summary>
        public bool isSingleValue()
        {
            return false;
        }

        public float GetValue()
        {
            return float.Epsilon;
        }

    }









    /// <summary>
    /// Loaded eyebrow result that is kept on the character in C.Data.EyeBrowData as a nullable
    /// value.
    /// </summary>
    public struct LoadEyeBrowResult : ILoadedData,IResIdInfo
    {
        #region field
        private string m_Name;
        private List<ResId> m_RelativeResIdList;
        public GameObject HairInst;
        public PLUGIN_CONFIG hairconfig;
        public GameObject ExtraBoneForModify;
        public Dictionary<string, Texture2D> hairTexes;



        #endregion

        #region property
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public List<ResId> RelativeResIdList
        {
            get
            {
                return m_RelativeResIdList;
            }
            set
            {
                m_RelativeResIdList = value;
            }
        }
        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Hair; }
        }
        #endregion

        /// <summary>
        /// Assigning the struct stores a copy, so later changes to this instance are not seen in
        /// C.Data until it is saved again.
        /// </summary>
        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.EyeBrowData = this;
        }

        /// <summary>
        /// When a stored value exists, it overwrites the whole struct, including the name and id
        /// list. When none exists, the instance is left as it was.
        /// </summary>
        public void LoadFromCharacterData(CharacterBase C)
        {
            LoadEyeBrowResult? data = C.Data.EyeBrowData;
            if (data.HasValue) this = data.Value;
        }

        /// <summary>
        /// Returns the list reference itself, which is null until RelativeResIdList has been set.
        /// </summary>
        public List<ResId> GetRelativeIds()
        {
            return RelativeResIdList;
        }
    }

    /// <summary>
    /// Proxy for ModifierDataEyebrow whose output type is LoadSubpartResult, the subpart result,
    /// rather than LoadEyeBrowResult.
    /// </summary>
    public class LoaderEyebrowProxy : LoaderProxyBase<ModifierDataEyebrow, LoadSubpartResult>, ILoaderProxy
    {
        #region Constructor
        public LoaderEyebrowProxy(CharacterBase InOwner, ModifierDataEyebrow inputData, Action OnLoadFinish)
        : base(InOwner, inputData, OnLoadFinish)
        {

        }

        public LoaderEyebrowProxy()
        {

        }
        #endregion
        #region Method
        /// <summary>
        /// Calls Finished(null) straight away when SubpartReses is non-null, non-empty and already
        /// holds an entry whose Resid equals Path. In that case the callback runs synchronously
        /// inside this call. Otherwise it resolves the id and hands Finished to a
        /// SubpartLoaderWorker, which reports either an error string or null.
        /// </summary>
        public void LoadEyebrowSubpartInfo(Action<string> Finished)
        {
            if ((Owner.CacheData.SubpartReses != null && Owner.CacheData.SubpartReses.Datas.Length != 0 &&
             Owner.CacheData.SubpartReses.IsExist(p => p.HasValue && p.Value.Resid.Equal(InputData.Path))))
            {
                Finished(null);
            }
            else
            {
                // List.Find returns default(ResId) when no element has LocalResName equal to Path,
                // and that default is what the worker then receives.
                ResId resRid = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata)
                   .Find(i => i.LocalResName == InputData.Path);
                LoaderWorkerInfo inputInfo = new LoaderWorkerInfo(resRid, InputData.Name);
                SubpartLoaderWorker SubpartLoader
                     = new SubpartLoaderWorker(inputInfo, Owner, Finished);
                SubpartLoader.LoadResinfo();
            }
        }
        /// <summary>
        /// Order of work: check the owner, find the style config, pick the part descriptor, ensure
        /// the subpart is cached, then read it back and call Finish with the result. Every failure
        /// after the owner check calls the parameterless Finish. The null-owner exit returns
        /// without calling Finish.
        /// </summary>
        public void LoadInfo()
        {
            LoadSubpartResult finalResult = new LoadSubpartResult();
            if (Owner == null)
            {
                Debug.LogFormat("CharacterBase is null ! ");
                return;
            }
            var roleStyle = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
            if (roleStyle == null)
            {
                Debug.LogFormat("StyleConfig is null ! :{0}", Owner.CharacterStyle);
                Finish();
                return;
            }
            // Only the first descriptor whose CategoryName equals PluginType is used. It supplies
            // PartName for the result.
            RolePartDescriptor[] desces = roleStyle.QueryPartDescriptor(part => part.CategoryName == InputData.PluginType);
            if (desces == null || desces.Length==0)
            {
                Debug.Log("cannot find desc in StyleConfig :" + InputData.PluginType);
                Finish();
                return;
            }
            finalResult.PartName = desces[0].PartName;
            // The callback may run synchronously on a cache hit or later after a download.
            // finalResult is captured by the lambda, so PartName set above is kept either way.
            LoadEyebrowSubpartInfo((err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Finish();
                    return;
                }
                //3.读资源
                var finalRes = Owner.CacheData.SubpartReses.FindData( p => p.HasValue && p.Value.Resid.Equal(InputData.Path) );
                if (!finalRes.HasValue || !finalRes.HasValue)
                {
                    Finish();
                    return;
                }
                finalResult.bsinfos = finalRes.Value.bsinfos;
                finalResult.VertexBoneInfos = finalRes.Value.VertexBoneInfos;
                finalResult.SubpartModel = finalRes.Value.SubpartModel;
                // The result records exactly one related id: the cached subpart's Resid.
                finalResult.RelativeResIdList = new List<ResId>() { finalRes.Value.Resid };
                
                Finish(finalResult);
                return;
            });
        }
        #endregion
    }




    /// <summary>
    /// Cache entry holding the bone list for a body part. GetLoaderInfo records the full type name
    /// of LoaderModifierSkeletonInfo as the worker that produces this kind of entry.
    /// </summary>
    public struct BodyPartRealtiveSkeletoninfo : IResCache
    {
        public ResId Resid
        {
            get; set;
        }
        public List<BoneInfo> SkeletonInfos;
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo
            {
                resid = Resid,
                LoaderName = typeof(LoaderModifierSkeletonInfo).FullName
            };
        }
    }

    public class LoaderModifierSkeletonInfo : ResLoaderWorkerBase<LoaderWorkerInfo, BodyPartRealtiveSkeletoninfo>
    {
        public LoaderModifierSkeletonInfo(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished)
            : base(InInfo, InOwner, Finished)
        {

        }
        public LoaderModifierSkeletonInfo()
        {

        }

        /// <summary>
        /// Wraps the download and the JSON parse in one observable. That observable emits a single
        /// string, null on success or an error message, and then completes. The subscriber either
        /// passes the error to FinishedDel or stops the load timer and calls FinishFile.
        /// </summary>
        public override void LoadResinfo()
        {
            // Shared by the download and subscribe closures. It is set only when the cached file
            // exists on disk and otherwise stays null when passed to EndRecord.
            long? filesize = null;
            UniRx.Observable.CreateSafe<string>(ob =>
           {
               //开始下载
               if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
               {
                   HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
               }
               HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (DownLoadResultData result) =>
             {
                 //下载完成
                 if (!string.IsNullOrEmpty(result.error))
                 {
                     // A download error ends the sequence here, so no parse is attempted and
                     // OutputData is left untouched.
                     ob.OnNext("下载骨骼调节信息失败：" + InputData.Resid.GetLocalOrNetGuid());
                     ob.OnCompleted();
                     return;
                 }

                 //读数据
                 if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))
                 {
                     var fileinfo = new System.IO.FileInfo(result.CachePath);
                     filesize = fileinfo.Length;

                 }
                 if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                     HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                     HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
                 }

                 // The cache key is rebuilt from the download result's Netguid and ResName with
                 // type json. The stored entry is therefore keyed by the downloaded id, not by
                 // InputData.Resid.
                 ResId ResIdKey = new ResId(result.Netguid, result.ResName, RESTYPE.json.ToString());
                 ResourceFactory.LoadBoneInfoInJson(
         ResIdKey,
          (guid, style, lod, data) =>
          {
              // A null or empty bone list counts as a failure, even when the download itself
              // succeeded.
              if (data == null || data.Count == 0)
              {
                  ob.OnNext("加载骨骼调节信息失败：" + InputData.Resid.GetLocalOrNetGuid());
                  ob.OnCompleted();
                  return;
              }
              OutputData.Resid = ResIdKey;
              // Copies the returned elements into a new list that the cache entry owns.
              OutputData.SkeletonInfos = new List<BoneInfo>(data);
              ob.OnNext(null);
              ob.OnCompleted();
          },
         HDAvartarModule.HDModuleHandle.IsLoadResChe,
         Owner.CharacterStyle,
         Owner.CharacterLodLevel);
             }); return ob as IDisposable ?? UniRx.Disposable.Empty;
           })
               .Subscribe(
               (err) =>
               {
                   // On error, FinishedDel receives the message and FinishFile is not called, so
                   // nothing is written to the cache.
                   if (!string.IsNullOrEmpty(err))
                   {
                       FinishedDel(err);
                       return;
                   }
                   
                   if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                   {
                       HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                   }
                   FinishFile();
               });
        }

        /// <summary>
        /// The cache write runs before base.FinishFile, so whatever the base completion triggers
        /// can already find the entry in BpartReletiveSkeletonInfos.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.BpartReletiveSkeletonInfos.UpdateData(OutputData);
            base.FinishFile();

        }
    }


    /// <summary>
    /// Morph request: MorphName selects the morph resource and ChannelValue is the weight returned
    /// by GetValue. isSingleValue is true for this type.
    /// </summary>
    public struct ModifierDataMorph : IModifierData
    {
        public float ChannelValue;
        public string MorphName;
        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Morph; }
        }

        public string Name
        {
            get
            {
                return MorphName;
            }
        }

        /// <summary>
        /// Same lookup as the eyebrow version but keyed by MorphName. It always returns one id,
        /// falling back to an assetbundle ResId built from MorphName.
        /// </summary>
        public List<ResId> CollectResources(string styleName, CharacterInfo info)
        {
            List<ResId> retall = new List<ResId>();
            string partid = MorphName;
            ResId? guid = info.QueryRoleId((ResId lid) =>
            {
                return lid.LocalResName == partid;
            });
            if (guid.HasValue)
            {
                retall.Add(guid.Value);
            }
            else
            {
                retall.Add(new ResId("", partid, RESTYPE.assetbundle.ToString()));
            }
            return retall;
        }

        /// <summary>
        /// Writes a ModifierData_Morph child under parentnode. Deserialize fills this struct in
        /// place through ref this.
        /// </summary>
        public void Serialize(System.Xml.XmlNode parentnode)
        {
            System.Xml.XmlDocument doc = parentnode.OwnerDocument;

            System.Xml.XmlNode node = doc.CreateElement("ModifierData_Morph");
            parentnode.AppendChild(node);
            SerializeHelper.SerializeXML(this, node);
        }

        public void Deserialize(System.Xml.XmlNode node)
        {
            SerializeHelper.DeserializeXML(ref this, node);
        }

        public bool CheckExist(CharacterBase C)
        {
            return false;
        }

        public bool isSingleValue()
        {
            return true;
        }

        public float GetValue()
        {
            return ChannelValue;
        }


    }
    /// <summary>
    /// Loaded morph data kept on the character in C.Data.MorphDatas. LoadFromCharacterData looks
    /// the entry up by Name, so Name must be set first. With no match, the instance stays as it
    /// was.
    /// </summary>
    public struct LoadedMorphData : ILoadedData
    {
        #region field
        private string m_Name;
        private List<ResId> m_RelativeResIdList;
        public MorphBSInfo BSInfo;
        public float MorphValue;
        #endregion

        #region property
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public List<ResId> RelativeResIdList
        {
            get
            {
                return m_RelativeResIdList;
            }
            set
            {
                m_RelativeResIdList = value;
            }
        }
        public MODIFIER_TYPE Type
        {
            get { return MODIFIER_TYPE.Morph; }
        }


        #endregion

        /// <summary>
        /// Stores a copy of this struct through UpdateData. Further edits to the instance need
        /// another save.
        /// </summary>
        public void SaveToCharacterData(CharacterBase C)
        {
            C.Data.MorphDatas.UpdateData(this);
        }

        public void LoadFromCharacterData(CharacterBase C)
        {
            LoadedMorphData? data = C.Data.MorphDatas.GetData(this.Name);
            if (data.HasValue) this = data.Value;
        }
    }
    /// <summary>
    /// Proxy for a ModifierDataMorph. It produces a LoadedMorphData holding the blend-shape data
    /// read from MorphReses.
    /// </summary>
    public class LoaderMorphProxy : LoaderProxyBase<ModifierDataMorph, LoadedMorphData>, ILoaderProxy
    {
        #region Constructor
        public LoaderMorphProxy(CharacterBase InOwner, ModifierDataMorph inputData, Action OnLoadFinish) :
            base(InOwner, inputData, OnLoadFinish)
        {

        }

        public LoaderMorphProxy()
        {

        }
        #endregion
        #region Method
        /// <summary>
        /// Resolves the id first, then calls Finished(null) synchronously if CacheData.MorphReses
        /// already contains it. Otherwise a MorphLoaderWorker with an empty name loads it, and the
        /// error string is forwarded unchanged.
        /// </summary>
        public void LoadMorphObj(Action<string> Finished)
        {
            List<ResId> apartList = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata);
            ResId rid = apartList.Find(i => i.LocalResName == InputData.MorphName);
            if ((Owner.CacheData != null && Owner.CacheData.MorphReses != null
                && Owner.CacheData.MorphReses.IsExist(rid)))
            {
                Finished(null);
            }
            else
            {
                LoaderWorkerInfo inputInfo = new LoaderWorkerInfo(rid, string.Empty);
                MorphLoaderWorker SubpartLoader
                     = new MorphLoaderWorker(inputInfo, Owner, (err) =>
                     {
                         Finished(err);
                     });
                SubpartLoader.LoadResinfo();
            }
        }
        public void LoadInfo()
        {
            LoadedMorphData finalResult = new LoadedMorphData();
            // MorphValue is taken from the request before loading begins, so the result carries
            // the requested weight whether the data came from the cache or a download.
            finalResult.MorphValue = InputData.ChannelValue;
            LoadMorphObj((err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.Log("LoadMorphFailed! err: " + err);
                    Finish();
                    return;
                }

                // The read-back compares the cached Resid with MorphName, whereas the existence
                // check in LoadMorphObj uses IsExist with the resolved ResId.
                var finalReses = Owner.CacheData.MorphReses.FindData(p => p.HasValue && p.Value.Resid.Equal(InputData.MorphName));
                if (!finalReses.HasValue || !finalReses.HasValue)
                {
                    Debug.Log("LoadHairDressedFailed!");
                    Finish();
                    return;
                }
                finalResult.BSInfo = finalReses.Value.BSInfo;
                // The result records exactly one related id, the cached morph entry's Resid.
                finalResult.RelativeResIdList = new List<ResId>();
                finalResult.RelativeResIdList.Add(finalReses.Value.Resid);

                Finish(finalResult);
                return;
            }

                );
        }
        #endregion
    }




    /// <summary>
    /// Cache entry holding the bone weights for a body part. It names LoaderBpartRealtiveBWinfo as
    /// the worker that produces it.
    /// </summary>
    public struct BodyPartRealtiveBWinfo : IResCache
    {
        public ResId Resid
        {
            get; set;
        }
        public List<BoneWeight> BoneWeights;
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo
            {
                resid = Resid,
                LoaderName = typeof(LoaderBpartRealtiveBWinfo).FullName
            };
        }
    }

    /// <summary>
    /// Works the same way as LoaderModifierSkeletonInfo, with three differences. It parses bone
    /// weights, keys the cache entry with type txt, and logs a warning on empty data instead of
    /// ending early.
    /// </summary>
    public class LoaderBpartRealtiveBWinfo : ResLoaderWorkerBase<LoaderWorkerInfo, BodyPartRealtiveBWinfo>
    {
        public LoaderBpartRealtiveBWinfo(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished)
            : base(InInfo, InOwner, Finished)
        {

        }
        public LoaderBpartRealtiveBWinfo()
        {

        }

        public override void LoadResinfo()
        {
            long? filesize = null;                
            UniRx.Observable.CreateSafe<string>(
            ob =>
             {
                //开始下载
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                     HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
                 }
                HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (DownLoadResultData result) =>
              {
                  //下载完成
                  if (!string.IsNullOrEmpty(result.error))
                  {
                      ob.OnNext("下载骨骼调节信息失败：" + InputData.Resid.GetLocalOrNetGuid());
                      ob.OnCompleted();
                      return;
                  }

                  //读数据
                  if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))
                  {
                      var fileinfo = new System.IO.FileInfo(result.CachePath);
                      filesize = fileinfo.Length;

                  }
                  if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                  {
                      HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                      HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
                  }
                  // The key is built from the download result with type txt and becomes
                  // OutputData.Resid on success.
                  ResId ResIdKey = new ResId(result.Netguid, result.ResName, RESTYPE.txt.ToString());
                  ResourceFactory.LoadBoneWeightInJson(
          ResIdKey,
           (guid, style, lod, data) =>
           {
               // Both branches fall through to a single OnCompleted, so the observable emits
               // exactly one value whether the parse failed or succeeded.
               if (data == null || data.Count == 0)
               {
                   Debug.LogWarningFormat(CommonUtility.CommonUtility.ToRed("加载换鞋BW信息失败： {0} "), InputData.Resid.GetLocalOrNetGuid());
                   ob.OnNext("data is null");
               }
               else
               {
                   OutputData.Resid = ResIdKey;
                   OutputData.BoneWeights = new List<BoneWeight>(data);
                   ob.OnNext(null);
               }
               ob.OnCompleted();
           },
          HDAvartarModule.HDModuleHandle.IsLoadResChe,
          Owner.CharacterStyle,
          Owner.CharacterLodLevel);
              });
                 return ob as IDisposable ?? UniRx.Disposable.Empty;
             })
            .Subscribe((err) =>
             {
                 if (!string.IsNullOrEmpty(err))
                 {
                     // The short inner error is wrapped with the printable id before being passed
                     // to FinishedDel, so callers see which resource failed.
                     var newErrMessage = string.Format("加载boneweight 信息失败 id：{0} err:{1}", InputData.Resid.GetidInfoforPrint(), err);
                     FinishedDel(newErrMessage);
                     return;
                 }
                 if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                 {
                     HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                 }
                 FinishFile();
             });
        }

        /// <summary>
        /// Updates BpartReletiveBWinfos before base.FinishFile, in the same order as the skeleton
        /// loader.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.BpartReletiveBWinfos.UpdateData(OutputData);
            base.FinishFile();
        }
    }


    /// <summary>
    /// Cache entry for a loaded material. It names MatLoaderWorker as its loader.
    /// </summary>
    public struct MatResultInfo : IResCache
    {
        public ResId Resid
        {
            get; set;
        }
        public MatInstInfo Matinfo;
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo
            {
                LoaderName = typeof(MatLoaderWorker).FullName,
                resid = Resid
            };
        }

    }

    /// <summary>
    /// Loads a Material asset for a character, either directly when ResourceFactory.CheckAsset
    /// succeeds or after a download. The result is written to MatsReses. Unlike the other workers,
    /// it reports errors straight to FinishedDel without an observable.
    /// </summary>
    public class MatLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, MatResultInfo>
    {
        public override LoadResType LoaderType
        {
            get { return LoadResType.Mat; }
        }
        public MatLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, Action<string> Finished)
            : base(InInfo, InOwner, Finished)
        {

        }
        public MatLoaderWorker()
        {

        }

        public override void LoadResinfo()
        {
            ResId idAfterCheck;
            // CheckAsset can replace the id through idAfterCheck. When it returns true, the
            // download step and its timing record are skipped entirely.
            var resultCheck = ResourceFactory.CheckAsset(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, out idAfterCheck);
            if (resultCheck == true)
            {
                // Replaces InputData.Resid with the checked id, so later error messages and the
                // cache entry use that id.
                InputData.Resid = idAfterCheck;
                LoadAsset(InputData.Resid);
            }
            else
            {
				if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
				{
					HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_skinMat_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
				}
				HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (DownLoadResultData result) =>
                {
                    if (!string.IsNullOrEmpty(result.error))
                    {
                        string ErrMessage = String.Format("下载材质resid:  {0} 失败，失败原因： {1}", InputData.Resid.GetidInfoforPrint(), result.error);
                        FinishedDel(ErrMessage);
                        return;
                    }
                    // The file size is measured only on the download path. The direct path calls
                    // LoadAsset with a null size.
                    long? filesize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && System.IO.File.Exists(result.CachePath))//firstdownloading
                    {
                        var fileinfo = new System.IO.FileInfo(result.CachePath);
                        filesize = fileinfo.Length;

                    }

                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_skinMat_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                    }
                    // The downloaded id is built from the result's Netguid and ResName as an
                    // assetbundle. It is passed to LoadAsset, while InputData.Resid keeps the
                    // requested id.
                    ResId rid = new ResId(result.Netguid, result.ResName, RESTYPE.assetbundle.ToString());
                    LoadAsset(rid, filesize);
                    return;
                });
            }
            
        }
        /// <summary>
        /// Loads the asset bundle for loadid and keeps the first Material found among the returned
        /// objects. It fails through FinishedDel when nothing is returned or no object is a
        /// Material. On success it fills OutputData and calls FinishFile.
        /// </summary>
        void LoadAsset(ResId loadid, long? filesize = null)
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_skinMat_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
            }
            ResourceFactory.LoadAsset(loadid, (id, style, lod, objs) =>
            {
                if (objs == null || objs.Length == 0)
                {
                    string ErrMessage = string.Format("材质 {0} 加载失败！", loadid.GetidInfoforPrint());
                    FinishedDel(ErrMessage);
                    return;
                }
                if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                {
                    HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_skinMat_" + loadid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                }
                Material materialRes = null;
                // The as cast yields null for non-Material objects. The loop stops at the first
                // real Material, so for the objects [Texture2D, Material A, Material B] it keeps
                // A.
                foreach (var item in objs)
                {
                    materialRes = item as Material;
                    if (materialRes != null)
                    {
                        break;
                    }
                }

                if (materialRes == null)
                {
                    string ErrMessage = string.Format("材质 {0} 加载失败！,ab包解压出来并不是 Material类型！", loadid.GetidInfoforPrint());
                    FinishedDel(ErrMessage);
                    return;
                }
                OutputData.Resid = InputData.Resid;
                OutputData.Matinfo = new MatInstInfo();
                OutputData.Matinfo.MaterialName = materialRes.name;
                OutputData.Matinfo.MatIns = materialRes;
                // This later assignment is the one that remains, so the cache entry is keyed by
                // loadid, the id that was actually loaded.
                OutputData.Resid = loadid;
                FinishFile();
            }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
        }
        /// <summary>
        /// Writes the material entry to MatsReses before base.FinishFile.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.MatsReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
    /// <summary>
    /// Cache entry for morph data. GetLoaderInfo names MorphLoaderWorker, and BSInfo holds the
    /// blend-shape deltas.
    /// </summary>
    public struct MorphResult : IResCache
    {
        public ResId Resid
        {
            get;
            set;
        }
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo()
            {
                resid = Resid,
                LoaderName = typeof(MorphLoaderWorker).FullName
            };
        }
        public MorphBSInfo BSInfo;

        /// <summary>
        /// Fills bsinfo from the first SkinnedMeshRenderer found on the model or its children and
        /// returns whether usable deltas are present. It returns false for a null model or empty
        /// vertex deltas. When there is no SkinnedMeshRenderer, it returns true and leaves bsinfo
        /// untouched.
        /// </summary>
        public static bool LoadMorphBSInfo(GameObject model, ref MorphBSInfo bsinfo)
        {

            if (model == null)
            {
                Debug.LogWarning("the model of morph  is null!!!:");
                return false;
            }
            SkinnedMeshRenderer tempSmr = model.GetComponentInChildren<SkinnedMeshRenderer>();

            if (tempSmr != null)
            {
                // Deltas are read only when one of the three arrays is still null. Data already
                // present in the ref argument is kept and only checked.
                if (bsinfo.deltVerts == null || bsinfo.deltNormals == null || bsinfo.deltTangents == null)
                {
                    bsinfo.blendShapeName = model.name;
                    // The blend shape takes the model's name and starts at weight 0.
                    bsinfo.weight = 0;
                    // Each buffer has one slot per vertex of the shared mesh.
                    // GetBlendShapeFrameVertices fills all three from shape 0, frame 0.
                    Vector3[] deltaVertices = new Vector3[tempSmr.sharedMesh.vertexCount];
                    Vector3[] deltaNormals = new Vector3[tempSmr.sharedMesh.vertexCount];
                    Vector3[] deltaTangents = new Vector3[tempSmr.sharedMesh.vertexCount];

                    //取一个frame 的原mesh，使用定点的差值就可以作为最大Morph变形量了    
                    tempSmr.sharedMesh.GetBlendShapeFrameVertices(0, 0, deltaVertices, deltaNormals, deltaTangents);
                    bsinfo.deltVerts = new Vector3[tempSmr.sharedMesh.vertexCount];
                    bsinfo.deltNormals = new Vector3[tempSmr.sharedMesh.vertexCount];
                    bsinfo.deltTangents = new Vector3[tempSmr.sharedMesh.vertexCount];
                    bsinfo.deltVerts = deltaVertices;
                    bsinfo.deltNormals = deltaNormals;
                    bsinfo.deltTangents = deltaTangents;
                }

                // A mesh with zero vertices leaves deltVerts empty, and that case is reported as a
                // failure.
                if (bsinfo.deltVerts == null || bsinfo.deltVerts.Length == 0)
                {
                    Debug.Log("the morph is null!!!:");
                    return false;
                }
            }

            return true;

        }


    }
}
