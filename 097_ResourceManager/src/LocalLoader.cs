/*
 * Loads one category of local resources into a shared list of ResRecord entries and serves them to
 * callers through UniRx observables. OnLoadAllRes picks a loader from the settings' category id:
 * materials, textures, GameObjects from an asset bundle, or product folders scanned on disk. Each
 * loader fills listRes and reports the record count. Index-based getters, thumbnail streams and
 * keyword search all read that list. A search also stores its matches in tempSearchCache, so later
 * calls that pass the same keyword index into the filtered list instead. The Shot methods render
 * thumbnails for records that have none, always filling the earliest record still missing one.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using GarreLor;
using CommonUtility;
using LoaderResType = CommonUtility.LoaderResType;
using System.IO;
using System.Linq;
using Capture;

namespace ResourceManager
{
    public class LocalLoader : ILoader
    {
        
        /// <summary>
        /// Set by Init. Exposed through the virtual Flag, which is stamped on every ThumbnailData
        /// and returned as typeFlag.
        /// </summary>
        public int flag;
        public virtual int Flag { get { return flag; } }
        public LocalLoaderSettings m_setting;
        /// <summary>
        /// Maps a search keyword to its matched records. Each search clears it first, so after a
        /// search it holds only that keyword's matches.
        /// </summary>
        public Dictionary<string, List<ResRecord>> tempSearchCache = new Dictionary<string, List<ResRecord>>();
        /// <summary>
        /// The single working list shared by every loader, getter and thumbnail method. Each loader
        /// replaces or refills it, so it reflects only the last load.
        /// </summary>
        public List<ResRecord> listRes = new List<ResRecord>();
        public List<Object> LocalResCache = new List<Object>();
        public LocalLoader(LocalLoaderSettings in_Setting)
        {
            m_setting = in_Setting;
        }
        public void Init(int flag)
        {
            this.flag = flag;
        }
        /// <summary>
        /// Keeps only the group whose key equals categoryName. If the settings return no such
        /// group, listRes ends up empty and the reported count is 0.
        /// </summary>
        private void CacheResToDictionary(string categoryName, List<GameObject> res)
        {
            Dictionary<string, List<GameObject>> dictRes = m_setting.ClassifyObjectResource(res);
            listRes = new List<ResRecord>();
            if (dictRes.ContainsKey(categoryName))
            {
                foreach (var item in dictRes[categoryName])
                {
                    // GameObject records start with a null thumbnail; ShotForLocalGameObject or
                    // ShotForLocalObj can fill it later.
                    listRes.Add(new ResRecord(item.name, item, null, item.name));
                }
            }
        }
        protected void CacheResToDictionary(List<Material> res)
        {
            Dictionary<string, List<Material>> dictRes = m_setting.ClassifyMaterialResource(res);
            // The list is rebuilt once, so the records of every classified group remain.
            listRes = new List<ResRecord>();
            foreach (var item in dictRes)
            {
                foreach (var mat in item.Value)
                {
                    listRes.Add(new ResRecord(mat.name, mat, null, mat.name));
                }
            }
        }
        /// <summary>
        /// Works in two modes, chosen by whether listRes already had records. An empty list makes
        /// every texture its own record, with the texture as both data and thumbnail. A filled
        /// list, for example after LoadMaterials, keeps only textures ending in "_Thumbnail" and
        /// attaches each one to an existing record.
        /// </summary>
        protected void CacheResToDictionary(List<Texture2D> texs)
        {
            Dictionary<string, List<Texture2D>> dictRes = m_setting.ClassifyTextureResource(texs);
            bool hasRecords = listRes.Count > 0;
            if (!hasRecords)
                listRes = new List<ResRecord>();
            foreach (var item in dictRes)
            {
                if (hasRecords)
                {
                    var curListRes = listRes;
                    foreach (var obj in item.Value)
                    {
                        if (obj.name.EndsWith("_Thumbnail"))
                        {
                            // Attaches the texture to the first record whose name contains piece 0
                            // of GetLastSplit on '_' for the texture name. Textures with no
                            // matching record are ignored.
                            var res = curListRes.Find(x => x.name.Contains(obj.name.GetLastSplit('_')[0]));
                            if (res != null)
                            {
                                res.thumbnail = obj;
                                // Renames the thumbnail to the record's name, so the texture and
                                // its record are named alike.
                                res.thumbnail.name = res.name;
                            }
                        }
                    }
                }
                else
                {
                    // The list is rebuilt once before the categories are read, so the textures of
                    // every category become records.
                    foreach (var texture in item.Value)
                    {
                        listRes.Add(new ResRecord(texture.name, texture, texture, texture.name));
                    }
                }
            }
        }
        protected virtual void LoadMaterials(System.IObserver<int> observer)
        {
            var obs = AssetbundleManager.LoadAllAsync<Material>(m_setting.MaterialResPath);
            obs.Subscribe(x =>
            {
                // The verified list is what gets cached and counted, so assets rejected by the
                // settings never become records.
                var res = m_setting.VerifyMaterialResource(x);
                CacheResToDictionary(res);
                observer.OnNext(res.Count);
                // The observer gets one count and then completes, all inside the asset bundle
                // callback, so OnLoadAllRes finishes only after the load ends.
                observer.OnCompleted();
            });
        }
        protected virtual void LoadTextures(System.IObserver<int> observer)
        {
            var obs = AssetbundleManager.LoadAllAsync<Texture2D>(m_setting.TextureResPath);
            obs.Subscribe(x =>
            {
                var res = m_setting.VerifyTextureResource(x);
                CacheResToDictionary(res);
                observer.OnNext(res.Count);
                observer.OnCompleted();
            });
        }
        private void LoadGameObjectRes(string categoryName, System.IObserver<int> observer)
        {
            // The count is read from listRes after caching, so it covers only the chosen category,
            // not everything in the bundle.
            var obs = LoadAllLocalPartResource();
            obs.Subscribe(xx =>
            {
                CacheResToDictionary(categoryName, m_setting.VerifyObjectResource(xx));
                observer.OnNext(listRes.Count);
                observer.OnCompleted();
            });
        }
        /// <summary>
        /// Runs synchronously on the calling thread and expects the layout
        /// ProductResPath/style/item/files. Each item folder becomes one record whose data stays
        /// null until LoadLocalProductData reads its JSON.
        /// </summary>
        protected virtual void LoadEditorProduct(System.IObserver<int> observer)
        {
            listRes.Clear();

            // Runs before the directory scan, because Directory.GetDirectories throws when the
            // path does not exist.
            CommonUtility.CommonUtility.MakeSureFolderExistsInStreamingAssets(CommonUtility.CommonUtility.GetLastSplit(m_setting.ProductResPath, '/')[1]);
            string[] strArr = Directory.GetDirectories(m_setting.ProductResPath);
            for (int i = 0; i < strArr.Length; i++)
            {
                string style = Path.GetFileNameWithoutExtension(strArr[i]);
                string[] furnitureArr = Directory.GetDirectories(strArr[i]);
                for (int j = 0; j < furnitureArr.Length; j++)
                {
                    string furniture = Path.GetFileNameWithoutExtension(furnitureArr[j]);
                    // Folders ending in "_FBX" are skipped and never become records.
                    if (furniture.EndsWith("_FBX"))
                        continue;
                    
                    // The fourth argument is the item folder path. LoadLocalProductData later
                    // lists the files in record.resId to find the JSON.
                    ResRecord record = new ResRecord(furniture, null, null, furnitureArr[j]);
                    string[] fileArr = Directory.GetFiles(furnitureArr[j]);
                    for (int k = 0; k < fileArr.Length; k++)
                    {
                        // Only the first .png or .jpg in the folder is used, because of the break
                        // below.
                        if (fileArr[k].EndsWith(".png") || fileArr[k].EndsWith(".jpg"))
                        {
                            var thumbnailByte = CommonUtility.CommonUtility.GetImageByte(fileArr[k]);
                            Debug.Log(thumbnailByte.Length.ToString().ToYellow());
                            // The 256x256 size is only a starting size, because LoadImage resizes
                            // the texture to the decoded image.
                            Texture2D texture = new Texture2D(256, 256, TextureFormat.RGBA32, false);
                            texture.LoadImage(thumbnailByte);
                            texture.Apply();
                            texture.name = furniture;
                            record.thumbnail = texture;
                            break;
                        }
                    }
                    // Records that fail VerifyResource are logged and left out of listRes.
                    if (!record.VerifyResource())
                    {
                        Debug.LogWarningFormat("The Resource {0} has data is null!{0}", furnitureArr[j]);
                        continue;
                    }
                    listRes.Add(record);
                }
            }
            observer.OnNext(listRes.Count);
            observer.OnCompleted();
        }
        public System.IObservable<List<GameObject>> LoadAllLocalPartResource()
        {

            // The observable produces the list once the asynchronous load-all request for
            // GameObjects in the bundle at ObjectResPath completes.
            var res_ab_request = AssetbundleManager.LoadAssetbundle(m_setting.ObjectResPath).LoadAllAssetsAsync<GameObject>();
            System.IObservable<List<GameObject>> obsCheckABLoaded =
                from res_ab in res_ab_request.AsAsyncOperationObservable()
                select res_ab.allAssets.Cast<GameObject>().ToList();
            return obsCheckABLoaded;
        }

        /// <summary>
        /// Gets the one resource.
        /// </summary>
        /// <returns>The one resource.</returns>
        /// <param name="index">Index.</param>
        /// <param name="type">Type.</param>
        /// <param name="observer">Observer.</param>
        public void OnNextOneRes(int index, LoaderResType type, System.IObserver<ResRecord> observer)
        {
            if (listRes == null)
            {
                Debug.Log("listRes is null!");
                observer.OnCompleted();
            }
            else if (index < listRes.Count)
            {
                // Product records load their JSON on first fetch, so the record passed to OnNext
                // already carries data.
                if (GetCategoryID() == "localProduct")
                    LoadLocalProductData(listRes[index]);

                observer.OnNext(listRes[index]);
                observer.OnCompleted();
            }
        }
        private void LoadLocalProductData(ResRecord record)
        {
            // Already loaded records are left as they are. Otherwise the first .json file in the
            // folder is converted by the settings, and if there is none, data stays null.
            if (record.data == null)
            {
                string[] jsonArr = Directory.GetFiles(record.resId);
                for (int i = 0; i < jsonArr.Length; i++)
                {
                    if (jsonArr[i].EndsWith(".json"))
                    {
                        record.data = m_setting.JsonDataConvert(File.ReadAllText(jsonArr[i]));
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the one resource.
        /// </summary>
        /// <returns>The one resource.</returns>
        /// <param name="index">Index.</param>
        /// <param name="keyword">Keyword.</param>
        /// <param name="type">Type.</param>
        /// <param name="observer">Observer.</param>
        public void OnNextOneRes(int index, string keyword, LoaderResType type, System.IObserver<ResRecord> observer)
        {
            // Indexes into the keyword's filtered list from the last search rather than listRes.
            // Here, index 0 means the first match.
            var curRes = CommonUtility.CommonUtility.FindValue(tempSearchCache, keyword);
            if (curRes == null)
            {
                Debug.Log("listRes is null!");
                observer.OnCompleted();
            }
            else if (index < curRes.Count)
            {
                if (GetCategoryID() == "localProduct")
                    LoadLocalProductData(curRes[index]);
                observer.OnNext(curRes[index]);
                observer.OnCompleted();
            }
        }
        /// <summary>
        /// 预览索引资产纹理
        /// </summary>
        /// <returns>纹理</returns>
        /// <param name="listShowIndex">索引</param>
        /// <param name="observer">Observer.</param>
        public void OnNextResTexture(List<int> listShowIndex, System.IObserver<ThumbnailData> observer)
        {
            if (listRes == null)
            {
                Debug.Log("listRes is null!");
                observer.OnCompleted();
                return;
            }

            // Each item carries its position i within the request and the request's length. For
            // example, with indices [3, 7] and 5 records, one item for record 3 is sent at
            // position 0 of 2, then the loop stops at 7.
            for (int i = 0; i < listShowIndex.Count; i++)
            {
                // The loop stops at the first index past the end, so later in-range indices in the
                // same request are not sent either.
                if (listShowIndex[i] >= listRes.Count)
                    break;
                Texture2D texture = listRes[listShowIndex[i]].thumbnail;
                observer.OnNext(new ThumbnailData(Flag, i, listShowIndex.Count, texture));
            }
            observer.OnCompleted();
        }
        /// <summary>
        /// Gets the resources count.
        /// </summary>
        /// <returns>资产数量.</returns>
        public virtual int OnGetCacheResourcesCount()
        {
            return listRes == null ? 0 : listRes.Count;
        }

        public System.IObservable<ThumbnailData> OnNextResPreviewMatchKeyWord(string keyWord)
        {
            return Observable.CreateSafe<ThumbnailData>(observer =>
            {
                // Clearing first means only the most recent keyword can be resolved by the keyword
                // overloads.
                tempSearchCache.Clear();
                if (listRes == null)
                {
                    observer.OnCompleted();
                    return Disposable.Empty;
                }
                var query = FuzzySearch.Search(keyWord, 
                                           listRes.Select(x=>x.name).ToList(), 0.1);
                // Filters listRes rather than the query, so matches keep listRes order, and the
                // emitted positions line up with the cached tempRes indices.
                var tempRes = listRes.Where(x => query.Contains(x.name)).ToList();
                for (int i = 0; i < tempRes.Count; i++)
                {
                    observer.OnNext(new ThumbnailData(Flag, i, tempRes.Count, tempRes[i].thumbnail));
                }
                tempSearchCache.AddOrReplace(keyWord, tempRes);
                observer.OnCompleted();
                return observer as System.IDisposable ?? Disposable.Empty;
            });
        }
        /// <summary>
        /// Nexts all resource preview.
        /// </summary>
        /// <returns>The all resource preview.</returns>
        /// <param name="listShowIndex">List show index.</param>
        public System.IObservable<ThumbnailData> OnNexAllResPreview(List<int> listShowIndex)
        {
            return Observable.CreateSafe<ThumbnailData>(subOb =>
            {
                // Delegates to OnNextResTexture, so the same stop-at-first-out-of-range rule
                // applies.
                OnNextResTexture(listShowIndex, subOb);
                return subOb as System.IDisposable ?? Disposable.Empty;
            });
        }
        /// <summary>
        /// 查询指定资产路径
        /// </summary>
        /// <returns>The one resource cache path.</returns>
        /// <param name="resID">Res I.</param>
        public string GetOneResCachePath(string resID)
        {
            // Returns the given resID unchanged when some record has that exact name, and null
            // otherwise.
            if (listRes != null && listRes.Find(x => x.name == resID) != null)
            {
                return resID;
            }
            return null;
        }
        /// <summary>
        /// Gets the name of the one object resource.
        /// </summary>
        /// <returns>The one object resource name.</returns>
        /// <param name="index">Index.</param>
        public string GetOneObjectResID(int index, out int typeFlag)
        {
            typeFlag = Flag;
            if (listRes != null)
            {
                // There is no range check, so an index outside listRes throws as List indexing
                // does.
                return listRes[index].name;
            }
            return null;
        }
        /// <summary>
        /// Gets the one object resource ID.
        /// </summary>
        /// <returns>The one object resource ID.</returns>
        /// <param name="index">Index.</param>
        public string GetOneObjectResID(int index,string keyWord, out int typeFlag)
        {
            typeFlag = Flag;
            // Resolves the index against the keyword's search results, so it matches the positions
            // emitted by OnNextResPreviewMatchKeyWord.
            var curListCache = CommonUtility.CommonUtility.FindValue(tempSearchCache, keyWord);
            if (curListCache != null)
            {
                return curListCache[index].name;
            }
            return null;
        }

        /// <summary>
        /// Nexts the one resource by identifier.
        /// </summary>
        /// <returns>The one resource by identifier.</returns>
        /// <param name="resid">Resid.</param>
        public System.IObservable<object> OnNextOneResById(string resid)
        {
            return Observable.CreateSafe<object>(observer =>
            {
                observer.OnNext(FindGameObjectByName(resid));
                observer.OnCompleted();
                return observer as System.IDisposable ?? Disposable.Empty;
            });
        }
        private object FindGameObjectByName(string name)
        {
            return m_setting.FindGameObjectByName(name);
        }
        /// <summary>
        /// Loads the cache resource datas.
        /// </summary>
        /// <returns>The cache resource datas.</returns>
        public System.IObservable<int> OnLoadAllRes()
        {
            return Observable.CreateSafe<int>(observer =>
            {
                string categoryName = GetCategoryID();
                // The order of the checks matters: a category name containing both "Material" and
                // "Texture" loads materials. A name such as "WallDecal" loads textures. Anything
                // not matched and not an editor GameObject category falls through to the
                // product-folder scan.
                if (categoryName.Contains("Material"))
                {
                    LoadMaterials(observer);
                }
                else if (categoryName.Contains("Texture") || categoryName.Contains("Decal"))
                {
                    LoadTextures(observer);
                }
                else if (VerifyIsGameObejct(categoryName))
                {
                    LoadGameObjectRes(categoryName, observer);
                }
                else
                {
                    LoadEditorProduct(observer);
                }
                return observer as System.IDisposable ?? Disposable.Empty;

            });
        }
        /// <summary>
        /// Loads the decorate thubnail.
        /// </summary>
        /// <returns>The decorate thubnail.</returns>
        public System.IObservable<int> OnLoadDecorateThubnail()
        {
            return Observable.CreateSafe<int>(observer =>
            {
                // Loads textures regardless of category. If listRes already holds records, this
                // attaches "_Thumbnail" textures to them instead of adding records.
                LoadTextures(observer);
                return observer as System.IDisposable ?? Disposable.Empty;

            });
        }
        bool VerifyIsGameObejct(string categoryName)
        {
            return m_setting.isEditorGameObject(categoryName);
        }
        /// <summary>
        /// 清除缓存数据
        /// </summary>
        public void ClearCacheData()
        {
            // Only listRes is emptied; tempSearchCache keeps the last search's records.
            listRes.Clear();
        }
        public List<string> GetResIDByIndex(List<int> listIndex)
        {
            List<string> resIDs = new List<string>();
            foreach (var index in listIndex)
            {
                // Indices are not range-checked, so an out-of-range index throws before any list
                // is returned.
                resIDs.Add(listRes[index].name);
            }
            return resIDs;
        }

        public List<ResRecord> GetAllResRecord()
        {
            if (listRes != null)
                return listRes;
            return null;
        }
        public List<ResRecord> GetMatchResRecordWhenSearch(string keyword)
        {
            return CommonUtility.CommonUtility.FindValue(tempSearchCache, keyword);
        }

        public string GetCategoryID()
        {
            return m_setting.CategoryId;
        }
        public void ShotForLocalGameObject()
        {
            var listObj = GetAllShotObj<GameObject>();
            listObj.ForEach(x => ShotForOneGameObject(x));
        }
        /// <summary>
        /// Pairs objects with records by order. GetAllShotObj collects data from thumbnail-less
        /// records in listRes order, and each call fills the earliest record still missing a
        /// thumbnail, so the nth object lands on the nth such record.
        /// </summary>
        void ShotForOneGameObject(GameObject obj)
        {
            var thumb = RuntimePreviewGenerator.GenerateModelPreview(obj.transform, 64, 64, true);
            var curResRecord = listRes.FirstOrDefault(x => x.thumbnail == null);
            thumb.name = curResRecord.name;
            curResRecord.thumbnail = thumb;
        }
        public void ShotForLocalMaterial()
        {
            var listObj = GetAllShotObj<Material>();
            listObj.ForEach(x => ShotForOneMaterial(x));
        }
        void ShotForOneMaterial(Material mat)
        {
            var thumb = RuntimePreviewGenerator.GenerateMaterialPreview(mat, PrimitiveType.Sphere, 64, 64);
            var curResRecord = listRes.FirstOrDefault(x => x.thumbnail == null);
            thumb.name = curResRecord.name;
            curResRecord.thumbnail = thumb;
        }
        /// <summary>
        /// Only Material and GameObject are accepted; any other type logs an error and returns an
        /// empty list. Entries whose data is not a T are added as null.
        /// </summary>
        List<T> GetAllShotObj<T>() where T:class
        {
            if(typeof(T) != typeof(Material) && typeof(T) !=typeof(GameObject))
            {
                Debug.LogError("拍照类型错误！");
                return new List<T>();
            }
            List<T> listMat = new List<T>();
            foreach (var item in listRes)
            {
                if (item.thumbnail == null)
                    listMat.Add(item.data as T);
            }
            return listMat;
        }
        /// <summary>
        /// Shots for local object.
        /// </summary>
        /// <returns>The for local object.</returns>
        public System.IObservable<int> ShotForLocalObj<T>() where T:class
        {
            // Uses the same order-based pairing as ShotForOneGameObject. Each texture goes to the
            // earliest record without a thumbnail, so the shot camera must emit textures in
            // listObj order.
            return Observable.Create<int>(observer =>
            {
                List<T> listObj = new List<T>();
                foreach (var item in listRes)
                {
                    if (item.thumbnail == null)
                        listObj.Add(item.data as T);
                }
                var shotcam = CaptureFactory.CreateShotCam();
                shotcam.ShotForObject<T>(listObj).Subscribe(
                              tex => 
                {
                   listRes.FirstOrDefault(x=>x.thumbnail == null).thumbnail = tex;
                    },
                    e => { Debug.LogError(e); },
                    () => ShotForObjectFinished(shotcam.gameObject, observer));
                return observer as System.IDisposable ?? Disposable.Empty;
            });
        }
        void ShotForObjectFinished(GameObject shotCamObj,System.IObserver<int> observer)
        {
            GameObject.Destroy(shotCamObj);
            observer.OnCompleted();
        }
    }
}
