/*
 * Plays a sound file during page transitions and builds the ordered list of transition effects to
 * show for selection. Init creates a hidden AudioSource object, loads the sound list from a JSON
 * file under streaming assets and subscribes to transition, page-switch and window events. UnInit,
 * which OnDestroy also runs, removes those handlers and destroys the object. A page switch sets
 * the current sound path from the target page's data. Transition start events play that file,
 * falling back to the first listed sound when the path is empty, and completion, end or minimise
 * events stop it. Separately, the effect-ID lookups and GetDefaultEffect rank transitions using
 * search records that are read lazily from the roaming folder.
 */
using GalroRo;
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Autofac.Core;
using MultiLanguage;
using PriviZo.PPTPage;
using SylaTec;
using ND3DPPTCommon;
using Newtonsoft.Json;

namespace EltaTix
{
    [Autofac.Register(Singleton = true)]
    public class SwitchEffectManager : MonoBehaviour
    {
        #region Define
        public enum EffectPPTRadioEnum
        {
            Effect_Radio_Default = 0,
            Effect_Radio_OneHundred = 1,
            Effect_Radio_Ninety = 2,
            Effect_Radio_Eighty = 3,
            Effect_Radio_Seventy = 4
        }

        GameObject _soundEffectGObj;
        AudioSource _audioSource;
        /// <summary>
        /// Starts empty. OnSwitchTargetPage overwrites it on every page switch, and PlayAudioSource
        /// fills it from the default sound when it is empty.
        /// </summary>
        string _soundEffectPath = string.Empty;
        EffectPPTRadioEnum _curEffectRadioEnum;

        public string currentSoundEffectPath
        {
            get { return _soundEffectPath; }
            set { _soundEffectPath = value; }
        }

        public EffectPPTRadioEnum CurEffectPPTRadioEnum
        {
            get { return _curEffectRadioEnum; }
            set { _curEffectRadioEnum = value; }
        }
        #endregion

        #region 初始化&清理
        /// <summary>
        /// Must run before any transition event arrives. Until then _audioSource is null and every
        /// handler below does nothing.
        /// </summary>
        public void Init()
        {
            _soundEffectGObj = new GameObject("SoundEffect");
            _audioSource = _soundEffectGObj.AddComponent<AudioSource>();
            // With playOnAwake off, the source stays silent until LoadMusic assigns a clip and
            // calls Play.
            _audioSource.playOnAwake = false;

            // The sound list is loaded here, so GetDefaultSoundEffect can supply a fallback path
            // from the first transition onward.
            LoadSoundEffect();

            CurEffectPPTRadioEnum = EffectPPTRadioEnum.Effect_Radio_Default;

            // Two different start events both call PlayAudioSource. If both fire for one
            // transition, the second load restarts the clip from the beginning.
            TransitionPlayControl.Instance.OnTransEffectPathStart += OnTransEffectPathStart;
            TransitionPlayControl.Instance.OnTransitEffectCompleted += OnTransitEffectCompleted;
            TransitionPlayControl.Instance.OnTransitEffectEnd += OnTransitEfctEnd;
            TransitionPlayControl.Instance.OnTransitStart += OnTransitStart;
            TransitionPlayControl.Instance.OnTransitCompleted += OnTransitCompleted;
            PlayControl.Instance.OnSwitchTargetPage += OnSwitchTargetPage;
            WindowController.Instance.OnWindowStyleChanged += OnWindowStyleChanged;
        }

        void OnTransitCompleted(object sender, System.EventArgs e)
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
            }
        }

        void OnTransitStart(object sender, System.EventArgs e)
        {
            PlayAudioSource();
        }

        void OnTransitEfctEnd(object sender, System.EventArgs e)
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
            }
        }

        void OnTransitEffectCompleted(object sender, System.EventArgs e)
        {
            if (_audioSource != null)
            {
                _audioSource.Stop();
            }
        }

        void OnTransEffectPathStart(object sender, System.EventArgs e)
        {
            PlayAudioSource();
        }

        /// <summary>
        /// Example: if the page gave an empty path and the JSON listed two sounds, the first
        /// sound's path is written into currentSoundEffectPath. That path is then used until the
        /// next page switch replaces it. If the file is missing, nothing plays and no error is
        /// raised.
        /// </summary>
        private void PlayAudioSource()
        {
            if (_audioSource != null)
            {
                var sef = GetDefaultSoundEffect();
                if (string.IsNullOrEmpty(currentSoundEffectPath) && sef != null)
                {
                    currentSoundEffectPath = sef.path;
                }
                if (string.IsNullOrEmpty(currentSoundEffectPath))
                {
                    return;
                }
                var fileInfo = new FileInfo(currentSoundEffectPath);
                if (fileInfo.Exists)
                {
                    // The file is read asynchronously by the LoadMusic coroutine, so playback
                    // begins only after the load finishes.
                    Task.CreateTask(LoadMusic(currentSoundEffectPath), true);
                }
            }
        }

        /// <summary>
        /// Stays null when SoundEffect.json does not exist, in which case no fallback sound is
        /// available.
        /// </summary>
        public List<TransitionSoundEffect> soundEffects = null;

        void LoadSoundEffect()
        {
            string soundEffectPath = Path.Combine(Application.streamingAssetsPath, "ThirdPlugins/Transition/SoundEffect.json");
            var fi = new FileInfo(soundEffectPath);
            if (!fi.Exists)
            {
                return;
            }
            var text = FileIOHelper.FileRead(soundEffectPath);
            this.soundEffects = JsonConvert.DeserializeObject<List<TransitionSoundEffect>>(text);

            foreach (var item in soundEffects)
            {
                // Entries hold paths relative to streaming assets. Example: "Sounds/a.wav" becomes
                // streamingAssetsPath/Sounds/a.wav. An absolute path in the JSON is kept as is by
                // Path.Combine.
                item.path = Path.Combine(Application.streamingAssetsPath, item.path);
            }
        }


        /// <summary>
        /// Returns null for both a null list and an empty list. PlayAudioSource checks for that
        /// before using the result.
        /// </summary>
        public TransitionSoundEffect GetDefaultSoundEffect()
        {
            if (this.soundEffects != null && this.soundEffects.Count > 0)
            {
                return this.soundEffects[0];
            }
            else
                return null;
        }

        /// <summary>
        /// The target page's path replaces the current one even when it is empty. The next
        /// PlayAudioSource then falls back to the default sound.
        /// </summary>
        void OnSwitchTargetPage(object sender, PlayControl.OnSwitchTargetPageArgs e)
        {
            PageInstance pageInstance = FileManager.Instance.GetPage(e.file, e.targetIndex);

            if (pageInstance != null)
            {
                currentSoundEffectPath = pageInstance.pageData.soundEffectPath;
            }
        }

        void OnWindowStyleChanged(object sender, WindowStyleEventArgs e)
        {
            // Minimising the window stops a transition sound that is still playing.
            if (e.Style == WStyle.MINISIZE && _audioSource != null)
            {
                _audioSource.Stop();
            }
        }

        /// <summary>
        /// Assigning the new clip and calling Play replaces whatever the source was playing. Loop
        /// is forced off, so the sound plays once per transition.
        /// </summary>
        System.Collections.IEnumerator LoadMusic(string filepath)
        {
            WWW www = new WWW("file://" + filepath);
            yield return www;
            AudioClip clip = www.GetAudioClip();

            _audioSource.clip = clip;
            _audioSource.loop = false;
            _audioSource.Play();
        }

        /// <summary>
        /// Removes exactly the seven handlers Init added. Removing a handler that is not attached
        /// is harmless, so running this again from OnDestroy after an explicit call does no damage.
        /// </summary>
        public void UnInit()
        {
            TransitionPlayControl.Instance.OnTransEffectPathStart -= OnTransEffectPathStart;
            TransitionPlayControl.Instance.OnTransitEffectCompleted -= OnTransitEffectCompleted;
            TransitionPlayControl.Instance.OnTransitEffectEnd -= OnTransitEfctEnd;
            PlayControl.Instance.OnSwitchTargetPage -= OnSwitchTargetPage;
            WindowController.Instance.OnWindowStyleChanged -= OnWindowStyleChanged;
            TransitionPlayControl.Instance.OnTransitStart -= OnTransitStart;
            TransitionPlayControl.Instance.OnTransitCompleted -= OnTransitCompleted;
            if (_audioSource != null && _audioSource.isPlaying)
            {
                _audioSource.Stop();
            }

            if (_soundEffectGObj != null)
            {
                Destroy(_soundEffectGObj);
            }
        }

        void OnDestroy()
        {
            UnInit();
        }
        #endregion

        /// <summary>
        /// Example: selected pages with EffectType 3, 3 and 5 give -1 at index 2, so the default
        /// transition's ID is returned. With no selection, the current page's type is used. A null
        /// selection list also ends at the default. A page whose stored type is -1 is likewise
        /// replaced by the default.
        /// </summary>
        public int GetCurrentEffectID()
        {
            int effID = -1;
            var selectPages = Autofac.DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
            if (selectPages != null)
            {
                if (selectPages.Count == 0)
                {
                    if (FileManager.Instance.CurrentFile != null && FileManager.Instance.CurrentFile.CurrentPage != null)
                        effID = FileManager.Instance.CurrentFile.CurrentPage.pageData.EffectType;
                }
                else
                {
                    for (int index = 0; index < selectPages.Count; index++)
                    {
                        if (index == 0)
                            effID = selectPages[index].pageData.EffectType;
                        else if (effID != selectPages[index].pageData.EffectType)
                        {
                            effID = -1;
                            break;
                        }
                    }
                }
            }

            if (effID == -1)
            {
                effID = Autofac.DependencyInjection.Container.Resolve<CustomTransitionManager>().CurrDefaultTransition.EffectID;
            }
            return effID;
        }

        /// <summary>
        /// The scan runs over the whole list without stopping, so the last transition with a
        /// matching EffectID wins. The result is null when none matches.
        /// </summary>
        public TransitionData GetCurPageTransition(int effectID)
        {
            TransitionData td = null;
            var allTransitions = DependencyInjection.Container.Resolve<CustomTransitionManager>().CurrTransitionDatas;
            for (int i = 0; i < allTransitions.Count; i++)
            {
                if (allTransitions[i].EffectID == effectID)
                {
                    td = allTransitions[i];
                }
            }

            return td;
        }

        string hotRecordsPath
        {
            get
            {
                // The hot and search record files live side by side under the user's roaming
                // directory.
                return Path.Combine(AppManager.Instance.RoamingDirctory, "Transition/Hot.ini");
            }
        }

        string searchRecordsPath
        {
            get
            {
                return Path.Combine(AppManager.Instance.RoamingDirctory, "Transition/SearchRecords.ini");
            }
        }

        List<TransitionUser> _hotRecords = null;

        /// <summary>
        /// Loaded only on first access and cached afterwards, so later changes to the file are not
        /// seen. A read error is logged, and a missing file or failed read leaves an empty list
        /// rather than null.
        /// </summary>
        List<TransitionUser> hotRecords
        {
            get
            {
                if (_hotRecords == null)
                {
                    try
                    {
                        string path = hotRecordsPath;
                        if (File.Exists(path))
                        {
                            _hotRecords = DependencyInjection.Container.Resolve<CustomTransitionManager>().ReadConfig<List<TransitionUser>>(path);
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }

                    if (_hotRecords == null)
                    {
                        _hotRecords = new List<TransitionUser>();
                    }
                }

                return _hotRecords;
            }
        }

        List<TransitionUser> _searchRecords = null;

        /// <summary>
        /// Same lazy load and empty-list fallback as hotRecords, applied to the search record file.
        /// </summary>
        List<TransitionUser> searchRecords
        {
            get
            {
                if (_searchRecords == null)
                {
                    try
                    {
                        string path = searchRecordsPath;
                        if (File.Exists(path))
                        {
                            _searchRecords = DependencyInjection.Container.Resolve<CustomTransitionManager>().ReadConfig<List<TransitionUser>>(path);
                        }
                    }
                    catch (System.Exception e)
                    {
                        LogHelper.LogError(e, "");
                    }

                    if (_searchRecords == null)
                    {
                        _searchRecords = new List<TransitionUser>();
                    }
                }

                return _searchRecords;
            }
        }

        /// <summary>
        /// Builds the display order in five tiers: the current default transition, new ones by
        /// ShowIndex, recently searched, hot, and then everything else. Each tier skips transitions
        /// already added through a Contains check, so every transition appears at most once.
        /// </summary>
        public List<TransitionData> GetDefaultEffect()
        {
            var showTransitionData = new List<TransitionData>();
            var tempList = DependencyInjection.Container.Resolve<CustomTransitionManager>().CurrTransitionDatas;

            //当前被选中特效
            showTransitionData.AddRange(tempList.Where(x => x.EffectID == DependencyInjection.Container.Resolve<CustomTransitionManager>().CurrDefaultTransition.EffectID));
            //新增特效
            var newEffect = tempList.Where(x => x.isNew).ToList();
            // Sorting ascending by ShowIndex keeps new effects in their configured order.
            newEffect.Sort((x, y) => x.ShowIndex.CompareTo(y.ShowIndex));
            newEffect.ForEach(x => { if (!showTransitionData.Contains(x)) showTransitionData.Add(x); });

            //最近搜索
            var recordList = searchRecords;
            if (recordList != null)
            {
                // Sorts the cached record list itself, in descending order of searchedCount.
                // Example: counts 2, 7, 4 become 7, 4, 2. This order persists for later calls.
                recordList.Sort((x, y) => y.searchedCount.CompareTo(x.searchedCount));
                var recordTempList = new List<TransitionData>();
                // Each record expands to every transition with that effectId, and records with no
                // matching transition add nothing.
                recordList.ForEach(x => recordTempList.AddRange(tempList.Where(y => y.EffectID == x.effectId)));
                recordTempList.ForEach(x => { if (!showTransitionData.Contains(x)) showTransitionData.Add(x); });
            }

            //热门搜索
            var hotRecordList = hotRecords;
            if (hotRecordList != null)
            {
                // The hot records are ranked the same way as the search records, and only
                // transitions not already listed are appended.
                hotRecordList.Sort((x, y) => y.searchedCount.CompareTo(x.searchedCount));
                var recordTempList = new List<TransitionData>();
                hotRecordList.ForEach(x => recordTempList.AddRange(tempList.Where(y => y.EffectID == x.effectId)));
                recordTempList.ForEach(x => { if (!showTransitionData.Contains(x)) showTransitionData.Add(x); });
            }

            //中文
            var sortChineseList = new List<SortByChinese>();
            var tempSortTransiton = new Dictionary<SortByChinese, TransitionData>();
            // Only the remaining transitions are wrapped in SortByChinese objects holding their
            // localized names. The dictionary maps each wrapper back to its transition.
            tempList.ForEach(x =>
            {
                if (!showTransitionData.Contains(x))
                {
                    SortByChinese sc = new SortByChinese { Name = MultiLanguageManager.Instance.GetStringByID(x.ThemeText) };
                    sortChineseList.Add(sc);
                    tempSortTransiton[sc] = x;
                }
            });
            // The order comes from SortByChinese's own comparison of the localized names.
            sortChineseList.Sort();
            sortChineseList.ForEach(x => showTransitionData.Add(tempSortTransiton[x]));

            return showTransitionData;
        }
    }

}
