/*
 * Holds the fetched microblog list and shows it as item objects under the panel's content
 * transform, a few at a time. LoadMicroblogs destroys the existing items, resets the read index,
 * builds the first five and leaves only the first visible. uiPanel must be assigned before items
 * are created, because CreateItems reads its RectMicroblogContent. The item prefab is loaded once,
 * when Instance is first used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvvoTix.MicroBlog
{
    public class MicroblogDataManager
    {
        private static MicroblogDataManager _instance;

        public static MicroblogDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MicroblogDataManager();
                    _instance.Init();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Built from streamingAssetsPath; this class and MicroBlog.cs both use it as the bundle
        /// path.
        /// </summary>
        public static string WeiboABPath = Application.streamingAssetsPath + "/ThirdPlugins/Weibo/weibo.ab";

        private GameObject _itemPrefab;

        private UIDlgMicroblogsPanel _uiPanel;
        public UIDlgMicroblogsPanel uiPanel
        {
            get
            {
                return _uiPanel;
            }
            set
            {
                _uiPanel = value;
            }
        }

        private List<MicroblogInfo> _microblogInfoList = new List<MicroblogInfo>();
        /// <summary>
        /// Position in _microblogInfoList of the next post to build an item for.
        /// </summary>
        private int _curIndex = 0;
        private List<UIMicroblogItem> _microblogItemList = new List<UIMicroblogItem>();

        private void Init()
        {
            _itemPrefab = LoadAssetsByAssetBundle.Instance.LoadAseets<GameObject>(WeiboABPath, "MicroblogItem");
        }

        public void Release()
        {

        }

        /// <summary>
        /// The item is reparented with worldPositionStays false, so it keeps its prefab layout, and
        /// it is tracked for ClearItem and SetActive. If RectMicroblogContent is null, the
        /// instantiated object stays at the root and is not tracked.
        /// </summary>
        public void CreateItems(MicroblogInfo info)
        {
            GameObject go = UnityEngine.Object.Instantiate(_itemPrefab);

            if (go != null && _uiPanel.RectMicroblogContent != null)
            {
                go.transform.SetParent(_uiPanel.RectMicroblogContent, false);

                UIMicroblogItem item = go.AddComponent<UIMicroblogItem>();
                if (item != null)
                {
                    item.ShowInfo(info);
                    _microblogItemList.Add(item);
                }
            }
        }

        /// <summary>
        /// Destroy takes effect at frame end, but the list is emptied at once, so new items can be
        /// added straight away.
        /// </summary>
        public void ClearItem()
        {
            if (_microblogItemList != null)
            {
                for (int i = 0; i < _microblogItemList.Count; i++)
                {
                    UnityEngine.Object.Destroy(_microblogItemList[i].transform.gameObject);
                }
                _microblogItemList.Clear();
            }
        }

        public void LoadMicroblogs(List<MicroblogInfo> microblogInfoList)
        {
            ClearItem();
            _curIndex = 0;
            _microblogInfoList = microblogInfoList;
            LoadMoreMicroblog(5);
            SetActive(0);
        }

        /// <summary>
        /// Builds items only when at least count posts remain, e.g. with 12 posts, calls build 0-4
        /// and then 5-9, and a third call finds 2 left and builds nothing.
        /// </summary>
        public void LoadMoreMicroblog(int count = 5)
        {
            if (_microblogInfoList != null && _microblogInfoList.Count - _curIndex >= count)
            {
                for (int i = 0; i < count; i++)
                {
                    CreateItems(_microblogInfoList[_curIndex]);
                    _curIndex++;
                }
            }
        }

        /// <summary>
        /// Exactly the item at index is shown and every other item hidden; an out-of-range index
        /// hides them all.
        /// </summary>
        public void SetActive(int index)
        {
            if (_microblogItemList != null && _microblogItemList.Count > 0)
            {
                for (int i = 0; i < _microblogItemList.Count; i++)
                {
                    if (i == index)
                    {
                        _microblogItemList[i].transform.gameObject.SetActive(true);
                    }
                    else
                    {
                        _microblogItemList[i].transform.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
}
