/*
 * Keeps one shared registry of display templates grouped by track index, loads their preview
 * thumbnails from disk, and spawns, shows, hides and destroys their scene objects. Callers give
 * the asset bundle and preview folders through Init, then fill the registry with LoadTemplateInfos
 * or AddTemplateInfos, which raise TemplateInfoLoaded with whether any track is present. Lookups
 * by track and index yield a TemplateInfo, which GetPreview turns into a cached texture and
 * LoadTemplate turns into an active GameObject. Spawned objects sit under one root object and are
 * tracked in templateGameObjs by ResId; SetTemplateAssetPos places each one and raises
 * TemplateLoaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace DisplayTemplate
{
    public class TemplateManager
    {
        private static object locker = new object();
        private static TemplateManager instance;

        public string AssetBundleFolder;
        public string PreviewFolder;

        /// <summary>
        /// Created lazily with double-checked locking on locker; the inner null test stops two
        /// threads that both passed the outer test from each building a manager. Release sets the
        /// field back to null, so the next access builds a new manager with a new root object.
        /// </summary>
        public static TemplateManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new TemplateManager();
                        }
                    }
                }
                return instance;
            }
        }

        #region Template Info

        /// <summary>
        /// Track index to that track's ordered template list; the position within a list is the
        /// templateIndex used by GetTemplateInfo and GetPreview.
        /// </summary>
        private Dictionary<int, List<TemplateInfo>> dicTrackTemplates = new Dictionary<int, List<TemplateInfo>>();

        public delegate void TemplateInfoLoadedDelegate(bool haveInfos);

        public event TemplateInfoLoadedDelegate TemplateInfoLoaded;

        /// <summary>
        /// Keeps the given dictionary object itself, not a copy. A null or empty argument leaves
        /// the registry empty and the event reports false; passing a dictionary with tracks 0 and 1
        /// reports true. Handlers run while locker is held.
        /// </summary>
        public void LoadTemplateInfos(Dictionary<int, List<TemplateInfo>> DicTrackTemplates)
        {
            lock (locker)
            {
                // Clears the current dictionary first unless it is the argument itself; if that
                // dictionary came from a caller, the caller's copy is emptied too.
                if (!ReferenceEquals(dicTrackTemplates, DicTrackTemplates))
                {
                    dicTrackTemplates.Clear();
                }
                if (DicTrackTemplates != null && DicTrackTemplates.Count > 0)
                {
                    dicTrackTemplates = DicTrackTemplates;
                }

                if (TemplateInfoLoaded != null)
                {
                    if (dicTrackTemplates.Count > 0)
                    {
                        TemplateInfoLoaded.Invoke(true);
                    }
                    else
                    {
                        TemplateInfoLoaded.Invoke(false);
                    }
                }
            }
        }

        /// <summary>
        /// Merges by track: each incoming key ends up mapped to the incoming list, replacing any
        /// existing list for that key, while other tracks stay. Existing {0, 1} plus incoming {1,
        /// 2} gives {0, 1, 2}, with tracks 1 and 2 taken from the argument. The event fires even
        /// for a null or empty argument.
        /// </summary>
        public void AddTemplateInfos(Dictionary<int, List<TemplateInfo>> DicTrackTemplates)
        {
            lock (locker)
            {
                if (DicTrackTemplates != null && DicTrackTemplates.Count > 0)
                {
                    foreach (KeyValuePair<int, List<TemplateInfo>> item in DicTrackTemplates)
                    {
                        if (!dicTrackTemplates.ContainsKey(item.Key))
                        {
                            dicTrackTemplates.Add(item.Key, item.Value);
                        }
                        dicTrackTemplates[item.Key] = item.Value;
                    }
                }

                if (TemplateInfoLoaded != null)
                {
                    if (dicTrackTemplates.Count > 0)
                    {
                        TemplateInfoLoaded.Invoke(true);
                    }
                    else
                    {
                        TemplateInfoLoaded.Invoke(false);
                    }
                }
            }
        }

        /// <summary>
        /// The registry is empty by the time the event is raised, so subscribers here always
        /// receive false.
        /// </summary>
        public void ClearTemplateInfo()
        {
            lock (locker)
            {
                dicTrackTemplates.Clear();
                if (TemplateInfoLoaded != null)
                {
                    if (dicTrackTemplates.Count > 0)
                    {
                        TemplateInfoLoaded.Invoke(true);
                    }
                    else
                    {
                        TemplateInfoLoaded.Invoke(false);
                    }
                }
            }
        }

        /// <summary>
        /// templateIndex must be below the track's list count; only negative values and unknown
        /// tracks are turned into null here.
        /// </summary>
        public TemplateInfo GetTemplateInfo(int trackIndex, int templateIndex)
        {
            TemplateInfo result = null;
            if (dicTrackTemplates != null && templateIndex > -1)
            {
                List<TemplateInfo> infos;
                if (dicTrackTemplates.TryGetValue(trackIndex, out infos))
                {
                    result = infos[templateIndex];
                }
            }
            return result;
        }

        /// <summary>
        /// Scans in list order and returns the first entry with IsDefault set; null when the track
        /// is unknown, its list is null, or nothing is flagged.
        /// </summary>
        public TemplateInfo GetDefaultTemplateInfo(int curTrackIndex)
        {
            TemplateInfo result = null;
            if (dicTrackTemplates != null)
            {
                List<TemplateInfo> infos;
                if (dicTrackTemplates.TryGetValue(curTrackIndex, out infos))
                {
                    if (infos != null)
                    {
                        foreach (TemplateInfo item in infos)
                        {
                            if (item.IsDefault)
                            {
                                result = item;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 for a track that has no entry.
        /// </summary>
        public int GetCurTrackTemplateCount(int curTrackIndex)
        {
            int result = 0;
            List<TemplateInfo> tempTracks = new List<TemplateInfo>();
            if (dicTrackTemplates.TryGetValue(curTrackIndex, out tempTracks))
            {
                result = dicTrackTemplates[curTrackIndex].Count;
            }
            return result;
        }

        /// <summary>
        /// Matches by reference and returns the position within the list holding the object,
        /// whichever track that is; -1 for null or absent. The scan does not stop on a match, so if
        /// one object sits in several lists the last list enumerated decides the value.
        /// </summary>
        public int GetTemplateInfoIndex(TemplateInfo templateInfo)
        {
            int result = -1;
            if (templateInfo != null)
            {
                foreach (List<TemplateInfo> item in dicTrackTemplates.Values)
                {
                    foreach (TemplateInfo info in item)
                    {
                        if (info == templateInfo)
                        {
                            result = item.IndexOf(templateInfo);
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region Template Preview

        /// <summary>
        /// TemplateInfo does not override equality, so cache entries are per object: two infos with
        /// the same ThumbnailResId are cached separately.
        /// </summary>
        private Dictionary<TemplateInfo, Texture> templatePreviews = new Dictionary<TemplateInfo, Texture>();

        /// <summary>
        /// Resolves through GetTemplateInfo, so the track and index rules there apply.
        /// </summary>
        public void GetPreview(int curTrackIndex, int TemplateIndex, System.Action<Texture> callback)
        {
            TemplateInfo templateInfo = GetTemplateInfo(curTrackIndex, TemplateIndex);
            GetPreview(templateInfo, callback);
        }

        /// <summary>
        /// Answers synchronously: the callback runs before this returns, with either the cached
        /// texture or one decoded from PreviewFolder plus ThumbnailResId plus ".png". templateInfo
        /// must be non-null because it is the cache key.
        /// </summary>
        public void GetPreview(TemplateInfo templateInfo, System.Action<Texture> callback)
        {
            Texture texture = null;
            if (templatePreviews.TryGetValue(templateInfo, out texture))
            {
                callback.Invoke(texture);
            }
            else
            {
                // The missing-folder case is only logged; the load below still runs.
                if (string.IsNullOrEmpty(PreviewFolder))
                {
                    Debug.LogError(" # CS:TemplateManager | Func:GetTexture | Info:PreviewFolder is null.It should be Right Path.# ");
                }
                string path = Path.Combine(PreviewFolder, templateInfo.ThumbnailResId + ".png");
                // The whole file is read into one array because LoadImage takes the encoded bytes
                // at once.
                FileStream fileIn = new FileStream(path, FileMode.Open, FileAccess.Read);
                byte[] fileBuffer = new byte[fileIn.Length];
                fileIn.Read(fileBuffer, 0, (int)fileIn.Length);
                fileIn.Close();
                fileIn.Dispose();
                fileIn = null;
                // The 8x8 size is a placeholder that LoadImage replaces with the image's own size;
                // Compress(true) then converts it to a compressed format at high quality, and
                // Apply uploads the result.
                Texture2D tt2d = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                tt2d.LoadImage(fileBuffer);
                tt2d.Compress(true);
                tt2d.Apply();
                // An 8-pixel side is treated as a failed load and is not cached.
                texture = tt2d;
                // Either side being 8 is enough: a 64x8 image fails this test, while a 64x64 one
                // passes and is cached.
                if (texture == null || texture.height == 8 || texture.width == 8)
                {
                    texture = null;
                }
                if (texture != null)
                {
                    templatePreviews[templateInfo] = texture;
                }
                // The callback gets the decoded texture even when the check above rejected it, so
                // a caller can receive an uncached texture with an 8-pixel side.
                callback.Invoke(tt2d);
            }
        }

        /// <summary>
        /// Runs as a Unity coroutine; yielding the WWW pauses it until the request completes.
        /// Unlike GetPreview, it passes null to the callback on a load error or an 8-pixel side.
        /// </summary>
        private IEnumerator GetTexture(TemplateInfo templateInfo, System.Action<Texture> callback)
        {
            if (string.IsNullOrEmpty(PreviewFolder))
            {
                Debug.LogError(" # CS:TemplateManager | Func:GetTexture | Info:PreviewFolder is null.It should be Right Path.# ");
            }
            string path = Path.Combine(PreviewFolder, templateInfo.ThumbnailResId + ".png");
            WWW www;
            if (!path.StartsWith("file://"))
            {
                www = new WWW(string.Format("file://{0}", path));
            }
            else
            {
                www = new WWW(path);
            }
            yield return www;
            Texture texture = null;
            if (string.IsNullOrEmpty(www.error))
            {
                texture = www.texture;
                if (texture == null || texture.height == 8 || texture.width == 8)
                {
                    texture = null;
                }
            }
            if (texture != null)
            {
                templatePreviews[templateInfo] = texture;
            }
            callback.Invoke(texture);
        }

        #endregion

        #region Template OP

        /// <summary>
        /// Parent of every instantiated template, created once in the constructor.
        /// </summary>
        private GameObject DiplayTemplate;//for storage the diplaytemplates
        /// <summary>
        /// ResId to the live scene object for that template; SetTemplateAssetPos adds entries and
        /// the unload and clear methods remove them.
        /// </summary>
        public Dictionary<string, GameObject> templateGameObjs = new Dictionary<string, GameObject>();

        public delegate void TemplateLoadedDelegate(TemplateInfo templateInfo);

        public event TemplateLoadedDelegate TemplateLoaded;

        /// <summary>
        /// Private, so Instance is the only way to obtain a manager; the shared root object is made
        /// here.
        /// </summary>
        private TemplateManager()
        {
            if (DiplayTemplate == null)
            {
                DiplayTemplate = new GameObject("DisplayTemplate");
            }
        }

        /// <summary>
        /// Both folders must be non-empty; otherwise only an error is logged and any earlier values
        /// stay.
        /// </summary>
        public void Init(string assetBundleFolder, string previewFolder)
        {
            if (string.IsNullOrEmpty(assetBundleFolder) || string.IsNullOrEmpty(previewFolder))
            {
                Debug.LogError(" # TemplateManager Init Failed. Info: the resource folder path is null or empty. #");
            }
            else
            {
                AssetBundleFolder = assetBundleFolder;
                PreviewFolder = previewFolder;
            }
        }

        /// <summary>
        /// Loading the template
        /// </summary>
        /// <param name="templateInfo"></param>
        public void LoadTemplate(TemplateInfo templateInfo)
        {
            if (templateInfo == null)
            {
                Debug.LogError("# CS:TemplateManager | Func:LoadTemplate(TemplageInfo) | Info:展板数据丢失 #");
            }
            else
            {
                // Hides every active template except the one already stored for this ResId; with A
                // and B active, loading B hides A and leaves B on.
                foreach (GameObject item in templateGameObjs.Values)
                {
                    if (item.activeSelf)
                    {
                        if (!templateGameObjs.ContainsKey(templateInfo.ResId))
                        {
                            item.SetActive(false);
                        }
                        else if (templateGameObjs[templateInfo.ResId] != item)
                        {
                            item.SetActive(false);
                        }
                    }
                }
                GameObject gameObj = null;
                // A stored object is only re-placed and reactivated; otherwise its bundle is
                // loaded and instantiated.
                if (templateGameObjs.TryGetValue(templateInfo.ResId, out gameObj))
                {
                    SetTemplateAssetPos(gameObj, templateInfo);
                }
                else
                {
                    CreateTemplateAsset(templateInfo);
                }
            }
        }

        /// <summary>
        /// 卸载展板
        /// </summary>
        public void UnloadTemplate(TemplateInfo templateInfo)
        {
            if (templateInfo != null)
            {
                UnloadTemplate(templateInfo.ResId);
            }
        }

        /// <summary>
        /// GameObject.Destroy takes effect at the end of the frame, but the entry is removed now,
        /// so a following LoadTemplate for this ResId builds a fresh object.
        /// </summary>
        public void UnloadTemplate(string ResId)
        {
            if (!string.IsNullOrEmpty(ResId))
            {
                if (templateGameObjs.TryGetValue(ResId, out GameObject gameObj))
                {
                    GameObject.Destroy(gameObj);
                    templateGameObjs.Remove(ResId);
                }
            }
        }

        /// <summary>
        /// 隐藏所有展板
        /// </summary>
        public void HideAllTemplate()
        {
            // Objects are only deactivated and stay in templateGameObjs, so a later LoadTemplate
            // reuses them without reloading the bundle.
            foreach (GameObject item in templateGameObjs.Values)
            {
                if (item.activeSelf)
                {
                    item.SetActive(false);
                }
            }
        }

        public void ClearAllTempalte()
        {
            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws.
            List<string> KeyList = templateGameObjs.Keys.ToList();
            for (int i = 0; i < KeyList.Count; i++)
            {
                string ResId = KeyList[i];
                if (templateGameObjs.TryGetValue(ResId, out GameObject gameObj))
                {
                    templateGameObjs.Remove(ResId);
                    GameObject.Destroy(gameObj);
                }
            }
        }

        /// <summary>
        /// Destroys the tracked objects and drops the singleton; handlers subscribed to this
        /// instance's events are not carried over to the next one.
        /// </summary>
        public void Release()
        {
            ClearAllTempalte();
            if (instance != null)
            {
                instance = null;
            }
        }


        /// <summary>
        /// Returns null when nothing is tracked or the ResId is absent; info must be non-null once
        /// the dictionary has entries.
        /// </summary>
        public GameObject GetTemplateGameObject(TemplateInfo info)
        {
            GameObject result = null;
            if (templateGameObjs != null && templateGameObjs.Count > 0)
            {
                if (templateGameObjs.TryGetValue(info.ResId, out result))
                {
                }
            }
            return result;
        }

        private void CreateTemplateAsset(TemplateInfo info)
        {
            if (string.IsNullOrEmpty(AssetBundleFolder))
            {
                Debug.LogError(" # CS:TemplateManager | Func:CreateTemplateAsset | Info:AssetBundleFolder is null.It should be Right Path.# ");
            }
            else
            {
                // The bundle path is AssetBundleFolder combined with ResId plus ".assetbundle".
                string templatePath = Path.Combine(AssetBundleFolder, info.ResId + ".assetbundle");
                GameObject[] gos = null;
                AssetBundle assetBundle = ND3DPPTCommon.LoadAssetsByAssetBundle.Instance.LoadAB(templatePath, string.Empty);
                if (assetBundle != null)
                {
                    gos = assetBundle.LoadAllAssets<GameObject>();
                }
                else
                {
                    Debug.LogError("ab is null");
                }
                if (gos != null)
                {
                    // Every GameObject asset in the bundle is instantiated under the root and
                    // named after ResId; each goes through SetTemplateAssetPos, so with several
                    // assets the dictionary keeps only the last one and TemplateLoaded fires once
                    // per object.
                    foreach (var item in gos)
                    {
                        GameObject go = GameObject.Instantiate(item, DiplayTemplate.transform);
                        go.name = info.ResId;
                        SetTemplateAssetPos(go, info);
                    }
                }
            }
        }

        private void SetTemplateAssetPos(GameObject obj, TemplateInfo templateInfo)
        {
            if (obj != null && templateInfo != null)
            {
                // Position and rotation are set in world space, while scale is local and so
                // relative to the parent root.
                obj.transform.position = templateInfo.TemplatePosition;
                obj.transform.rotation = Quaternion.Euler(templateInfo.TemplateRotation);
                obj.transform.localScale = templateInfo.TemplateScale;
                obj.SetActive(true);
                // Registering here lets LoadTemplate find the object next time; an existing entry
                // for the same ResId is overwritten.
                templateGameObjs[templateInfo.ResId] = obj;

                // Handlers see the object already active and registered.
                if (TemplateLoaded != null)
                {
                    TemplateLoaded.Invoke(templateInfo);
                }
            }
        }
        #endregion
    }
}
