/*
 * Downloads a skin color bundle by guid and loads it. Each Texture2D in the bundle becomes a
 * SkinTemplateInfo, tagged Head or Body by texture name, and the list is stored in the owner's
 * cache. There is no local CheckAsset step and no debug timing, and the bundle is loaded with
 * false where the other workers pass IsLoadResChe.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// Cache entry holding the skin templates found in one bundle.
    /// </summary>
    public struct SkinColorResult : IResCache
    {
        public ResId Resid { get; set; }

        public List<SkinTemplateInfo> SkinTemplatelist;

        public ResToLoaderInfo GetLoaderInfo()
        {
            return new ResToLoaderInfo() { resid = Resid, LoaderName = typeof(SkinColorLoaderWorker).FullName };
        }
    }
    /// <summary>
    /// 角色骨骼异步加载贴图TextAsset
    /// </summary>
    public class SkinColorLoaderWorker : ResLoaderWorkerBase<LoaderWorkerInfo, SkinColorResult>
    {
        public override LoadResType LoaderType
        {
            get
            {
                return LoadResType.SkinColor;
            }
        }

        public SkinColorLoaderWorker(LoaderWorkerInfo InInfo, CharacterBase InOwner, System.Action<string> Finished) : base(InInfo, InOwner, Finished)
        {
        }

        public SkinColorLoaderWorker()
        {

        }

        public override void LoadResinfo( )
        {
            HDAvartarModule.HDModuleHandle.ResMgr.LoadResByGuid(InputData.Resid, Owner.CharacterStyle, Owner.CharacterLodLevel, result =>
            {
                // Download errors end the worker with a message that includes the style, the LOD
                // and the error text.
                if (!string.IsNullOrEmpty(result.error))
                {
                    //下载失败，记录二进制资源错误内容
                    string loadErr = string.Format("加载 {0} 失败！====（ 风格：{1}，精度：{2} ）==== 错误： {3} ", InputData.Resid.GetidInfoforPrint(), Owner.CharacterStyle, Owner.CharacterLodLevel, result.error);
                    FinishedDel(loadErr);
                    return;
                }

                System.Int64? filesize = null;
                if (!string.IsNullOrEmpty(result.CachePath) && File.Exists(result.CachePath))
                {
                    FileInfo file = new FileInfo(result.CachePath);

                    filesize = file.Length;
                }

               // The bundle is addressed by the downloaded guid and name with the asset bundle
               // type.
               ResId  loadid = new ResId(result.Netguid, result.ResName, "assetbundle");

                ResourceFactory.LoadAsset(loadid, (guid, style, lod, objs) =>
                {
                    // A null asset list is not treated as a failure: the list stays empty and the
                    // worker still finishes successfully.
                    List<SkinTemplateInfo> t = new List<SkinTemplateInfo>();
                    if (objs != null)
                    {
                        foreach (var obj in objs)
                        {
                            if (obj == null)
                            {
                                continue;
                            }

                            // Assets that are not textures are skipped, so only Texture2D entries
                            // become templates.
                            Texture2D tex = obj as Texture2D;
                            if (tex == null)
                            {
                                continue;
                            }
                            SkinTemplateInfo info = new SkinTemplateInfo();
                            var texture = tex;
                            if (texture != null)
                            {
                                // Only the first letter's case is checked, and Head is tested
                                // before Body: char_head_01 gets Head, HeadBody gets Head, and
                                // arm_skin keeps the default BodypartCate.
                                if (texture.name.Contains("Head") || texture.name.Contains("head"))
                                    info.BodypartCate = "Head";
                                else if (texture.name.Contains("Body") || texture.name.Contains("body"))
                                    info.BodypartCate = "Body";
                            }
                            info.SkinTemplate = texture;
                            t.Add(info);
                        }
                    }
                    if (t != null)
                    {
                        OutputData.SkinTemplatelist = t;
                    }
                    // The output id is the loaded bundle id, set before FinishFile writes the
                    // cache.
                    OutputData.Resid = loadid;
                    FinishFile();

                }, false, Owner.CharacterStyle, Owner.CharacterLodLevel);
            });
        }

        /// <summary>
        /// Merges the result into SkinColorInfos via UpdateData, then signals success.
        /// </summary>
        protected override void FinishFile()
        {
            Owner.CacheData.SkinColorInfos.UpdateData(OutputData);
            base.FinishFile();
        }
    }
}
