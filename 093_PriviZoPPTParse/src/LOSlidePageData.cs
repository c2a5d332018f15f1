/*
 * A parsed slide page: page, style and master names, a page-level NdE3dStr and a FillParam, added
 * to SlidePageData's items and animations.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
    public class LOSlidePageData : SlidePageData
    {
        // 页面名称
        public string pageName;
        // 页面的样式名称
        public string styleName;
        // 页面的主页的名称
        public string masterPageName;
        //页面级别的e3d
        public string NdE3dStr;
        public FillParam fillParam;
    }
}
