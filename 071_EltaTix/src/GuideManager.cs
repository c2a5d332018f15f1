/*
 * Shows a new-feature guide once per change of a shared show flag and tracks any window it opens
 * so that it can be closed on release. Start checks for a marker file under the roaming directory.
 * If the file is missing, it is the first launch: the marker is created and the show flag is
 * written as false, so nothing is shown. On later launches, NewFeatureGuideManager reads the flag
 * and the feature list through BaseGuideManager, which resolves every path against Unity's
 * streaming assets folder. If there are enabled features, the NewFeatureGuide window opens and the
 * flag is reset to false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SylaTec;

namespace EltaTix
{
    /// <summary>
    /// Reads and writes both resolve the same relative path against the streaming assets folder, so
    /// a save followed by a load of one path touches one file.
    /// </summary>
    internal class BaseGuideManager
    {
        protected T GetLocalData<T>(string path)
        {
            var localPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, path);
            return SylaTec.JsonHelper.LoadConfig<T>(localPath);
        }

        protected void SaveLocalData<T>(T data, string path)
        {
            var localPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, path);
            SylaTec.JsonHelper.SaveConfig(data, localPath);
        }
    }

    internal class GuideManager
    {
        #region instance
        private GuideManager()
        {
        }

        private static readonly object _locker = new object();
        private static GuideManager _inst;

        /// <summary>
        /// Uses double-checked locking. Release sets _inst back to null, so the next access builds
        /// a fresh instance with an empty callback and no JSON path.
        /// </summary>
        public static GuideManager Instance
        {
            get
            {
                if (_inst == null)
                {
                    lock (_locker)
                    {
                        if (_inst == null)
                        {
                            _inst = new GuideManager();
                        }
                    }
                }
                return _inst;
            }
        }
        #endregion

        private UIManager _mgr
        {
            get
            {
                return UIManager.Instance;
            }
        }
        private string _jsonPath;

        /// <summary>
        /// Holds a close action for each guide window still open. Each action removes itself when
        /// its window reports completion.
        /// </summary>
        private Action _releaseCallback;

        /// <summary>
        /// Closes any guide windows still tracked, then drops the singleton.
        /// </summary>
        public void Release()
        {
            _releaseCallback?.Invoke();
            _inst = null;
        }

        /// <summary>
        /// Queues a custom command by its string name. Shield and UnShield are meant to be used as
        /// a pair.
        /// </summary>
        public void Shield()
        {
            CommandQueueManager.Instance.CreateWork(new CommandBody()
            {
                Type = CommandType.Custom,
                CustomType = "UnRegisterShortcutOperation"
            });
        }

        public void UnShield()
        {
            CommandQueueManager.Instance.CreateWork(new CommandBody()
            {
                Type = CommandType.Custom,
                CustomType = "RegisterShortcutOperation"
            });
        }

        /// <summary>
        /// Start must run before Record, because Record reads _jsonPath, which is only set here.
        /// </summary>
        public void Start()
        {
            _jsonPath = Path.Combine(SelvaNor.Instance.RoamingDirectory, "Config/Guide/GuideConfig.json");
            var isFirstStart = false;
            if (!File.Exists(_jsonPath))
            {
                Record();
                isFirstStart = true;
            }
            NewFeatureGuide(isFirstStart);
        }

        private void NewFeatureGuide(bool isFirstStart)
        {
            NewFeatureGuideManager manager = new NewFeatureGuideManager();
            if (isFirstStart)
            {
                manager.Record();
            }
            else
            {
                // When the flag is true but no feature is enabled, nothing is recorded, so the
                // flag stays true and the same check runs on the next launch.
                if (manager.NeedShow(out List<NewFeatureData> features))
                {
                    if (features != null && features.Count > 0)
                    {
                        // Using += on a null delegate yields just this action. The onComplete
                        // handler later removes the same instance again.
                        Action closeCallback = () => _mgr.Close<NewFeatureGuide>();
                        _releaseCallback += closeCallback;
                        var guide = _mgr.Open<NewFeatureGuide>();
                        guide.onComplete += () => _releaseCallback -= closeCallback;
                        guide.SetData(features);

                        // The flag is cleared right after the window opens, so the guide is not
                        // shown on the next launch.
                        manager.Record();
                    }
                }
            }
        }

        private void Record()
        {
            // Takes the directory part of the path. When that part is empty, no marker file is
            // created.
            var file = System.IO.Path.GetDirectoryName(_jsonPath);
            if (!String.IsNullOrEmpty(file))
            {
                if (!Directory.Exists(file))
                {
                    Directory.CreateDirectory(file);
                }
                // File.Create returns an open stream, and disposing it leaves an empty marker file
                // behind.
                System.IO.File.Create(_jsonPath).Dispose();
            }
        }
    }

    internal class NewFeatureData
    {
        public string detail;
        public string video;
        /// <summary>
        /// Only entries whose enable is true reach the guide window.
        /// </summary>
        public bool enable;
    }

    internal class NewFeatureGuideManager : BaseGuideManager
    {
        private readonly string _showJsonPath = "Config/Guide/NewFeatureGuideShowConfig.json";

        public bool NeedShow(out List<NewFeatureData> features)
        {
            features = null;
            var data = GetLocalData<Data>(_showJsonPath);
            var needShow = data.show;
            if (needShow)
            {
                var path = "Config/Guide/NewFeatureGuide.json";
                var list = GetLocalData<List<NewFeatureData>>(path);
                features = list?.Where(x => x.enable).ToList();
            }
            return needShow;
        }

        public void Record()
        {
            var data = new Data()
            {
                show = false
            };
            SaveLocalData(data, _showJsonPath);
        }


        /// <summary>
        /// Maps the single show field of the flag JSON.
        /// </summary>
        private struct Data
        {
            public bool show;
        }
    }


}
