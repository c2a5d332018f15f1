/*
 * Keeps a registry of named modules, each loading its LanguageSource from a CSV file, plus one
 * current language code shared by all of them. Lookups go through Get by module and key.
 * LanguageSource asks GetLanguageCode which column to read, and when no code has been set, that
 * falls back to the first language of the first module found. ApplyRTLfix separately turns
 * right-to-left text into reversed, wrapped lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Localization.Loc
{
    /// <summary>
    /// The program's languages: each module registers its CSV of terms under its name, one language is current for all.
    /// </summary>
    public static class LocalizationManager
    {
        /// <summary>
        /// Matched against the part of a code before the first hyphen.
        /// </summary>
        private static readonly string[] RTLCodes = { "ar", "he", "fa", "ur", "ps", "yi", "dv", "ku", "sd", "ug" };

        private static readonly Dictionary<string, LocalizationInstance> modules = new Dictionary<string, LocalizationInstance>();

        private static GameObject runTimeSourceParent;

        /// <summary>
        /// Null until SetLanguageByCode runs, and not checked against any module's languages.
        /// </summary>
        private static string currentCode;

        /// <summary>Holds one child object a module, with that module's LanguageSource.</summary>
        public static GameObject RunTimeSourceParent
        {
            get
            {
                // Unity's null check also holds after the object was destroyed, so a new parent is
                // made then. DontDestroyOnLoad keeps it across scene loads.
                if (runTimeSourceParent == null)
                {
                    runTimeSourceParent = new GameObject("I2Localization");
                    UnityEngine.Object.DontDestroyOnLoad(runTimeSourceParent);
                }
                return runTimeSourceParent;
            }
        }

        public static bool IsRight2Left
        {
            get
            {
                string code = GetLanguageCode();
                // Example: "AR-sa" splits to "AR", lowers to "ar" and matches. An empty code is
                // never right-to-left.
                return !string.IsNullOrEmpty(code) && Array.IndexOf(RTLCodes, code.Split('-')[0].ToLowerInvariant()) >= 0;
            }
        }

        /// <summary>Loads the module's terms from the CSV file at path; registering a module again reloads it.</summary>
        public static LocalizationInstance RegisterModule(string moduleName, string path)
        {
            LocalizationInstance instance;
            if (!modules.TryGetValue(moduleName, out instance))
            {
                instance = new LocalizationInstance();
                modules.Add(moduleName, instance);
            }
            // The instance is initialized before its source is read; with no source, nothing is
            // imported.
            instance.Initialize(moduleName, path);
            if (instance.source != null)
            {
                if (File.Exists(path))
                {
                    instance.source.Import_CSV(File.ReadAllText(path, Encoding.UTF8));
                }
                else
                {
                    // A missing file is only logged, and the instance is still returned.
                    Debug.LogError("Localization file not found: " + path);
                }
            }
            return instance;
        }

        public static void SetLanguageByCode(string code)
        {
            // Null or empty sends GetLanguageCode back to its fallback.
            currentCode = code;
        }

        public static string Get(string moduleName, string key)
        {
            LocalizationInstance instance;
            if (!modules.TryGetValue(moduleName, out instance))
            {
                // An unknown module logs an error and yields an empty string instead of throwing.
                Debug.LogError("Localization module not registered: " + moduleName);
                return string.Empty;
            }
            return instance.Get(key);
        }

        /// <summary>The code set last, else the first language of the first module.</summary>
        public static string GetLanguageCode()
        {
            if (!string.IsNullOrEmpty(currentCode))
            {
                return currentCode;
            }
            // Which module comes first depends on the dictionary's enumeration order. If no module
            // holds a language, the code is empty, and TryGetTermTranslation then reads column 0.
            LanguageData first = FirstLanguage(null);
            return first != null ? first.Code : string.Empty;
        }

        public static string GetLanguage()
        {
            string code = GetLanguageCode();
            LanguageData language = FirstLanguage(code);
            // Falls back to the code itself when no module lists it, e.g. "xx" returns "xx".
            return language != null ? language.Name : code;
        }

        private static LanguageData FirstLanguage(string code)
        {
            foreach (LocalizationInstance instance in modules.Values)
            {
                if (instance.source == null)
                {
                    continue;
                }
                int index = code == null ? 0 : instance.source.GetLanguageIndexFromCode(code);
                // Also skips a module without the code (index -1) or with no languages, moving on
                // to the next.
                if (index >= 0 && index < instance.source.mLanguages.Count)
                {
                    return instance.source.mLanguages[index];
                }
            }
            return null;
        }

        /// <summary>Right-to-left text in display order: words wrapped to lines of at most maxLineLength characters
        /// (0: no wrapping), each line reversed.</summary>
        public static string ApplyRTLfix(string line, int maxLineLength)
        {
            List<string> lines = new List<string>();
            // Each \n-separated paragraph is wrapped on its own, so existing breaks are kept.
            foreach (string paragraph in line.Split('\n'))
            {
                if (maxLineLength <= 0)
                {
                    lines.Add(paragraph);
                    continue;
                }
                StringBuilder current = new StringBuilder();
                foreach (string word in paragraph.Split(' '))
                {
                    // Greedy wrap: with maxLineLength 5, "ab cd ef" gives "ab cd" (5 characters)
                    // then "ef". A word longer than the limit sits alone on its line, unsplit.
                    if (current.Length > 0 && current.Length + 1 + word.Length > maxLineLength)
                    {
                        lines.Add(current.ToString());
                        current.Length = 0;
                    }
                    current.Append(current.Length > 0 ? " " : string.Empty).Append(word);
                }
                lines.Add(current.ToString());
            }
            for (int i = 0; i < lines.Count; i++)
            {
                char[] chars = lines[i].ToCharArray();
                // Each line is reversed character by character, e.g. "ab cd" becomes "dc ba".
                Array.Reverse(chars);
                lines[i] = new string(chars);
            }
            return string.Join("\n", lines.ToArray());
        }
    }
}
