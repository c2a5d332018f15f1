/*
 * Loads a texture mask, meaning a texture plus a JSON area description in one asset bundle, and
 * caches both together. There is no local existence check: every request first goes through the
 * resource manager download, and the load runs inside its callback. The loaded objects are sorted
 * by type. Textures go into texinst along with the reported LOD, and text assets are parsed into
 * AreaMaskInfo. FinishFile then writes the record into the owner's TexMaskReses cache. A download
 * error, a null object array or fewer than two objects ends the worker through FinishedDel.
 */
using LitJson;
using ResourceManager;
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
namespace HDAvatarEditer
{
    public struct TexMaskLoadResult : IResCache
    {
        /// <summary>
        /// Hidden from the debugger's variable view; the Resid property exposes the same value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ResId adt;
        public ResId Resid
        {
            get { return adt; }
            set { adt = value; }
        }
        public Texture2D texinst;
        public int lodlevel;
        /// <summary>
        /// Area data parsed from the bundle's JSON text; it stays at its default if no text asset
        /// yields a value.
        /// </summary>
        public AreaMaskInfo MaskAreaInfo;
        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(TexMaskLoaderWorker).FullName };
        }
    }
    public class TexMaskLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, TexMaskLoadResult>
    {
        public override LoadResType LoaderType
        {
            get { return LoadResType.TexMask; }
        }

        public override void LoadResinfo()
        {
            if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
            {
                // Download and load are timed under separate prefixed keys. The load key uses the
                // downloaded id, which can differ from the requested one.
                HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "download_Tex_Mask_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD);
            }
            HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, (result) => {
                
                // On a download error, neither timing record is closed.
                if (!string.IsNullOrEmpty(result.error))
                {
                    string error = string.Format("download tex: {0} is failed,error:{1}", InputData.Resid.GetidInfoforPrint(), result.error);
                    FinishedDel(error);
                }
                else
                {
                    long? filesize = null;
                    if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                    {
                        FileInfo filew = new FileInfo(result.CachePath);
                        filesize = filew.Length;
                    }
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "download_Tex_Mask_" + InputData.Resid.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.DOWNLOAD, filesize);
                    }
                    // The bundle is addressed by the downloaded net guid and resource name.
                    ResId id = new ResId(result.Netguid, result.ResName, "assetbundle");
                    if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                    {
                        HDAvartarModule.HDModuleHandle.ModuleTime.StartRecord(Owner.CharacterSerializedata.RoleName, "load_Tex_Mask_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD);
                    }
                    

                    ResourceFactory.LoadAsset(id, (resid, style, lod, objs) =>{

                        // The two checks below fail on a null array or on fewer than two objects.
                        // Error messages name the requested id rather than the downloaded one.
                        if (objs == null)
                        {
                            string error = string.Format("load texmask : {0} is faied,error: texinfo is null", InputData.Resid.GetidInfoforPrint());
                            FinishedDel(error);
                            return;
                        }
                        else if (objs.Length < 2)
                        {
                            string error = string.Format("load tex : {0} is faied,error: {1}", InputData.Resid.GetidInfoforPrint(), "texmask 资源数量不对！");
                            FinishedDel(error);
                            return;
                        }
                        OutputData = new TexMaskLoadResult();
                        OutputData.Resid = id;
                        // Every object is inspected. If several textures are present the last one
                        // wins, and objects that are neither a texture nor a text asset are
                        // skipped.
                        foreach (var obj in objs)
                        {
                            Texture2D loadobj = obj as Texture2D;
                            if (loadobj == null)
                            {
                                TextAsset ta = obj as TextAsset;
                                if (ta != null && ta.text != null)
                                {
                                    // LitJson maps the JSON text onto AreaMaskInfo by member name.
                                    AreaMaskInfo? areainfo = JsonMapper.ToObject<AreaMaskInfo>(ta.text);
                                    if (areainfo.HasValue && areainfo.HasValue)
                                    {
                                        OutputData.MaskAreaInfo = areainfo.Value;
                                    }
                                   
                                }
                            }
                            else
                            {
                                OutputData.texinst = loadobj;
                                // The LOD saved here is the one the load callback reports, not the
                                // owner's current level.
                                OutputData.lodlevel = lod;
                            }
                        }
                        if (HDAvartarModule.HDModuleHandle.IsDebugRoleTime)
                        {
                            HDAvartarModule.HDModuleHandle.ModuleTime.EndRecord(Owner.CharacterSerializedata.RoleName, "load_Tex_Mask_" + id.GetLocalOrNetGuid(), DebugModuleTime.RECORD_TYPE.LOAD, filesize);
                        }
                        FinishFile();


                    }, HDAvartarModule.HDModuleHandle.IsLoadResChe, Owner.CharacterStyle, Owner.CharacterLodLevel);
                }

            });
        }
        public TexMaskLoaderWorker(LoaderWorkerInfo InData, CharacterBase InOwner, Action<string> Finished) : base(InData, InOwner, Finished)
        {
        }
        public TexMaskLoaderWorker()
        { 
        }
        protected override void FinishFile()
        {
            // The mask cache is updated before the base completion runs.
            Owner.CacheData.TexMaskReses.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
