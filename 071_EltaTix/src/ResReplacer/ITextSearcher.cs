/*
 * Searches for text from a given start index and reports the outcome as a bool.
 */
using UnityEngine;

namespace EltaTix.ResReplacer
{
    public interface ITextSearcher
    {
        bool Search(string searchContent, int startIndex);
    }
}
