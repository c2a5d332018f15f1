/*
 * Keeps a process-wide, lock-guarded registry of ResSpot records. Each record ties a GUID to the
 * resource paths it uses and to the file and page instances it belongs to. Records are added once
 * per GUID, looked up by GUID, and removed by GUID, by file or by page, so one call drops every
 * record of a closed file or page. Every clear pass also drops any null entries it meets.
 */
using System.Collections.Generic;
using PriviZo.PPTFile;
using PriviZo.PPTPage;

namespace SylaTec
{
    /// <summary>
    /// 判断res是否正在引用中
    /// </summary>
    public class ResFactorySync
    {
        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private ResFactorySync()
        {
        }

        /// <summary>
        /// Double-checked lock, so concurrent first calls share one registry.
        /// </summary>
        public static ResFactorySync Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new ResFactorySync();
                        }
                    }
                }

                return instance;
            }
        }

        #region Interface

        /// <summary>
        /// The call is ignored unless every argument is set and the path list is non-empty. A GUID
        /// already present keeps its first paths, file and page. The paths are copied into the
        /// record's own list, so later changes to listResPath do not reach it.
        /// </summary>
        public void AddResSpot(string guid, List<string> listResPath, FileInstance file, PageInstance page)
        {
            if (
                !string.IsNullOrEmpty(guid)
                && null != listResPath && listResPath.Count > 0
                && null != file
                && null != page
                )
            {
                // Every method locks this same list, so adds, clears and lookups never interleave.
                lock (listResSpot)
                {
                    bool bIsAdd = true;
                    for (int i = 0; i < listResSpot.Count; i++)
                    {
                        if (null != listResSpot[i])
                        {
                            if (listResSpot[i].GUID == guid)
                            {
                                bIsAdd = false;
                                break;
                            }
                        }
                    }

                    if (bIsAdd)
                    {
                        ResSpot resSpot = new ResSpot();
                        resSpot.GUID = guid;
                        resSpot.File = file;
                        resSpot.Page = page;
                        resSpot.ResPaths.AddRange(listResPath);
                        listResSpot.Add(resSpot);
                    }
                }
            }
        }

        public void ClearResSpot(string guid)
        {
            if (!string.IsNullOrEmpty(guid))
            {
                lock (listResSpot)
                {
                    // Walking backwards means a removal does not shift the entries not yet
                    // visited.
                    for (int i = listResSpot.Count - 1; i >= 0; i--)
                    {
                        if (null != listResSpot[i])
                        {
                            if (listResSpot[i].GUID == guid)
                            {
                                listResSpot.Remove(listResSpot[i]);
                            }
                        }
                        else
                        {
                            // Null entries are purged on every clear pass, whatever GUID is given.
                            listResSpot.Remove(listResSpot[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every record that belongs to this file, whatever its GUID.
        /// </summary>
        public void ClearResSpot(FileInstance file)
        {
            if (null != file)
            {
                lock (listResSpot)
                {
                    for (int i = listResSpot.Count - 1; i >= 0; i--)
                    {
                        if (null != listResSpot[i])
                        {
                            if (listResSpot[i].File == file)
                            {
                                listResSpot.Remove(listResSpot[i]);
                            }
                        }
                        else
                        {
                            listResSpot.Remove(listResSpot[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every record that belongs to this page, whatever its GUID.
        /// </summary>
        public void ClearResSpot(PageInstance page)
        {
            if (null != page)
            {
                lock (listResSpot)
                {
                    for (int i = listResSpot.Count - 1; i >= 0; i--)
                    {
                        if (null != listResSpot[i])
                        {
                            if (listResSpot[i].Page == page)
                            {
                                listResSpot.Remove(listResSpot[i]);
                            }
                        }
                        else
                        {
                            listResSpot.Remove(listResSpot[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live record, not a copy, so changes made by a caller show in the registry.
        /// Returns null when guid is empty or not found.
        /// </summary>
        public ResSpot GetResSpot(string guid)
        {
            ResSpot resSpot = null;
            if (!string.IsNullOrEmpty(guid))
            {
                lock (listResSpot)
                {
                    for (int i = listResSpot.Count - 1; i >= 0; i--)
                    {
                        if (null != listResSpot[i])
                        {
                            if (listResSpot[i].GUID == guid)
                            {
                                resSpot = listResSpot[i];
                                break;
                            }
                        }
                    }
                }
            }

            return resSpot;
        }

        #endregion

        #region Veriables

        private static ResFactorySync instance = null;
        private static object locker = new object();
        /// <summary>
        /// Holds at most one record per GUID as long as records are added only through AddResSpot.
        /// It also serves as the lock object.
        /// </summary>
        private List<ResSpot> listResSpot = new List<ResSpot>();

        #endregion
    }
}
