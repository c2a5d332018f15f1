/*
 * Fetches the resource list of one category and emits it as a filled NDRCategoryData. On
 * subscribe, the work is scheduled on the current-thread scheduler. A non-empty id creates a new
 * category object and requests its list through ResTransferCompontent. GetResult then turns the
 * answer into records in the category's cache, emits the category once and completes. The Category
 * field holds the object created for the current request, and it is this field that GetResult
 * emits.
 */
using System;
using System.Collections.Generic;
using GarreLor;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UniRx.Operators;
using CommonUtility;
using ResTransfer;

/// <summary>
/// 加载某分类下所有资源
/// </summary>
namespace ResourceManager
{
    public class LoadCategoryData : OperatorObservableBase<NDRCategoryData>
    {
        private readonly string CategoryID;
        NDRCategoryData Category;
        public LoadCategoryData(string resId, Type type)
                : base(true)
        {
            this.CategoryID = resId;
        }
   
        protected override IDisposable SubscribeCore(IObserver<NDRCategoryData> observer, IDisposable cancel)
        {
            observer = new LoadCategoryObserver(observer, cancel);
            // A null or empty id skips the request entirely, leaving the subscriber with no
            // notifications.
            UniRx.Scheduler.CurrentThread.Schedule(() => { if (!CommonUtility.CommonUtility.IsNullOrEmpty(CategoryID)) LoadResCategory(CategoryID, observer); });

            return Disposable.Empty;
        }
        void LoadResCategory(string categoryId, IObserver<NDRCategoryData> observer)
        {
            Category = new NDRCategoryData(categoryId);
            LoadResCategory(Category, observer);
        }

        void LoadResCategory(NDRCategoryData category, IObserver<NDRCategoryData> observer)
        {
            ResTransferCompontent.Instance.GetResListByCategory(category.nd_Code, "", 0, 500, (result)=>GetResult(category, result, observer));
        }
       
        void GetResult(NDRCategoryData category, ResListInfoData result, IObserver<NDRCategoryData> observer)
        {
            // A failed request is logged and reported as an error carrying the returned message,
            // and completion is sent as well.
            if (!result.IsSuccess)
            {
                Debug.Log("获取资源列表错误信息：" + result.ErrorMsg);
                observer.OnError(new Exception(result.ErrorMsg));
                observer.OnCompleted();
                return;
            }

            List<DownloadInfoData> downloadlist = new List<DownloadInfoData>();
            // The count is set before the empty check, so an empty category still records zero
            // while the subscriber gets null instead of a category object.
            category.resCount = result.listRes.Count;
            if (result.listRes.Count == 0) {
                Debug.LogFormat("QUANONEX: ===={0}:该分类下无资源", CategoryID);
                observer.OnNext(null);
                observer.OnCompleted();
                return;
            }
            // Each listed resource becomes a ResRecord of title and id appended to the cache; e.g.
            // three entries give resCount 3, three new records and one emission of the category.
            foreach (ResourceInfoData resInfo in result.listRes)
            {
                ResRecord record = new ResRecord(resInfo.title, resInfo.ResourceID);
                category.listResCache.Add(record);
            }
            observer.OnNext(Category);
            observer.OnCompleted();
        }

        private class LoadCategoryObserver : OperatorObserverBase<NDRCategoryData, NDRCategoryData>
        {
            public LoadCategoryObserver(IObserver<NDRCategoryData> observer, IDisposable cancel)
                : base(observer, cancel)
            {

            }

            public override void OnNext(NDRCategoryData value)
            {
                observer.OnNext(value);
            }

            public override void OnError(Exception error)
            {

                try
                {
                    observer.OnError(error);
                }
                finally
                {
                    Dispose();
                }

            }

            public override void OnCompleted()
            {
                try
                {
                    observer.OnCompleted();
                }
                finally
                {
                    Dispose();
                }
            }
        }
    }
}
