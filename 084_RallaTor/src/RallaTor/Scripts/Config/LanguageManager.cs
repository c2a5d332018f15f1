/*
 * Loads one CSV localization module from the streaming-assets folder and passes language switching
 * and text lookups to Localization.Loc.LocalizationManager. InitLanguage registers the module
 * under the name RallaTorPlugin, and GetValueByKey reads from that name, so InitLanguage should
 * run before any lookup. SetLanguageCode switches the language first and then raises
 * OnReflashLanguage.
 */
using Autofac;
using UnityEngine;
using UnityEngine.Events;

// ReSharper disable once CheckNamespace
namespace RallaTor.Scripts.Config
{
    [Register(Singleton = true)]
    public class LanguageManager
    {
        /// <summary>
        /// Raised with the new code after the language has already switched, so handlers that
        /// re-read their texts get the new language.
        /// </summary>
        public event UnityAction<string> OnReflashLanguage;

       
    
        private void LoginRegisterModule()
        {
            var readPath = Application.streamingAssetsPath + "/RallaTorPlugin/Localization/" +
                          "Localization_RallaTorPlugin.csv";

            if (string.IsNullOrEmpty(readPath))
            {
                Debug.Log("LoginRegisterModule path is not exist");
                return;
            }
            Debug.Log("LoginRegisterModule file , path:" + readPath);
            Localization.Loc.LocalizationManager.RegisterModule("RallaTorPlugin", readPath);
        }

        public void InitLanguage()
        {
            LoginRegisterModule();
        }

        public void SetLanguageCode(string languageCode)
        {
            Localization.Loc.LocalizationManager.SetLanguageByCode(languageCode);

            if (OnReflashLanguage != null)
                OnReflashLanguage(languageCode);
        }

        /// <summary>
        /// The module name must match the one LoginRegisterModule passes to RegisterModule.
        /// </summary>
        public string GetValueByKey(string key)
        {
            return Localization.Loc.LocalizationManager.Get("RallaTorPlugin", key);
        }

        /// <summary>
        /// Use this for texts that belong to other registered modules.
        /// </summary>
        public string GetModuleValueByKey(string moduleName,string key)
        {
            return Localization.Loc.LocalizationManager.Get(moduleName, key);
        }

        public string GetLanguageCode()
        {
            return Localization.Loc.LocalizationManager.GetLanguageCode();
        }

        public string GetLanguage()
        {
            return Localization.Loc.LocalizationManager.GetLanguage();
        }
    }
}
