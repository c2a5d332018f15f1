/*
 * Base for the per-item parsers. It holds the style table, the file data, the page index and the
 * resource directories, all set once by the constructor and then read by subclasses.
 */
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    internal class LOSlideItemParser
    {
        protected Style _style;
        protected SlideFileData _fileData;
        protected int _pageIndex;

        protected string _loVersion = string.Empty;
        protected string _loTempResDir = string.Empty;
        protected string _loBinResDir = string.Empty;
        protected string _parseResSaveDir = string.Empty;

        public LOSlideItemParser(Style style, SlideFileData fileData,int pageIndex,string loTempResDir,string loBinResDir ,string parseResSaveDir, string loVersion)
        {
            _style = style;
            _fileData = fileData;
            _pageIndex = pageIndex;
            _loTempResDir = loTempResDir;
            _loVersion = loVersion;
            _loBinResDir = loBinResDir;
            _parseResSaveDir = parseResSaveDir;
        }
    }
}
