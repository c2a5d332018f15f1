/*
 * Parses a CSV text into a language list and a key-to-translations table, then answers lookups for
 * the language code LocalizationManager reports as current. Import_CSV replaces both collections
 * each time. ReadCSV splits the text, the header fixes the language columns, and every other row
 * becomes a translations array indexed the same way as mLanguages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Localization.Loc
{
    /// <summary>
    /// The terms of one module: a CSV table whose first row names the columns (Key, optional Type and Desc, then one
    /// column a language, "Name [code]" or just the name) and whose other rows are a key and its translations.
    /// </summary>
    public class LanguageSource : MonoBehaviour
    {
        /// <summary>
        /// Index i here matches index i of every translations array in mTerms.
        /// </summary>
        public List<LanguageData> mLanguages = new List<LanguageData>();

        private readonly Dictionary<string, string[]> mTerms = new Dictionary<string, string[]>();

        public void Import_CSV(string csv)
        {
            mLanguages.Clear();
            mTerms.Clear();
            List<List<string>> rows = ReadCSV(csv);
            if (rows.Count == 0)
            {
                return;
            }
            List<string> header = rows[0];
            int first = 1;
            // Column 0 is always the key. Any run of Type or Desc columns right after it is
            // skipped, matched exactly.
            while (first < header.Count && (header[first] == "Type" || header[first] == "Desc"))
            {
                first++;
            }
            for (int i = first; i < header.Count; i++)
            {
                string name = header[i].Trim();
                string code = name;
                int open = name.LastIndexOf('[');
                // Example: "English [en]" gives name "English" and code "en". A header without a
                // closing bracket keeps the whole trimmed text as both name and code.
                if (open >= 0 && name.EndsWith("]"))
                {
                    code = name.Substring(open + 1, name.Length - open - 2).Trim();
                    name = name.Substring(0, open).Trim();
                }
                mLanguages.Add(new LanguageData { Name = name, Code = code });
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                // Blank lines parse as one empty field, so they are skipped here. Every parsed row
                // has at least one field, so row[0] exists.
                if (string.IsNullOrEmpty(row[0]))
                {
                    continue;
                }
                string[] translations = new string[mLanguages.Count];
                for (int i = 0; i < translations.Length; i++)
                {
                    // Rows shorter than the header get empty strings for the missing languages.
                    translations[i] = first + i < row.Count ? row[first + i] : string.Empty;
                }
                // A repeated key replaces the earlier row's translations.
                mTerms[row[0]] = translations;
            }
        }

        public int GetLanguageIndexFromCode(string code)
        {
            // Case-insensitive. Returns -1 when no language has the code, and the first match when
            // several do.
            return mLanguages.FindIndex(l => string.Equals(l.Code, code, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The term's text in the current language (the first column while none is set).</summary>
        public bool TryGetTermTranslation(string term, out string translation)
        {
            translation = string.Empty;
            string[] translations;
            if (!mTerms.TryGetValue(term, out translations))
            {
                return false;
            }
            string code = LocalizationManager.GetLanguageCode();
            // An unset code picks column 0. A code this module lacks makes the lookup fail even
            // when the term exists. An empty translation still counts as found.
            int index = string.IsNullOrEmpty(code) ? 0 : GetLanguageIndexFromCode(code);
            if (index < 0 || index >= translations.Length)
            {
                return false;
            }
            translation = translations[index];
            return true;
        }

        // Fields split at commas, quoted fields may hold commas, doubled quotes and line breaks.
        private static List<List<string>> ReadCSV(string csv)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"')
                    {
                        field.Append(c);
                    }
                    else if (i + 1 < csv.Length && csv[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                    {
                        quoted = false;
                    }
                }
                else if (c == '"')
                {
                    // A quote opens quoting even mid-field: ab"c,d"e reads as the single field
                    // abc,de.
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n' || c == '\r')
                {
                    // CRLF counts as one break, and a lone CR or LF counts as one too.
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Length = 0;
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\uFEFF')
                {
                    field.Append(c);
                }
            }
            // Adds the last row when the text doesn't end with a break; a trailing break adds no
            // empty row.
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
