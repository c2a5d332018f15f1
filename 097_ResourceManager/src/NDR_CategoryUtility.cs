/*
 * Sets up and reaches the NDR resource store. NDRResModule.Init starts the transfer and factory
 * services on cache folders under streaming assets. NDR_CategoryUtility keeps the NDRConfig,
 * exposes its IDs, loads single resources by ID and walks a category tree. InitNDRConfig must run
 * before any ID getter is used, because those getters read config with no null check; only
 * ResStatus falls back to PUBLISHED. Loading runs download, then LoadRes, then one OnNext and
 * completion. GetChildCategory recursively fills a flat NDRCategoryData list linked by parent
 * indices.
 */
using UniRx;
using UnityEngine;
using GarreLor;
using System.IO;
using System;
using System.Collections.Generic;
using ResTransfer;
using CommonUtility;

namespace ResourceManager
{
    public static class NDRResModule
    {
        /// <summary>
        /// Both services cache under Application.streamingAssetsPath; VerifyCacheSaveFolder creates
        /// those folders.
        /// </summary>
        public static void Init()
        {
            ResTransferCompontent.Instance.Init(NDR_CategoryUtility.ResTransferCachePath);

            ResFactory.Instance.Init(NDR_CategoryUtility.ResFactoryCachePath, false, "ResManagerCache");
        }
    }

    public static class NDR_CategoryUtility
    {
        //MIPU上
        public static readonly string MaterialName = "Material";

        //MIPU上
        public static readonly string TextureName = "Texture";

        //个人库
        public static readonly string CustomMaterialName = "CustomMaterial";

        //个人库
        public static readonly string CustomTextureName = "CustomTexture";

        /// <summary>
        /// Set by InitNDRConfig. The getters below read it, and so do the CommitAssetsCategory
        /// field initializers when they run.
        /// </summary>
        public static NDRConfig config;
        public static Texture2D ErrorTex;

        #region 常用数据访问
        public static string ModelRootID { get { return config.ModelRootID; } }
        public static string EditorId { get { return config.EdiorID; } }
        public static string PartsID { get { return config.PartsID; } }
        public static string ProductsId { get { return config.ProductsID; } }
        public static string MaterialCateID { get { return config.MaterialCateID; } }
        public static string TextureCateID { get { return config.TextureCateID; } }
        public static string CustomTextureID { get { return config.CustomTextureID; } }
        public static string DecoratorID { get { return config.DecoratorID; } }

        /// <summary>
        /// Enum.ToObject does not check the range, so a number matching no member yields an unnamed
        /// ResLifeCycleStatus value.
        /// </summary>
        public static ResLifeCycleStatus ResStatus
        {
            get
            {
                if (config != null)
                    return (ResLifeCycleStatus)Enum.ToObject(typeof(ResLifeCycleStatus), config.ResStatus);

                return ResLifeCycleStatus.PUBLISHED;
            }
        }

        public static string ResTransferCachePath { get { return Application.streamingAssetsPath + "/ResTransferCompontentCache"; } }
        public static string ResFactoryCachePath { get { return Application.streamingAssetsPath + "/ResFactoryCache"; } }

        //保存读出的网络的图片资源
        public static string DownloadSavePath { get { return Application.streamingAssetsPath + "/download/"; } }

        /// <summary>
        /// Example: "Texture" becomes "CustomTexture", while "CustomTexture" stays unchanged. The
        /// prefix check is case-sensitive.
        /// </summary>
        public static string ChangeToCustom(this string categoryName)
        {
            return categoryName.StartsWith("Custom") ? categoryName : $"Custom{categoryName}";
        }
        #endregion

        public static void InitNDRConfig(NDRConfig in_Config)
        {
            config = in_Config;
        }

        /// <summary>
        /// Emits at most one loaded object and then completes. Download or load errors end the
        /// stream without a value instead of calling OnError, so an empty stream means failure.
        /// </summary>
        public static IObservable<object> GetOneResByResId(string resid, CommonUtility.LoaderResType loadType)
        {
            return Observable.CreateSafe<object>(observer =>
            {
                OnNextOneResById(resid, loadType, observer);
                return observer as IDisposable ?? Disposable.Empty;
            });
        }

        /// <summary>
        /// 下载监听类  给第一步用的
        /// </summary>
        /// <param name="resid"></param>
        /// <param name="observer"></param>
        private static void OnNextOneResById(string resid, CommonUtility.LoaderResType loadType, IObserver<object> observer)
        {
            ResFactory.Instance.GetAssetFile(
                resid
                , result => DownloadAssetFinish(loadType, resid, result, observer)
                , null
            );
        }

        /// <summary>
        /// 下载完成回调 完成第二步最后返回接口
        /// </summary>
        /// <param name="loadType">Res type.</param>
        /// <param name="resid">Resid.</param>
        /// <param name="result">Result.</param>
        /// <param name="observer">Observer.</param>
        private static void DownloadAssetFinish(CommonUtility.LoaderResType loadType, string resid, DownloadData result, IObserver<object> observer)
        {
            // The downloaded file's path is only logged; LoadRes then loads by resource ID.
            if (CommonUtility.CommonUtility.IsNullOrEmpty(result.Error))
            {
                Debug.Log("资源assetbundle："+ result.LocalPath);
                //这里都是 贴图材质 
                ResFactory.Instance.LoadRes(
                    (GarreLor.LoaderResType)loadType
                    , resid
                    , finish => LoadResFinish(finish, observer)
                );
            }
            else
            {
                Debug.Log("资源加载失败！");
                observer.OnCompleted();
            }
        }

        /// <summary>
        /// 材质和贴图的加载
        /// </summary>
        /// <param name="finish"></param>
        /// <param name="observer"></param>
        private static void LoadResFinish(ResLoaderData finish, IObserver<object> observer)
        {
            if (!string.IsNullOrEmpty(finish.errorMsg))
            {
                observer.OnCompleted();
            }
            else if (finish.Get() != null)
            {
                var source = finish.Get();
                observer.OnNext(source);
                observer.OnCompleted();
            }
        }

        #region 缓存文件夹初始化
        /// <summary>
        /// Creates each of the three cache folders that is absent; existing folders are left
        /// untouched.
        /// </summary>
        public static void VerifyCacheSaveFolder()
        {
            if (!Directory.Exists(DownloadSavePath))
            {
                Directory.CreateDirectory(DownloadSavePath);
            }
            if (!Directory.Exists(ResTransferCachePath))
            {
                Directory.CreateDirectory(ResTransferCachePath);
            }
            if (!Directory.Exists(ResFactoryCachePath))
            {
                Directory.CreateDirectory(ResFactoryCachePath);
            }
        }
        #endregion

        #region 遍历某个目录
        /// <summary>
        /// Each subscription requests up to 500 children, starting at offset 0, of
        /// strParentCategoryID. It emits the number of direct children returned and completes once
        /// the whole subtree is done. parentIndex must already index an entry in listCategory,
        /// because new children are linked through AddChild on that entry.
        /// </summary>
        public static IObservable<int> GetChildCategory(string strCategoryCode, string strParentCategoryID, int parentIndex
            , List<NDRCategoryData> listCategory)
        {
            return Observable.Create<int>(childObserver =>
            {
                ResTransferCompontent.Instance.GetResCategory(strCategoryCode, strParentCategoryID, 0, 500,
                    "",
                    categoryResult =>
                        OnGetOneChildCategoryFinish(categoryResult, parentIndex, strCategoryCode, listCategory, childObserver));
                return childObserver as IDisposable ?? Disposable.Empty;
            });
        }


        /// <summary>
        /// 获取一个节点的子节点的ID  递归查询
        /// </summary>
        private static void OnGetOneChildCategoryFinish(CategoryInfoData categoryResult, int parentIndex, string strCategoryCode
            , List<NDRCategoryData> listCategory, IObserver<int> observer)
        {
            // Failure is logged and completes this level, so the tree walk still finishes.
            if (!categoryResult.IsSuccess)
            {
                Debug.Log("获取目录失败:" + categoryResult.ErrorMsg);
                observer.OnCompleted();
                return;
            }

            var list = new List<IObservable<int>>();
            if (categoryResult.listCategory.Count != 0)
            {
                // The count is emitted only on this level's observer; WhenAll below discards
                // counts from deeper levels.
                observer.OnNext(categoryResult.listCategory.Count);
                foreach (var child in categoryResult.listCategory)
                {
                    // The new entry's index is the list length before the Add, so each index
                    // equals the entry's position. Entries that Contains reports as present are
                    // skipped and not descended into.
                    var childData = new NDRCategoryData(listCategory.Count, parentIndex, child.title, child.nd_code);
                    if (!listCategory.Contains(childData))
                    {
                        listCategory.Add(childData);
                        listCategory[parentIndex].AddChild(childData.index);
                        list.Add(
                            GetChildCategory(strCategoryCode, child.nd_code, listCategory.Count - 1
                               , listCategory)
                            );
                    }
                }
            }

            // This level completes only after every child subtree completes. A level with no new
            // children completes right away.
            Observable.WhenAll(list).Subscribe(
                b => { },
                () => observer.OnCompleted()
             );
        }
        #endregion
    }
}
