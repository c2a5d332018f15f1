using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using CharacterComponent;
using Common;
using DataMaker;
using UnityEngine;

namespace AIAssistant
{
    public class ConfigManager
    {
        /// <summary>
        /// The instance is created on first access, with no locking.
        /// </summary>
        private static ConfigManager _instance;

        private SettingData settingData;


        /// <summary>
        /// ReadLocalProxy runs synchronously inside Initialize, so a handler attached afterwards
        /// misses this event. Such a caller should check IsExcelConfigLoadComplete instead.
        /// </summary>
        public Action onExcelConfigLoadComplete;
        /// <summary>
        /// The event is raised only after settings load successfully. A failed load never raises
        /// it.
        /// </summary>
        public Action onSettingDataLoadComplete;

        public static ConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ConfigManager();
                }

                return _instance;
            }
        }

        #region property

        public SettingData SettingData => settingData;


        public bool StartShow => startShow;
        private bool startShow = true;
        private int rbX = -1;
        private int rbY = -1;
        private bool hasCmdPos = false;
        private bool _isFirstCharacter = true;
        private string greetText = "";
        private bool _showAPPOnCharacterGenerate = false;
        private bool _bMoveToAppData = false;
        public bool IsExcelConfigLoadComplete => _isExcelConfigLoadComplete;
        private bool _isExcelConfigLoadComplete = false;

        #endregion

        #region private

        #endregion

        #region public

        public void Initialize()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The handler is subscribed before loading so it is in place when the load completes.
            // Each further call to Initialize adds it again.
            onSettingDataLoadComplete += OnSettingLoadComplete;
            LoadConfigData();
            sw.Stop();
            DebugLog.Info(string.Format("Moudle <{0}> initialize spend <{1}> s!", GetType().Name, sw.Elapsed.TotalSeconds));
        }

        public void Release()
        {
            // These are the five templates registered in LoadConfigData. A CharacterDataSet built
            // after Release finds none of them and stays empty.
            LocalProxy.Remove(LocalAnimationResTemplate.NAME);
            LocalProxy.Remove(LocalAnimationTypeTemplate.NAME);
            LocalProxy.Remove(LocalCharacterAnimationTemplate.NAME);
            LocalProxy.Remove(LocalCharacterTemplate.NAME);
            LocalProxy.Remove(LocalVoiceTemplate.NAME);

        }

        private void LoadSettingData()
        {
            // settingData is replaced only with a non-null result. On failure the error is logged
            // and the previous value is kept, which is null on the first load.
            FileHelper.ReadCommonSettingFromFile<SettingData>(StrConfig.PATH_SettingConfig, setting =>
            {
                if (setting != null)
                {
                    settingData = setting;
                    DebugLog.Info("Load SettingData success file:" + StrConfig.PATH_SettingConfig);
                    TimerDebugger.Instance.LogTimeSinceStart("ConfigManager load Setting complete");
                    if (onSettingDataLoadComplete != null)
                    {
                        onSettingDataLoadComplete();
                    }
                }
                else
                {
                    DebugLog.Error("Load SettingData failure!" + StrConfig.PATH_SettingConfig);
                }
            });
        }

        private IEnumerator _LoadSettingDataAndroid()
        {
            // Files inside the APK are addressed through a jar:file URL, which WWW can read.
            var filepath = "jar:file://" + Application.dataPath + "!/assets/";
            filepath += "AIAssistant/Config/Setting.json";
            var www = new WWW(filepath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // The completion event fires only when the JSON parses.
                if (JsonHelperUtility.LoadJsonFromString<SettingData>(www.text, out settingData))
                {
                    if (onSettingDataLoadComplete != null)
                    {
                        onSettingDataLoadComplete();
                    }
                }
            }
            else
            {
            }
        }


        private void OnSettingLoadComplete()
        {
        }

        public void LoadConfigData()
        {
            LocalProxy.Regist(LocalAnimationResTemplate.NAME, new LocalAnimationResTemplate());
            LocalProxy.Regist(LocalAnimationTypeTemplate.NAME, new LocalAnimationTypeTemplate());
            LocalProxy.Regist(LocalCharacterAnimationTemplate.NAME, new LocalCharacterAnimationTemplate());
            LocalProxy.Regist(LocalCharacterTemplate.NAME, new LocalCharacterTemplate());
            LocalProxy.Regist(LocalVoiceTemplate.NAME, new LocalVoiceTemplate());

            // The settings load and the binary read below are independent, and neither waits for
            // the other.
            LoadSettingData();

            // If the file is missing, or reading it throws, the error is logged and completion is
            // never flagged or announced.
            if (File.Exists(StrConfig.PATH_ResourceDataBytes))
            {
                try
                {
                    ReadLocalProxy(File.ReadAllBytes(StrConfig.PATH_ResourceDataBytes));
                }
                catch (Exception e)
                {
                    DebugLog.Error(e.Message);
                }
            }
            else
            {
                DebugLog.Error("Can't get resource config file. path is " + StrConfig.PATH_ResourceDataBytes);
            }
        }

        private IEnumerator LoadConfigInAndroid()
        {
            string filepath = "jar:file://" + Application.dataPath + "!/assets/";
            filepath += "AIAssistant/Config/ResourcesData.bytes";

            var www = new WWW(filepath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                ReadLocalProxy(www.bytes);
            }
            else
            {
                DebugLog.Error(www.error);
            }
        }

        private void ReadLocalProxy(byte[] data)
        {
            if (data != null)
            {
                // The data is a series of blocks, each holding a class name, a byte count, then
                // that many bytes. The template registered under that name reads the bytes, so its
                // LoadData must consume exactly readSize bytes for the next readString to land on
                // the next block.
                ByteArray stream = new ByteArray(data, data.Length);
                while (true)
                {
                    string className = stream.readString();
                    int readSize = stream.readInt();
                    if (stream.GetLastSize() >= readSize)
                    {
                        iLocalDataBase local = LocalProxy.Retrieve(className);
                        local.LoadData(stream, readSize, false);
                    }

                    // This is checked after each block, so the loop ends only when GetLastSize()
                    // reaches zero or below.
                    if (stream.GetLastSize() <= 0)
                    {
                        break;
                    }
                }
            }

            // This is reached even with null data, so null input still counts as complete.
            _isExcelConfigLoadComplete = true;
            TimerDebugger.Instance.LogTimeSinceStart("ConfigManager LoadExcel complete");
            if (onExcelConfigLoadComplete != null)
            {
                onExcelConfigLoadComplete();
            }
        }


        /// <summary>
        /// The current settingData is written, and the callback only logs the bool result.
        /// </summary>
        public void SaveSettingData()
        {
            string path = StrConfig.PATH_SettingConfig;
            FileHelper.WriteCommonSettingToFile<SettingData>(path, settingData, b =>
            {
                DebugLog.Info("Configmanager:: saveSettingData :: " + b.ToString());
            });
        }

        /// <summary>
        /// This returns the stored coordinates through the out parameters, and hasCmdPos as the
        /// result. With the defaults these are -1, -1 and false.
        /// </summary>
        public bool GetRightBottom(out int rightBottomX, out int rightBottomY)
        {
            rightBottomX = rbX;
            rightBottomY = rbY;
            return hasCmdPos;
        }

        /// <summary>
        /// WinStandalone takes StartShow, which is true by default, and WinModule takes
        /// LaunchParams.showOnInit. Android leaves the flag at false.
        /// </summary>
        private void SetShowAppWhenCharacterGenerate()
        {
            DebugLog.Info("ConfigManager :: Start show is " + startShow.ToString());
            if (AIAssistantManager.Instance.LaunchType == LaunchType.WinStandalone)
            {
                _showAPPOnCharacterGenerate = StartShow;
            }
            else if (AIAssistantManager.Instance.LaunchType == LaunchType.WinModule)
            {
                _showAPPOnCharacterGenerate = AIAssistantManager.Instance.LaunchParams.showOnInit;
            }
        }

        #endregion
    }
}
