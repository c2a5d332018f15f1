/*
 * Word-art item: a text item adding no fields.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideWordArtData : LOSlideTextData
    {
    }
}
