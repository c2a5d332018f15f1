/*
 * Keeps the voice command settings in one process-wide instance and answers lookups and edits on
 * them. There are two settings. One is local, loaded by LoadFromLocal from a JSON file in the
 * user's roaming folder. The other is carried inside the open presentation file: FileManager
 * events clear it on create, decode it on open and write it back on save, and Configs prefers it
 * when present. Matching, adding, editing and removing all walk the nested config, command and
 * operation lists returned by Configs, so they change whichever setting is active in place.
 */
using GalroRo;
using EltaTix.VoiceControl.DataModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace EltaTix.VoiceControl
{
    public class VoiceControlDataManager
    {
        /// <summary>
        /// Setting read from the local JSON file; it stays null until LoadFromLocal reads a file.
        /// </summary>
        private VoiceSetting _localSetting;
        /// <summary>
        /// Setting carried by the currently open file; null after a new file is created, after a
        /// failed open, or when the opened file stores none.
        /// </summary>
        private VoiceSetting _3dpxSetting;
        /// <summary>
        /// With both settings null the getter dereferences a null _localSetting and throws, so the
        /// Configs == null checks below only catch a loaded setting whose list is null.
        /// </summary>
        public List<VoiceControlConfig> Configs
        {
            get
            {
                if (_3dpxSetting != null)
                {
                    return _3dpxSetting.Configs;
                }
                else
                {
                    return _localSetting.Configs;
                }
            }
        }

        /// <summary>
        /// Per-user roaming application data folder plus the product name; the settings file lives
        /// in its VoiceConfig subfolder.
        /// </summary>
        private static string _roamingPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.productName);
        private static string _voiceLocalPath = Path.Combine(_roamingPath, "VoiceConfig");
        private static string _voiceSettingName = "VoiceSettingConfig.json";

        private static VoiceControlDataManager instance = null;
        private static object locker = new object();

        public static VoiceControlDataManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each constructing
                // one and subscribing the file events twice.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new VoiceControlDataManager();
                        }
                    }
                }
                return instance;
            }
        }

        private VoiceControlDataManager()
        {
            // Subscribed once for the lifetime of the single instance; nothing here unsubscribes.
            FileManager.Instance.OnFileCreateCompeleted += OnFileCreateCompeleted;
            FileManager.Instance.OnFileSaveStart += OnFileSaveStart;
            FileManager.Instance.OnFileOpenCompeleted += OnFileOpenCompeleted;
        }

        private void OnFileCreateCompeleted(object sender, FileCreateEventArgs arg)
        {
            // A new file has no setting of its own, so Configs falls back to the local setting.
            _3dpxSetting = null;
        }

        /// <summary>
        /// When the presentation has no setting of its own, a copy of the local setting is adopted.
        /// From then on Configs returns that copy, and later edits are saved into the file.
        /// </summary>
        private void OnFileSaveStart(object sender, FileSaveStartEventArgs arg)
        {
            if(_3dpxSetting == null)
            {
                // The JSON round trip produces a separate object graph, so later edits to the
                // file's setting leave _localSetting untouched; it yields null only when
                // _localSetting is null.
                this._3dpxSetting = JsonConvert.DeserializeObject<VoiceSetting>(JsonConvert.SerializeObject(this._localSetting));
            }
            if (_3dpxSetting != null)
            {
                string json = JsonConvert.SerializeObject(_3dpxSetting);
                // Stored as Base64 of the UTF-8 JSON; OnFileOpenCompeleted reverses exactly these
                // two steps.
                string base64json =  System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json));
                arg.File.VoiceSetting = base64json;
            }
        }

        private void OnFileOpenCompeleted(object sender, FileOpenedEventArgs arg)
        {
            if(!arg.Result)
            {
                Debug.LogError("文件打开失败");
                _3dpxSetting = null;
                return;
            }
            // A file with no stored setting leaves Configs on the local setting.
            if (string.IsNullOrEmpty(arg.File.VoiceSetting))
            {
                _3dpxSetting = null;
                return;
            }
            // Text that is not valid Base64 makes FromBase64String throw before the assignment, so
            // the previous _3dpxSetting stays in place.
            byte[] outputb = Convert.FromBase64String(arg.File.VoiceSetting);
            string orgStr = Encoding.UTF8.GetString(outputb);
            _3dpxSetting = JsonConvert.DeserializeObject<VoiceSetting>(orgStr);
        }

        /// <summary>
        /// 从本地加载数据
        /// </summary>
        public void LoadFromLocal()
        {

            if (!Directory.Exists(_voiceLocalPath))
            {
                Directory.CreateDirectory(_voiceLocalPath);
            }
            // Full path of the local settings file, rebuilt the same way in SaveToLocal.
            string settingsPath = $"{_voiceLocalPath}/{_voiceSettingName}";
            if(File.Exists(settingsPath))
            {
                this._localSetting = LoadConfig(settingsPath);
            }
            else
            {
                //拷贝配置文件到本地
                string pathName = System.IO.Path.Combine(Application.streamingAssetsPath, "Config/" + _voiceSettingName);
                // First run copies the default settings shipped under StreamingAssets/Config; with
                // overwrite false and the target just checked as missing, the copy only fails if
                // the source is absent, and File.Copy then throws.
                File.Copy(pathName, settingsPath, false);
                if(File.Exists(settingsPath))
                {
                    this._localSetting = LoadConfig(settingsPath);
                }
            }
        }

        private VoiceSetting LoadConfig(string path)
        {
            string json = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<VoiceSetting>(json);
        }

        public void Save()
        {
            // Only the local setting is written to disk here; while a file setting is active its
            // edits reach disk through OnFileSaveStart when the file is saved.
            if(_3dpxSetting != null)
            {
            }
            else
            {
                SaveToLocal();
            }
        }

        private void SaveToLocal()
        {
            string json = JsonConvert.SerializeObject(_localSetting);
            string settingsPath = $"{_voiceLocalPath}/{_voiceSettingName}";
            try
            {
                // FileMode.Create truncates an existing file, so the whole setting is rewritten
                // each time; any IO error is logged and not rethrown.
                FileStream fs = new FileStream(settingsPath, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
                sw.WriteLine(json);
                sw.Close();
                fs.Close();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private void PrintString()
        {
            // Dumps the active configs as JSON only when running in the Editor; called after each
            // add and edit.
            if(Application.isEditor)
            {
                if(Configs != null)
                {
                    string json = JsonConvert.SerializeObject(Configs);
                    global::LogHelper.Log("Editor环境输出语音配置->" + json, global::LogHelper.LogType.Info);
                }
            }
        }

        /// <summary>
        /// 匹配用户说的话
        /// </summary>
        public VoiceControlCommand MatchingCommond(string voiceCommond)
        {
            if(Configs == null)
            {
                return null;
            }
            // Walks configs, commands and items in list order and returns the first hit, so
            // earlier items win when several would match.
            foreach (var config in Configs)
            {
                foreach (var command in config.Commands)
                {
                    foreach (var item in command.Items)
                    {
                        //如果没有唤醒词匹配到一个则返回
                        if(string.IsNullOrEmpty(item.WakeupCommond) && voiceCommond.Contains(item.VoiceCommond))
                        {
                            // With no wake word, an item matches when its phrase occurs anywhere
                            // in the spoken text, using case-sensitive ordinal Contains. The
                            // result copies the command's asset fields and holds item.Clone() of
                            // the one matched item.
                            return new VoiceControlCommand {
                                AssetName = command.AssetName,
                                AssetType = command.AssetType,
                                KeyWord = command.KeyWord,
                                Items = new List<VoiceControlOperation>() { item.Clone() }
                            };
                        }
                        else if (!string.IsNullOrEmpty(item.WakeupCommond))
                        {
                            //拥有唤醒词, 需要先匹配唤醒词, 然后匹配语音
                            //需要唤醒词在说的话里, 并且在说的话中的词的位置要比唤醒词靠后
                            int wakeIndex = voiceCommond.IndexOf(item.WakeupCommond, StringComparison.OrdinalIgnoreCase);
                            int voiceIndex = voiceCommond.IndexOf(item.VoiceCommond, StringComparison.OrdinalIgnoreCase);
                            // Both words must occur, ignoring case, and the wake word must start
                            // no later than the phrase. For example, a wake word at index 0 and
                            // the phrase at index 6 match, while the reverse order does not. Only
                            // the first occurrence of each word is compared.
                            if (wakeIndex != -1 && voiceIndex != -1 && wakeIndex <= voiceIndex)
                            {
                                return new VoiceControlCommand
                                {
                                    AssetName = command.AssetName,
                                    AssetType = command.AssetType,
                                    KeyWord = command.KeyWord,
                                    Items = new List<VoiceControlOperation>() { item.Clone() }
                                };
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 添加语音控制
        /// </summary>
        public bool AdddCommond(VoiceConfigType type, string keyWord, string title, string wakeupCommond, string voiceCommond, int jumpPageIndex)
        {
            if (Configs == null)
            {
                return false;
            }
            // Rejects a phrase already used by any operation in any config, compared by exact
            // case-sensitive equality.
            bool isSame = FindOperationByVoice(voiceCommond, "");
            if(isSame)
            {
                return false;
            }
            // Returns false without adding anything when the type or the keyword has no entry.
            var config = Configs.Find(model => model.Type == type);
            if (config == null)
            {
                return false;
            }
            var command = config.Commands.Find(model => model.KeyWord == keyWord);
            if(command == null)
            {
                return false;
            }
            // New operations are always Custom, which is what lets RemoveCommand delete them
            // later. Each gets a fresh Guid and a WakeupDuration of 3.
            VoiceControlOperation op = new VoiceControlOperation
            {
                Guid = Guid.NewGuid().ToString(),
                Title = title,
                Type = VoiceOperationType.Custom,
                WakeupCommond = wakeupCommond,
                WakeupDuration = 3f,
                VoiceCommond = voiceCommond,
                JumpPageIndex = jumpPageIndex
            };
            command.Items.Add(op);
            PrintString();
            return true;
        }

        /// <summary>
        /// 匹配语音命令是否有重复
        /// </summary>
        public bool FindOperationByVoice(string commond, string ingoreCurrentGuid)
        {
            // Uses exact string equality, unlike the case-insensitive matching in MatchingCommond.
            // The operation whose Guid equals ingoreCurrentGuid is skipped, so an edited operation
            // does not clash with itself.
            foreach (var config in Configs)
            {
                foreach (var command in config.Commands)
                {
                    var info = command.Items.Find(model =>
                    {
                        //忽略检查
                        if (model.Guid == ingoreCurrentGuid) { return false; }
                        return model.VoiceCommond == commond;
                    });
                    if (info != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same scan as FindOperationByVoice, but comparing wake words instead of phrases.
        /// </summary>
        public bool FindOperationByWakeupCommond(string commond, string ingoreCurrentGuid)
        {
            foreach (var config in Configs)
            {
                foreach (var command in config.Commands)
                {
                    var info = command.Items.Find(model =>
                    {
                        //忽略检查
                        if (model.Guid == ingoreCurrentGuid) { return false; }
                        return model.WakeupCommond == commond;
                    });
                    if (info != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 修改语音控制
        /// </summary>
        public bool EditorCommond(string guid, string wakeupCommond, string voiceCommond, int jumpPageIndex)
        {
            // The duplicate check excludes the operation being edited, so re-saving it with its
            // own unchanged phrase succeeds.
            bool isSame = FindOperationByVoice(voiceCommond, guid);
            if(isSame)
            {
                return false;
            }
            var op = this.FindCommandByGuid(guid);
            if (op == null)
            {
                Debug.LogError("修改语音控制错误");
                return false;
            }
            // Edits the stored operation in place, so the change lands in whichever setting
            // Configs returned; Title and Type keep their old values.
            op.WakeupCommond = wakeupCommond;
            op.VoiceCommond = voiceCommond;
            op.JumpPageIndex = jumpPageIndex;
            PrintString();
            return true;
        }



        public VoiceControlOperation FindCommandByGuid(string guid)
        {
            VoiceControlOperation data = null;
            foreach (var config in Configs)
            {
                foreach (var command in config.Commands)
                {
                    var op = command.Items.Find(model => model.Guid == guid);
                    if (op != null)
                    {
                        data = op;
                        // break leaves only the command loop and the config loop keeps going, so a
                        // guid present in several configs yields the last one found.
                        break;
                    }
                }
            }
            return data;
        }


        /// <summary>
        /// 删除语音控制
        /// </summary>
        public bool RemoveCommand(string guid)
        {
            // Finds the list that holds the guid, looks the operation up again and refuses System
            // operations, so only Custom ones added by users can be removed.
            List<VoiceControlOperation> ops = null;
            foreach (var config in Configs)
            {
                foreach (var command in config.Commands)
                {
                    var op = command.Items.Find(model => model.Guid == guid);
                    if (op != null)
                    {
                        ops = command.Items;
                        break;
                    }
                }
            }
            if(ops == null)
            {
                Debug.LogError("删除语音控制错误, items为空");
                //不存在的cmd
                return false;
            }
            VoiceControlOperation op2 = FindCommandByGuid(guid);
            if (op2 == null || op2.Type == VoiceOperationType.System)
            {
                //系统预设的缩功能不可以删除
                Debug.LogError("删除语音控制错误, guid不匹配:" + guid);
                return false;
            }
            // Removes by reference from the list found above, returning false if that list does
            // not hold op2.
            return ops.Remove(op2);
        }

        public List<VoiceControlCommand> GetCommands(VoiceConfigType type)
        {
            if(Configs == null)
            {
                return null;
            }
            var config = Configs.Find(model => model.Type == type);
            // Returns the live command list, or null when no config has this type.
            return config?.Commands;
        }

        /// <summary>
        /// Returns the live item list of the first command, in config order, whose KeyWord equals
        /// keyword, so changes made by callers change the setting itself.
        /// </summary>
        public List<VoiceControlOperation> GetOperation(string keyword)
        {
            foreach (var config in Configs)
            {
                var command = config.Commands.Find(mode => mode.KeyWord == keyword);
                if (command != null)
                {
                    return command.Items;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects the Custom jump-to-page operations whose target page is in pageIndexs, together
        /// with each one's position in the list. For example, items [System, Custom to 3, Custom to
        /// 5] with pages {5} give results [the third item] and indexs [2]. Both outputs are set to
        /// null when the list is missing or empty.
        /// </summary>
        public void FindPageVoiceControls(List<int> pageIndexs, ref List<VoiceControlOperation> results, ref List<int> indexs)
        {
            var list = GetOperation("跳转到指定页");
            if(list == null || list.Count <= 0)
            {
                results = null;
                indexs = null;
                return;
            }
            indexs = new List<int>();
            results = new List<VoiceControlOperation>();
            for (int i = 0, count = list.Count; i < count; i++)
            {
                var item = list[i];
                if(item.Type == VoiceOperationType.Custom && pageIndexs.Contains(item.JumpPageIndex))
                {
                    indexs.Add(i);
                    results.Add(item);
                }
            }
        }

        public void RemoveCommands(List<VoiceControlOperation> datas)
        {
            // Each operation is removed by its Guid; a failed removal is only logged inside
            // RemoveCommand.
            if(datas == null || datas.Count <= 0)
            {
                return;
            }
            foreach (var item in datas)
            {
                RemoveCommand(item.Guid);
            }
        }

        /// <summary>
        /// Puts operations back at positions recorded by FindPageVoiceControls, applied in order,
        /// so ascending positions rebuild the original order. For example, removing b and d from
        /// [a,b,c,d] at 1 and 3 leaves [a,c]; inserting b at 1 gives [a,b,c], and d at 3 is past
        /// the end and appends to give [a,b,c,d].
        /// </summary>
        public void InsertJumpPageData(List<VoiceControlOperation> datas, List<int> indexs)
        {
            // Needs non-empty datas and indexs, and indexs must hold at least as many entries as
            // datas.
            if(!(datas != null && datas.Count > 0 && indexs != null) || !(indexs.Count > 0))
            {
                return;
            }
            var list = GetOperation("跳转到指定页");
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                var item = datas[i];
                int index = indexs[i];
                if(index >= list.Count)
                {
                    list.Add(item);
                }
                else
                {
                    list.Insert(index, item);
                }
            }
        }
    }
}
