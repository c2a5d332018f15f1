using System;
using System.Collections.Generic;
using CommonUtility;

namespace ResourceManager
{
    /// <summary>
    /// One resource source of the library (local folders, a category of the resource server, or all of them): its
    /// resources by position or by search keyword, their thumbnails and loaded objects.
    /// </summary>
    public interface ILoader
    {
        void Init(int flag);
        void ClearCacheData();
        IObservable<int> OnLoadAllRes();
        int OnGetCacheResourcesCount();
        List<ResRecord> GetAllResRecord();
        List<ResRecord> GetMatchResRecordWhenSearch(string keyword);
        string GetCategoryID();
        string GetOneObjectResID(int index, out int typeFlag);
        string GetOneObjectResID(int index, string keyWord, out int typeFlag);
        string GetOneResCachePath(string resID);
        List<string> GetResIDByIndex(List<int> listIndex);
        void OnNextOneRes(int index, LoaderResType type, IObserver<ResRecord> observer);
        void OnNextOneRes(int index, string keyword, LoaderResType type, IObserver<ResRecord> observer);
        IObservable<object> OnNextOneResById(string resid);
        void OnNextResTexture(List<int> listShowIndex, IObserver<ThumbnailData> observer);
        IObservable<ThumbnailData> OnNexAllResPreview(List<int> listShowIndex);
        IObservable<ThumbnailData> OnNextResPreviewMatchKeyWord(string keyWord);
    }
}
