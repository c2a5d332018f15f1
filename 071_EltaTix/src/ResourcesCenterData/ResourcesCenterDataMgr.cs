/*
 * Serves the resource centre's views from one lazily created instance. List requests go out
 * through ContentManager or, for subject tools and single assets, as direct GETs to EspHost. Every
 * JSON reply passes through ParseJson, which turns a failure into null; then Reply or a specific
 * parser builds a ResourceResultEntity, which Deliver hands back and, when successful, keeps as
 * CurrentResourceResultEntity. Totals are ReactiveProperties set from the replies, so views
 * subscribed to them refresh. Downloads go to HttpDownloadBigFileManager into
 * ResourcesCenter/{subCategory}/{identifier}, and LoadFile finds them again through the
 * RecordDownload records. For subject tools, exercises and word cards, Prepare chains the
 * download, the unzip and the entry page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP;
using EltaTix.ResourcesCenterData.DataModel;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PriviZo.ChapterSelection;
using PriviZo.Network;
using PriviZo.Network.ContentManager;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace EltaTix.ResourcesCenterData
{
    /// <summary>
    /// 资源中心数据
    /// The resource centre's data: the lists of the repository's resources (courseware, e-books, lesson plans, media, 3D
    /// models, subject tools, exercises, word cards) fetched over ContentManager from the configured servers and turned
    /// into ResourceEntity, their totals, the search, thumbnails, and their downloads (HttpDownloadBigFileManager) kept
    /// under the roaming folder.
    /// </summary>
    public class ResourcesCenterDataMgr
    {
        /// <summary>
        /// Created the first time Instance is used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static ResourcesCenterDataMgr _instance;

        public static ResourcesCenterDataMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesCenterDataMgr();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The download and like counts of one resource, filled by UpdateDownloadsAndLikes; counts
        /// missing from the reply stay 0.
        /// </summary>
        public class DownLoadLikeInfo
        {
            public string Identifier;
            public int DownloadCount;
            public int Likes;
        }

        /// <summary>
        /// The 3D model platform's silent sign-in has been done (ShowMoreView signs in once).
        /// </summary>
        public static bool silnetLoginInit = false;

        /// <summary>
        /// Copied from MathDataMgr once, when this type is initialised.
        /// </summary>
        public static string RoamingPath = MathDataMgr.RoamingPath;

        public static string RoamingAndroidPath = Path.Combine(Application.persistentDataPath, Application.productName);

        /// <summary>
        /// Each read creates the folder when it is missing, so callers can write into the returned
        /// path at once; Android uses the persistent data folder instead of the roaming one.
        /// </summary>
        public static string ResourcesCenterDirectoryPath => CreatedDirectory(Path.Combine(PlatformUtility.IsAndroid ? RoamingAndroidPath : RoamingPath, "ResourcesCenter"));

        public static string RecordDownloadDirectoryPath => CreatedDirectory(Path.Combine(PlatformUtility.IsAndroid ? RoamingAndroidPath : RoamingPath, "RecordDownload"));

        public string _searchKeyword = string.Empty;

        /// <summary>
        /// The last list delivered with StatusCode 200; failed replies and word card cache hits
        /// leave it unchanged.
        /// </summary>
        public ResourceResultEntity CurrentResourceResultEntity { get; private set; }

        public List<ResourceTag> SubjectTags { get; private set; } = new List<ResourceTag>();

        /// <summary>
        /// These are set from the replies' callbacks, so a view subscribed to a total refreshes
        /// when that reply arrives.
        /// </summary>
        public ReactiveProperty<int> CourseWareTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> LessoPlanTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> EbookTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> ThreeDTotal { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// UpdateAllTotal never asks for SubjectToolTotal; only an untagged, non-search
        /// LoadSubjectTools sets it.
        /// </summary>
        public ReactiveProperty<int> SubjectToolTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> ImageTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> AudioTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> AnimationTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> VideoTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> BaseExercisesTotal { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<int> ColorfulExercisesTotal { get; } = new ReactiveProperty<int>();

        /// <summary>
        /// Decoded thumbnails by address. Entries are never removed, so each address is loaded
        /// successfully at most once per run.
        /// </summary>
        private readonly Dictionary<string, Texture2D> _thumbnails = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Subject tool totals by tag; a null tag is stored under the empty string.
        /// </summary>
        private readonly Dictionary<string, int> _subjectToolTotals = new Dictionary<string, int>();
        /// <summary>
        /// One result shared by every search. SearchAllResources clears it, and all its callbacks
        /// pass this same object as it fills.
        /// </summary>
        private readonly SearchAllResult _searchAllResult = new SearchAllResult();
        /// <summary>
        /// The last word card page answered with 200, together with the page and words it was asked
        /// for.
        /// </summary>
        private ResourceResultEntity _wordcardCache;
        private bool _downloadInited;

        private ResourcesCenterDataMgr()
        {
        }

        private static string CreatedDirectory(string path)
        {
            // The folder is created only when missing; Directory.CreateDirectory also makes any
            // missing parent folders, so a nested path needs one call.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        #region 初始化与数量

        /// <summary>
        /// The downloads of earlier runs (the records under RecordDownload) are taken up again.
        /// </summary>
        public void InitDownload()
        {
            // However often this is called, RecordDownload.Init runs only once.
            if (_downloadInited)
            {
                return;
            }
            _downloadInited = true;
            RecordDownload.Init(RecordDownloadDirectoryPath, ResourcesCenterDirectoryPath);
        }

        public void Init(bool isChapterSelect)
        {
            InitDownload();
            // Totals are only asked for when a chapter is selected.
            if (isChapterSelect)
            {
                UpdateAllTotal();
            }
        }

        /// <summary>
        /// Every category's total asked again (the chapter changed).
        /// </summary>
        public void UpdateAllTotal()
        {
            // All requests go out at once, and each callback sets its total when its reply
            // arrives, in any order.
            ContentManager content = ContentManager.Instance;
            content.GetCourseWareTotal(x => CourseWareTotal.Value = x);
            content.GetLessoPlanTotal(x => LessoPlanTotal.Value = x);
            content.GetEbookTotal(ChapterDataManager.Instance.TeachingMaterialCode, x => EbookTotal.Value = x);
            content.GetThreeDTotal(x => ThreeDTotal.Value = x);
            content.GetImageTotal(x => ImageTotal.Value = x);
            content.GetVideoTotal(x => VideoTotal.Value = x);
            content.GetAnimationTotal(x => AnimationTotal.Value = x);
            content.GetAudioTotal(x => AudioTotal.Value = x);
            content.GetBaseExercises(x => BaseExercisesTotal.Value = x);
            content.GetColorfulExercises(x => ColorfulExercisesTotal.Value = x);
            // Also refreshes SubjectTags, with no callback.
            RefreshSubjectTags(null);
        }

        public ReactiveProperty<int> GetResourceCount(string type)
        {
            switch (type)
            {
                case "Course": return CourseWareTotal;
                case "LessonPlan": return LessoPlanTotal;
                case "EBook": return EbookTotal;
                case "ThreeModel": return ThreeDTotal;
                case "SubjectTool": return SubjectToolTotal;
                case "Image": return ImageTotal;
                case "Audio": return AudioTotal;
                case "Animation": return AnimationTotal;
                case "Video": return VideoTotal;
                case "BaseExercises": return BaseExercisesTotal;
                case "ColorfulExercises": return ColorfulExercisesTotal;
                // An unknown type gets a new property of its own that nothing updates, so it stays
                // 0.
                default: return new ReactiveProperty<int>();
            }
        }

        public int GetCurrentSubjectToolTotal(string tagId)
        {
            int total;
            // A tag that was never loaded gives 0.
            return _subjectToolTotals.TryGetValue(tagId ?? string.Empty, out total) ? total : 0;
        }

        public void LoadThreeDTagTotal(string tagId, Action<int> callback)
        {
            // Asks for page 1 with size 1, since only total_count is read; an unparsable reply
            // counts as 0.
            ContentManager.Instance.LoadThreeModeDatasNew(tagId, json =>
            {
                ThreeDdataList list = ParseThreeD(json);
                callback?.Invoke(list == null ? 0 : list.total_count);
            }, 1, 1);
        }

        #endregion

        #region 分类

        public void RefreshCoursesCategories(string subCategory, Action<List<ResourceTag>> callback)
        {
            ContentManager.Instance.OnLoadCoursewaresCategories(json => callback?.Invoke(ParseTags(json)));
        }

        public void RefreshMediaListCategories(string subCategory, Action<List<ResourceTag>> callback)
        {
            // An unknown subCategory asks for the image categories (see MediaType).
            ContentManager.Instance.OnLoadMediaCategories(MediaType(subCategory), (json, type) => callback?.Invoke(ParseTags(json)));
        }

        public void RefreshThreeModeCategories(string subCategory, string parentTagId, Action<List<ResourceTag>> callback)
        {
            ContentManager.Instance.LoadThreeFrontCategories(parentTagId, json =>
            {
                List<ResourceTag> tags = new List<ResourceTag>();
                JToken root = ParseJson(json);
                // The reply may be an object with items or a bare array; anything else yields an
                // empty list.
                JToken items = root is JObject ? root["items"] : root;
                if (items is JArray)
                {
                    foreach (ThreeDFrontCategories category in items.ToObject<List<ThreeDFrontCategories>>())
                    {
                        tags.Add(new ResourceTag { Identifier = category.id, Title = category.name, ParentId = category.parent_id, Url = category.icon });
                    }
                }
                callback?.Invoke(tags);
            });
        }

        // The subject tools' types: the repository's SubjectTool categories.
        private void RefreshSubjectTags(Action<List<ResourceTag>> callback)
        {
            // Asks for the first 200 categories from offset 0, with no words. A failed request
            // leaves SubjectTags as an empty list, because ParseTags returns one for null.
            Request(ContentManager.EspHost, "/v0.8/categories/SubjectTool/datas?words=&limit=(0,200)", json =>
            {
                SubjectTags = ParseTags(json);
                callback?.Invoke(SubjectTags);
            });
        }

        #endregion

        #region 列表

        public void LoadCourses(string subCategory, string tagId, Action<ResourceResultEntity> callback, int page = 1, string words = "", bool isAll = false, int size = 20)
        {
            UnityAction<string> reply = json => Reply(ResourceCategory.Course, subCategory, tagId, page, size, words, json, callback);
            // The offset of the page's first item: page 3 with size 20 starts at 40.
            int start = (page - 1) * size;
            switch (subCategory)
            {
                // Only coursewares filter by tagId. E-books are asked with the chapter's teaching
                // material code, and all three kinds are delivered as ResourceCategory.Course.
                case "EBook":
                    ContentManager.Instance.OnLoadEbooksList(reply, ChapterDataManager.Instance.TeachingMaterialCode, start, size, words, isAll);
                    break;
                case "LessonPlan":
                    ContentManager.Instance.OnLoadLessonplansList(reply, start, size, words, isAll);
                    break;
                default:
                    // A null or empty tag asks for all coursewares.
                    ContentManager.Instance.OnLoadCoursewaresList(reply, start, size, words, string.IsNullOrEmpty(tagId) ? "" : tagId, isAll);
                    break;
            }
        }

        public void LoadMedias(string subCategory, string tagId, Action<ResourceResultEntity> callback, int page = 1, string words = "", bool isAll = false, int size = 20)
        {
            // subCategory picks the media type, and every media kind is delivered as
            // ResourceCategory.MultiMedia.
            ContentManager.Instance.OnLoadMediaList(MediaType(subCategory),
                (json, type) => Reply(ResourceCategory.MultiMedia, subCategory, tagId, page, size, words, json, callback),
                (page - 1) * size, size, words, tagId, isAll);
        }

        public void LoadThreeModes(string subCategory, string tagId, Action<ResourceResultEntity> callback, int page = 1, string words = "", int size = 20)
        {
            // Unlike the other lists, the 3D platform is given the page number itself, not an
            // offset.
            ContentManager.Instance.LoadThreeModeDatasNew(tagId, json =>
            {
                ResourceResultEntity result = NewResult(ResourceCategory.ThreeD, subCategory, tagId, page, size, words);
                ThreeDdataList list = ParseThreeD(json);
                if (list == null)
                {
                    result.StatusCode = -1;
                }
                else
                {
                    result.Total = list.total_count;
                    foreach (ThreeDDataInfo info in list.items ?? new List<ThreeDDataInfo>())
                    {
                        // Listed models carry only their cover as preview and an empty Source, so
                        // DownloadFile asks the repository for their files first.
                        result.Items.Add(new ResourceEntity
                        {
                            Identifier = info.id, Title = info.title, FormatType = info.format_type, CoverUrl = info.cover,
                            Previews = new List<string> { info.cover }, PreviewsSmall = new List<string> { info.cover },
                            Source = new Dictionary<string, SourceEntity>()
                        });
                    }
                    result.Count = result.Items.Count;
                }
                Deliver(result, callback);
            }, page, size, words);
        }

        public void LoadSubjectTools(string subCategory, string tagId, Action<ResourceResultEntity> callback, bool isSearch = false, int page = 1, string words = "", int size = 20)
        {
            // The total is stored per tag before the caller's callback runs, so the callback can
            // already read it through GetCurrentSubjectToolTotal.
            LoadRepository(ResourceCategory.SubjectTool, subCategory, tagId, callback, page, words, size, result =>
            {
                _subjectToolTotals[tagId ?? string.Empty] = result.Total;
                // Searches and tagged lists leave the overall total unchanged.
                if (string.IsNullOrEmpty(tagId) && !isSearch)
                {
                    SubjectToolTotal.Value = result.Total;
                }
            });
        }

        public void LoadSubjectToolsMore(string subCategory, string tagId, Action<ResourceResultEntity> callback, int page = 1, string words = "", int size = 20)
        {
            LoadSubjectTools(subCategory, tagId, callback, false, page, words, size);
        }

        public void LoadBaseExercises(string subCategory, Action<ResourceResultEntity> callback, string words = "", int size = 5)
        {
            // Always the first page: offset 0, reported as page 1 with no tag.
            ContentManager.Instance.OnLoadQuestionList(json => Reply(ResourceCategory.BaseExercises, subCategory, "", 1, size, words, json, callback), 0, size, words);
        }

        public void LoadColorfulExercises(string subCategory, Action<ResourceResultEntity> callback, string words = "", bool isAll = false, int size = 5)
        {
            ContentManager.Instance.OnLoadGameQuestionList(json => Reply(ResourceCategory.ColorfulExercises, subCategory, "", 1, size, words, json, callback), 0, size, words, isAll);
        }

        public void LoadBaseExercisesInfo(string guid, Action<ResourceEntity> callback)
        {
            // The callback gets null when the reply holds no such exercise.
            ContentManager.Instance.LoadeBaseExercisesInfo(guid, json => callback?.Invoke(ParseListInfo(guid, json)));
        }

        public void LoadColorfulExercisesInfo(string guid, Action<ResourceEntity> callback)
        {
            ContentManager.Instance.LoadeColorfulExercisesInfo(guid, json => callback?.Invoke(ParseListInfo(guid, json)));
        }

        public void LoadWordCardDatas(Action<ResourceResultEntity> callback, int page = 1, string words = "", bool isAll = false, int size = 20)
        {
            // The cache only answers a call with the same page and words; it answers synchronously
            // and does not go through Deliver.
            if (_wordcardCache != null && _wordcardCache.PageNumber == page && _wordcardCache.Word == words)
            {
                callback?.Invoke(_wordcardCache);
                return;
            }
            ContentManager.Instance.OnLoadWordCardList(json => Reply(ResourceCategory.SubjectTool, "WordCard", "", page, size, words, json, result =>
            {
                // Only a successful page is cached, so after a failure the next call asks the
                // server again.
                if (result.StatusCode == 200)
                {
                    _wordcardCache = result;
                }
                callback?.Invoke(result);
            }), (page - 1) * size, size, words, isAll);
        }

        public void ClearWordcardCache()
        {
            // The next LoadWordCardDatas call then asks the server again.
            _wordcardCache = null;
        }

        #endregion

        #region 搜索

        public void ClearForSearchAll()
        {
            _searchAllResult.ClearAll();
        }

        /// <summary>
        /// Each kind is searched at once; each reply is handed on with its kind as it comes.
        /// </summary>
        public void SearchAllResources(string words, Action<ResourceCategory, SearchAllResult> callback)
        {
            // Every kind is asked for page 1 with 5 items, all at once. The callbacks arrive in
            // the order the replies do, each passing the shared result as filled so far.
            ClearForSearchAll();
            _searchAllResult.Words = words;
            LoadCourses("Course", "", r =>
            {
                _searchAllResult.AddCoursewaresData("Course", r.Items);
                _searchAllResult.CalculateCoursewaresTotal(r.Total);
                callback?.Invoke(ResourceCategory.Course, _searchAllResult);
            }, 1, words, true, 5);
            LoadThreeModes("ThreeModel", "", r =>
            {
                _searchAllResult.AddThreeModelData(r.Total, "ThreeModel", r.Items);
                callback?.Invoke(ResourceCategory.ThreeD, _searchAllResult);
            }, 1, words, 5);
            LoadSubjectTools("SubjectTool", "", r =>
            {
                _searchAllResult.AddSubjectToolData(r.Total, "SubjectTool", r.Items);
                callback?.Invoke(ResourceCategory.SubjectTool, _searchAllResult);
            }, true, 1, words, 5);
            // foreach gives each iteration its own media variable, so each callback files its
            // reply under the right media name.
            foreach (string media in new[] { "Image", "Video", "Animation", "Audio" })
            {
                LoadMedias(media, "", r =>
                {
                    _searchAllResult.AddMediaData(media, r.Items);
                    _searchAllResult.CalculateMediaTotal(r.Total);
                    callback?.Invoke(ResourceCategory.MultiMedia, _searchAllResult);
                }, 1, words, true, 5);
            }
            LoadBaseExercises("BaseExercises", r =>
            {
                _searchAllResult.AddBaseExercises(r.Total, "BaseExercises", r.Items);
                callback?.Invoke(ResourceCategory.BaseExercises, _searchAllResult);
            }, words, 5);
            LoadColorfulExercises("ColorfulExercises", r =>
            {
                _searchAllResult.AddColorfulExerciess(r.Total, "ColorfulExercises", r.Items);
                callback?.Invoke(ResourceCategory.ColorfulExercises, _searchAllResult);
            }, words, true, 5);
        }

        /// <summary>
        /// The words suggested for what is typed; the callback gets the request's hash code, the typed words and the suggestions.
        /// </summary>
        public int OnSearchAssoicate(string words, Action<int, string, string[]> callback, int limit = 3)
        {
            // The hash code is returned and also handed to the callback, so a caller can match
            // each reply to its request.
            int hashCode = 0;
            hashCode = ContentManager.Instance.OnSearchAssoicate(words, json =>
            {
                List<string> found = new List<string>();
                JToken root = ParseJson(json);
                JToken items = root is JObject ? root["items"] : root;
                foreach (JToken item in items as JArray ?? new JArray())
                {
                    // An object item gives its key, else its name, else its title; any other item
                    // is taken as the word itself, and an object with none of these is skipped.
                    JToken word = item.Type == JTokenType.Object ? (item["key"] ?? item["name"] ?? item["title"]) : item;
                    if (word != null)
                    {
                        found.Add((string)word);
                    }
                }
                callback?.Invoke(hashCode, words, found.ToArray());
            }, limit);
            return hashCode;
        }

        #endregion

        #region 统计

        public void UpdateDownloadsAndLikes(string identifier, Action<DownLoadLikeInfo> callback)
        {
            ContentManager.Instance.GetDownloadsAndLikes(identifier, (id, json) =>
            {
                // The info is named by the identifier ContentManager passes back.
                DownLoadLikeInfo info = new DownLoadLikeInfo { Identifier = id };
                JToken root = ParseJson(json);
                // The counts are read under the identifier's key, or from the root when that key
                // is absent; a reply that is not an object leaves both counts at 0.
                JToken counts = root is JObject ? (root[id] ?? root) : null;
                if (counts is JObject)
                {
                    info.DownloadCount = (int?)counts["downloads"] ?? 0;
                    info.Likes = (int?)counts["likes"] ?? 0;
                }
                callback?.Invoke(info);
            });
        }

        public void UpdataVideoCumulativeInfo(string identifier)
        {
            ContentManager.Instance.UpdataCumulativeInfo(identifier, StatisticalsCumulative.CUMULATIVE_DATAFROM, "assets", StatisticalsCumulative.CUMULATIVE_LIKES, StatisticalsCumulative.CUMULATIVE_NUM);
        }

        public void UpdataImageCumulativeInfo(string identifier)
        {
            ContentManager.Instance.UpdataCumulativeInfo(identifier, StatisticalsCumulative.CUMULATIVE_DATAFROM, "assets", StatisticalsCumulative.CUMULATIVE_LIKES, StatisticalsCumulative.CUMULATIVE_NUM);
        }

        #endregion

        #region 下载与本地文件

        public static bool IsIgnoreDownloaded(string subCategory)
        {
            // Pictures are whole when written: no length check.
            return subCategory == "Image" || subCategory == "EBook";
        }

        /// <summary>
        /// A content server file's address (a ${ref-path} location), at the given thumbnail size.
        /// </summary>
        public static string GetCsDownloadUrl(string path, int size)
        {
            if (string.IsNullOrEmpty(path) || path.StartsWith("http://") || path.StartsWith("https://"))
            {
                return path;
            }
            return string.Format("{0}?size={1}", FileUrl(path), size);
        }

        // A content server file's address (a ${ref-path} location) in full size.
        private static string FileUrl(string location)
        {
            if (string.IsNullOrEmpty(location) || location.StartsWith("http://") || location.StartsWith("https://"))
            {
                return location;
            }
            // Only the ${ref-path} marker is removed; the rest of the location is appended after
            // the static path as it is.
            return string.Format("http://{0}/v0.1/static{1}", ContentManager.ContentHost, location.Replace("${ref-path}", string.Empty));
        }

        /// <summary>
        /// These listeners hear every download the manager handles, not just one resource's, so
        /// they must check the identifier themselves, as Prepare does.
        /// </summary>
        public void AddDownloadFinishEventListener(UnityAction<string, List<string>> listener)
        {
            HttpDownloadBigFileManager.Instance.OnDownloadCompleteEvent.AddListener(listener);
        }

        public void RemoveDownloadFinishEventListener(UnityAction<string, List<string>> listener)
        {
            HttpDownloadBigFileManager.Instance.OnDownloadCompleteEvent.RemoveListener(listener);
        }

        public void AddProgressEventListener(UnityAction<string, DownloadObjectItem> listener)
        {
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.AddListener(listener);
        }

        public void RemoveProgressEventListener(UnityAction<string, DownloadObjectItem> listener)
        {
            HttpDownloadBigFileManager.Instance.OnProgressChangeEvent.RemoveListener(listener);
        }

        public void AddDownloadStateChangeListener(UnityAction<DownloadObjectItem> listener)
        {
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.AddListener(listener);
        }

        public void RemoveDownloadStateChangeListener(UnityAction<DownloadObjectItem> listener)
        {
            HttpDownloadBigFileManager.Instance.OnObjectStatusChangeEvent.RemoveListener(listener);
        }

        /// <summary>
        /// The downloaded file of a resource (the one named fileName, else its first), or empty when it is not downloaded.
        /// </summary>
        public string LoadFile(string subCategory, string identifier, string fileName = "", int index = 0)
        {
            // A resource that is not marked as downloaded, or has no recorded paths, gives an
            // empty string.
            if (!HttpDownloadBigFileManager.Instance.IsDownloaded(identifier))
            {
                return string.Empty;
            }
            RecordDownloadInfo info = RecordDownload.GetRecordDownloadInfo(identifier);
            if (info == null || info.savePath == null || info.savePath.Length == 0)
            {
                return string.Empty;
            }
            // With an empty fileName the match never succeeds and the first recorded path is used.
            // A trailing .temp is dropped: for d/p1.jpg.temp and d/p2.jpg, fileName p2.jpg gives
            // d/p2.jpg, while no name gives d/p1.jpg.
            string path = info.savePath.Select(StripTemp).FirstOrDefault(p => !string.IsNullOrEmpty(fileName) && Path.GetFileName(p) == fileName)
                ?? StripTemp(info.savePath[0]);
            // Also empty when the file is not on disk.
            return File.Exists(path) ? path : string.Empty;
        }

        private static string StripTemp(string path)
        {
            // Only a trailing .temp is removed; other paths pass through unchanged.
            return path.EndsWith(".temp") ? path.Substring(0, path.Length - ".temp".Length) : path;
        }

        /// <summary>
        /// Starts a resource's download into ResourcesCenter/{kind}/{identifier}/ (its file; an e-book's pages). A resource
        /// listed without its files (a 3D model) is asked from the repository first.
        /// </summary>
        public void DownloadFile(string subCategory, ResourceEntity entity)
        {
            // Makes sure the records of earlier downloads are taken up before one is added.
            InitDownload();
            if (entity.Source == null || entity.Source.Count == 0)
            {
                // Asks for the asset for its tech_info; a reply without it is logged and no
                // download starts.
                Request(ContentManager.EspHost, "/v0.6/assets/" + entity.Identifier, json =>
                {
                    ResourceOriginalEntity original = ParseJson(json) is JObject body ? body.ToObject<ResourceOriginalEntity>() : null;
                    if (original != null && original.tech_info != null)
                    {
                        // The files found replace the entity's Source, and the download then runs
                        // through this method again.
                        entity.Source = ToEntity(original).Source;
                        DownloadFile(subCategory, entity);
                    }
                    else
                    {
                        Debug.LogError("no files of resource " + entity.Identifier);
                    }
                });
                return;
            }
            // An e-book downloads its preview pages. ToEntity also stores each preview in Source
            // under its full address, so the previews found there give the page files in preview
            // order.
            IEnumerable<SourceEntity> files = subCategory == "EBook" && entity.Previews != null
                ? entity.Previews.Where(entity.Source.ContainsKey).Select(p => entity.Source[p])
                : new[] { GetSourceEntity(entity) };
            // The resource's folder, ResourcesCenter/{subCategory}/{identifier}, is created at
            // once.
            string directory = CreatedDirectory(Path.Combine(Path.Combine(ResourcesCenterDirectoryPath, subCategory), entity.Identifier));
            List<string> urls = new List<string>();
            List<string> savePaths = new List<string>();
            // Files without an address are skipped; each file is saved under its own file name in
            // the resource's folder.
            foreach (SourceEntity file in files.Where(f => f != null && !string.IsNullOrEmpty(f.Path)))
            {
                urls.Add(file.Path);
                savePaths.Add(Path.Combine(directory, file.FileName));
            }
            if (urls.Count == 0)
            {
                Debug.LogError("no files of resource " + entity.Identifier);
                return;
            }
            // The last argument is IsIgnoreDownloaded for the kind.
            HttpDownloadBigFileManager.Instance.LoadObjects(entity.Title, entity.Title, entity.Identifier, urls, savePaths, DownloadPriority.Middle,
                entity.CoverUrl, subCategory, entity.FormatType, null, string.Empty, IsIgnoreDownloaded(subCategory));
        }

        /// <summary>
        /// The resource's main file: "source" (or "href"), else its first.
        /// </summary>
        public SourceEntity GetSourceEntity(ResourceEntity entity)
        {
            if (entity.Source == null || entity.Source.Count == 0)
            {
                // Null when the resource lists no files.
                return null;
            }
            SourceEntity found;
            // "source" is preferred over "href"; otherwise the dictionary's first value is used.
            if (entity.Source.TryGetValue("source", out found) || entity.Source.TryGetValue("href", out found))
            {
                return found;
            }
            return entity.Source.Values.First();
        }

        public void LoadThumbnail(string url, Action<Texture2D> callback)
        {
            // For an empty or invalid address, or a failed request, the callback is never called.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            Texture2D cached;
            if (_thumbnails.TryGetValue(url, out cached))
            {
                // A cached texture is handed back at once, before this method returns.
                callback?.Invoke(cached);
                return;
            }
            Uri address;
            if (!Uri.TryCreate(url, UriKind.Absolute, out address))
            {
                Debug.LogError("thumbnail address not valid: " + url);
                return;
            }
            new HTTPRequest(address, (request, response) =>
            {
                if (response == null || !response.IsSuccess)
                {
                    Debug.LogError("thumbnail not loaded: " + url);
                    return;
                }
                // The 2x2 size is only a start, because LoadImage resizes the texture to the
                // decoded picture.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(response.Data);
                // Only a loaded texture is cached, so after a failure the next call tries again.
                _thumbnails[url] = texture;
                callback?.Invoke(texture);
            }).Send();
        }

        /// <summary>
        /// The 3D formats the editor cannot show (only its own model packages and the common model files are inserted).
        /// </summary>
        public bool NonsupportThreeDResources(string formatType)
        {
            if (string.IsNullOrEmpty(formatType))
            {
                return false;
            }
            // A case-insensitive substring test, so formats such as Unity3D or VR-Scene are
            // unsupported; a missing format counts as supported.
            string format = formatType.ToLowerInvariant();
            return format.Contains("vr") || format.Contains("unity3d") || format.Contains("exe");
        }

        #endregion

        #region 学科工具、习题、生字卡

        public void LoadSubjectToolPath(ResourceEntity entity, Action<ResourceEntity> callback)
        {
            Prepare("SubjectTool", entity, directory =>
            {
                // The tool's path is its entry page, or its folder when the folder holds no HTML
                // page.
                entity.SubjectToolLocalPath = EntryOf(directory);
                callback?.Invoke(entity);
            });
        }

        public void BaseExercisesProcess(ResourceEntity entity, Action<ResourceEntity> callback)
        {
            Prepare("BaseExercises", entity, directory =>
            {
                RefreshExerisesPath("BaseExercises", entity);
                callback?.Invoke(entity);
            });
        }

        public void ColorfulExercisesProcess(ResourceEntity entity, Action<ResourceEntity> callback)
        {
            Prepare("ColorfulExercises", entity, directory =>
            {
                RefreshExerisesPath("ColorfulExercises", entity);
                callback?.Invoke(entity);
            });
        }

        public void WordcardProcess(ResourceEntity entity, Action<ResourceEntity> callback)
        {
            Prepare("WordCard", entity, directory =>
            {
                // The word card keeps both its folder, for its resources, and its entry page, for
                // the tool.
                entity.WordcardResPath = directory;
                entity.WordcardToolPath = EntryOf(directory);
                callback?.Invoke(entity);
            });
        }

        /// <summary>
        /// The literacy group word card is the chapter's word cards together: its resource folder is the word cards' folder.
        /// </summary>
        public void RefreshGroupLiteracyData(ResourceEntity entity)
        {
            // Word cards are downloaded into WordCard/{identifier}, so this folder holds every
            // downloaded word card.
            entity.WordcardResPath = CreatedDirectory(Path.Combine(ResourcesCenterDirectoryPath, "WordCard"));
            entity.SubjectToolLocalPath = entity.WordcardResPath;
        }

        /// <summary>
        /// The exercise's unpacked page (its folder's entry page) as its local path.
        /// </summary>
        public void RefreshExerisesPath(string subCategory, ResourceEntity entity)
        {
            string file = LoadFile(subCategory, entity.Identifier);
            // When the file is not downloaded, the folder a download would use is taken anyway,
            // and EntryOf then gives empty if that folder does not exist.
            string directory = string.IsNullOrEmpty(file) ? Path.Combine(Path.Combine(ResourcesCenterDirectoryPath, subCategory), entity.Identifier) : Path.GetDirectoryName(file);
            entity.ResourceLocalPath = directory;
            entity.SubjectToolLocalPath = EntryOf(directory);
        }

        /// <summary>
        /// The local folder of an exercise whose id the page names (the question's id), or empty.
        /// </summary>
        public string GetExerisesPath(string questionId)
        {
            // Base exercises are looked up before colourful ones, by folder name only, without
            // checking any download record.
            foreach (string kind in new[] { "BaseExercises", "ColorfulExercises" })
            {
                string directory = Path.Combine(Path.Combine(ResourcesCenterDirectoryPath, kind), questionId);
                if (Directory.Exists(directory))
                {
                    // Returns the entry page, or the folder itself when it has none.
                    return EntryOf(directory);
                }
            }
            return string.Empty;
        }

        public ExercisesDataModel ParseExercisesData(string data)
        {
            return ExercisesDataModel.Parse(data);
        }

        // The resource downloaded (when not yet) and unpacked in its folder, then done(folder).
        private void Prepare(string subCategory, ResourceEntity entity, Action<string> done)
        {
            string file = LoadFile(subCategory, entity.Identifier);
            if (!string.IsNullOrEmpty(file))
            {
                // When the resource is already downloaded, it is unpacked and done is called
                // before this method returns.
                done(Unpacked(file));
                return;
            }
            // Declared first so the handler can remove itself. It ignores other resources'
            // completions and unsubscribes after the first one of its own.
            UnityAction<string, List<string>> finished = null;
            finished = (identifier, paths) =>
            {
                if (identifier != entity.Identifier)
                {
                    return;
                }
                RemoveDownloadFinishEventListener(finished);
                string path = LoadFile(subCategory, identifier);
                // If no file is found after the download completes, done is never called.
                if (!string.IsNullOrEmpty(path))
                {
                    done(Unpacked(path));
                }
            };
            // Listening starts before the download, so a completion raised quickly is not missed.
            AddDownloadFinishEventListener(finished);
            DownloadFile(subCategory, entity);
        }

        private static string Unpacked(string file)
        {
            string directory = Path.GetDirectoryName(file);
            // The archive is unzipped only while the folder holds just the archive, so later calls
            // find the extracted files and skip it.
            if (file.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) && Directory.GetFiles(directory).Length <= 1 && Directory.GetDirectories(directory).Length == 0)
            {
                new FastZip().ExtractZip(file, directory, string.Empty);
            }
            return directory;
        }

        private static string EntryOf(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return string.Empty;
            }
            // An index.html anywhere below the folder wins, then any HTML page; with neither, the
            // folder itself is returned.
            string index = Directory.GetFiles(directory, "index.html", SearchOption.AllDirectories).FirstOrDefault()
                ?? Directory.GetFiles(directory, "*.html", SearchOption.AllDirectories).FirstOrDefault();
            return index ?? directory;
        }

        #endregion

        #region 解析

        private static ContentManager.RESOURCE_MEDIA_TYPE MediaType(string subCategory)
        {
            switch (subCategory)
            {
                // Anything other than these three, Image included, asks for images.
                case "Video": return ContentManager.RESOURCE_MEDIA_TYPE.Video;
                case "Animation": return ContentManager.RESOURCE_MEDIA_TYPE.Animation;
                case "Audio": return ContentManager.RESOURCE_MEDIA_TYPE.Audio;
                default: return ContentManager.RESOURCE_MEDIA_TYPE.Image;
            }
        }

        // A GET of the given server's path; the answer's text (or "StatusCode:-1" when it failed, as ContentManager's).
        private static void Request(string host, string url, UnityAction<string> callback)
        {
            NetworkRequest task = new NetworkRequest(host, url, ContentManager.Instance.CommonCallback);
            // ParseJson reads this as no body, so a failed request reaches the lists as StatusCode
            // -1.
            task.onRequestFinishedError = (request, args) => callback?.Invoke("StatusCode:-1");
            task.Connect(callback);
        }

        private void LoadRepository(ResourceCategory category, string subCategory, string tagId, Action<ResourceResultEntity> callback, int page, string words, int size, Action<ResourceResultEntity> counted)
        {
            // Words are URL-escaped, the category is the tag when one is given and the subcategory
            // otherwise, and limit is (offset, size). Page 2 with size 20 for SubjectTool, with no
            // tag or words, asks words=&category=SubjectTool&limit=(20,20).
            string url = string.Format("/v0.6/assets/actions/query?words={0}&category={1}&limit=({2},{3})",
                UnityEngine.Networking.UnityWebRequest.EscapeURL(words ?? string.Empty, System.Text.Encoding.UTF8), string.IsNullOrEmpty(tagId) ? subCategory : tagId, (page - 1) * size, size);
            Request(ContentManager.EspHost, url, json => Reply(category, subCategory, tagId, page, size, words, json, result =>
            {
                // counted runs first, so totals are stored before the caller reads them.
                counted?.Invoke(result);
                callback?.Invoke(result);
            }));
        }

        private static ResourceResultEntity NewResult(ResourceCategory category, string subCategory, string tagId, int page, int size, string words)
        {
            // A result starts as successful with no items; its OfflinePath is the kind's download
            // folder, created when ResourcesCenterDirectoryPath is read.
            return new ResourceResultEntity
            {
                MainCategory = category, SubCategory = subCategory, TagId = tagId, PageNumber = page, OnePageNumber = size, Word = words,
                StatusCode = 200, Items = new List<ResourceEntity>(),
                OfflinePath = Path.Combine(ResourcesCenterDirectoryPath, subCategory ?? string.Empty)
            };
        }

        // A list's answer ({"total", "items": [...]}) as the result handed to the lists.
        private void Reply(ResourceCategory category, string subCategory, string tagId, int page, int size, string words, string json, Action<ResourceResultEntity> callback)
        {
            ResourceResultEntity result = NewResult(category, subCategory, tagId, page, size, words);
            JObject body = ParseJson(json) as JObject;
            if (body == null)
            {
                // A failed or non-object reply gives status -1, no items and total 0.
                result.StatusCode = -1;
            }
            else
            {
                // Total is the server's count over all pages and Count is the items on this page:
                // a total of 57 with a full page of 20 gives Total 57 and Count 20.
                result.Total = (int?)body["total"] ?? 0;
                foreach (JToken item in body["items"] as JArray ?? new JArray())
                {
                    result.Items.Add(ToEntity(item.ToObject<ResourceOriginalEntity>()));
                }
                result.Count = result.Items.Count;
            }
            Deliver(result, callback);
        }

        private void Deliver(ResourceResultEntity result, Action<ResourceResultEntity> callback)
        {
            // Only a successful result becomes current; the callback runs either way.
            if (result.StatusCode == 200)
            {
                CurrentResourceResultEntity = result;
            }
            callback?.Invoke(result);
        }

        // A "list" answer ({guid: info}) as the resource it names.
        private static ResourceEntity ParseListInfo(string guid, string json)
        {
            JObject body = ParseJson(json) as JObject;
            // The info is under the guid's key, or is the body itself when the body carries an
            // identifier; otherwise the callback gets null.
            JObject info = body == null ? null : (body[guid] as JObject ?? (body["identifier"] != null ? body : null));
            return info == null ? null : ToEntity(info.ToObject<ResourceOriginalEntity>());
        }

        private static ThreeDdataList ParseThreeD(string json)
        {
            JObject body = ParseJson(json) as JObject;
            // Null for failed or non-object replies, which callers treat as no data.
            return body == null ? null : body.ToObject<ThreeDdataList>();
        }

        private static List<ResourceTag> ParseTags(string json)
        {
            List<ResourceTag> tags = new List<ResourceTag>();
            JToken root = ParseJson(json);
            JToken items = root is JObject ? root["items"] : root;
            // A reply that is neither an array nor an object with an items array gives no tags.
            foreach (JToken item in items as JArray ?? new JArray())
            {
                // Each field falls back to its other spelling (identifier or id, title or name,
                // nd_code or ndCode), and sub-tags start empty.
                tags.Add(new ResourceTag
                {
                    Identifier = (string)(item["identifier"] ?? item["id"]),
                    Title = (string)(item["title"] ?? item["name"]),
                    NdCode = (string)(item["nd_code"] ?? item["ndCode"]),
                    ParentId = (string)item["parent"],
                    SubTag = new List<ResourceTag>()
                });
            }
            return tags;
        }

        private static JToken ParseJson(string json)
        {
            // Failures from Request and ContentManager arrive as StatusCode: text and are not
            // parsed, while malformed JSON is logged. Both give null, so every parser has a single
            // failure case.
            if (string.IsNullOrEmpty(json) || json.StartsWith("StatusCode:"))
            {
                return null;
            }
            try
            {
                return JToken.Parse(json);
            }
            catch (JsonException e)
            {
                Debug.LogError(e.Message);
                return null;
            }
        }

        /// <summary>
        /// A repository resource as the lists show it: its files (tech_info, and its preview pictures) by key with their
        /// content server addresses, its previews and cover.
        /// </summary>
        private static ResourceEntity ToEntity(ResourceOriginalEntity original)
        {
            ResourceEntity entity = new ResourceEntity
            {
                Identifier = original.identifier,
                Title = original.title,
                Author = original.copyright == null ? string.Empty : original.copyright.GetAuthor(),
                Previews = new List<string>(),
                PreviewsSmall = new List<string>(),
                Source = new Dictionary<string, SourceEntity>(),
                PPtps = new List<ResourceOriginalEntity.CategoriesInfo>()
            };
            // Each tech_info entry becomes a file with its full address and its name without the
            // query, so /x/file.pdf?v=1 gives file.pdf, and its size is added to the total.
            // FormatType is the first format met that is not null.
            foreach (KeyValuePair<string, ResourceOriginalEntity.TeachInfo> file in original.tech_info ?? new Dictionary<string, ResourceOriginalEntity.TeachInfo>())
            {
                string location = file.Value.location ?? string.Empty;
                // Files are keyed as in the reply, so GetSourceEntity can find a "source" or
                // "href" entry.
                entity.Source[file.Key] = new SourceEntity
                {
                    TitleName = original.title, Identifier = file.Key, Path = FileUrl(location),
                    FileName = Path.GetFileName(location.Split('?')[0]), FileSize = file.Value.size
                };
                entity.TotalSourceSize += file.Value.size;
                entity.FormatType = entity.FormatType ?? file.Value.format;
            }
            // Each preview goes into Previews at full size and into PreviewsSmall at size 240, and
            // also into Source under its full address, which DownloadFile uses for e-book pages.
            foreach (KeyValuePair<string, string> preview in original.preview ?? new Dictionary<string, string>())
            {
                string url = FileUrl(preview.Value);
                entity.Previews.Add(url);
                entity.PreviewsSmall.Add(GetCsDownloadUrl(preview.Value, 240));
                entity.Source[url] = new SourceEntity
                {
                    TitleName = original.title, Identifier = preview.Key, Path = url, CoverUrl = url,
                    FileName = Path.GetFileName(preview.Value.Split('?')[0])
                };
            }
            // The cover is the first small preview, or null when there is none.
            entity.CoverUrl = entity.PreviewsSmall.FirstOrDefault();
            if (original.categories != null)
            {
                // *[*] takes every element of every array under categories: {"a":[x,y],"b":[z]}
                // gives x, y, z.
                foreach (JToken category in original.categories.SelectTokens("*[*]"))
                {
                    entity.PPtps.Add(category.ToObject<ResourceOriginalEntity.CategoriesInfo>());
                }
            }
            return entity;
        }

        #endregion
    }
}
