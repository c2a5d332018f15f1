/*
 * Reads an INI file line by line into a map from section name to its key/value pairs. It hands
 * that map to the callback synchronously, even when the map is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AIAssistant
{
    /// <summary>
    /// The assistant's INI configs ([section] lines, then key = value lines; ';' and '#' start comments).
    /// </summary>
    public static class IniManager
    {
        /// <summary>The file's sections with their keys and values; a missing file gives none.</summary>
        public static void GetIniParam(string path, Action<Dictionary<string, Dictionary<string, string>>> callback)
        {
            var sections = new Dictionary<string, Dictionary<string, string>>();
            if (File.Exists(path))
            {
                Parse(File.ReadAllLines(path), sections);
            }
            else
            {
                Debug.LogWarning("IniManager: no file " + path);
            }
            // The callback runs before GetIniParam returns; a null callback just drops the result.
            callback?.Invoke(sections);
        }

        internal static void Parse(string[] lines, Dictionary<string, Dictionary<string, string>> sections)
        {
            Dictionary<string, string> current = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // Comments must start the line; a ';' after a value stays part of the value.
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    // A repeated section header reopens the same dictionary, so the keys merge and
                    // later values win.
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>();
                        sections[name] = current;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                // Lines without '=', or with an empty key such as "= x", are skipped.
                if (eq <= 0)
                {
                    continue;
                }
                // Keys that come before any section header go under the empty-string section name.
                if (current == null)
                {
                    current = new Dictionary<string, string>();
                    sections[string.Empty] = current;
                }
                // Only the first '=' splits the line, so "url = a=b" gives key url and value a=b;
                // a repeated key overwrites the earlier value.
                current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }
    }
}
