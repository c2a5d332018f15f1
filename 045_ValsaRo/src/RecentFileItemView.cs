/*
 * Shows one row in a recent-file group. The row displays the file name and its folder and opens
 * the file on click. Its more button builds the entries for the operation pop-up. Removal is
 * reported through OnRemoveFile to the owning group, which updates the stored lists, and then the
 * row destroys itself. Pinning goes out through the static OnFixedToList to the list view, and a
 * successful delete is broadcast by file id to every row.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SylaTec;

namespace ValsaRo
{
    class RecentFileItemView : MonoBehaviour
    {
        /// <summary>
        /// Static, so one list-view subscription hears pin requests from every row.
        /// </summary>
        public static event Action<RecentFileItemData> OnFixedToList;
        public event Action<RecentFileItemData> OnRemoveFile;
        /// <summary>
        /// Private and static, so a delete from any row reaches every live row, including the
        /// pinned copy of the same file.
        /// </summary>
        private static event Action<string> OnDeleteFile;

        private Text _name;
        private Text _time;
        private Button _moreBtn;

        private RecentFileItemData _data;
        private bool _isFixed;

        private void Awake()
        {
            var _btn = GetComponent<Button>();
            _btn.onClick.AddListener(OnClickItem);
            _name = transform.Find("Name").GetComponent<Text>();
            _time = transform.Find("Time").GetComponent<Text>();
            _moreBtn = transform.Find("MoreBtn").GetComponent<Button>();
            _moreBtn.onClick.AddListener(MoreBtnOnCLick);

            // Each row subscribes in Awake and unsubscribes in OnDestroy, so destroyed rows are
            // never called.
            OnDeleteFile += RemoveFile;
        }
        private void OnDestroy()
        {
            OnDeleteFile -= RemoveFile;
        }

        public void SetData(bool isFixed, RecentFileItemData data)
        {
            _isFixed = isFixed;
            _data = data;
            _name.text = Path.GetFileNameWithoutExtension(data.filePath);
            // The second text shows the file's folder path.
            _time.text = Path.GetDirectoryName(data.filePath);
        }

        void OnClickItem()
        {
            FileUtility.OpenPPTFile(_data.filePath);
        }

        void MoreBtnOnCLick()
        {
            List<FileItemOperateData> list = new List<FileItemOperateData>();

            // Entries depend on state: add-to-home-screen appears only if the file is not there
            // yet. Pinned rows get unpin. Normal rows get pin, disabled when the file is already
            // pinned, and remove-from-list. Every row gets delete.
            if (!RecentFileManager.Instance.ExistOnDesk(_data.GetFileId()))
            {
                list.Add(new FileItemOperateData { btnText = "添加到主屏幕", clickAction = AddToDesk });
            }

            if (_isFixed)
            {
                list.Add(new FileItemOperateData { btnText = "取消固定", clickAction = RemoveFromFixed });
            }
            else
            {
                list.Add(new FileItemOperateData { btnText = "固定至列表", clickAction = AddToFixed, interactable = !RecentFileManager.Instance.ExistFixedFile(_data.GetFileId()) });
                list.Add(new FileItemOperateData { btnText = "从列表中删除", clickAction = RemoveFile });
            }

            list.Add(new FileItemOperateData { btnText = "删除", clickAction = DeleteFile });

            // Open may return null, in which case positioning is skipped.
            var dlg = RecentFileItemOperateMgr.Instance.Open(list);
            dlg?.SetPosition(_moreBtn.transform as RectTransform);
        }

        void AddToDesk()
        {
            RecentFileManager.Instance.AddFileToDesk(_data);
        }

        void AddToFixed()
        {
            OnFixedToList?.Invoke(_data);
        }

        void RemoveFromFixed()
        {
            // Unpinning uses the normal removal path. The group's RemoveFile then takes the file
            // off the stored pinned list.
            RemoveFile();
        }

        void RemoveFile()
        {
            OnRemoveFile?.Invoke(_data);
            Destroy(gameObject);
        }

        void DeleteFile()
        {
            // Only a successful delete broadcasts, so a failed delete leaves every row in place.
            RecentFileManager.Instance.DeleteFile(_data, (bool success)=>{
                if(success)
                {
                    OnDeleteFile?.Invoke(_data.GetFileId());
                }
            });
        }

        void RemoveFile(string fileId)
        {
            // Matches by path, the file id, so each row for that file removes itself.
            if(_data.GetFileId() == fileId)
            {
                RemoveFile();
            }
        }
    }
}
