/*
 * Builds ResInfo values from rows of the shared SQLite reader, and rebuilds one side of a style's
 * resource tables. UpdateDataBase picks the network or local side by mode, empties that side's
 * tables, then refills them through writers that each open and close the connection for the style.
 * The three row readers match the three query shapes used by the query part of this class: mixed
 * union rows, local-table rows and network-table rows. Each reader fills a ResInfo passed by ref
 * and stores any status other than ONLINE as WAITONLINE.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
namespace HDAvatarEditer
{
    public partial class HDLocalDataBaseComp
    {
        public void UpdateDataBase(string styleName, UpdateDBMode mode, List<ResInfo> infos,List<ResInfo> styleinfos, List<XMLDecalInfo> decalInfo)
        {
            // A null infos list returns before any table is touched, even when styleinfos or
            // decalInfo carry data.
            if (infos == null)
              return;
            switch (mode)
            {
                // Network side: clears resource rows, the local-to-net name mapping and net tags,
                // then refills them from the same list in that order. Every delete and every
                // refill opens and commits on its own, so a failure after a delete leaves that
                // table empty.
                case UpdateDBMode.NetPriority:
                    SQLData_DeleteTable(styleName, "t_ResInfoByNetGuid");
                    SQLData_DeleteTable(styleName, "t_GuidsByLocalOrNet");
                    SQLData_DeleteTable(styleName, "t_TagsByNetguid");
                    SQLData_UpdateNet(styleName,infos);
                    SQLData_UpdateGuid(styleName, infos);
                    SQLData_UpdateTag(styleName, infos);
                    break;
                // Local side: clears the resource, tag and style rows. Decal rows are not cleared;
                // SQLData_UpdateDecalinfo inserts or updates them by DecalName, and it does
                // nothing for a null or empty decal list.
                case UpdateDBMode.LocalPriority:
                    SQLData_DeleteTable(styleName, "t_ResInfoByLocalGuid");
                    SQLData_DeleteTable(styleName, "t_TagsByLocalguid");
                    SQLData_DeleteTable(styleName,"t_StylesByLocalguid");
                    SQLData_UpdateLocal(styleName, infos);
                    SQLData_UpdateTagLocal(styleName, infos);
                    SQLData_UpdateDecalinfo(styleName, decalInfo);
                    // A null styleinfos leaves t_StylesByLocalguid empty after the delete above.
                    if(styleinfos !=null)
                    SQLData_UpdateStyle(styleName, styleinfos);
                    break;
            }
        }




        //---------------------------------风格数据集部分---------------
       public void GetResInfoForMix(ref ResInfo info, SqliteDataReader m_Reader)
        {
            // localInNetg is non-null only on rows from the network half of the mix union. It
            // separates a network resource, named by its mapped local name, from a local-only one,
            // named by localg.
            info.Resguid = m_Reader["Netguid"] as string;
            string name = m_Reader["localInNetg"] as string;
            if (name != null)
            {
                info.ResName = name;
                info.ResFrom = RRESFROM.Network;
                info.isSolid = m_Reader["isSolid"] as string;
                info.resStyle = m_Reader["resStyle"] as string;
                info.resSubject = m_Reader["resSubject"] as string;
                info.resQuality = m_Reader["resQuality"] as string;
                info.resAuthor = m_Reader["resAuthor"] as string;
                info.resStatus = m_Reader["resStatus"] as string;
            }
            else
            {
                // Local-only rows do not read the status fields, so the normalisation below sees
                // whatever resStatus the caller's ResInfo already held.
                info.ResName = m_Reader["localg"] as string;
                info.ResFrom = RRESFROM.Local;
            }
            // Any status text except ONLINE, including null, is stored as WAITONLINE.
            if (info.resStatus == ResStatusMode.ONLINE.ToString()) info.resStatus = ResStatusMode.ONLINE.ToString();
            else info.resStatus = ResStatusMode.WAITONLINE.ToString();
            info.Category = m_Reader["cate"] as string;
            info.CreateTime = Convert.ToInt32(m_Reader["dt"]);
            info.ResType = m_Reader["ResType"] as string;
            // Netguid is read again here. For local-only rows the union leaves it NULL, and the as
            // cast turns that into null.
            info.Resguid = m_Reader["Netguid"] as string;
            info.resTitle = m_Reader["ResTitle"] as string;
        }

        /// <summary>
        /// Reads the local table's columns by name. The local name becomes both ResName and
        /// Resguid, and the status is set to WAITONLINE without reading any resStatus column; Tags
        /// is not set.
        /// </summary>
        public void GetResInfoForLocal(ref ResInfo info, SqliteDataReader m_Reader)
        {
            info.Category = m_Reader["cate"] as string;
            info.CreateTime = Convert.ToInt32(m_Reader["dt"]);
            info.ResName = m_Reader["Lacalguid"] as string;
            info.ResType = m_Reader["ResType"] as string;
            info.resTitle = m_Reader["ResTitle"] as string;
            info.ResFrom = RRESFROM.Local;
            info.Resguid = info.ResName;
            info.resStatus = ResStatusMode.WAITONLINE.ToString();
        }

        public void GetResInfoForNet(ref ResInfo info, SqliteDataReader m_Reader)
        {
            // The field helpers below read the class field m_Reader, not the reader parameter, so
            // that field must already be positioned on the current row. A read error is logged and
            // closes the shared connection, leaving info partly filled.
            try
            {
                info.Category = GetSQLStrignFieldToStirng("cate");
                int createtime = GetSQLIntFieldToStirng("dt");
                // -1 marks a missing reader or column; a found value is kept as read.
                info.CreateTime = createtime ==-1 ? -1 : createtime;
                info.Resguid = GetSQLStrignFieldToStirng("Netguid");
                info.ResType = GetSQLStrignFieldToStirng("ResType");
                info.resTitle = GetSQLStrignFieldToStirng("ResTitle");
                // ResName comes from the Lacalguid column, which the network queries take from
                // their t_GuidsByLocalOrNet join.
                info.ResName = GetSQLStrignFieldToStirng("Lacalguid");
                info.isSolid = GetSQLStrignFieldToStirng("isSolid");
                info.resStyle = GetSQLStrignFieldToStirng("resStyle");
                info.resSubject = GetSQLStrignFieldToStirng("resSubject");
                info.resQuality = GetSQLStrignFieldToStirng("resQuality");
                info.resAuthor = GetSQLStrignFieldToStirng("resAuthor");
                info.resStatus = GetSQLStrignFieldToStirng("resStatus");
                if (info.resStatus != null && info.resStatus == ResStatusMode.ONLINE.ToString()) info.resStatus = ResStatusMode.ONLINE.ToString();
                else info.resStatus = ResStatusMode.WAITONLINE.ToString();
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("数据库查询异常！ {0} ", CommonUtility.CommonUtility.ToRed(e.Message));
                SQLDataClose();
            }
        }

        /// <summary>
        /// Returns null for no reader, a negative ordinal or an empty string. The inserts in this
        /// class turn a null field into empty text, because string.Format writes a null argument as
        /// nothing, so such values read back here as null.
        /// </summary>
        string GetSQLStrignFieldToStirng(string field)
        {
            if (m_Reader == null)
                return null;
            int index = m_Reader.GetOrdinal(field);
            if (index < 0)
                return null;
            var info = m_Reader.GetString(index);
            return string.IsNullOrEmpty(info) ? null : info;
        }
        int GetSQLIntFieldToStirng(string field)
        {
            if (m_Reader == null)
                return -1;
            int index = m_Reader.GetOrdinal(field);
            if (index < 0)
                return -1;
            var info = m_Reader.GetInt32(index);
            // An int's text form is never empty, so a found column returns its value unchanged.
            return string.IsNullOrEmpty(info.ToString()) ? -1 : info;
        }
    }



}
