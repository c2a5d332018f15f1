/*
 * Page background image item that is always valid and carries its own FillParam.
 */
using System.Xml.Serialization;
using PriviZo.PPTParseRender;

namespace PriviZo.PPTParse
{
	public class LOSlideBackgroundData : LOSlideImageData
	{
        public FillParam fillParam;
        public override bool IsValid { get { return true; } }
	}
}
