/*
 * Keeps one lazily created record of the user's textbook selection path (period group, grade, up
 * to four subject levels, publisher, edition, textbook and chapter) and persists it as JSON under
 * a Chapters20 folder in the roaming path. Init requests the group list, and when it arrives
 * OnGroupNetCallBack runs LoadAllGradeData, which fills _gradDatas from three group sources one
 * after another. Each Load* step records the clicked node, fetches or reuses the next level's
 * children through ContentManager, and hands them to caller callbacks.
 * CombinationTeachingMaterialCode folds the recorded nodes into the code used to query textbooks,
 * whose chapters are then kept as one flat list. The navigation, display and IsSelected* helpers
 * read that shared state, and SaveToConfig and LoadBySaveConfig carry it across launches.
 */
using EltaTix;
using EltaTix.ResourcesCenterData;
using EltaTix.ResourcesCenterData.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using System.Text;
using System.Collections;
using UniRx;
using SylaTec;
using PriviZo.Network.ContentManager;

namespace PriviZo.ChapterSelection
{
    public class ChapterDataManager
    {
        #region 缓存
        /// <summary>
        /// 保存的数据模型
        /// </summary>
        private ChapterSaveTemplate _saveData;
        #region --静态成员 InstanceTemplate--
        /// <summary>
        /// The single shared instance; it is created on first access to Instance, never at type
        /// load.
        /// </summary>
        private static ChapterDataManager _instance;
        /// <summary>
        /// Lock object for the double-checked creation in Instance, so two threads reaching the
        /// first null check together still build only one manager.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Returns the shared manager, creating it on first use; creation runs the constructor,
        /// which immediately reads the saved selection from disk and writes
        /// ContentManager.Instance.ChapterID.
        /// </summary>
        public static ChapterDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new ChapterDataManager();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// The constructor wires the group-list callback to grade loading, so grade data is only
        /// fetched after LoadGroup has filled _groupModels, then restores the last saved selection
        /// from disk.
        /// </summary>
        private ChapterDataManager()
        {
            // LoadAllGradeData indexes _groupModels, so it must not run before the group list
            // arrives; hooking it to this callback enforces that order. The callback is a public
            // field, so replacing it from outside drops the automatic grade load.
            OnGroupNetCallBack = () =>
            {
                LoadAllGradeData(null);
            };
            _groupIndex = -1;
            _gradDatas = new Dictionary<string, BookTypeModel>();
            _subjectCache = new Dictionary<string, List<BookTypeModel>>();
            _teachingMaterialCovel = new Dictionary<string, string>();
            // Runs after the dictionaries above exist, because restoring a saved cover URL writes
            // into _teachingMaterialCovel.
            LoadBySaveConfig();
        }

        #region 配置文件相关
        /// <summary>
        /// Initial value only; InitDirectoryPath overwrites this field on every access to
        /// ChapterDirectoryPath, switching to the Android roaming path when running on Android.
        /// </summary>
        private static string _chaptersDirectoryPath = Path.Combine(ResourcesCenterDataMgr.RoamingPath, "Chapters20");
        /// <summary>
        /// Recomputed on each read, so every access checks for and creates the roaming and
        /// Chapters20 directories as needed.
        /// </summary>
        private static string ChapterDirectoryPath => InitDirectoryPath();
        private static string InitDirectoryPath()
        {
            string _roamingPath = ResourcesCenterDataMgr.RoamingPath;
            // Android uses a separate roaming root; every other platform keeps
            // ResourcesCenterDataMgr.RoamingPath.
            if (PlatformUtility.IsAndroid)
            {
                _roamingPath = ResourcesCenterDataMgr.RoamingAndroidPath;
            }
            _chaptersDirectoryPath = Path.Combine(_roamingPath, "Chapters20");
            // The parent is created first so that creating the Chapters20 subfolder below has
            // somewhere to go.
            if (!Directory.Exists(_roamingPath))
            {
                Directory.CreateDirectory(_roamingPath);
            }
            if (!Directory.Exists(_chaptersDirectoryPath))
            {
                Directory.CreateDirectory(_chaptersDirectoryPath);
            }
            return _chaptersDirectoryPath;
        }
        /// <summary>
        /// 章节记录文件名字 - 因为启动的时候只能调用到智库数据
        /// </summary>
        private string _chosenChapterName = "ChosenChapter.json";

        /// <summary>
        /// 特别教材的名字
        /// </summary>
        public Dictionary<string, string> SpecialModelName = new Dictionary<string, string>()
        {
            ["DYJY"] = "党员教育",
            ["SZKC"] = "思政教育",
            ["PreS"] = "学前教育",
            ["NDIB"] = "智库"
        };

        /// <summary>
        /// 教材的id
        /// </summary>
        private string _teachingMaterialId = string.Empty;

        /// <summary>
        /// 用户选择的章节基本配置
        /// </summary>
        public void LoadBySaveConfig()
        {
            // Reading ChapterDirectoryPath has already tried to create the folder, so this return
            // is reached only if the folder still does not exist afterwards.
            if (!Directory.Exists(ChapterDirectoryPath))
            {
                return;
            }
            // The path is joined with a backslash and converted to forward slashes on Android, the
            // same way SaveChosenChapter builds it, so reads and writes address the same file.
            string directoryPath = ChapterDirectoryPath + "\\" + _chosenChapterName;
            if (PlatformUtility.IsAndroid)
            {
                directoryPath = directoryPath.Replace("\\", "/");
            }
            // An empty or missing file yields an empty string and takes the reset branch below
            // instead of deserializing.
            var fileData = FileIOHelper.FileRead(directoryPath);
            if (!string.IsNullOrEmpty(fileData))
            {
                // Restores every piece of selection state from the JSON; the grade, subject,
                // publishing and teach keys are read directly and so must be present in the file,
                // while subject1-3 and teachsub are checked first because older saves may lack
                // them.
                _saveData = JsonConvert.DeserializeObject<ChapterSaveTemplate>(fileData);
                _groupIndex = _saveData.periodIndex;
                _teachingMaterialId = _saveData.TeachingMaterialId;
                TeachingMaterialCode = _saveData.TeachingMaterialCode;
                _currentIndex = _saveData.CurrentIndex;
                CurrentChapter = _saveData.SelectChapter;
                if (!string.IsNullOrEmpty(_saveData.CoverUrl))
                {
                    // Caches the saved cover so GetCurrentMaterialCovel can return it before any
                    // textbook request repeats.
                    _teachingMaterialCovel[_saveData.TeachingMaterialId] = _saveData.CoverUrl;
                }
                _currentClickGrade = _saveData.SelectGrade["grade"];
                _currentClickSubject = _saveData.SelectGrade["subject"];
                if (!_saveData.SelectGrade.ContainsKey("subject1"))
                {
                    _currentClickSubject1 = null;
                }
                else
                {
                    _currentClickSubject1 = _saveData.SelectGrade["subject1"];
                }

                if (!_saveData.SelectGrade.ContainsKey("subject2"))
                {
                    _currentClickSubject2 = null;
                }
                else
                {
                    _currentClickSubject2 = _saveData.SelectGrade["subject2"];
                }
                if (!_saveData.SelectGrade.ContainsKey("subject3"))
                {
                    _currentClickSubject3 = null;
                }
                else
                {
                    _currentClickSubject3 = _saveData.SelectGrade["subject3"];
                }
                _currentClickPublishing = _saveData.SelectGrade["publishing"];
                _currentClickTeach = _saveData.SelectGrade["teach"];

                if (!_saveData.SelectGrade.ContainsKey("teachsub"))
                {
                    //新增子节点，配置会为Null,要防止报错
                    _currentClickTeachSub = null;
                }
                else
                {
                    _currentClickTeachSub = _saveData.SelectGrade["teachsub"];
                }

                // Tells the content layer which chapter is active: the saved chapter's identifier
                // if one was chosen, otherwise the textbook code itself when the selection is in
                // the NDIB branch, where selecting the code is the final step.
                if (CurrentChapter != null)
                {
                    ContentManager.Instance.ChapterID = CurrentChapter.identifier;
                }
                else
                {
                    if (TeachingMaterialCode.Contains(NdibField))
                    {
                        ContentManager.Instance.ChapterID = TeachingMaterialCode;
                    }
                }
                return;
            }
            else
            {
                // No saved file: clears the group, chapter index, textbook and main selection
                // nodes, and blanks ContentManager's chapter id so no stale chapter is used.
                _groupIndex = -1;
                _currentIndex = -1;
                _teachingMaterialId = string.Empty;
                TeachingMaterialCode = string.Empty;
                CurrentChapter = null;
                _currentClickGrade = null;
                _currentClickSubject = null;
                _currentClickPublishing = null;
                _currentClickTeach = null;
                ContentManager.Instance.ChapterID = string.Empty;
            }
        }

        /// <summary>
        /// Reads a whole file as UTF-8 text; returns an empty string when the file does not exist
        /// or when opening or reading throws, logging the exception in the latter case.
        /// </summary>
        private string ReadChaptersInfo(string directoryPath)
        {
            FileInfo file = new FileInfo(directoryPath);
            if (!file.Exists)
            {
                return string.Empty;
            }
            try
            {
                //打开文件流
                FileStream fs = new FileStream(directoryPath, FileMode.Open, FileAccess.Read);
                //因为FileStream没有提供直接读出一行的方法，所以我们要将其写入StreamReader里。
                //这个方法自动将二进制文本转化为字符串
                StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);
                string str = sr.ReadToEnd();
                sr.Close();
                fs.Close();
                return str;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Snapshots the current selection into a ChapterSaveTemplate, keeps it as _saveData, and
        /// writes it as JSON to ChosenChapter.json via SaveChosenChapter.
        /// </summary>
        public void SaveToConfig()
        {
            ChapterSaveTemplate data = new ChapterSaveTemplate
            {
                periodIndex = _groupIndex,
                CurrentIndex = _currentIndex,
                TeachingMaterialId = _teachingMaterialId,
                TeachingMaterialCode = TeachingMaterialCode,
                SelectChapter = CurrentChapter,
                CoverUrl = GetCurrentMaterialCovel(),
                SelectGrade = new Dictionary<string, BookTypeModel>()
            };
            // All eight keys are written even when their node is null, so a file written here
            // always passes the ContainsKey checks in LoadBySaveConfig and restores those nodes as
            // null.
            data.SelectGrade.Add("grade", _currentClickGrade);
            data.SelectGrade.Add("subject", _currentClickSubject);
            data.SelectGrade.Add("subject1", _currentClickSubject1);//因为初始化过程中， subject1 ， subject2 ，subject3 有可能为空，也需要保存
            data.SelectGrade.Add("subject2", _currentClickSubject2);
            data.SelectGrade.Add("subject3", _currentClickSubject3);
            data.SelectGrade.Add("publishing", _currentClickPublishing);
            data.SelectGrade.Add("teach", _currentClickTeach);
            data.SelectGrade.Add("teachsub", _currentClickTeachSub);
            _saveData = data;
            var text = JsonConvert.SerializeObject(data);
            SaveChosenChapter(text);
        }
        /// <summary>
        /// Writes the serialized selection to ChosenChapter.json inside ChapterDirectoryPath, using
        /// the same backslash-then-Android-slash path rule as LoadBySaveConfig.
        /// </summary>
        private void SaveChosenChapter(string data)
        {
            //文件存储
            string directoryPath = ChapterDirectoryPath + "\\" + _chosenChapterName;
            if (PlatformUtility.IsAndroid)
            {
                directoryPath = directoryPath.Replace("\\", "/");
            }
            Debug.Log("directoryPath:" + directoryPath);
            FileIOHelper.FileWrite(directoryPath, data);
        }

        #endregion

        #region 检索选中的数据

        /// <summary>
        /// An NDIB subject selection counts as complete even without a chapter, because that branch
        /// ends at the textbook code; any other path needs CurrentChapter.
        /// </summary>
        public bool IsChpaterSelect()
        {
            if (IsNdlibSelect())
            {
                return true;
            }
            return CurrentChapter != null;
        }

        /// <summary>
        /// 教材的Code (ndcode)
        /// </summary>
        public string TeachingMaterialCode { get; private set; }

        /// <summary>
        /// Runs the K12, Kpro and other-group loaders strictly in sequence via SelectMany, each
        /// starting only after the previous coroutine finishes, then calls callBack once. Requires
        /// _groupModels to hold at least four entries, since indexes 0, 2 and 3 are read.
        /// </summary>
        public void LoadAllGradeData(Action callBack)
        {
            Observable.FromCoroutine(LoadK12DataBegin)
                .SelectMany(LoadKproDataBegin)
                .SelectMany(LoadOtherDataBegin)
                .Subscribe(_ =>
                {
                    callBack?.Invoke();
                });

        }
        /// <summary>
        /// Fetches group 0's grade tree, takes the first level's items, and stores each item in
        /// _gradDatas by its nd_code; an item with the SeniorHighNdCode first gets three generated
        /// children titled 高一, 高二 and 高三.
        /// </summary>
        IEnumerator LoadK12DataBegin()
        {
            yield return LoadData(_groupModels[0].pattern_name, msg =>
            {
                var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                var overAllData = levelData[0].items;
                //跑个逻辑 替换高中数据
                foreach (var theData in overAllData)
                {
                    if (theData.target.nd_code == SeniorHighNdCode)
                    {
                        // The generated senior grades copy the parent's identifier and nd_code and
                        // differ only in title, which is why IsSelectedInSenior later matches by
                        // title rather than identifier.
                        theData.level_items.Add(CreateSeniorData("高一", theData));
                        theData.level_items.Add(CreateSeniorData("高二", theData));
                        theData.level_items.Add(CreateSeniorData("高三", theData));
                    }
                    // Keyed by nd_code, so a later item with the same code replaces an earlier
                    // one, including entries written by the other loaders.
                    _gradDatas[theData.target.nd_code] = theData;
                }
            });
        }
        /// <summary>
        /// Turns ContentManager's callback-style LoadGradeNew into a coroutine: the local function
        /// runs callBack and sets the flag, and WaitUntil suspends until then. If the request never
        /// calls back, the coroutine and the chain in LoadAllGradeData wait indefinitely.
        /// </summary>
        IEnumerator LoadData(string parentnName, UnityAction<string> callBack)
        {
            bool isLoad = false;
            ContentManager.Instance.LoadGradeNew(parentnName, LoadNdData);
            void LoadNdData(string msg)
            {
                callBack?.Invoke(msg);
                isLoad = true;
            }
            yield return new WaitUntil(() => isLoad);
        }
        /// <summary>
        /// 生成高中默认数据
        /// </summary>
        /// <returns></returns>
        private BookTypeModel CreateSeniorData(string title, BookTypeModel model)
        {
            BookTypeModel bookTypeModel = new BookTypeModel()
            {
                target = new InfoModel()
                {
                    identifier = model.target.identifier,
                    title = title,
                    nd_code = model.target.nd_code
                },
                identifier = model.identifier,
                pattern_path = model.pattern_path,
                have_chapter = true
            };
            return bookTypeModel;
        }
        /// <summary>
        /// Same as the K12 loader but for group 2, with no generated children; its items are merged
        /// into the same _gradDatas dictionary by nd_code.
        /// </summary>
        IEnumerator LoadKproDataBegin()
        {
            yield return LoadData(_groupModels[2].pattern_name, msg =>
            {
                var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                var overAllData = levelData[0].items;
                foreach (var theData in overAllData)
                {
                    _gradDatas[theData.target.nd_code] = theData;
                }
            });
        }
        /// <summary>
        /// Builds a synthetic entry under OtherNdCode from group 3's metadata instead of a request:
        /// descriptions split on '、' and pattern names split on ','. For pattern_name "A,B" and
        /// description "x、y" it creates two children with pattern_path A titled x and B titled y.
        /// descriptions must have at least as many parts as patternNames, since it is indexed by
        /// the same i.
        /// </summary>
        IEnumerator LoadOtherDataBegin()
        {
            //组织其数据进去
            var descriptions = _groupModels[3].description.Split('、');
            var patternNames = _groupModels[3].pattern_name.Split(',');
            //新增院校数据
            BookTypeModel school = new BookTypeModel();
            school.target = new InfoModel();
            school.target.nd_code = OtherNdCode;
            school.have_chapter = true;
            school.level_items = new List<BookTypeModel>();
            for (int i = 0; i < patternNames.Length; i++)
            {
                var description = descriptions[i];
                var patternName = patternNames[i];
                BookTypeModel model = new BookTypeModel();
                model.pattern_path = patternName;
                model.target = new InfoModel();
                model.target.title = description;
                // Registering the pattern here makes CombinationTeachingMaterialCode treat these
                // grades as special and skip the school and grade segments.
                SpecialModelName[patternName] = description;
                model.have_chapter = true;
                school.level_items.Add(model);
            }
            _gradDatas[OtherNdCode] = school;
            // Yields one frame so the method works as a coroutine inside the Observable chain.
            yield return null;
        }

        /// <summary>
        /// Records the clicked grade, then returns its subject list from _subjectCache when
        /// present; otherwise it requests it, caches the first level's items under
        /// "pattern_path/nd_code", and returns those.
        /// </summary>
        public void LoadSubjectData(BookTypeModel selectGrade, Action<List<BookTypeModel>> callBack)
        {
            _currentClickGrade = selectGrade;
            var modelList = FindSubjectFromCache(selectGrade);
            if (modelList != null)
            {
                //从缓存数据
                callBack?.Invoke(modelList);
            }
            else
            {
                ContentManager.Instance.LoadSubjectNew(selectGrade.pattern_path, selectGrade.target.nd_code, (msg) =>
                {
                    Debug.LogWarning("msg==>" + msg);
                    var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                    var subDatas = levelData[0].items;
                    // Caching under the grade's key means a later click on the same grade is
                    // answered synchronously from the cache.
                    _subjectCache[GetKeyPath(selectGrade)] = subDatas;
                    callBack?.Invoke(subDatas);
                });
            }
        }

        /// <summary>
        /// Returns null when nothing is cached for the node's "pattern_path/nd_code" key;
        /// TryGetValue leaves result null on a miss.
        /// </summary>
        private List<BookTypeModel> FindSubjectFromCache(BookTypeModel selectGrade)
        {
            var key = GetKeyPath(selectGrade);
            List<BookTypeModel> result = null;
            _subjectCache.TryGetValue(key, out result);
            return result;
        }
        /// <summary>
        /// Cache key for a node: pattern_path and target nd_code joined by a slash, so "P" and "C"
        /// give "P/C". Grades, subjects and deeper levels all share _subjectCache under this
        /// format.
        /// </summary>
        private string GetKeyPath(BookTypeModel selectGrade)
        {
            return string.Format("{0}/{1}", selectGrade.pattern_path, selectGrade.target.nd_code);
        }

        /// <summary>
        /// Records the clicked subject and supplies the publisher list. K12 paths query by the
        /// subject itself; other paths query by the deepest sub-level chosen so far. Results are
        /// cached by that node's key.
        /// </summary>
        public void LoadPublishingData(BookTypeModel selectSubject, Action<List<BookTypeModel>> callBack, Action autoNextStep)
        {
            //选中学科
            _currentClickSubject = selectSubject;

            // For a K12 subject an empty or null response passes null to callBack rather than an
            // empty list.
            if (_currentClickSubject.pattern_path.Contains("K12"))
            {
                var subList = FindSubjectFromCache(selectSubject);
                if (subList != null)
                {
                    callBack?.Invoke(subList);
                    return;
                }
                else
                {
                    ContentManager.Instance.LoadPublishingNew(selectSubject.pattern_path, selectSubject.target.nd_code, (msg) =>
                    {
                        var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                        if (levelData != null && levelData.Count > 0)
                        {
                            var subDatas = levelData[0].items;
                            _subjectCache[GetKeyPath(selectSubject)] = subDatas;
                            callBack?.Invoke(subDatas);
                        }
                        else
                        {
                            callBack?.Invoke(null);
                        }

                    });
                }
                return;
            }

            // Picks the deepest non-null subject level, 3 then 2 then 1 then the base subject.
            // These fields keep their values until the SetCurrentSubjectExt methods replace them,
            // so an earlier deeper choice still wins here and in CombinationTeachingMaterialCode.
            BookTypeModel temp = null;
            if (_currentClickSubject3 != null)
            {
                temp = _currentClickSubject3;
            }
            if (temp == null)
            {
                temp = _currentClickSubject2;
            }
            if (temp == null)
            {
                temp = _currentClickSubject1;
            }
            if (temp == null)
            {
                temp = _currentClickSubject;
            }

            var list = FindSubjectFromCache(temp);
            if (list != null)
            {
                //从缓存数据
                callBack?.Invoke(list);
            }
            else
            {
                // The request uses the base subject's pattern_path but the chosen level's nd_code.
                ContentManager.Instance.LoadPublishingNew(selectSubject.pattern_path, temp.target.nd_code, (msg) =>
                {
                    var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                    // An empty response under an NDIB subject means the selection is finished: the
                    // combined code becomes both the code and the material id, and autoNextStep
                    // runs instead of callBack. For a non-NDIB subject with an empty response
                    // neither callback is invoked.
                    if (levelData == null || levelData.Count <= 0)
                    {
                        //智库在这里就选完了数据，直接进入下一关
                        if (_currentClickSubject.pattern_path.Contains(NdibField))
                        {
                            //教材专属代码
                            TeachingMaterialCode = CombinationTeachingMaterialCode();
                            _teachingMaterialId = TeachingMaterialCode;
                            autoNextStep?.Invoke();
                        }
                    }
                    else
                    {
                        var subDatas = levelData[0].items;
                        _subjectCache[GetKeyPath(temp)] = subDatas;

                        callBack?.Invoke(subDatas);
                    }
                });
            }

        }

        /// <summary>
        /// Record the second to fourth subject levels; LoadPublishingData and
        /// CombinationTeachingMaterialCode read them, so they must be set (or nulled) before those
        /// calls.
        /// </summary>
        public void SetCurrentSubjectExt1(BookTypeModel selectSubject)
        {
            _currentClickSubject1 = selectSubject;
        }
        public void SetCurrentSubjectExt2(BookTypeModel selectSubject)
        {
            _currentClickSubject2 = selectSubject;
        }
        public void SetCurrentSubjectExt3(BookTypeModel selectSubject)
        {
            _currentClickSubject3 = selectSubject;
        }

        /// <summary>
        /// Records the publisher. If it has children they go straight to callBack; otherwise the
        /// edition step is skipped and textbooks are queried with no edition node, reporting back
        /// through the toast, autoselect or SkipStepCallback.
        /// </summary>
        public void LoadVersionData(BookTypeModel selectPublishing, Action autoselect, Action<List<BookTypeModel>> SkipStepCallback, Action<List<BookTypeModel>> callBack)
        {
            _currentClickPublishing = selectPublishing;

            Debug.LogWarning("新数据:" + selectPublishing.target.title + "    " + selectPublishing.level_items.Count + "    " + selectPublishing.pattern_path + "    " + selectPublishing.target.nd_code);
            if (!(selectPublishing.level_items.Count > 0))
            {
                //直接拉取 教材数据 不用取保留第二个节点
                LoadTeachMaterialData(null, () =>
                {
                    DlgToast.ShowToast("该节点下无教材数据");
                    Debug.LogWarning("数据0");
                },
                       () =>
                       {
                           Debug.LogWarning("自动选择");
                           autoselect?.Invoke();
                       }
                , (list) =>
                {
                    SkipStepCallback?.Invoke(list);
                });
            }
            else
            {
                if (callBack == null)
                {
                    return;
                }
                callBack(selectPublishing.level_items);
            }
        }

        /// <summary>
        /// Records the edition node, rebuilds TeachingMaterialCode from all current selections, and
        /// queries textbooks for it. No result triggers changeCallBack, exactly one is selected and
        /// its chapters loaded before autoSelect runs, and several are returned to callback as
        /// minimal models.
        /// </summary>
        public void LoadTeachMaterialData(BookTypeModel selectEnd, Action changeCallBack, Action autoSelect, Action<List<BookTypeModel>> callback)
        {
            _currentClickTeach = selectEnd;
            TeachingMaterialCode = CombinationTeachingMaterialCode();
            Debug.LogWarning("新数据教材:" + TeachingMaterialCode);
            LoadTeachMaterialData((list) =>
            {
                if (list.Count <= 0)
                {
                    changeCallBack?.Invoke();
                }
                else if (list.Count == 1)
                {
                    //目前只有一本教材 直接跳转到选章节
                    var fullData = list[0];
                    // With a single textbook the id is set before LoadChapters because that
                    // request is keyed by _teachingMaterialId.
                    _teachingMaterialId = fullData.identifier;
                    GetTeachingMaterialCove(fullData);
                    LoadChapters(autoSelect);
                }
                else
                {
                    //数据2
                    var modelList = new List<BookTypeModel>();
                    foreach (var theModel in list)
                    {
                        // Each copy carries only identifier, title and have_chapter; the
                        // identifier is what SetChapters and IsSelectCopiesSubs later use.
                        BookTypeModel copyModel = new BookTypeModel();
                        copyModel.identifier = theModel.identifier;
                        copyModel.target = new InfoModel();
                        copyModel.target.title = theModel.title;

                        copyModel.have_chapter = true;
                        modelList.Add(copyModel);
                        // Covers are cached for every listed textbook so whichever one is picked
                        // already has its cover URL.
                        GetTeachingMaterialCove(theModel);
                    }
                    callback?.Invoke(modelList);
                }
            });
        }

        /// <summary>
        /// Takes the "fm" entry of the textbook's preview, if any, converts it with
        /// ResourcesCenterDataMgr.GetCsDownloadUrl using 240, and caches the URL by textbook
        /// identifier; with no cover the previous cache entry, if any, is left unchanged.
        /// </summary>
        private void GetTeachingMaterialCove(ResourceOriginalEntity data)
        {
            //处理封面
            string coverPath = string.Empty;
            if (data.preview != null && data.preview.ContainsKey("fm"))
            {
                coverPath = data.preview["fm"];
            }
            else
            {
                coverPath = string.Empty;
            }
            if (!string.IsNullOrEmpty(coverPath))
            {
                _teachingMaterialCovel[data.identifier] = ResourcesCenterDataMgr.GetCsDownloadUrl(coverPath, 240);
            }
        }
        /// <summary>
        /// 按照平台组合教材的代码
        /// </summary>
        /// <returns></returns>
        private string CombinationTeachingMaterialCode()
        {
            StringBuilder builder = new StringBuilder();
            // _currentClickGrade must be set before this call; every path dereferences it.
            builder.Append(_currentClickGrade.pattern_path);
            //增加特别教材：党建教育 思政教育
            bool isSpecialModel = SpecialModelName.ContainsKey(_currentClickGrade.pattern_path);
            if (!isSpecialModel)
            {
                builder.Append("/");
                builder.Append(FindSchoolNdCode(_currentClickGrade));
                // Senior grades share their parent's nd_code, so only the separator is written and
                // the code leaves that segment empty.
                if (_currentClickGrade.target.nd_code != SeniorHighNdCode)
                {
                    builder.Append("/");
                    builder.Append(_currentClickGrade.target.nd_code);
                }
                else
                {
                    builder.Append("/");
                }
            }
            //再加上学科
            if (_currentClickSubject != null)
            {
                builder.Append("/");
                builder.Append(_currentClickSubject.target.nd_code);
            }
            //第二级
            if (_currentClickSubject1 != null)
            {
                builder.Append("/");
                builder.Append(_currentClickSubject1.target.nd_code);
            }
            //第三级
            if (_currentClickSubject2 != null)
            {
                builder.Append("/");
                builder.Append(_currentClickSubject2.target.nd_code);
            }
            //第四级
            if (_currentClickSubject3 != null)
            {
                builder.Append("/");
                builder.Append(_currentClickSubject3.target.nd_code);
            }
            //加上出版社
            if (_currentClickPublishing != null)
            {
                builder.Append("/");
                builder.Append(_currentClickPublishing.target.nd_code);
            }
            //加上年级
            if (_currentClickTeach != null)
            {
                builder.Append("/");
                builder.Append(_currentClickTeach.target.nd_code);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Queries textbooks for the current TeachingMaterialCode and passes the parsed "items"
        /// array as a list. When the code is empty it returns without invoking callback, so callers
        /// waiting on it get no answer.
        /// </summary>
        public void LoadTeachMaterialData(Action<List<ResourceOriginalEntity>> callback)
        {
            //检测ND编码
            if (string.IsNullOrEmpty(TeachingMaterialCode))
            {
                return;
            }
            // Kpro grades add the "/&custom=ppts" query suffix; all other grades send none.
            ContentManager.Instance.loadTeachingMaterialInfo(TeachingMaterialCode, IsKproGrade() ? "/&custom=ppts" : "", null, (msg) =>
           {
               JObject jsonObj = JObject.Parse(msg);
               var items = jsonObj["items"];
               var list = items.ToObject<List<ResourceOriginalEntity>>();
               callback?.Invoke(list);
           });
        }

        /// <summary>
        /// Fetches all chapters of _teachingMaterialId as one flat list, stores it in _datas, then
        /// calls callback; hierarchy is recovered later from each chapter's parent field.
        /// </summary>
        private void LoadChapters(Action callback)
        {
            ContentManager.Instance.LoadChapters(_teachingMaterialId, "none", (dataString) =>
            {
                JObject jsonObj = JObject.Parse(dataString);
                var items = jsonObj["items"];
                var list = items.ToObject<List<ChapterInfo>>();
                SetChpaterDatas(list);
                callback?.Invoke();
            });
        }
        /// <summary>
        /// 获取院校数据
        /// </summary>
        /// <param name="grade"></param>
        /// <returns></returns>
        private string FindSchoolNdCode(BookTypeModel grade)
        {
            foreach (var theKV in _gradDatas)
            {
                var find = theKV.Value.level_items.Find(model => model.identifier == grade.identifier);
                if (find != null)
                {
                    return theKV.Value.target.nd_code;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取习段数据
        /// </summary>
        /// <returns></returns>
        public List<BookTypeModel> GetLearningPeriod()
        {
            List<BookTypeModel> result = new List<BookTypeModel>();
            switch (_groupIndex)
            {
                case 0:
                    //合并小学和初中
                    if (_gradDatas.TryGetValue(ElementaryNdCode, out var elementaryData))
                    {
                        result.Add(elementaryData);
                    }
                    if (_gradDatas.TryGetValue(JuniorHighNdCode, out var juniorHighData))
                    {
                        result.Add(juniorHighData);
                    }
                    break;
                case 1:
                    if (_gradDatas.TryGetValue(SeniorHighNdCode, out var seniorHighData))
                    {
                        result.Add(seniorHighData);
                    }
                    break;
                case 2:
                    if (_gradDatas.TryGetValue(UnderGraduateNdCode, out var underGraduateData))
                    {
                        result.Add(underGraduateData);
                    }
                    if (_gradDatas.TryGetValue(MiddleVocationalNdCode, out var middleVocationalData))
                    {
                        result.Add(middleVocationalData);
                    }
                    if (_gradDatas.TryGetValue(HigherVocationalNdCode, out var higherVocationalData))
                    {
                        result.Add(higherVocationalData);
                    }
                    break;
                case 3:
                    if (_gradDatas.TryGetValue(OtherNdCode, out var otherNdCode))
                    {
                        result.Add(otherNdCode);
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// 获取当前选中的阶段名称：义教还是高中
        /// </summary>
        /// <returns></returns>
        public string GetPeriodName()
        {
            if (_currentClickGrade == null)
            {
                return string.Empty;
            }
            var periodData = FindPeriodName();
            if (periodData == null)
            {
                return string.Empty;
            }
            return periodData.target.title;
        }

        /// <summary>
        /// 获取阶段信息：义教还是高中
        /// </summary>
        /// <returns></returns>
        private BookTypeModel FindPeriodName()
        {
            BookTypeModel overCallData = null;
            //分4个类型：义教、高中、机构、智库
            foreach (var theKV in _gradDatas)
            {
                if (theKV.Key == ElementaryNdCode || theKV.Key == JuniorHighNdCode)
                {
                    //义教阶段
                    var subData = theKV.Value.level_items.Find((model) => model.identifier == _currentClickGrade.identifier);
                    if (subData != null)
                    {
                        overCallData = theKV.Value;
                        break;
                    }
                }
            }
            return overCallData;
        }

        /// <summary>
        /// 年级的名字
        /// </summary>
        /// <returns></returns>
        public string GetShowGradeName()
        {
            if (_currentClickGrade == null)
            {
                return string.Empty;
            }
            return _currentClickGrade.target.title;
        }

        /// <summary>
        /// 获取现在的学科的名字【一级和二级】
        /// </summary>
        /// <returns></returns>
        public List<string> GetShowSubjectNames()
        {
            List<string> result = new List<string>();
            if (_currentClickSubject2 != null && _currentClickSubject1 != null && _currentClickSubject != null)
            {
                result.Add(_currentClickSubject2.target.title);
                string str = string.Format("{0}->{1}", _currentClickSubject.target.title, _currentClickSubject1.target.title);
                result.Add(str);
            }
            else if (_currentClickSubject2 == null && _currentClickSubject1 == null && _currentClickSubject != null)
            {
                result.Add(_currentClickSubject.target.title);
                result.Add("");
            }
            else
            {
                result.Add("");
                result.Add("");
            }
            return result;
        }

        /// <summary>
        /// 获取当前模式的名字
        /// </summary>
        /// <returns></returns>
        public List<string> GetShowPublishingNames()
        {
            List<string> result = new List<string>();
            if (_currentClickTeachSub != null)
            {
                string teachSubTitle = _currentClickTeachSub.target.title;
                result.Add(teachSubTitle);
                if (_currentClickPublishing != null)
                {
                    string publishingTitle = _currentClickPublishing.target.title;
                    if (_currentClickTeach != null)
                    {
                        publishingTitle = string.Format("{0}->{1}", publishingTitle, _currentClickTeach.target.title);
                    }
                    result.Add(publishingTitle);
                }
            }
            else if (_currentClickPublishing != null)
            {
                string str = _currentClickPublishing.target.title;
                if (_currentClickTeach != null)
                {
                    str = str + "->" + _currentClickTeach.target.title;
                }
                result.Add(str);
                result.Add("");
            }
            else
            {
                result.Add("");
                result.Add("");
            }

            return result;
        }

        /// <summary>
        /// 获取当前教材的封面
        /// </summary>
        /// <returns></returns>
        public string GetCurrentMaterialCovel()
        {
            var coverUrl = string.Empty;
            _teachingMaterialCovel.TryGetValue(_teachingMaterialId, out coverUrl);
            return coverUrl;
        }
        public BookTypeModel GetCurrentClickSubject()
        {
            return _currentClickSubject;
        }
        /// <summary>
        /// Makes the given textbook current and loads its chapters; callBack runs after _datas has
        /// been replaced.
        /// </summary>
        public void SetChapters(string materialId, Action callBack)
        {
            _teachingMaterialId = materialId;
            LoadChapters(callBack);
        }

        /// <summary>
        /// Loads the grade list for a special pattern. The grade is recorded only when the response
        /// arrives; NDIB lists may have have_chapter forced true throughout, other lists are
        /// returned as the first level's items unchanged.
        /// </summary>
        public void LoadSpecialGrade(BookTypeModel model, Action<List<BookTypeModel>> callBack)
        {
            ContentManager.Instance.LoadGradeNew(model.pattern_path, msg =>
             {
                 _currentClickGrade = model;
                 if (model.pattern_path.Contains(NdibField))
                 {
                     var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                     var overAllData = levelData[0].items;
                     //判断是否需要重置have_chapter
                     bool isIgonre = IsNdtbIgnoreHaveChapter();
                     if (isIgonre)
                     {
                         UpdateHaveChapter(overAllData);
                     }
                     callBack?.Invoke(overAllData);
                 }
                 else
                 {
                     //特色智库
                     var levelData = JsonConvert.DeserializeObject<List<LevelModel>>(msg);
                     callBack?.Invoke(levelData[0].items);
                 }
             });
        }

        // 递归方法将指定模型及其子项的 have_chapter 字段全部改为true
        private void UpdateHaveChapter(List<BookTypeModel> items)
        {
            foreach (var item in items)
            {
                item.have_chapter = true;

                // 递归处理子项
                if (item.level_items != null && item.level_items.Count > 0)
                {
                    UpdateHaveChapter(item.level_items);
                }
            }
        }
        /// <summary>
        /// 智库
        /// </summary>
        /// <returns></returns>
        public bool IsNdlibSelect()
        {
            if (_currentClickSubject == null)
            {
                return false;
            }
            return _currentClickSubject.pattern_path.Contains(NdibField);
        }

        /// <summary>
        /// 设置智库章节 - 远程自动更新
        /// </summary>
        public void ChapterInfoAutoLoad(Action callBack)
        {
            LoadTeachMaterialData(list =>
            {
                if (list.Count == 1)
                {
                    //目前只有一本教材 直接跳转到选章节
                    var fullData = list[0];
                    _teachingMaterialId = fullData.identifier;
                    LoadChapters(callBack);
                }
                else
                {
                    SetChapters(_teachingMaterialId, callBack);
                }
            });
        }


        public void SetTeachSubData(BookTypeModel model)
        {
            _currentClickTeachSub = model;
        }

        /// <summary>
        /// 是否是KPRO模式
        /// </summary>
        /// <returns></returns>
        public bool IsKproGrade()
        {
            if (_currentClickGrade == null)
            {
                return false;
            }
            return _currentClickGrade.pattern_path.ToLower().Contains("kpro");
        }
        #region 目前暂时改为文本配置，后期完成服务器功能后再弄成动态的内容
        private const string ElementaryNdCode = "$ON020000";
        private const string JuniorHighNdCode = "$ON030000";
        private const string SeniorHighNdCode = "$ON040000";
        private const string UnderGraduateNdCode = "$ON060000";
        private const string MiddleVocationalNdCode = "$ON060100";
        private const string HigherVocationalNdCode = "$ON060200";
        private const string OtherNdCode = "$ON-1";
        private const string NdibField = "NDIB";

        /// <summary>
        /// Top-level period entries keyed by nd_code, filled by the three loaders in
        /// LoadAllGradeData and searched by FindSchoolNdCode, GetLearningPeriod and FindPeriodName.
        /// </summary>
        private Dictionary<string, BookTypeModel> _gradDatas;

        private BookTypeModel _currentClickGrade = null;
        private BookTypeModel _currentClickSubject = null;
        private BookTypeModel _currentClickSubject1 = null;
        private BookTypeModel _currentClickSubject2 = null;
        private BookTypeModel _currentClickSubject3 = null;
        private BookTypeModel _currentClickPublishing = null;
        private BookTypeModel _currentClickTeach = null;

        private BookTypeModel _currentClickTeachSub = null;//教材的子项 - 若，初始化配置数据的时候必须处理，因此属性是新增，所以处理数据加载要在LoadTeachMaterialData调用之前

        /// <summary>
        /// Cover download URLs keyed by textbook identifier; filled by GetTeachingMaterialCove and
        /// by the saved config, read by GetCurrentMaterialCovel.
        /// </summary>
        private Dictionary<string, string> _teachingMaterialCovel = new Dictionary<string, string>();

        /// <summary>
        /// 缓存一份学科数据 - 请求时先拉取缓存
        /// </summary>
        private Dictionary<string, List<BookTypeModel>> _subjectCache = new Dictionary<string, List<BookTypeModel>>();
        #endregion

        /// <summary>
        /// 组数信息
        /// </summary>
        private List<GroupModel> _groupModels;

        /// <summary>
        /// 是否正在加载组别信息
        /// </summary>
        private bool _isLoadGroup = false;

        /// <summary>
        /// 初始化请求
        /// </summary>
        public void Init()
        {
            try
            {
                LoadGroup();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, ex.Message);
            }
        }
        /// <summary>
        /// Invoked once each group-list response is parsed; the constructor sets it to reload all
        /// grade data.
        /// </summary>
        public Action OnGroupNetCallBack;
        /// <summary>
        /// 组别初始化信息 义教 --小学 初中则合并为一个进度样式 （习段切换）
        ///                 高中
        ///                 机构
        ///                  智库
        /// </summary>
        private void LoadGroup()
        {
            // Blocks overlapping requests. The flag is cleared only inside the response callback,
            // so a request that never answers keeps later calls from sending another.
            if (_isLoadGroup)
            {
                Debug.Log("组别信息已经在加载中...");
                return;
            }
            _isLoadGroup = true;
            ContentManager.Instance.LoadGroup(mes =>
            {
                var groupInfo = JObject.Parse(mes);
                // The parsed "items" become _groupModels, whose fixed positions 0, 2 and 3 the
                // grade loaders depend on.
                _groupModels = groupInfo["items"].ToObject<List<GroupModel>>();
                _isLoadGroup = false;
                OnGroupNetCallBack?.Invoke();
            });
        }

        /// <summary>
        /// Selected period group, set by SetSelectGrop or restored from the config; -1 means none,
        /// for which GetLearningPeriod returns an empty list.
        /// </summary>
        private int _groupIndex = -1;
        public void SetSelectGrop(int index)
        {
            _groupIndex = index;
        }
        public int GetGroupIndex()
        {
            return _groupIndex;
        }
        /// <summary>
        /// 智库数据是否忽略have_Chapter 为false的数据
        /// </summary>
        /// <returns></returns>
        private bool IsNdtbIgnoreHaveChapter()
        {
            if (_groupModels == null)
            {
                return false;
            }
            var data = _groupModels.Find((group) => group.pattern_name.Contains(NdibField));
            if (data == null)
            {
                return false;
            }
            if (data.ext_info.AssestsPaltform.Contains(NdibField))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 章节数据解析和处理

        /// <summary>
        /// 当前教材的章节数据
        /// </summary>
        private List<ChapterInfo> _datas;

        /// <summary>
        /// 选中章节的下标
        /// </summary>
        private int _currentIndex;

        /// <summary>
        /// Selected chapter; set by SetSelectChapter and the navigation methods or restored from
        /// the saved file, and null when none is chosen.
        /// </summary>
        public ChapterInfo CurrentChapter { get; private set; }

        public string CurrentChapterName
        {
            get
            {
                if (CurrentChapter == null)
                {
                    return string.Empty;
                }
                return CurrentChapter.title;
            }
        }

        /// <summary>
        /// Top-level chapters: those whose parent is the textbook id itself.
        /// </summary>
        public List<ChapterInfo> GetRootChapterInfos()
        {
            return GetChapterInfos(_teachingMaterialId);
        }

        /// <summary>
        /// 获取本章节内容
        /// </summary>
        /// <returns></returns>
        public List<ChapterInfo> GetChapterInfos(string identifier)
        {
            var subResults = _datas?.FindAll(info => info.parent == identifier);
            return subResults;
        }

        private void SetChpaterDatas(List<ChapterInfo> datas)
        {
            _datas = datas;
        }

        /// <summary>
        /// Stores the chapter and its position in the flat _datas list; a chapter not found there
        /// gives index -1. _datas must be loaded when a non-null chapter is passed.
        /// </summary>
        public void SetSelectChapter(ChapterInfo info)
        {
            CurrentChapter = info;
            if (CurrentChapter != null)
            {
                _currentIndex = _datas.FindIndex(mode => mode.identifier == CurrentChapter.identifier);
            }
            else
            {
                _currentIndex = -1;
            }
        }
        /// <summary>
        /// Compares against the last index of the flat list; with _datas null the lifted comparison
        /// is false. Next and previous follow load order across the whole list, not siblings within
        /// one branch.
        /// </summary>
        public bool HaveNext()
        {
            return _currentIndex < _datas?.Count - 1;
        }
        /// <summary>
        /// Moves to the following entry in the flat list and returns true, or returns false at the
        /// end or when no chapters are loaded. From index -1 it moves to the first entry.
        /// </summary>
        public bool NextChapter()
        {
            if (_datas == null)
            {
                return false;
            }
            var tempIndex = _currentIndex + 1;
            if (tempIndex < _datas.Count)
            {
                SetSelectChapter(_datas[tempIndex]);
                return true;
            }
            return false;
        }
        public bool HavePrevious()
        {
            return _currentIndex > 0;
        }
        /// <summary>
        /// Moves to the preceding entry and returns true, or false at index 0 or below or when no
        /// chapters are loaded.
        /// </summary>
        public bool PreviousChapter()
        {
            if (_datas == null)
            {
                return false;
            }
            var tempIndex = _currentIndex - 1;
            if (tempIndex >= 0)
            {
                SetSelectChapter(_datas[tempIndex]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// False only when chapters are loaded and one is selected; any other state tells the
        /// caller to fetch again.
        /// </summary>
        public bool IsNeedRegainUpdate()
        {
            if ((_datas != null && _datas.Count > 0) && CurrentChapter != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the path from the selected chapter upward: index 0 is the chapter itself,
        /// followed by its parent, grandparent and so on. Null when no chapter is selected or none
        /// are loaded.
        /// </summary>
        public List<ChapterInfo> FindChapterRoadPath()
        {
            if (CurrentChapter == null || _datas == null || _datas.Count <= 0)
            {
                return null;
            }
            List<ChapterInfo> routes = new List<ChapterInfo>();
            //先取得最低一层，再增加一层最开始层
            FindBegin(routes, CurrentChapter);
            routes.Insert(0, CurrentChapter);
            return routes;
        }
        /// <summary>
        /// Appends the parent of begin and recurses upward. It stops when the parent is not in the
        /// flat list, or after appending a parent when begin's parent is the textbook id.
        /// </summary>
        private void FindBegin(List<ChapterInfo> list, ChapterInfo begin)
        {
            var father = _datas?.Find(model => model.identifier == begin.parent);
            if (father == null)
            {
            }
            else if (begin.parent == _teachingMaterialId)
            {
                list.Add(father);
            }
            else
            {
                list.Add(father);
                FindBegin(list, father);
            }
        }

        /// <summary>
        /// 是否是最底层的层级
        /// </summary>
        /// <returns></returns>
        public bool IsLastChapterChose()
        {

            if (CurrentChapter == null || _datas == null || _datas.Count <= 0)
            {
                return false;
            }
            var subLsit = GetChapterInfos(CurrentChapter.identifier);
            if (subLsit.Count > 0)
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Finds the node matching the saved grade by identifier, first in primarys and then in
        /// middles, so a screen can re-highlight the earlier choice; null without a grade or a
        /// match.
        /// </summary>
        public BookTypeModel IsSelectedInFree(List<BookTypeModel> primarys, List<BookTypeModel> middles)
        {
            if (_currentClickGrade == null)
            {
                return null;
            }
            //遍历2个传输的数据 对应的id 是否含有
            var find = primarys.Find(model => model.identifier == _currentClickGrade.identifier);
            if (find != null)
            {
                return find;
            }
            find = middles.Find(model => model.identifier == _currentClickGrade.identifier);
            return find;
        }

        public BookTypeModel IsSelectedInSenior(List<BookTypeModel> seniorDatas)
        {
            if (_currentClickGrade == null)
            {
                return null;
            }
            // Matched by title because the generated senior grades share one identifier with their
            // parent.
            var find = seniorDatas.Find(model => model.target.title == _currentClickGrade.target.title);
            return find;
        }
        public BookTypeModel IsSelectedInKpro(List<BookTypeModel> kpros)
        {
            if (_currentClickGrade == null)
            {
                return null;
            }
            var find = kpros.Find(model => model.identifier == _currentClickGrade.identifier);
            return find;
        }
        /// <summary>
        /// The IsSelected* helpers below each return the entry in datas whose identifier equals the
        /// corresponding saved node, or null when that node is unset or not listed.
        /// </summary>
        public BookTypeModel IsSelectedSubject(List<BookTypeModel> datas)
        {
            if (_currentClickSubject == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickSubject.identifier);
            return find;
        }

        public BookTypeModel IsSelectSubjectStep2(List<BookTypeModel> datas)
        {
            if (_currentClickSubject1 == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickSubject1.identifier);
            return find;
        }
        public BookTypeModel IsSelectSubjectStep3(List<BookTypeModel> datas)
        {
            if (_currentClickSubject2 == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickSubject2.identifier);
            return find;
        }
        public BookTypeModel IsSelectSubjectStep4(List<BookTypeModel> datas)
        {
            if (_currentClickSubject3 == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickSubject3.identifier);
            return find;
        }
        public BookTypeModel IsSelectPress(List<BookTypeModel> datas)
        {
            if (_currentClickPublishing == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickPublishing.identifier);
            return find;
        }

        public BookTypeModel IsSelectCopies(List<BookTypeModel> datas)
        {
            if (_currentClickTeach == null)
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _currentClickTeach.identifier);
            return find;
        }
        /// <summary>
        /// Matches textbook entries by the current textbook id rather than by a saved node.
        /// </summary>
        public BookTypeModel IsSelectCopiesSubs(List<BookTypeModel> datas)
        {
            if (string.IsNullOrEmpty(_teachingMaterialId))
            {
                return null;
            }
            var find = datas.Find(model => model.identifier == _teachingMaterialId);
            return find;
        }

        /// <summary>
        /// JSON shape of ChosenChapter.json, written by SaveToConfig and read by LoadBySaveConfig;
        /// SelectGrade holds the selection nodes under the keys grade, subject, subject1-3,
        /// publishing, teach and teachsub.
        /// </summary>
        private class ChapterSaveTemplate
        {
            public int periodIndex;//阶段下标
            public string TeachingMaterialCode;//教材Code
            public string TeachingMaterialId;//教材的id
            public int CurrentIndex;//选中章节的下标
            public string CoverUrl;//课本的封面
            public ChapterInfo SelectChapter; //选择的章节数据 - 可能为空
            public Dictionary<string, BookTypeModel> SelectGrade;//各种选中的数据
        }
    }
}
