/*
 * Provides the resource download, cache and load layer as one lazily created MonoBehaviour that
 * survives scene loads. Public calls check their arguments, mint GUID task IDs, register the task
 * with DownloadQueueMgr and hand the work to a ResFileMgr; its completion callbacks are wrapped so
 * that ProgressCheck reports the final progress before the caller's callback runs. Init must run
 * first: it reads the host names, the cache-path mode and the update-check flag from
 * ResFactory/ResManagerConfig.json in the packaged streaming assets, normalises the cache root,
 * and configures ResFileMgr and the LocalFileCacheMgr. Load calls resolve an already cached local
 * path through ResFileMgr and pass it to ResloaderMgr; when nothing is cached they fail at once
 * with an error object. Local save, import and export run through LocalFileCacheMgr, and Update
 * polls their copy progress and a shared isOver flag every frame to push progress to callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using HTTPClient;
using System.Net;
using Asyn;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarreLor;
using ObnoBex;

namespace GarreLor
{
    // 022_SceneMgr's namespace Scene would hide Unity's Scene here.
    using Scene = UnityEngine.SceneManagement.Scene;

    /// <summary>
    /// 资源工厂主类
    /// </summary>
    public class ResFactory : MonoBehaviour
    {
        #region field
        private Dictionary<string, Action<DownloadProgress>> progressDic;
        /// <summary>
        /// Progress callbacks of running local save, import and export tasks, keyed by the GUID
        /// each such call mints. Update polls LocalFileCacheMgr for every key each frame and
        /// removes an entry once its progress reaches 1 or the shared isOver flag is set. A call
        /// with a null progressAction never adds an entry, so its copy is not polled at all.
        /// </summary>
        private Dictionary<string, Action<float>> copyProgressDic;

        /// <summary>
        /// 文件管理对象
        /// </summary>
        private ResFileMgr _fileMgr;

        /// <summary>
        /// 记录资源工厂是否已经初始化
        /// </summary>
        private bool isInit;

        /// <summary>
        /// 资源工厂是否为离线模式
        /// </summary>
        private bool IsOffline;

        /// <summary>
        /// cache路径
        /// </summary>
        private string mCachePath;

        /// <summary>
        /// CS服务器的域名
        /// </summary>
        private string mCsHost;

        /// <summary>
        /// NDR服务器的域名
        /// </summary>
        private string mServerHost;

        /// <summary>
        /// 所有资源总的数据库的名字（根据资源ID可以查到任意一个）
        /// </summary>
        private string mDbName;

        /// <summary>
        /// 本地文件缓存管理
        /// </summary>
        private LocalFileCacheMgr _localFileCacheMgr;

        private const string ThirdPluginsPath = "ThirdPlugins";
        /// <summary>
        /// Bundle extensions used when resolving plugin paths. A path that already contains .ab or
        /// .assetbundle is used as it stands. Otherwise .ab is appended first, and the .assetbundle
        /// spelling is the alternative tried when the .ab form is absent or fails to load.
        /// </summary>
        private const string ResourceABPackage = ".ab";
        private const string ResourcePrefabPackage = ".prefab";
        private const string ResourceAseBundlePackage = ".assetbundle";

        /// <summary>
        /// 用于各个系统的接口回调时,加上task唯一ID
        /// </summary>
        private List<string> IDs;

        /// <summary>
        /// 拷贝任务ID管理
        /// </summary>
        private List<string> copyTaskIDs;
        #endregion

        /// <summary>
        /// 资源工厂的单例(对外接口类)
        /// </summary>
        private static ResFactory instance;
        /// <summary>
        /// Created on first access by adding the component to a new GameObject named ResFactory.
        /// Unity runs Awake inside AddComponent, so the collections and managers exist before the
        /// instance is returned. DontDestroyOnLoad keeps the object, and with it the per-frame
        /// Update pump, alive across scene loads. Creating a GameObject is a Unity API call, so the
        /// first access has to come from the main thread.
        /// </summary>
        public static ResFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    // Any later access returns this same component; a second ResFactory added to a
                    // scene by hand would not be seen through Instance, because the static field
                    // is set only here.
                    instance = new GameObject("ResFactory").AddComponent<ResFactory>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        /// <summary>
        /// 设置请求的超时时间
        /// </summary>
        /// <param name="num"></param>
        public void SetRequestTimeout(int num)
        {
            // Zero is accepted and written through to ApiService; only negative values are
            // refused, and the previous timeout then stays in place. The value is stored in a
            // static on ApiService, so it applies to every request made through that service, not
            // just to this factory's requests.
            if (num < 0)
            {
                Debug.Log("设置的网络请求超时时数不能小于0秒");
                return;
            }
            ApiService.RequestTimeout = num;
        }

        /// <summary>
        /// Builds the per-instance collections and both managers. Every other member relies on
        /// _fileMgr and _localFileCacheMgr being non-null, so the factory should be reached through
        /// Instance, which guarantees that Awake has run.
        /// </summary>
        private void Awake()
        {
            progressDic = new Dictionary<string, Action<DownloadProgress>>();
            copyProgressDic = new Dictionary<string, Action<float>>();
            _fileMgr = new ResFileMgr();
            _localFileCacheMgr = new LocalFileCacheMgr();
            IDs = new List<string>();
            copyTaskIDs = new List<string>();
        }

        private void Update()
        {
            // Per-frame pump: the local cache manager, queued main-thread work and the network
            // speed meter each advance once here. Whatever they do from these calls therefore runs
            // on Unity's main thread, once per frame, while this component is enabled.
            _localFileCacheMgr.Update();
            MainThreadTaskManager.Instance.UpdateWork();
            NetSpeedCalculate.Instance.NetSpeedUpdate();
            if (copyProgressDic.Count != 0)
            {
                // The keys are copied into copyTaskIDs first because entries are removed further
                // down, and removing from a Dictionary while enumerating it would throw
                // InvalidOperationException.
                foreach (var item in copyProgressDic)
                {
                    copyTaskIDs.Add(item.Key);
                }
                for (int i = 0; i < copyTaskIDs.Count; ++i)
                {
                    // Only non-null callbacks are reported. Each step below looks the key up
                    // again, because an earlier step in the same pass may already have removed the
                    // entry.
                    Action<float> progressAction = copyProgressDic[copyTaskIDs[i]];
                    if (progressAction != null)
                    {
                        // The current fraction goes to the caller every frame, and reaching 1 ends
                        // the entry. A copy that reads 0.4, then 0.8, then 1.0 over three frames
                        // produces three calls and is then dropped from the dictionary.
                        progressAction(_localFileCacheMgr.GetCopyProgress(copyTaskIDs[i]));
                        if (_localFileCacheMgr.GetCopyProgress(copyTaskIDs[i]) >= 1)
                        {
                            if (copyProgressDic.ContainsKey(copyTaskIDs[i]))
                            {
                                copyProgressDic[copyTaskIDs[i]] = null;
                                copyProgressDic.Remove(copyTaskIDs[i]);
                            }
                        }
                        // isOver is a single flag shared by every local copy task. Once any task's
                        // completion sets it, each entry still present gets a final progress of 1
                        // and is removed in this pass, whatever fraction its own copy last
                        // reported.
                        if (_localFileCacheMgr.isOver == true && copyProgressDic.ContainsKey(copyTaskIDs[i]))
                        {
                            progressAction(1);
                            copyProgressDic[copyTaskIDs[i]] = null;
                            copyProgressDic.Remove(copyTaskIDs[i]);

                        }
                    }
                }
            }
            // Both lists are emptied each frame, so the next snapshot starts again from the
            // dictionary's current keys and no removed ID is polled twice.
            IDs.Clear();
            copyTaskIDs.Clear();
        }

        /// <summary>
        /// 该接口给NuGet使用 为了兼容NuGet的目录结构
        /// 文件头名 moudle 默认为 ThirdPlugins
        /// </summary>
        /// <param name="path">资源路径</param>
        /// <returns></returns>
        public static GameObject LoadThirdPluginsRes(string path)
        {
            // Null or empty paths are rejected before any path is built, since both helpers below
            // split the string or search it.
            if (string.IsNullOrEmpty(path))
            {
                MyDebug.Log("传入参数不能为空！", LogType.WARRNING);
                return null;
            }
            // Maps the relative path to the platform's packaged bundle location. On desktop,
            // "ThirdPlugins/ui/panel" becomes the streaming assets path plus
            // "/ThirdPlugins/ui/panel.ab", and the asset name is "panel": the last segment with
            // any bundle extension removed.
            string abPathU = GetABPathByMoudle(path);
            string prefabName = GetAssetName(path);
            // "Error" is the sentinel returned by GetABPathByMoudle when it finds no usable bundle
            // path; it is compared here by exact text.
            if (abPathU.CompareTo("Error") == 0)
            {
                MyDebug.Log("Cant't find the Pcakage", LogType.WARRNING);
                return null;
            }
            GameObject prefabU;
            // Desktop and iOS test for the file directly. The Android branch cannot do that,
            // because the path points inside the APK through a jar:file URL, so it attempts the
            // load and treats a null bundle as the failure signal instead.
            if (Application.platform != RuntimePlatform.Android)
            {
                if (File.Exists(abPathU))
                {
                    // Reading .asset straight away makes the async request finish synchronously.
                    // Unload(false) then releases the bundle while keeping the loaded object,
                    // which Instantiate copies into the scene.
                    AssetBundle ab = AssetBundle.LoadFromFile(abPathU);
                    if (ab != null)
                    {
                        UnityEngine.Object obj = ab.LoadAssetAsync(prefabName).asset;
                        ab.Unload(false);
                        if (obj != null)
                        {
                            prefabU = Instantiate(obj) as GameObject;
                            if (prefabU != null)
                            {
                                return prefabU;
                            }
                        }
                    }
                }

                // Fallback: the caller's raw path is used as a Resources path, so the same string
                // also finds a prefab that ships inside a Resources folder of the build.
                abPathU = path;
                prefabU = Resources.Load<GameObject>(abPathU);
                if (prefabU != null)
                {
                    GameObject instancePrefab = Instantiate(prefabU);
                    if (instancePrefab != null)
                    {
                        return instancePrefab;
                    }
                }
            }
            else
            {
                // On Android the bundle is attempted without an existence check; a null bundle
                // sends control to the retry below.
                AssetBundle ab = AssetBundle.LoadFromFile(abPathU);
                if (ab != null)
                {
                    UnityEngine.Object obj = ab.LoadAssetAsync(prefabName).asset;
                    ab.Unload(false);
                    if (obj != null)
                    {
                        prefabU = Instantiate(obj) as GameObject;
                        if (prefabU != null)
                        {
                            return prefabU;
                        }
                    }
                }
                else
                {
                    // Second attempt on Android: the .ab extension is swapped for .assetbundle,
                    // because GetABPathByMoudle returns the .ab form untested on this platform.
                    if (abPathU.EndsWith(ResourceABPackage))
                    {
                        abPathU = abPathU.Replace(ResourceABPackage, ResourceAseBundlePackage);
                    }
                    ab = AssetBundle.LoadFromFile(abPathU);
                    if (ab != null)
                    {
                        UnityEngine.Object obj = ab.LoadAssetAsync(prefabName).asset;
                        ab.Unload(false);
                        if (obj != null)
                        {
                            prefabU = Instantiate(obj) as GameObject;
                            if (prefabU != null)
                            {
                                return prefabU;
                            }
                        }
                    }
                    else//加载预设出错
                    {
                        // The last resort on Android is the same Resources lookup with the
                        // original path that other platforms use.
                        abPathU = path;
                        prefabU = Resources.Load<GameObject>(abPathU);
                        if (prefabU != null)
                        {
                            GameObject instancePrefab = Instantiate(prefabU);
                            if (instancePrefab != null)
                            {
                                return instancePrefab;
                            }
                        }
                    }
                }
            }
            // Reached whenever no branch returned an instance; the caller gets null together with
            // a warning naming the asset.
            MyDebug.Log("ResourceLoadUtils.LoadGameObjectByPath error: cannot be load " + prefabName, LogType.WARRNING);
            return null;
        }


        /// <summary>
        /// Builds the Resources path "module/asset" for the obsolete two-argument
        /// LoadThirdPluginsRes, e.g. "ThirdPlugins" and "panel" give "ThirdPlugins/panel".
        /// </summary>
        private static string GetPrefabPathByMoudle(string moudle, string assetName)
        {
            return moudle + "/" + assetName;
        }

        /// <summary>
        /// Takes the last '/' segment as the asset name and cuts a bundle extension at the first
        /// dot: "ThirdPlugins/ui/panel.ab" gives "panel", and "ThirdPlugins/a.b.ab" gives "a". A
        /// path with fewer than two segments, such as "panel", yields "" with a warning.
        /// </summary>
        private static string GetAssetName(string assetPath)
        {
            string[] path = assetPath.Split('/');
            if (path.Length < 2)
            {
                MyDebug.Log(assetPath + " 资源路径不正确", LogType.WARRNING);
                return "";
            }
            string asset = path[path.Length - 1];
            if (asset.Contains(ResourceABPackage) || asset.Contains(ResourceAseBundlePackage))
            {
                asset = asset.Split('.')[0];
            }
            return asset;
        }

        /// <summary>
        /// Desktop-style lookup under the streaming assets path, used by the obsolete overload. A
        /// name already carrying .ab or .assetbundle is returned without an existence check.
        /// Otherwise .ab is appended, and when that file is absent the .assetbundle path is
        /// returned without its own existence check.
        /// </summary>
        private static string GetABPathByMoudle(string moudle, string assetName)
        {
            string path = Application.streamingAssetsPath + "/" + moudle + "/" + assetName;
            string tmpPath = "";
            if (assetName.Contains(ResourceABPackage) || assetName.Contains(ResourceAseBundlePackage))
            {
                return path;
            }
            path += ResourceABPackage;
            if (File.Exists(path))
            {
                return path;
            }
            else
            {
                if (path.EndsWith(ResourceABPackage))
                {
                    path = path.Replace(ResourceABPackage, ResourceAseBundlePackage);
                    return path;
                }
            }
            MyDebug.Log("There is None AB you want", LogType.WARRNING);
            tmpPath = "Error";
            return tmpPath;
        }
        private static string GetABPathByMoudle(string assetPath)
        {
            string path = "";
            if (Application.platform == RuntimePlatform.Android)
            {
                path = "jar:file://" + Application.dataPath + "!/assets/" + assetPath;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                path = Application.dataPath + "/Raw/" + assetPath;
            }
            else
            {
                path = Application.streamingAssetsPath + "/" + assetPath;
            }

            string tmpPath = "";
            // Paths that already name a bundle file skip extension handling and are returned as
            // built above.
            if (assetPath.Contains(ResourceABPackage) || assetPath.Contains(ResourceAseBundlePackage))
            {
                return path;
            }
            path += ResourceABPackage;
            // On Android the .ab path is returned untested, because File.Exists cannot look inside
            // the APK; LoadThirdPluginsRes retries with .assetbundle on its own.
            if (Application.platform == RuntimePlatform.Android)
            {
                return path;
            }
            // Elsewhere the .ab file is checked on disk. When it is missing, the .assetbundle
            // variant is returned for the loader to try.
            if (File.Exists(path))
            {
                return path;
            }
            else
            {
                if (path.EndsWith(ResourceABPackage))
                {
                    path = path.Replace(ResourceABPackage, ResourceAseBundlePackage);
                    return path;
                }
            }
            MyDebug.Log("There is None AB you want", LogType.WARRNING);
            tmpPath = "Error";
            return tmpPath;
        }

        /// <summary>
        /// 初始化资源工厂
        /// dbName默认是ResManagerCache， 该数据库为资源总数据库 （把项目中用过的所有的数据全部存放在该数据库中）
        ///            你可以通过更改数据库名忽略该数据库
        /// fiddlerPort默认是不开启fiddler监听  开发时可以更改此参数
        /// </summary>
        /// <param name="cachePath">本地缓存路径</param>
        /// <param name="isOffline">离线模式需要传入正确的本地路径 结尾可以不加 /</param>
        /// <param name="dbName">数据库名</param>
        /// <param name="fiddlerPort">fiddler监听端口号</param>
        public void Init(string cachePath, bool isOffline = false, string dbName = "ResManagerCache", int fiddlerPort = 0)
        {
            // A second Init is ignored. isInit is set only at the very end, so any early return
            // below leaves the factory uninitialised, and Init may be called again once the
            // configuration has been corrected.
            if (this.isInit)
            {
                MyDebug.Log("ResFactory 已被初始化", LogType.WARRNING);
                return;
            }

            // 加载 CSHOST、NDRHOST 两个参数
            string strData = ReadDataFromConfig();
            JObject jsonData = null;

            string strCacheValue = "";
            string strUseConfig = "";
            string strCheckUpdate = "";
            // Parsing and every key lookup share one try block. An empty or missing config file
            // makes JObject.Parse throw. A missing key makes the JObject indexer return null, so
            // ToString throws. Both cases end in a logged error and an early return, before any
            // state other than the host fields has changed.
            try
            {
                jsonData = JObject.Parse(strData);
                this.mServerHost = jsonData["NdrHost"].ToString();
                this.mCsHost = jsonData["CsHost"].ToString();
                strUseConfig = jsonData["UseconfigCache"].ToString();
                strCacheValue = jsonData["Cache"].ToString();
                strCheckUpdate = jsonData["IsNeedCheckUpdate"].ToString();
            }
            catch (Exception exp)
            {
                MyDebug.Log(exp.Message, LogType.ERROR);
                return;
            }
            // Keys that are present but have empty values land in the else branch: each empty one
            // is logged by name and Init stops. Cache is not part of this test, so an empty Cache
            // with UseconfigCache not "false" fails only later, when the config cache path is
            // used.
            if (!string.IsNullOrEmpty(mServerHost) && !string.IsNullOrEmpty(mCsHost) && !string.IsNullOrEmpty(strUseConfig) && !string.IsNullOrEmpty(strCheckUpdate))
            {
                ;
            }
            else
            {
                GetConfigurationFile(this.mServerHost, "NdrHost");
                GetConfigurationFile(this.mCsHost, "CsHost");
                GetConfigurationFile(strUseConfig, "UseconfigCache");
                GetConfigurationFile(strCacheValue, "Cache");
                GetConfigurationFile(strCheckUpdate, "IsNeedCheckUpdate");
                return;
            }

            // UseconfigCache must be exactly "false" for the cachePath argument to be used. Any
            // other text, including "False", takes the path from the config's Cache value and
            // ignores the argument.
            if (strUseConfig.Equals("false"))
            {
                if (string.IsNullOrEmpty(cachePath))
                {
                    MyDebug.Log("缓存地址不能为空", LogType.WARRNING);
                    return;
                }
                mCachePath = cachePath;
            }
            else
            {
                // UseConfigCache turns the Cache value into a directory:
                // "Application.persistentDataPath" becomes Unity's persistent data path plus a
                // slash, and any other text is used literally.
                this.mCachePath = UseConfigCache(strCacheValue);
                if (string.IsNullOrEmpty(this.mCachePath))
                {
                    MyDebug.Log("配置文件中Cache参数路径不能为空", LogType.ERROR);
                    return;
                }
            }
            // Normalises separators and the trailing slash. "D:\res\cache" becomes
            // "D:/res/cache/", so later string joins, and the prefix cut in AddSceneData, see a
            // single form.
            this.mCachePath = CheckCachePath(this.mCachePath);    //检查调整缓存地址路径
            if (string.IsNullOrEmpty(this.mCachePath))
            {
                return;
            }
            this.mDbName = dbName;
            IsOffline = isOffline;
            // ResFileMgr is initialised with both hosts, the normalised root, the database name
            // and the listening port. Its offline and update-check flags are set afterwards, and
            // _cacheMgr is read from it only after this call, for the local file cache manager.
            _fileMgr.Init(this.mCsHost, this.mServerHost, this.mCachePath, dbName, fiddlerPort);
            _fileMgr.IsOffline = isOffline;
            // Only the exact strings "true" and "false" are recognised. Anything else is logged
            // and treated as true, so the default is to check for updates.
            if (strCheckUpdate.Equals("false"))
            {
                _fileMgr.IsCheckUpdate = false;
            }
            else if (strCheckUpdate.Equals("true"))
            {
                _fileMgr.IsCheckUpdate = true;
            }
            else
            {
                MyDebug.Log("配置文件 isNeedCheckUpdate  参数有问题（只为true/false）:::" + strCheckUpdate + "__传入非（true/false）字段都默认true",LogType.NONE);
                _fileMgr.IsCheckUpdate = true;
            }
            // The concurrency limit is applied only on a successful Init; an early return leaves
            // the download module at whatever limit it already had.
            SetMaxThread();
            _localFileCacheMgr.SetFileCacheMgr(_fileMgr._cacheMgr);
            isInit = true;
        }

        #region public interface
        /// <summary>
        /// 设置是否检查更新 类似D3d打开模型是否需要检查更新 
        /// </summary>
        /// <param name="isCheckUpdate"></param>
        public void IsCheckUpdate(Boolean isCheckUpdate)
        {
            // _fileMgr is created in Awake, so this check passes as soon as the component exists,
            // whether or not Init has run; the flag set here may later be replaced by Init from
            // the config.
            if (_fileMgr != null)
            {
                _fileMgr.IsCheckUpdate = isCheckUpdate;
            }
            else
            {
                MyDebug.Log("资源工厂还未初始化！！！", LogType.WARRNING);
            }
        }

        /// <summary>
        /// 查询当前是否检查更新
        /// </summary>
        /// <returns></returns>
        public Boolean CurrentIsCheckUpdate()
        {
            // Returns the current flag. The false-with-warning path is taken only when _fileMgr is
            // missing.
            if (_fileMgr != null)
            {
                return _fileMgr.IsCheckUpdate;
            }
            else
            {
                MyDebug.Log("资源工厂还未初始化！！！", LogType.WARRNING);
            }
            return false;
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        /// <returns></returns>
        private string ReadDataFromConfig()
        {
            // Reads ResFactory/ResManagerConfig.json from the packaged streaming assets and
            // returns "" when the file cannot be read; Init's JObject.Parse then rejects that
            // empty text.
            string strData = "";
            string path = "ResFactory" + "/" + "ResManagerConfig.json";
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the file sits inside the APK, so it is fetched through WWW, and the
                // empty loop spins until the request is done, blocking the calling thread for the
                // whole read.
                WWW tls = new WWW("jar:file://" + UnityEngine.Application.dataPath + "!/assets/" + path);
                while (!tls.isDone)
                { }
                strData = tls.text;
            }
            else
            {
                // Other platforms read the file directly as UTF-8; a missing file is only logged,
                // and "" is returned.
                string cChangeAssetBundlePath = Application.streamingAssetsPath + "/" + path;
                if (File.Exists(cChangeAssetBundlePath))
                {
                    strData = File.ReadAllText(cChangeAssetBundlePath, System.Text.Encoding.UTF8);
                }
                else
                {
                    MyDebug.Log(cChangeAssetBundlePath + " is not exist", LogType.WARRNING);
                }
            }
            return strData;
        }
        /// <summary>
        /// 检查处理缓存路径
        /// </summary>
        /// <param name="tmpCachePath"></param>
        /// <returns></returns>
        private string CheckCachePath(string tmpCachePath)
        {
            // The empty case is logged but does not return. The callers in this class test for
            // empty before calling, because the regex and string calls below need a value.
            if (string.IsNullOrEmpty(tmpCachePath))
            {
                MyDebug.Log("缓存文件目录不存在（为空）", LogType.ERROR);

            }
            // The pattern covers the common CJK ideograph range, so a path containing Chinese
            // characters only draws a warning and is still used.
            if (System.Text.RegularExpressions.Regex.IsMatch(tmpCachePath, @"[\u4e00-\u9fa5]+"))
            {
                MyDebug.Log("建议不使用带中文的缓存路径！！！", LogType.WARRNING);
            }
            // Backslashes become forward slashes, and a missing trailing slash is added:
            // "C:\data\cache" gives "C:/data/cache/", while "C:/data/cache/" comes back unchanged.
            if (tmpCachePath.Contains(@"\"))
            {
                tmpCachePath = tmpCachePath.Replace(@"\", @"/");
            }
            if (!tmpCachePath.EndsWith("/"))
            {
                tmpCachePath += "/";
            }
            return tmpCachePath;
        }

        /// <summary>
        /// 使用配置文件中的Cache路径
        /// </summary>
        /// <param name="configCache"></param>
        /// <returns></returns>
        private string UseConfigCache(string configCache)
        {
            // Four literal names select Unity's standard directories, each with a slash appended.
            // Any other value, including "", is taken as a literal path, so an empty Cache yields
            // "" and Init reports it.
            string strResult = "";
            switch (configCache)
            {
                case "Application.dataPath":
                    strResult = Application.dataPath + "/";
                    break;
                case "Application.streamingAssetsPath":
                    strResult = Application.streamingAssetsPath + "/";
                    break;
                case "Application.persistentDataPath":
                    strResult = Application.persistentDataPath + "/";
                    break;
                case "Application.temporaryCachePath":
                    strResult = Application.temporaryCachePath + "/";
                    break;
                default:
                    strResult = configCache;
                    break;
            }
            return strResult;
        }
        /// <summary>
        /// 解析配置文件
        /// </summary>
        /// <param name="filedValue"></param>
        /// <param name="Name"></param>
        private void GetConfigurationFile(string filedValue, string Name)
        {
            // Only logs. Init calls this for all five fields before returning, so one run reports
            // every empty value at once rather than stopping at the first.
            if (string.IsNullOrEmpty(filedValue))
            {
                MyDebug.Log("配置文件，此字段:::" + Name + "  缺失，请使用此版本下拉的新的配置文件！", LogType.ERROR);
            }
        }

        /// <summary>
        /// 设置同时下载的最大并发数
        /// </summary>
        private void SetMaxThread()
        {
            //在移动端平台，设置最大并发线程数 3
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Mobile platforms get 3 concurrent downloads and every other platform gets 5;
                // Init calls this once, after ResFileMgr is set up.
                ApiService.M_CsModule.SetDownloadThreadMax(3);
            }
            else
            {
                ApiService.M_CsModule.SetDownloadThreadMax(5);
            }
        }

        /// <summary>
        /// 运行时更改csHost的接口
        /// </summary>
        /// <param name="strCsHost"></param>
        public void SetCsHost(string strCsHost)
        {
            // Empty input is refused with a warning. Otherwise the stored host is replaced, and
            // both hosts are passed to SetInit, so the current NDR host stays in effect.
            if (!string.IsNullOrEmpty(strCsHost))
            {
                if (_fileMgr != null)
                {
                    this.mCsHost = strCsHost;
                    _fileMgr.SetInit(strCsHost, this.mServerHost);
                }
            }
            else
            {
                MyDebug.Log("参数不能为空", LogType.WARRNING);
            }
        }

        /// <summary>
        /// 运行时更改NDRHost的接口
        /// </summary>
        /// <param name="strNdrHost"></param>
        public void SetNDRHost(string strNdrHost)
        {
            // Mirror of SetCsHost: the new NDR host is stored and sent to SetInit together with
            // the current CS host.
            if (!string.IsNullOrEmpty(strNdrHost))
            {
                if (_fileMgr != null)
                {
                    this.mServerHost = strNdrHost;
                    _fileMgr.SetInit(this.mCsHost, strNdrHost);
                }
            }
            else
            {
                MyDebug.Log("参数不能为空", LogType.WARRNING);
            }
        }
        /// <summary>
        /// 获取当前的CSHost
        /// </summary>
        /// <returns></returns>
        public string GetCSHost()
        {
            // Returns the value Init parsed or SetCsHost stored last; it stays null until a config
            // has been read.
            return this.mCsHost;
        }

        /// <summary>
        /// 获取当前使用的NDRHost
        /// </summary>
        /// <returns></returns>
        public string GetNDRHost()
        {
            return this.mServerHost;
        }

        /// <summary>
        /// Logo下载 一个ID只下载一个；多个Logo用重载接口
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="finished"></param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <param name="progressAction"></param>
        /// <param name="imageSize"></param>
        public string GetLogoFile(string resourceId, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false, ImageSize imageSize = ImageSize.Size80)
        {
            // Two GUIDs are minted. taskID names the whole request for the queue and is returned
            // for stop, pause, continue and listener calls; tmpID names the single logo item
            // inside that task.
            string taskID = Guid.NewGuid().ToString();
            LogoModel tmpLogoModel = new LogoModel(resourceId, LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, imageSize, isAlwaysDown);
            DownLoadLogoData tmpDownLoadLogoData = new DownLoadLogoData(tmpLogoModel, taskID);
            string tmpID = Guid.NewGuid().ToString();
            tmpDownLoadLogoData.Id = tmpID;

            // The task is registered with DownloadQueueMgr before ResFileMgr is asked for the
            // file, so the queue already holds it when the fetch starts.
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, tmpID, ResType.LOGO, tmpLogoModel, progressAction, InterFaceType.SingleDownLoad);

            _fileMgr.GetLogoFilePrivate(tmpDownLoadLogoData, (finish) =>   //内部会添加单个下载任务给队列（起到保护作用）
                                            {
                                                // A null result is dropped: neither the final
                                                // progress report nor the caller's callback runs for
                                                // it.
                                                if (finish != null)
                                                {
                                                    // The final progress report for this task, given the
                                                    // result's error text, is issued before the caller
                                                    // receives the data.
                                                    ProgressCheck.ProgressSingleGet(progressAction, finish.data.Error, taskID);
                                                    if (finished != null)
                                                    {
                                                        finished(finish.data);
                                                    }
                                                }
                                            }, progressAction);
            return taskID;
        }


        /// <summary>
        /// 下载多个Logo;返回所有Logo的本地路径
        /// </summary>
        public string GetLogoFiles(List<string> resourceID, GetFilesFinished finished, ImageSize imageSize = ImageSize.Size80, Boolean isAlwaysDown = false, Action<float> progressAction = null)
        {
            // Null or empty input is answered at once: finished gets null, progress gets 0, and ""
            // is returned instead of a task ID.
            if (resourceID == null || resourceID.Count == 0)
            {
                MyDebug.Log("传入参数不能为空", LogType.ERROR);
                if (finished != null)
                {
                    finished(null);
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return "";
            }
            string taskID = Guid.NewGuid().ToString();
            int tmpModelCount = resourceID.Count;
            int successDown = 0;

            // needDowns collects every result, successful or not, while successDown counts only
            // the results whose error is empty.
            List<DownloadData> needDowns = new List<DownloadData>();
            List<ResDownloadTask> resDownloadTasks = new List<ResDownloadTask>();

            List<DownLoadLogoData> tmpDownLoadLogoDatas = new List<DownLoadLogoData>();
            for (int i = 0; i < resourceID.Count; ++i)
            {
                LogoModel tmpLogoModel = new LogoModel(resourceID[i], LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, imageSize, isAlwaysDown);
                DownLoadLogoData down = new DownLoadLogoData(tmpLogoModel, taskID);
                string tmpID = Guid.NewGuid().ToString();
                down.Id = tmpID;


                ResDownloadTask tmpResDownloadTask = new ResDownloadTask(tmpID);
                tmpResDownloadTask.ResParamenterGet.resType = ResType.LOGO;
                tmpResDownloadTask.ResParamenterGet.logoModel = tmpLogoModel;
                resDownloadTasks.Add(tmpResDownloadTask);

                tmpDownLoadLogoDatas.Add(down);
            }
            // The whole batch is queued as one task under taskID with no queue progress callback;
            // progress is reported per result through ProgressCheck instead.
            DownloadQueueMgr.Instance.AddBatchDownLoad(taskID, resDownloadTasks, null, InterFaceType.BatchDownLoad);
            //下载一个就返回信息
            for (int i = 0; i < tmpDownLoadLogoDatas.Count; ++i)
            {
                // Each logo is fetched separately, and every callback shares the counters above.
                // Completion compares the number of results, not the number of successes, with the
                // total. With 3 IDs where the second fails, progress reads 1, 1, then 2 of 3,
                // followed by the final report at 2 of 3, and finished receives all 3 results.
                _fileMgr.GetLogoFilePrivate(tmpDownLoadLogoDatas[i], (finish) =>   //内部会添加单个下载任务给队列（起到保护作用）
                {
                    needDowns.Add(finish.data);

                    if (string.IsNullOrEmpty(finish.data.Error))
                    {
                        ++successDown;
                    }
                    ProgressCheck.ProgressBatchGet(progressAction, successDown, tmpModelCount, taskID);

                    if (tmpModelCount == needDowns.Count)
                    {
                        ProgressCheck.ProgressBatchGet(progressAction, successDown, tmpModelCount, taskID, "finish");
                        if (finished != null)
                        {
                            finished(needDowns);
                        }
                    }
                }, null);
            }
            return taskID;
        }


        /// <summary>
        /// 获取Logo（图片）
        /// </summary>
        /// <param name="resourceID">resourceID</param>
        /// <param name="localExit">本地存在的Logo的路径</param>
        /// <param name="needDownLoad">需要下载的Logo信息</param>
        /// <param name="isAlwaysDown">是否强制下载</param>
        /// <param name="progressAction"></param>
        public string GetLogoFiles(List<string> resourceID, GetFilesFinished localExit, GetFilesFinished needDownLoad, Boolean isAlwaysDown = false, ImageSize imageSize = ImageSize.Size80, Action<float> progressAction = null)
        {
            // Same empty-input handling as the other overload, except that both result callbacks
            // receive null.
            if (resourceID == null || resourceID.Count == 0)
            {
                MyDebug.Log("传入参数不能为空", LogType.ERROR);
                if (needDownLoad != null)
                {
                    needDownLoad(null);
                }
                if (localExit != null)
                {
                    localExit(null);
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return "";
            }
            string taskID = System.Guid.NewGuid().ToString();
            int tmpModelCount = resourceID.Count;
            List<DownloadData> listNeedInfos = new List<DownloadData>();
            List<DownloadData> needDown = new List<DownloadData>();
            List<DownloadData> noNeedDown = new List<DownloadData>();
            List<ResDownloadTask> resDownloadTask = new List<ResDownloadTask>();
            int tmpCount = 0;
            int successCount = 0;
            //判断本地是否已经存在所需的Logo  如果存在就返回
            for (int i = 0; i < resourceID.Count; ++i)
            {
                LogoModel tmpLogoModel = new LogoModel(resourceID[i], LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, imageSize, false);
                string tmpPath = _fileMgr.GetLogoPathByModel(tmpLogoModel);
                if (!string.IsNullOrEmpty(tmpPath) && File.Exists(tmpPath))
                {
                    DownloadData tmpData = new DownloadData(Guid.NewGuid().ToString(), resourceID[i], LODValue.LOD0, "", tmpPath, "");
                    tmpData.TaskID = taskID;
                    listNeedInfos.Add(tmpData);
                }
                if (resourceID.Count - i == 1 && localExit != null)
                {
                    localExit(listNeedInfos);
                }
            }
            List<DownLoadLogoData> tmpDownLoadLogoDatas = new List<DownLoadLogoData>();
            // The second pass queues and fetches every ID, whether or not it was found locally,
            // and now honours isAlwaysDown.
            for (int i = 0; i < resourceID.Count; ++i)
            {
                LogoModel tmpLogoModel = new LogoModel(resourceID[i], LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, imageSize, isAlwaysDown);
                DownLoadLogoData tmpDownLoadLogoData = new DownLoadLogoData(tmpLogoModel, taskID);
                string tmpID = System.Guid.NewGuid().ToString();
                tmpDownLoadLogoData.Id = tmpID;

                ResDownloadTask tmpResDownloadTask = new ResDownloadTask(tmpID);
                tmpResDownloadTask.ResParamenterGet.resType = ResType.LOGO;
                tmpResDownloadTask.ResParamenterGet.logoModel = tmpLogoModel;
                resDownloadTask.Add(tmpResDownloadTask);

                tmpDownLoadLogoDatas.Add(tmpDownLoadLogoData);
            }
            //添加任务
            DownloadQueueMgr.Instance.AddBatchDownLoad(taskID, resDownloadTask, null, InterFaceType.BatchDownLoad);
            //下载
            for (int i = 0; i < tmpDownLoadLogoDatas.Count; ++i)
            {
                _fileMgr.GetLogoFilePrivate(tmpDownLoadLogoDatas[i], (finish) =>
                {
                    //不管是不是强制下载   所有的更新数据在这里
                    if (!finish.data.isLocalNew)
                    {
                        needDown.Add(finish.data);
                    }

                    if (string.IsNullOrEmpty(finish.data.Error))
                    {
                        ++successCount;
                    }

                    ++tmpCount;
                    ProgressCheck.ProgressBatchGet(progressAction, successCount, tmpModelCount, taskID);

                    // needDownLoad fires once, when the number of results equals the number of
                    // IDs, and receives only the entries not flagged isLocalNew.
                    if (tmpModelCount == tmpCount)
                    {
                        ProgressCheck.ProgressBatchGet(progressAction, successCount, tmpModelCount, taskID, "finish");
                        if (needDownLoad != null)
                        {
                            needDownLoad(needDown);
                        }
                    }

                }, null);
            }
            return taskID;
        }

        /// <summary>
        /// 异步获取单个Logo
        /// </summary>
        /// <param name="logoModel"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <returns></returns>
        public string GetMultiLogoFile(LogoModel logoModel, GetLogoFinished finished, Action<DownloadProgress> progressAction = null)
        {
            // A null model is answered at once with finished(null) and a progress object whose
            // value function returns 0; "" is returned.
            if (logoModel == null)
            {
                MyDebug.Log("传入logoModel不能为空", LogType.WARRNING);
                if (finished != null)
                {
                    finished(null);
                }
                if (progressAction != null)
                {
                    DownloadProgress tmpDownloadProgress = new DownloadProgress(() => { return 0; });
                    progressAction(tmpDownloadProgress);
                }
                return "";
            }
            string taskID = System.Guid.NewGuid().ToString();
            DownLoadLogoData logoInfo = new DownLoadLogoData(logoModel, taskID);
            string tmpID = System.Guid.NewGuid().ToString();
            logoInfo.Id = tmpID;
            //添加任务
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, tmpID, ResType.LOGO, logoModel, progressAction, InterFaceType.SingleDownLoad);
            _fileMgr.GetLogoFilePrivate(logoInfo, (finish) =>
            {
                if (finish != null)
                {
                    ProgressCheck.ProgressSingleGet(progressAction, finish.data.Error, taskID);
                    // The same logoInfo object built above is returned to the caller, with the
                    // resolved path, final Id and error copied into it.
                    logoInfo.LocalPath = finish.data.LocalPath;
                    logoInfo.Id = finish.data.Id;
                    logoInfo.ErrorMsg = finish.data.Error;
                    if (finished != null)
                    {
                        finished(logoInfo);
                    }
                }
            }, progressAction);
            return taskID;
        }

        /// <summary>
        /// 批量获取Logo
        /// </summary>
        /// <param name="logoModels"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <returns></returns>
        public string GetMultiLogoFiles(List<LogoModel> logoModels, GetLogosFinished finished, Action<float> progressAction = null)
        {
            // Null or empty input gives finished(null), progress 0 and "" as the task ID.
            if (logoModels == null || logoModels.Count == 0)
            {
                MyDebug.Log("传入LogoModel不能为空", LogType.WARRNING);
                if (finished != null)
                {
                    finished(null);
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return "";
            }
            string taskID = System.Guid.NewGuid().ToString();
            int tmpModelCount = logoModels.Count;
            int successCount = 0;
            List<DownLoadLogoData> needDowns = new List<DownLoadLogoData>();
            List<ResDownloadTask> resDownloadTasks = new List<ResDownloadTask>();
            //下载
            List<DownLoadLogoData> tmpDownLoadLogoDatas = new List<DownLoadLogoData>();
            for (int i = 0; i < logoModels.Count; ++i)
            {
                DownLoadLogoData logoInfo = new DownLoadLogoData(logoModels[i], taskID);
                string tmpID = System.Guid.NewGuid().ToString();
                logoInfo.Id = tmpID;

                ResDownloadTask tmpResDownloadTask = new ResDownloadTask(tmpID);
                tmpResDownloadTask.ResParamenterGet.resType = ResType.LOGO;
                tmpResDownloadTask.ResParamenterGet.logoModel = logoModels[i];
                resDownloadTasks.Add(tmpResDownloadTask);

                tmpDownLoadLogoDatas.Add(logoInfo);
            }
            //添加任务
            DownloadQueueMgr.Instance.AddBatchDownLoad(taskID, resDownloadTasks, null, InterFaceType.BatchDownLoad);
            for (int i = 0; i < tmpDownLoadLogoDatas.Count; ++i)
            {
                _fileMgr.GetLogoFilePrivate(tmpDownLoadLogoDatas[i], (finish) =>
                {
                    // Each result is rebuilt into a new DownLoadLogoData carrying the model, path,
                    // Id and error, so finished receives one entry per model in completion order
                    // rather than input order.
                    DownLoadLogoData logoInfo = new DownLoadLogoData();

                    logoInfo.logoModel = finish.logoModel;
                    logoInfo.LocalPath = finish.data.LocalPath;
                    logoInfo.Id = finish.data.Id;
                    if (string.IsNullOrEmpty(finish.data.Error))
                    {
                        ++successCount;
                    }
                    logoInfo.ErrorMsg = finish.data.Error;

                    needDowns.Add(logoInfo);
                    ProgressCheck.ProgressBatchGet(progressAction, successCount, tmpModelCount, taskID);

                    if (tmpModelCount == needDowns.Count)
                    {
                        ProgressCheck.ProgressBatchGet(progressAction, successCount, tmpModelCount, taskID, "finish");
                        if (finished != null)
                        {
                            finished(needDowns);
                        }
                    }

                }, null);
            }
            return taskID;
        }

        /// <summary>
        /// 获取单个共件（带LOD_0级）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <param name="isAlwaysDown"></param>
        /// <returns></returns>
        public string GetAssetFile(string resourceId, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false, string category = "")
        {
            // Wraps the ID in an LOD0 model with style NONE and the caller's category. The model
            // gets its own GUID, separate from the returned taskID, and the fetch passes true in
            // the position that GetAssetFileWithLod fills from its important argument.
            string taskID = System.Guid.NewGuid().ToString();
            DownloadModel model = new DownloadModel(resourceId, LODValue.LOD0, ResStyle.NONE, category);
            string modelID = System.Guid.NewGuid().ToString();
            model.Id = modelID;
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, modelID, ResType.FILE, model, progressAction, InterFaceType.SingleDownLoad);
            _fileMgr.GetAssetFilePrivate(taskID, model, (finish) =>
            {
                if (finish != null)
                {
                    ProgressCheck.ProgressSingleGet(progressAction, finish.Error, taskID);
                    if (finished != null)
                    {
                        finished(finish);
                    }
                }
            }, isAlwaysDown, true, progressAction);
            return taskID;
        }

        /// <summary>
        /// 获取单个共件
        /// </summary>
        /// <param name="model">模型信息</param>
        /// <param name="finished">完成回调函数</param>
        /// <param name="progressAction">进度回调函数</param>
        public string GetAssetFile(DownloadModel model, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)
        {
            // A null model is answered at once with finished(null) and a zero progress object, and
            // "" is returned as the task ID.
            if (model == null)
            {
                MyDebug.Log("传入的DownLoad Model为空！！！", LogType.WARRNING);
                if (finished != null)
                {
                    finished(null);
                }
                //刷新界面进度
                if (progressAction != null)
                {
                    DownloadProgress tmpDownloadProgress = new DownloadProgress(() => { return 0; });
                    progressAction(tmpDownloadProgress);
                }
                return "";
            }
            string taskID = System.Guid.NewGuid().ToString();

            string modelID = System.Guid.NewGuid().ToString();
            // The caller's model object is modified: its Id is overwritten with a fresh GUID for
            // this request, so one model reused for two calls ends up holding the second request's
            // ID.
            model.Id = modelID;
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, modelID, ResType.FILE, model, progressAction, InterFaceType.SingleDownLoad);
            _fileMgr.GetAssetFilePrivate(taskID, model, (finish) =>
            {
                if (finish != null)
                {
                    ProgressCheck.ProgressSingleGet(progressAction, finish.Error, taskID);
                    if (finished != null)
                    {
                        finished(finish);
                    }
                }
            }, isAlwaysDown, true, progressAction);
            return taskID;
        }

        /// <summary>
        /// 批量获取共件（异步 在需要和不需要下载的得到之后的回调，总数回调， 增量回调）
        /// </summary>
        /// <param name="models">需要下载的模型集合</param>
        ///<param name="localExit">本地已经存在的数据回调函数</param>
        /// <param name="needDownLoad">需要下载的模型回调函数</param>
        /// <param name="isAlwaysDown">是否强制下载最新数据</param>
        /// <param name="progressAction">进度回调函数</param>
        public string GetAssetFiles(List<DownloadModel> models, GetFilesFinished localExit, GetFilesFinished needDownLoad, bool isAlwaysDown = false, Action<float> progressAction = null)
        {
            // taskID is minted before validation, but "" is returned on empty input, so callers
            // can treat "" as meaning no task was created.
            string taskID = System.Guid.NewGuid().ToString();
            //不响应请求是因为list==null or model.Count == 0
            if (models == null || models.Count == 0)
            {
                MyDebug.Log("传入List不能为空", LogType.ERROR);
                if (needDownLoad != null)
                {
                    needDownLoad(null);
                }
                if (localExit != null)
                {
                    localExit(null);
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return "";

            }
            int tmpModelCount = models.Count;
            List<DownloadData> listNeedInfos = new List<DownloadData>();
            List<DownloadData> needDown = new List<DownloadData>();
            List<DownloadData> noNeedDown = new List<DownloadData>();
            // Local pass: JudgeDatasLocal returns a path and the cached record. For each file that
            // exists, a DownloadData is built from the record's version, platform and category,
            // and localExit fires once on the last index with every hit found.
            for (int i = 0; i < models.Count; ++i)
            {
                FileCacheData tmpData = null;
                string tmpPath = _fileMgr.JudgeDatasLocal(models[i], out tmpData);
                if (!string.IsNullOrEmpty(tmpPath) && File.Exists(tmpPath))
                {
                    DownloadData tmpDataInfo = new DownloadData(Guid.NewGuid().ToString(), models[i].ResourceId, models[i].Lod, tmpData.Version, tmpPath, "", models[i].resStyle, true, tmpData.Platform, tmpData.Category);
                    tmpDataInfo.TaskID = taskID;
                    listNeedInfos.Add(tmpDataInfo);
                }
                if (models.Count - i == 1 && localExit != null)
                {
                    localExit(listNeedInfos);
                }
            }
            List<ResDownloadTask> resDownloadTasks = new List<ResDownloadTask>();
            // Every model, found locally or not, has a new Id written back into the caller's list
            // and is queued as part of one batch task.
            for (int i = 0; i < models.Count; ++i)
            {
                string tmpID = System.Guid.NewGuid().ToString();
                models[i].Id = tmpID;
                ResDownloadTask tmpResDownloadTask = new ResDownloadTask(tmpID);
                tmpResDownloadTask.ResParamenterGet.resType = ResType.FILE;
                tmpResDownloadTask.ResParamenterGet.fileModel = models[i];
                resDownloadTasks.Add(tmpResDownloadTask);
            }
            // Unlike the logo batches, the caller's progressAction is handed to the queue for this
            // batch. ResFileMgr then receives the whole list under the same taskID and reports to
            // needDownLoad.
            DownloadQueueMgr.Instance.AddBatchDownLoad(taskID, resDownloadTasks, progressAction, InterFaceType.BatchDownLoad);
            _fileMgr.GetAssetFiles(taskID, models, needDownLoad, isAlwaysDown, false, true);
            return taskID;
        }
        /// <summary>
        /// 批量获取共件（异步 在需要和不需要下载的得到之后的回调）
        /// 此函数只能是共件
        /// </summary>
        /// <param name="models">需要下载的模型集合</param>
        /// <param name="finished">完成回调函数</param>
        /// <param name="isAlwaysDown">是否强制下载最新数据</param>
        /// <param name="progressAction">进度回调函数</param>
        public string GetAssetFiles(List<DownloadModel> models, GetFilesFinished finished, bool isAlwaysDown = false, Action<float> progressAction = null)
        {
            // Same as the overload above, minus the local pass: empty input gets finished(null),
            // progress 0 and "" back.
            string taskID = System.Guid.NewGuid().ToString();
            if (models == null || models.Count == 0)
            {
                MyDebug.Log("传入List不能为空", LogType.WARRNING);
                if (finished != null)
                {
                    finished(null);
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return "";
            }
            int tmpModelCount = models.Count;
            List<DownloadData> needDown = new List<DownloadData>();
            List<ResDownloadTask> resDownloadTasks = new List<ResDownloadTask>();
            for (int i = 0; i < models.Count; ++i)
            {
                string tmpID = System.Guid.NewGuid().ToString();
                models[i].Id = tmpID;
                ResDownloadTask tmpResDownloadTask = new ResDownloadTask(tmpID);
                tmpResDownloadTask.ResParamenterGet.resType = ResType.FILE;
                tmpResDownloadTask.ResParamenterGet.fileModel = models[i];
                resDownloadTasks.Add(tmpResDownloadTask);
            }
            //添加任务
            DownloadQueueMgr.Instance.AddBatchDownLoad(taskID, resDownloadTasks, progressAction, InterFaceType.BatchDownLoad);
            // The last argument is false here, while the overload with a localExit callback passes
            // true in the same position.
            _fileMgr.GetAssetFiles(taskID, models, finished, isAlwaysDown, false, false);
            return taskID;
        }

        /// <summary>
        /// 根据文件的URL获取文件（异步非阻塞）
        /// </summary>
        /// <param name="url">文件的url</param>
        /// <param name="finished">获取之后的回调函数</param>
        /// <param name="progressAction">进度回调函数</param>
        /// <param name="isAlwaysDown">强制下载最新</param>
        public string GetFileByUrl(string url, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)
        {
            // taskID names the queue task, and resCacheFileId is the item's cache-file Id; the
            // offline branch returns resCacheFileId instead of taskID.
            string taskID = Guid.NewGuid().ToString();
            string resCacheFileId = Guid.NewGuid().ToString();
            // Empty URL: finished gets an error object carrying ParameterError and this taskID,
            // progress gets 0, and "" is returned.
            if (string.IsNullOrEmpty(url))
            {
                DownloadData info = new DownloadData("", "", LODValue.LOD0, "", "", "传入Url为空");
                info.ErrorCode = ResFactoryErrorCode.ParameterError;
                info.TaskID = taskID;
                if (finished != null)
                {
                    finished(info);
                }

                if (progressAction != null)
                {
                    DownloadProgress tmpDownloadProgress = new DownloadProgress(() => { return 0; });
                    progressAction(tmpDownloadProgress);
                }
                return "";
            }
            // Offline mode downloads nothing: the URL itself is looked up as a resource ID in the
            // local cache, and an empty result becomes a ResourceNotFound error. No queue task is
            // created and no progress is reported.
            if (IsOffline)
            {
                string localPath = GetFilePathByResourceId(url, "", "", "");
                DownloadData info = new DownloadData(resCacheFileId, url, LODValue.LOD0, "", localPath, string.IsNullOrEmpty(localPath) == true ? "资源不存在" : "");
                info.TaskID = taskID;
                if (!string.IsNullOrEmpty(info.Error))
                {
                    info.ErrorCode = ResFactoryErrorCode.ResourceNotFound;
                }
                if (finished != null)
                {
                    finished(info);
                }
                return resCacheFileId;
            }
            //添加任务
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, resCacheFileId, ResType.URL, url, progressAction, InterFaceType.SingleDownLoad);
            // Online, the URL is registered as a URL-type task and fetched with style NONE; the
            // result is forwarded after the final progress report, and null results are dropped.
            _fileMgr.GetFileByUrl(taskID, resCacheFileId, url, (data) =>
            {
                if (data != null)
                {
                    ProgressCheck.ProgressSingleGet(progressAction, data.Error, taskID);
                    if (finished != null)
                    {
                        finished(data);
                    }
                }
            }, isAlwaysDown, true, ResStyle.NONE, progressAction);
            return taskID;
        }

        /// <summary>
        /// 获取单个模型。当没有指定的LOD级别时 则获取当前能够获取到的最低等级 
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <param name="lodValue"></param>
        public string GetAssetFileWithLod(string resourceId, LODValue lodValue, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false, string category = "", bool important = true)
        {
            // Same flow as GetAssetFile with an ID, but the caller's LOD and important flag are
            // passed through instead of LOD0 and true.
            string taskID = System.Guid.NewGuid().ToString();
            DownloadModel model = new DownloadModel(resourceId, lodValue, ResStyle.NONE, category);
            string modelID = System.Guid.NewGuid().ToString();
            model.Id = modelID;
            DownloadQueueMgr.Instance.AddDownLoadObject(taskID, modelID, ResType.FILE, model, progressAction, InterFaceType.SingleDownLoad);
            _fileMgr.GetAssetFilePrivate(taskID, model, (finish) =>
            {
                if (finish != null)
                {
                    ProgressCheck.ProgressSingleGet(progressAction, finish.Error, taskID);
                    if (finished != null)
                    {
                        finished(finish);
                    }
                }
            }, isAlwaysDown, important, progressAction);
            return taskID;
        }
        #region 任务ID操作接口

        /// <summary>
        /// 根据任务ID 停止下载
        /// </summary>
        /// <param name="taskID">要停止的任务ID</param>
        public void DownloadTaskStop(string taskID, System.Action<bool> stopSuccessAction = null)
        {
            // An empty ID reports false to the callback first, then logs, and never reaches the
            // queue.
            if (string.IsNullOrEmpty(taskID))
            {
                if (stopSuccessAction != null)
                {
                    stopSuccessAction(false);
                }
                MyDebug.Log("传入ID不能为空", LogType.WARRNING);
                return;
            }
            DownloadQueueMgr.Instance.DownloadTaskStop(taskID, stopSuccessAction);
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        /// <param name="taskID">要暂停的任务ID</param>
        public void DownloadTaskPause(string taskID, Action<bool> pauseSuccessAction = null)
        {
            // Same guard as stop; a valid ID is handed to the queue together with
            // pauseSuccessAction.
            if (string.IsNullOrEmpty(taskID))
            {
                MyDebug.Log("传入ID不能为空", LogType.WARRNING);
                if (pauseSuccessAction != null)
                {
                    pauseSuccessAction(false);
                }
                return;
            }
            DownloadQueueMgr.Instance.DownLoadTaskPause(taskID, pauseSuccessAction);
        }

        /// <summary>
        /// 继续下载
        /// 只有暂停下载之后资源才可以继续下载
        /// </summary>
        public void DownloadTaskContinue(string taskID, GetDataFinished finished, Action<ProgressData> callbask = null)
        {
            // Empty ID: the progress callback gets a default ProgressData, and finished gets a
            // ContinueDatas carrying the error text.
            if (string.IsNullOrEmpty(taskID))
            {
                MyDebug.Log("传入ID不能为空", LogType.WARRNING);
                ProgressData s = new ProgressData();
                if (callbask != null)
                {
                    callbask(s);
                }

                ContinueDatas tmpContinueDatas = new ContinueDatas();
                tmpContinueDatas.Error = "传入的任务ID不能为空";
                if (finished != null)
                {
                    finished(tmpContinueDatas);
                }
                return;
            }
            string error = "";
            ProgressData progressData = new ProgressData();
            // The queue returns the paused task to resume, or null together with an error and the
            // current progress. On null, both callbacks receive those values and nothing is
            // resumed.
            TaskItem task = DownloadQueueMgr.Instance.DownLoadTaskContinue(taskID, out error, out progressData);
            if (task == null)
            {
                if (callbask != null)
                {
                    callbask(progressData);
                }
                ContinueDatas tmpContinueDatas = new ContinueDatas();
                tmpContinueDatas.Error = error;
                if (finished != null)
                {
                    finished(tmpContinueDatas);
                }
                return;
            }
            // A task that was found is resumed through ResFileMgr, which takes over both callbacks
            // from here on.
            _fileMgr.TaskDownLoadContinue(task, finished, callbask);
        }

        /// <summary>
        /// 任务ID可以获取到任务操作指针之后，调用该方法获取相应的信息
        /// （在没有回调函数的地方调用此方法来检测信息）
        /// </summary>
        /// <param name="taskID"></param>
        /// <returns></returns>
        public TaskResult GetTaskInfo(string taskID)
        {
            // Polling alternative to callbacks; the answer comes straight from the queue for
            // whatever task the ID names.
            return DownloadQueueMgr.Instance.GetTaskInfo(taskID);
        }

        /// <summary>
        /// 添加进度回调
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        public bool AddProgressListener(string taskID, Action<ProgressData> callbask)
        {
            // This and the listener calls below forward to the queue and return its bool result
            // unchanged; they register or remove callbacks by task ID only.
            return DownloadQueueMgr.Instance.AddProgressListener(taskID, callbask);
        }

        /// <summary>
        /// 移除相应任务的进度回调
        /// </summary>
        /// <param name="taskID"></param>
        public bool RemoveProgressListener(string taskID)
        {
            return DownloadQueueMgr.Instance.RemoveProgressListener(taskID);
        }
        /// <summary>
        /// 添加单个任务的状态更新回调
        /// </summary>
        /// <param name="taskID"></param>
        /// <param name="callbask"></param>
        public bool AddTaskStatusUpdateListener(string taskID, Action<ResDownloadStatus> callbask)
        {
            return DownloadQueueMgr.Instance.AddTaskStatusUpdateListener(taskID, callbask);
        }

        /// <summary>
        /// 移除相应任务的状态更新回调
        /// </summary>
        /// <param name="taskID"></param>
        public bool RemoveTaskStatusUpdateListener(string taskID)
        {
            return DownloadQueueMgr.Instance.RemoveTaskStatusUpdateListener(taskID);
        }

        /// <summary>
        /// 添加任务的网速回调
        /// </summary>
        /// <param name="taskID"></param>
        public bool AddTaskNetSpeedListener(string taskID, Action<double> callBack)
        {
            return DownloadQueueMgr.Instance.AddNetSpeedUpdateListener(taskID, callBack);
        }

        /// <summary>
        /// 移除任务的网速回调
        /// </summary>
        /// <param name="taskID"></param>
        public bool RemoveTaskNetSpeedListener(string taskID)
        {
            return DownloadQueueMgr.Instance.RemoveNetSpeedListener(taskID);
        }

        /// <summary>
        /// 获取整个下载队列下载的网速
        /// </summary>
        /// <returns></returns>
        public void GetDownloadNetSpeed(Action<long> netSpeedAction)
        {
            // A null callback is ignored; otherwise the speed meter is asked to deliver the total
            // downloaded byte size through netSpeedAction.
            if (netSpeedAction != null)
            {
                NetSpeedCalculate.Instance.GetAllDownLoadByteSize(netSpeedAction);
            }
        }
        #endregion

        /// <summary>
        /// 计算模型集合的尺寸
        /// </summary>
        /// <param name="listModels"></param>
        public void GetFilesSize(List<DownloadModel> listModels, GetFileBytesFinished callBack)
        {
            // Empty input still calls back, with a size of 0, the error text and an empty
            // per-model list.
            if (listModels == null || listModels.Count == 0)
            {
                string ErrorInfo = "传入的参数不能为空";
                MyDebug.Log(ErrorInfo, LogType.WARRNING);
                List<SingleModelSize> tmpDic = new List<SingleModelSize>();
                FilesByteSize tmpFilesByteSize = new FilesByteSize(0, ErrorInfo, tmpDic);
                if (callBack != null)
                {
                    callBack(tmpFilesByteSize);
                    return;
                }
                return;
            }
            _fileMgr.GetFilesTotalSize(listModels, callBack);
        }

        /// <summary> 
        /// 加载资源
        /// </summary>
        /// <param name="type">文件类型（有UnityAssetsBundle，NormalTextAsset，JsonTextAsset，NormalPng，NormalJpg, Texture2D）</param>
        /// <param name="resourceId">文件ID</param>
        /// <param name="dgLoadFinished">加载完成回调</param>
        /// <param name="progressAction">加载进度回调</param>
        /// <param name="isAlwaysNew">是否强制获取最新</param>
        public void LoadResWithLod(LoaderResType type, string resourceId, LODValue lod, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null, bool isAlwaysNew = false, string category = "", bool important = true)
        {
            // Builds the load request with the caller's LOD, category, isAlwaysNew and important
            // flag, then takes the same lookup path as every other LoadRes overload.
            LoadData loadData = new LoadData(type, resourceId, lod, ResStyle.NONE, important, category, isAlwaysNew, dgLoadFinished, progressAction, false);
            LoadResPrivate(loadData);
        }

        /// <summary>
        /// 加载资源（LOD0等级）
        /// </summary>
        /// <param name="type">文件类型（有UnityAssetsBundle，NormalTextAsset，JsonTextAsset，NormalPng，NormalJpg, Texture2D）</param>
        /// <param name="resourceId">文件ID</param>
        /// <param name="dgLoadFinished">加载完成回调</param>
        /// <param name="progressAction">加载进度回调</param>
        /// <param name="isAlwaysNew">是否强制获取最新</param>
        public void LoadRes(LoaderResType type, string resourceId, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null, bool isAlwaysNew = false, string category = "")
        {
            // LOD0 overload; unlike LoadResWithLod, it passes false where that method passes
            // important.
            LoadData loadData = new LoadData(type, resourceId, LODValue.LOD0, ResStyle.NONE, false, category, isAlwaysNew, dgLoadFinished, progressAction, false);
            LoadResPrivate(loadData);
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        /// <param name="loadData">基于"本地缓存路径"的资源加载</param>
        /// <param name="dgLoadFinished">加载资源完成的回调函数</param>
        /// <param name="progressAction">加载进度的回调函数</param>
        public void LoadRes(LoadData loadData, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // Callbacks given here replace the ones stored in loadData only when they are
            // non-null, so a LoadData prepared with its own callbacks keeps them.
            if (loadData != null)
            {
                if (dgLoadFinished != null)
                {
                    loadData.DgLoadFinished = dgLoadFinished;
                }
                if (progressAction != null)
                {
                    loadData.ProgressAction = progressAction;
                }
            }
            LoadResPrivate(loadData);
        }

        /// <summary>
        /// 加载资源公共方法
        /// </summary>
        /// <param name="loadData"></param>
        private void LoadResPrivate(LoadData loadData)
        {
            // A null request is dropped without calling anyone back.
            if (loadData == null)
            {
                return;
            }
            // The local path is resolved from the request's ID, category, LOD, style and
            // exact-match setting, with platform and version left empty; no download is started
            // here, so a resource that is not in the cache fails.
            string localPath = _fileMgr.GetFilePathByResourceId(loadData.ResourceId, loadData.Category, "", "", loadData.Lod, loadData.resStyle, loadData.ExactMatch);
            if (string.IsNullOrEmpty(localPath))
            {
                // The failure callback gets a ResLoaderData whose errorMsg names the ID, LOD and
                // style, and a 0 progress report then follows.
                ResLoaderData resLoaderData = new ResLoaderData();
                string tmpErrorMsg = string.Format("（加载资源)资源工厂本地找不到指定的资源文件 ID[{0}] Lod[{1}] Style[{2}]（可能原因：还没下载此资源）", loadData.ResourceId, loadData.Lod, loadData.resStyle);
                MyDebug.Log(tmpErrorMsg, LogType.ERROR);
                resLoaderData.errorMsg = tmpErrorMsg;
                if (loadData != null && loadData.DgLoadFinished != null)
                {
                    loadData.DgLoadFinished(resLoaderData);
                }
                //终结上一次的加载
                if (loadData.ProgressAction != null)
                {
                    loadData.ProgressAction(new LoadProgress(() => { return 0; }));
                }
                return;
            }
            // The resolved path is stored on the request before ResloaderMgr takes it over.
            loadData.Path = localPath;
            ResloaderMgr.Instance.LoadResource(loadData);
        }

        /// <summary>
        /// 加载Logo文件
        /// </summary>
        /// <param name="model"></param>
        /// <param name="dgLoadFinished"></param>
        /// <param name="progressAction"></param>
        public void LoadLogo(LogoModel model, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // Null models and IDs that IsGuid rejects get dgLoadFinished(null) rather than an
            // error object, plus a 0 progress report.
            if (model == null || !_fileMgr.IsGuid(model.ResourceID))
            {
                MyDebug.Log("传入参数不正确(GUID 不符合规范)", LogType.WARRNING);
                if (dgLoadFinished != null)
                {
                    dgLoadFinished(null);
                }
                if (progressAction != null)
                {
                    LoadProgress tmp = new LoadProgress(() => { return 0; });
                    progressAction(tmp);
                }
                return;
            }
            // Only a logo already on disk loads: the path comes from the logo model, and the
            // request is built as an LOD0 Texture2D load carrying the model's isAlwaysNew.
            string localPath = _fileMgr.GetLogoPathByModel(model);
            if (string.IsNullOrEmpty(localPath))
            {
                ResLoaderData resLoaderData = new ResLoaderData();
                string tmpErrorMsg = string.Format("(加载缩略)找不到指定的资源文件 ID[{0}] Lod[{1}] Type[{2}] Camera[{3}](可能原因：还没下载)", model.ResourceID, model.SizeValue.ToString(), model.MultiLogoType.ToString(), model.CameraPosition.ToString());
                MyDebug.Log(tmpErrorMsg, LogType.ERROR);
                resLoaderData.errorMsg = tmpErrorMsg;
                if (dgLoadFinished != null)
                {
                    dgLoadFinished(resLoaderData);
                }
                //终结上一次的加载
                if (progressAction != null)
                {
                    LoadProgress tmp = new LoadProgress(() => { return 0; });
                    progressAction(tmp);
                }
                return;
            }
            LoadData loadData = new LoadData(LoaderResType.Texture2D, model.ResourceID, LODValue.LOD0, ResStyle.NONE, false, "", model.isAlwaysNew, dgLoadFinished, progressAction, false);
            loadData.Path = localPath;
            ResloaderMgr.Instance.LoadResource(loadData);

        }

        /// <summary>
        /// 基于本地路径加载（影视本地的共件  真人等需求根据路径取加载）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="localPath"></param>
        /// <param name="dgLoadFinished"></param>
        /// <param name="progressAction"></param>
        /// <param name="isAlwaysNew"></param>
        public void LoadResByPath(LoaderResType type, string localPath, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null, bool isAlwaysNew = false)
        {
            // Loads straight from a given file path without consulting the cache index; only an
            // empty path is checked here.
            if (string.IsNullOrEmpty(localPath))
            {
                ResLoaderData resLoaderData = new ResLoaderData();
                string tmpErrorMsg = "传入的资源文件路径不能为空";
                MyDebug.Log(tmpErrorMsg, LogType.WARRNING);
                resLoaderData.errorMsg = tmpErrorMsg;
                if (dgLoadFinished != null)
                {
                    dgLoadFinished(resLoaderData);
                }
                if (progressAction != null)
                {
                    LoadProgress tmp = new LoadProgress(() => { return 0; });
                    progressAction(tmp);
                }
                return;
            }
            LoadData loadData = new LoadData(type, localPath, false, dgLoadFinished, progressAction, isAlwaysNew, false);
            ResloaderMgr.Instance.LoadResource(loadData);
        }

        /// <summary>
        /// 批量加载存在于本地有效的资源
        /// </summary>
        /// <param name="loadDatas">加载文件数据集合</param>
        /// <param name="dgLoadFinished">加载完成回调函数集合</param>
        /// <param name="progressAction">加载进度回调函数</param>
        public void LoadResList(List<LoadData> loadDatas, LoadAssetsFinish dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // A null list is answered with null and a 0 progress report. An empty list starts
            // nothing, so dgLoadFinished is never called for it.
            if (loadDatas == null)
            {
                if (dgLoadFinished != null)
                {
                    dgLoadFinished(null);
                }
                if (progressAction != null)
                {
                    LoadProgress tmp = new LoadProgress(() => { return 0; });
                    progressAction(tmp);
                }
                return;
            }
            int index = 0;
            List<ResLoaderData> resLoaderDatas = new List<ResLoaderData>();
            // Each item's own completion callback is replaced by a shared counter. Results collect
            // in completion order, and dgLoadFinished fires once the count reaches the list size.
            // Items missing from the cache fail synchronously inside LoadResPrivate, so they still
            // advance the count.
            foreach (LoadData item in loadDatas)
            {
                item.DgLoadFinished = (ResLoaderData ob) =>
                {
                    ++index;
                    resLoaderDatas.Add(ob);
                    if (index >= loadDatas.Count)
                    {
                        if (dgLoadFinished != null)
                        {
                            dgLoadFinished(resLoaderDatas);
                        }
                    }
                };
                LoadResPrivate(item);
            }
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="dgLoadFinished"></param>
        /// <param name="progressAction"></param>
        public void LoadScene(string resourceId, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // Builds an LOD0 UnityScene request with no category, then resolves it in the cache
            // like any other file.
            LoadData loadData = new LoadData(LoaderResType.UnityScene, resourceId, LODValue.LOD0, ResStyle.NONE, true, "", false);
            LoadScenePrivate(loadData, dgLoadFinished, progressAction);
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="model"></param>
        /// <param name="dgLoadFinished"></param>
        /// <param name="progressAction"></param>
        public void LoadScene(LoadData model, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            // The callbacks are stored on the model and also passed on; LoadScenePrivate uses the
            // passed ones.
            model.DgLoadFinished = dgLoadFinished;
            model.ProgressAction = progressAction;
            LoadScenePrivate(model, dgLoadFinished, progressAction);
        }

        /// <summary>
        /// 加载场景 
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="lod"></param>
        /// <param name="dgLoadFinished"></param>
        /// <param name="progressAction"></param>
        public void LoadSceneWithLod(string resourceId, LODValue lod, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction = null)
        {
            LoadData loadData = new LoadData(LoaderResType.UnityScene, resourceId, lod, ResStyle.NONE, true, "", false);
            LoadScenePrivate(loadData, dgLoadFinished, progressAction);
        }

        private void LoadScenePrivate(LoadData model, DelegateLoadFinished dgLoadFinished, Action<LoadProgress> progressAction)
        {
            // Scenes are looked up in the cache exactly as in LoadResPrivate, but a miss reports
            // only "localPath is null", and a hit goes to ResloaderMgr.LoadScene with the bare
            // path.
            string localPath = _fileMgr.GetFilePathByResourceId(model.ResourceId, model.Category, "", "", model.Lod, model.resStyle, model.ExactMatch);
            if (string.IsNullOrEmpty(localPath))
            {
                ResLoaderData resLoaderData = new ResLoaderData();
                resLoaderData.errorMsg = "localPath is null";
                if (dgLoadFinished != null)
                {
                    dgLoadFinished(resLoaderData);
                }
                if (progressAction != null)
                {
                    LoadProgress tmp = new LoadProgress(() => { return 0; });
                    progressAction(tmp);
                }
                return;
            }
            ResloaderMgr.Instance.LoadScene(localPath, dgLoadFinished, progressAction);
        }

        public GameObject GetSceneRootObj(Scene scene)
        {
            // Forwards to SceneMgr for a scene that is already loaded; this method and
            // SetSceneActive add no checks of their own.
            return SceneMgr.GetSceneRootObj(scene);
        }

        public bool SetSceneActive(Scene scene)
        {
            return SceneMgr.SetSceneActive(scene);
        }

        /// <summary>
        /// 刷新缓存
        /// </summary>
        public void RefreshCache()
        {
            _fileMgr.RefreshCache();
        }

        /// <summary>
        /// 运行时重设缓存路径
        /// </summary>
        /// <param name="strCachePath">缓存目录</param>
        public void ResetCachePath(string strCachePath)
        {
            // Empty input is refused. A switch happens only when a cache root is already set and
            // the raw new string differs from it.
            if (string.IsNullOrEmpty(strCachePath))
            {
                MyDebug.Log("传入参数不能为空", LogType.WARRNING);
                return;
            }
            //和原来（即初始化时的参数）的不一样的时候，才切换
            if (!string.IsNullOrEmpty(mCachePath) && mCachePath.CompareTo(strCachePath) != 0)
            {
                // The comparison above runs on the raw string before normalisation, so "D:\cache"
                // and a stored "D:/cache/" count as different and lead into this switch.
                strCachePath = CheckCachePath(strCachePath);
                if (string.IsNullOrEmpty(strCachePath))
                {
                    return;
                }
                if (_fileMgr != null)
                {
                    // ResFileMgr moves to the new root first, then the local file cache manager is
                    // rebound to the _cacheMgr it now exposes, then SqlClient reopens the database
                    // under the new path, and mCachePath is updated last.
                    _fileMgr.ChangeCachePath(strCachePath, mDbName);
                    _localFileCacheMgr.SetFileCacheMgr(_fileMgr._cacheMgr);

                    SqlClient.Instance.ReInit(strCachePath, mDbName);

                    this.mCachePath = strCachePath;
                }
            }
        }

        /// <summary>
        /// 删除本地与传入的共件信息相匹配的共件
        /// （isAlwaysNew字段 默认为false）
        /// </summary>
        /// <param name="modelInfo"></param>
        /// <returns></returns>
        public bool DelFileCacheWithInfo(BasicModel modelInfo)
        {
            // Matching rules, including exact matching, are left to ResFileMgr; the result is its
            // success flag.
            return _fileMgr.DelFileCachePrivate(modelInfo);
        }

        /// <summary>
        /// 重载接口
        /// </summary>
        /// <param name="modelInfo"></param>
        /// <returns></returns>
        public Dictionary<BasicModel, bool> DelFileCacheWithInfo(List<BasicModel> modelInfo)
        {
            Dictionary<BasicModel, bool> dicResult = new Dictionary<BasicModel, bool>();
            // Null or empty input returns an empty dictionary, not null.
            if (modelInfo == null || modelInfo.Count == 0)
            {
                MyDebug.Log("You Input is null", LogType.WARRNING);
                return dicResult;
            }
            // Duplicates by Equals are removed from the caller's own list. The inner scan runs
            // from the end, so RemoveAt does not shift items still to be compared: [A, B, A]
            // becomes [A, B].
            for (int i = 0; i < modelInfo.Count; ++i)
            {
                for (int j = modelInfo.Count - 1; j > i; --j)
                {
                    if (modelInfo[i].Equals(modelInfo[j]))
                    {
                        modelInfo.RemoveAt(j);
                    }
                }
            }
            for (int i = 0; i < modelInfo.Count; ++i)
            {
                bool b = _fileMgr.DelFileCachePrivate(modelInfo[i]);
                // Each remaining model is deleted once and mapped to its own success flag.
                if (!dicResult.ContainsKey(modelInfo[i]))
                {
                    dicResult.Add(modelInfo[i], b);
                }
            }
            return dicResult;
        }

        /// <summary>
        /// 删除LOGO
        /// </summary>
        /// <param name="model"></param>
        public bool DelLogoRes(LogoModel model)
        {
            return _fileMgr.DelLogoRes(model);
        }

        /// <summary>
        /// 获取缓存路径
        /// </summary>
        /// <param name="CacheType"></param>
        /// <returns></returns>
        public string GetCachePath(CachePath CacheType = CachePath.NONE)
        {
            // CachePath.NONE returns the root set by Init or ResetCachePath, and other values ask
            // ResFileMgr for that sub-cache. Both give "" with a warning when no root is set.
            string tmpPath = "";
            if (!string.IsNullOrEmpty(mCachePath))
            {
                if (CacheType == CachePath.NONE)
                {
                    tmpPath = mCachePath;
                }
                else
                {
                    tmpPath = _fileMgr.GetCachePath(CacheType);
                }
            }
            else
            {
                MyDebug.Log("缓存根目录不能为空", LogType.WARRNING);
            }
            return tmpPath;
        }

        /// <summary>
        /// 根据ResourceId、类型、平台、版本获取文件的本地路径
        /// （LOGO 单资源等特殊资源除外）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="category"></param>
        /// <param name="platform"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public string GetFilePathByResourceId(string resourceId, string category = "", string platform = "", string version = "")
        {
            // Fixed to LOD0, style NONE and non-exact matching; only the ID, category, platform
            // and version come from the caller.
            return _fileMgr.GetFilePathByResourceId(resourceId, category, platform, version, LODValue.LOD0, ResStyle.NONE, false);
        }

        /// <summary>
        /// 根据单个缩略信息获取路径
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetLogoPathByModel(LogoModel model)
        {
            // Rejects null models, empty IDs and IDs that IsGuid refuses, returning "" in each
            // case, before asking ResFileMgr for the path.
            if (model == null || string.IsNullOrEmpty(model.ResourceID))
            {
                MyDebug.Log("传入的参数（GUID）不能为空", LogType.WARRNING);
                return "";
            }
            if (!_fileMgr.IsGuid(model.ResourceID))
            {
                MyDebug.Log("资源ID格式不规范", LogType.WARRNING);
                return "";
            }
            return _fileMgr.GetLogoPathByModel(model);
        }

        /// <summary>
        /// 根据缩略信息集合获取路径集合
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public List<string> GetLogoPathByModel(List<LogoModel> models)
        {
            List<string> paths = new List<string>();
            if (models == null || models.Count == 0)
            {
                MyDebug.Log("传入的参数（GUID）不能为空", LogType.WARRNING);
                return paths;
            }
            // One entry per input, in order; invalid models produce "" entries instead of being
            // skipped.
            for (int i = 0; i < models.Count; ++i)
            {
                paths.Add(GetLogoPathByModel(models[i]));
            }
            return paths;
        }
        /// <summary>
        /// 根据共件信息获取文件的本地路径（LOD0 等级 特殊资源除外）
        /// </summary>
        /// <param name="modelInfo"></param>
        /// <returns></returns>
        public string GetFilePathWithInfo(BasicModel modelInfo)
        {
            // Checked like GetLogoPathByModel; then every field of the model, including LOD, style
            // and exact match, is used for the lookup.
            if (modelInfo == null)
            {
                MyDebug.Log("传入参数为空", LogType.WARRNING);
                return "";
            }
            if (!_fileMgr.IsGuid(modelInfo.ResourceId))
            {
                MyDebug.Log("传入GUID不合法", LogType.WARRNING);
                return "";
            }
            return _fileMgr.GetFilePathByResourceId(modelInfo.ResourceId, modelInfo.Category, modelInfo.Platform, modelInfo.Version, modelInfo.Lod, modelInfo.resStyle, modelInfo.ExactMatch);
        }

        /// <summary>
        /// 根据共件信息集合获取文件的本地路径集合（LOD0 等级 特殊资源除外）
        /// </summary>
        /// <param name="models"></param>
        /// <returns></returns>
        public List<string> GetFilePathWithListInfo(List<BasicModel> models)
        {
            List<string> list = new List<string>();
            // Empty input returns null here, unlike the logo variant, which returns an empty list.
            if (models == null || models.Count == 0)
            {
                MyDebug.Log("You Input is null", LogType.WARRNING);
                list = null;
                return list;
            }
            for (int i = 0; i < models.Count; ++i)
            {
                string result = _fileMgr.GetFilePathByResourceId(models[i].ResourceId, models[i].Category, models[i].Platform, models[i].Version, models[i].Lod, models[i].resStyle, models[i].ExactMatch);
                list.Add(result);
            }
            return list;
        }

        /// <summary>
        /// 清理全部缓存数据和缓存文件
        /// </summary>
        public void ClearCaches()
        {
            // Clears the index data and then the files for every cache type; CleanCacheFiles also
            // calls CleanCacheDate itself, so the data step runs twice.
            CleanCacheDate(CachePath.NONE);
            CleanCacheFiles(CachePath.NONE);
        }

        /// <summary>
        /// 关闭缓存
        /// </summary>
        public void CloseCache()
        {
            _fileMgr.CloseCache();
        }

        /// <summary>
        /// 获取本地资源文件的MD5
        /// </summary>
        /// <param name="resID">资源ID</param>
        /// <returns></returns>
        public string GetLocalResFileMd5(string resID)
        {
            // The MD5 comes from the local file cache manager's records for that resource ID.
            return _localFileCacheMgr.GetResMD5(resID);
        }

        /// <summary>
        /// 清理缓存数据
        /// </summary>
        /// <param name="type">缓存类型</param>
        public void CleanCacheDate(CachePath type = CachePath.NONE)
        {
            // LocalFile data lives in the local file cache manager's own database and is cleared
            // there alone; every other type goes to ResFileMgr.
            if (type == CachePath.LocalFile)
            {
                _localFileCacheMgr.CleanLocalFileDB();
                return;
            }
            _fileMgr.CleanCacheDate(type);
        }

        /// <summary>
        /// 清理缓存文件
        /// </summary>
        /// <param name="type">缓存类型</param>
        public void CleanCacheFiles(CachePath type = CachePath.NONE)
        {
            // For LocalFile, running copy tasks are stopped before their files are removed, and
            // the matching index data is then cleared through CleanCacheDate.
            if (type == CachePath.LocalFile)
            {
                _localFileCacheMgr.StopLocalFileCacheTask();
            }
            _fileMgr.CleanCacheFiles(type);
            CleanCacheDate(type);
        }

        /// <summary>
        /// 清理加载到资源工厂的缓存
        /// 当你下载了较多的模型到资源工厂的时候会占有较多的内存，缓存着这些已经加载的模型
        /// </summary>
        public void ClearAllLoadCache()
        {
            // Drops every loaded asset held by AssetsCacheMgr in memory, whatever its ID.
            AssetsCacheMgr.Instance.RemoveAllCache();
        }

        /// <summary>
        /// 清理加载到资源工厂的缓存(通过ResourceId)
        /// 当你下载了较多的模型到资源工厂的时候会占有较多的内存，缓存着这些已经加载的模型
        /// </summary>
        /// <param name="ResourceID">资源ID</param>
        [Obsolete("该接口已弃用，请使用 ClearLoadCacheByMode")]
        public void ClearLoadCacheByResId(string ResourceID, string lanbetecCategory = "")
        {
            // Resolves the LOD0, style NONE path for the ID and category, then evicts the loaded
            // asset cached under that path.
            string localPath = _fileMgr.GetFilePathByResourceId(ResourceID, lanbetecCategory, "", "", LODValue.LOD0, ResStyle.NONE, false);
            AssetsCacheMgr.Instance.RemoveAssetCache(localPath);
        }

        /// <summary>
        /// 清理资源分配的缓存
        /// 当你下载了较多的模型到资源工厂的时候会占有较多的内存，缓存着这些已经加载的模型
        /// </summary>
        /// <param name="modelInfo"></param>
        public void ClearLoadCacheByMode(BasicModel modelInfo)
        {
            // Checked like the other model calls, then evicts the in-memory asset cached under the
            // model's resolved local path.
            if (modelInfo == null)
            {
                MyDebug.Log("传入参数为空", LogType.WARRNING);
                return;
            }
            if (!_fileMgr.IsGuid(modelInfo.ResourceId))
            {
                MyDebug.Log("传入GUID不合法", LogType.WARRNING);
                return;
            }
            string localPath = _fileMgr.GetFilePathByResourceId(modelInfo.ResourceId, modelInfo.Category, modelInfo.Platform, modelInfo.Version, modelInfo.Lod, modelInfo.resStyle, modelInfo.ExactMatch);
            AssetsCacheMgr.Instance.RemoveAssetCache(localPath);
        }

        /// <summary>
        /// 删除本地预下载的资源
        /// （isAlwaysNew字段 默认为false）
        /// </summary>
        /// <param name="modelInfo"></param>
        public void DelPreDownloadCache(BasicModel modelInfo, Action<bool> callBack)
        {
            // Once ResFileMgr reports, the resource's entry in NetResInfoMgr is deleted before the
            // caller hears the result.
            _fileMgr.DelPreDownloadCache(modelInfo, (finished) =>
            {
                NetResInfoMgr.Instance.DeleteNetInfo(modelInfo.ResourceId);//预下载之后  对于资源中间服务器上的模型信息删除掉
                callBack?.Invoke(finished);
            });
        }


        /// <summary>
        /// 删除指定的缓存
        /// </summary>
        /// <param name="url"></param>
        /// <returns>成功返回true</returns>
        public bool DelUrlCache(string url)
        {
            // Removal goes straight to the cache manager by URL; false is returned while no cache
            // manager exists.
            if (_fileMgr._cacheMgr != null)
            {
                return _fileMgr._cacheMgr.DeleFileByUrl(url);
            }
            return false;
        }

        /// <summary>
        /// 设置缓存的保持时间
        /// </summary>
        /// <param name="num">时间数</param>
        private void SetCacheHoldTime(float num)
        {
            // Negative values are refused. Other values set the static ResCacheMgr.HoldTime, which
            // is shared by everything that reads it.
            if (num < 0)
            {
                MyDebug.Log("设置的缓存保持时间不能小于0秒", LogType.WARRNING);
            }
            else
            {
                ResCacheMgr.HoldTime = (float)num;
            }
        }

        /// <summary>
        /// 将本地的资源文件保存到工厂的本地缓存
        /// </summary>
        /// <param name="resPath">本地的资源文件路径（单个资源）</param>
        /// <param name="finish">本地保存成功之后的回调函数  返回本地存放的文件名和路径键值对</param>
        /// <param name="progressAction">进度的回调函数</param>
        public void SaveLocalResourceToCache(string resPath, AddLocalResourcesFinish finish, Action<float> progressAction = null)
        {
            // Empty input is answered at once with an empty dictionary and the error text, plus
            // progress 0.
            if (string.IsNullOrEmpty(resPath))
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (finish != null)
                {
                    finish(tmpResult, "路径为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            List<BasicModel> fileRes = new List<BasicModel>();
            // An empty result from CheckResPath means the path is accepted; any other value
            // rejects it before anything is copied.
            if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(resPath)))
            {
                fileRes.Add(new BasicModel(resPath, LODValue.LOD0, ResStyle.NONE));
            }
            else
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (finish != null)
                {
                    finish(tmpResult, "资源路径不存在");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            // The private call reports LocalResInfo items, turned here into a map from resource ID
            // to stored path. getDuplicate stays false, and the map is passed on empty when the
            // list is null.
            SaveLocalResourcesToCachePrivate(fileRes, (dicFiles, errInfo) =>     //不获取重复存放的数据
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (dicFiles != null)
                {
                    foreach (LocalResInfo item in dicFiles)
                    {
                        tmpResult.Add(item.m_ResourceId, item.m_filePath);
                    }
                    if (finish != null)
                    {
                        finish(tmpResult, errInfo);
                    }
                }
                else
                {
                    if (finish != null)
                    {
                        finish(tmpResult, errInfo);
                    }
                }
            }, progressAction);
        }

        /// <summary>
        /// 将本地的资源文件保存到工厂的本地缓存
        /// </summary>
        /// <param name="listRes">本地的资源文件路径集合（多个资源）</param>
        /// <param name="finish">本地保存成功之后的回调函数  返回本地存放的文件名和路径键值对</param>
        /// <param name="progressAction">进度的回调函数</param>
        public void SaveLocalResourcesToCache(List<string> listRes, AddLocalResourcesFinish finish, Action<float> progressAction = null)
        {
            if (listRes == null || listRes.Count == 0)
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (finish != null)
                {
                    finish(tmpResult, "路径为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            // Repeated paths are removed first. Rejected paths are then dropped without notice,
            // and if none remain, the private call reports its all-invalid error.
            listRes = listRes.Distinct().ToList();
            List<BasicModel> fileRes = new List<BasicModel>();
            for (int i = 0; i < listRes.Count; ++i)
            {
                if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(listRes[i])))
                {
                    fileRes.Add(new BasicModel(listRes[i], LODValue.LOD0, ResStyle.NONE));
                }
            }
            SaveLocalResourcesToCachePrivate(fileRes, (dicFiles, errInfo) =>
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (dicFiles != null)
                {
                    foreach (LocalResInfo item in dicFiles)
                    {
                        tmpResult.Add(item.m_ResourceId, item.m_filePath);
                    }
                    if (finish != null)
                    {
                        finish(tmpResult, errInfo);
                    }
                }
                else
                {
                    if (finish != null)
                    {
                        finish(tmpResult, errInfo);
                    }
                }
            }, progressAction);
        }

        /// <summary>
        /// 单图片单模型的本地保存（会保存一些信息）
        /// </summary>
        /// <param name="fileRes">资源模型</param>
        /// <param name="finish">结果回调</param>
        /// <param name="progressAction">进度回调</param>
        public void SaveLocalResourceToCacheByModel(BasicModel fileRes, AddLocalResourcesFinishs finish, Action<float> progressAction)
        {
            // The model must carry a file path. That path is checked like a plain one, and a
            // rejected path ends the call with an error and progress 0.
            if (fileRes == null || string.IsNullOrEmpty(fileRes.FilePath))
            {
                Dictionary<string, BasicModel> tmpResult = new Dictionary<string, BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "传入资源路径为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            List<BasicModel> tmpModels = new List<BasicModel>();
            if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(fileRes.FilePath)))
            {
                tmpModels.Add(fileRes);
            }
            else
            {
                Dictionary<string, BasicModel> tmpResult = new Dictionary<string, BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "传入信息有误");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            SaveLocalResourcesToCachePrivate(tmpModels, (resList, errMsg) =>
            {
                Dictionary<string, BasicModel> tmpResult = new Dictionary<string, BasicModel>();
                // The first entry per resource ID wins. Each becomes a new BasicModel built from
                // the stored info, with FilePath set to the stored path.
                foreach (var res in resList)
                {
                    if (!tmpResult.ContainsKey(res.m_ResourceId))
                    {
                        BasicModel tmpModel = new BasicModel(res);
                        tmpModel.FilePath = res.m_filePath;
                        tmpResult.Add(res.m_ResourceId, tmpModel);
                    }
                }
                if (finish != null)
                {
                    finish(tmpResult, errMsg);
                }
            }, progressAction);
        }

        /// <summary>
        /// 批量图片批量模型的本地保存（会保存一些信息）
        /// </summary>
        /// <param name="fileRes"></param>
        /// <param name="finish"></param>
        /// <param name="progressAction"></param>
        public void SaveLocalResourcesToCacheByModel(List<BasicModel> fileRes, AddLocalResourcesFinishs finish, Action<float> progressAction)
        {
            if (fileRes == null || fileRes.Count == 0)
            {
                Dictionary<string, BasicModel> tmpResult = new Dictionary<string, BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "路径全为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            List<BasicModel> tmpModels = new List<BasicModel>();
            for (int i = 0; i < fileRes.Count; ++i)
            {
                // A model is kept only when its path passes CheckResPath and no model equal to it
                // by Equals has already been kept.
                if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(fileRes[i].FilePath)) && !tmpModels.Contains(fileRes[i]))
                {
                    tmpModels.Add(fileRes[i]);
                }
            }
            SaveLocalResourcesToCachePrivate(tmpModels, (resList, errMsg) =>
            {
                Dictionary<string, BasicModel> tmpResult = new Dictionary<string, BasicModel>();
                foreach (var res in resList)
                {
                    if (!tmpResult.ContainsKey(res.m_ResourceId))
                    {
                        BasicModel tmpModel = new BasicModel(res);
                        tmpModel.FilePath = res.m_filePath;
                        tmpResult.Add(res.m_ResourceId, tmpModel);
                    }
                }
                if (finish != null)
                {
                    finish(tmpResult, errMsg);
                }
            }, progressAction);
        }

        /// <summary>
        /// 批量保存本地资源及其信息到缓存
        /// </summary>
        /// <param name="fileRes"></param>
        /// <param name="finish"></param>
        /// <param name="progressAction"></param>
        public void SaveLocalResAndInfoToCache(List<BasicModel> fileRes, LocalResourcesInfoAddFinishs finish, Action<float> progressAction = null)
        {
            if (fileRes == null || fileRes.Count == 0)
            {
                List<LocalResInfo> tmpResult = new List<LocalResInfo>();
                if (finish != null)
                {
                    finish(tmpResult, "路径全为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            List<BasicModel> tmpModels = new List<BasicModel>();
            for (int i = 0; i < fileRes.Count; ++i)
            {
                if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(fileRes[i].FilePath)) && !tmpModels.Contains(fileRes[i]))
                {
                    tmpModels.Add(fileRes[i]);
                }
            }
            // getDuplicate is passed as true, and the caller's callback receives the LocalResInfo
            // list unchanged.
            SaveLocalResourcesToCachePrivate(tmpModels, finish, progressAction, true);
        }

        /// <summary>
        /// 将本地的资源文件保存到工厂的本地缓存
        /// </summary>
        /// <param name="fileRes">本地的资源文件路径集合（多个资源）</param>
        /// <param name="finish">本地保存成功之后的回调函数  返回本地存放的文件名和路径键值对</param>
        /// <param name="progressAction">进度的回调函数</param>
        private void SaveLocalResourcesToCachePrivate(List<BasicModel> fileRes, LocalResourcesInfoAddFinishs finish, Action<float> progressAction, bool getDuplicate = false)
        {
            // The shared isOver flag is reset before anything else, so Update does not end this
            // task's progress entry because of an earlier task's completion.
            _localFileCacheMgr.isOver = false;
            if (fileRes.Count == 0)   //考虑本地保存文件ID相同
            {
                List<LocalResInfo> tmpResult = new List<LocalResInfo>();
                if (finish != null)
                {
                    finish(tmpResult, "全是非法路径");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            string taskID = Guid.NewGuid().ToString();
            if (progressAction != null)
            {
                // The progress callback is keyed by a fresh ID so that Update can poll
                // LocalFileCacheMgr for this copy; Dictionary.Add is safe here because every GUID
                // is new.
                copyProgressDic.Add(taskID, progressAction);
            }
            _localFileCacheMgr.AddLocalResToCache(taskID, fileRes, (files, info) =>
            {
                // Completion raises isOver, which makes Update give every pending copy entry a
                // final 1 and remove it on the next frame.
                _localFileCacheMgr.isOver = true;
                if (finish != null)
                {
                    finish(files, info);
                }
            }, getDuplicate);
        }

        /// <summary>
        /// 从缓存目录导出
        /// </summary>
        /// <param name="listResID">资源ID</param>
        /// <param name="destPath">导出目录</param>
        /// <param name="finish">本地保存成功之后的回调函数 返回本地资源ID列表</param>
        /// <param name="progressAction">进度的回调函数</param>
        public void ExportResFromCache(List<string> listResID, string destPath, ExportCacheFinish finish, Action<float> progressAction)
        {
            // isOver is cleared even when the checks below then fail.
            _localFileCacheMgr.isOver = false;
            if (listResID == null || listResID.Count == 0)
            {
                List<string> tmpResult = new List<string>();
                if (finish != null)
                {
                    finish(tmpResult, "ID列表不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            if (string.IsNullOrEmpty(destPath))
            {
                List<string> tmpResult = new List<string>();
                if (finish != null)
                {
                    finish(tmpResult, "保存目录不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            // The destination is created when missing and gets a trailing slash unless it already
            // ends in either separator: "D:/out" becomes "D:/out/".
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }
            if (!destPath.EndsWith("/") && !destPath.EndsWith(@"\"))
            {
                destPath += @"/";
            }
            // IDs are de-duplicated and empty ones skipped; each remaining ID becomes an LOD0
            // model with style NONE.
            listResID = listResID.Distinct().ToList();
            string taskID = Guid.NewGuid().ToString();
            if (progressAction != null)
            {
                copyProgressDic.Add(taskID, progressAction);
            }
            List<BasicModel> resources = new List<BasicModel>();
            for (int i = 0; i < listResID.Count; ++i)
            {
                if (!string.IsNullOrEmpty(listResID[i]))
                {
                    resources.Add(new BasicModel(listResID[i], LODValue.LOD0, ResStyle.NONE));
                }

            }
            // A null list means failure: the caller gets an empty list and the error, the progress
            // entry is removed at once, and progress is reset to 0. On success, isOver is raised
            // and the exported models are mapped back to their IDs.
            _localFileCacheMgr.ExportResCache(taskID, resources, destPath, (listIDs, errMsg) =>
            {
                if (listIDs != null)
                {
                    _localFileCacheMgr.isOver = true;
                    List<string> listIDsStr = new List<string>();
                    foreach (var item in listIDs)
                    {
                        listIDsStr.Add(item.ResourceId);
                    }
                    if (finish != null)
                    {
                        finish(listIDsStr, errMsg);
                    }
                }
                else
                {
                    List<string> tmpResult = new List<string>();
                    if (finish != null)
                    {
                        finish(tmpResult, errMsg);
                    }
                    if (copyProgressDic.ContainsKey(taskID))
                    {
                        copyProgressDic[taskID] = null;
                        copyProgressDic.Remove(taskID);
                    }
                    if (progressAction != null)
                    {
                        progressAction(0);
                    }
                }
            }, false);
        }

        /// <summary>
        /// 从缓存目录导出
        /// </summary>
        /// <param name="listResID"></param>
        /// <param name="destPath"></param>
        /// <param name="finish"></param>
        /// <param name="progressAction"></param>
        public void ExportResFromCache(List<BasicModel> listResID, string destPath, ExportCacheFinishs finish, Action<float> progressAction)
        {
            _localFileCacheMgr.isOver = false;
            if (listResID == null || listResID.Count == 0)
            {
                List<BasicModel> tmpResult = new List<BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "ID列表不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            if (string.IsNullOrEmpty(destPath))
            {
                List<BasicModel> tmpResult = new List<BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "保存目录不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);
            }
            if (!destPath.EndsWith("/") && !destPath.EndsWith(@"\"))
            {
                destPath += @"/";
            }
            // Duplicates are removed from the caller's list in place by Equals, scanning from the
            // back as in DelFileCacheWithInfo.
            for (int i = 0; i < listResID.Count; ++i)
            {
                for (int j = listResID.Count - 1; j > i; --j)
                {
                    if (listResID[i].Equals(listResID[j]))
                    {
                        listResID.RemoveAt(j);
                    }
                }
            }
            string taskID = Guid.NewGuid().ToString();
            if (progressAction != null)
            {
                copyProgressDic.Add(taskID, progressAction);
            }
            // Same completion handling as the ID overload, except that the exported models are
            // returned as they are and the final argument is true.
            _localFileCacheMgr.ExportResCache(taskID, listResID, destPath, (listIDs, errMsg) =>
            {
                if (listIDs != null)
                {
                    _localFileCacheMgr.isOver = true;
                    if (finish != null)
                    {
                        finish(listIDs, errMsg);
                    }
                }
                else
                {
                    if (progressAction != null)
                    {
                        progressAction(0);
                        if (copyProgressDic.ContainsKey(taskID))
                        {
                            copyProgressDic[taskID] = null;
                            copyProgressDic.Remove(taskID);
                        }
                        if (progressAction != null)
                        {
                            progressAction(0);
                        }
                    }
                    List<BasicModel> tmpResult = new List<BasicModel>();
                    if (finish != null)
                    {
                        finish(tmpResult, errMsg);
                    }
                }
            }, true);
        }

        /// <summary>
        /// 从缓存目录导入
        /// </summary>
        /// <param name="sourcePath">导入目录</param>
        /// <param name="finish">本地导入成功之后的回调函数 返回本地资源ID列表</param>
        /// <param name="progressAction">进度的回调函数</param>
        public void ImportResToCache(string sourcePath, ImportCacheFinish finish, Action<float> progressAction, bool bCover = true)
        {
            // Empty source is answered with an empty list. Otherwise the source folder is
            // normalised with CheckCachePath like a cache root, e.g. "E:\pack" becomes "E:/pack/".
            _localFileCacheMgr.isOver = false;
            if (string.IsNullOrEmpty(sourcePath))
            {
                List<string> tmpResult = new List<string>();
                if (finish != null)
                {
                    finish(tmpResult, "导入目录不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            sourcePath = this.CheckCachePath(sourcePath);
            string taskID = Guid.NewGuid().ToString();
            if (progressAction != null)
            {
                copyProgressDic.Add(taskID, progressAction);
            }
            // The trailing argument passes bCover on as given.
            _localFileCacheMgr.ImportResCache(taskID, sourcePath, (listIDs, errMsg) =>
            {
                // Success raises isOver and passes the imported IDs on. Failure returns an empty
                // list with the error, drops the progress entry and reports 0.
                if (listIDs != null)
                {
                    _localFileCacheMgr.isOver = true;
                    if (finish != null)
                    {
                        finish(listIDs, errMsg);
                    }
                }
                else
                {
                    List<string> tmpResult = new List<string>();
                    if (finish != null)
                    {
                        finish(tmpResult, errMsg);
                    }
                    if (copyProgressDic.ContainsKey(taskID))
                    {
                        copyProgressDic[taskID] = null;
                        copyProgressDic.Remove(taskID);
                    }
                    if (progressAction != null)
                    {
                        progressAction(0);
                    }

                }
            }, bCover);
        }

        /// <summary>
        /// Stops whatever local copy work LocalFileCacheMgr is running. Entries left in
        /// copyProgressDic are cleared by Update only once isOver is set or their progress reaches
        /// 1.
        /// </summary>
        public void StopLocalFileCacheTask()
        {
            _localFileCacheMgr.StopLocalFileCacheTask();
        }
        /// <summary>
        /// Imports only the listed resources from sourcePath; bAccurate and bCover go to
        /// LocalFileCacheMgr unchanged.
        /// </summary>
        public void ImportAppointedResToCache(string sourcePath, List<BasicModel> listResID, ImportResFinish finish, Action<float> progressAction, bool bAccurate = false, bool bCover = true)
        {
            _localFileCacheMgr.isOver = false;
            // An empty source and an empty list end the same way: an empty result list, the error
            // text and progress 0.
            if (string.IsNullOrEmpty(sourcePath) || listResID == null || listResID.Count == 0)
            {
                List<BasicModel> tmpResult = new List<BasicModel>();
                if (finish != null)
                {
                    finish(tmpResult, "导入目录不能为空");
                }
                if (progressAction != null)
                {
                    progressAction(0);
                }
                return;
            }
            // The source folder gets the same separator and trailing-slash normalisation as the
            // cache root.
            sourcePath = this.CheckCachePath(sourcePath);
            string taskID = Guid.NewGuid().ToString();
            if (progressAction != null)
            {
                copyProgressDic.Add(taskID, progressAction);
            }
            _localFileCacheMgr.ImportAppointedResCache(taskID, sourcePath, listResID, (listIDs, errMsg) =>
            {
                // finish is called on both outcomes; a failed import becomes an empty list after
                // its progress entry has been removed and progress reset to 0.
                if (listIDs != null)
                {
                    _localFileCacheMgr.isOver = true;
                }
                else
                {
                    if (copyProgressDic.ContainsKey(taskID))
                    {
                        copyProgressDic[taskID] = null;
                        copyProgressDic.Remove(taskID);
                    }
                    if (progressAction != null)
                    {
                        progressAction(0);
                    }
                    listIDs = new List<BasicModel>();
                }
                if (finish != null)
                {
                    finish(listIDs, errMsg);
                }
            }, bCover, bAccurate);
        }

        /// <summary>
        /// 检查某个共件在本地是否存在
        /// </summary>
        /// <param name="modelInfo"></param>
        /// <returns></returns>
        public bool IsSingleResExsit(BasicModel modelInfo)
        {
            // GetFilePathWithInfo returns "" for null or invalid models, and File.Exists("") is
            // false, so those cases report false.
            string strLocalPath = GetFilePathWithInfo(modelInfo);
            if (File.Exists(strLocalPath))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 检查该模型在缓存管理中是否存在，不检查对应的实体文件
        /// </summary>
        /// <param name="modelInfo">资源模型</param>
        /// <param name="finished">完成后回调</param>
        public void IsCombinResExsit(BasicModel modelInfo, CheckResExistFinish finished)
        {
            // Null models and non-GUID IDs report false at once without touching the cache.
            if (modelInfo == null)
            {
                MyDebug.Log("传入参数为空", LogType.WARRNING);
                if (finished != null)
                {
                    finished(false);
                }
                return;
            }
            if (!_fileMgr.IsGuid(modelInfo.ResourceId))
            {
                MyDebug.Log("传入GUID不合法", LogType.WARRNING);
                if (finished != null)
                {
                    finished(false);
                }
                return;
            }
            // ResFileMgr checks the cache records; the resource's NetResInfoMgr entry is removed
            // before the result is passed on.
            _fileMgr.IsResExist(modelInfo, (finish) =>
            {
                NetResInfoMgr.Instance.DeleteNetInfo(modelInfo.ResourceId);
                if (finished != null)
                {
                    finished(finish);
                }
            });
        }

        /// <summary>
        /// 检查资源是否需要更新，true为需要更新
        /// </summary>
        /// <param name="modelInfo">当前传入的资源模型</param>
        /// <param name="finish">检查结果回调</param>
        public void CheckResIsNeedUpdate(BasicModel modelInfo, CheckResExistFinish finish)
        {
            if (modelInfo == null)
            {
                MyDebug.Log("传入参数为空", LogType.WARRNING);
                if (finish != null)
                {
                    finish(false);
                }
                return;
            }
            // The result is forwarded as it is, true meaning an update is needed, after the
            // NetResInfoMgr entry for the resource has been removed.
            _fileMgr.CheckResNeedUpdate(modelInfo, (IsExits) =>
            {
                NetResInfoMgr.Instance.DeleteNetInfo(modelInfo.ResourceId);
                if (finish != null)
                {
                    finish(IsExits);
                }
            });
        }

        /// <summary>
        /// 预下载
        /// </summary>
        /// <param name="model"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        public string PreDownLoad(DownloadModel model, GetListFilesFinished finished, Action<float> progressAction = null)
        {
            // The caller's model gets a new Id, and the task ID minted here is used for the queue
            // state change; the string returned is whatever ResFileMgr.PreDownLoad returns.
            string taskID = Guid.NewGuid().ToString();
            string resCacheFileId = System.Guid.NewGuid().ToString();
            model.Id = resCacheFileId;
            return _fileMgr.PreDownLoad(taskID, model, (infos) =>
                                             {
                                                 NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                                                 if (infos == true)  //目前没办法区分是预加载中途失败还是窗口切换而取消  
                                                 {
                                                     // The boolean result is mapped onto the queue, true
                                                     // to Success and false to Failded, before the
                                                     // caller's callback runs.
                                                     DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Success, true);
                                                 }
                                                 else
                                                 {
                                                     DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Failded, false);
                                                 }
                                                 if (finished != null)
                                                 {
                                                     finished(infos);
                                                 }
                                             }, (progressData) =>
                                             {
                                                 if (progressAction != null)
                                                 {
                                                     // The ProgressData's progress is narrowed to float
                                                     // for this overload; PreDownload below passes the
                                                     // whole object instead.
                                                     progressAction((float)progressData.progress);
                                                 }
                                             });
        }

        /// <summary>
        /// 预下载(带具体的字符提示信息的接口)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        public string PreDownload(DownloadModel model, GetListFilesFinished finished, Action<ProgressData> progressAction)
        {
            string taskID = Guid.NewGuid().ToString();
            string resCacheFileId = System.Guid.NewGuid().ToString();
            model.Id = resCacheFileId;
            return _fileMgr.PreDownLoad(taskID, model, (infos) =>
            {
                NetResInfoMgr.Instance.DeleteNetInfo(model.ResourceId);
                if (infos == true)  //目前没办法区分是预加载中途失败还是窗口切换而取消  
                {
                    DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Success, true);
                }
                else
                {
                    DownloadQueueMgr.Instance.ChangeTaskState(taskID, ResDownloadStatus.Failded, false);
                }
                if (finished != null)
                {
                    finished(infos);
                }
            }, (progressData) =>
            {
                if (progressAction != null)
                {
                    progressAction(progressData);
                }
            });
        }

        /// <summary>
        /// 获取正在下载的所有临时文件的本地路径
        /// </summary>
        /// <returns></returns>
        public List<String> GetAllCahceTmp()
        {
            return _fileMgr.GetAllCahceTmp();
        }

        #endregion


        #region tool func
        //把场景数据添加到数据库
        private void AddSceneData(string path)
        {
            // Registers an unpacked scene folder in the file cache index. Stored paths are made
            // relative by cutting mCachePath's length off the front, so the folder must lie under
            // the current cache root; a file under D:/cache/ is stored with that prefix removed.
            string strPath = path;
            // The first .assetbundle directly inside the windows subfolder is taken as the scene
            // bundle and recorded under its file name as LOD0, "NONE", "WINDOWS".
            string abWindowsFileTmp = Directory.GetFiles(strPath + @"/windows", "*.assetbundle", SearchOption.TopDirectoryOnly)[0];
            string abWindowsFilesTmpSave = abWindowsFileTmp.Substring(this.mCachePath.Length);
            string abName = Path.GetFileNameWithoutExtension(abWindowsFileTmp);
            _fileMgr._cacheMgr._fileCacheClient.AddFileCache(System.Guid.NewGuid().ToString(), abName, LODValue.LOD0, "NONE", "WINDOWS", abWindowsFilesTmpSave, "", "", true);

            // Every top-level .config file is recorded under its file name with "CONFIG_FILE"
            // where the bundle entry has "NONE".
            string[] fileTmp = Directory.GetFiles(strPath, "*.config", SearchOption.TopDirectoryOnly);
            foreach (var item in fileTmp)
            {
                string fileNameT = Path.GetFileNameWithoutExtension(item);
                string fileSaveT = item.Substring(this.mCachePath.Length);
                _fileMgr._cacheMgr._fileCacheClient.AddFileCache(System.Guid.NewGuid().ToString(), fileNameT, LODValue.LOD0, "CONFIG_FILE", "WINDOWS", fileSaveT, "", "", true);
            }

            // The subfolders lod_0 to lod_2 are scanned recursively when present, and the loop
            // index becomes the LOD value, so files under windows/lod_2 are stored with LOD value
            // 2.
            for (int i = 0; i < 3; ++i)
            {
                string tmpPath = strPath + "/windows" + "/lod_" + i;
                if (Directory.Exists(tmpPath))
                {
                    string[] abFileTmp = Directory.GetFiles(tmpPath, "*.assetbundle", SearchOption.AllDirectories);
                    foreach (var item in abFileTmp)
                    {
                        string fileNameT = Path.GetFileNameWithoutExtension(item);
                        string fileSaveT = item.Substring(this.mCachePath.Length);
                        _fileMgr._cacheMgr._fileCacheClient.AddFileCache(System.Guid.NewGuid().ToString(), fileNameT, (LODValue)i, "NONE", "WINDOWS", fileSaveT, "", "", true);
                    }
                }
            }
        }

        //证书处理
        private bool MyRemoteCertificateValidationCallback(System.Object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Installed as the ServicePointManager callback by the obsolete Init. A host-name
            // mismatch or a missing certificate rejects the connection outright.
            bool isOk = true;
            if ((sslPolicyErrors & (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch | System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            {
                return false;
            }
            // If there are errors in the certificate chain, look at each error to determine the cause.
            if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
            {
                // For each chain status other than unknown revocation, the chain is rebuilt with
                // online revocation checks over the whole chain and a one-minute retrieval
                // timeout. Any failed rebuild makes the result false, while statuses that are only
                // an unknown revocation leave it true.
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
                        bool chainIsValid = chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }

        #endregion

        #region  废弃内容
        /// <summary>
        /// 初始化资源工厂(废弃接口)
        /// </summary>
        /// <param name="csHost">cs服务器域名</param>
        /// <param name="serverHost">NDR服务器域名</param>
        /// <param name="cachePath">本地缓存路径</param>
        /// <param name="isOffline">离线模式需要传入正确的本地路径 结尾可以不加 /</param>
        /// <param name="fiddlerPort">fiddler监听端口号</param>
        [Obsolete("该接口已弃用，请使用只需要传入缓存目录的初始化接口")]
        public void Init(string csHost, string serverHost, string cachePath, bool isOffline = false, string dbName = "ResManagerCache", int fiddlerPort = 0)
        {
            // Unlike the config-driven Init, this one takes the hosts directly, only appends a
            // trailing slash to the cache path, opens SqlClient itself and installs the
            // certificate callback; isInit becomes true in both offline and online mode.
            if (isInit == false)
            {
                if (!cachePath.EndsWith("\\") && !cachePath.EndsWith("/"))
                {
                    cachePath += "/";
                }
                mCachePath = cachePath;
                mCsHost = csHost;
                mServerHost = serverHost;
                mDbName = dbName;
                IsOffline = isOffline;
                _fileMgr.Init(csHost, serverHost, cachePath, dbName, fiddlerPort);
                _localFileCacheMgr.SetFileCacheMgr(_fileMgr._cacheMgr);

                SqlClient.Instance.Init(cachePath, dbName);

                if (IsOffline == false)
                {
                    isInit = true;
                }
                else
                {
                    isInit = true;
                }
                // ServerCertificateValidationCallback is a static property, so it applies to every
                // request in the process that goes through ServicePointManager, not only to this
                // factory's requests.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);
            }
        }
        private delegate void GetHostFinished(string host); //老的Host获取的模式 后来改为文本方式读取，并且可以更改
        /// <summary>
        /// 请求Plugin信息(暂时弃用)
        /// </summary>
        /// <param name="code"></param>
        /// <param name="version"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <param name="isAlwaysDown"></param>
        [Obsolete("该接口已弃用")]
        public string GetPluginFile(string code, string version, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)
        {
            // Returns an empty task ID and starts nothing.
            return "";
        }

        /// <summary>
        /// 将单个本地文件保存到缓存(废弃接口)
        /// </summary>
        /// <param name="localFile"></param>
        /// <param name="finish"></param>
        /// <param name="progressAction"></param>
        [Obsolete("该接口已弃用，可以改为使用 SaveLocalResourceToCache")]
        public void SaveLocalFileToCahce(string localFile, AddLocalResourcesFinish finish, Action<float> progressAction)
        {
            // finish must be non-null, because it is invoked directly. Failures pass it a null
            // dictionary, unlike the replacement method, which passes an empty one.
            if (string.IsNullOrEmpty(localFile))
            {
                finish(null, "路径为空");
                return;
            }
            List<BasicModel> fileRes = new List<BasicModel>();
            if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(localFile)))
            {
                fileRes.Add(new BasicModel(localFile, LODValue.LOD0, ResStyle.NONE));
            }
            else
            {
                finish(null, "资源路径不存在");
                return;
            }
            SaveLocalResourcesToCachePrivate(fileRes, (dicFiles, errInfo) =>
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (dicFiles != null)
                {
                    foreach (LocalResInfo item in dicFiles)
                    {
                        tmpResult.Add(item.m_ResourceId, item.m_filePath);
                    }
                    finish(tmpResult, errInfo);
                    return;
                }
                finish(null, errInfo);
            }, progressAction);
        }

        /// <summary>
        /// 将多个本地文件保存到缓存(废弃接口)
        /// </summary>
        /// <param name="listFiles"></param>
        /// <param name="finish"></param>
        /// <param name="progressAction"></param>
        [Obsolete("该接口已弃用，可以改为使用 SaveLocalResourcesToCache")]
        public void SaveLocalFilesToCahce(List<string> listFiles, AddLocalResourcesFinish finish, Action<float> progressAction)
        {
            if (listFiles == null || listFiles.Count == 0)
            {
                finish(null, "路径全为空");
                return;
            }
            // Same filtering as SaveLocalResourcesToCache, with the same non-null requirement on
            // finish as the single-file version.
            listFiles = listFiles.Distinct().ToList();
            List<BasicModel> fileRes = new List<BasicModel>();
            for (int i = 0; i < listFiles.Count; ++i)
            {
                if (string.IsNullOrEmpty(_localFileCacheMgr.CheckResPath(listFiles[i])))
                {
                    fileRes.Add(new BasicModel(listFiles[i], LODValue.LOD0, ResStyle.NONE));
                }
            }
            SaveLocalResourcesToCachePrivate(fileRes, (dicFiles, errInfo) =>
            {
                Dictionary<string, string> tmpResult = new Dictionary<string, string>();
                if (dicFiles != null)
                {
                    foreach (LocalResInfo item in dicFiles)
                    {
                        tmpResult.Add(item.m_ResourceId, item.m_filePath);
                    }
                    finish(tmpResult, errInfo);
                    return;
                }
                finish(null, errInfo);
            }, progressAction);
        }

        /// <summary>
        /// 该接口给NuGet使用 为了兼容NuGet的目录结构(废弃接口)
        /// </summary>
        /// <param name="moudle">文件的上一层目录（默认ThirdPlugins）</param>
        /// <param name="assetName">文件名（不带文件后缀）</param>
        /// <returns></returns>
        [Obsolete("该接口已弃用， 为了兼容NuGet的目录结构，可以改为使用 LoadThirdPluginsRes(string path)")]
        public static GameObject LoadThirdPluginsRes(string moudle, string assetName)
        {
            // Looks only under the streaming assets path with the module folder; on failure it
            // falls back to Resources at module/assetName.
            string abPathU = GetABPathByMoudle(moudle, assetName);
            if (abPathU.CompareTo("Error") == 0)
            {
                MyDebug.Log("Cant't find the Pcakage", LogType.ERROR);
                return null;
            }
            GameObject prefabU;
            if (File.Exists(abPathU))
            {
                AssetBundle ab = AssetBundle.LoadFromFile(abPathU);
                if (ab != null)
                {
                    UnityEngine.Object obj = ab.LoadAssetAsync(assetName).asset;
                    ab.Unload(false);
                    if (obj != null)
                    {
                        prefabU = Instantiate(obj) as GameObject;
                        if (prefabU != null)
                        {
                            return prefabU;
                        }
                    }
                }
            }
            // The Resources fallback joins module and asset with a slash, e.g.
            // "ThirdPlugins/panel".
            abPathU = GetPrefabPathByMoudle(moudle, assetName);
            prefabU = Resources.Load<GameObject>(abPathU);
            if (prefabU != null)
            {
                GameObject instancePrefab = Instantiate(prefabU);
                if (instancePrefab != null)
                {
                    return instancePrefab;
                }
            }
            MyDebug.Log("ResourceLoadUtils.LoadGameObjectByPath error: cannot be load " + assetName, LogType.ERROR);

            return null;
        }

        /// <summary>
        /// 清理本地临时文件
        /// </summary>
        [Obsolete("该接口已弃用，可以改为使用 CleanCacheFiles")]
        public void ClearTmpLocalFile()
        {
            _localFileCacheMgr.ClearLocalFileDir();
        }

        /// <summary>
        /// 清理网络缓存的文件
        /// 已经废弃
        /// </summary>
        [Obsolete("该接口已弃用，可以改为使用 CleanCacheFiles")]
        public void ClearNetCacheFile()
        {
            _fileMgr.ClearCacheFile();
        }

        /// <summary>
        /// 根据单个模型信息删除指定的本地区共件
        /// （isAlwaysNew字段 默认为false）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        [Obsolete("该接口已弃用， 可以改为使用 DelFileCacheWithInfo")]
        public bool DelFileCache(string resourceId, string category = "", string platform = "", string version = "")
        {
            // Builds an exact-match LOD0 model from the ID and category and deletes it through the
            // same path as DelFileCacheWithInfo.
            BasicModel modelInfo = new BasicModel(resourceId, LODValue.LOD0, ResStyle.NONE, category);
            modelInfo.ExactMatch = true;
            return _fileMgr.DelFileCachePrivate(modelInfo);
        }

        /// <summary>
        /// 删除本地指定的共件（带LOD）
        /// （isAlwaysNew字段 默认为false）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <returns></returns>
        [Obsolete("该接口已弃用， 可以改为使用 DelFileCacheWithInfo")]
        public bool DelFileCacheWithLod(string resourceId, LODValue lod, string category = "", string platform = "", string version = "")
        {
            // Same as DelFileCache, with the caller's LOD in place of LOD0.
            BasicModel model = new BasicModel(resourceId, lod, ResStyle.NONE, category);
            model.ExactMatch = true;
            return _fileMgr.DelFileCachePrivate(model);
        }

        /// <summary>
        /// 获取单个共件（带Style）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="finished"></param>
        /// <param name="progressAction"></param>
        /// <param name="isAlwaysDown"></param>
        [Obsolete("该接口已弃用， 可以改为使用 GetAssetFile(DownloadModel model, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false)")]
        public string GetAssetFileWithStyle(string resourceId, ResStyle resStyle, GetFileFinished finished = null, Action<DownloadProgress> progressAction = null, bool isAlwaysDown = false, string category = "")
        {
            // This older path starts the fetch directly: no model Id is set, nothing is registered
            // with DownloadQueueMgr, and no ProgressCheck report is issued.
            string taskID = System.Guid.NewGuid().ToString();
            DownloadModel model = new DownloadModel(resourceId, LODValue.LOD0, resStyle, category);
            _fileMgr.GetAssetFilePrivate(taskID, model, (finish) =>
            {
                if (finished != null)
                {
                    finished(finish);
                }
            }, isAlwaysDown, true, progressAction);
            return taskID;
        }

        /// <summary>
        /// 获取文件的本地路径（带LOD级别）
        /// </summary>
        /// <param name="resourceId"></param>
        /// <param name="lod"></param>
        /// <param name="category"></param>
        /// <param name="platform"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        [Obsolete("该接口已弃用， 可以改为使用 GetFilePathWithInfo")]
        public string GetFilePathByResourceIdWithLOD(string resourceId, LODValue lod, string category = "", string platform = "", string version = "")
        {
            return _fileMgr.GetFilePathByResourceId(resourceId, category, platform, version, lod, ResStyle.NONE, false);
        }

        /// <summary>
        /// 获取任务进度（已经废弃）
        /// </summary>
        /// <param name="id">对应转化器ID</param>
        /// <returns></returns>
        [Obsolete("该接口已弃用")]
        public float GetDownloadProgress(string id)
        {
            // Always returns 0, whatever the ID.
            return 0;
        }

        /// <summary>
        /// 关闭速度计算器（废弃）
        /// </summary>
        [Obsolete("该接口已弃用")]
        public void CloseSpeedCalculate()
        {

        }

        /// <summary>
        /// 根据任务ID 转接到接口 GetDataFinished 是否能够获取信息
        /// </summary>
        /// <param name="taskID"></param>
        [Obsolete("该接口已弃用")]
        public void GetDownLoadProgress(string taskID, GetProgressIsSuccess isSucces, Action<DownloadProgress> progressAction)
        {
            // Reports failure and a zero progress object at once without looking anything up.
            if (isSucces != null)
            {
                isSucces(false);
            }
            DownloadProgress tmpDownloadProgress = new DownloadProgress(() => { return 0; });
            if (progressAction != null)
            {
                progressAction(tmpDownloadProgress);
            }
        }

        /// <summary>
        /// 停止指定ID下载
        /// </summary>
        /// <param name="id"></param>
        [Obsolete("该接口已弃用， 请使用DownloadTaskStop(string taskID, Action<bool> stopSuccessAction)")]
        public void StopDownloadTask(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                MyDebug.Log("传入ID不能为空", LogType.WARRNING);
                return;
            }
            // Forwards to DownloadTaskStop with a callback that discards the result.
            DownloadQueueMgr.Instance.DownloadTaskStop(id, (bool result) =>
                                                        {

                                                        });
        }

        /// <summary>
        /// 获取所有正在下载的模型资源网速
        /// </summary>
        [Obsolete("该接口已弃用")]
        public long GetAllDownloadSpeed()
        {
            return 0;
        }

        /// <summary>
        /// 根据资源ID 获取缩略图(废弃接口)
        /// </summary>
        /// <param name="resourceId"></param>
        [Obsolete("该接口已弃用，请使用GetLogoPathByModel(LogoModel model)")]
        public string GetLogoPathByResourceId(string resourceId)
        {
            // Builds the default preview logo model, with no camera position or size, for the ID
            // and resolves its path without the GUID check that GetLogoPathByModel applies.
            LogoModel model = new LogoModel(resourceId, LogoType.PartResPreview, CameraPos.NONE, LogoSize.NONE, false);
            return _fileMgr.GetLogoPathByModel(model);
        }
        #endregion
    }
}
