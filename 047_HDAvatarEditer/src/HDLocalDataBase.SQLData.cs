/*
 * Reads and writes the per-style SQLite resource catalogue: network resource rows keyed by
 * Netguid, local rows keyed by local name, the t_GuidsByLocalOrNet mapping between them, a tag
 * table for each side, per-style membership rows, the category tree, decal settings and age
 * texture tables. Catalogue-level methods open the style's connection through SQLDataOpenByStyle,
 * run SQL text built with EscapeSQL, and close it with SQLDataClose. The select helpers, some of
 * them public, assume a connection is already open and reuse the shared m_Command and m_Reader, so
 * they must run between that open and close. Writers batch their inserts in one transaction.
 * Queries come in Local, Network and mixed forms; the mixed form is network rows plus local rows
 * that have no mapping.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UnityEngine;
namespace HDAvatarEditer
{
    
    public partial class HDLocalDataBaseComp
    {
        #region 更新数据库
        /// <summary>
        /// Writes each entry to one side, chosen by ResFrom, inside a single transaction. A network
        /// entry gives a resource row, a mapping row from ResName to Resguid and one row per tag. A
        /// local entry gives a local row and its tag rows. Entries with any other ResFrom are
        /// skipped. Nothing is deleted first, so the rows are appended.
        /// </summary>
        public void SQLData_UpdateMixRes(string style,List<ResInfo> infos)
        {
            try
            {
                SQLDataOpenByStyle(style);
                // One transaction covers the batch. If any insert throws, the catch closes the
                // connection before Commit is reached, so none of the batch is committed.
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                foreach (var info in infos)
                {
                    switch (info.ResFrom)
                    {
                        case RRESFROM.Network:
                            // A null field reaches string.Format as null and is written as empty
                            // text between the quotes, not as SQL NULL. CreateTime is written
                            // quoted as well.
                            m_Command.CommandText = string.Format(@"insert into t_ResInfoByNetGuid(Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')",
                    EscapeSQL(info.Resguid), EscapeSQL(info.Category), info.CreateTime, EscapeSQL(info.ResType),EscapeSQL(info.resTitle),EscapeSQL(info.isSolid),EscapeSQL(info.resStyle),EscapeSQL(info.resSubject),EscapeSQL(info.resQuality),EscapeSQL(info.resAuthor),EscapeSQL(info.resStatus));
                            m_Command.ExecuteNonQuery();

                            // The mapping row pairs the local name with the net guid; the mixed
                            // and network queries find a resource's local name through it.
                            m_Command.CommandText = string.Format(@"insert into t_GuidsByLocalOrNet(Lacalguid,Netguid) values('{0}','{1}')", EscapeSQL(info.ResName), EscapeSQL(info.Resguid));
                            m_Command.ExecuteNonQuery();
                            // Network entries need a non-null Tags list. A null list throws here,
                            // and the whole batch misses its commit.
                            foreach (var item in info.Tags)
                            {
                                m_Command.CommandText = string.Format(@"insert into t_TagsByNetguid(guid,tag) values('{0}','{1}')", EscapeSQL(info.Resguid), EscapeSQL(item));
                                m_Command.ExecuteNonQuery();
                            }
                            
                            break;
                        case RRESFROM.Local:
                            m_Command.CommandText = string.Format(@"insert into t_ResInfoByLocalGuid(Lacalguid,cate,dt,ResType,ResTitle) values('{0}','{1}','{2}','{3}','{4}')",
                    EscapeSQL(info.ResName), EscapeSQL(info.Category), info.CreateTime, EscapeSQL(info.ResType),EscapeSQL(info.resTitle));
                            m_Command.ExecuteNonQuery();

                            // Local entries may have null or empty Tags; they then get no tag
                            // rows.
                            if (info.Tags == null || info.Tags.Count == 0) break;
                            foreach (var item in info.Tags)
                            {
                                // Local tag rows are keyed by Resguid, while the row at 173 is
                                // keyed by ResName. GetResInfoForLocal fills both from the same
                                // column, so entries read back from the local table satisfy this.
                                m_Command.CommandText = string.Format(@"insert into t_TagsByLocalguid(guid,tag) values('{0}','{1}')", EscapeSQL(info.Resguid), EscapeSQL(item));
                                m_Command.ExecuteNonQuery();
                            }

                            break;
                    }

                }

                // The transaction is committed and disposed before the connection is closed.
                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        /// <summary>
        /// 更新添加数据库信息
        /// </summary>
        /// <param name="style"></param>
        /// <param name="infos"></param>
        public void UpdateDataBaseInfo(string style,List<ResInfo> infos)
        {
            // A null list is ignored. Unlike UpdateDataBase, no table is cleared first, so the
            // rows are appended to the network tables.
            if (infos == null)
                return;
            SQLData_UpdateNetRes(style, infos);
        }

        /// <summary>
        /// 向网络数据库中添加数据
        /// 在数据库更新时候
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="infos"></param>
        private void SQLData_UpdateNetRes(string styleName, List<ResInfo> infos)
        {
            try
            {
                // Same three writes as the network branch of SQLData_UpdateMixRes, applied to
                // every entry whatever its ResFrom.
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction(); //开启事物

                foreach (var info in infos)
                {
                    m_Command.CommandText = string.Format(@"insert into t_ResInfoByNetGuid(Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')",
                    EscapeSQL(info.Resguid), EscapeSQL(info.Category), info.CreateTime, EscapeSQL(info.ResType), EscapeSQL(info.resTitle),EscapeSQL(info.isSolid), EscapeSQL(info.resStyle), EscapeSQL(info.resSubject), EscapeSQL(info.resQuality), EscapeSQL(info.resAuthor), EscapeSQL(info.resStatus));
                    m_Command.ExecuteNonQuery();
                    // Unlike SQLData_UpdateGuid, a null or empty ResName still gets a mapping row,
                    // written with an empty local name.
                    m_Command.CommandText = string.Format(@"insert into t_GuidsByLocalOrNet(Lacalguid,Netguid) values('{0}','{1}')", EscapeSQL(info.ResName), EscapeSQL(info.Resguid));
                    m_Command.ExecuteNonQuery();
                    // A null Tags list throws here, and the batch is not committed.
                    foreach (var item in info.Tags)
                    {
                        m_Command.CommandText = string.Format(@"insert into t_TagsByNetguid(guid,tag) values('{0}','{1}')", EscapeSQL(info.Resguid), EscapeSQL(item));
                        m_Command.ExecuteNonQuery();
                    }
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        #endregion

        #region 查询单条语句，返回一个guid 给协程
        /// <summary>
        /// 根据资源标题获取netguid
        /// </summary>
        /// <param name="resTitle">
        /// 资源标题
        /// </param>
        /// <returns>
        /// NetGuid
        /// </returns>
        public string GetGuidByRestitle(string style, string resTitle)
        {
            // A null title returns null without opening the connection.
            if (resTitle == null)
                return null;

            try
            {
                SQLDataOpenByStyle(style);
                // ExecuteScalar returns the first column of the first matching row. With several
                // resources sharing a title, the first row the database returns wins; no match
                // gives null.
                string name = SQLDataSelectOne("t_ResInfoByNetGuid", "Netguid", "ResTitle", resTitle);
                SQLDataClose();
                return name;

            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                // SQLDataSelectOne logs and closes on its own errors and returns null, so this
                // catch mostly sees failures to open.
                SQLDataClose();
            }
            return null;
        }
        #endregion

        #region 根据资源名 netGuid获取本地guid 或者 本地Guid 获取netguid
        /// <summary>
        /// 根据本地guid获取NetRes Guid
        /// </summary>
        /// <param name="guids">
        /// 本地GUID
        /// </param>
        /// <returns>
        /// 本地GUID 与 NetGuid 的对应
        /// </returns>
        public Dictionary<string,string> GetNetGuidsByLocalGuid(string styleName, List<string> guids)
        {
            // Null or empty input returns an empty dictionary. GetLocalGuidsByNetGuid instead
            // returns null for a null array.
            Dictionary<string, string> NetResGuids = new Dictionary<string, string>();
            if (guids == null || guids.Count==0)
             return NetResGuids;

            try
            {
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                SQLDataOpenByStyle(styleName);
                foreach (var guid in guids)
                {
                    // Null and empty names are skipped and never appear as keys.
                    if (guid == null || guid == "")
                        continue;
                    // One scalar query per name. A name with no mapping row is still added, with a
                    // null value. Example: ["a", "", "a"] with a mapped to n1 gives {a: n1}; the
                    // empty name is skipped and the repeat ignored.
                    var Netguid = SQLDataSelectOne("t_GuidsByLocalOrNet", "Netguid", "Lacalguid", guid);
                    if (!NetResGuids.ContainsKey(guid))
                    {
                        NetResGuids.Add(guid, Netguid);
                    }

                }
                SQLDataClose();
                watch.Stop();

                return NetResGuids;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();

            }
            // Reached only after an exception; the entries added before it are returned.
            return NetResGuids;
        }
        /// <summary>
        ///根据GuidNet获取Local
        /// </summary>
        /// <param name="guids">
        /// NetResGuid
        /// </param>
        /// <returns>
        /// NetGuid 与 本地GUID 的对应
        /// </returns>
        public Dictionary<string, string> GetLocalGuidsByNetGuid(string styleName, string[] guids)
        {
            // A null array returns null; an empty array returns an empty dictionary.
            if (guids == null)
                return null;
            try
            {
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                SQLDataOpenByStyle(styleName);
                var LocalGuids  = new Dictionary<string, string>();
                foreach (var guid in guids)
                {
                    if (guid == null || guid == "")
                        continue;
                    // Each net guid gets the first mapping row the scalar query returns. A net
                    // guid mapped from several local names yields only one of them, and a guid
                    // with no mapping gets null.
                    var name = SQLDataSelectOne("t_GuidsByLocalOrNet", "Lacalguid", "Netguid", guid);
                    if(!LocalGuids.ContainsKey(guid))
                    LocalGuids.Add(guid, name);
                }

                SQLDataClose();
                watch.Stop();
                return LocalGuids;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            // Unlike GetNetGuidsByLocalGuid, an exception here returns null rather than the
            // partial map.
            return null;
        }
        #endregion

        #region 根据values 获取ResInFo
        /// <summary>
        /// 根据资源指针获取ResInfo
        /// </summary>
        /// <param name="guid">
        /// Netguid
        /// Local
        /// </param>
        /// <returns>
        /// ResInfo
        /// </returns>
        public Dictionary<string,ResInfo> GetResInfoByGuid(ResourePipline ResType, List<string> guid, string style)
        {

            // A null list returns null, and so does any exception. MixNetAndLocal, or any value
            // with no case, returns an empty dictionary.
            if (guid == null)
                return null;

            try
            {
                SQLDataOpenByStyle(style);
                Dictionary<string, ResInfo> resInfos = new Dictionary<string, ResInfo>();

                foreach (var item in guid)
                {
                    // The pipeline decides which table the names are looked up in. Null names are
                    // skipped in every branch, and a repeated name keeps its first result.
                    switch (ResType)
                    {
                        case ResourePipline.Local:
                            if (item == null)
                                break;
                            // The lookup is by local name alone. Names with no local row are left
                            // out of the result.
                            ResInfo? localInfo = SQLDataSelectMoreByLocalguid(item, style.ToString());
                            if(localInfo.HasValue)
                            {
                                if(!resInfos.ContainsKey(item))
                                resInfos.Add(item, localInfo.Value);
                            }
                            break;
                        case ResourePipline.Network:
                            if (item == null)
                                break;
                            // Network names are net guids. The returned ResInfo also carries its
                            // mapped local name and every tag row for the guid.
                            ResInfo? resInfo = SQLDataSelectMoreByNetguid(item);
                            if(resInfo!=null)
                            {
                                if(!resInfos.ContainsKey(item))
                                resInfos.Add(item,resInfo.Value);
                            }
                            break;
                        // The mix pipeline adds nothing for any name.
                        case ResourePipline.MixNetAndLocal:
                            if (item == null)
                                break;
                            break;
                    }
                }

                SQLDataClose();
                return resInfos;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return null;
        }
        #endregion
        #region ResInfo Tags CateName风格 部分 获取项
        //------------------------------------------------

        public Dictionary<string, List<string>> GetTagsByGuid(string styleName, ResourePipline ResType, List<string> guids)
        {

            // A null list returns null; an exception also returns null.
            if (guids == null)
                return null;
            try
            {
                SQLDataOpenByStyle(styleName);
                Dictionary<string, List<string>> ResTags = new Dictionary<string, List<string>>();

                switch (ResType)
                {
                    ///---------------------------------- 本地数据库类型------------------------------------------------------
                        ///需要先查询本地guid和NetGuid的转化 
                        ///利用返回的NetGuid查询他的tags
                        ///返回tags
                    case ResourePipline.Local:
                        List<string> localGuids = new List<string>();

                        Dictionary<string, string> LocalForNets = new Dictionary<string, string>();
                        // GetLocalGuidsByNetGuid opens and closes the shared connection itself.
                        // Its keys are the input guids minus null, empty and repeated ones, and
                        // those keys are what gets queried next.
                        LocalForNets = GetLocalGuidsByNetGuid(styleName, guids.ToArray());

                        foreach (var item in LocalForNets)
                        {
                            localGuids.Add(item.Key);
                        }
                        // Re-enters this method with the Network pipeline, which opens the
                        // connection again and closes it before returning.
                        Dictionary<string, List<string>> tagFromLocal = GetTagsByGuid(styleName, ResourePipline.Network, localGuids);
                        foreach (var item in tagFromLocal)
                        {
                            foreach (var it in guids)
                            {
                                ResTags.Add(it, item.Value);
                            }
                         
                        }
                        break;
                    ///---------------------------------- 网络数据库类型------------------------------------------------------
                        ///直接根据guid查询需要的tags
                        ///返回ResTags
                    case ResourePipline.Network:

                        // One query per guid collects every tag row for it. A guid listed twice
                        // makes Add throw, and the catch then returns null.
                        foreach (var item in guids)
                        {
                            List<string> ResTag = new List<string>();
                            ResTag = SQLDataSelectMore_BackList("t_TagsByNetguid", "tag", "guid", item);
                            ResTags.Add(item, ResTag);
                        }

                        break;
                    // Mix returns an empty dictionary.
                    case ResourePipline.MixNetAndLocal:

                        break;
                }

                SQLDataClose();
                return ResTags;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return null;

        }

        public Dictionary<string, List<ResInfo>> GetResInfosByCategorys(ResourePipline ResType, List<string> CateName,string style)
        {
            string orginCate = "";
            // A null list returns null. An exception, including a category listed twice (Add
            // throws on the repeated key), also returns null.
            if (CateName == null)
                return null;
            try
            {
                SQLDataOpenByStyle(style);
                Dictionary<string, List<ResInfo>> resinfos = new Dictionary<string, List<ResInfo>>();

                foreach (var item in CateName)
                {
                    switch (ResType)
                    {
                        case ResourePipline.Local:
                            // Exact category match on the local table, left-joined to local tags
                            // so each tag gives one row. The inner join with this style's
                            // membership rows drops resources not listed for the style.
                            // SQLDataSelectMoreByCateInLocal then groups the rows into one ResInfo
                            // per name.
                            orginCate = string.Format(@"select * from ((select Lacalguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid left join t_TagsByLocalguid on Lacalguid=guid where cate = '{0}' ) as b inner join (select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid )",EscapeSQL(item),EscapeSQL(style.ToString()));
                            resinfos.Add(item,SQLDataSelectMoreByCateInLocal(item,orginCate,style.ToString()));
                            
                            break;
                        case ResourePipline.Network:
                            // Exact category match on network rows that have a mapping row,
                            // left-joined to net tags. A network resource without a mapping row is
                            // not returned.
                            orginCate = string.Format(@"select Lacalguid,Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_GuidsByLocalOrNet inner join t_ResInfoByNetGuid  using (Netguid) left join t_TagsByNetguid on Netguid=guid where cate = '{0}' " ,EscapeSQL(item));
                            resinfos.Add(item, SQLDataSelectMoreByCateInNet(item,orginCate));
                            break;
                        case ResourePipline.MixNetAndLocal:
                            // An empty tag list makes the mix builder produce its category-only
                            // query: an exact match when the key is a full path in Classifies, a
                            // prefix match otherwise.
                            Dictionary<string, List<string>> catesAndTag = new Dictionary<string, List<string>>();
                            List<string> tag = new List<string>();
                            catesAndTag.Add(item, tag);
                            resinfos.Add(item, GetResinfoInMixByCates(catesAndTag));
                            break;
                    }
                }

                SQLDataClose();
                return resinfos;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return null;
        }

        /// <summary>
        /// 根据查询语句取得netguid，再查出对应的本地资源名
        /// </summary>
        public List<string> SQLDataGetResName(ResourePipline ResType, string sql)
        {
            // Needs a connection already opened by the caller; this method neither opens nor
            // closes one.
            List<string> resNames = new List<string>();
            List<string> netGuids = new List<string>();
            switch (ResType)
            {
                // Every net guid is read, and the reader closed, before the lookups start, because
                // each lookup reuses m_Command and reassigns m_Reader.
                case ResourePipline.Network:
                    m_Command.CommandText = sql;
                    m_Reader = m_Command.ExecuteReader();
                    while (m_Reader.Read())
                    {
                        netGuids.Add(m_Reader["Netguid"] as string);
                    }
                    m_Reader.Dispose();
                    m_Reader.Close();

                    foreach (var netGuid in netGuids)
                    {
                        // A net guid mapped from several local names adds all of them; one without
                        // a mapping adds none.
                        m_Command.CommandText = string.Format(@"select Lacalguid from t_GuidsByLocalOrNet where Netguid='{0}' ", EscapeSQL(netGuid));
                        m_Reader = m_Command.ExecuteReader();
                        while (m_Reader.Read())
                        {
                            resNames.Add(m_Reader["Lacalguid"] as string);
                        }
                        m_Reader.Dispose();
                        m_Reader.Close();
                    }
                    break;
                // Mix, Local and any other value return an empty list.
                case ResourePipline.MixNetAndLocal:
                    break;
            }
            return resNames;
        }

        public List<ResInfo> GetAllResInfosByCates(ResourePipline ResType, List<string> CateName, string style)
        {
            string orginCate = "";
            // A null list returns null. An exception also returns null and drops the results
            // gathered so far.
            if (CateName == null)
                return null;
            try
            {
                SQLDataOpenByStyle(style);
                List<ResInfo> resinfos = new List<ResInfo>();

                foreach (var item in CateName)
                {
                    List<ResInfo> cateInfos = new List<ResInfo>();
                    switch (ResType)
                    {
                        case ResourePipline.Local:
                            // Prefix match: key A/B matches A/B and A/B/C, and also A/BC.
                            // EscapeSQL only doubles quotes, so % or _ inside the key act as LIKE
                            // wildcards, and SQLite's LIKE ignores ASCII case by default.
                            orginCate = string.Format(@"select * from ((select Lacalguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid left join t_TagsByLocalguid on Lacalguid=guid where cate like '{0}%' ) as b inner join (select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid )", EscapeSQL(item), EscapeSQL(style.ToString()));
                            cateInfos = SQLDataSelectMoreByCateInLocal(item, orginCate, style.ToString());
                            resinfos.AddRange(cateInfos);
                            break;
                        case ResourePipline.Network:
                            // Same prefix rule on the network side. Results for all keys are
                            // concatenated into one list, so a resource matched by two keys
                            // appears twice.
                            orginCate = string.Format(@"select Lacalguid,Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_GuidsByLocalOrNet inner join t_ResInfoByNetGuid  using (Netguid) left join t_TagsByNetguid on Netguid=guid where cate like '{0}%' ", EscapeSQL(item));
                            cateInfos = SQLDataSelectMoreByCateInNet(item, orginCate);
                            resinfos.AddRange(cateInfos);
                            break;
                        case ResourePipline.MixNetAndLocal:
                            // The mix branch uses GetSQLSelectCateInMix, which always builds the
                            // prefix form and does not consult Classifies.
                            orginCate = GetSQLSelectCateInMix(item);
                            cateInfos = SQLDataSelectMoreByCateInMix(item, orginCate);
                            resinfos.AddRange(cateInfos);
                            break;
                    }
                }

                SQLDataClose();
                return resinfos;
            }
            catch (Exception e1)
            {
                Debug.Log(e1.Message);
                SQLDataClose();
            }
            return null;
        }

        public List<ResInfo> GetResinfoInMixByCates(Dictionary<string, List<string>> cates)
        {
            // Needs an open connection. One dictionary spans all entries, so a resource returned
            // for two categories is merged into one ResInfo whose tag list holds the rows of both.
            Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
            foreach (var cateAndTag in cates)
            {
                // The builder returns a query only for a null or empty tag list, which is how
                // GetResInfosByCategorys calls it.
                string sql = GetSQLSelectCateAndTagsInMix(cateAndTag);
                m_Command.CommandText = sql;
                m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    ResInfo info = new ResInfo();
                    GetResInfoForMix(ref info, m_Reader);
                    string data = m_Reader["tag"] as string;
                    info.Tags = new List<string>();
                    info.Tags.Add(data);
                    // Rows arrive one per tag; the first row for a name is stored, and later rows
                    // only append their tag. ResInfo is a value type (it is used as ResInfo?), so
                    // the lookup returns a copy. The copy shares the stored Tags list, so the
                    // append reaches the stored entry. An untagged resource ends with Tags [null],
                    // from its single left-joined row.
                    if (tmpResInfos.ContainsKey(info.ResName))
                    {
                        tmpResInfos[info.ResName].Tags.Add(data);
                    }
                    else
                    {
                        tmpResInfos.Add(info.ResName, info);
                    }
                }
            }

            // The reader is closed once, after the loop.
            m_Reader.Dispose();
            m_Reader.Close();
            return tmpResInfos.Values.ToList();
        }

        public Dictionary<string, List<ResInfo>> GetResInfoesByCatesAndTags(ResourePipline ResType, Dictionary<string, List<string>> catesAndTags, TagsRelationship ship, string style)
        {
            // A null or empty map returns null.
            if (catesAndTags == null || catesAndTags.Count == 0)
                return null;

            Dictionary<string, List<ResInfo>> resInfos = new Dictionary<string, List<ResInfo>>();
            // Every key is seeded with an empty list, so keys whose query fails or yields nothing
            // are still present. After an exception the dictionary is returned with whatever was
            // filled before it.
            foreach (var item in catesAndTags)
            {
                resInfos.Add(item.Key, new List<ResInfo>());
            }

            try
            {
                SQLDataOpenByStyle(style);
                List<string> resGuids = new List<string>();
                switch (ResType)
                {
                    case ResourePipline.Local:
                        switch (ship)
                        {
                            // Local AND: the builder requires every tag, up to four, on the same
                            // local name. The rows carry no Tags, because GetResInfoForLocal does
                            // not set them.
                            case TagsRelationship.TagsAnd:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    string sql = GetSQLSelectCateANdTagsInLocal(cateAndTag, style.ToString());
                                    m_Command.CommandText = sql;
                                    m_Reader = m_Command.ExecuteReader();
                                    List<ResInfo> infos = new List<ResInfo>();
                                    while (m_Reader.Read())
                                    {
                                        ResInfo info = new ResInfo();
                                        GetResInfoForLocal(ref info, m_Reader);
                                        infos.Add(info);
                                    }
                                    m_Reader.Dispose();
                                    m_Reader.Close();
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                            // Local OR reads the category alone from t_ResInfoByLocalGuid, exact
                            // for full paths in Classifies and by prefix otherwise. The tag list
                            // and the style are not part of this query.
                            case TagsRelationship.TagsOr:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    List<ResInfo> infos = new List<ResInfo>();
                                    infos = SQLDataSelectInfoByCateInlocal("t_ResInfoByLocalGuid", cateAndTag.Key);
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                        }
                        break;
                    case ResourePipline.Network:
                        switch (ship)
                        {
                            case TagsRelationship.TagsAnd:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    // Network AND: with no tags this is the category query
                                    // left-joined to net tags. With tags it keeps resources
                                    // carrying all of them and returns every tag row of each; the
                                    // rows are grouped below.
                                    string sql = GetSQLSelectCateAndTagsInNet(cateAndTag);
                                    m_Command.CommandText = sql;
                                    m_Reader = m_Command.ExecuteReader();
                                    Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
                                    while (m_Reader.Read())
                                    {
                                        ResInfo info = new ResInfo();
                                        GetResInfoForNet(ref info, m_Reader);
                                        string data = m_Reader["tag"] as string;
                                        info.Tags = new List<string>();
                                        info.Tags.Add(data);
                                        // Rows are grouped by ResName, which GetResInfoForNet
                                        // reads from the mapping's Lacalguid column.
                                        if (tmpResInfos.ContainsKey(info.ResName))
                                        {
                                            tmpResInfos[info.ResName].Tags.Add(data);
                                        }
                                        else
                                        {
                                            tmpResInfos.Add(info.ResName, info);
                                        }
                                    }
                                    m_Reader.Dispose();
                                    m_Reader.Close();
                                    resInfos[cateAndTag.Key] = tmpResInfos.Values.ToList();
                                }
                                break;
                            case TagsRelationship.TagsOr:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    List<ResInfo> infos = new List<ResInfo>();
                                    // An empty tag list returns every Netguid in the category.
                                    // Otherwise, only the Netguids in the category that match
                                    // any tag are kept.
                                    resGuids = SQLDataSelectResByOr(cateAndTag.Key, cateAndTag.Value);
                                    if (resGuids == null)
                                        return null;
                                    foreach (var guid in resGuids)
                                    {
                                        // Each matching guid is read again with its mapped name
                                        // and full tag list. Guids with no resource row are
                                        // dropped.
                                        ResInfo? info = SQLDataSelectMoreByNetguid(guid);
                                        if (info.HasValue)
                                        {
                                            infos.Add(info.Value);
                                        }
                                    }
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                        }
                        break;
                    case ResourePipline.MixNetAndLocal:
                        foreach (var cateAndTag in catesAndTags)
                        {
                            // The mix builder returns SQL only for a null or empty tag list. Rows
                            // are grouped per name as in GetResinfoInMixByCates, but with a
                            // separate dictionary for each category here.
                            string sql = GetSQLSelectCateAndTagsInMix(cateAndTag);
                            m_Command.CommandText = sql;
                            m_Reader = m_Command.ExecuteReader();
                            Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
                            while (m_Reader.Read())
                            {
                                ResInfo info = new ResInfo();
                                GetResInfoForMix(ref info, m_Reader);
                                string data = m_Reader["tag"] as string;
                                info.Tags = new List<string>();
                                info.Tags.Add(data);
                                if (tmpResInfos.ContainsKey(info.ResName))
                                {
                                    tmpResInfos[info.ResName].Tags.Add(data);
                                }
                                else
                                {
                                    tmpResInfos.Add(info.ResName, info);
                                }
                            }
                            m_Reader.Dispose();
                            m_Reader.Close();
                            resInfos[cateAndTag.Key] = tmpResInfos.Values.ToList();
                        }
                        break;
                }
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
            // Because the keys were seeded, callers get an entry for each input category even
            // after an exception.
            return resInfos;
        }

        public Dictionary<string, List<ResInfo>> GetResInfosByCatesAndStatus(ResourePipline ResType, Dictionary<string, List<string>> catesAndTags, ResStatusMode resStatus, TagsRelationship ship, string style)
        {
            // Same flow as GetResInfoesByCatesAndTags, with a status choice in each branch. A null
            // or empty map returns null, and the seeded empty lists survive an exception.
            if (catesAndTags == null || catesAndTags.Count == 0)
                return null;

            Dictionary<string, List<ResInfo>> resInfos = new Dictionary<string, List<ResInfo>>();
            foreach (var item in catesAndTags)
            {
                resInfos.Add(item.Key, new List<ResInfo>());
            }

            try
            {
                SQLDataOpenByStyle(style);
                List<string> resGuids = new List<string>();
                switch (ResType)
                {
                    case ResourePipline.Local:
                        switch (ship)
                        {
                            case TagsRelationship.TagsAnd:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    string sql = "";
                                    // ONLINE adds resStatus = 'ONLINE' to the local query.
                                    // WAITONLINE calls GetSQLSelectCateANdTagsInLocal, the same
                                    // builder as the status-free query, so no status condition is
                                    // added.
                                    switch (resStatus)
                                    {
                                        case ResStatusMode.ONLINE:
                                            sql = GetSQLSelectCateANDOnlineStatusInLocal(cateAndTag, style.ToString());
                                            break;
                                        case ResStatusMode.WAITONLINE:
                                            sql = GetSQLSelectCateANdTagsInLocal(cateAndTag, style.ToString());
                                            break;
                                    }
                                    m_Command.CommandText = sql;
                                    m_Reader = m_Command.ExecuteReader();
                                    List<ResInfo> infos = new List<ResInfo>();
                                    while (m_Reader.Read())
                                    {
                                        ResInfo info = new ResInfo();
                                        GetResInfoForLocal(ref info, m_Reader);
                                        infos.Add(info);
                                    }
                                    m_Reader.Dispose();
                                    m_Reader.Close();
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                            case TagsRelationship.TagsOr:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    List<ResInfo> infos = new List<ResInfo>();
                                    // ONLINE filters on resStatus = 'ONLINE'. WAITONLINE calls a
                                    // reader whose query has no status condition, so it returns
                                    // the whole category.
                                    switch (resStatus)
                                    {
                                        case ResStatusMode.ONLINE:
                                            infos = SQLDataSelectInfoByCateOnline("t_ResInfoByLocalGuid", cateAndTag.Key, resStatus);
                                            break;
                                        case ResStatusMode.WAITONLINE:
                                            infos = SQLDataSelectInfoByCateWaiOnline("t_ResInfoByLocalGuid", cateAndTag.Key, resStatus);
                                            break;
                                    }
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                        }
                        break;
                    case ResourePipline.Network:
                        switch (ship)
                        {
                            case TagsRelationship.TagsAnd:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    string sql = "";
                                    // Network AND: ONLINE keeps rows whose resStatus is ONLINE.
                                    // WAITONLINE uses != 'ONLINE', which in SQL is not true for
                                    // NULL, so rows with a NULL status are left out while rows
                                    // written with an empty status are kept.
                                    switch (resStatus)
                                    {
                                        case ResStatusMode.ONLINE:
                                            sql = GetSQLSelectCateAndStatusInNet(cateAndTag);
                                            break;
                                        case ResStatusMode.WAITONLINE:
                                            sql = GetSQLSelectCateAndWaitStatusInNet(cateAndTag);
                                            break;
                                    }
                                    m_Command.CommandText = sql;
                                    m_Reader = m_Command.ExecuteReader();
                                    Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
                                    while (m_Reader.Read())
                                    {
                                        ResInfo info = new ResInfo();
                                        GetResInfoForNet(ref info, m_Reader);
                                        string data = m_Reader["tag"] as string;
                                        info.Tags = new List<string>();
                                        info.Tags.Add(data);
                                        if (tmpResInfos.ContainsKey(info.ResName))
                                        {
                                            tmpResInfos[info.ResName].Tags.Add(data);
                                        }
                                        else
                                        {
                                            tmpResInfos.Add(info.ResName, info);
                                        }
                                    }
                                    m_Reader.Dispose();
                                    m_Reader.Close();
                                    resInfos[cateAndTag.Key] = tmpResInfos.Values.ToList();
                                }
                                break;
                            case TagsRelationship.TagsOr:
                                foreach (var cateAndTag in catesAndTags)
                                {
                                    List<ResInfo> infos = new List<ResInfo>();
                                    // Network OR starts from the category's guids, filtered by the
                                    // chosen status, before the tag lookups.
                                    switch (resStatus)
                                    {
                                        case ResStatusMode.ONLINE:
                                            resGuids = SQLDataSelectResByOrOnline(cateAndTag.Key, cateAndTag.Value);
                                            break;
                                        case ResStatusMode.WAITONLINE:
                                            resGuids = SQLDataSelectResByOrWaitOnline(cateAndTag.Key, cateAndTag.Value);
                                            break;
                                    }
                                    if (resGuids == null)
                                        return null;
                                    foreach (var guid in resGuids)
                                    {
                                        ResInfo? info = SQLDataSelectMoreByNetguid(guid);
                                        if (info.HasValue)
                                        {
                                            infos.Add(info.Value);
                                        }
                                    }
                                    resInfos[cateAndTag.Key] = infos;
                                }
                                break;
                        }
                        break;
                    case ResourePipline.MixNetAndLocal:
                        foreach (var cateAndTag in catesAndTags)
                        {
                            string sql = "";
                            // Mix: ONLINE puts resStatus = 'ONLINE' on both halves of the union.
                            // WAITONLINE puts != 'ONLINE' on the network half and resStatus is
                            // null on the local-only half.
                            switch (resStatus)
                            {
                                case ResStatusMode.ONLINE:
                                    sql = GetSQLSelectCateAndTagsInMixOnline(cateAndTag);
                                    break;
                                case ResStatusMode.WAITONLINE:
                                    sql = GetSQLSelectCateAndTagsInMixWaitOnline(cateAndTag);
                                    break;
                            }
                            m_Command.CommandText = sql;
                            m_Reader = m_Command.ExecuteReader();
                            Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
                            while (m_Reader.Read())
                            {
                                ResInfo info = new ResInfo();
                                GetResInfoForMix(ref info, m_Reader);
                                string data = m_Reader["tag"] as string;
                                info.Tags = new List<string>();
                                info.Tags.Add(data);
                                if (tmpResInfos.ContainsKey(info.ResName))
                                {
                                    tmpResInfos[info.ResName].Tags.Add(data);
                                }
                                else
                                {
                                    tmpResInfos.Add(info.ResName, info);
                                }
                            }
                            m_Reader.Dispose();
                            m_Reader.Close();
                            resInfos[cateAndTag.Key] = tmpResInfos.Values.ToList();
                        }
                        break;
                }
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
            return resInfos;
        }

        public List<ResInfo> GetAllResInfoes(string styleName, ResourePipline ResType, string cate)
        {
            List<string> cates = new List<string>();
            List<ResInfo> resInfos = new List<ResInfo>();
            cates.Add(cate);
            // Single-category wrapper: the key is matched as a prefix, or by the mix prefix query.
            // The result is null only when that call fails.
            resInfos = GetAllResInfosByCates(ResType, cates, styleName);
            return resInfos;
        }

        public Dictionary<string, List<ResInfo>> GetResInfoByCateOnLike(string styleName, ResourePipline ResType, string cate, string TitleOrTag, FuzzySearchType type)
        {
            // No query runs. Every call logs a fixed message and returns an empty dictionary.
            Dictionary<string, List<ResInfo>> resInfos = new Dictionary<string, List<ResInfo>>();
            Debug.Log("判定为无用的函数1111111111111111111111111111111111111111111111111111111111");
            return resInfos;
        }

        public void updateTimeToDB(string styleName, List<DTinfo> dtinfolist)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                // Updates dt for each net guid inside one transaction. A guid with no row changes
                // nothing; a null list throws inside the try and is only logged.
                foreach (var item in dtinfolist)
                {
                    // dtTime goes through EscapeSQL, which calls ToString, so the value is stored
                    // as its text.
                    m_Command.CommandText = string.Format(@"update t_ResInfoByNetGuid set dt='{0}' where Netguid='{1}' ", EscapeSQL(item.dtTime), EscapeSQL(item.resguid));
                    m_Command.ExecuteNonQuery();
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        private string GetSQLSelectGuidsInMix(string strGuids)
        {
            string guidSql = "";
            string unionSql = "";
            // Union of two row sets with the same 13 columns. The first is every mapping row
            // joined to its network row, with localg set when a local row of that name exists. The
            // second is every local row that has no mapping row; the is-null test keeps only
            // unmatched rows. A local name thus appears once, either through its mapping or as
            // local-only.
            unionSql = string.Format(@"select Lacalguid as localInNetg, Netguid, localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus 
                                              from t_GuidsByLocalOrNet 
                                              left join (select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              union all
                                              select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              where t2.localInNetg is null");

            // strGuids is inserted as raw SQL, so the caller must pass a quoted, comma-separated
            // list such as 'a','b'. The same list is tested against the mapped local name, the
            // local-only name and the net guid.
            guidSql = string.Format(@"select* from({0}) where localInNetg in ({1}) or localg in ({2}) or Netguid in ({3})",unionSql,strGuids,strGuids,strGuids);
            return guidSql;
        }


        private string GetSQLSelectCateAndTagsInMix(KeyValuePair<string, List<string>> cateAndTag)
        {
            string sqlCateAndTag = "";
            string unionNetSqlAll = "";
            string unionLocalSqlAll = "";
            // SQL is built only for a null or empty tag list; with tags the method returns an
            // empty string.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                // A key listed in Classifies, a full path read from t_CateTreeNode, is matched
                // exactly; any other key is matched as a prefix. Example: with R/Hair/Short
                // stored, the key R/Hair/Short selects that category alone, while R/Hair matches
                // everything beginning with R/Hair.
                if (Classifies.Contains(cateAndTag.Key))
                {
                // Network half: every mapping row with its network row in the category,
                // left-joined to net tags so each tag adds a row. localInNetg is the mapped local
                // name; localg is set when that name also has a local row.
                unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate = '{0}' ",
                                                    EscapeSQL(cateAndTag.Key));
                // Local half: local rows in the category that have no mapping row, left-joined to
                // local tags. localInNetg and Netguid come back NULL, which GetResInfoForMix uses
                // to mark the row as local.
                unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate = '{0}' ",
                                                   EscapeSQL(cateAndTag.Key));
                // union all keeps duplicate rows. Both halves list the same 14 columns in the same
                // order, as a union requires.
                sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
                else
                {
                    // The same two halves, using LIKE 'key%' for keys that are not full paths.
                    unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate like '{0}%' ",
                                                    EscapeSQL(cateAndTag.Key));
                    unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate like '{0}%' ",
                                                   EscapeSQL(cateAndTag.Key));
                    sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
            }
            return sqlCateAndTag;
        }

        private string GetSQLSelectCateAndTagsInMixOnline(KeyValuePair<string, List<string>> cateAndTag)
        {
            string sqlCateAndTag = "";
            string unionNetSqlAll = "";
            string unionLocalSqlAll = "";
            // Same shapes as GetSQLSelectCateAndTagsInMix, with resStatus = 'ONLINE' added to both
            // halves; again built only for a null or empty tag list.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                {
                    unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate = '{0}' and t1.resStatus = '{1}'",
                                                         EscapeSQL(cateAndTag.Key),
                                                         ResStatusMode.ONLINE.ToString());
                    unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate = '{0}' and t_ResInfoByLocalGuid.resStatus = '{1}'",
                                                         EscapeSQL(cateAndTag.Key),
                                                         ResStatusMode.ONLINE.ToString());
                    sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
                else
                {
                    unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate like '{0}%' and t1.resStatus = '{1}'",
                                                      EscapeSQL(cateAndTag.Key),
                                                      ResStatusMode.ONLINE.ToString());
                    unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate like '{0}%' and t_ResInfoByLocalGuid.resStatus = '{1}'",
                                                    EscapeSQL(cateAndTag.Key),
                                                    ResStatusMode.ONLINE.ToString());
                    sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
            }
            return sqlCateAndTag;
        }

        private string GetSQLSelectCateAndTagsInMixWaitOnline(KeyValuePair<string, List<string>> cateAndTag)
        {
            string sqlCateAndTag = "";
            string unionNetSqlAll = "";
            string unionLocalSqlAll = "";
            // Wait-online variant. The network half uses resStatus != 'ONLINE', which drops NULL
            // statuses but keeps empty ones. The local half takes only rows whose resStatus is
            // NULL.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                {
                    unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate = '{0}' and t1.resStatus != '{1}'",
                                                     EscapeSQL(cateAndTag.Key),
                                                     ResStatusMode.ONLINE.ToString());
                    unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate = '{0}' and t_ResInfoByLocalGuid.resStatus is null",
                                                     EscapeSQL(cateAndTag.Key),
                                                     ResStatusMode.ONLINE.ToString());
                    sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
                else
                {
                    unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate like '{0}%' and t1.resStatus != '{1}'",
                                                     EscapeSQL(cateAndTag.Key),
                                                     ResStatusMode.ONLINE.ToString());
                    unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate like '{0}%' and t_ResInfoByLocalGuid.resStatus is null",
                                                      EscapeSQL(cateAndTag.Key),
                                                      ResStatusMode.ONLINE.ToString());
                    sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);
                }
            }
            return sqlCateAndTag;

        }

        private string GetSQLSelectCateInMix(string cate)
        {
            string sqlCateAndTag = "";
            string unionNetSqlAll = "";
            string unionLocalSqlAll = "";

                // Category-only mix query with LIKE 'cate%' on both halves and no status or tag
                // condition. Unlike the other mix builders it does not consult Classifies.
                unionNetSqlAll = string.Format(@"select Lacalguid as localInNetg,Netguid,localg,cate,dt,ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag 
                                              from t_GuidsByLocalOrNet 
                                              left join(select Lacalguid as localg from t_ResInfoByLocalGuid) as tt on t_GuidsByLocalOrNet.Lacalguid = tt.localg 
                                              inner join (select Netguid as guid, cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus from t_ResInfoByNetGuid) as t1 
                                                    on t_GuidsByLocalOrNet.Netguid = t1.guid
                                              left join t_TagsByNetguid
                                              on Netguid = t_TagsByNetguid.guid
                                                    where t1.cate like '{0}%' ",
                                                EscapeSQL(cate));
                unionLocalSqlAll = string.Format(@"select localInNetg, Netguid, Lacalguid as localg, cate, dt, ResType, ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,tag from t_ResInfoByLocalGuid 
                                              left join 
                                              (select Lacalguid as localInNetg, Netguid  from t_GuidsByLocalOrNet) as t2 
                                              on t_ResInfoByLocalGuid.Lacalguid = t2.localInNetg
                                              left join t_TagsByLocalguid
                                              on Lacalguid = t_TagsByLocalguid.guid
                                              where t2.localInNetg is null and t_ResInfoByLocalGuid.cate like '{0}%' ",
                                               EscapeSQL(cate));
                // Both halves yield the same 14 columns, so GetResInfoForMix reads them by name
                // the same way.
                sqlCateAndTag = string.Format(@"{0} union all {1}", unionNetSqlAll, unionLocalSqlAll);

            return sqlCateAndTag;
        }
        /// <summary>
        /// 检索tags，查处字符串
        /// </summary>
        /// <param name="tags"></param>
        /// <param name="TagTableName"></param>
        /// <returns></returns>
        private string GetSQLFromTags(string tags, string TagTableName)
        {
            string sqlTags = "";
            string sqlTemp2 = "";

            // Tags arrive as one string separated by '/'. Example 'a/b': for i = 2 the loop adds a
            // join of temp2 on tag 'b' with temp1.guid = temp2.guid and temp1.tag = 'a', which
            // yields the guids carrying both tags.
            string[] tagList = tags.Split('/');

            // Only a one-tag list gets this where clause. Longer lists repeat the first tag in
            // every join's condition instead.
            if (tagList.Count() == 1) sqlTemp2 = string.Format("where temp1.tag='{0}' ", EscapeSQL(tagList[0]));
            for (int i = 1; i <= tagList.Count(); i++)
            {

                if (i > 1)
                {
                    // Each join links temp{i} to temp{i-1}, so three tags chain temp1, temp2 and
                    // temp3 on the same guid.
                    sqlTemp2 += string.Format("inner join {0} as temp{1} on temp{2}.tag='{3}' and temp{4}.guid = temp{5}.guid and temp1.tag='{6}' ", TagTableName, i, i, EscapeSQL(tagList[i - 1]), i - 1, i, EscapeSQL(tagList[0]));
                }
            }

            // The returned text ends right after the closing parenthesis, with no alias or ON
            // clause, so the caller must supply both. TagTableName is inserted unescaped.
            sqlTags = string.Format("inner join(select temp1.guid from {0} as temp1 {1})", TagTableName, sqlTemp2);
            return sqlTags;
        }
        /// <summary>
        /// 本地资源获取
        /// </summary>
        /// <param name="cateAndTag"></param>
        /// <returns></returns>
        private string GetSQLSelectCateANdTagsInLocal(KeyValuePair<string, List<string>> cateAndTag,string style)
        {
            string sqlCateAndTag = "";

            // SQL is built for zero to four tags; five or more return an empty string.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                // With no tags: an exact or prefix category match, then an inner join with
                // t_StylesByLocalguid that keeps only names listed for this style.
                if (Classifies.Contains(cateAndTag.Key))

                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate = '{0}') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)", EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                else
                {
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)", EscapeSQL(cateAndTag.Key),  EscapeSQL(style));
                }

                return sqlCateAndTag;
            }
            switch (cateAndTag.Value.Count)
            {
                case 0:
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)", EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                    break;
                // With tags the category is a prefix match and no style join is made. Each case
                // joins one t_TagsByLocalguid subquery per tag on guid, so a resource must carry
                // every tag. Example: key Lib/Hair with the single tag long returns local rows
                // under Lib/Hair that have a long tag row.
                case 1:
                    sqlCateAndTag = string.Format
                       (@" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%') as cate 
                                        inner join    
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}') as tag 
                            on cate.Lacalguid=tag.guid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]));

                    break;
                case 2:
                    // The 2-tag subquery is joined to the cate rows on guid, and its
                    // parentheses differ from the 1-tag form. The SQL text itself is the only
                    // record of what this branch runs.
                    sqlCateAndTag = string.Format(
            @"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%') as cate 
                                        inner join    
                       (select * from( 
                         (( 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                        inner join 
                            (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b 
                                        on a.guid=b.guid  
                         )))) as t on cate.Lacalguid=t.guid)",
            EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                    break;
                case 3:
                    // All tags are read from t_TagsByLocalguid. The 4-tag case follows the
                    // same form.
                    sqlCateAndTag = string.Format(
                        @" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%') as cate 
                                        inner join    
                        ( select * from( 
                           (( 
                              (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a
                                        inner join 
                              (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b
                                         on a.guid=b.guid  
                            ) as c)
                                         inner join 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                         on c.guid=d.guid)  
                          ) as t on cate.Lacalguid=t.guid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                    break;
                // Four tags: the first pair is joined, then d and f are joined on guid in turn.
                case 4:
                    sqlCateAndTag = string.Format(@"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%') as cate 
                                        inner join    
                        (select * from( 
                          (( 
                             (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                         inner join 
                             (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b 
                                         on a.guid=b.guid  
                          ) as c) 
                                        inner join  
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                        on c.guid=d.guid) 
                       as e inner join (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{4}') as f on e.guid=f.guid) 
                                           as t on cate.Lacalguid=t.guid)", EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]));
                    break;
            }

            return sqlCateAndTag;
        }


        private string GetSQLSelectCateANDOnlineStatusInLocal(KeyValuePair<string, List<string>> cateAndTag,string style)
        {
            string sqlCateAndTag = "";
            // Same shapes as GetSQLSelectCateANdTagsInLocal with resStatus = 'ONLINE' on the
            // resource subquery. The style join again appears only in the no-tag form.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate = '{0}'and resStatus = 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                else
                {
                    sqlCateAndTag =
                         string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%' and resStatus = 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)",
                         EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                }
                return sqlCateAndTag;
            }
            switch (cateAndTag.Value.Count)
            {
                case 0:
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%' and resStatus = 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)", EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                    break;
                case 1:
                    // ResStatusMode.ONLINE.ToString() yields the member name ONLINE, so this case
                    // produces the same text as the literal 'ONLINE' used in the other cases.
                    sqlCateAndTag = string.Format
                       (@" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus = '{2}') as cate 
                                        inner join    
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}') as tag 
                            on cate.Lacalguid=tag.guid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]),ResStatusMode.ONLINE.ToString());

                    break;
                case 2:
                    sqlCateAndTag = string.Format(
            @"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus = 'ONLINE') as cate 
                                        inner join    
                       (select * from( 
                         (( 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                        inner join 
                            (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b 
                                        on a.guid=b.guid  
                         )))) as t on cate.Lacalguid=t.guid)",
            EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                    break;
                case 3:
                    sqlCateAndTag = string.Format(
                        @" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus = 'ONLINE') as cate 
                                        inner join    
                        ( select * from( 
                           (( 
                              (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a
                                        inner join 
                              (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b
                                         on a.guid=b.guid  
                            ) as c)
                                         inner join 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                         on c.guid=d.guid)  
                          ) as t on cate.Lacalguid=t.guid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                    break;
                case 4:
                    sqlCateAndTag = string.Format(@"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus = 'ONLINE') as cate 
                                        inner join    
                        (select * from( 
                          (( 
                             (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                         inner join 
                             (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b 
                                         on a.guid=b.guid  
                          ) as c) 
                                        inner join  
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                        on c.guid=d.guid) 
                       as e inner join (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{4}') as f on e.guid=f.guid) 
                                           as t on cate.Lacalguid=t.guid)", EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]));
                    break;
            }

            return sqlCateAndTag;
        }
        private string GetSQLSelectCateANDWaitOnlineStatusInLocal(KeyValuePair<string, List<string>> cateAndTag, string style)
        {
            string sqlCateAndTag = "";
            // Wait-online counterpart using resStatus != 'ONLINE'. In SQL that test is not true
            // for NULL, so rows with no status are excluded while rows with an empty status are
            // kept.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate = '{0}'and resStatus != 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                else
                {
                    sqlCateAndTag =
                         string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%' and resStatus != 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)",
                         EscapeSQL(cateAndTag.Key) , EscapeSQL(style));
                }
                return sqlCateAndTag;
            }
            switch (cateAndTag.Value.Count)
            {
                case 0:
                    sqlCateAndTag = string.Format(@"select * from ((select * from t_ResInfoByLocalGuid  where cate like '{0}%' and resStatus != 'ONLINE') as b inner join ( select guid from t_StylesByLocalguid where t_StylesByLocalguid.style = '{1}') as a on a.guid = b.Lacalguid)", EscapeSQL(cateAndTag.Key), EscapeSQL(style));
                    break;
                case 1:
                    sqlCateAndTag = string.Format
                       (@" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus != 'ONLINE') as cate 
                                        inner join    
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}') as tag 
                            on cate.Lacalguid=tag.guid)",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]));

                    break;
                case 2:
                    sqlCateAndTag = string.Format(
            @"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus != 'ONLINE') as cate 
                                        inner join    
                       (select * from( 
                         (( 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                        inner join 
                            (select * from  t_TagsByLocalguid where t_TagsByLocalguid.tag='{2}') as b 
                                        on a.guid=b.guid  
                         )))))",
            EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                    break;
                case 3:
                    sqlCateAndTag = string.Format(
                        @" select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus != 'ONLINE') as cate 
                                        inner join    
                        ( select * from( 
                           (( 
                              (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a
                                        inner join 
                              (select * from  t_TagsByNetguid where t_TagsByNetguid.tag='{2}') as b
                                         on a.guid=b.guid  
                            ) as c)
                                         inner join 
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                         on c.guid=d.guid)  
                          ))",
                        EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                    break;
                case 4:
                    sqlCateAndTag = string.Format(@"select * from(  
                            (select * from t_ResInfoByLocalGuid  where t_ResInfoByLocalGuid.cate like '{0}%' and resStatus != 'ONLINE') as cate 
                                        inner join    
                        (select * from( 
                          (( 
                             (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{1}' ) as a 
                                         inner join 
                             (select * from  t_TagsByNetguid where t_TagsByNetguid.tag='{2}') as b 
                                         on a.guid=b.guid  
                          ) as c) 
                                        inner join  
                            (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{3}') as d 
                                        on c.guid=d.guid) 
                       as e inner join (select * from t_TagsByLocalguid where t_TagsByLocalguid.tag='{4}') as f on e.guid=f.guid) 
                                           )", EscapeSQL(cateAndTag.Key), EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]));
                    break;
            }

            return sqlCateAndTag;
        }
        /// <summary>
        /// 网络资源获取
        /// </summary>
        /// <param name="cateAndTag"></param>
        /// <returns></returns>
        private string GetSQLSelectCateAndStatusInNet(KeyValuePair<string, List<string>> cateAndTag)
        {
            string sqlCateAndStatus = "";
            // No tags: network rows in the category with status ONLINE that have a mapping row,
            // left-joined to net tags, one row per tag.
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                    sqlCateAndStatus = string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate='{0}'and resStatus = 'ONLINE' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                        EscapeSQL(cateAndTag.Key));
                else
                {
                    sqlCateAndStatus =
                         string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate like '{0}%' and resStatus = 'ONLINE' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                         EscapeSQL(cateAndTag.Key));
                }
                return sqlCateAndStatus;
            }
            else
            {
                // With tags the SQL is built from three parts. t1 is a subquery of the category's
                // ONLINE network rows with their mapping. The C# variable t_result holds the
                // self-joins of t_TagsByNetguid as temp1, temp2 and so on. The outer query selects
                // every tag row of each guid found. Inside the SQL, the alias t_result names the
                // t1 subquery, not the variable's text.
                string t1 = "";
                string t_result = "";
                if (Classifies.Contains(cateAndTag.Key))
                {
                    t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate = '{0}' and resStatus = 'ONLINE')",
        EscapeSQL(cateAndTag.Key));
                }
                else
                {
                    t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate like '{0}%' and resStatus = 'ONLINE')",
    EscapeSQL(cateAndTag.Key));
                }
                // One to four tags are handled. temp1 gets the first tag through the final ON
                // clause, and each further temp requires the next tag on the same guid.
                switch (cateAndTag.Value.Count)
                {
                    case 1:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 ", EscapeSQL(cateAndTag.Value[0]));
                        break;
                    case 2:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid",
                            EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                        break;
                    case 3:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid",
                            EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                        break;
                    case 4:
                        t_result = string.Format(@" SELECT * FROM t_TagsByNetguid AS temp1 INNER JOIN t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid INNER JOIN t_TagsByNetguid AS temp4 ON temp4.tag = '{3}' AND temp3.guid = temp4.guid ",
                            EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]), EscapeSQL(cateAndTag.Key));
                        break;
                }

                // The outer query returns all tag rows of each matching resource, not just the
                // requested ones; callers group them into one ResInfo per name. Example with the
                // single tag long: the inner select keeps Netguids in the category whose temp1 row
                // has tag long.
                string sqlCateAndTag = string.Format(@"SELECT * FROM t_TagsByNetguid INNER JOIN t_ResInfoByNetGuid ON t_TagsByNetguid.guid = t_ResInfoByNetGuid.Netguid AND resStatus = 'ONLINE' INNER JOIN t_GuidsByLocalOrNet ON t_GuidsByLocalOrNet.Netguid = t_TagsByNetguid.guid WHERE guid IN(SELECT Netguid FROM ({0} {1} AS t_result ON t_result.Netguid = temp1.guid and  temp1.tag = '{2}' ))", t_result, t1, EscapeSQL(cateAndTag.Value[0]));

                return sqlCateAndTag;
            }
        }

        private string GetSQLSelectCateAndWaitStatusInNet(KeyValuePair<string, List<string>> cateAndTag)
        {
            // Same assembly as GetSQLSelectCateAndStatusInNet but with resStatus != 'ONLINE',
            // which skips NULL statuses and keeps empty ones.
            string sqlCateAndStatus = "";
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                    sqlCateAndStatus = string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate='{0}'and resStatus != 'ONLINE' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                        EscapeSQL(cateAndTag.Key));
                else
                {
                    sqlCateAndStatus =
                         string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate like '{0}%' and resStatus != 'ONLINE' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                         EscapeSQL(cateAndTag.Key));
                }
                return sqlCateAndStatus;
            }
            else
            {
                string t1 = "";
                string t_result = "";
                if (Classifies.Contains(cateAndTag.Key))
                {
                    t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate = '{0}' and resStatus != 'ONLINE')",
        EscapeSQL(cateAndTag.Key));
                }
                else
                {
                    t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate like '{0}%' and resStatus != 'ONLINE')",
    EscapeSQL(cateAndTag.Key));
                }
                switch (cateAndTag.Value.Count)
                {
                    case 1:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 ", EscapeSQL(cateAndTag.Value[0]));
                        break;
                    case 2:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                        break;
                    case 3:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                        break;
                    case 4:
                        t_result = string.Format(@" SELECT * FROM t_TagsByNetguid AS temp1 INNER JOIN t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid INNER JOIN t_TagsByNetguid AS temp4 ON temp4.tag = '{3}' AND temp3.guid = temp4.guid ",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]), EscapeSQL(cateAndTag.Key));
                        break;
                }

                string sqlCateAndTag = string.Format(@"SELECT * FROM t_TagsByNetguid INNER JOIN t_ResInfoByNetGuid ON t_TagsByNetguid.guid = t_ResInfoByNetGuid.Netguid AND resStatus != 'ONLINE' INNER JOIN t_GuidsByLocalOrNet ON t_GuidsByLocalOrNet.Netguid = t_TagsByNetguid.guid WHERE guid IN(SELECT Netguid FROM ({0} {1} AS t_result ON t_result.Netguid = temp1.guid and  temp1.tag = '{2}' ))", t_result, t1, EscapeSQL(cateAndTag.Value[0]));

                return sqlCateAndTag;
            }
        }

        private string GetSQLSelectCateAndTagsInNet(KeyValuePair<string, List<string>> cateAndTag)
        {
            // Status-free form of the two builders above. With no tags it is the category query
            // left-joined to net tags.
            string sqlCateAndTag = "";
            if ((cateAndTag.Value == null || cateAndTag.Value.Count == 0))
            {
                if (Classifies.Contains(cateAndTag.Key))
                    sqlCateAndTag = string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate='{0}' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                        EscapeSQL(cateAndTag.Key));
                else
                {
                    sqlCateAndTag =
                         string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate like '{0}%' left join t_TagsByNetguid on t_TagsByNetguid.guid=t_ResInfoByNetGuid.Netguid",
                         EscapeSQL(cateAndTag.Key));
                }
                return sqlCateAndTag;
            }
            else
            {
                string t1 = "";
                string t_result = "";
                if (Classifies.Contains(cateAndTag.Key))
                {
                // Full paths in Classifies get an exact cate match; other keys a prefix match.
                t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate = '{0}')",
                        EscapeSQL(cateAndTag.Key));
                }
                else
                {
                      t1 = string.Format("inner join(select * from t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate like '{0}%')",
    EscapeSQL(cateAndTag.Key));
                }
                switch (cateAndTag.Value.Count)
                {
                    case 1:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 ", EscapeSQL(cateAndTag.Value[0]));
                        break;
                    case 2:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]));
                        break;
                    case 3:
                        t_result = string.Format(@" SELECT *FROM t_TagsByNetguid AS temp1 INNER JOIN  t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]));
                        break;
                    case 4:
                        t_result = string.Format(@" SELECT * FROM t_TagsByNetguid AS temp1 INNER JOIN t_TagsByNetguid AS temp2 ON temp1.tag = '{0}' AND temp2.tag = '{1}' AND temp1.guid = temp2.guid AND t_result.Netguid = temp2.guid INNER JOIN t_TagsByNetguid AS temp3 ON temp3.tag = '{2}' AND temp2.guid = temp3.guid INNER JOIN t_TagsByNetguid AS temp4 ON temp4.tag = '{3}' AND temp3.guid = temp4.guid ",
    EscapeSQL(cateAndTag.Value[0]), EscapeSQL(cateAndTag.Value[1]), EscapeSQL(cateAndTag.Value[2]), EscapeSQL(cateAndTag.Value[3]), EscapeSQL(cateAndTag.Key));
                        break;
                }

                // Unlike the status builders, the outer query has no status condition.
                sqlCateAndTag = string.Format(@"SELECT * FROM t_TagsByNetguid INNER JOIN t_ResInfoByNetGuid ON t_TagsByNetguid.guid = t_ResInfoByNetGuid.Netguid INNER JOIN t_GuidsByLocalOrNet ON t_GuidsByLocalOrNet.Netguid = t_TagsByNetguid.guid WHERE guid IN(SELECT Netguid FROM ({0} {1} AS t_result ON t_result.Netguid = temp1.guid and  temp1.tag = '{2}' ))", t_result, t1, EscapeSQL(cateAndTag.Value[0]));

                return sqlCateAndTag;
            }
        }
        #endregion

        #region 更新树节点

        public void UpdateCategory(string styleName, UpdateDBMode mode, Node CateTreeNode)
        {
            // Replaces the stored tree. The delete commits on its own before the new rows are
            // written, so if the insert batch fails the table stays empty.
            SQLData_DeleteTable(styleName, "t_CateTreeNode");

            List<CatePathData> path = new List<CatePathData>();

            // fullPathList is a shared public field, cleared so that paths from earlier calls are
            // not written again. CateTreeNode must be non-null, because its NodeName is read for
            // the root row.
            fullPathList.Clear();
            preOrder(CateTreeNode, "");
            foreach (var item in fullPathList)
            {
                // Each entry ends with '/', so splitting leaves an empty last element, and Length
                // - 1 is the number of levels. Example: R/Hair/Short/ splits into R, Hair, Short
                // and an empty string. That gives three levels, with LibraryName R, ResourceType
                // Hair, TypeAttribute Short and CatePath R/Hair/Short.
                string[] pathInfo = item.Split('/');
                CatePathData pathInfodata = new CatePathData();
                //将字符串去掉最后一位
                string fullpath = item.Remove(item.LastIndexOf('/'));
                pathInfodata.CatePath = fullpath;
                // Every entry from preOrder has at least one level. Levels beyond six keep only
                // CatePath.
                switch (pathInfo.Length - 1)
                {
                    case 0:
                        Debug.Log("path is error!!!");
                        break;
                    case 1:
                        pathInfodata.LibraryName = pathInfo[0];
                        break;
                    case 2:
                        pathInfodata.LibraryName = pathInfo[0];
                        pathInfodata.ResourceType = pathInfo[1];
                        break;
                    case 3:
                        pathInfodata.LibraryName = pathInfo[0];
                        pathInfodata.ResourceType = pathInfo[1];
                        pathInfodata.TypeAttribute = pathInfo[2];
                        break;
                    case 4:
                        pathInfodata.LibraryName = pathInfo[0];
                        pathInfodata.ResourceType = pathInfo[1];
                        pathInfodata.TypeAttribute = pathInfo[2];
                        pathInfodata.PartType = pathInfo[3];
                        break;
                    case 5:
                        pathInfodata.LibraryName = pathInfo[0];
                        pathInfodata.ResourceType = pathInfo[1];
                        pathInfodata.TypeAttribute = pathInfo[2];
                        pathInfodata.PartType = pathInfo[3];
                        pathInfodata.DefiniteType = pathInfo[4];
                        break;
                    case 6:
                        pathInfodata.LibraryName = pathInfo[0];
                        pathInfodata.ResourceType = pathInfo[1];
                        pathInfodata.TypeAttribute = pathInfo[2];
                        pathInfodata.PartType = pathInfo[3];
                        pathInfodata.DefiniteType = pathInfo[4];
                        pathInfodata.WrinkleType = pathInfo[5];
                        break;
                }
                // One row per leaf path; intermediate nodes get no row of their own.
                path.Add(pathInfodata);
            }

            // The root gets its own row, with only LibraryName set. These full paths later fill
            // Classifies through GetAllClassify.
            CatePathData rootData = new CatePathData();
            rootData.CatePath = CateTreeNode.NodeName;
            rootData.LibraryName = CateTreeNode.NodeName;
            path.Add(rootData);

            // Fields left null are written as empty text by the insert, so unused levels hold an
            // empty string rather than NULL.
            SQLData_UpdateCateTree(styleName, path);
        }

        public void preOrder(Node root, string path)
        {
            if (root != null)
            {
                // Depth-first walk that records one path per leaf, each name followed by '/'.
                // Example: root R with a leaf child A, and a child B holding leaf C, gives R/A/
                // and R/B/C/. A node with no children counts as a leaf, including the root.
                path = path + root.NodeName + "/";
                if (root.ChildNode != null && root.ChildNode.Count > 0)
                {
                    for (int i = 0; i < root.ChildNode.Count; i++)
                        preOrder(root.ChildNode[i], path);
                }
                else
                {
                    fullPathList.Add(path);
                    // Strings are passed by value, so clearing path affects only this call; each
                    // sibling starts from its parent's prefix.
                    path = "";
                }

            }
        }
        #endregion

        #region 获取目录信息
        public List<string> GetChildCategory(string styleName, string cate)
        {
            // Splits a category path into up to six levels and selects the FullPath of every tree
            // row whose leading level columns equal them, so R/Hair lists the stored leaf paths
            // under R/Hair. cate must be non-null.
            string[] cates = cate.Split('/');
            int catesCount = cates.Length;
            string condition = null;
            switch (catesCount)
            {
                case 1:
                    // A one-level path also matches the root row, so the result includes the
                    // root's own path. For deeper paths the root's empty ResourceType never equals
                    // a real name.
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "'";
                    break;
                case 2:
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "' And ResourceType = '" + EscapeSQL(cates[1]) + "'";
                    break;
                case 3:
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "' And ResourceType = '" + EscapeSQL(cates[1]) + "' And TypeAttribute = '" + EscapeSQL(cates[2]) + "'";
                    break;
                case 4:
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "' And ResourceType = '" + EscapeSQL(cates[1]) + "' And TypeAttribute = '" + EscapeSQL(cates[2]) + "' And PartType = '" + EscapeSQL(cates[3]) + "'";
                    break;
                case 5:
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "' And ResourceType = '" + EscapeSQL(cates[1]) + "' And TypeAttribute = '" + EscapeSQL(cates[2]) + "' And PartType = '" + EscapeSQL(cates[3]) + "' And DefiniteType = '" + EscapeSQL(cates[4]) + "'";
                    break;
                case 6:
                    condition = "LibraryName = '" + EscapeSQL(cates[0]) + "' And ResourceType = '" + EscapeSQL(cates[1]) + "' And TypeAttribute = '" + EscapeSQL(cates[2]) + "' And PartType = '" + EscapeSQL(cates[3]) + "' And DefiniteType = '" + EscapeSQL(cates[4]) + "' And WrinkleType = '" + EscapeSQL(cates[5]) + "'";
                    break;
                // Seven or more levels leave condition null. The query then ends in an empty WHERE
                // clause and fails, and SQLDataSelectCatePath logs the error and returns null.
                default:
                    Debug.Log("path is error!!!");
                    break;
            }

            return SQLDataSelectCatePath(styleName, condition);

        }
        #endregion

        #region 本地数据库节点的更新
        /// <summary>
        /// 写入数据库节点 ，每次都清空 重新写入
        /// </summary>
        /// <param name="catePathData"></param>

        private void SQLData_UpdateCateTree(string styleName, List<CatePathData> catePathData)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                // All rows go into one transaction. A failing insert leaves the cleared table
                // empty, because the commit is not reached.
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                foreach (var item in catePathData)
                {
                    // EscapeSQL(null) passes null to string.Format, which writes nothing, so unset
                    // levels are stored as an empty string.
                    m_Command.CommandText = string.Format(@"insert into t_CateTreeNode(FullPath,LibraryName,ResourceType,TypeAttribute,PartType,DefiniteType,WrinkleType) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}')",
                    EscapeSQL(item.CatePath), EscapeSQL(item.LibraryName), EscapeSQL(item.ResourceType), EscapeSQL(item.TypeAttribute), EscapeSQL(item.PartType), EscapeSQL(item.DefiniteType), EscapeSQL(item.WrinkleType));
                    m_Command.ExecuteNonQuery();
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        #endregion

        #region 更新本地数据库信息
        //---------------------------------------------风格部分
        private void SQLData_UpdateNet(string styleName, List<ResInfo> resInfos)

        {
            try
            {
                // Inserts the network resource rows in one transaction; UpdateDataBase clears the
                // table first. One failing insert loses the whole batch.
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();

                //----
                foreach (var item in resInfos)
                {
                    m_Command.CommandText = string.Format(@"insert into t_ResInfoByNetGuid(Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}')",EscapeSQL(item.Resguid),EscapeSQL(item.Category),item.CreateTime,EscapeSQL(item.ResType),EscapeSQL(item.resTitle),EscapeSQL(item.isSolid),EscapeSQL(item.resStyle),EscapeSQL(item.resSubject),EscapeSQL(item.resQuality),EscapeSQL(item.resAuthor),EscapeSQL(item.resStatus));
                    m_Command.ExecuteNonQuery();

                }
                //------
                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        private void SQLData_UpdateLocal(string styleName, List<ResInfo> resInfos)

        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();

                foreach (var item in resInfos)
                {
                    // Writes only name, category, time, type and title. The local table's other
                    // columns, such as resStatus, are not set by this insert.
                    m_Command.CommandText = string.Format(@"insert into t_ResInfoByLocalGuid(Lacalguid,cate,dt,ResType,ResTitle) values('{0}','{1}','{2}','{3}','{4}')", EscapeSQL(item.ResName), EscapeSQL(item.Category), item.CreateTime, EscapeSQL(item.ResType),EscapeSQL(item.resTitle));
                    m_Command.ExecuteNonQuery();

                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        private void SQLData_UpdateStyle(string styleName, List<ResInfo> resInfos)

        {
            try
            {
                // id counts from 0 on every call. UpdateDataBase clears the table first, so the
                // ids run from 0 to n - 1. Each entry needs a non-null resStyle, since ToString on
                // null throws and the batch is then not committed.
                int i = 0;
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();

                foreach (var item in resInfos)
                {
                    m_Command.CommandText = string.Format(@"insert into t_StylesByLocalguid(id,guid,style) values('{0}','{1}','{2}')", i++, EscapeSQL(item.ResName), EscapeSQL(item.resStyle.ToString()));
                    m_Command.ExecuteNonQuery();

                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        private void SQLData_UpdateGuid(string styleName, List<ResInfo> resInfos)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();

                foreach (var item in resInfos)
                {
                    // Only entries with a non-empty local name get a mapping row. Unlike
                    // SQLData_UpdateNetRes, nameless entries are skipped.
                    if (item.ResName != null && item.ResName != "")
                    {
                            m_Command.CommandText = string.Format(@"insert into t_GuidsByLocalOrNet(Lacalguid,Netguid) values('{0}','{1}')", EscapeSQL(item.ResName), EscapeSQL(item.Resguid));
                            m_Command.ExecuteNonQuery();
                    }
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        private void SQLData_UpdateTag(string styleName, List<ResInfo> resInfos)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                foreach (var item in resInfos)
                {
                    // Entries with null Tags are skipped. Each tag becomes one row keyed by the
                    // net guid, and repeated tags give repeated rows.
                    if (item.Tags == null) continue;
                    foreach (var tag in item.Tags)
                    {
                        m_Command.CommandText = string.Format(@"insert into t_TagsByNetguid(guid,tag) values('{0}','{1}')", EscapeSQL(item.Resguid), EscapeSQL(tag));
                        m_Command.ExecuteNonQuery();
                    }
                }
   
                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        public void SQLData_UpdateTag(string styleName, Dictionary<string, List<string>> GuidAndTags)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                // Appends tag rows for each guid without removing existing ones. A null tag list
                // for any guid throws, and the batch is not committed.
                foreach (var item in GuidAndTags)
                {
                    foreach (var tag in item.Value)
                    {
                        m_Command.CommandText = string.Format(@"insert into t_TagsByNetguid(guid,tag) values('{0}','{1}')", EscapeSQL(item.Key), EscapeSQL(tag));
                        m_Command.ExecuteNonQuery();
                    }
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        public void SQLData_DeleteTag(string styleName, List<string> tags)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                
                // Removes the tag from every resource in the network tag table, one statement per
                // tag, all in one transaction. Local tag rows are untouched.
                foreach (var tag in tags)
                {
                    m_Command.CommandText = string.Format(@"delete from t_TagsByNetguid where tag = '{0}'", EscapeSQL(tag));
                    m_Command.ExecuteNonQuery();
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }

        private void SQLData_UpdateTagLocal(string styleName, List<ResInfo> resInfos)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
                foreach (var item in resInfos)
                {
                    // Local tags are keyed by Resguid, the same value GetResInfoForLocal sets from
                    // the local name.
                    if (item.Tags == null || item.Tags.Count == 0) continue;
                    foreach (var tag in item.Tags)
                    {
                        m_Command.CommandText = string.Format(@"insert into t_TagsByLocalguid(guid,tag) values('{0}','{1}')", EscapeSQL(item.Resguid), EscapeSQL(tag));
                        m_Command.ExecuteNonQuery();
                    }
                }

                sqlTsn.Commit();
                sqlTsn.Dispose();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        #endregion

        #region 查询 一条数据 并且获取到本地目录

        /// <summary>
        /// 查询catePath，根据条件返回fullPath
        /// </summary>
        /// <param name="condition"></param>
        /// <returns>List string</returns>
        private List<string> SQLDataSelectCatePath(string styleName,string condition)
        {
            try
            {
                // Opens and closes its own connection. condition is raw SQL, so callers build it
                // with EscapeSQL, as GetChildCategory does. On failure the method returns null.
                SQLDataOpenByStyle(styleName);
                m_Command.CommandText = string.Format(@"select FullPath from t_CateTreeNode where {0}; ",condition);
                m_Reader = m_Command.ExecuteReader();
                List<string> CatePath = new List<string>();
                while (m_Reader.Read())
                {
                    string FullPath = null;
                    // A NULL FullPath becomes null through the as cast.
                    FullPath = m_Reader.GetValue(0) as string;
                    CatePath.Add(FullPath);
                }
                
                        m_Reader.Dispose();
                        m_Reader.Close();
                SQLDataClose();
                return CatePath;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                SQLDataClose();
            }
            return null;
        }

        private string SQLDataSelectOne(string tableName, string result, string guidmode, string guid)
        {
            string infos = null;
            try
            {
                    // Needs an open connection. Table and column names go in unescaped; only the
                    // value is escaped. ExecuteScalar returns the first column of the first row,
                    // and the as cast turns a missing row, a NULL or a non-text value into null.
                    m_Command.CommandText = string.Format(@"select {0} from {1} where {2} = '{3}'; ", result, tableName, guidmode, EscapeSQL(guid));
                    object obj = m_Command.ExecuteScalar();
                    infos = obj as string;
            }
            catch (Exception e)
            {
                    Debug.Log("SQL异常->" + e);
                    // Closes the shared connection on error, so a caller still inside its own open
                    // and close continues on a closed connection.
                    SQLDataClose();
            }
            return infos;
        }
        private List<string> SQLDataSelectMore_BackList(string tableName, string result, string condition, string value)
        {
            // Needs an open connection. Returns the first column of every matching row in database
            // order, keeping repeats and mapping NULL to null.
            m_Command.CommandText = string.Format(@"select {0} from {1} where {2} = '{3}'; ", result, tableName, condition, EscapeSQL(value));
            m_Reader = m_Command.ExecuteReader();
            List<string> coms = new List<string>();
            while (m_Reader.Read())
            {
                string NetPicInfo = null;
                NetPicInfo = m_Reader.GetValue(0) as string;
                coms.Add(NetPicInfo);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return coms;

        }


        private List<string> SQLDataSelectMore_BackListOnline(string tableName, string result, string condition, string value)
        {
            // Adds resStatus = 'ONLINE', so the table must have a resStatus column.
            m_Command.CommandText = string.Format(@"select {0} from {1} where {2} = '{3}'and resStatus = 'ONLINE'; ", result, tableName, condition, EscapeSQL(value));
            m_Reader = m_Command.ExecuteReader();
            List<string> coms = new List<string>();
            while (m_Reader.Read())
            {
                string NetPicInfo = null;
                NetPicInfo = m_Reader.GetValue(0) as string;
                coms.Add(NetPicInfo);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return coms;

        }

        private List<string> SQLDataSelectMore_BackListWaitOnline(string tableName, string result, string condition, string value)
        {
            // != 'ONLINE' is not true for NULL in SQL, so rows with no status are left out.
            m_Command.CommandText = string.Format(@"select {0} from {1} where {2} = '{3}'and resStatus != 'ONLINE'; ", result, tableName, condition, EscapeSQL(value));
            m_Reader = m_Command.ExecuteReader();
            List<string> coms = new List<string>();
            while (m_Reader.Read())
            {
                string NetPicInfo = null;
                NetPicInfo = m_Reader.GetValue(0) as string;
                coms.Add(NetPicInfo);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return coms;

        }

            public List<ResInfo> SQLDataSelectMoreByCateInLocal(string cate,string sql,string style)
            {
            // Runs a caller-built query on the open connection and folds its one-row-per-tag
            // result into one ResInfo per local name. Example: rows (x, a), (x, b), (y, NULL) give
            // x with Tags [a, b] and y with Tags [null].
            m_Command.CommandText = sql;
            Debug.Log(sql);
            m_Reader = m_Command.ExecuteReader();
            Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForLocal(ref info, m_Reader);
                string data = m_Reader["tag"] as string;
                info.Tags = new List<string>();
                info.Tags.Add(data);
                // ResInfo is a value type, so the lookup yields a copy. The copy shares the stored
                // Tags list, so the append still reaches the stored entry.
                if (tmpResInfos.ContainsKey(info.ResName))
                {
                    tmpResInfos[info.ResName].Tags.Add(data);
                }
                else
                {
                    tmpResInfos.Add(info.ResName, info);
                }
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return tmpResInfos.Values.ToList();

        }
        public List<ResInfo> SQLDataSelectMoreByCateInNet(string cate, string sql)
        {


            // Same folding for network rows, but keyed by the net guid. With two mapping rows for
            // one guid, its tag rows arrive once per mapping and are all appended to the single
            // entry.
            m_Command.CommandText = sql;
            m_Reader = m_Command.ExecuteReader();

            Dictionary<string , ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForNet(ref info, m_Reader);
                string data = m_Reader["tag"] as string;
                info.Tags = new List<string>();
                info.Tags.Add(data);
                if(tmpResInfos.ContainsKey(info.Resguid))
                {
                    tmpResInfos[info.Resguid].Tags.Add(data);
                }
                else
                {
                    tmpResInfos.Add(info.Resguid, info);
                }
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return tmpResInfos.Values.ToList();

        }
        public List<ResInfo> SQLDataSelectMoreByCateInMix(string cate, string sql)
        {


            // Mix rows are keyed by ResName, which GetResInfoForMix takes from the mapped local
            // name for network rows and from localg for local-only rows.
            m_Command.CommandText = sql;
            m_Reader = m_Command.ExecuteReader();
            Dictionary<string, ResInfo> tmpResInfos = new Dictionary<string, ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForMix(ref info, m_Reader);
                string data = m_Reader["tag"] as string;
                info.Tags = new List<string>();
                info.Tags.Add(data);
                if(tmpResInfos.ContainsKey(info.ResName))
                {
                    tmpResInfos[info.ResName].Tags.Add(data);
                }
                else
                {
                    tmpResInfos.Add(info.ResName,info);
                }
            }

            m_Reader.Dispose();
            m_Reader.Close();
            return tmpResInfos.Values.ToList();

        }

        #region 获取有多少个guid
        private List<string> SQLDataSelectResByJoin(string cate, List<string> tags)
        {
            // Needs an open connection; the transaction wraps reads only. With no tags the method
            // returns every net guid whose category equals cate exactly. With tags, a guid is kept
            // when every tag query finds it, which is AND matching. An empty category with tags
            // returns null.
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            if (tags == null || tags.Count == 0)
            {
                //cate类型 -> 选出对应cate下所有的资源
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
            }
            else
            {
                 ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
                if (ResGuid.Count == 0)
                {
                    return null;
                }
                
                List<string> GuidSaves = new List<string>();


                foreach (var Nguid in ResGuid)
                {
                    List<string> tmpSaves = new List<string>();
                    string tmpGuid1 = null;

                    foreach (var item in tags)
                    {
                        // Returns the guid when its network row is in that category and the tag
                        // table holds that tag for it.
                        m_Command.CommandText = string.Format(@"select Netguid from t_ResInfoByNetGuid inner join t_TagsByNetguid on t_ResInfoByNetGuid.cate = '{0}' And t_ResInfoByNetGuid.Netguid = '{1}' And t_TagsByNetguid.tag = '{2}' And t_TagsByNetguid.guid = '{3}';",EscapeSQL(cate),EscapeSQL(Nguid),EscapeSQL(item),EscapeSQL(Nguid));
                        tmpGuid1 = m_Command.ExecuteScalar() as string;
                        if (tmpGuid1 != null)
                        {
                            tmpSaves.Add(tmpGuid1);
                        }
                    }
                    // Hits are counted, not distinct tags. With tags [a, b], a guid carrying only
                    // a gets 1 < 2 and is dropped; with tags [a, a], a is counted twice.
                    if (tmpSaves.Count >= tags.Count)
                    {
                        if (!GuidSaves.Contains(tmpGuid1))
                        {
                            GuidSaves.Add(tmpGuid1);
                            
                        }
                    }
                }
                // The kept guids, each once, in category order.
                ResGuid = GuidSaves;
            }
            sqlTsn.Commit();
            sqlTsn.Dispose();
            return ResGuid;
        }
        #endregion

        //根据Tag
        private List<string> SQLDataSelectResByOr(string cate,List<string> tags)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            // tags must be non-null, because Count is read without a check.
            if (tags.Count == 0 )
            {
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
            }
            else
            {
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
                if (ResGuid.Count == 0)
                {
                    return ResGuid;
                }
                // Matches are collected in a new list, separate from the category list being
                // enumerated.
                List<string> CateGuids = ResGuid;
                ResGuid = new List<string>();
                // Each guid is added once, at its first tag hit, so the order follows the category
                // list.
                foreach (var item in CateGuids)
                {
                    foreach (var tag in tags)
                    {
                        string GuidSaves = null;
                        // cate is tested on the resource table, and guid and tag on the tag table,
                        // with no column linking them. Every guid here was read from that
                        // category, so a hit means the guid carries the tag.
                        m_Command.CommandText = string.Format(@"select guid from t_ResInfoByNetGuid inner join t_TagsByNetguid on cate ='{0}' And guid = '{1}' And tag = '{2}';", EscapeSQL(cate), EscapeSQL(item),EscapeSQL(tag));
                        GuidSaves = m_Command.ExecuteScalar() as string;
                        if (GuidSaves != null)
                        {
                            if (!ResGuid.Contains(GuidSaves))
                            {
                                ResGuid.Add(GuidSaves);

                            }
                        }
                    }
                }
            }
            sqlTsn.Commit();
            sqlTsn.Dispose();

            return ResGuid;
        }

        //根据Tag
        private List<string> SQLDataSelectResByOrOnline(string cate, List<string> tags)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            if (tags.Count == 0)
            {
                // Starts from the category's ONLINE guids only; tags must be non-null.
                ResGuid = SQLDataSelectMore_BackListOnline("t_ResInfoByNetGuid", "Netguid", "cate", cate);
            }
            else
            {
                ResGuid = SQLDataSelectMore_BackListOnline("t_ResInfoByNetGuid", "Netguid", "cate", cate);
                if (ResGuid.Count == 0)
                {
                    return ResGuid;
                }
                foreach (var item in ResGuid)
                {
                    foreach (var tag in tags)
                    {
                        string GuidSaves = null;
                        m_Command.CommandText = string.Format(@"select guid from t_ResInfoByNetGuid inner join t_TagsByNetguid on cate ='{0}' And guid = '{1}' And tag = '{2}';", EscapeSQL(cate), EscapeSQL(item), EscapeSQL(tag));
                        GuidSaves = m_Command.ExecuteScalar() as string;
                        if (GuidSaves != null)
                        {
                            if (!ResGuid.Contains(GuidSaves))
                            {
                                ResGuid.Add(GuidSaves);

                            }
                        }
                    }
                }
            }
            sqlTsn.Commit();
            sqlTsn.Dispose();

            return ResGuid;
        }

        //根据Tag
        private List<string> SQLDataSelectResByOrWaitOnline(string cate, List<string> tags)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            if (tags.Count == 0)
            {
                // Starts from guids whose status is not ONLINE, which excludes NULL statuses; tags
                // must be non-null.
                ResGuid = SQLDataSelectMore_BackListWaitOnline("t_ResInfoByNetGuid", "Netguid", "cate", cate);
            }
            else
            {
                ResGuid = SQLDataSelectMore_BackListWaitOnline("t_ResInfoByNetGuid", "Netguid", "cate", cate);
                if (ResGuid.Count == 0)
                {
                    return ResGuid;
                }
                foreach (var item in ResGuid)
                {
                    foreach (var tag in tags)
                    {
                        string GuidSaves = null;
                        m_Command.CommandText = string.Format(@"select guid from t_ResInfoByNetGuid inner join t_TagsByNetguid on cate ='{0}' And guid = '{1}' And tag = '{2}';", EscapeSQL(cate), EscapeSQL(item), EscapeSQL(tag));
                        GuidSaves = m_Command.ExecuteScalar() as string;
                        if (GuidSaves != null)
                        {
                            if (!ResGuid.Contains(GuidSaves))
                            {
                                ResGuid.Add(GuidSaves);

                            }
                        }
                    }
                }
            }
            sqlTsn.Commit();
            sqlTsn.Dispose();

            return ResGuid;
        }

        //根据Tag
        private List<string> SQLDataSelectResAndLocal(string cate, List<string> tags)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            // Local AND match: names in the exact category are kept when every tag query finds a
            // hit, with hits counted as in SQLDataSelectResByJoin. The tags are looked up in
            // t_TagsByNetguid.
            if (tags == null || tags.Count == 0)
            {
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByLocalGuid", "Lacalguid", "cate", cate);
            }
            else
            {
                List<string> CateGuids = SQLDataSelectMore_BackList("t_ResInfoByLocalGuid", "Lacalguid", "cate", cate);
                foreach (var item in CateGuids)
                {
                    List<string> GuidSaves = new List<string>();

                    foreach (var tag in tags)
                    {
                        string Saves = null;
                        m_Command.CommandText = string.Format(@"select guid from t_ResInfoByLocalGuid inner join t_TagsByNetguid on cate ='{0}' And guid = '{1}' And tag = '{2}';", EscapeSQL(cate), EscapeSQL(item), EscapeSQL(tag));
                        Saves = m_Command.ExecuteScalar() as string;
                        if (Saves != null)
                        {
                            GuidSaves.Add(Saves);
                        }
                    }

                    if (GuidSaves.Count >= tags.Count)
                    {
                        // The category row's own name is added, not the query result.
                        ResGuid.Add(item);
                    }

                }
            }
            sqlTsn.Commit();
            sqlTsn.Dispose();

            return ResGuid;
        }

        /// <summary>
        /// Like SQLDataSelectResByOr, but here the result equals the category list. Only a
        /// null tags is treated as "no tags".
        /// </summary>
        private List<string> SQLDataSelectResByOrLocal(string cate,List<string> tags)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();
            List<string> ResGuid = new List<string>();
            if (tags == null)
            {
                // The category's Netguids are loaded with an exact cate match.
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
            }
            else
            {
                ResGuid = SQLDataSelectMore_BackList("t_ResInfoByNetGuid", "Netguid", "cate", cate);
                foreach (var item in ResGuid)
                {

                    foreach (var tag in tags)
                    {
                        string GuidSaves = null;
                        m_Command.CommandText = string.Format(@"select guid from t_ResInfoByNetGuid inner join t_TagsByNetguid on cate ='{0}' And guid = '{1}' And tag = '{2}';", EscapeSQL(cate), EscapeSQL(item), EscapeSQL(tag));
                        GuidSaves = m_Command.ExecuteScalar() as string;
                        if (GuidSaves != null)
                        {
                            if (!ResGuid.Contains(GuidSaves))
                            {
                                ResGuid.Add(GuidSaves);

                            }
                        }
                    }
                }

            }
            sqlTsn.Commit();
            sqlTsn.Dispose();
            return ResGuid;
        }

        /// <summary>
        /// 通过guid获取ResInfo
        /// </summary>
        /// <param name="Netguid"></param>
        /// <returns></returns>
        private ResInfo? SQLDataSelectMoreByNetguid(string Netguid)
        {
            // Needs an open connection. The left join keeps a network row even when it has no
            // mapping row. With several mapping rows, info is refilled once per row and the last
            // one stays.
            m_Command.CommandText = string.Format(@"select Netguid,cate,dt,ResType,ResTitle,isSolid,resStyle,resSubject,resQuality,resAuthor,resStatus,lacalguid from t_ResInfoByNetGuid left join(select Netguid as Nuid,lacalguid from t_GuidsByLocalOrNet) as tt on t_ResInfoByNetGuid.Netguid = tt.Nuid where t_ResInfoByNetGuid.Netguid = '{0}'; ",EscapeSQL(Netguid));
            m_Reader = m_Command.ExecuteReader();
            ResInfo info = new ResInfo();
            bool T = false;
            while (m_Reader.Read())
            {
                T = true;
                // GetResInfoForNet reads the field m_Reader, assigned just above.
                GetResInfoForNet(ref info, m_Reader);
            }

            m_Reader.Dispose();
            m_Reader.Close();

            //----------------------------------------
            if (T)
            {
                // After the reader is closed, ResName is replaced by the first mapping row's local
                // name and Tags by every tag row for the guid. No matching row returns null.
                info.ResName = SQLDataSelectOne("t_GuidsByLocalOrNet", "Lacalguid", "Netguid", Netguid);
                info.Tags = SQLDataSelectMore_BackList("t_TagsByNetguid", "tag", "guid", Netguid);
                    return info;
            }
            return null;
        }

        private List<string> SQLDataSelectByguid(string guid,string path)
        {
            SqliteTransaction sqlTsn = m_Connect.BeginTransaction();

            // Needs an open connection. Finds local rows whose name contains guid; the pattern is
            // LIKE '%guid%', so % and _ in guid act as wildcards. It returns path + category + '/'
            // + name for the rows that pass the suffix test below.
            m_Command.CommandText = string.Format(@"select Lacalguid,cate from t_ResInfoByLocalGuid where Lacalguid like '%{0}%'; ", EscapeSQL(guid));
            m_Reader = m_Command.ExecuteReader();
            List<string> DependancedPath = new List<string>();
            while (m_Reader.Read())
            {
                string AD_name = "";
                string FilePath = "";
                string PathEnd = "";
                FilePath = m_Reader.GetValue(0) as string;
                PathEnd = m_Reader.GetValue(1) as string;
                // Each name must contain a dot, and fileEnd[1] is the text between the first and
                // second dots. Example: guid g1, path D/, row (x_g1_a.bytes, R/A) gives extension
                // bytes; the base x_g1_a contains g1_, so the result is D/R/A/x_g1_a.bytes.
                string[] fileEnd = FilePath.Split('.');
                if (fileEnd[1] == "bytes")
                {
                    string guid1 = guid + "_";
                    if (fileEnd[0].Contains(guid1))
                    {
                        AD_name = path + PathEnd + "/" + FilePath;

                        DependancedPath.Add(AD_name);
                    }
                }
                else
                {
                    // Other extensions need the guid followed by a hyphen in the base name
                    // instead.
                    string guid2 = guid + "-";
                    if (fileEnd[0].Contains(guid2))
                    {
                        AD_name = path + PathEnd + "/" + FilePath;

                        DependancedPath.Add(AD_name);
                    }
                }


            }

                m_Reader.Dispose();
                m_Reader.Close();
                sqlTsn.Commit();
                sqlTsn.Dispose();
            return DependancedPath;

        }

        //---------------------------------------------风格部分
        /// <summary>
        /// 通过localGuid获取ResInfo
        /// </summary>
        /// <param name="localguid"></param>
        /// <returns></returns>
        private ResInfo? SQLDataSelectMoreByLocalguid(string localguid, string style)
        {
            // Needs an open connection. Exact name match, and the last row wins; tags are read
            // from t_TagsByLocalguid under ResName. No row returns null.
            m_Command.CommandText = string.Format(@"select * from t_ResInfoByLocalGuid  where  Lacalguid = '{0}'; ", EscapeSQL(localguid));
            m_Reader = m_Command.ExecuteReader();
            bool T = false;
            ResInfo info = new ResInfo();
            while (m_Reader.Read())
            {
                T = true;

                GetResInfoForLocal(ref info, m_Reader);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            if (T)
            {
                //----------------------------------------

                info.Tags = SQLDataSelectMore_BackList("t_TagsByLocalguid", "tag", "guid", info.ResName);

                return info;
            }
            else
            {

                return null;
            }

        }

        /// <summary>
        /// 根据分类查询已上线的资源信息
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="cate"></param>
        /// <returns>List ResInfo</returns>
        public List<ResInfo> SQLDataSelectInfoByCateOnline(string tableName,string cate, ResStatusMode resStatus)
        {
            // Needs an open connection; tableName is raw SQL. A full path in Classifies is matched
            // exactly, any other key as a prefix. Rows are read with GetResInfoForLocal and carry
            // no tags.
            if (Classifies.Contains(cate))
                m_Command.CommandText = string.Format(@"select * from {0} where cate = '{1}' and resStatus = 'ONLINE'; ", tableName, EscapeSQL(cate));
            else
            {
                m_Command.CommandText = string.Format(@"select * from {0} where cate like '{1}%' and resStatus = 'ONLINE'; ", tableName, EscapeSQL(cate));
            }
            m_Reader = m_Command.ExecuteReader();
            List<ResInfo> Infos = new List<ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForLocal(ref info, m_Reader);
                Infos.Add(info);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            //--------------------------------
            return Infos;
        }

        /// <summary>
        /// 根据分类查询资源信息
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="cate"></param>
        /// <returns>List ResInfo</returns>
        public List<ResInfo> SQLDataSelectInfoByCateWaiOnline(string tableName, string cate, ResStatusMode resStatus)
        {
            // Same as the online reader, but the query has no status condition.
            if (Classifies.Contains(cate))
                m_Command.CommandText = string.Format(@"select * from {0} where cate = '{1}'; ", tableName, EscapeSQL(cate));
            else
            {
                m_Command.CommandText = string.Format(@"select * from {0} where cate like '{1}%'; ", tableName, EscapeSQL(cate));
            }
            m_Reader = m_Command.ExecuteReader();
            List<ResInfo> Infos = new List<ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForLocal(ref info, m_Reader);
                Infos.Add(info);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            //--------------------------------
            return Infos;
        }

        public List<ResInfo> SQLDataSelectInfoByCateInlocal(string tableName, string cate)
        {
            // Same query as SQLDataSelectInfoByCateWaiOnline; it serves the local OR branches.
            if (Classifies.Contains(cate))
                m_Command.CommandText = string.Format(@"select * from {0} where cate = '{1}'; ", tableName, EscapeSQL(cate));
            else
            {
                m_Command.CommandText = string.Format(@"select * from {0} where cate like '{1}%'; ", tableName, EscapeSQL(cate));
            }
            m_Reader = m_Command.ExecuteReader();
            List<ResInfo> Infos = new List<ResInfo>();
            while (m_Reader.Read())
            {
                ResInfo info = new ResInfo();
                GetResInfoForLocal(ref info, m_Reader);
                Infos.Add(info);
            }

            m_Reader.Dispose();
            m_Reader.Close();
            //--------------------------------
            return Infos;
        }

        private void SQLDataClose()
        {
            // Disposes the command and closes the connection but keeps the connection object, so
            // the next open for the same style reopens it. m_Reader is left to the caller, which
            // closes it before this call.
            if (m_Command != null)
            {
                m_Command.Dispose();
            }

            if (m_Connect != null)
            {
                m_Connect.Close();
            }

        }

        private void SQLData_DeleteTable(string styleName, string tableName)
        {
            try
            {
                // Empties a whole table, given by raw name, with its own open, command and commit,
                // outside any transaction of the writers that follow.
                SQLDataOpenByStyle(styleName);
                m_Command.CommandText = string.Format(@"delete from {0};",
                    tableName);
                m_Command.ExecuteNonQuery();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
            }
        }
        #endregion

        #region Age和共用部分




        public List<ModelAgeTableInfo> GetModelAgeInfoByType(string styleName,ROLETYPE type)
        {

            try
            {
                SQLDataOpenByStyle(styleName);

                // Pairs each young texture row (IsOld 0) with an old row (IsOld 1) of the same
                // SkinType and a different Index for the role, then joins that SkinType's row from
                // t_ModelAgeType. The ordinals below assume each copy of t_ModelAgeTex spans ten
                // columns: the old copy's fields sit at the young ones plus 10, and 21 and 22 come
                // from t_ModelAgeType.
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
                // one-element list. With no rows, its RoleType stays unset.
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
        public List<CommonMatTableInfo> GetCommonResByType(string styleName, ROLETYPE type)
        {

            try
            {

                SQLDataOpenByStyle(styleName);

                // Reads every t_CommonMat row for the role; columns 1 and 2 fill MatGuid and
                // MatBelong.
                m_Command.CommandText = string.Format(
    @"select * from t_CommonMat where RoleType = {0};", (int)type);
                m_Reader = m_Command.ExecuteReader();
                List<CommonMatTableInfo> ageinfos = new List<CommonMatTableInfo>();
                CommonMatTableInfo ageinfo;
                while (m_Reader.Read())
                {
                    ageinfo = new CommonMatTableInfo();
                    ageinfo.RoleType = type;
                    ageinfo.MatGuid = m_Reader.GetValue(1) as string;
                    ageinfo.MatBelong = m_Reader.GetValue(2) as string;
                        ageinfos.Add(ageinfo);

                }

                m_Reader.Dispose();
                m_Reader.Close();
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
        #endregion

        public int GetAllItemCount(ResourePipline resType)
        {
            int allCount = 0;
            try
            {
                string countSql = "";
                switch (resType)
                {
                    case ResourePipline.Local:
                         // Does not open a connection. It runs on one the caller has opened and
                         // closes it at the end; a failure returns 0.
                         countSql = "select count(1) from t_ResInfoByLocalGuid";
                        break;
                    case ResourePipline.Network:
                         countSql = "select count(1) from t_ResInfoByNetGuid";
                        break;
                }
                m_Command.CommandText = countSql;
                m_Reader = m_Command.ExecuteReader();

                while (m_Reader.Read())
                {
                    allCount =Convert.ToInt32( m_Reader.GetInt32(0));
                }
                m_Reader.Dispose();
                m_Reader.Close();
                SQLDataClose();
            }
            catch (Exception e)
            {
                Debug.Log("SQLError:"+e.Message);
                SQLDataClose();
                return allCount;
            }

            return allCount;
        }

        public string GetSqlAndOrStr(KeyValuePair<string, TagInfo> catesAndTag,string tagtablename,string guidtable, int count = 0)
        {
            string guidSql = "";
            // Builds one category's subquery. Each entry of Tags is a group of alternative tags
            // joined into an IN list (OR within a group), and groups are chained by inner joins on
            // guid (AND across groups). Example: key C, groups [a, b] and [c], count 0 gives temp1
            // with tag in ('a','b') joined to temp2 with tag in ('c'), selecting guid0,
            // Lacalguid0, tag0 and tag1 for network rows in C.
            for (int j = 0; j < catesAndTag.Value.Tags.Count; j++)
            {
                List<string> tags = catesAndTag.Value.Tags[j];
                string temptags = "";
                // The last group gets "on temp{j+1}.guid=temp{j}.guid" and no trailing join. With
                // exactly one group it gets no ON clause, since there is no group to link to.
                if (j == catesAndTag.Value.Tags.Count - 1)
                {
                    // The first group opens the chain with no ON clause; later groups link to the
                    // one before.
                    if (j == 0)
                        temptags = string.Format(@"(select * from {0} where tag in ({1}) )as temp{2} ", tagtablename, GetTagsStrforTagsOR(tags), j + 1);
                    else
                    temptags  =
                        string.Format(@"(select * from {0} where tag in ({1}) )as temp{2} on temp{3}.guid=temp{4}.guid ", tagtablename, GetTagsStrforTagsOR(tags), j + 1, j + 1, j);
                }
                else
                {
                    if (j == 0)
                    {
                        temptags = 
                        string.Format(@"(select * from {0} where tag in ({1})) as temp{2} inner join", tagtablename, GetTagsStrforTagsOR(tags), j + 1);

                    }
                    else
                    {
                        temptags = string.Format(@"(select * from {0} where tag in ({1})) as temp{2} on temp{3}.guid=temp{4}.guid inner join ", tagtablename, GetTagsStrforTagsOR(tags), j + 1, j + 1, j);
                    }
                }

                guidSql += temptags;
            }

            string selecttags = "";
                for (int l = 0; l < catesAndTag.Value.Tags.Count; l++)
            {
                if (l == catesAndTag.Value.Tags.Count - 1)
                {
                    // The guid and Lacalguid aliases carry count, so each category's columns stay
                    // distinct in the combined query. The tag aliases do not, and
                    // GetResInfoByCatesAndTags reads later categories' tags under tag{a}:{index}.
                    selecttags += string.Format(@"temp{0}.tag as tag{1}", l + 1, l);

                }
                else
                {
                    selecttags += string.Format(@"temp{0}.tag as tag{1} ,", l + 1, l);
                }
            }


            // Exact category match on network rows that have a mapping row; the ON clause that
            // follows links it to temp1.guid.
            string wherecate = string.Format(@"inner join( t_ResInfoByNetGuid INNER JOIN  t_GuidsByLocalOrNet ON t_ResInfoByNetGuid.Netguid = t_GuidsByLocalOrNet.Netguid AND t_ResInfoByNetGuid.cate = '{0}')", EscapeSQL(catesAndTag.Key));

            string tablesql = string.Format(@"SELECT temp1.guid as guid{3}, t_result.Lacalguid as Lacalguid{3} , {2} FROM ( {0} {1} AS t_result ON t_result.Netguid = temp1.guid )", guidSql, wherecate, selecttags,count);
            return tablesql;
        }

        ~HDLocalDataBaseComp()
        {
            // Releases the shared connection and command when the instance is finalized.
            if (m_Connect != null)
            {
                m_Connect.Dispose();
                m_Connect.Close();
            }
            m_Connect = null;
            if (m_Command != null)
            {
                m_Command.Dispose();
            }
            m_Command = null;
        }

        private string GetTagsStrforTagsOR(List<string> tags)
        {
            string tagsStr = "";
            // Example: [a, b'c] gives 'a','b''c'. An empty list gives an empty string.
            for (int i = 0; i < tags.Count; i++)
            {
                if (i == tags.Count - 1)
                {
                    tagsStr += string.Format("'{0}'", EscapeSQL(tags[i]));
                }
                else
                {
                    tagsStr = tagsStr + string.Format("'{0}'", EscapeSQL(tags[i])) + ",";
                }
            }
            return tagsStr;
        }

        public Dictionary<string, List<ResInfo>> GetResInfoByCatesAndTags(string styleName, ResourePipline ResType, Dictionary<string, TagInfo> catesAndTags, TagsRelationship ship, out List<RoleRandomInfo> RandomInfos)
        {
            // Network only: returns every combination of one resource per category that agrees on
            // the shared tag dimensions, in random order. Each row becomes one RoleRandomInfo, and
            // each of its resources is also appended to its category's list, so those lists hold
            // one entry per combination, with repeats. Local and mix return the seeded empty
            // lists.
            Dictionary<string, List<ResInfo>> ResInfos = new Dictionary<string, List<ResInfo>>();
            RandomInfos = new List<RoleRandomInfo>();
            foreach (var item in catesAndTags)
            {
                ResInfos.Add(item.Key, new List<ResInfo>());
            }

            //--------------------------------------
            switch (ResType)
            {
                case ResourePipline.Network:
                    Dictionary<string, string> tablesqlList = new Dictionary<string, string>();
                    string tablesqlList1 = "select * from ";
                    int indexForTablename = 0;
                    string tbname = "";
                    foreach (var catesAndTag in catesAndTags)
                    {
                        string tablesql = GetSqlAndOrStr(catesAndTag, "t_TagsByNetguid","t_TagsByNetguid", indexForTablename);
                        tablesqlList.Add(catesAndTag.Key, tablesql);

                        if (indexForTablename == catesAndTags.Count - 1)
                        {
                            tbname += string.Format("guid{0}", indexForTablename);
                        }
                        else
                        {
                            tbname += string.Format("guid{0},", indexForTablename);
                        }
                        indexForTablename++;
                    }

                    string wheredata = "";

                    // Starts at 1, and each step joins category i under alias t{i+1}, matched
                    // against t{i}, which holds category i - 1, so the tags compared are those of
                    // the previous category.
                    for (int i = 1; i < tablesqlList.Count; i++)
                    {

                        List<string> list = tablesqlList.Keys.ToList();
                        string temp4 = "";
                        string temp1 = list[i];
                        int n = i - 1;
                        string temp2 = tablesqlList.Keys.ToList()[n];
                        int temp1tagscount = catesAndTags[temp1].Tags.Count;
                        int temp2tagscount = catesAndTags[temp2].Tags.Count;
                        // Only the first t dimensions are compared, t being the smaller group
                        // count, and they are compared by position. A condition is added only when
                        // the two categories' tagswithDim keys at that position match. Example:
                        // Hair with dimensions color and length, and Brow with color, give t = 1
                        // and t1.tag0= t2.tag0.
                        int t = temp1tagscount > temp2tagscount ? temp2tagscount : temp1tagscount;
                        // tagswithDim keys are read in enumeration order and taken to line up with
                        // the groups in Tags.
                        List<string> temp1tags = catesAndTags[temp1].tagswithDim.Keys.ToList();
                        List<string> temp2tags = catesAndTags[temp2].tagswithDim.Keys.ToList();

                        for (int j = 0; j < t; j++)
                        {
                            if (temp1tags[j] == temp2tags[j])
                            {
                                temp4 +=
                                string.Format("t{0}.tag{1}= t{2}.tag{3} and ", i, j, i + 1, j);
                            }
                        }
                        // With no matched dimension the condition is 1=1, so every pairing of the
                        // two categories is kept.
                        temp4 = temp4.Length > 0 ? temp4.Remove(temp4.LastIndexOf("and")) : "1=1";

                        string temp3 = "";

                        temp3 = String.Format("inner join ({0}) as t{2} on {1} ", tablesqlList[temp1], temp4, i + 1);
                        wheredata += temp3;
                    }

                    // The first category is t1; the other categories are joined on as built above.
                    tablesqlList1 = String.Format("select * from ({0}) as t1 {1}  ", tablesqlList[catesAndTags.Keys.ToArray()[0]], wheredata, tbname);

                    // random() as an extra column, plus the order by, shuffles the combinations.
                    string randomsqlList1 = string.Format("select *,  random() as random  from ({0})  order by random ", tablesqlList1);

                    Debug.Log(randomsqlList1);
                    try
                    {
                        SQLDataOpenByStyle(styleName);
                        m_Command.CommandText =
                            randomsqlList1;
                        m_Reader = m_Command.ExecuteReader();
                        Debug.Log(randomsqlList1);
                        while (m_Reader.Read())
                        {
                            RoleRandomInfo randomInfo;
                            randomInfo  = new RoleRandomInfo () { roleinfo = new Dictionary<string, ResInfo>()};
                            // index follows the same key order used to build the query, so
                            // guid{index} and Lacalguid{index} pick this category's columns.
                            int index = 0;
                            foreach (var item in catesAndTags)
                            {
                                string selectotinfo = "";

                                selectotinfo = string.Format("guid{0}", index);

                                // Convert.ToString turns a NULL guid into an empty string rather
                                // than null.
                                string guidinfo = Convert.ToString(m_Reader[selectotinfo]);
                                ResInfo info = new ResInfo();
                                info.Resguid = guidinfo;
                                string name2 = string.Format("Lacalguid{0}", index);
                                info.ResName = m_Reader[name2] as string;
                                info.Category = item.Key;
                                int dimcount = item.Value.Tags.Count;
                                List<string> tags = new List<string>();

                                for (int a = 0; a < dimcount; a++)
                                {
                                    string stmp = "";
                                    // The first category's tags are read under tag{a}. Later
                                    // categories are read under tag{a}:{index}, because their tag
                                    // aliases repeat the first category's names.
                                    if (index > 0)
                                    {
                                        stmp = string.Format("tag{0}:{1}", a, index);
                                    }
                                    else
                                    {
                                        stmp = string.Format("tag{0}", a);
                                    }
                                    string data = m_Reader[stmp] as string;
                                    tags.Add(data);
                                }
                                info.Tags = tags;
                                ResInfos[item.Key].Add(info);

                                index++;
                                randomInfo.roleinfo.Add(item.Key, info);
                            }
                            RandomInfos.Add(randomInfo);
                        }
                        
                        m_Reader.Dispose();
                        m_Reader.Close();
                        SQLDataClose();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("sqlerror:"+e.Message);
                        m_Reader.Dispose();
                        m_Reader.Close();
                        SQLDataClose();
                    }

                    break;
                
                case ResourePipline.Local:
                    break;
                case ResourePipline.MixNetAndLocal:
                    break;
            }
            return ResInfos;
        }
        public Dictionary<string, string> GetAllResGuidsAndNames(string styleName, RRESFROM ResFromType)
        {
            Dictionary<string, string> guidAndNames = new Dictionary<string, string>();
            try
            {
                SQLDataOpenByStyle(styleName);
                // Local maps each local name to itself; a repeated name makes Add throw, and the
                // catch returns what was collected. Network maps each net guid to its local name.
                // On success the reader and connection are closed in the branch and again in
                // finally.
                switch (ResFromType)
                {
                    case RRESFROM.Local:
                         string localSql = "select Lacalguid from t_ResInfoByLocalGuid";
                        m_Command.CommandText  = localSql;
                        m_Reader =  m_Command.ExecuteReader();
                        while (m_Reader.Read())
                        {
                            string name = m_Reader["Lacalguid"] as string;
                            guidAndNames.Add(name,name);
                        }

                        m_Reader.Dispose();
                        m_Reader.Close();
                        SQLDataClose();
                        break;
                    case RRESFROM.Network:
                        string netSql = "select * from t_GuidsByLocalOrNet";
                        m_Command.CommandText  = netSql;
                        m_Reader =  m_Command.ExecuteReader();
                        while (m_Reader.Read())
                        {
                            string localName = m_Reader["Lacalguid"] as string;
                            string netName = m_Reader["Netguid"] as string;
                            // A net guid mapped from several names keeps only the first one read.
                            if(!guidAndNames.ContainsKey(netName))
                            guidAndNames.Add(netName,localName);
                        }
                        m_Reader.Dispose();
                        m_Reader.Close();
                        SQLDataClose();
                        break;
                }
            }

            catch (Exception e)
            {
                Debug.Log(e);
                m_Reader.Dispose();
                m_Reader.Close();
                SQLDataClose();
            }
            finally
            {
                m_Reader.Dispose();
                m_Reader.Close();
                SQLDataClose();
            }
            return guidAndNames;
        }

        public List<string> GetAllClassify(string styleName)
        {
            // Classifies is cleared before the read, so after a failure it holds only the paths
            // read before the error.
            Classifies.Clear();

            try
            {
                SQLDataOpenByStyle(styleName);
                string netSql = "select FullPath from t_CateTreeNode";
                m_Command.CommandText = netSql;
                m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    string cate = m_Reader["FullPath"] as string;
                    Classifies.Add(cate);
                }

            }

            catch (Exception e)
            {
                Debug.Log(e);
                m_Reader.Dispose();
                m_Reader.Close();
                SQLDataClose();
            }
            finally
            {
                m_Reader.Dispose();
                m_Reader.Close();
                SQLDataClose();
            }

            // Returns the shared list itself, not a copy, so the caller's reference changes when
            // GetAllClassify runs again.
            return Classifies;

        }
        public List<ResInfo> GetResinfoByTitleOnData(string styleName, ResourePipline ResType, List<ResInfo> resinfos)
        {
            // Network only: each entry is copied and its Resguid replaced by the Netguid of the
            // last row with the same title; entries with no match keep their own Resguid. Local
            // and mix return an empty list.
            List<ResInfo> newResInfos = new List<ResInfo>();
            try
            {
                SQLDataOpenByStyle(styleName);
                switch (ResType)
                {
                    case ResourePipline.Local:
                        break;
                    case ResourePipline.Network:
                        foreach (var item in resinfos)
                        {
                            ResInfo newRes = new ResInfo();
                            // ResInfo is a value type, so this assignment copies the entry and the
                            // caller's list is left unchanged.
                            newRes = item;
                            string netSql = string.Format("select Netguid from t_ResInfoByNetGuid where ResTitle ='{0}'",EscapeSQL(item.resTitle));
                            m_Command.CommandText = netSql;
                            m_Reader = m_Command.ExecuteReader();
                            while (m_Reader.Read())
                            {
                                newRes.Resguid = m_Reader["Netguid"] as string;
                            }
                            newResInfos.Add(newRes);
                            m_Reader.Dispose();
                            m_Reader.Close();
                        }
                        break;
                    case ResourePipline.MixNetAndLocal:
                        break;
                }
               }
            catch (Exception e)
            {
                Debug.Log("sqlerror:"+e.Message);
            }
            finally
            {
                SQLDataClose();
            }
            return newResInfos;
        }

        public List<DecalOffsetInfo> GetDecalInfo(string styleName, string decalconfigName)
        {
            List<DecalOffsetInfo> list = new List<DecalOffsetInfo>();
            try
            {
                SQLDataOpenByStyle(styleName);

                // One entry per DecalConfig row with that name. The vector fields are parsed by
                // VariableConvert.stringToVec2.
                string sql = @"select * from DecalConfig where DecalConfig.DecalName='" + EscapeSQL(decalconfigName) + "'  ";
                m_Command.CommandText = sql;

                m_Reader = m_Command.ExecuteReader();

                while (m_Reader.Read())
                {
                    DecalOffsetInfo info = new DecalOffsetInfo();
                    string maxpos = m_Reader["MaxposOffset"].ToString();
                    string maxrot = m_Reader["MaxrotationOffset"].ToString();
                    string maxscale = m_Reader["Maxscaleoffset"].ToString();
                    string minpos = m_Reader["MinposOffset"].ToString();
                    string minrot = m_Reader["MinrotationOffset"].ToString();
                    string minscale = m_Reader["Minscaleoffset"].ToString();
                    string alpha1 = m_Reader["AlphaMinValue"].ToString();
                    string alpha2 = m_Reader["AlphaMaxValue"].ToString();
                    string originpos = m_Reader["OrginPos"].ToString();

                    info.Bodypart = m_Reader["BodypartName"].ToString();
                    info.MaxPosOffset = VariableConvert.stringToVec2(maxpos);
                    info.MaxRotationOffset = VariableConvert.stringToVec2(maxrot);
                    info.MaxScaleOffset = VariableConvert.stringToVec2(maxscale);
                    info.MinPosOffset = VariableConvert.stringToVec2(minpos);
                    info.MinRotationOffset = VariableConvert.stringToVec2(minrot);
                    info.MinScaleOffset = VariableConvert.stringToVec2(minscale);
                    info.OrginPos = VariableConvert.stringToVec2(originpos);
                    // Convert.ToSingle parses the text with the current culture.
                    info.AlphaMaxValue = Convert.ToSingle(alpha2);
                    info.AlphaMinValue = Convert.ToSingle(alpha1);
                    list.Add(info);
                }
                m_Reader.Dispose();
                m_Reader.Close();
            }
            catch (Exception e)
            {
                Debug.Log("sqlerror:"+e.Message);
            }
            finally
            {
                SQLDataClose();
            }
            return list;
        }
        /// <summary>
        /// 根据多个分类查询网络资源信息（不读取tags）
        /// </summary>
        /// <param name="cates"></param>
        /// <returns></returns>
        public ResInfo[] GetResInfoByCateWithoutTags(List<string> cates,string style)
        {
            List<ResInfo> info = new List<ResInfo>();
            try
            {
                SQLDataOpenByStyle(style);
                // cates must hold at least one name; an empty list throws here, and the catch
                // returns an empty array. Example: [A, B] gives the IN list 'A' , 'B', matched as
                // exact names.
                string condition = string.Format(" '{0}' ", EscapeSQL(cates[0]));
                for (int i = 1; i < cates.Count; i++)
                {
                    condition += ",";
                    string condition1 = string.Format(" '{0}' " , EscapeSQL(cates[i]));
                    condition += condition1;
                }

                // One row per mapping row of each network resource in the categories. ResName
                // comes from the mapping, and Tags is not set.
                string sql = string.Format(@"select * from t_ResInfoByNetGuid inner join t_GuidsByLocalOrNet on t_GuidsByLocalOrNet.Netguid=t_ResInfoByNetGuid.Netguid and cate in ({0})   ",
                condition);
                m_Command.CommandText = sql;

                m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    ResInfo bufferInfo = new ResInfo();
                    ReadResInfo(ref bufferInfo, m_Reader);

                    info.Add(bufferInfo);
                }

                m_Reader.Dispose();
                m_Reader.Close();
                //-------------------------------------
            }
            catch (Exception e)
            {
                Debug.Log("database error:"+e.Message);
            }
            finally
            {
                SQLDataClose();
            }
            return info.ToArray();
        }

        private void ReadResInfo(ref ResInfo info, SqliteDataReader reader)
        {
            // Reads the row through GetResInfoForNet, which uses the field m_Reader that the
            // caller has just assigned.
            GetResInfoForNet(ref info, reader);
        }

        public ResInfo GetResInfoByResNameInNet(string resname,string style)
        {
            ResInfo bufferInfo = new ResInfo();
            try
            {
                System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
                watch.Start();
                SQLDataOpenByStyle(style);
                // resname is compared with Netguid. Only the first row is read; with no row, or
                // after an error, the default ResInfo is returned.
                string sql = string.Format(@"select * from t_ResInfoByNetGuid where Netguid='{0}'", EscapeSQL(resname));
                m_Command.CommandText = sql;

                m_Reader = m_Command.ExecuteReader();
                while (m_Reader.Read())
                {
                    GetResInfoForNet(ref bufferInfo, m_Reader);
                    break;
                }

                m_Reader.Dispose();
                m_Reader.Close();
                watch.Stop();
                //--------------------------------
            }
            catch (Exception e)
            {

                Debug.LogWarning("sqlerror:"+e.Message);
            }
            finally
            {
                SQLDataClose();
                
            }
            

            return bufferInfo;
        }

        private void SQLData_UpdateDecalinfo(string styleName, List<XMLDecalInfo> decalinfos)
        {
            // Upserts by DecalName, one decal at a time: an existence check, then an insert or an
            // update, each with its own open and close and no transaction. A failure is logged,
            // and the loop goes on with the next decal.
            if (decalinfos == null || decalinfos.Count == 0)
                return;

            foreach (var info in decalinfos)
            {

                // SQLData_HasDecal returns false on error, so a failed check leads to an insert
                // attempt.
                bool hasdecal = SQLData_HasDecal(styleName,info);
                try
                {
                    if (!hasdecal)
                    {
                        SQLDataOpenByStyle(styleName);
                        m_Command.CommandText = string.Format(@"insert into DecalConfig(DecalName,BodypartName,Style,MaxposOffset,MaxrotationOffset,Maxscaleoffset,OrginPos,MinposOffset,Minscaleoffset,MinrotationOffset,AlphaMinValue,AlphaMaxValue) values('{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}','{11}')",
                        EscapeSQL(info.decalName), EscapeSQL(info.bodypartName), EscapeSQL(info.style), EscapeSQL(info.maxposOffset), EscapeSQL(info.maxrotationOffset), EscapeSQL(info.maxscaleOffset), EscapeSQL(info.orginPos), EscapeSQL(info.minposOffset), EscapeSQL(info.minscaleOffset), EscapeSQL(info.minrotationOffset), EscapeSQL(info.alphaMinValue), EscapeSQL(info.alphaMaxValue));
                        m_Command.ExecuteNonQuery();
                        SQLDataClose();
                    }
                    else
                    {
                        SQLDataOpenByStyle(styleName);
                        m_Command.CommandText = string.Format(@"update DecalConfig set BodypartName='{0}',Style='{1}',MaxposOffset='{2}',MaxrotationOffset='{3}',Maxscaleoffset='{4}',OrginPos='{5}',MinposOffset='{6}',Minscaleoffset='{7}',MinrotationOffset='{8}',AlphaMinValue='{9}',AlphaMaxValue='{10}' where DecalName='{11}'",
                        EscapeSQL(info.bodypartName), EscapeSQL(info.style), EscapeSQL(info.maxposOffset), EscapeSQL(info.maxrotationOffset), EscapeSQL(info.maxscaleOffset), EscapeSQL(info.orginPos), EscapeSQL(info.minposOffset), EscapeSQL(info.minscaleOffset), EscapeSQL(info.minrotationOffset), EscapeSQL(info.alphaMinValue), EscapeSQL(info.alphaMaxValue), EscapeSQL(info.decalName));
                        m_Command.ExecuteNonQuery();
                        SQLDataClose();
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("SQL异常->" + e);
                    SQLDataClose();
                }
            }
        }

        private bool SQLData_HasDecal(string styleName, XMLDecalInfo info)
        {
            try
            {
                SQLDataOpenByStyle(styleName);
                m_Command.CommandText = string.Format(@"select * from DecalConfig where DecalName ='{0}' ",EscapeSQL(info.decalName));
                SqliteDataReader reader = m_Command.ExecuteReader();

                // True when at least one row has this DecalName. The reader is a local variable,
                // not the shared m_Reader.
                bool hasRead = reader.Read();

                reader.Close();
                SQLDataClose();
                return hasRead;
            }
            catch (Exception e)
            {
                Debug.Log("SQL异常->" + e);
                SQLDataClose();
                return false;
            }
        }
    }
}
