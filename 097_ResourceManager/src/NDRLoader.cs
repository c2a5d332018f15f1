/*
 * Loads one category's resource list into an NDRCategoryData and serves thumbnails, keyword
 * searches and full resources from it, emitting results through UniRx observers. OnLoadAllRes
 * creates a fresh Category and hands it to the overridable LoadResCategory, whose reply goes to
 * GetResult to fill listResCache; the index and search lookups read that list, so they need a
 * completed load first. Thumbnail requests emit cached textures at once and batch-download the
 * rest by resource id. The files are decoded off the main thread, built into textures back on it,
 * written into the records and then emitted. Searches store their matches in tempSearchCache,
 * whose positions are what the keyword overloads index into.
 */
using CommonUtility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// 下载NDR资源
/// </summary>
namespace ResourceManager
{
    public class NDRLoader : ILoader
    {
        #region ILoader Implementation
        /// <summary>
        /// Set through Init; ResourcesManager passes each loader's position in its list, and the
        /// value is stamped on every ThumbnailData and typeFlag output so callers can tell which
        /// loader a result came from.
        /// </summary>
        public int flag;

        public virtual int Flag
        {
            get
            {
                return flag;
            }
        }


        /// <summary>
        /// Maps a search keyword to the records it matched; each search clears it first, so after a
        /// search it holds only that keyword's list.
        /// </summary>
        public Dictionary<string, List<ResRecord>> tempSearchCache = new Dictionary<string, List<ResRecord>>();

        /// <summary>
        /// Null until OnLoadAllRes runs and again after ClearCacheData; replaced on each load, so
        /// records and thumbnails from an earlier load are dropped.
        /// </summary>
        public NDRCategoryData Category;

        public CommonLoaderSettings m_setting;
        #endregion



        public NDRLoader(CommonLoaderSettings settings)
        {
            m_setting = settings;
        }



        public void Init(int flag)
        {
            this.flag = flag;
        }


        protected void CreateAndLoadResCategory(string categoryId, IObserver<int> observer)
        {
            // A new NDRCategoryData starts with an empty listResCache, so the records GetResult
            // adds are exactly those of this load.
            Category = new NDRCategoryData(categoryId);
            LoadResCategory(Category, observer);
        }



        /// <summary>
        /// Empty in the base class; subclasses send the list request and pass the reply, with the
        /// same category and observer, to GetResult, which is what notifies the observer.
        /// </summary>
        public virtual void LoadResCategory(NDRCategoryData category, IObserver<int> observer)
        {
        }



        /// <summary>
        /// Emits exactly one value and then completes: -1 on a failed request, 0 for an empty list,
        /// otherwise the record count; for example, three items in result.listRes add three
        /// ResRecords and emit 3.
        /// </summary>
        protected void GetResult(NDRCategoryData category, ResTransfer.ResListInfoData result, IObserver<int> observer)
        {
            if (!result.IsSuccess)
            {
                Debug.Log("获取资源列表错误信息：" + result.ErrorMsg);
                observer.OnNext(-1);
                observer.OnCompleted();
            }
            else
            {
                List<ResTransfer.DownloadInfoData> downloadInfo = new List<ResTransfer.DownloadInfoData>();
                // Set before the empty check, so an empty category still reports a count of 0
                // through OnGetCacheResourcesCount.
                category.resCount = result.listRes.Count;
                if (result.listRes.Count == 0)
                {
                    Debug.LogFormat("NDR: ===={0}:该分类下无资源", GetCategoryID());
                    observer.OnNext(0);
                    observer.OnCompleted();
                    return;
                }

                // Records keep the response order, so a record's position in listResCache is the
                // index used by thumbnails, OnNextOneRes and GetOneObjectResID.
                foreach (var res in result.listRes)
                {
                    ResRecord cache = new ResRecord(res.title, res.ResourceID);
                    category.listResCache.Add(cache);
                }
                observer.OnNext(result.listRes.Count);
                observer.OnCompleted();
            }

        }


        /// <summary>
        /// 下一个资源的数据
        /// </summary>
        public virtual void OnNextOneRes(int index, LoaderResType type, IObserver<ResRecord> observer)
        {

            // index is a position in the whole category list; the object is fetched through the
            // settings, and the callback stores it on the record's data before emitting that
            // record.
            if (index < Category.listResCache.Count)
            {
                GetNDRResObj(Category.listResCache[index], type, (obj) =>
                {
                    ResRecord cache = Category.listResCache[index];
                    cache.data = obj;
                    observer.OnNext(cache);
                    observer.OnCompleted();
                });
            }
        }

        /// <summary>
        /// Here index is a position in the list the last search stored for keyword, not in the
        /// category; when no list is found the observer only completes.
        /// </summary>
        public virtual void OnNextOneRes(int index, string keyword, LoaderResType type, IObserver<ResRecord> observer)
        {
            List<ResRecord> lst_ret = tempSearchCache.FindValue(keyword);
            if (lst_ret == null)
            {
                Debug.LogFormat("Not Find{0}", keyword);
                observer.OnCompleted();
                return;
            }
            if (index < lst_ret.Count)
            {
                GetNDRResObj(lst_ret[index], type, (obj) =>
                {
                    ResRecord cache = lst_ret[index];
                    cache.data = obj;
                    observer.OnNext(cache);
                    observer.OnCompleted();
                });
            }
        }

        public IObservable<ThumbnailData> OnNexAllResPreview(List<int> listShowIndex)
        {
            // Each subscription runs OnNextResTexture for the given indices with the subscriber as
            // its observer.
            return Observable.CreateSafe<ThumbnailData>((subOb) =>
            {
                //观察者 Observer接受数据
                OnNextResTexture(listShowIndex, subOb);
                return (subOb as IDisposable) ?? Disposable.Empty;
            });
        }



        #region 图片下载
        /// <summary>
        /// Cached thumbnails are emitted synchronously by VerifyDownloadList; only the rest are
        /// downloaded, and the observer completes after that batch has been emitted, or at once
        /// when nothing needed downloading.
        /// </summary>
        public virtual void OnNextResTexture(List<int> listShowIndex, IObserver<ThumbnailData> observer)
        {
            List<int> list_needDownloadindex;
            if (Category == null)
            {
                Debug.LogWarningFormat("The ndr category{0} is null", GetCategoryID());
                observer.OnCompleted();
                return;
            }
            list_needDownloadindex = VerifyDownloadList(listShowIndex, Category, observer);

            if (list_needDownloadindex.Count != 0)
            {
                DownLoadResPreviewByID(Category, list_needDownloadindex, (bSuccess) => DownloadPreviewFinish(bSuccess, Category, list_needDownloadindex, observer));
            }
            else
            {
                observer.OnCompleted();
            }

        }

        public virtual IObservable<ThumbnailData> OnNextResPreviewMatchKeyWord(string keyWord)
        {
            return Observable.CreateSafe<ThumbnailData>((observer) =>
            {
                // Clearing first means only the newest keyword's matches are kept; the keyword
                // overloads of OnNextOneRes and GetOneObjectResID return nothing for older
                // keywords.
                tempSearchCache.Clear();
                if (Category == null)
                {
                    observer.OnCompleted();
                    return (observer as IDisposable) ?? Disposable.Empty;
                }
                //匹配目标

                //模糊搜索
                List<string> query = FuzzySearch.Search(keyWord, Category.listResCache.Select(x => x.name).ToList(), 0.1);

                //得到匹配结果
                List<ResRecord> result = Category.listResCache.Where(x => query.Contains(x.name)).ToList();
                // Positions within result, not within the category: if the search matches category
                // records 4 and 9, they become positions 0 and 1, emitted with a total of 2.
                List<int> DownloadIndex = new List<int>();
                result.ForEach((x) =>
                {
                    if (x.thumbnail != null)
                    {
                        //如果这张图片已经加载了，那么我们就直接刷新它

                        observer.OnNext(new ThumbnailData(Flag, result.IndexOf(x), result.Count, x.thumbnail));
                    }
                    //如果图像没有加载，那么我们先记录下他们的下标，批量下载那些没有加载的图片
                    //记录下没有加载的图片
                    else DownloadIndex.Add(result.IndexOf(x));
                });

                // Stored before the download starts, so DownloadPreviewFinish can find it even
                // when the callback runs synchronously.
                tempSearchCache.AddOrReplace(keyWord, result);
                //这是需要下载的图片资源都不为空
                if (!CommonUtility.CommonUtility.IsNullOrEmpty(DownloadIndex))
                {
                    // Download info is built from the matched records here because the index-based
                    // overload of DownLoadResPreviewByID would read these positions from the whole
                    // category list.
                    List<ResTransfer.DownloadInfoData> DownloadInfo = new List<ResTransfer.DownloadInfoData>();
                    DownloadIndex.ForEach(x =>
                    {
                        //将图片资源封装为下载数据
                        ResTransfer.DownloadInfoData d = new ResTransfer.DownloadInfoData(result[x].resId, NDR_CategoryUtility.DownloadSavePath);
                        DownloadInfo.Add(d);
                    });

                    //开始下载


                    DownLoadResPreviewByID(Category, DownloadInfo, (bSuccess) => DownloadPreviewFinish(bSuccess, Category, DownloadIndex, keyWord, observer));
                }
                else
                {
                    observer.OnCompleted();
                }

                return (observer as IDisposable) ?? Disposable.Empty;
            });

        }

        /// <summary>
        /// Looks the record up by resource id rather than position; returns null when nothing is
        /// loaded or no record has that id.
        /// </summary>
        public string GetOneResCachePath(string resID)
        {
            if (Category != null)
            {
                ResRecord one = Category.listResCache.Find(x => x.resId == resID);
                if (one != null)
                {
                    return one.Path;
                }
            }
            return null;
        }

        public virtual string GetOneObjectResID(int index, out int typeFlag)
        {
            // typeFlag is set before the null check, so it holds Flag even when null is returned;
            // index must be within listResCache.
            typeFlag = Flag;
            if (Category != null)
            {

                return Category.listResCache[index].resId;
            }
            return null;
        }


        /// <summary>
        /// Indexes into the stored search result for keyWord, matching the positions emitted by
        /// OnNextResPreviewMatchKeyWord; null when no list is found.
        /// </summary>
        public virtual string GetOneObjectResID(int index, string keyWord, out int typeFlag)
        {
            typeFlag = Flag;
            List<ResRecord> resList = tempSearchCache.FindValue(keyWord);
            if (resList != null)
            {
                return resList[index].resId;
            }
            return null;
        }

        /// <summary>
        /// Maps category positions to resource ids in the same order as listIndex; each index must
        /// be within listResCache.
        /// </summary>
        public virtual List<string> GetResIDByIndex(List<int> listIndex)
        {
            List<string> ret = new List<string>();
            List<ResRecord> recordList = Category.listResCache;
            foreach (var p in listIndex)
            {
                ret.Add(recordList[p].resId);
            }
            return ret;
        }














        /// <summary>
        /// 验证是否有已经下载了的图，依次返回缓存中已经记录了的图片预览
        /// 生成需要下载的图片的数据结构
        /// </summary>
        /// <param name="listShowIndex">需要显示的资源的索引</param>
        /// <param name="targetCategory">目标资源所在类</param>
        /// <param name="observer">回调</param>
        /// <returns>返回需要下载的图片的索引</returns>
        private List<int> VerifyDownloadList(List<int> listShowIndex, NDRCategoryData targetCategory, IObserver<ThumbnailData> observer)
        {
            // Example: with listShowIndex [2, 5, 7] and only record 5 holding a thumbnail, record
            // 5 is emitted right away and [2, 7] is returned for download.
            List<int> list_need_download_index = new List<int>();
            for (int i = 0; i < listShowIndex.Count; i++)
            {
                //尝试返回缓存中已经有了的资源图
                Texture2D id_Cache = targetCategory.listResCache[listShowIndex[i]].thumbnail;
                if (id_Cache == null)
                {
                    //如果缓存没有那么就记录下来
                    list_need_download_index.Add(listShowIndex[i]);
                }
                else
                {
                    // The total passed is the whole category's record count, while search results
                    // pass the match count instead.
                    observer.OnNext(new ThumbnailData(Flag, listShowIndex[i], targetCategory.listResCache.Count, id_Cache));
                }
            }
            return list_need_download_index;
        }



        /// <summary>
        /// Turns category positions into download info for those records and defers to the overload
        /// that takes the info list.
        /// </summary>
        private void DownLoadResPreviewByID(NDRCategoryData category, List<int> downloadIndex, Action<bool> completeCb = null)
        {
            List<ResTransfer.DownloadInfoData> download = new List<ResTransfer.DownloadInfoData>();
            downloadIndex.ForEach(x =>
            {
                ResRecord tempCache = category.listResCache[x];
                //封装下载数据
                ResTransfer.DownloadInfoData d = new ResTransfer.DownloadInfoData(tempCache.resId, NDR_CategoryUtility.DownloadSavePath);
                download.Add(d);
            });

            DownLoadResPreviewByID(category, download, completeCb);

        }

        /// <summary>
        /// Only the resource ids are forwarded to GetLogoFiles; its callback passes the download
        /// results to LoadLogoResIDFinish together with the category whose records will receive the
        /// textures.
        /// </summary>
        private void DownLoadResPreviewByID(NDRCategoryData category, List<ResTransfer.DownloadInfoData> download, Action<bool> completeCb = null)
        {
            //开始下载
            List<string> resIDList = download.Select(x => x.ResourceId).ToList();
            //通过资源id集合获取资源文件
            GarreLor.ResFactory.Instance.GetLogoFiles(resIDList, finish => LoadLogoResIDFinish(finish,
                category, completeCb));
        }


        /// <summary>
        /// 下载图片完成后更新图片
        /// </summary>
        /// <param name="previewResults"></param>
        /// <param name="storeTarget"></param>
        /// <param name="completeCb"></param>
        public void LoadLogoResIDFinish(List<GarreLor.DownloadData> previewResults, NDRCategoryData storeTarget, Action<bool> completeCb = null)
        {
            // Each decoded texture is written into the category through RefreshCache; completeCb
            // is called with true only when the texture stream completes, while an error is just
            // logged.
            Observable.CreateSafe<KeyValuePair<string, Texture2D>>(observer =>
            {
                GetPreviewTexture(previewResults, observer);
                return (observer as IDisposable) ?? Disposable.Empty;
            }).Subscribe(
                  ret => RefreshCache(ret, storeTarget),
                  e => Debug.Log(e), () => { if (completeCb != null) completeCb(true); });
        }

        /// <summary>
        /// Matches the pair to a record by resource id; a pair whose id matches no record changes
        /// nothing.
        /// </summary>
        private void RefreshCache(KeyValuePair<string, Texture2D> ret, NDRCategoryData storeTarget)
        {

            //如果错误那么更新为错误贴图，
            var texture = ret.Value;
            // A null texture or an 8×8 one counts as a failed load, and the record gets
            // NDR_CategoryUtility.ErrorTex instead.
            if (texture == null || (texture.height == 8
                && texture.width == 8))
            {
                ResRecord index = storeTarget.listResCache.Find(x => x.resId == ret.Key);
                if (index != null)
                {
                    index.thumbnail = NDR_CategoryUtility.ErrorTex;
                    // The record name becomes the texture name, with a fixed fallback when the
                    // record has no name.
                    index.thumbnail.name = index.name ?? "错误资源";
                }


            }
            else
            {
                ResRecord index = storeTarget.listResCache.Find(x => x.resId == ret.Key);
                if (index != null)
                {
                    index.thumbnail = ret.Value;
                    index.thumbnail.name = index.name;
                }
            }
        }

        /// <summary>
        /// 根据路径读取预览图贴图
        /// </summary>
        public void GetPreviewTexture(List<GarreLor.DownloadData> listPreviewPath, IObserver<KeyValuePair<string, Texture2D>> observer)
        {
            // Failed downloads are emitted right away with a null texture so RefreshCache assigns
            // the error texture; successful ones are read as bytes.
            List<IObservable<KeyValuePair<string, byte[]>>> lstGetTexObs = new List<IObservable<KeyValuePair<string, byte[]>>>();
            foreach (var previewPath in listPreviewPath)
            {
                if (!string.IsNullOrEmpty(previewPath.Error))
                {
                    Debug.LogFormat(CommonUtility.CommonUtility.ToYellow("下载资源缩略图失败：{0}"), previewPath.Error);
                    observer.OnNext(new KeyValuePair<string, Texture2D>(previewPath.ResourceId, null));
                    continue;
                }

                string imagePath = previewPath.LocalPath;
                // The file read runs through Observable.Start, off the calling thread by default,
                // and yields the bytes keyed by resource id, or null bytes when the path ends in
                // neither jpg nor png.
                IObservable<KeyValuePair<string, byte[]>> untiyObs = Observable.Start(() =>
                {
                    if (imagePath.EndsWith("jpg") || imagePath.EndsWith("png"))
                    {
                        var imgByte = imagePath.GetImageByte();
                        return new KeyValuePair<string, byte[]>(previewPath.ResourceId, imgByte);
                    }
                    else
                    {
                        Debug.LogFormat("该文件非图片：{0}", imagePath);

                        return new KeyValuePair<string, byte[]>(previewPath.ResourceId, null);
                    }
                });
                lstGetTexObs.Add(untiyObs);
            }
            // Results are moved back to the main thread because Unity textures must be created and
            // loaded there; the observer completes once every read has finished.
            Observable.Merge(lstGetTexObs).ObserveOnMainThread().Subscribe(b =>
            {
                if (b.Value != null)
                {
                    // LoadImage resizes the texture to the decoded image, so the 256×256 size is
                    // only a starting value.
                    Texture2D thumbnail = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                    thumbnail.LoadImage(b.Value);
                    thumbnail.Apply();
                    observer.OnNext(new KeyValuePair<string, Texture2D>(b.Key, thumbnail));
                }
                else observer.OnNext(new KeyValuePair<string, Texture2D>(b.Key, null)); ;
            }, () => { observer.OnCompleted(); });

        }


        #region ThumbnailData refresh callback

        /// <summary>
        /// 刷新获取的缩略图数据，并通知数据更新
        /// </summary>
        /// <param name="bSuccess">缩略图下载是否完成</param>
        /// <param name="downloadCat">目标分类的下载缓存</param>
        /// <param name="downloadList">下载资源列表</param>
        /// <param name="observer">缩略图缓存更新回调</param>
        private void DownloadPreviewFinish(bool bSuccess, NDRCategoryData downloadCat, List<int> downloadList, IObserver<ThumbnailData> observer)
        {
            // Runs after LoadLogoResIDFinish has written the textures into the records, so the
            // thumbnails read here are the ones just stored; the observer is completed in either
            // branch.
            if (bSuccess)
            {
                int index = downloadList[0];
                for (int i = 0; i < downloadList.Count; i++)
                {
                    observer.OnNext(new ThumbnailData(Flag, downloadList[i], downloadCat.listResCache.Count, downloadCat.listResCache[downloadList[i]].thumbnail));
                }
            }
            else
                Debug.LogWarningFormat("资源下载失败 id{0}", downloadCat.nd_Code);
            observer.OnCompleted();
        }
        private void DownloadPreviewFinish(bool bSuccess, NDRCategoryData downloadCat, List<int> downloadList, string keyWord, IObserver<ThumbnailData> observer)
        {
            if (bSuccess)
            {
                // No thumbnails are emitted if the search cache was cleared by a newer search
                // before the download finished; the observer is still completed.
                List<ResRecord> queryRet = tempSearchCache.FindValue(keyWord);
                int index = downloadList[0];
                for (int i = 0; queryRet != null && i < downloadList.Count; i++)
                {
                    // downloadIndex is a position in the search result list, so it indexes
                    // queryRet and lines up with the positions emitted earlier for cached matches.
                    int downloadIndex = downloadList[i];
                    observer.OnNext(new ThumbnailData(Flag, downloadIndex, queryRet.Count, queryRet[downloadIndex].thumbnail));
                }
            }
            else
                Debug.LogWarningFormat("资源下载失败 id{0}", downloadCat.nd_Code);
            observer.OnCompleted();

        }

        #endregion



        #endregion


        #region Load resource


        protected void GetNDRResObj(ResRecord resCache, LoaderResType type, Action<object> downloadComplete)
        {
            // Loading of the full resource object is handed to the settings object along with the
            // completion callback.
            m_setting.OnLoadNDRResObj(resCache, type, downloadComplete);
        }



        private bool LoadResAssetbundle(string abPath, IObserver<object> observer)
        {
            // DownloadAssetFinish logs an error when this returns false.
            return m_setting.HandleAssetbundleRes(abPath, observer);
        }

        private void LoadResFinish(GarreLor.ResLoaderData finish, IObserver<object> observer)
        {
            // An error message only completes the observer; otherwise the loaded object, if there
            // is one, is emitted before completion.
            if (!string.IsNullOrEmpty(finish.errorMsg))
            {
                observer.OnCompleted();
                return;
            }
            if (finish.Get() != null)
            {

                object obj = finish.Get();
                observer.OnNext(obj);
                observer.OnCompleted();
            }
        }
        #endregion



        public virtual int OnGetCacheResourcesCount()
        {
            // 0 before a load or after ClearCacheData; otherwise the count set by GetResult, which
            // stays 0 when the list request failed.
            return Category == null ? 0 : Category.resCount;
        }

        /// <summary>
        /// 根据id获取资源
        /// </summary>
        /// <param name="resid">资源对应的id</param>
        public virtual IObservable<object> OnNextOneResById(string resid)
        {
            return Observable.CreateSafe<object>(observer =>
            {
                // The type argument is fixed to AudioClip and is not used by DownloadAssetFinish.
                GarreLor.ResFactory.Instance.GetAssetFile(resid, result => DownloadAssetFinish(GarreLor.LoaderResType.AudioClip, resid, result, observer));


                return (observer as IDisposable) ?? Disposable.Empty;
            });
        }
        private void DownloadAssetFinish(GarreLor.LoaderResType resType, string resid, GarreLor.DownloadData result, IObserver<object> observer)
        {
            // With no error the observer is handed to LoadResAssetbundle, which then takes over
            // notifying it; on error the observer just completes.
            if (CommonUtility.CommonUtility.IsNullOrEmpty(result.Error))
            {
                Debug.Log("直接通过guid下载资源 assetbundle：" + result.LocalPath);

                if (!LoadResAssetbundle(result.LocalPath, observer)) Debug.LogErrorFormat("{0} this resid error!!!", resid);
                return;
            }
            Debug.Log("资源加载失败！");
            observer.OnCompleted();


        }




        #region 加载全部

        /// <summary>
        /// 开始加载资源
        /// </summary>
        public virtual IObservable<int> OnLoadAllRes()
        {
            return Observable.CreateSafe<int>(observer =>
            {
                // Each subscription builds a new Category for the settings' category id, so the
                // emitted count always refers to a fresh load.
                CreateAndLoadResCategory(GetCategoryID(), observer);
                return (observer as IDisposable) ?? Disposable.Empty;
            });
        }

        //清空缓存数据
        public void ClearCacheData()
        {
            // After this, counts read 0 and thumbnail requests and searches complete without
            // output until OnLoadAllRes runs again.
            Category = null;
            tempSearchCache.Clear();
        }
        #endregion

        public List<ResRecord> GetAllResRecord()
        {
            // Returns the live list, so changes made by callers are seen by this loader.
            if (Category.listResCache != null)
                return Category.listResCache;
            return null;
        }

        public List<ResRecord> GetMatchResRecordWhenSearch(string keyword)
        {
            // Returns the list stored by the most recent search for this keyword; earlier keywords
            // were cleared by later searches.
            return tempSearchCache.FindValue(keyword);

        }

        /// <summary>
        /// Virtual so a subclass can supply a category id other than the one in its settings.
        /// </summary>
        public virtual string GetCategoryID()
        {
            return m_setting.CategoryId;
        }
    }
}
