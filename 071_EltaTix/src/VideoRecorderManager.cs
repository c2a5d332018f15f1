/*
 * Holds the recorder's video quality options and keeps the user's choice between sessions. A
 * config handler reads, from a JSON file under the streaming assets, lists of resolution, bit-rate
 * and frame-rate levels plus preset index triples. Each preset picks one entry from each list by
 * position. The manager singleton adds a cache file, under a caller-given folder, that stores the
 * last quality type and, for the user-defined type, its indices. Init must run before the other
 * calls and loads the shared config before the cache; Release writes the cache back.
 */
using ND3DPPTCommon;
using UnityEngine;
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace EltaTix
{
    public class VideoRecorderQualitySetting
    {
        public string Resolution;

        public int BitRate;

        public int Fps;

        /// <summary>
        /// Parses text such as "1920x1080" into width and height. Null, empty, or text that does
        /// not split on lowercase x into exactly two parts gives (0, 0). A part that is not an
        /// integer makes int.Parse throw FormatException.
        /// </summary>
        public Vector2Int GetResolutionVector2Int()
        {
            var width = 0;
            var height = 0;
            if (!string.IsNullOrEmpty(Resolution))
            {
                var resolutions = Resolution.Split('x');
                if (resolutions.Length == 2)
                {
                    width = int.Parse(resolutions[0]);
                    height = int.Parse(resolutions[1]);
                }
            }
            
            return new Vector2Int(width, height);
        }
    }
    
    public class VideoRecorderManager
    {
        private static VideoRecorderManager _instance;
        private static readonly object Locker = new object();
        public static VideoRecorderManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (Locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new VideoRecorderManager();
                        }
                    }   
                }
                return _instance;
            }
        }

        /// <summary>
        /// Starts as Clearly; Init then sets it from the cache, or to Clearly when there is no
        /// cache.
        /// </summary>
        public VideoRecorderQualityType CurrentQualityType { get; private set; } = VideoRecorderQualityType.Clearly;
        
        private VideoRecorderConfigHandler _configHandler;
        
        /// <summary>
        /// The same relative path is used twice: under the streaming assets for the shared levels
        /// and under the Init folder for the per-user cache.
        /// </summary>
        private const string ConfigPath = "Config/VideoRecorder/QualitySetting.json";

        private VideoRecorderManager()
        {
        }

        /// <summary>
        /// Order matters here. Restoring a user-defined cache calls into the config handler, which
        /// LoadQualityConfig creates. Reversed, the handler would be null and the null-conditional
        /// call would drop the restored indices.
        /// </summary>
        public void Init(string path)
        {
            LoadQualityConfig(System.IO.Path.Combine(Application.streamingAssetsPath, ConfigPath));
            LoadCacheConfig(path);
        }

        public void Release()
        {
            SaveCacheConfig();
        }

        /// <summary>
        /// Shape of the cache file. The three indices are written for every type but read back only
        /// for UserDefined.
        /// </summary>
        private class ConfigCache
        {
            public  VideoRecorderQualityType Type;
            public int ResolutionIndex;
            public int BitRateIndex;
            public int FpsIndex;
        }

        private string _cachePath;
        /// <summary>
        /// A null result from the loader falls back to Clearly. For UserDefined the indices are
        /// restored before the type is set. They are passed on without checking, so out-of-range
        /// values show up only later, when ConvertSetting rejects them.
        /// </summary>
        private void LoadCacheConfig(string path)
        {
            _cachePath = System.IO.Path.Combine(path, ConfigPath);
            var cacheConfig = SylaTec.JsonHelper.LoadConfig<ConfigCache>(_cachePath);
            if (cacheConfig != null)
            {
                if (cacheConfig.Type == VideoRecorderQualityType.UserDefined)
                {
                    SetUserDefineSetting(cacheConfig.ResolutionIndex, cacheConfig.BitRateIndex, cacheConfig.FpsIndex);
                    SetQualityType(cacheConfig.Type);
                }
                else
                {
                    SetQualityType(cacheConfig.Type);
                }
            }
            else
            {
                SetQualityType(VideoRecorderQualityType.Clearly);
            }
        }
        
        /// <summary>
        /// Does nothing before Init has set the cache path. It also does nothing when the current
        /// type resolves to no index triple, such as a preset position past the Config list or a
        /// UserDefined type that was never set; the old cache file then stays as it was.
        /// </summary>
        private void SaveCacheConfig()
        {
            if (!string.IsNullOrEmpty(_cachePath))
            {
                var qualityIndex = GetQualityIndex(CurrentQualityType);
                if (qualityIndex != null)
                {
                    var cache = new ConfigCache()
                    {
                        Type = CurrentQualityType,
                        ResolutionIndex = qualityIndex.ResolutionIndex,
                        BitRateIndex = qualityIndex.BitRateIndex,
                        FpsIndex = qualityIndex.FpsIndex
                    };
                    SylaTec.JsonHelper.SaveConfig(cache, _cachePath);
                }
            }
        }

        private void LoadQualityConfig(string path)
        {
            _configHandler = new VideoRecorderConfigHandler();
            _configHandler.LoadConfig(path);
        }
        
        /// <summary>
        /// Null until Init has loaded the config, and also null when the config lacks the matching
        /// list.
        /// </summary>
        public System.Collections.Generic.List<string> ResolutionLevels => _configHandler?.ResolutionLevels; 
        public System.Collections.Generic.List<int> BitRateLevels => _configHandler?.BitRateLevels; 
        public System.Collections.Generic.List<int> FpsLevels => _configHandler?.FpsLevels; 

        public void SetUserDefineSetting(int resolutionIndex, int bitRateIndex, int fpsIndex)
        {
            _configHandler?.SetUserDefineSettingByIndex(resolutionIndex, bitRateIndex, fpsIndex);
        }
        
        /// <summary>
        /// Only stores the type. It does not check that the type resolves to indices, so
        /// GetQualitySetting may fall back to its fixed values.
        /// </summary>
        public void SetQualityType(VideoRecorderQualityType type)
        {
            CurrentQualityType = type;
        }

        /// <summary>
        /// A non-user type uses its enum number as a position in the preset list. The UserDefined
        /// branch dereferences the handler without a null check, so calling it before Init throws
        /// NullReferenceException. It returns null when no user setting has been stored.
        /// </summary>
        public VideoRecorderQualityIndex GetQualityIndex(VideoRecorderQualityType type)
        {
            VideoRecorderQualityIndex qualityIndex = null;
            if (type == VideoRecorderQualityType.UserDefined)
            {
                qualityIndex = _configHandler.GetUserDefineQualityIndex();
            }
            else if (_configHandler != null)
            {
                qualityIndex = _configHandler.GetQualityIndexByIndex((int)type);
            }

            return qualityIndex;
        }
        
        /// <summary>
        /// Never returns null. When the type has no indices, or they are out of range, it returns
        /// 1920x1080 at bit rate 4000 and 30 fps.
        /// </summary>
        public VideoRecorderQualitySetting GetQualitySetting(VideoRecorderQualityType type)
        {
            var qualityIndex = GetQualityIndex(type);
            var qualitySetting = ConvertSetting(qualityIndex);
            if (qualitySetting == null)
            {
                qualitySetting = new VideoRecorderQualitySetting()
                {
                    Resolution = "1920x1080",
                    BitRate = 4000,
                    Fps = 30
                };
            }
            
            return qualitySetting;
        }

        /// <summary>
        /// Null input returns null without logging, and out-of-range indices are logged and also
        /// return null. Only the upper bound is compared, so indices are expected to be
        /// non-negative. Example: with levels [A, B], index 1 gives B and index 2 fails the check.
        /// </summary>
        public VideoRecorderQualitySetting ConvertSetting(VideoRecorderQualityIndex qualityIndex)
        {
            VideoRecorderQualitySetting setting = null;
            if (qualityIndex != null)
            {
                if (ResolutionLevels != null && ResolutionLevels.Count > qualityIndex.ResolutionIndex &&
                    BitRateLevels != null && BitRateLevels.Count > qualityIndex.BitRateIndex &&
                    FpsLevels != null && FpsLevels.Count > qualityIndex.FpsIndex)
                {
                    setting = new VideoRecorderQualitySetting()
                    {
                        Resolution = ResolutionLevels[qualityIndex.ResolutionIndex],
                        BitRate = BitRateLevels[qualityIndex.BitRateIndex],
                        Fps = FpsLevels[qualityIndex.FpsIndex]
                    };
                }
                else
                {
                    LogHelper.LogError($"{GetType()} ConvertSetting error: ResolutionIndex={qualityIndex.ResolutionIndex}, BitRateIndex={qualityIndex.BitRateIndex}, FpsIndex={qualityIndex.FpsIndex}");
                }
            }

            return setting;
        }
    }

    /// <summary>
    /// Positions in the resolution, bit-rate and fps level lists, not the values themselves.
    /// </summary>
    public class VideoRecorderQualityIndex
    {
        public int ResolutionIndex;

        public int BitRateIndex;

        public int FpsIndex;
    }
    
    public class VideoRecorderConfigHandler
    {
        public System.Collections.Generic.List<string> ResolutionLevels { get; private set; }
        public System.Collections.Generic.List<int> BitRateLevels { get; private set; }
        public System.Collections.Generic.List<int> FpsLevels { get; private set; }

        /// <summary>
        /// Preset triples read from the Config array and looked up by position.
        /// </summary>
        private System.Collections.Generic.List<VideoRecorderQualityIndex> _qualityIndexs;
        
        private VideoRecorderQualityIndex _userDefineQualityIndex;

        /// <summary>
        /// Reads Level.Resolution, Level.BitRate, Level.Fps and Config from the parsed JSON; a
        /// missing key leaves its property null. A missing Level object leaves the three lists as
        /// they were, while Config is replaced whenever the file parses.
        /// </summary>
        public void LoadConfig(string path)
        {
            var jObject = SylaTec.JsonHelper.ParseConfig(path);
            if (jObject != null)
            {
                var levelJToken = jObject["Level"];
                if (levelJToken != null)
                {
                    ResolutionLevels = levelJToken["Resolution"]?.ToObject<System.Collections.Generic.List<string>>();
                    BitRateLevels = levelJToken["BitRate"]?.ToObject<System.Collections.Generic.List<int>>();
                    FpsLevels = levelJToken["Fps"]?.ToObject<System.Collections.Generic.List<int>>();
                }
                _qualityIndexs = jObject["Config"]?.ToObject<System.Collections.Generic.List<VideoRecorderQualityIndex>>();
            }
            else
            {
                LogHelper.LogError($"{GetType()} LoadConfig error: path={path}");
            }
        }

        /// <summary>
        /// Accepts indices 0 to Count - 1. The stored object is returned itself, so changing it
        /// alters the loaded preset.
        /// </summary>
        public VideoRecorderQualityIndex GetQualityIndexByIndex(int index)
        {
            VideoRecorderQualityIndex qualityIndex = null;
            if (index >= 0 && _qualityIndexs != null && _qualityIndexs.Count >= index + 1)
            {
                qualityIndex = _qualityIndexs[index];
            }
            return qualityIndex;
        }
        
        public VideoRecorderQualityIndex GetUserDefineQualityIndex()
        {
            return _userDefineQualityIndex;
        }
        
        /// <summary>
        /// Maps each value to a position with IndexOf, which takes the first match. All three
        /// values must be found; otherwise the previous user setting is kept and the call is
        /// logged. The level lists must be loaded first, because a null list throws here.
        /// </summary>
        public void SetUserDefineSetting(string resolution, int bitRate, int fps)
        {
            var resolutionIndex = ResolutionLevels.IndexOf(resolution);
            var bitRateIndex = BitRateLevels.IndexOf(bitRate);
            var fpsIndex = FpsLevels.IndexOf(fps);

            if (resolutionIndex >= 0 && bitRateIndex >= 0 && fpsIndex >= 0)
            {
                SetUserDefineSettingByIndex(resolutionIndex, bitRateIndex, fpsIndex);
            }
            else
            {
                LogHelper.LogError($"{GetType()} SetUserDefineSetting error: resolution={resolution}, bitRate={bitRate}, fps={fps}");
            }
        }
        
        /// <summary>
        /// Creates the user triple once and then overwrites its fields in place, so a reference
        /// taken earlier from GetUserDefineQualityIndex sees the new values. The indices are not
        /// validated.
        /// </summary>
        public void SetUserDefineSettingByIndex(int resolutionIndex, int bitRateIndex, int fpsIndex)
        {
            if (_userDefineQualityIndex == null)
            {
                _userDefineQualityIndex = new VideoRecorderQualityIndex();
            }

            _userDefineQualityIndex.ResolutionIndex = resolutionIndex;
            _userDefineQualityIndex.BitRateIndex = bitRateIndex;
            _userDefineQualityIndex.FpsIndex = fpsIndex;
        }
    }
}
