/*
 * Builds the recent-file list. It attaches a RecentFileDateListView to the scroll view and gives
 * it record groups: pinned files first, then normal files. Each source list is cut into runs of
 * entries opened on the same calendar day. The groups are appended in order, so pinned groups come
 * before normal ones in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValsaRo
{
    [UIResInfo(ResPath = "ThirdPlugins/3DPPTMobileEditor/dlgrecentfileview.ab")]
    class DlgRecentFileView : DlgBase
    {
        RecentFileDateListView _dateScroll;
        protected override void OnEnter()
        {
            base.OnEnter();

            var fileList = transform.Find("Down/Scroll View");
            _dateScroll = fileList.gameObject.AddComponent<RecentFileDateListView>();

            _dateScroll.AddData(GetTtlList());
        }

        List<RecentFileRecord> GetTtlList()
        {
            List<RecentFileRecord> totalList = new List<RecentFileRecord>();

            var fixedList = RecentFileManager.Instance.GetFixedFile();
            GetRecordByDay(totalList, fixedList);

            var normalList = RecentFileManager.Instance.GetNormalFileList();
            GetRecordByDay(totalList, normalList);

            return totalList;
        }

        /// <summary>
        /// 将原列表按照内部文件间相差天数进行划分
        /// </summary>
        void GetRecordByDay(List<RecentFileRecord> totalList, RecentFileRecord record)
        {
            // A null or empty record adds no groups.
            if (record.isValid())
            {
                DateTime now = DateTime.Now;
                int lastInterval = -1;
                RecentFileRecord tempRecord = null;
                for (var i = 0; i < record.itemList.Count; i++)
                {
                    // The age in days is compared with the previous entry's age, so only adjacent
                    // entries merge. For example, ages 0,0,1,0 give three groups: [0,0], [1], [0].
                    // lastTime is read as DateTime ticks.
                    if (lastInterval != (DateTime.Now.Date - new DateTime(record.itemList[i].lastTime).Date).Days)
                    {
                        lastInterval = (DateTime.Now.Date - new DateTime(record.itemList[i].lastTime).Date).Days;
                        if (tempRecord != null)
                        {
                            totalList.Add(tempRecord);
                        }
                        tempRecord = new RecentFileRecord();
                        // Each new group carries the source's pinned flag, so the group view can
                        // label it as pinned.
                        tempRecord.isFixed = record.isFixed;
                    }
                    tempRecord.itemList.Add(record.itemList[i]);
                }
                // Adds the last open group, which the loop never closes.
                if (tempRecord != null)
                {
                    totalList.Add(tempRecord);
                }
            }
        }
    }
}
