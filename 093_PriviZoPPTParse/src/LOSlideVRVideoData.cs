/*
 * VR video resource item, adding an image path to the resource fields.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideVRVideoData : LOSlideCEFData
    {
        public string imagePath;
    }
}
