/*
 * Straight line item: a shape whose constructor sets shapeType to "line", plus start and end
 * coordinates.
 */
using System.Xml.Serialization;

namespace PriviZo.PPTParse
{
	public class LOSlideLineData : LOSlideShapeData
	{
        //线条起点坐标x
        public float startX;
        //线条起点坐标y
        public float startY;
        //线条终点坐标x
        public float endX;
        //线条终点坐标y
        public float endY;

        public LOSlideLineData()
		{
			shapeType = "line";
		}
	}
}
