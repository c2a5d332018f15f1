/*
 * Keeps weak registrations of DataBase objects and passes each frame hook to every live one.
 * AddDataInstance and DelDataInstance only fill pending queues. LateUpdate first runs the hooks,
 * then merges the additions and applies the removals, so a change takes effect only after the next
 * LateUpdate. Entries are matched by the GetId string, not by reference. An entry whose object has
 * been collected is queued for removal when a loop reaches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    public class DataMgr
    {
        /// <summary>
        /// The one shared instance, created on the first GetInstance call.
        /// </summary>
        static DataMgr s_pInstance;

        static GameObject s_pEditorObj;

        public static DataMgr GetInstance()
        {
            if (s_pInstance == null)
            {
                s_pInstance = new DataMgr();
                Debug.Assert(s_pInstance != null);
            }
            return s_pInstance;
        }

        /// <summary>
        /// Additions and removals are queued and applied only after LateUpdate, so the live list
        /// never changes while it is being iterated. Removals also come from the finalizer thread,
        /// so their queue is locked.
        /// </summary>
        private List<DataInfo> m_listData = new List<DataInfo>();
        private List<DataInfo> m_listDataToAdd = new List<DataInfo>();
        private List<DataInfo> m_listDataToDel = new List<DataInfo>();

        public void AddDataInstance( DataBase objData )
        {
            if (objData == null)
            {
                return;
            }
            DataInfo stDataInfo = new DataInfo();

            // The weak reference lets the DataBase be collected. The id is copied now so the entry
            // can still be matched after its target is gone.
            stDataInfo.objInstance = new WeakReference(objData);
            stDataInfo.strId = objData.GetId();
            Debug.Assert(!string.IsNullOrEmpty(stDataInfo.strId));

            m_listDataToAdd.Add(stDataInfo);
        }

        /// <summary>
        /// A fresh DataInfo is built only to carry the id, because removal matches by id alone.
        /// </summary>
        public void DelDataInstance(DataBase objData)
        {
            if (objData == null)
            {
                return;
            }

            DataInfo stDataInfo = new DataInfo();

            stDataInfo.objInstance = new WeakReference(objData);
            stDataInfo.strId = objData.GetId();
            Debug.Assert(!string.IsNullOrEmpty(stDataInfo.strId));

            lock (m_listDataToDel) m_listDataToDel.Add(stDataInfo);
        }

        public void Update()
        {
            for (int i = 0; i < m_listData.Count; i++)
            {
                // Target is null once the object has been collected, so such an entry is queued
                // for removal and its hook is not called.
                DataBase objData = m_listData[i].objInstance.Target as DataBase;
                if (objData == null)
                {
                    // Update, FixedUpdate and LateUpdate may each queue the same dead entry in one
                    // frame; once the first copy is removed, the later copies match nothing.
                    lock (m_listDataToDel) m_listDataToDel.Add(m_listData[i]);
                    continue;
                }
                objData.Update();
            }
        }

        public void FixedUpdate()
        {
            for (int i = 0; i < m_listData.Count; i++)
            {
                DataBase objData = m_listData[i].objInstance.Target as DataBase;
                if (objData == null)
                {
                    lock (m_listDataToDel) m_listDataToDel.Add(m_listData[i]);
                    continue;
                }
                objData.FixedUpdate();
            }
        }

        public void LateUpdate()
        {
            for (int i = 0; i < m_listData.Count; i++)
            {
                DataBase objData = m_listData[i].objInstance.Target as DataBase;
                if (objData == null)
                {
                    lock (m_listDataToDel) m_listDataToDel.Add(m_listData[i]);
                    continue;
                }
                objData.LateUpdate();
            }

            // Additions are applied before removals, so an id queued both to add and to delete in
            // the same frame ends up removed.
            ProcessAddData();
            lock (m_listDataToDel) ProcessDelData();
        }

        private void ProcessAddData()
        {
            if (m_listDataToAdd.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < m_listDataToAdd.Count; i++)
            {
                DataInfo stDataInfo = m_listDataToAdd[i];

                bool isNeedAdd = true;
                // m_listData grows inside this loop, so duplicates within one batch are skipped
                // too. For example, two queued entries with id A add A only once.
                for (int j = 0; j < m_listData.Count; j++)
                {
                    if (stDataInfo.IsEqual(m_listData[j]))
                    {
                        isNeedAdd = false;
                        break;
                    }
                }

                if (isNeedAdd)
                {
                    m_listData.Add(stDataInfo);
                }
            }

            m_listDataToAdd.Clear();
        }

        private void ProcessDelData()
        {
            if (m_listDataToDel.Count <= 0)
            {
                return;
            }

            for (int i = 0; i < m_listDataToDel.Count; i++)
            {
                DataInfo stDataInfo = m_listDataToDel[i];

                // Each queued removal takes out at most one entry: the scan runs from the end and
                // stops at the first match.
                for (int j = m_listData.Count - 1; j >= 0; j--)
                {
                    if (stDataInfo.IsEqual(m_listData[j]))
                    {
                        m_listData.RemoveAt(j);
                        break;
                    }
                }
            }

            m_listDataToDel.Clear();
        }


        private class DataInfo
        {
            // Held weakly, so a DataBase that game code drops can still be collected and finalized.
            public WeakReference objInstance;
            /// <summary>
            /// IsEqual compares only this string, so two DataInfo objects with the same id count as
            /// equal whatever their weak targets.
            /// </summary>
            public string strId;

            public bool IsEqual(DataInfo objDataOther)
            {
                if (objDataOther == null)
                {
                    return false;
                }

                if (strId == objDataOther.strId)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
