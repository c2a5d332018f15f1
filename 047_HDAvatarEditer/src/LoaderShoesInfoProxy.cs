/*
 * LoadInfo keys the lift by its file name as an XmlFile ResId and builds at once when the cache
 * already holds it. Otherwise a worker loads the file, and its callback either builds or, when it
 * gets error text, logs and finishes with no result. BuildResult also finishes with no result if
 * the cache still lacks the entry, so every path ends in one Finish call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HDAvatarEditer
{
    /// <summary>
    /// Loads a shoe's lift (ModifierDataShoesInfo): its lift file read through
    /// ShoesBoneLoaderWorker into CacheData (once), then the lift's bone changes scaled by
    /// LiftValue and its blend shape kept as the role's ShoesBoneDatas entry.
    /// </summary>
    public class LoaderShoesInfoProxy : LoaderProxyBase<ModifierDataShoesInfo, ShoesBoneLoadResult>, ILoaderProxy
    {
        public LoaderShoesInfoProxy(CharacterBase InOwner, ModifierDataShoesInfo inputData, Action OnLoadFinish) : base(InOwner, inputData, OnLoadFinish)
        {
        }

        /// <summary>
        /// LoadInfo reads Owner and InputData, so it needs them set, as the three-argument
        /// constructor does.
        /// </summary>
        public LoaderShoesInfoProxy()
        {
        }

        public void LoadInfo()
        {
            var resid = new ResId("", InputData.ShoesBoneFileName, RESTYPE.XmlFile.ToString());
            if (Owner.CacheData.ShoesLiftBoneDatas.IsExist(resid))
            {
                BuildResult(resid);
                return;
            }
            var worker = new ShoesBoneLoaderWorker(new LoaderWorkerInfo(resid, ""), Owner, err =>
            {
                if (!string.IsNullOrEmpty(err))
                {
                    Debug.Log("load shoes lift bone failed: " + err);
                    Finish();
                    return;
                }
                BuildResult(resid);
            });
            worker.LoadResinfo();
        }

        void BuildResult(ResId resid)
        {
            var cached = Owner.CacheData.ShoesLiftBoneDatas.GetData(resid);
            if (!cached.HasValue)
            {
                Finish();
                return;
            }
            var lift = cached.Value.ShoesBoneInfos;
            // Only the blend uses the clamped value; the result keeps the raw LiftValue. LiftValue
            // 0.5 halves a Position of (0, 0.02, 0) to (0, 0.01, 0) and a Scale of (1.2, 1, 1) to
            // (1.1, 1, 1). A value of 1.5 applies the full change, and 0 or below applies none.
            float t = Mathf.Clamp01(InputData.LiftValue);
            var result = new ShoesBoneLoadResult();
            result.LiftValue = InputData.LiftValue;
            result.BSName = lift.BSName;
            result.BSCount = lift.BSCount;
            result.RelativeResIdList = new List<ResId>() { cached.Value.Resid };
            result.DeltaBoneInfos = new List<ChangeBoneInfo>();
            // Null bone changes give an empty list, not null.
            if (lift.DeltaBoneInfos != null)
            {
                foreach (var b in lift.DeltaBoneInfos)
                    result.DeltaBoneInfos.Add(new ChangeBoneInfo(b.boneName, b.Position * t,
                        Quaternion.Slerp(Quaternion.identity, b.Rotation, t), Vector3.Lerp(Vector3.one, b.Scale, t)));
            }
            Finish(result);
        }
    }
}
