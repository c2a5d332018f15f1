/*
 * Holds the shared SQLite state for HDLocalDataBaseComp and the style-switching open step the
 * query code relies on. A call opens through SQLDataOpenByStyle, which reuses the connection while
 * the style name matches and fetches another from the role style proxy otherwise, then creates a
 * fresh command. The caller runs its queries on m_Command and m_Reader and ends with SQLDataClose.
 * Classifies holds the category tree's full paths and decides exact or prefix category matching in
 * the query builders. fullPathList collects leaf paths during a tree walk.
 */
using static HDAvatarEditer.HDAvartarModule;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HDAvatarEditer
{
    public partial class HDLocalDataBaseComp
    {
        SqliteConnection m_Connect = null;
        SqliteCommand m_Command = null;
        SqliteDataReader m_Reader = null;
        /// <summary>
        /// Style whose connection m_Connect holds; the comparison ignores case.
        /// </summary>
        string CurSQLStyle = "";
        /// <summary>
        /// Filled only by GetAllClassify; until then the builders that consult it use prefix
        /// matching for every key.
        /// </summary>
        List<string> Classifies = new List<string>();
        public List<string> fullPathList = new List<string>();

        /// <summary>
        /// Single shared instance; all of its calls share the one connection, command and reader
        /// fields.
        /// </summary>
        public static HDLocalDataBaseComp LocalDataBase = new HDLocalDataBaseComp();

        /// <summary>
        /// 将值中的单引号转义，使其可安全放入 SQL 字符串字面量
        /// </summary>
        private static string EscapeSQL(object value)
        {
            // Doubles single quotes, so it's becomes it''s. Null stays null, and string.Format
            // then writes it as empty text inside the quotes. Only quotes are handled, so % and _
            // still act as wildcards in LIKE patterns.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        public void InitDataBaseCompMulti(string styleName,string DataPath)
        {
            HDModuleHandle.ResMgr.GetRoleStyleProxy()?.InitSQLDataConnect(styleName, DataPath);
        }
        private void SQLDataOpenByStyle(string styleName)
        {
            // The connection is replaced only when none is held or the style name differs,
            // ignoring case.
            if (m_Connect == null || !CurSQLStyle.Equals(styleName, StringComparison.CurrentCultureIgnoreCase))
            {
                CurSQLStyle = styleName;
                // If the proxy is missing, m_Connect becomes null and Open below throws
                // NullReferenceException, which the callers' catch blocks log.
                m_Connect = HDModuleHandle.ResMgr.GetRoleStyleProxy()?.GetSQLConnect(styleName);
                Debug.LogFormat("传入的风格 和 数据库当前的风格 不一致 切换数据库链接");
            }
            m_Connect.Open();
            // A new command is created on every open and disposed by SQLDataClose, so each open
            // must be paired with one close.
            m_Command = m_Connect.CreateCommand();
        }

        public List<ModelAgeTableInfo> GetModelAgeInfoByTypeMulti(string styleName, ROLETYPE type)
        {

            try
            {
                SQLDataOpenByStyle(styleName);

                // Same self-join and column ordinals as GetModelAgeInfoByType in the query part of
                // this class.
                m_Command.CommandText = string.Format(
    @"select * from (select * from t_ModelAgeTex ) as a inner join (select * from t_ModelAgeTex ) as b on a.SkinType = b.SkinType And a.'Index' != b.'Index' And b.RoleType = {0} And a.IsOld = 0 And b.IsOld = 1 inner join t_ModelAgeType on a.RoleType = {1} And t_ModelAgeType.SkinType = a.SkinType;", (int)type, (int)type);
                m_Reader = m_Command.ExecuteReader();
                List<ModelAgeTableInfo> ageinfos = new List<ModelAgeTableInfo>();
                ModelAgeTableInfo ageinfo = new ModelAgeTableInfo();
                List<BodySkinModelAgeTableInfo> infos = new List<BodySkinModelAgeTableInfo>();
                while (m_Reader.Read())
                {

                    BodySkinModelAgeTableInfo skinMats = new BodySkinModelAgeTableInfo();
                    ageinfo.RoleType = type;
                    skinMats.BodyPart = m_Reader.GetValue(6) as string;
                    skinMats.DmapId = m_Reader.GetValue(22) as string;
                    skinMats.MatName = m_Reader.GetValue(21) as string;
                    skinMats.OrginTexes = new TexInfoInAge()
                    {
                        MainTex = m_Reader.GetValue(3) as string,
                        BumpTex = m_Reader.GetValue(0) as string,
                        DepthTex = m_Reader.GetValue(1) as string,
                        SpecTex = m_Reader.GetValue(4) as string,
                        GlossinessTex = m_Reader.GetValue(2) as string,
                        Weightfactor = Convert.ToSingle(m_Reader.GetValue(5))
                    };
                    skinMats.OldTexes = new TexInfoInAge()
                    {
                        MainTex = m_Reader.GetValue(13) as string,
                        BumpTex = m_Reader.GetValue(10) as string,
                        DepthTex = m_Reader.GetValue(11) as string,
                        SpecTex = m_Reader.GetValue(14) as string,
                        GlossinessTex = m_Reader.GetValue(12) as string,
                        Weightfactor = Convert.ToSingle(m_Reader.GetValue(15))
                    };
                    infos.Add(skinMats);
                }

                m_Reader.Dispose();
                m_Reader.Close();
                // All rows go into one ModelAgeTableInfo, so a successful call returns a
                // one-element list.
                ageinfo.info = infos;
                ageinfos.Add(ageinfo);
                SQLDataClose();
                return ageinfos;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return null;
        }


        public List<string> GetAllResNameByCate(string styleName, ResourePipline ResType, string cate)
        {

            string orginCate = "";
            List<string> resNamesByCate = new List<string>();
            // A null category returns null; an exception returns the names collected so far.
            if (cate == null)
                return null;
            try
            {
                SQLDataOpenByStyle(styleName);
                switch (ResType)
                {
                    case ResourePipline.Local:
                        orginCate = string.Format(@"select Lacalguid from t_ResInfoByLocalGuid where cate='{0}' ", EscapeSQL(cate));

                        m_Command.CommandText = orginCate;
                        m_Reader = m_Command.ExecuteReader();
                        while (m_Reader.Read())
                        {
                            resNamesByCate.Add(m_Reader["Lacalguid"] as string);
                        }
                        m_Reader.Dispose();
                        m_Reader.Close();
                        break;

                    case ResourePipline.Network:
                        orginCate = string.Format(@"select Netguid from t_ResInfoByNetGuid where cate='{0}' ", EscapeSQL(cate));
                        // Delegates to SQLDataGetResName, which needs the connection opened above.
                        resNamesByCate = SQLDataGetResName(ResType, orginCate);
                        break;
                    case ResourePipline.MixNetAndLocal:
                        // Union of the local names mapped from network rows in the category and
                        // the local rows in it; distinct removes names found on both sides.
                        orginCate = string.Format(@"with localandnet as (" +
                                                   "SELECT  Lacalguid FROM t_GuidsByLocalOrNet INNER JOIN t_ResInfoByNetGuid on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid WHERE t_ResInfoByNetGuid.cate ='{0}' " +
                                                   "union all " +
                                                   "SELECT Lacalguid FROM t_ResInfoByLocalGuid WHERE t_ResInfoByLocalGuid.cate ='{1}') " +
                                                   "select distinct Lacalguid from localandnet",EscapeSQL(cate),EscapeSQL(cate));

                        m_Command.CommandText = orginCate;
                        m_Reader = m_Command.ExecuteReader();
                        while (m_Reader.Read())
                        {
                            resNamesByCate.Add(m_Reader["Lacalguid"] as string);
                        }
                        m_Reader.Dispose();
                        m_Reader.Close();
                        break;
                }
                SQLDataClose();

            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return resNamesByCate;
        }
    }
}
