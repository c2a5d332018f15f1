/*
 * Filters a list of names, keeping those that contain the search word's characters in order,
 * though not necessarily next to each other. Search runs isContained on each name and keeps
 * matches in their original order. An edit distance that also counts adjacent transpositions is
 * defined alongside.
 */
using System.Collections.Generic;
using System;

namespace ResourceManager
{
    public class FuzzySearch
    {
        public static List<string> Search(string word, List<string> wordList, double fuzzyness = 0.1)
        {
            // Returns the caller's own list rather than a copy, so later changes to the result
            // also change the input.
            if (word == "") return wordList;

            var NameFuzzyWordList = new List<string>();
            foreach (var name in wordList)
            {
                if (isContained(word, name))
                    NameFuzzyWordList.Add(name);
            }

            return NameFuzzyWordList;
        }

        /// <summary>
        /// D[i, j] holds the edit distance between the first i characters of src and the first j of
        /// dest. Row and column zero are seeded with pure insert or delete counts. Example: "ab" to
        /// "ba" gives 1, through the transposition step.
        /// </summary>
        private static int LevenshteinDistance(string src, string dest)
        {
            int[,] D = new int[src.Length + 1, dest.Length + 1];
            int i, j, cost;
            char[] str1 = src.ToCharArray();
            char[] str2 = dest.ToCharArray();

            for (i = 0; i <= str1.Length; i++)
            {
                D[i, 0] = i;
            }
            for (j = 0; j <= str2.Length; j++)
            {
                D[0, j] = j;
            }

            for (i = 1; i <= str1.Length; i++)
            {
                for (j = 1; j <= str2.Length; j++)
                {

                    if (str1[i - 1] == str2[j - 1])
                        cost = 0;
                    else
                        cost = 1;
                    D[i, j] = Math.Min(D[i - 1, j] + 1,             // Deletion
                                       Math.Min(D[i, j - 1] + 1,         // Insertion
                                                D[i - 1, j - 1] + cost)); // Substitution
                    // Swapping two adjacent characters counts as a single edit, taken from the
                    // cell two back on both axes.
                    if (i > 1 && j > 1 && str1[i - 1] == str2[j - 2] && str1[i - 2] == str2[j - 1])
                    {
                        D[i, j] = Math.Min(D[i, j], D[i - 2, j - 2] + cost);
                    }
                }
            }

            return D[str1.Length, str2.Length];
        }

        /// <summary>
        /// Greedy subsequence test in which j never moves backwards, so each character of dest is
        /// matched at most once. Example: "ac" in "abc" matches 'a' at 0 and 'c' at 2, giving true.
        /// "ca" fails, because no 'a' follows the 'c'. An empty src is always contained.
        /// </summary>
        static bool isContained(string src, string dest)
        {
            int j = 0;
            for (int i = 0; i < src.Length; i++)
            {
                // 寻找第一个相同的字母
                while (j < dest.Length)
                {
                    if (src[i] == dest[j])
                        break;
                    j++;
                }
                // 遍历完都没找到直接返回false.
                if (j == dest.Length) return false;

                // 找到的话查找下一个。
                j++;
            }

            // 完成所有循环则包含。
            return true;
        }
    }
}
