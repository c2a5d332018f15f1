/*
 * Per-module localization lookup. Initialize stores the module name and config path and, outside
 * the editor, replaces any same-named child of LocalizationManager.RunTimeSourceParent with a new
 * GameObject carrying a LanguageSource. Get and the GetTermTranslation and TryGetTermTranslation
 * overloads all funnel into the four-argument TryGetTermTranslation. That method reads the term
 * from that source and applies the RTL fix only when asked. In a build, lookups depend on source,
 * which this class assigns only in Initialize, so Initialize must run first.
 */
using LitJson;
using System;

namespace Localization.Loc
{
    // Utility class.
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;

        // This is only here for backwards compatibility
        [NonSerialized]
        public bool Compressed;

        public LanguageData()
        {
        }
    }

    public class LocalizationInstance
    {
        public LanguageSource source;

        public string moduleName = string.Empty;
        public string configPath = string.Empty;

        public void Initialize(string moduleName, string configPath)
        {
            // A null or empty argument returns early and leaves the module name, path and source
            // from any earlier call as they were.
            if (string.IsNullOrEmpty(moduleName) || string.IsNullOrEmpty(configPath))
            {
                return;
            }
            this.moduleName = moduleName;
            this.configPath = configPath;
            if (!UnityEngine.Application.isEditor) // what you only want to have in your builds
            {
                // Removing an existing child with this module name keeps one source object per
                // module when Initialize is called again.
                var transform = LocalizationManager.RunTimeSourceParent.transform.Find(moduleName);
                if(transform)
                {
                    UnityEngine.Object.Destroy(transform.gameObject);
                }

                UnityEngine.GameObject moduleObj = new UnityEngine.GameObject(moduleName);
                moduleObj.transform.SetParent(LocalizationManager.RunTimeSourceParent.transform);
                source = moduleObj.AddComponent<LanguageSource>();
            }
        }

        public string Get(string key)
        {
            return GetTermTranslation(key, false, 0);
        }

        public string GetTermTranslation(string Term, bool FixForRTL)
        {
            return GetTermTranslation(Term, FixForRTL, 0);
        }

        /// <summary>
        /// Gets the Translation for the specific Key and Language
        /// If not found, returns an empty string.
        /// </summary>
        public string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL)
        {
            string translation = null;
            if (TryGetTermTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL))
            {
                return translation;
            }

            // A missing or empty term is logged only when the config enables it. The caller
            // receives an empty string either way.
            if (LocalizationConfig.GetConfigParam().EnableI2Log)
            {
                UnityEngine.Debug.LogFormat("I2LocalizeError : The I2 key \"{0}\" hasn't been defined . Check it please !", Term);
            }
            return string.Empty;
        }

        #region Try Get Methods
        public bool TryGetTermTranslation(string Term, out string Translation)
        {
            return TryGetTermTranslation(Term, out Translation, false, 0);
        }

        public bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL)
        {
            return TryGetTermTranslation(Term, out Translation, FixForRTL, 0);
        }

        public bool TryGetTermTranslation(string Term, out string Translation, bool FixForRTL, int maxLineLengthForRTL)
        {
            // Translation is set before the early return, so callers get an empty string rather
            // than null when Term is empty.
            Translation = string.Empty;
            if (string.IsNullOrEmpty(Term))
            {
                return false;
            }

            if (source.TryGetTermTranslation(Term, out Translation))
            {
                // The single & evaluates both operands, with the same result as &&. The shorter
                // overloads pass 0 for maxLineLengthForRTL.
                if (LocalizationManager.IsRight2Left & FixForRTL)
                {
                    Translation = LocalizationManager.ApplyRTLfix(Translation, maxLineLengthForRTL);
                }
                return true;
            }
            return false;
        }
        #endregion

    }
}
