/*
 * Reads and writes whole text files, and maps a settings object to and from key = value lines.
 * Writing creates the target directory first and emits one line per public instance field. Reading
 * sets each public field whose name matches a key, whatever section the key is in. The setting
 * methods log failures and report through their callbacks instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Common;
using UnityEngine;

namespace AIAssistant
{
    /// <summary>
    /// The assistant's files: whole texts read and written, and setting objects kept as INI key = value lines (one a
    /// public field).
    /// </summary>
    public static class FileHelper
    {
        public static void ReadAllText(string path, Action<string> callback)
        {
            // Nothing is caught here, so a missing or unreadable file throws to the caller and the
            // callback never runs.
            callback?.Invoke(File.ReadAllText(path));
        }

        public static void WriteAllText(string path, string text, Action onCompleted)
        {
            // A bare file name such as "a.ini" has an empty directory part, so directory creation
            // is skipped for it.
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            File.WriteAllText(path, text);
            onCompleted?.Invoke();
        }

        /// <summary>A T whose fields take the file's values (by field name, in any section); default(T) when the file cannot be read.</summary>
        public static void ReadCommonSettingFromFile<T>(string path, Action<T> callback) where T : new()
        {
            // This stays default(T) when the file is missing, so a class T arrives as null rather
            // than as a fresh instance.
            T setting = default(T);
            try
            {
                if (File.Exists(path))
                {
                    var sections = new Dictionary<string, Dictionary<string, string>>();
                    IniManager.Parse(File.ReadAllLines(path), sections);
                    // The instance is boxed as object so that reflection writes land on this one
                    // instance even when T is a struct.
                    object obj = new T();
                    foreach (var section in sections.Values)
                    {
                        foreach (var pair in section)
                        {
                            // Keys with no public instance field of that name are ignored; for
                            // example, "Volume = 5" sets an int field Volume from the text "5".
                            FieldInfo field = typeof(T).GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                            if (field != null)
                            {
                                field.SetValue(obj, SerializeUtility.GetPrimitiveTypeValue(field.FieldType, pair.Value));
                            }
                        }
                    }
                    setting = (T)obj;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("FileHelper: " + path + ": " + e.Message);
                setting = default(T);
            }
            callback?.Invoke(setting);
        }

        /// <summary>Writes the setting's public fields as key = value lines; callback gets whether it was written.</summary>
        public static void WriteCommonSettingToFile<T>(string path, T setting, Action<bool> callback)
        {
            bool ok = false;
            try
            {
                var text = new StringBuilder();
                // A null setting writes nothing and reports false.
                if (setting != null)
                {
                    foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        text.Append(field.Name).Append(" = ").Append(field.GetValue(setting)).Append("\r\n");
                    }
                    WriteAllText(path, text.ToString(), null);
                    ok = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("FileHelper: " + path + ": " + e.Message);
            }
            callback?.Invoke(ok);
        }
    }
}
