/*
 * Holds a gradient definition for logging and painting: its type, angle, centre and fill
 * rectangles given as ratios, ordered colour stops, and mirroring.
 */
using System.Collections.Generic;

namespace PriviZo.PPTParseRender
{
    public struct GradientFillParam
    {
        public GradientType gradientType;  //渐变类型。
        public float angle;                //编辑渐变角度
        public PRect centerRect;   //椭圆渐变情况下的中心点信息(比值)
        public PRect titleRect; // dcr（dcr1）：路径相关形状渐变所需，形状的矩形尺寸比例。位于此形状类型为路径渐变之“fillToRect”属性下。
        public List<GradientProp> gradientPropList;//渐变之路
        public MirrorInfo mirrorInfo;

        public override string ToString()
        {
            string proList = "GradientType:" + gradientType;
            string proStr = null;
            if (gradientPropList != null)
            {
                for (int i = 0; i < gradientPropList.Count; i++)
                {
                    // Each stop is followed by a semicolon, and with a null list proStr stays null
                    // and prints as empty.
                    proStr +=  gradientPropList[i] + ";";
                }
            }

            proList += string.Format(",angle:{0},centerRect:{1},titleRect:{2},gradientPropList:{3},mirror:{4}",
                angle, centerRect, titleRect, proStr, mirrorInfo);
            return proList;
        }
    }

    /// <summary>
    /// A single colour stop, which GradientPaintFactory copies into parallel position and colour
    /// arrays.
    /// </summary>
    public struct GradientProp
    {
        public float position; //      pos（pos1）：渐变某停止点的比值。值范围为：0～1。
        public PColor colorInfo; //  color：渐变中某停止点的值。

        public override string ToString()
        {
          return "position:" +  position + ",colorInfo:" + colorInfo;
        }
    }
}
