/*
 * Describes an action type's parameters for an editor. Each instance holds a class name, a nick
 * name and ParamInfo entries keyed by string. Two static tables pair ResType and ParamUIType
 * values with display labels for selection lists.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriviZo.ActionComponent
{
public class TypeConfig
{
    public enum ParamUIType
    {
        NONE,
        TEXT,
        VEC_3,
        VEC_2,
        COLOR,
        RANGLE,
        AUDIO,
		CHECKBOX,
		DROPMENU,
        FONTEDITOR,
    }

    /// <summary>
    /// Pairs one resource type with its display label.
    /// </summary>
    public class ParamTypeInfo
    {
        public ResType m_eResType;
        public string m_strName;

        public ParamTypeInfo(ResType eParamType, string strName)
        {
            m_eResType = eParamType;
            m_strName = strName;
        }
    }


    public class ParamUITypeInfo
    {
        public ParamUIType m_eUIType;
        public string m_strName;

        public ParamUITypeInfo(ParamUIType eUIType, string strName)
        {
            m_eUIType = eUIType;
            m_strName = strName;
        }
    }

    [System.Serializable]
    public class ParamInfo
    {
        public string m_strNickName;
        public ResType m_eResType;
        public string m_strDefaultVal;
        /// <summary>
        /// ui编辑的数据类型
        /// </summary>
        public ParamUIType m_eUIType;
        /// <summary>
        /// By default there is no resource type, an empty default value and a plain text editor.
        /// </summary>
        public ParamInfo(string strNickName, ResType eParamType = ResType.NONE, string strDefaultVal = "", ParamUIType eUIType = ParamUIType.TEXT)
        {
            m_strNickName = strNickName;
            m_strDefaultVal = strDefaultVal;
            m_eResType = eParamType;
            m_eUIType = eUIType;
        }
    }
    public string strClassName;

    /// <summary>
    /// 动作英文名称会写到pptx文件中
    /// </summary>
    public string strNickName;

    /// <summary>
    /// Returns the shared static array itself, so changes to its elements are seen by every caller.
    /// </summary>
    public static ParamTypeInfo[] GetParamTypeInfo
    {
        get
        {
            return arrParamTypeInfo;
        }
    }


    /// <summary>
    /// Also returns the shared static array rather than a copy.
    /// </summary>
    public static ParamUITypeInfo[] GetParamUITypeInfo
    {
        get
        {
            return arrParamUITypeInfo;
        }
    }

    public bool bLoad = true;
    /// <summary>
    /// 初始参数
    /// </summary>
    public Dictionary<string, ParamInfo> dictParamInfo = new Dictionary<string, ParamInfo>();
    /// <summary>
    /// Callers receive the entries in this order, starting with the NONE entry.
    /// </summary>
    public static ParamTypeInfo[] arrParamTypeInfo = new ParamTypeInfo[]
    {
        new ParamTypeInfo(ResType.NONE,"无"),
        new ParamTypeInfo(ResType.BEGIN,"模型"),
        new ParamTypeInfo(ResType.EditorObject,"可编辑物件"),
        new ParamTypeInfo(ResType.Earth_SURFACE,"地表"),
        new ParamTypeInfo(ResType.SKY,"天空"),
        new ParamTypeInfo(ResType.ENV,"env文件"),
        new ParamTypeInfo(ResType.AVATAR_PART,"角色部件"),
        new ParamTypeInfo(ResType.AVATAR_CONFIG_FILE,"角色配置文件"),
        new ParamTypeInfo(ResType.EFFECT,"特效"),
        new ParamTypeInfo(ResType.RES ,"资源"),
        new ParamTypeInfo(ResType.MOVIE ,"视频"),
        new ParamTypeInfo(ResType.AUDIO  ,"音频"),
        new ParamTypeInfo(ResType.TEXTURE,"图片"),
    };

    /// <summary>
    /// One entry for each ParamUIType member, in declaration order, so an entry's position equals
    /// the enum's underlying value, e.g. CHECKBOX sits at index 7.
    /// </summary>
    public static ParamUITypeInfo[] arrParamUITypeInfo = new ParamUITypeInfo[]
    {
        new ParamUITypeInfo(ParamUIType.NONE,"无"),
        new ParamUITypeInfo(ParamUIType.TEXT,"文本"),
        new ParamUITypeInfo(ParamUIType.VEC_3,"VEC_3"),
        new ParamUITypeInfo(ParamUIType.VEC_2,"VEC_2"),
        new ParamUITypeInfo(ParamUIType.COLOR,"颜色"),
        new ParamUITypeInfo(ParamUIType.RANGLE,"范围"),
        new ParamUITypeInfo(ParamUIType.AUDIO ,"音频"),
		new ParamUITypeInfo(ParamUIType.CHECKBOX ,"复选框"),
		new ParamUITypeInfo(ParamUIType.DROPMENU ,"下拉菜单"),
		new ParamUITypeInfo(ParamUIType.FONTEDITOR ,"文字编辑"),
    };

   
}
}
