/*
 * Reads and updates the installer's language settings, which are stored as key=value lines in a
 * GB2312 Config.ini under the setting directory. GetInstallLanguage is the entry point: it parses
 * the file into a dictionary, records the UI language and the first-install flag, then calls
 * SetConfig. SetConfig writes the install language back and sets the file's first-install flag to
 * false. The two mapping methods convert between the codes zh_CN, en_US and zh_HK and
 * LanguageType, with None for anything else. The results live in a single, lazily created
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using SylaTec;

namespace EltaTix
{
    class InstallMultiLanguageConfig
    {
        #region 单例
        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating an instance.
        /// </summary>
        static object locker = new object();
        static InstallMultiLanguageConfig _instance;
        public static InstallMultiLanguageConfig Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (locker)
                    {
                        if (null == _instance)
                        {
                            _instance = new InstallMultiLanguageConfig();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Holds the key=value pairs from the last read. It is cleared before every read, so keys
        /// removed from the file do not linger.
        /// </summary>
        private Dictionary<string, string> _LanguageConfigDic = new Dictionary<string, string>();
        private bool _isFirstInstall;
        private LanguageType _installLanguage = LanguageType.None;

        private InstallMultiLanguageConfig()
        {

        }

        /// <summary>
        /// 是否是第一次安装
        /// </summary>
        public bool IsFirstInstall
        {
            get
            {
                return _isFirstInstall;
            }
        }

        /// <summary>
        /// 取得安装语言
        /// </summary>
        public LanguageType InstallLanguage
        {
            get
            {
                return _installLanguage;
            }
        }

        /// <summary>
        /// 读取安装语言文件数据
        /// </summary>
        private void ReadInstallLanguage()
        {
            try
            {
                _LanguageConfigDic.Clear();
                // SettingPath builds on PublicSettingManager.TempDirectory, so that must be set
                // first, for example by reading ConfigPath. Any exception here is caught and
                // logged, and the dictionary stays empty.
                string confifFileName = PublicSettingManager.Instance.SettingPath + "/Config.ini";
                if (!string.IsNullOrEmpty(confifFileName) && File.Exists(confifFileName))
                {
                    string[] lines = File.ReadAllLines(confifFileName, System.Text.Encoding.GetEncoding("GB2312"));
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Splits at the first '=', so a value may itself contain '='. Lines
                            // starting with '[' are skipped as section headers, and a repeated key
                            // keeps its last value. Example: "languageItem=en_US" stores key
                            // languageItem with value en_US. Keys are not trimmed.
                            int index = line.IndexOf('=');
                            if (line[0] != '[' && index >= 0)
                            {
                                _LanguageConfigDic[line.Substring(0, index)] = line.Substring(index + 1);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }

        /// <summary>
        /// 读取安装配置文件
        /// </summary>
        public void GetInstallLanguage()
        {
            ReadInstallLanguage();
            // If the file is missing, unreadable or has no key=value lines, nothing changes and
            // the fields keep their previous values (None and false at first).
            if (null != _LanguageConfigDic && _LanguageConfigDic.Count > 0)
            {
                string language;
                _LanguageConfigDic.TryGetValue("languageItem", out language);

                string instalLanguage;
                _LanguageConfigDic.TryGetValue("InstallLangItem", out instalLanguage);

                string isFirstInstall;
                _LanguageConfigDic.TryGetValue("isFirstInstall", out isFirstInstall);

                string fileAssocState;
                _LanguageConfigDic.TryGetValue("FileAssoc", out fileAssocState);

                // Only the exact text "true" counts; "True", "1" or a missing key all give false.
                if (isFirstInstall == "true")
                {
                    _isFirstInstall = true;
                }
                else
                {
                    _isFirstInstall = false;
                }

                _installLanguage = GteLanTypeByStr(language);

                // Writes InstallLangItem back in normalized form and writes isFirstInstall=false
                // to the file. The flag was already read above, so IsFirstInstall reports the
                // state from before this call, while later reads see false.
                SetConfig(GteLanTypeByStr(instalLanguage), false);
            }
        }

        /// <summary>
        /// Maps a config code to LanguageType. Null or any unknown code, such as "zh_TW", gives
        /// None.
        /// </summary>
        private LanguageType GteLanTypeByStr(string type)
        {
            LanguageType lanType = LanguageType.None;
            switch (type)
            {
                case "zh_CN":
                    lanType = LanguageType.SimplifiedChinese;
                    break;
                case "en_US":
                    lanType = LanguageType.English;
                    break;
                case "zh_HK":
                    lanType = LanguageType.TraditionalChinese;
                    break;
            }
            return lanType;
        }

        /// <summary>
        /// Inverse of GteLanTypeByStr. None yields an empty string, so SetConfig would write
        /// "InstallLangItem=".
        /// </summary>
        private string GetConfigStrByType(LanguageType type)
        {
            string str = string.Empty;
            switch (type)
            {
                case LanguageType.SimplifiedChinese:
                    str = "zh_CN";
                    break;
                case LanguageType.English:
                    str = "en_US";
                    break;
                case LanguageType.TraditionalChinese:
                    str = "zh_HK";
                    break;
            }
            return str;
        }

        /// <summary>
        /// 设置语言模型
        /// </summary>
        /// <param name="unstallStr"></param>
        public void SetConfig(LanguageType unstallStr, bool isFirstInstall)
        {
            try
            {
                string confifFileName =PublicSettingManager.Instance.SettingPath + "/Config.ini";
                if (!string.IsNullOrEmpty(confifFileName) && File.Exists(confifFileName))
                {
                    string[] lines = File.ReadAllLines(confifFileName, System.Text.Encoding.GetEncoding("GB2312"));
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string line = lines[i];
                        if (!string.IsNullOrEmpty(line))
                        {
                            // Splits on every '=', so only lines with exactly one '=' can be
                            // rewritten. All other lines are written back unchanged, and keys
                            // missing from the file are not added.
                            string[] cols = line.Split(new char[] { '=' });
                            if (cols.Length == 2)
                            {
                                if (cols[0] == "InstallLangItem")
                                {
                                    lines[i] = string.Format("{0}={1}", cols[0], GetConfigStrByType(unstallStr));
                                }
                                else if (cols[0] == "isFirstInstall")
                                {
                                    lines[i] = string.Format("{0}={1}", cols[0], isFirstInstall == true ? "true" : "false");
                                }

                            }
                        }

                    }
                    // Rewrites the whole file in GB2312. If the file did not exist, nothing is
                    // written.
                    File.WriteAllLines(confifFileName, lines, System.Text.Encoding.GetEncoding("GB2312"));
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "");
            }
        }
    }
}
