/*
 * Marks a merge camera and lets the static post-render handler find the merger that created it.
 */
using UnityEngine;

namespace HDAvatarEditer
{
    public class TextureMergeTask : MonoBehaviour
    {
        public TextureMerger Merger { get; set; }
    }
}
