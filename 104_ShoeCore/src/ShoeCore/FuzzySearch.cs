/*
 * Filters a word list down to the entries that contain every character of the query in the same
 * order, though not necessarily next to each other. Search walks the list once and keeps each
 * entry that passes isContained. The comparison is exact and case-sensitive. The class also has an
 * edit-distance routine that counts insertions, deletions, substitutions and adjacent swaps.
 */
using System;
using System.Collections.Generic;

namespace ShoeCore
{
    public class FuzzySearch
    {
        public static List<string> Search(string word, List<string> wordList, double fuzzyness = 0.1)
        {
            // An empty query returns the caller's own list instance, not a new filtered list.
            if (word == "")
                return wordList;

            List<string> matches = new List<string>();
            for (int i = 0; i < wordList.Count; i++)
            {
                string item = wordList[i];
                if (isContained(word, item))
                    matches.Add(item);
            }
            return matches;
        }

        /// <summary>
        /// This fills a table where d[i, j] is the cheapest edit between the first i chars of src
        /// and the first j chars of dest. The answer is read from the bottom-right cell.
        /// </summary>
        private static int LevenshteinDistance(string src, string dest)
        {
            int[,] d = new int[src.Length + 1, dest.Length + 1];
            int i, j, cost;
            char[] str1 = src.ToCharArray();
            char[] str2 = dest.ToCharArray();

            for (i = 0; i <= str1.Length; i++)
            {
                d[i, 0] = i;
            }

            for (j = 0; j <= str2.Length; j++)
            {
                d[0, j] = j;
            }

            for (i = 1; i <= str1.Length; i++)
            {
                for (j = 1; j <= str2.Length; j++)
                {
                    if (str1[i - 1] == str2[j - 1])
                        cost = 0;
                    else
                        cost = 1;
                    d[i, j] = Math.Min(
                        d[i - 1, j] + 1,// Deletion
                        Math.Min(d[i, j - 1] + 1,// Insertion
                        d[i - 1, j - 1] + cost));// Substitution

                    // Swapping two neighbouring characters costs one step. For example, "ab" to
                    // "ba" gives 1 here instead of the 2 a plain edit distance would give.
                    if (i > 1 && j > 1 && str1[i - 1] == str2[j - 2]
                        && str1[i - 2] == str2[j - 1])
                    {
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + cost);
                    }
                }
            }

            return d[str1.Length, str2.Length];
        }
        /// <summary>
        /// The scan position in dest carries over from one src character to the next, so each match
        /// must come after the previous one. For example, "sh" in "shoe" matches at 0 and then 1,
        /// giving true, while "hs" finds h at 1 and then no s after it, giving false. An empty src
        /// returns true.
        /// </summary>
        private static bool isContained(string src, string dest)
        {
            int index = 0;
            for (int i=0;i<src.Length;i++)
            {
                for(;index<dest.Length;index++)
                {
                    if (src[i] == dest[index])
                        break;
                }
                if (index == dest.Length)
                    return false;
                else
                    index++;
            }
            return true;
        }
    }
}
