/*
 * Scrolling list of pages for movie export that supplies each row with a snapshot texture of its
 * page. Rows ask for a texture through OnSnapshotPage, which is wired only while the row is
 * enabled. A cached texture is returned at once. Otherwise the callback is queued under the page
 * index and a snapshot is requested, once per index. When SnapshotManager reports a finished
 * snapshot, the handler finds the page's index, caches the texture and runs every queued callback
 * for that index.
 */
using System;
using System.Collections.Generic;
using GalroRo;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.Snapshot;
using UnityEngine;

namespace EltaTix
{
    public class ExportMoviePageList : SelectedLoopList<ExportMoviePageItem, ExprotMoviePageData>
    {
        /// <summary>
        /// Textures keyed by page index. Nothing in this class removes entries, so a page is
        /// snapshotted at most once while the list exists.
        /// </summary>
        private readonly Dictionary<int, Texture> _textureCache = new Dictionary<int, Texture>();

        /// <summary>
        /// Callbacks waiting for a page's snapshot. A key being present means a snapshot for that
        /// index was already requested.
        /// </summary>
        private readonly Dictionary<int, List<Action<int, Texture>>> _waitForLoadDict =
            new Dictionary<int, List<Action<int, Texture>>>();

        protected override void Awake()
        {
            base.Awake();
            ItemPrefabRT = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/Item");
            ItemPrefabRT.gameObject.SetActive(false);
            // Paddings and spacing scale with the screen ratio. For example, a ratio of 1.5 gives
            // a top padding of 30.
            var scaleSize = SylaTec.ScreenResolutionHelper.ScaleRatio;
            TopPadding = 20 * scaleSize;
            ItemSpacing = new Vector2(20, 20) * scaleSize;
            BottomPadding = 20 * scaleSize;
        }

        protected override void EnableItem(ExportMoviePageItem item)
        {
            base.EnableItem(item);
            // Subscribed on enable and removed on disable, so each recycled row holds exactly one
            // subscription while active.
            item.OnSnapshotPage += GetSnapshotPageTexture;
        }

        protected override void DisableItem(ExportMoviePageItem item)
        {
            base.DisableItem(item);
            item.OnSnapshotPage -= GetSnapshotPageTexture;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SnapshotManager.Instance.OnSnapshotCompeleted += Instance_OnSnapshotCompeleted;
            // Completions that arrive while the list is disabled are missed, because the handler
            // is detached then, so pending indices are requested again. The loop iterates over a
            // copy of the keys.
            foreach (var pendingIndex in new List<int>(_waitForLoadDict.Keys))
            {
                SnapshotPageByIndex(pendingIndex);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SnapshotManager.Instance.OnSnapshotCompeleted -= Instance_OnSnapshotCompeleted;
        }

        private void Instance_OnSnapshotCompeleted(object sender, SnapshotEventArgs e)
        {
            // Snapshots whose target is not a page give null and are ignored.
            var page = FileManager.Instance.GetPage(e.Target as GameObject);
            if (page != null)
            {
                var index = FileManager.Instance.CurrentFile.GetPageIndex(page);
                var tex = e.Texture;
                _textureCache[index] = tex; //添加缓存

                if (_waitForLoadDict.ContainsKey(index))
                {
                    var list = _waitForLoadDict[index];
                    // The entry is removed before the callbacks run, so a callback that asks for
                    // the same index finds the cache instead of a stale waiting list.
                    _waitForLoadDict.Remove(index);
                    list.ForEach(callback => callback?.Invoke(index, tex));
                }
            }
        }

        public void GetSnapshotPageTexture(int index, Action<int, Texture> callback)
        {
            if (_textureCache.ContainsKey(index))
            {
                // On a cache hit the callback runs synchronously, inside the caller's request.
                if (callback != null) callback.Invoke(index, _textureCache[index]);
            }
            else
            {
                if (!_waitForLoadDict.ContainsKey(index))
                {
                    // The first request for an index creates the list and triggers the snapshot.
                    // Later requests only append to the list.
                    _waitForLoadDict[index] = new List<Action<int, Texture>>() { callback };

                    //等待截图完成
                    SnapshotPageByIndex(index);
                }
                else
                {
                    _waitForLoadDict[index].Add(callback);
                }
            }
        }

        private void SnapshotPageByIndex(int index)
        {
            var page = FileManager.Instance.CurrentFile?.GetPage(index);
            SylaTec.SnapshotHandler.SnapshotPage(page);
        }
    }
}
