/*
 * Loads Unity asset bundles, raw byte files, images and text files from disk, and hands the
 * results to callbacks or observers. The work runs on this MonoBehaviour's coroutines or on UniRx
 * micro coroutines. The public bundle entry points read HDModuleHandle.IsOpenAsyncLoad to choose a
 * frame-spread path or a blocking path, and both paths report through the same ReLoadAssetCallBack
 * taking an object array. Bundle loaders read the assets they need, then call Unload(false), so
 * the returned objects outlive the bundle. Several loaders report a missing file or an unexpected
 * extension by passing null instead of throwing.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections;
using UniRx;
using System.Collections.Generic;   
using static HDAvatarEditer.HDAvartarModule;

namespace HDAvatarEditer
{
    /// <summary>
    /// It is a MonoBehaviour because StartCoroutine needs a live component, while
    /// LoadAssetBundleAsync and LoadJsonFileSync schedule through UniRx's MainThreadDispatcher
    /// instead.
    /// </summary>
    public class CoroutineProvider : MonoBehaviour
    {
        /// <summary>
        /// This is the micro coroutine form. It only yields null and polls isDone, because UniRx
        /// micro coroutines step once per Update and do not wait on a yielded AsyncOperation.
        /// </summary>
        IEnumerator LoadAB(string bundlePath, ReLoadAssetCallBack callback)
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(bundlePath);
            while (!request.isDone)
                yield return null;
            AssetBundle assetBundle = request.assetBundle;

            // If the bundle fails to open, request.assetBundle is null and the callback gets null;
            // the path is not checked first.
            if (assetBundle == null)
            {
                callback(null);
                yield break;
            }
            AssetBundleRequest abreq = assetBundle.LoadAllAssetsAsync();
            while (!abreq.isDone)
                yield return null;
            // Unload(false) releases the bundle but keeps the loaded assets, which the callback
            // then receives; Unity will not open the same bundle file again while it is still
            // loaded.
            assetBundle.Unload(false);
            callback(abreq.allAssets);
        }
        /// <summary>
        /// This observer variant runs the same polling steps as the callback version, then calls
        /// OnNext once followed by OnCompleted, so a subscriber sees exactly one value.
        /// </summary>
        IEnumerator LoadAB(string bundlePath, IObserver<object[]> observer)
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(bundlePath);
            while (!request.isDone)
                yield return null;
            AssetBundle assetBundle = request.assetBundle;

            AssetBundleRequest abreq = assetBundle.LoadAllAssetsAsync();
            while (!abreq.isDone)
                yield return null;
            assetBundle.Unload(false);
            observer.OnNext(abreq.allAssets);
            observer.OnCompleted();
        }
        /// <summary>
        /// This is the regular coroutine form, which yields the requests directly for
        /// StartCoroutine to wait on. The extension test is ordinal and case-sensitive, so
        /// a.AssetBundle gets null just like a missing file.
        /// </summary>
        IEnumerator CoroutineLoadABAsync(string path, ReLoadAssetCallBack callback)
        {
            if (!File.Exists(path) || !Path.GetExtension(path).Equals(".assetbundle", StringComparison.Ordinal))
            {
                callback(null);
                yield break;
            }
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
            yield return request;
            AssetBundle ab = request.assetBundle;
            if (ab != null)
            {
                var AssetBundleRequest = ab.LoadAllAssetsAsync();
                yield return AssetBundleRequest;
                var objs = AssetBundleRequest.allAssets;
                ab.Unload(false);
                callback(objs);
            }
            else
            {
                callback(null);
            }
        }

        /// <summary>
        /// 协程加载字节文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        IEnumerator CoroutineLoadByteAsync(string path, ReLoadAssetCallBack callback)
        {
            if (!File.Exists(path))
            {
                callback(null);
                yield break;
            }
            string extension = Path.GetExtension(path);
            //不是有效的文件直接返回
            if (extension!= ".bytes")
            {
                callback(null);
                yield break;
            }
            // The whole file is read into one buffer sized from file.Length, and the int cast
            // limits a single read to files under 2 GB.
            FileStream file = File.Open(path, FileMode.Open);
            BinaryReader reader = new BinaryReader(file);
            byte[] filebytes = new byte[file.Length];
            // The read is polled from the coroutine, so the callback runs on the Unity main thread.
            var byteLoad = file.BeginRead(filebytes, 0, (int)file.Length, null, "loadbyte");
            while (!byteLoad.IsCompleted)
                yield return null;
            // EndRead rethrows any I/O error from the read; the finally block closes both streams
            // either way, and on failure the callback below is never reached.
            try
            {
                file.EndRead(byteLoad);
            }
            finally
            {
                reader.Close();
                file.Close();
                reader = null;
                file = null;
            }
            // The bytes travel as the only element of the result array, so callers read objs[0] as
            // byte[].
            callback( new object[] { filebytes });
        }
        /// <summary>
        /// 协程加载图片
        /// </summary>
        ///<param name="path">图片路径</param>
        ///<param name="callback">加载完成的回调函数</param>
        /// <returns></returns>
        IEnumerator CoroutineLoadPicAsync(string path, ReLoadAssetCallBack callback)
        {
            WWW www = new WWW("file://" + path);
            yield return www;
            if (www.isDone)
            {
                callback(new object[] { www.texture });
            }
        }

        //协程异步加载assetbundle
        public void LoadAssetBundleAsync(string path, ReLoadAssetCallBack callback)
        {
            // With the flag on, the callback runs on a later frame from the micro coroutine; with
            // it off, the blocking load calls back before this method returns.
            if (HDModuleHandle.IsOpenAsyncLoad)
                MainThreadDispatcher.StartUpdateMicroCoroutine(LoadAB(path, callback));
            else
            {
                object[] objs = LoadAssetBundle(path);
                callback(objs);
            }
        }

        /// <summary>
        /// This is the blocking load used when async loading is off. It returns null for a missing
        /// path but does not check the extension.
        /// </summary>
        object[] LoadAssetBundle(string path)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            if (!File.Exists(path))
            {
                return null;
            }
            AssetBundle ab = AssetBundle.LoadFromFile(path);
            var objs = ab.LoadAllAssetsAsync().allAssets;
            ab.Unload(false);
            sw.Stop();
            return objs;
        }

        /// <summary>
        /// This always uses StartCoroutine, whatever IsOpenAsyncLoad says. A missing file or a
        /// non-.bytes extension still calls back before this returns, because StartCoroutine runs
        /// the coroutine up to its first yield at once.
        /// </summary>
        public void LoadAssetByteAsync(string path, ReLoadAssetCallBack callback)
        {
            StartCoroutine(CoroutineLoadByteAsync(path, callback));
        }
        /// <summary>
        /// 图片异步加载
        /// </summary>
        /// <param name="path"></param>
        /// <param name="callback"></param>
        public void LoadAssryPicAsync(string path, ReLoadAssetCallBack callback)
        {

            // This has no existence check, so the result depends on what WWW yields for the path.
            StartCoroutine(CoroutineLoadPicAsync(path, callback));
        }

        #region AssetName


        /// <summary>
        /// The bundle opens asynchronously, then one LoadAssetAsync per name starts in parallel,
        /// each wrapped in a Promise. The bundle is unloaded and the callback invoked only inside
        /// the Promise.all continuation, so the bundle stays open while the per-name loads are
        /// running.
        /// </summary>
        IEnumerator CoroutineLoadABWithAssetName_Async(string path, List<string> AssetNames, ReLoadAssetCallBack callback)
        {
            if (!File.Exists(path))
            {
                callback(null);
                yield break;
            }
            if (Path.GetExtension(path) != ".assetbundle")
            {
                callback(null);
                yield break;
            }
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Reset();
            sw.Start();
           AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
            yield return request;
            sw.Stop();
           
            AssetBundle ab = request.assetBundle;
            if (ab != null)
            {
                object[] objs = new object[AssetNames.Count];

                //并行加载
                var promiseList = new List<IPromise>();
                for (int i = 0; i < AssetNames.Count; i++)
                {
                    Promise<object> p = new Promise<object>((lp,data)=> {

                         // Each promise is resolved from the per-asset callback with that one
                         // loaded object.
                         StartCoroutine(LoadABWithAssetName_Async(ab, AssetNames[i], (r)=> {
                             lp.Resolve(r);
                         }));
                    });
                    p.Start();
                    promiseList.Add(p);
                }
                Promise.all(promiseList.ToArray(), (allp,alldata) => {
                    ab.Unload(false);
                    // The combined result is cast with as, so any value that is not an object
                    // array reaches the callback as null.
                    object[] allobjs = alldata as object[];
                    callback(allobjs);
                });
            }
            else
            {
                callback(null);
            }
        }
        /// <summary>
        /// This is the blocking counterpart, with the same promise aggregation, but the bundle and
        /// every asset load synchronously. It does not check that the file exists or its extension,
        /// and a failed open gives a null bundle and a null callback.
        /// </summary>
        void CoroutineLoadABWithAssetName_Sync(string path, List<string> AssetNames, ReLoadAssetCallBack callback)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Reset();
            sw.Start();

            AssetBundle ab = AssetBundle.LoadFromFile(path);

            sw.Stop();
            // ElapsedMilliseconds is a long, so F5 pads it with zero decimals; 12 ms prints as
            // 12.00000.
            Debug.LogFormat("加载ab包 ： {0}  时间 {1} ", path, sw.ElapsedMilliseconds.ToString("F5"));
            if (ab != null)
            {
                object[] objs = new object[AssetNames.Count];
                var promiseList = new List<IPromise>();
                for (int i = 0; i < AssetNames.Count; i++)
                {
                    Promise<object> p = new Promise<object>((lp, data) => {
                        LoadABWithAssetName_Sync(ab, AssetNames[i], (r) => {
                            lp.Resolve(r);
                        });
                    });
                    p.Start();
                    promiseList.Add(p);
                }
                Promise.all(promiseList.ToArray(), (allp, alldata) => {
                    ab.Unload(false);
                    object[] allobjs = alldata as object[];
                    callback(allobjs);
                });
            }
            else
            {
                callback(null);
            }
        }




        /// <summary>
        /// This loads one named asset from a bundle the caller already opened. The caller owns the
        /// bundle and unloads it after the aggregated callback.
        /// </summary>
        IEnumerator LoadABWithAssetName_Async(AssetBundle ab,string name, Action<object> callback)
        {
            var AssetBundleRequest = ab.LoadAssetAsync(name);
            yield return AssetBundleRequest;
            var obj = AssetBundleRequest.asset;
            callback(obj);
        }

        /// <summary>
        /// This calls back before returning, so the promise resolves during its own Start.
        /// </summary>
        void LoadABWithAssetName_Sync(AssetBundle ab, string name, Action<object> callback)
        {
            var obj = ab.LoadAsset(name);
            callback(obj);
        }

        /// <summary>
        /// 异步加载ab包 根据AssetName
        /// </summary>
        /// <param name="path"></param>
        /// <param name="AssetNames"></param>
        /// <param name="callback"></param>
        public void LoadAssetBundleByAssetNames(string path, List<string> AssetNames, ReLoadAssetCallBack callback)
        {
            // The same flag as LoadAssetBundleAsync picks the route, but the async route here uses
            // a regular coroutine rather than a micro coroutine.
            if (HDModuleHandle.IsOpenAsyncLoad)
                StartCoroutine(CoroutineLoadABWithAssetName_Async(path, AssetNames, callback));
            else
                CoroutineLoadABWithAssetName_Sync(path, AssetNames, callback);
        }
        #endregion


        #region UnityRx协程异步加载文本文件资源
        /// <summary>
        /// 同步加载Json文件
        /// </summary>
        /// <param name="Path"></param>
        /// <param name="callback"></param>
        public void LoadJsonFileSync(string Path, Action<string> callback)
        {
            // The read runs as a UniRx micro coroutine across frames, so the callback can arrive
            // on a later frame. It receives the decoded text, or null for a missing file or an
            // extension other than .txt or .json.
            Observable.FromMicroCoroutine<string>(observer => CoroutineLoadJsonAsync(Path, observer))
                        .Subscribe(x => { callback?.Invoke(x); });
        }

        /// <summary>
        /// 异步加载Json文件
        /// </summary>
        /// <param name="path"></param>
        /// <param name="observer"></param>
        /// <returns></returns>
        IEnumerator CoroutineLoadJsonAsync(string path, IObserver<string> observer)
        {
            if (!File.Exists(path))
            {
                observer.OnNext(null);
                yield break;
            }

            // The extension match is exact and case-sensitive: data.json passes, data.JSON gives
            // null.
            if (Path.GetExtension(path) != ".txt" && Path.GetExtension(path) != ".json")
            {
                observer.OnNext(null);
                yield break;
            }
            byte[] filebytes;
            {
                // FileAccess.Read asks for read access only, unlike the .bytes loader, whose
                // File.Open overload requests read-write access.
                FileStream file = File.Open(path, FileMode.Open, FileAccess.Read);
                 filebytes = new byte[file.Length];
                var jsonLoad = file.BeginRead(filebytes, 0, (int)file.Length, new AsyncCallback((result) => {
                }), "loadjson");
                // It polls with yield return null because micro coroutines advance only on null
                // yields.
                while (!jsonLoad.IsCompleted)
                    yield return null;
              
                file.EndRead(jsonLoad);
                file.Close();
            }
            // A leading UTF-8 BOM, if present, is skipped.
            int bomLength = (filebytes.Length >= 3 && filebytes[0] == 0xEF && filebytes[1] == 0xBB && filebytes[2] == 0xBF) ? 3 : 0;
            // Decoding starts after any BOM, so a 10-byte file beginning EF BB BF decodes bytes 3
            // through 9, seven bytes.
            string jsonStr = System.Text.Encoding.UTF8.GetString(filebytes, bomLength, filebytes.Length - bomLength);
            observer.OnNext(jsonStr);
        }
        #endregion
    }
}
