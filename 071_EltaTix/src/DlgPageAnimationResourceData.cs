/*
 * Holds the per-entry state of a page-animation resource list: the PageAniData, flags, a heat
 * value, and an optional map of preview download progress keyed by id. SetProgress creates the map
 * on first use. TotalPreviewProgress averages the stored values, giving -1 before any download and
 * 0 for an empty map.
 */
using System.Collections.Generic;
using System.Linq;
using SylaTec;

namespace EltaTix
{
    public class DlgPageAnimationResourceData : SelectedLoopData
    {
        public PageAniData Data;
        public bool Local;
        public int Hot;//热度
        public bool Default;
        private Dictionary<string, float> DownloadPreviewProgress;
        public void SetProgress(string id, float progress)
        {
            // Once the average reaches 1, new ids are ignored but known ids still update; e.g. a=1
            // and b=1 give 1, so a new id c is dropped.
            if (DownloadPreviewProgress != null && !DownloadPreviewProgress.ContainsKey(id) && TotalPreviewProgress >= 1) return;
            SetDownloading();
            DownloadPreviewProgress[id] = progress;
        }
        public void SetDownloading()
        {
            if (DownloadPreviewProgress == null) DownloadPreviewProgress = new Dictionary<string, float>();
        }
        /// <summary>
        /// 文件包大小单位为M
        /// </summary>
        public double DownloadProgress = -1;
        /// <summary>
        /// 下载单位为秒
        /// </summary>
        private long _downloadTime = long.MaxValue;
        public float TotalPreviewProgress => DownloadPreviewProgress == null ? -1 : DownloadPreviewProgress.Count == 0 ? 0 : DownloadPreviewProgress.Values.Sum() / DownloadPreviewProgress.Count;
        public long DownloadTime => _downloadTime;
    }
}
