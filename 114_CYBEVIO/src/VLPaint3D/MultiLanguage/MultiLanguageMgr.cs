/*
 * Registers a localization module from a CSV file under streaming assets and serves translated
 * strings, either by key or by writing them into a Text found under a transform. Init must set the
 * module first. Until it does, both lookups log an error and leave the text unchanged or return an
 * empty string. Language-change messages are passed on to the onLanguageChanged subscribers.
 */
using System;
using Localization.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace VLPaint3D.MultiLanguage
{
    ///<summary>
    /// 多语言资源管理
    ///</summary>
    internal static class MultiLanguageMgr
    {
        private static LocalizationInstance _localizationInstance;

        public static Action onLanguageChanged;

        public static void Init()
        {
            var resPath = Application.streamingAssetsPath + "/3DPainter/Localization_3DPainter.csv";
            _localizationInstance = LocalizationManager.RegisterModule("3DPainter",resPath);
            MessageHelper.AddListener<string, string>("MSG_ON_LOCALIZATION_LANGUAGE_CHANGE", OnChangeLanguage);
        }

        public static void SetMultiLanguage(this Transform dlg, string path, string key)
        {
            if (_localizationInstance == null)
            {
                Debug.LogError("3DPainter Register Localization Module Failed");
                return;
            }
            // The null-conditional Find skips a missing child path or a child that has no Text,
            // without any error.
            Text text = dlg.Find(path)?.GetComponent<Text>();
            if(text)
                text.text = _localizationInstance.Get(key);
        }

        public static string GetstringByKey(string key)
        {
            if (_localizationInstance == null)
            {
                Debug.LogError("3DPainter Register Localization Module Failed");
                return "";
            }
            return _localizationInstance.Get(key);
        }
        private static void OnChangeLanguage(string languageName, string languageCode)
        {
            onLanguageChanged?.Invoke();
        }
    }
}
