/*
 * Text box item with the same fields as a shape, under its own type.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideTextData : LOSlideShapeData
	{
	}
}
