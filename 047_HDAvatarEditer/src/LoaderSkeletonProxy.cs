/*
 * Loads a character's skeleton and hands it to the proxy base through Finish. LoadInfo waits on
 * the LoadSkeletonInfo observable. That observable either sees a matching skeleton already in
 * Owner.CacheData.SkeletonRes or runs a SkeletonLoaderWorker for the ResId matching
 * InputData.SkeletonPath. LoadInfo then reads the skeleton back from that cache and builds a
 * LoadSkeletonResult. LoadSkeletonModifyInfo and LoadRelativeSkeletonInfo follow the same
 * observable pattern for each role part's modifier-skeleton JSON, skipping files already present
 * in BpartReletiveSkeletonInfos.
 */
namespace HDAvatarEditer
{
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using System;
    public class LoaderSkeletonProxy : LoaderProxyBase<ModifierDataSkeleton, LoadSkeletonResult>, ILoaderProxy
    {
        public LoaderSkeletonProxy(CharacterBase InOwner, ModifierDataSkeleton inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {

        }

        public LoaderSkeletonProxy() : base()
        {

        }
        /// <summary>
        /// Bridges the observable load to a plain callback: once every observable given to WhenAll
        /// has emitted, Finished is called with null, so the strings they emitted are not passed
        /// on.
        /// </summary>
        void LoadSkeletonInfo(Action<string> Finished)
        {
            Observable.WhenAll(LoadSkeletonInfo()).Subscribe(s =>
            {
                Finished(null);
                return;
            });
        }
        public void LoadInfo()
        {
            // The skeleton is read back from Owner.CacheData rather than taken from the load
            // itself, so this only succeeds if SkeletonRes is set by the time the load completes.
            LoadSkeletonInfo((err) =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.Log("loadskeleton is failed: " + err);
                    // Finish with no argument ends the proxy without a result, both here and when
                    // the cache holds no skeleton.
                    Finish();
                }
                else
                {
                    var res = Owner.CacheData.SkeletonRes;
                    if (!Owner.CacheData.SkeletonRes.HasValue || !Owner.CacheData.SkeletonRes.HasValue)
                    {
                        Debug.Log("cannot find skeletonRes In Cached! resname : " + InputData.SkeletonPath);
                        Finish();
                    }
                    else
                    {
                        // The result lists exactly one ResId, that of the cached skeleton, next to
                        // the skeleton instance.
                        var Result = new LoadSkeletonResult();
                        Result.Skeleton = res.Value.SkeletonInst;
                        List<ResId> relativeRes = new List<ResId>();
                        relativeRes.Add(res.Value.Resid);
                        Result.RelativeResIdList = relativeRes;
                        Finish(Result);
                    }
                }

            });



        }
        /// <summary>
        /// Emits one null and completes once the skeleton named by InputData.SkeletonPath is in
        /// place.
        /// </summary>
        System.IObservable<string> LoadSkeletonInfo()
        {
            return Observable.CreateSafe<string>(ob =>
            {

                // A load starts when nothing is cached or the cached skeleton's ResId differs from
                // SkeletonPath; otherwise the stream completes at once.
                if ((!Owner.CacheData.SkeletonRes.HasValue || !Owner.CacheData.SkeletonRes.HasValue) || !Owner.CacheData.SkeletonRes.Value.Resid.Equal(InputData.SkeletonPath))
                {
                    // The ResId to load comes from the character's collected resources, matched by
                    // an ordinal comparison of LocalResName with SkeletonPath.
                    var resId = InputData.CollectResources(Owner.CharacterStyle, Owner.CharacterSerializedata).Find((i) => { return i.LocalResName.Equals(InputData.SkeletonPath, StringComparison.Ordinal); });
                    LoaderWorkerInfo info = new LoaderWorkerInfo(resId, InputData.Name);
                    // The worker's error is dropped: completion is signalled with null either way.
                    SkeletonLoaderWorker worker = new SkeletonLoaderWorker(info, Owner, (err) =>
                    {
                        ob.OnNext(null);
                        ob.OnCompleted();
                    });
                    worker.LoadResinfo();
                }
                else
                {
                    ob.OnNext(null);
                    ob.OnCompleted();
                }
                // Returns the observer itself when it implements IDisposable, otherwise
                // Disposable.Empty.
                return ob as System.IDisposable ?? Disposable.Empty;
            });
        }


        /// <summary>
        /// For each of the character's role parts, loads the skeleton-modifier info file named by
        /// that part's descriptor, then emits null once all of them have finished.
        /// </summary>
        System.IObservable<string> LoadSkeletonModifyInfo()
        {
            return Observable.CreateSafe<string>(ob =>
            {

                List<System.IObservable<string>> r = new List<System.IObservable<string>>();
                for (int i = 0; i < Owner.CharacterSerializedata.RoleParts.Count; i++)
                {

                    // The style config depends only on CharacterStyle, so it is the same on every
                    // iteration.
                    var styleConfig = HDAvartarModule.HDModuleHandle.ResMgr.GetRoleStyleConfig(Owner.CharacterStyle);
                    var rolePartDesc = styleConfig.QueryPartDescriptor(Owner.CharacterSerializedata.RoleParts[i].type);
                    // Parts without a descriptor, or whose InfoToModifierSkeleton path is empty,
                    // add nothing to the wait list.
                    if ((!rolePartDesc.HasValue || !rolePartDesc.HasValue) || CommonUtility.CommonUtility.IsNullOrEmpty(rolePartDesc.Value.InfoToModifierSkeleton)) continue;
                    r.Add(LoadRelativeSkeletonInfo(rolePartDesc.Value));
                }
                Observable.WhenAll(r).Subscribe(x =>
                {

                    ob.OnNext(null);
                    ob.OnCompleted();
                });
                return ob as System.IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// For one part, emits the worker's error string (or null) after loading its
        /// modifier-skeleton JSON. When an entry with that ResId already exists in
        /// BpartReletiveSkeletonInfos, it emits null without loading.
        /// </summary>
        System.IObservable<string> LoadRelativeSkeletonInfo(RolePartDescriptor desc)
        {
            return Observable.CreateSafe<string>(ob =>
            {
                var SkeleInfoPath = desc.InfoToModifierSkeleton;
                // The empty branch is the cached case: control falls through to the shared
                // OnNext(null) below.
                if ((Owner.CacheData.BpartReletiveSkeletonInfos != null && Owner.CacheData.BpartReletiveSkeletonInfos.Datas.Length > 0) && Owner.CacheData.BpartReletiveSkeletonInfos.IsExist(p =>
                {
                    return p.HasValue && p.Value.Resid.Equal(SkeleInfoPath);
                }))
                {

                }
                else
                {

                    // The info file is addressed as a json ResId built from the descriptor's path.
                    var resId = new ResId("", SkeleInfoPath, RESTYPE.json.ToString());
                    LoaderWorkerInfo info = new LoaderWorkerInfo(resId, "");
                    LoaderModifierSkeletonInfo worker = new LoaderModifierSkeletonInfo(info, Owner, (err) =>
                    {
                        ob.OnNext(err);
                        ob.OnCompleted();
                    });
                    worker.LoadResinfo();
                    // Returning here means the immediate OnNext(null) below runs only in the
                    // cached case; the worker callback completes the stream later.
                    return ob as System.IDisposable ?? Disposable.Empty;
                }
                ob.OnNext(null);
                ob.OnCompleted();
                return ob as System.IDisposable ?? Disposable.Empty;

            });
        }

    }
}
