/*
 * Exercise resource item; it adds no fields to LOSlideCEFData.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
    public class LOSlideExercisesData : LOSlideCEFData
    {
    }
}
