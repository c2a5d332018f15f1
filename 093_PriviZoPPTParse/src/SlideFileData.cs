/*
 * Result of parsing one presentation file: its identity, page counts, default fonts, pages keyed
 * by int and a cache of image MD5 strings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    /// <summary>
    /// Both dictionaries start empty; adding an existing key with Add throws.
    /// </summary>
    public class SlideFileData
    {
        // 文件名称
        public string fileName;
        // 文件类型
        public ParseFileType parseFileType;
        // 文件路径
        public string filePath;
        // 文件总页数
        public int pageNum;
        // 解析的页数索引
        public int parsePageIndex;
        // 英文字体名称
        public string usFontName;
        // 中文字体名称
        public string cnFontName;
        // 幻灯片页数据
        public Dictionary<int, SlidePageData> filePageDic = new Dictionary<int, SlidePageData>();
        // 文件中的Md5 缓存
        public Dictionary<string, string> imageMd5Dic = new Dictionary<string, string>();
    }
}
