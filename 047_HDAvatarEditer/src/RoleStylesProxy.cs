/*
 * Keeps a list of RoleStyle objects, one per style name, and forwards per-style work to the
 * matching one: SQLite connections, deformation configs, XML config documents, common info and
 * resource guid tables. InitRoleStyles must run first; before that roleStyles is null and lookups
 * report an empty store. Most methods find the style through GetRoleStyleByName, which ignores
 * case, and on a miss log a warning and return null, false or nothing. IsExistRoleStyle and
 * GetLocalCategoryPath compare case-sensitively instead, so with a style "Cartoon", "cartoon" is
 * found by the forwarding methods but not by those two.
 */
using System;
using System.Collections.Generic;
using CommonUtility;
using System.Linq;
using System.Xml;
using Mono.Data.Sqlite;
using UnityEngine;

namespace HDAvatarEditer
{
    public class RoleStylesProxy : IRoleStyle
    {
        /// <summary>
        /// Null until the first InitRoleStyles call; later calls append to the same list.
        /// </summary>
        List<RoleStyle> roleStyles = null;

        #region  RoleStyle相关
        /// <summary>
        /// Builds each new RoleStyle with ResEnv and the fixed "LocRes" argument. A null list
        /// returns at once, and a name already present, compared ignoring case, is logged and
        /// skipped, so ["A", "a"] creates only "A".
        /// </summary>
        public void InitRoleStyles(List<string> In_Styles, NDREnv ResEnv)
        {
            if (In_Styles == null || In_Styles.Count < 0)
                return;

            if (roleStyles == null)
                roleStyles = new List<RoleStyle>();

            In_Styles.ForEach(style =>
            {
                RoleStyle style_old = GetRoleStyleByName(style);
                if (style_old == null)
                {
                    roleStyles.Add(new RoleStyle(style, ResEnv, "LocRes"));
                }
                else
                {
                    Debug.Log("已存在该风格：" + style);
                }
            });
        }
        /// <summary>
        /// 根据风格名称返回对应的风格类
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        RoleStyle GetRoleStyleByName(string styleName)
        {
            // Compares using the current culture while ignoring case and returns the first match;
            // when roleStyles is null, ?. skips the whole chain and null is returned.
            RoleStyle style = roleStyles?.Where(a => a.GetRolyStyleName().Equals(styleName, StringComparison.CurrentCultureIgnoreCase))
                                        .ToList()
                                        .FirstOrDefault();
            return style;
        }

        /// <summary>
        /// 判断是否存在某种风格
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public bool IsExistRoleStyle(string styleName)
        {
            // Styles with a null or empty name never match, and the comparison here is ordinal and
            // case-sensitive.
            if (roleStyles == null || roleStyles.Count == 0)
            {
                Debug.LogWarningFormat("多风格信息为空！请先初始化！ ");
                return false;
            }
            return roleStyles.Exists(style =>
            {
                string currentStyleName = style.GetRolyStyleName();
                if (!string.IsNullOrEmpty(currentStyleName)
                    && currentStyleName.Equals(styleName, StringComparison.Ordinal))
                    return true;
                return false;
            });
        }
        /// <summary>
        ///  获取所有初始化的风格名列表
        /// </summary>
        /// <returns></returns>
        public string[] GetRoleStyleNames()
        {
            // Returns null rather than an empty array when no styles exist; null entries in the
            // list are skipped.
            if (roleStyles == null || roleStyles.Count == 0)
            {
                Debug.LogWarningFormat("多风格信息为空！请先初始化！ ");
                return null;
            }

            List<string> retStyles = new List<string>();
            for (int i = 0; i < roleStyles.Count; i++)
            {
                RoleStyle style = roleStyles[i];
                if (style == null)
                    continue;

                string styleName = style.GetRolyStyleName();
                retStyles.AddIfNotExsit(styleName);
            }
            return retStyles.ToArray();
        }
        /// <summary>
        /// 设置某种人物风格是否已经初始化
        /// </summary>
        /// <param name="isInit"></param>
        /// <param name="styleName"></param>
        public void SetRoleStyleInitState(bool isInit, string styleName)
        {
            // An unknown name only logs a warning and changes nothing.
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            style.IsInitStyle = isInit;
        }
        /// <summary>
        ///  获取某种人物风格的初始化状态
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public bool GetRoleStyleInitState(string styleName)
        {
            // An unknown style reads as not initialized and logs nothing, so false does not
            // distinguish a missing style from an uninitialized one.
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
                return false;

            return style.IsInitStyle;
        }
        #endregion

        #region SQL相关
        /// <summary>
        /// 初始化SQLite的数据库连接
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="dataPath"></param>
        public void InitSQLDataConnect(string styleName, string dataPath)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            // dataPath is handed to the style unchanged.
            style.InitSQLDataConnect(dataPath);
        }
        /// <summary>
        ///  获取某种风格的SQL数据库连接实例
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public SqliteConnection GetSQLConnect(string styleName)
        {
            // Returns null for an unknown style, so callers must check before using the
            // connection.
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
            return style.GetSQLConnect();
        }
        #endregion

        #region 基因配置
        /// <summary>
        /// 获取某种风格所有基因配置列表
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public Dictionary<string, DEFORMATIONCONFIG> GetRoleConfigList(string styleName)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
            // The dictionary comes straight from the style; an unknown style gives null.
            return style.GetRoleConfigList();
        }
        /// <summary>
        /// 设置某种风格某种基因配置信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="roleType"></param>
        /// <param name="configInfo"></param>
        public void SetRoleConfig(string styleName, string roleType, DEFORMATIONCONFIG configInfo)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            // An unknown style logs a warning and the config is dropped.
            style.SetRoleConfig(roleType, configInfo);
        }
        /// <summary>
        /// 设置某种风格的人物配置信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="doc"></param>
        public void SetRoleStyleConfig(string styleName, XmlDocument doc)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            style.SetRoleStyleConfig(doc);
        }
        /// <summary>
        /// 设置某种风格的骨骼插值信息
        /// </summary>
        /// <param name="styleName"></param>
        /// <param name="doc"></param>
        public void SetHumanBoneMappingConfig(string styleName, XmlDocument doc)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            style.SetHumanBoneMappingConfig(doc);
        }

        /// <summary>
        /// Forwards the shader XML document; an unknown style logs a warning and drops it.
        /// </summary>
        public void SetShaderConfig(string styleName, XmlDocument doc)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            style.SetShaderConfig(doc);
        }

        public RoleStyleConfig GetRoleStyleConfig(string styleName)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
            return style.GetRoleStyleConfig();
        }

        public DEFORMATIONCONFIG GetRoleConfigByRoleType(string styleName, string roleType)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
            return style.GetRoleConfigByRoleType(roleType);
        }
        #endregion

        #region CommonInfo
        /// <summary>
        /// Null means either an unknown style or a null returned by the style for condition; only
        /// the first case logs a warning.
        /// </summary>
        public CommonInfo? GetRoleCommonInfo(string styleName, string condition)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
            CommonInfo? commoninfo = style.GetCommonInfo(condition);
            return commoninfo;
        }
        public bool SetRoleCommonInfo(string styleName, CommonInfo info)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return false;
            }
            // Passes the style's own result through; false also covers an unknown style.
            return style.SetCommonInfo(info);
        }
        #endregion

        #region 公式资源
        public string GetLocalCategoryPath(string styleName)
        {
            // Uses an ordinal, case-sensitive List.Find with no null check on roleStyles, so
            // InitRoleStyles must have run first; an unmatched name returns null without a
            // warning.
            RoleStyle curRoleStyle = roleStyles.Find(s => s.GetRolyStyleName().Equals(styleName, StringComparison.Ordinal));
            if (curRoleStyle != null)
            {
                return curRoleStyle.LocalCategoryPath.ToString();
            }

            return null;
        }
        public List<string> GetAllLocalCatePaths()
        {
            // Returns every style's category path in list order, or null before initialization.
            return roleStyles?.Select(a => a.LocalCategoryPath)?.ToList();
        }
        public void InitCommonResGuidByLocalJson(string styleName, NDREnv ndrEnv)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return;
            }
            // The environment is passed in on each call rather than taken from the one given to
            // InitRoleStyles.
            style.InitCommonResGuidByLocalJson(ndrEnv);
        }
        public Dictionary<CONFIGTYPE, List<ResId>> GetCommonResGuid(string styleName)
        {
            RoleStyle style = GetRoleStyleByName(styleName);
            if (style == null)
            {
                Debug.LogWarningFormat("不存在该风格 {0} ！请检查！", styleName);
                return null;
            }
           // The resource ids grouped by CONFIGTYPE come straight from the style; an unknown style
           // gives null.
           return  style.GetCommonResGuid();
        }
        #endregion
    }
}
