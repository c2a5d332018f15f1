/*
 * A scrolling list of background choices that loads snapshot textures on demand and applies a
 * chosen one to pages through the undo system. Items request textures through LoadOnlineTexture.
 * Results are cached by track index, and concurrent requests for one index share a single
 * SnapshotSceneTrack call, with their callbacks queued until OnSnapshotSceneTrackCompletedEvent
 * answers. The completion handler is subscribed only while the list is enabled, and item events
 * are wired in EnableItem and removed in DisableItem. Replacing the data list clears both the
 * cache and the queue.
 */
using System;
using System.Collections.Generic;
using Autofac;
using GalroRo;
using EltaTix.UndoRedoOperations;
using SylaTec;
using PriviZo.PPTPage;
using PriviZo.UndoRedo;
using UnityEngine;

namespace EltaTix
{
    public sealed class BackgroundChangeList : SelectedLoopList<BackgroundChangeItem, BackgroundChangeData>
    {
        /// <summary>
        /// A null result is cached too, and later requests get that null until the list is reset.
        /// </summary>
        private readonly Dictionary<int, Texture> _textureCache = new Dictionary<int, Texture>();
        /// <summary>
        /// An index has an entry here from its first request until a non-null texture arrives.
        /// </summary>
        private readonly Dictionary<int, List<Action<int, Texture>>> _waitForLoadDict = new Dictionary<int, List<Action<int, Texture>>>();

        protected override void Awake()
        {
            base.Awake();
            ItemPrefabRT = TransformHelper.FindComponent<RectTransform>(transform, "Viewport/Content/ItemPrefab");
            ItemPrefabRT.gameObject.SetActive(false);

            // ShowInViewport reads these same padding and spacing values for its scroll math.
            var ratio = ScreenResolutionHelper.ScaleRatio;
            TopPadding = 20 * ratio;
            ItemSpacing = new Vector2(20, 20) * ratio;
            BottomPadding = 20 * ratio;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SceneResourceManager.Instance.OnSnapshotSceneTrackCompleted += OnSnapshotSceneTrackCompletedEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            SceneResourceManager.Instance.OnSnapshotSceneTrackCompleted -= OnSnapshotSceneTrackCompletedEvent;
        }

        /// <summary>
        /// Returns false and leaves the selection unchanged when no entry has this track index.
        /// </summary>
        public bool SelectData(int trackIndex)
        {
            var data = DataList.Find(item => item.TrackIndex == trackIndex);
            if (data != null)
            {
                SelectedData = data;
                RefreshItemData();
            }

            return data != null;
        }
        
        public override void SetDataList(List<BackgroundChangeData> list)
        {
            // Clearing the queue means completions for old requests find no entry and are dropped.
            _textureCache.Clear();
            _waitForLoadDict.Clear();
            base.SetDataList(list);
        }

        /// <summary>
        /// Paired with DisableItem so that a reused item is bound to these handlers only once at a
        /// time.
        /// </summary>
        protected override void EnableItem(BackgroundChangeItem item)
        {
            item.OnApplyAllAction += OnApplyAll;
            item.OnApplyOneAction += OnApplyOne;
            item.OnClickedAction += OnClickedActionDataAction;
            item.OnSnapshotSceneTrace += LoadOnlineTexture;
            base.EnableItem(item);
        }

        protected override void DisableItem(BackgroundChangeItem item)
        {
            item.OnApplyAllAction -= OnApplyAll;
            item.OnApplyOneAction -= OnApplyOne;
            item.OnClickedAction -= OnClickedActionDataAction;
            item.OnSnapshotSceneTrace -= LoadOnlineTexture;
            base.DisableItem(item);
        }

        /// <summary>
        /// Targets the pages currently selected; ChangeBackground does nothing if the selection is
        /// null or empty.
        /// </summary>
        private void OnApplyOne(BackgroundChangeData data)
        {
            OnSelectedActionDataEvent(data);
            var list = Autofac.DependencyInjection.Container.Resolve<PageSelection>().GetSelectedPages;
            ChangeBackground(list, data.TrackIndex);
        }

        /// <summary>
        /// Collects every page of the current file by index; a file with zero pages yields an empty
        /// list and no change.
        /// </summary>
        private void OnApplyAll(BackgroundChangeData data)
        {
            OnSelectedActionDataEvent(data);
            var list = new List<PageInstance>();
            for (int i = 0; i < FileManager.Instance.CurrentFile.PageCount; i++)
            {
                list.Add(FileManager.Instance.CurrentFile.GetPage(i));
            }

            ChangeBackground(list, data.TrackIndex);
        }

        /// <summary>
        /// The operation is registered with the undo manager and then run once through Redo, so the
        /// user can undo it.
        /// </summary>
        private void ChangeBackground(List<PageInstance> list, int trackIndex)
        {
            if (list == null || list.Count == 0) return;
            var operation = new UndoRedoSceneTrack(FileManager.Instance.CurrentFile, list, trackIndex);
            UndoRedoManager.Instance.AddOperation(operation);
            operation.Redo();
        }

        public void OnClickedActionDataAction(BackgroundChangeData data, RectTransform item)
        {
            if (data != null && item != null)
            {
                ShowInViewport(data.TrackIndex);
            }
        }
        
        /// <summary>
        /// The formula treats index as a row of equal height. With padding 20, height 100, spacing
        /// 20 and index 3, the top is 380 and the bottom 480. With a 300-high view at scroll 0, 480
        /// &gt; 300, so the scroll becomes 480 + 20 - 300 = 200.
        /// </summary>
        private void ShowInViewport(int index)
        {
            var viewHeight = ScrollRect.viewport.rect.height;
            var realItemHeight = ItemPrefabRT.rect.height;
            int i = index;
            var itemTop = TopPadding + (realItemHeight + ItemSpacing.y) * i;
            var itemBottom = itemTop + realItemHeight;
            var contentTop = ScrollRect.content.anchoredPosition.y;
            var contentBottom = contentTop + viewHeight;
            // An item above the view is scrolled to one spacing below the top edge, but never past
            // 0.
            if (itemTop < contentTop)
            {
                var targetTop = itemTop - ItemSpacing.y;
                if (targetTop < 0)
                {
                    targetTop = 0;
                }

                ScrollRect.content.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, targetTop);
            }
            else if (itemBottom > contentBottom)
            {
                var targetBottom = itemBottom + ItemSpacing.y - viewHeight;
                if (targetBottom > ScrollRect.content.rect.height)
                {
                    targetBottom = ScrollRect.content.rect.height;
                }

                ScrollRect.content.anchoredPosition = new Vector2(ScrollRect.content.anchoredPosition.x, targetBottom);
            }
        }

        /// <summary>
        /// When the texture is cached, the callback runs synchronously inside this call.
        /// </summary>
        private void LoadOnlineTexture(int index, Action<int, Texture> callback)
        {
            /// 缓存中已有的图片直接回调。
            if (_textureCache.ContainsKey(index))
            {
                callback?.Invoke(index, _textureCache[index]);
            }
            else
            {
                if (!_waitForLoadDict.ContainsKey(index))
                {
                    _waitForLoadDict[index] = new List<Action<int, Texture>>() { callback };
                    /// 如果该图片还没加载，就发送加载的请求。
                    SceneResourceManager.Instance.SnapshotSceneTrack(index);
                }
                else
                {
                    /// 如果该图片已经在加载队列中了，就把回调先缓存起来，等待图片加载完成后通知调用者。
                    _waitForLoadDict[index].Add(callback);
                }
            }
        }

        /// <summary>
        /// Completions for indexes with nothing pending are ignored.
        /// </summary>
        private void OnSnapshotSceneTrackCompletedEvent(int index, Texture tex)
        {
            if (_waitForLoadDict.ContainsKey(index))
            {
                _textureCache[index] = tex;
                var actionList = _waitForLoadDict[index];
                /// 只有图片加载成功才移除记录。
                if (tex != null) _waitForLoadDict.Remove(index);
                // The cache is set before the callbacks run, so a callback that requests the same
                // index again gets the cached texture.
                actionList.ForEach(callback => callback.Invoke(index, tex));
            }
        }
    }
}
