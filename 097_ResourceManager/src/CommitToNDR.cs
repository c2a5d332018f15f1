/*
 * Uploads finished products and texture packages to the NDR resource store through
 * ResTransferCompontent.CreateResource, and deletes stored resources by ID. Each commit builds a
 * FileInfoData for a local PC platform file. It takes resource metadata from the caller's factory
 * or, if none is given, from ResInfoProducer. It also passes an owner path built from the static
 * userId. Both commit paths are wrapped as observables that finish when the upload callback fires.
 * userId should be set before committing, because the metadata and the owner path read it at call
 * time.
 */
using ResTransfer;
using System;
using UnityEngine;
using UniRx;

namespace ResourceManager
{
    public class CommitToNDR
    {
        /// <summary>
        /// Owner user read by every commit and by ResInfoProducer. When it is null, the
        /// interpolated owner path becomes "User//OWNER".
        /// </summary>
        public static string userId;
        /// <summary>
        /// Coverage range name that ResInfoProducer puts into each generated CoverageItem.
        /// </summary>
        public static string CommitCoverRange = "鞋子个人库";
        /// <summary>
        /// Nothing uploads until subscription, and each subscription starts its own upload. The
        /// stream emits one string, the result's ErrorMsg, and then completes.
        /// </summary>
        public static IObservable<string> CommitProduct(CompleteProduct product, Func<ResourceInfoData> GetTheProductInfo = null)
        {
            return Observable.Create<string>(observer =>
                CommitProduct(product, GetTheProductInfo, observer)
            );
        }

        private static IDisposable CommitProduct(CompleteProduct product
            , Func<ResourceInfoData> GetTheProductInfo
            , IObserver<string> observer)
        {
            var logoPath = product.logoPath;
            var path = product.path;

            var fileinfo = new FileInfoData(path, ResPlatform.PC, ResFileType.PLATFORM_FILE, ResLod.NONE);
            // A caller-supplied factory replaces the default metadata entirely. The default is
            // derived only from the product title.
            var resInfo = GetTheProductInfo == null ? ResInfoProducer.GiveMeTheProductInfo(product.title) : GetTheProductInfo();

            ResTransferCompontent.Instance.CreateResource(fileinfo, logoPath, resInfo,
                retRes =>
                {
                    Debug.Log("========== CommitProduct ==============");
                    if (retRes.IsSuccess)
                        Debug.Log(retRes.title + " 的ID是 " + retRes.ResourceID);
                    else
                        Debug.Log(retRes.ErrorMsg);
                    // ErrorMsg is emitted on success as well as on failure, so subscribers tell
                    // the two apart by its content rather than through OnError.
                    observer.OnNext(retRes.ErrorMsg);
                    observer.OnCompleted();
                }, true, $"User/{userId}/OWNER");
            return observer as IDisposable ?? Disposable.Empty;
        }

        /// <summary>
        /// 提交材质和贴图资源包到NDR
        /// </summary>
        /// <param name="info"></param>
        /// <param name="callback">Callback 参数依次为错误信息和资源ID</param>
        public static IObservable<float> CommitTex(TexInfo info, Action<string,string> callback, Func<ResourceInfoData> GetTheTexInfo = null)
        {
            // The float stream carries upload progress only. The outcome, an error message and a
            // resource ID, goes to callback just before the stream completes.
            return Observable.CreateSafe<float>(observer =>
                OnCommit(info,callback,observer, GetTheTexInfo)
            );
        }
        /// <summary>
        /// 这是要提交的目录信息
        /// </summary>
        /// <param name="info">Info.</param>
        private static IDisposable OnCommit(TexInfo info,Action<string,string> callback, IObserver<float> observer, Func<ResourceInfoData> GetTheTexInfo = null)
        {
            var logoPath = info.logoPath;
            var path = info.path;

            var fileinfo = new FileInfoData(path, ResPlatform.PC, ResFileType.PLATFORM_FILE, ResLod.NONE);
            // Each progress report arrives as a function; it is evaluated when the transfer calls
            // back, and its value is forwarded as one progress tick.
            fileinfo.ProgressAction = ret => observer.OnNext(ret());
            var resInfo = GetTheTexInfo != null ? GetTheTexInfo() : ResInfoProducer.GiveMeTheTextureInfo(info.title);
            ResTransferCompontent.Instance.CreateResource(fileinfo,logoPath, resInfo,
                retRes =>
                {
                    Debug.Log("========== CommitTexture ==============");
                    if (retRes.IsSuccess)
                        Debug.Log(retRes.title + " 的ID是 " + retRes.ResourceID);
                    else
                        Debug.Log(retRes.ErrorMsg);
                    callback?.Invoke(retRes.ErrorMsg, retRes.ResourceID);
                    observer.OnCompleted();
                }, true, $"User/{userId}/OWNER");
            // Disposing the subscription only writes a log line; it does not stop an upload that
            // is already running.
            return Disposable.Create(() => Debug.Log("Commit Finish!"));
        }

        #region 删除资源
        /// <summary>
        /// Deletes by resource ID. On failure the error text is logged in red first, then finish,
        /// if given, receives the success flag.
        /// </summary>
        public static void DeleteFromNDR(string resId, Action<bool> finish = null)
        {
            ResTransferCompontent.Instance.DeleteResource(resId,
                (b, e) =>
                {
                    DeleteFinish(b, e, finish);
                });
        }

        private static void DeleteFinish(bool bSuccess, string error, Action<bool> finish = null)
        {
            if (!bSuccess)
                Debug.Log(CommonUtility.CommonUtility.ToRed(error));
            if (finish == null) return;
            finish.Invoke(bSuccess);
        }
        #endregion
    }
}
