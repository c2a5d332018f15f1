/*
 * Defines the data and views for the recent-file list. RecentFileRecord is a group of entries with
 * a pinned flag, and RecentFileItemData is one entry keyed by path with a tick timestamp.
 * RecentFileDateListView makes one RecentFileDateItemView per group, and each group view labels
 * itself by age or as pinned and makes a row per entry. Rows report removals to their group, which
 * updates storage through RecentFileManager and destroys itself when empty. The static
 * FixedInstance tracks the pinned group, so pinning can add to it or create it at the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace ValsaRo
{
    /// <summary>
    /// 文件列表数据
    /// </summary>
    [Serializable]
    class RecentFileRecord
    {
        // 是否固定的列表
        public bool isFixed;
        /// <summary>
        /// GetNewestTime treats index 0 as the newest entry.
        /// </summary>
        public List<RecentFileItemData> itemList;

        public RecentFileRecord()
        {
            itemList = new List<RecentFileItemData>();
        }

        /// <summary>
        /// 获取列表中最新打开的时间
        /// </summary>
        /// <returns></returns>
        public DateTime GetNewestTime()
        {
            if (isValid())
                return new DateTime(itemList[0].lastTime);
            else
                return DateTime.Now;
        }

        public void ForeachFile(Action<RecentFileItemData> action)
        {
            itemList.ForEach(action);
        }

        public bool ExistFile(string fileId)
        {
            // Returns false for a null or empty list.
            return isValid() && itemList.Exists(x => x.GetFileId() == fileId);
        }

        public void InsertFile(int idx, RecentFileItemData file)
        {
            // Recreates the list when it is null, for example after deserialization without one.
            if (itemList == null)
                itemList = new List<RecentFileItemData>();
            itemList.Insert(idx,file);
        }

        public bool RemoveFile(RecentFileItemData file)
        {
            int removeCount = 0;
            if (isValid())
            {
                // Matches by id and removes every duplicate. The method returns true if at least
                // one entry went.
                removeCount = itemList.RemoveAll(x => x.GetFileId() == file.GetFileId());
            }

            return removeCount > 0;
        }

        public bool isValid()
        {
            return itemList != null && itemList.Count > 0;
        }
    }

    [Serializable]
    struct RecentFileItemData
    {
        public string filePath;
        /// <summary>
        /// Ticks, passed to the DateTime(long) constructor when read.
        /// </summary>
        public long lastTime;

        public string GetFileId()
        {
            // The path alone identifies a file, so entries with the same path but different times
            // count as the same file.
            return filePath;
        }
    }

    class RecentFileDateItemView : MonoBehaviour
    {
        /// <summary>
        /// The pinned group view currently on screen, or null. AddFixedItem uses it to decide
        /// whether to create the group.
        /// </summary>
        public static RecentFileDateItemView FixedInstance;

        private RectTransform _itemPrefab;
        private Text _time;
        private RecentFileRecord _itemData;

        private void Awake()
        {
            _itemPrefab = transform.Find("ScrollPanel/ItemPrefab") as RectTransform;
            _itemPrefab.gameObject.SetActive(false);
            _time = transform.Find("DatePanel/Text").GetComponent<Text>();
        }

        private void OnDestroy()
        {
            // Clears the static when the pinned group goes away, so the next pin creates a new
            // one.
            if (_itemData.isFixed)
                FixedInstance = null;
        }

        public void SetData(RecentFileRecord data)
        {
            _itemData = data;

            if(!_itemData.isValid())
            {
                // An empty group removes itself immediately and creates no rows.
                Destroy(gameObject);
                return;
            }

            if(_itemData.isFixed)
            {
                _time.text = "已固定";
            }
            else
            {
                string dateStr;
                // Whole days between dates. Examples: 400 days gives 1 year, 70 days gives 70/31 =
                // 2 months, 5 days gives 5 days, and 0 shows today.
                int interval = (DateTime.Now.Date - _itemData.GetNewestTime().Date).Days;
                if (interval >=365)
                {
                    dateStr = interval / 365 + "年前";
                }
                else if(interval >= 31)
                {
                    dateStr = interval / 31 + "月前";
                }
                else if (interval >= 1)
                {
                    dateStr = interval + "天前";
                }
                else
                {
                    dateStr = "今天";
                }
                _time.text = dateStr;
            }

            _itemData.ForeachFile((x) => {
                AddChild(x);
            });
        }

        /// <summary>
        /// 在列表前端增加新文件
        /// </summary>
        public void AddFile(RecentFileItemData itemData)
        {
            // The new row is placed first so it appears at the top of the group.
            AddChild(itemData).transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Removes the file from the stored pinned list and, unless this is the pinned group, the
        /// normal list, then from this group, and destroys the group once it is empty.
        /// </summary>
        void RemoveFile(RecentFileItemData file)
        {
            // 如果本地存在固定列表中 先移除
            RecentFileManager.Instance.RemoveFixedFile(file);
            // 再从普通列表中移除
            if (!_itemData.isFixed)
                RecentFileManager.Instance.RemoveNormalFile(file);

            // False means nothing matched, and the group is left as it is.
            if (_itemData.RemoveFile(file))
            {
                if (!_itemData.isValid())
                {
                    Destroy(gameObject);
                }
            }
        }

        RecentFileItemView AddChild(RecentFileItemData itemData)
        {
            Transform own = _itemPrefab.InstantiateSelf();
            var item = own.gameObject.AddComponent<RecentFileItemView>();
            // Every row's removal goes through this group, so the stored lists stay updated.
            item.OnRemoveFile += RemoveFile;
            item.SetData(_itemData.isFixed, itemData);

            return item;
        }
    }

    class RecentFileDateListView : MonoBehaviour
    {
        private RectTransform _itemPrefab;

        private void Awake()
        {
            _itemPrefab = transform.Find("Viewport/Content/ItemPrefab") as RectTransform;
            _itemPrefab.gameObject.SetActive(false);

            // A static event, so it is unsubscribed in OnDestroy to stop a destroyed list from
            // receiving pins.
            RecentFileItemView.OnFixedToList += AddFixedItem;
        }

        private void OnDestroy()
        {
            RecentFileItemView.OnFixedToList -= AddFixedItem;
        }

        public void AddData(List<RecentFileRecord> datas)
        {
            if (datas == null)
                return;

            for (int i = 0; i < datas.Count; i++)
            {
                var tempView = AddChild(datas[i]);
                // Remembers the pinned group so later pins can append to it.
                if (datas[i].isFixed)
                    RecentFileDateItemView.FixedInstance = tempView;
            }
        }


        /// <summary>
        /// 添加固定文件
        /// </summary>
        /// <param name="itemData"></param>
        private void AddFixedItem(RecentFileItemData itemData)
        {
            // Stored first, so that when the group has to be created, GetFixedFile already
            // includes the new file.
            RecentFileManager.Instance.AddFixedFile(itemData);

            if(RecentFileDateItemView.FixedInstance == null)
            {
                // With no pinned group on screen, one is built from the stored pinned record and
                // moved to the top.
                RecentFileDateItemView.FixedInstance = AddChild(RecentFileManager.Instance.GetFixedFile());
                RecentFileDateItemView.FixedInstance.transform.SetAsFirstSibling();
            }
            else
            {
                RecentFileDateItemView.FixedInstance.AddFile(itemData);
            }
        }

        /// <summary>
        /// Clones the template and attaches a group view. SetData can destroy the clone right away
        /// if the record is empty.
        /// </summary>
        RecentFileDateItemView AddChild(RecentFileRecord data)
        {
            Transform own = _itemPrefab.InstantiateSelf();
            var item = own.gameObject.AddComponent<RecentFileDateItemView>();
            item.SetData(data);

            return item;
        }

    }

}
