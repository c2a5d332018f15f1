/*
 * Holds one scene's server configuration. ParseData accepts a ServerConfigData only when it is
 * newer than the one held, then ParseConfigData fills the typed properties from the SceneInfo and
 * SceneInfoExtend sections of its Config JSON. UsedTimes and AbSize live inside Data itself and
 * are carried across each accepted update. SaveConfig splits the same Config JSON back into
 * separate files in a scene folder. When no saved config exists, ParseOldData fills the properties
 * from a legacy ItemSceneData instead.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SylaTec
{
    /// <summary>
    /// 转场配置
    /// </summary>
    public class SceneConfig : BaseConfigItem
    {
        public const int CurrentVersion = 1;

        /// <summary>
        /// 已使用次数
        /// </summary>
        public int UsedTimes
        {
            // Kept as an entry of Data rather than a field, so it is stored with the config, and a
            // missing entry reads as 0. Data must be set before either accessor is used.
            get => Data["UsedTimes"]?.ToObject<int>() ?? 0;
            set => Data["UsedTimes"] = value;
        }

        /// <summary>
        /// 场景SceneName.ab的大小
        /// </summary>
        public int AbSize
        {
            get => Data["AbSize"]?.ToObject<int>() ?? 0;
            set => Data["AbSize"] = value;
        }

        /// <summary>
        /// These properties are written only by ParseConfigData and ParseOldData. A list or
        /// dictionary stays null when its key is absent.
        /// </summary>
        public string Guid { get; protected set; }
        public List<string> PartGuids { get; protected set; }
        public string LoadType { get; protected set; }
        public string Name { get; protected set; }
        public Dictionary<string, string> NameDict { get; protected set; }
        public string Category { get; protected set; }
        public List<string> Tags { get; protected set; }
        public List<string> ThemeTypes { get; protected set; }
        public string Postprocessing { get; protected set; }
        public string Cover { get; protected set; }
        public string Preview { get; protected set; }
        public List<string> Icons { get; protected set; }
        public List<string> TemplateConfig { get; protected set; }
        public string TimelineTransitionConfig { get; protected set; }

        /// <summary>
        /// Returns true only when an update was accepted and its Config parsed. A null or not newer
        /// update leaves everything as it was and returns false.
        /// </summary>
        public override bool ParseData(ServerConfigData updateData)
        {
            var isChangeData = false;
            // For example, with a held UpdateTime of 100, an update stamped 100 is ignored and one
            // stamped 120 is accepted. With no Data yet, any non-null update is accepted.
            if (updateData != null && (Data == null || updateData.UpdateTime > Data.UpdateTime))
            {
                if (Data != null)
                {
                    // These values come from local requests rather than the server config. They
                    // are copied into the incoming data before it replaces Data, or they would
                    // drop back to 0.
                    updateData["UsedTimes"] = UsedTimes;
                    updateData["AbSize"] = AbSize;
                }
                // Data is replaced before parsing, so a Config that fails to parse still leaves
                // the new Data in place while the typed properties keep their previous values.
                Data = updateData;
                isChangeData = ParseConfigData(Data.Config);
            }
            return isChangeData;
        }

        protected override bool ParseConfigData(string json)
        {
            var isParseSuccess = false;
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var jObject = JObject.Parse(json);
                    if (jObject != null)
                    {
                        var sceneInfo = jObject["SceneInfo"];
                        // Each section is optional. When one is missing, its properties keep
                        // whatever the last successful parse or ParseOldData set.
                        if (sceneInfo != null)
                        {
                            Guid = sceneInfo["Guid"]?.ToString();
                            PartGuids = sceneInfo["PartGuids"]?.ToObject<List<string>>();
                            LoadType = sceneInfo["LoadType"]?.ToString();
                            Name = sceneInfo["Name"]?.ToString();
                        }
                        var sceneInfoExtend = jObject["SceneInfoExtend"];
                        if (sceneInfoExtend != null)
                        {
                            Postprocessing = sceneInfoExtend["Postprocessing"]?.ToString();
                            NameDict = sceneInfoExtend["NameDict"]?.ToObject<Dictionary<string, string>>();
                            Category = sceneInfoExtend["Category"]?.ToString();
                            Tags = sceneInfoExtend["Tags"]?.ToObject<List<string>>();
                            ThemeTypes = sceneInfoExtend["ThemeTypes"]?.ToObject<List<string>>();
                            Cover = sceneInfoExtend["Cover"]?.ToString();
                            Preview = sceneInfoExtend["Preview"]?.ToString();
                            Icons = sceneInfoExtend["Icons"]?.ToObject<List<string>>();
                            TemplateConfig = sceneInfoExtend["TemplateConfig"]?.ToObject<List<string>>();
                            TimelineTransitionConfig = sceneInfoExtend["TimelinTransitionConfig"]?.ToString();
                        }
                        // Success only means the JSON parsed as an object, and it is reported even
                        // when both sections are absent.
                        isParseSuccess = true;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from parsing or ToObject conversion are logged and reported as
                    // failure. Properties assigned before the failing key keep their new values.
                    LogHelper.LogError($"{GetType()} {Id} {Data?.Name} ParseConfig Error: {e}");
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} {Id} {Data?.Name} ParseConfigData Error: json is null");
            }
            return isParseSuccess;
        }

        public override void SaveConfig(string path)
        {
            // Data must not be null here, since Data.Config is read before any check.
            if (!string.IsNullOrEmpty(Data.Config))
            {
                try
                {
                    var jObject = JObject.Parse(Data.Config);
                    if (jObject != null)
                    {
                        var oldSceneInfo = jObject["SceneInfo"]?.ToObject<JObject>();
                        // The saved SceneInfo starts from the stored section and overrides only
                        // Id, Cover, Tags and Postprocessing with the current values. A null Tags
                        // writes a null token.
                        var newSceneInfo = new PriviZo.PPTSceneModule.ItemSceneData(oldSceneInfo)
                        {
                            Id = this.Id,
                            ["Cover"] = this.Cover,
                            ["Tags"] = Tags == null ? null : new JArray(Tags),
                            ["Postprocessing"] = Postprocessing,
                        };
                        JsonHelper.SaveConfig(newSceneInfo.GetJObject(), Path.Combine(path, "SceneInfo.json"));
                        // CameraPoint and PathPoint are written as files of their own. A missing
                        // section passes null text to the writer.
                        FileHelper.WriteAllText(Path.Combine(path, "CameraPoint.json"), jObject["CameraPoint"]?.ToString());
                        FileHelper.WriteAllText(Path.Combine(path, "PathPoint.json"), jObject["PathPoint"]?.ToString());
                        // The base config goes into a file named after Id inside the folder, which
                        // is the id/id path that SceneDataManager checks when it reloads local
                        // scenes.
                        base.SaveConfig(Path.Combine(path, Id));
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogError($"{GetType()} SaveConfig Error: {Id} {Data?.Name} {e}");
                }
            }
            else
            {
                LogHelper.LogError($"{GetType()} SaveConfig Error: {Id} {Data?.Name} json is null");
            }
        }

        public void ParseOldData(PriviZo.PPTSceneModule.ItemSceneData data)
        {
            if (Data == null)
            {
                // An empty ServerConfigData is created so that Data.Id can be set below.
                Data = new ServerConfigData(new JObject());
            }
            try
            {
                Data.Id = data.Id;
                Guid = data.Guid;
                LoadType = data.LoadType;
                Name = data.Name;
                // Legacy cover, preview and icon entries are kept without their extension, so
                // "cover.png" becomes "cover". SceneDataManager then uses these names as resource
                // identifiers.
                Cover = Path.GetFileNameWithoutExtension(data["Cover"]?.ToString());
                Preview = Path.GetFileNameWithoutExtension(data["Preview"]?.ToString());
                Tags = data["Tags"]?.ToObject<List<string>>();
                var sceneTypes = ThemeManager.Instance.GetAllSceneType();
                // ThemeTypes is the subset of Tags that ThemeManager reports as scene types. It
                // stays null when Tags is null.
                ThemeTypes = Tags?.Where(tag => sceneTypes.Contains(tag)).ToList();
                Icons = data["Icons"]?.ToObject<List<string>>()?.Select(Path.GetFileNameWithoutExtension).ToList();
                Postprocessing = data["Postprocessing"]?.ToString();
            }
            catch (Exception e)
            {
                // Any failure is logged, and fields set before it keep their values.
                LogHelper.LogError(e);
            }
        }
    }
}
