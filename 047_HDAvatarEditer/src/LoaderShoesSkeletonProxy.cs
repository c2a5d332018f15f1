/*
 * Gathers the skeleton adjustment data tied to a shoe and hands it to the base class's Finish as a
 * ShoesSkeletonResult. LoadInfo subscribes to LoadRelativeSkeletonInfo. That stream starts a
 * LoaderModifierSkeletonInfo load only when the owner's cache lacks an entry for
 * InputData.ShoeSkeletonGuid, and otherwise emits null at once. Once the stream yields, LoadInfo
 * copies every cached skeleton entry, not only the shoe's, into the result, skipping repeated
 * resource names.
 */
using System.Collections.Generic;
using CommonUtility;
using UnityEngine;
using UniRx;

namespace HDAvatarEditer
{
    public class LoaderShoesSkeletonProxy : LoaderProxyBase<ModifierDataShoesSkeleton, ShoesSkeletonResult>,ILoaderProxy    
    {
        public LoaderShoesSkeletonProxy(CharacterBase InOwner, ModifierDataShoesSkeleton inputData, System.Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }

        public LoaderShoesSkeletonProxy()
        {
        }

        /// <summary>
        /// Emits exactly one value and then completes: the loader's error text, or null when the
        /// cache already holds the guid.
        /// </summary>
        System.IObservable<string> LoadRelativeSkeletonInfo()
        {
            return Observable.CreateSafe<string>((ob) =>
            {
                var SkeleInfoPath = InputData.ShoeSkeletonGuid;
                // A load is needed when the cache is missing or empty, or has no filled entry
                // whose Resid equals the guid.
                if (Owner.CacheData.BpartReletiveSkeletonInfos == null || Owner.CacheData.BpartReletiveSkeletonInfos.Datas.Length == 0 || !Owner.CacheData.BpartReletiveSkeletonInfos.IsExist((p) =>p.HasValue && p.Value.Resid.Equal(SkeleInfoPath)))
                {
                    // The guid serves as the local resource name, with an empty net guid and the
                    // json type.
                    var id = new ResId("", SkeleInfoPath, RESTYPE.json.ToString());
                    var loaderInfo = new LoaderWorkerInfo(id, "");
                    // The completion callback forwards the loader's error string, which may be
                    // null, to the subscriber and then completes the stream.
                    var loadAssembler = new LoaderModifierSkeletonInfo(loaderInfo, Owner, (err) =>
                    {
                        UnityEngine.Debug.LogFormat(CommonUtility.CommonUtility.ToGreen(" 下载相关联的调节骨骼 : 资源名 {0} "), SkeleInfoPath);
                        ob.OnNext(err);
                        ob.OnCompleted();
                    });
                    loadAssembler.LoadResinfo();
                }
                else
                {
                    ob.OnNext(null);
                    ob.OnCompleted();
                }

                // Returns the observer itself if it is disposable, otherwise an empty disposable.
                return ob as System.IDisposable ?? Disposable.Empty;
            });
        }



        public void LoadInfo()
        {
            // The result starts with only ShoeSkeletonGuid set, so on an error it is finished with
            // both lists still null.
            ShoesSkeletonResult finalResult=new ShoesSkeletonResult();
            finalResult.ShoeSkeletonGuid = InputData.ShoeSkeletonGuid;
            LoadRelativeSkeletonInfo().Subscribe((err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    UnityEngine.Debug.Log("LoadRelativeSkeletonInfo ! err: " + err);
                    Finish(finalResult);
                    return;
                }
                {
                    finalResult.RelativeResIdList = new List<ResId>();
                    finalResult.SkeletonModifyInfos = new List<SkeletonModifyInfo>();
                    // A missing or empty cache finishes with empty lists rather than null ones.
                    if (Owner.CacheData.BpartReletiveSkeletonInfos == null || Owner.CacheData.BpartReletiveSkeletonInfos.Datas.Length == 0)
                    {
                        Finish(finalResult);
                        return;
                    }
                    // Every filled cache entry is copied. An entry whose local resource name is
                    // already present is skipped in each list, so the first entry per name wins.
                    for (int i = 0; i < Owner.CacheData.BpartReletiveSkeletonInfos.Datas.Length; i++)
                    {
                        var sdata = Owner.CacheData.BpartReletiveSkeletonInfos.Datas[i];
                        if(!sdata.HasValue)
                            continue;
                        if (sdata.HasValue)
                        {
                            if (!finalResult.RelativeResIdList.Exists((b)=>b.Equal(sdata.Value.Resid.LocalResName)))
                                finalResult.RelativeResIdList.Add(sdata.Value.Resid);

                            if (!finalResult.SkeletonModifyInfos.Exists((b)=>b.resName.Equal(sdata.Value.Resid.LocalResName)))
                                finalResult.SkeletonModifyInfos.Add(new SkeletonModifyInfo(sdata.Value.Resid, sdata.Value.SkeletonInfos));
                        }
                    }
                    Finish(finalResult);
                }
            });

        }



    }
}
