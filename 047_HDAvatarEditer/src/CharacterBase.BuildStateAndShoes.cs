/*
 * Replaces a character's shoe part at runtime. ChangeShoeSubpart resolves a resource id to a shoe
 * subpart through the resource manager and style config, records the new part in
 * CharacterSerializedata and packages it as a CharacterInfo. ChangeEditorShoe then loads the
 * resources, swaps the part data, recombines meshes, retargets bones and switches shaders, and
 * reports through Finished. DeserializeRolePartsToCharacterInfo reads parts from XML and gives
 * each one a loader entry, and GetPartsByPartName queries the built models by part name. Data,
 * CharacterSerializedata and AvatarRole are shared state that these steps read and rewrite.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;
using System.Xml.Serialization;
using System.Linq;
using CommonUtility;
namespace HDAvatarEditer
{
    public partial class CharacterBase : MonoBehaviour
    {
        public CharactorResInfo Data = new CharactorResInfo();

        public CharacterResCacheInfo CacheData = new CharacterResCacheInfo();




        public ROLELEVEL RoleLevel = ROLELEVEL.High;
        public CharacterInfo CharacterSerializedata = new CharacterInfo();
        public Dictionary<string, List<BlendShapeData>> ExtraBSInfos = new Dictionary<string, List<BlendShapeData>>();
        private bool IsContainLipSyc = false;
        public UpdateBuilRoleProcess Del_ProccessUpdate = null;
        public Progress roleProgress = new Progress();
        protected int lastProgIndex = 0;
        protected int newProgIndex = -1;
        protected int curProgIndex = -1;
        protected float progressSpeed = 0.6f;
        protected float[] progressArrays = new float[] { 0.2f, 0.3f, 0.8f, 1f };
        private Dictionary<string, Material[]> roleMats = new Dictionary<string, Material[]>();
        protected Animator animator = null;
        protected OnCreateCharacterFinished del_CreateRoleFinished = null;
        private List<IApply> ApplyList = new List<IApply>();
        protected OnCreateCharacterFinished dele_CreateCharacter = null;
        public List<MatInstInfo> ShareMaterials = new List<MatInstInfo>();
        private RealtimeModifierManager _RealtimeModifier = null;
        public static string HairPluginShaderName = "Standard (Specular setup)";
        #region 换鞋

        /// <summary>
        /// Runs the swap as a chain: the resource load calls back, LoadRoleTask rebuilds the part
        /// data and runs CombineResinfos, then CombineTask combines meshes and retargets bones
        /// before Finished(null). Both subjects are subscribed before LoadRoleResInfo is called,
        /// because a Subject does not replay values, so a callback that arrived earlier would be
        /// lost.
        /// </summary>
        private void ChangeEditorShoe(CharacterInfo info, Action<string> Finished, string PartName = "Shoe", int layer = 0)
        {
            Subject<string> LoadRoleTask = new Subject<string>();
            Subject<string> CombineTask = new Subject<string>();
            LoadRoleTask.Subscribe((result) =>
            {
                // Drops every existing part with the replaced part name, then any part whose type
                // matches an incoming part, so each type appears once after AddRange. For example,
                // an old Shoe plus an incoming Shoe leaves only the incoming one.
                CharacterSerializedata.RoleParts.RemoveAll(part => part.type == PartName);
                info.RoleParts.ForEach(p =>
                {
                    CharacterSerializedata.RoleParts.RemoveAll(_p => _p.type == p.type);

                });
                CharacterSerializedata.RoleParts.AddRange(info.RoleParts);
                var datas = Data.BodyPartDatas.Datas.ToList();
                // This match is case-insensitive, so data named "shoe" is removed too. Datas is
                // then rebuilt as a new array.
                datas.RemoveAll(b => b.Value.part.PartName.Equals(PartName, StringComparison.CurrentCultureIgnoreCase));
                Data.BodyPartDatas.Datas = datas.ToArray();

                ////更新鞋带的数据
                info.Modifierdatalist.ForEach(m => UpdateModifierData(m));

                // Mesh combining waits until CombineResinfos signals completion through this
                // callback.
                CombineResinfos(() =>
                {
                    CombineTask.OnNext(null);
                    CombineTask.OnCompleted();
                });


            });


            CombineTask.Subscribe((result) =>
                {

                    CombinePartsMesh();
                    // Bones are retargeted only after the meshes are combined. Shaders are
                    // switched to local and Finished is called only once retargeting calls back.
                    RetargetBones(() =>
                    {
                        ChangeRoleShaderToLocal();
                        CombineTask.OnCompleted();
                        Finished(null);
                    });
                });

            //------加载资源
            LoadRoleResInfo(info.ResInfoList, () =>
                           {
                               LoadRoleTask.OnNext(null);
                               LoadRoleTask.OnCompleted();
                           })
                            ;
        }




        /// <summary>
        /// Fills info from the XML file. For each part with a non-empty path, it adds the part to
        /// CharacterSerializedata unless a part with the same path (exact comparison) already
        /// exists. It also makes sure info.ResInfoList holds a BodyPartLoaderWorker entry for that
        /// path. Parts with an empty path are skipped entirely.
        /// </summary>
        private void DeserializeRolePartsToCharacterInfo(string xmlfilePath, ref CharacterInfo info)
        {

            CharacterInfo.DeserializeCharacterInfo(xmlfilePath, ref info);

            foreach (var rp in info.RoleParts)
            {
                if (string.IsNullOrEmpty(rp.RolepartPath))
                {


                    continue;
                }
                if (!CharacterSerializedata.RoleParts.Exists(part => part.RolepartPath.Equals(rp.RolepartPath))) CharacterSerializedata.RoleParts.Add(rp);

                ResId id = new ResId();
                id.ResType = RESTYPE.assetbundle.ToString();
                if (info.ResInfoList != null)
                {
                    // The lookup is case-insensitive, so "Shoe_A" and "shoe_a" count as one
                    // resource and no second loader is added.
                    int n = info.ResInfoList.FindIndex(rinfo => rinfo.resid.LocalResName.Equals(rp.RolepartPath, StringComparison.CurrentCultureIgnoreCase));
                    if (n == -1)
                    {
                        id.LocalResName = rp.RolepartPath;
                        ResToLoaderInfo rloader = new ResToLoaderInfo();
                        rloader.resid = id;
                        rloader.LoaderName = typeof(BodyPartLoaderWorker).FullName;
                        info.ResInfoList.Add(rloader);
                    }

                }
                else
                {
                    id.LocalResName = rp.RolepartPath;
                    // A null list is created here, so later parts in the loop go through the
                    // lookup branch instead.
                    info.ResInfoList = new List<ResToLoaderInfo>();
                    ResToLoaderInfo rloader = new ResToLoaderInfo();
                    rloader.resid = id;
                    rloader.LoaderName = typeof(BodyPartLoaderWorker).FullName;
                    info.ResInfoList.Add(rloader);

                }

            }
        }

        /// <summary>
        /// If the id is unknown to the database or has no category, a warning is logged, passed to
        /// Finished, and nothing changes. Otherwise the category selects the matching Shoe subpart
        /// (case-insensitive), the part replaces existing ones through ApplyInputResult, and a
        /// one-part CharacterInfo goes to ChangeEditorShoe.
        /// </summary>
        public void ChangeShoeSubpart(ResId subpartid, Action<string> Finished, int layer = 0)
        {

            string SubpartCate;
            var mgr = HDAvartarModule.HDModuleHandle.ResMgr;
            List<ResId> reids = new List<ResId>();
            reids.Add(subpartid);
            var resDic = mgr.GetResInfoByGuid(reids, CharacterStyle);//从接口获得资源数据。2016.12.14
            if (resDic == null || resDic.Count == 0 || !resDic.ContainsKey(subpartid))
            {
                var warningInfo = "在数据库没有找对应的guid，是否是角色资源？？或者是否更新数据库信息。" + subpartid.Netguid;
                Debug.LogWarning(warningInfo);
                Finished(warningInfo);
                return;
            }
            SubpartCate = resDic[subpartid].Category;
            if (string.IsNullOrEmpty(SubpartCate))
            {
                var warningInfo = "获取的数据库信息中没有对应的分类信息！！！！：" + subpartid.GetidInfoforPrint();
                Debug.LogWarning(warningInfo);
                Finished(warningInfo);
                return;
            }
            string PartName = "Shoe";


            var config = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(CharacterStyle);
            var hairDescriptor = config.QueryPartDescriptor("Shoe");
            var subparts = config.QuerySubPartInfos("Shoe");
            var hairpart = subparts.Find(subpart => subpart.SubPartCategory.Equals(SubpartCate, StringComparison.CurrentCultureIgnoreCase));

            RolePartInfo rolePart = new RolePartInfo(PartName, subpartid.LocalResName, layer, GetRolePhysique(), "", "", null, hairpart.SubPartName);

            var OriginRoleparts = CharacterSerializedata.RoleParts.ToArray();
            // Merges the new part before loading starts, so CharacterSerializedata already
            // reflects the change while resources are still loading.
            var ResultrolePartInfoList = ApplyInputResult(OriginRoleparts, new RolePartInfo[] { rolePart });
            CharacterSerializedata.RoleParts = ResultrolePartInfoList.ToList();
            CharacterInfo result = new CharacterInfo();
            result.RoleParts = new List<RolePartInfo>();
            result.RoleParts.Add(rolePart);
            var resToLoaderInfo = default(ResToLoaderInfo);
            resToLoaderInfo.resid = subpartid;
            resToLoaderInfo.LoaderName = typeof(BodyPartLoaderWorker).FullName;
            result.ResInfoList.Add(resToLoaderInfo);

            // A skeleton modifier is attached only when the Shoe descriptor names one.
            // AddIfNotExsit keeps it from being added twice.
            if (!string.IsNullOrEmpty(hairDescriptor.Value.InfoToModifierSkeleton))
            {
                var modifier = new ModifierDataShoesSkeleton()
                {
                    ShoeSkeletonGuid = hairDescriptor.Value.InfoToModifierSkeleton
                };
                CommonUtility.CommonUtility.AddIfNotExsit(result.Modifierdatalist, modifier);
            }
            ChangeEditorShoe(result, Finished, PartName, layer);
        }



        #endregion

        /// <summary>
        /// Returns null with a warning when no models are built yet. Otherwise it returns all
        /// models whose PartName equals the argument; unlike the shoe code, this comparison is
        /// case-sensitive, and an empty list means no match.
        /// </summary>
        public List<RolePartObj> GetPartsByPartName(string PartName)
        {
            if (AvatarRole == null || AvatarRole.ModelsInBody == null || AvatarRole.ModelsInBody.Count == 0)
            {
                Debug.LogWarning("当前character 没有部件信息！！！");
                return null;
            }
            return AvatarRole.ModelsInBody.FindAll(part => part.PartName == PartName);
        }
    }
}
