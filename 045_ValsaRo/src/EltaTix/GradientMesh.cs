/*
 * UI mesh effect that colours a graphic's vertices with a linear gradient from startColor to
 * endColor at a given angle. ModifyMesh copies the vertices and finds their bounding box.
 * CalcLinearGradientColorData then returns a line through one corner of the box and the distance
 * from it to the opposite corner. Each vertex colour is set by its distance from that line divided
 * by that maximum. Angle360 first wraps the angle into [0, 360).
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using SylaTec;
using MathfHelper = PriviZo.FlyingText3D.MathfHelper;

namespace EltaTix
{
    /// <summary>
    /// Image渐变Mesh效果
    /// </summary>
    internal class GradientMesh : BaseMeshEffect
    {
        /// <summary>
        /// Gradient direction in degrees, and any value is wrapped into [0, 360) before use.
        /// </summary>
        public float angle = 0;
        /// <summary>
        /// 渐变开始颜色
        /// </summary>
        public Color startColor = Color.white;

        /// <summary>
        /// 渐变结束颜色
        /// </summary>
        public Color endColor = Color.white;

        /// <summary>
        /// 修改Image顶点数据
        /// </summary>
        /// <param name="vh">Image在重绘时获取的顶点辅助信息</param>
        public override void ModifyMesh(VertexHelper vh)
        {
            //未激活状态不进行后续处理
            if (!IsActive())
                return;
            //获取Image顶点数
            var currentVertexCount = vh.currentVertCount;
            //待渲染顶点数无效时不进行后续处理（图片为空时引发的逻辑）
            if (currentVertexCount == 0)
                return;

            //只能通过VertexHelper访问需要修改的Image的Mesh信息
            List<UIVertex> uiVertexList = new List<UIVertex>();
            // Vertices are copied first because the box bounds must be known before any colour is
            // set.
            for (int i = 0; i < currentVertexCount; i++)
            {
                UIVertex uiVertex = new UIVertex();
                vh.PopulateUIVertex(ref uiVertex, i);
                uiVertexList.Add(uiVertex);
            }

            //用UIVertex的position获取渐变的最小点坐标和最大点坐标 -> 【利用小技巧-用Linq替代遍历，达到筛选目的】
            float minX = uiVertexList.Min(x => x.position.x);
            float maxX = uiVertexList.Max(x => x.position.x);

            float minY = uiVertexList.Min(x => x.position.y);
            float maxY = uiVertexList.Max(x => x.position.y);

            //根据渐变角度获取渐变数据
            Vector3 startPointInFrame;
            Vector3 endPointInFrame;
            float gradientMaxDistance;
            CalcLinearGradientColorData(maxX - minX, maxY - minY, angle, out startPointInFrame, out endPointInFrame, out gradientMaxDistance);

            //遍历Image顶点，修改顶点颜色
            for (int j = 0; j < currentVertexCount; j++)
            {
                var uiVertex = uiVertexList[j];
                // The vertex is shifted into box-local coordinates to match the line points. The
                // ratio is 0 on the start line and 1 at the opposite corner.
                var distance = MathfHelper.DisPoint2Line(new Vector3(uiVertex.position.x - minX, uiVertex.position.y - minY),
                    startPointInFrame, endPointInFrame) / gradientMaxDistance;
                // Lerp clamps the ratio into 0..1, so the result always lies between the two
                // colours.
                uiVertex.color = Color32.Lerp(startColor, endColor, distance);
                vh.SetUIVertex(uiVertex, j);
            }
        }
        
        /// <summary>
        /// 根据渐变角度计算渐变数据
        /// </summary>
        /// <param name="areaWidth">Image宽度</param>
        /// <param name="areaHeight">Image高度</param>
        /// <param name="angle">渐变角度</param>
        /// <param name="v1">渐变开始点坐标</param>
        /// <param name="v2">渐变结束点坐标</param>
        /// <param name="gradientMaxDistance">渐变最大距离，即开始点和结束点之间的距离</param>
        //根据三角函数，求出：渐变线开始点和结束点 -> 【v1，v2】
        static void CalcLinearGradientColorData(float areaWidth, float areaHeight, float angle,
            out Vector3 v1, out Vector3 v2, out float gradientMaxDistance)
        {
            angle = Angle360(angle);
            v1 = new Vector3();
            v2 = new Vector3();
            gradientMaxDistance = 1.0f;
            // Each quadrant anchors the line at a box corner and tilts it by the tangent of the
            // angle within that quadrant. For a 100 by 50 box, angle 0 gives v1 (0,50) and v2
            // (0,0), the left edge, with a maximum distance of 100, so colour runs left to right.
            // Angle 90 gives v1 (100,50) and v2 (0,50), the top edge, with a maximum of 50, so
            // colour runs top to bottom.
            if (angle < 90f)
            {
                v1 = new Vector3(0, areaHeight);
                v2 = new Vector3(-Mathf.Tan(angle * Mathf.Deg2Rad) * areaHeight, 0);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(areaWidth, 0), v1, v2);
            }
            else if (angle < 180f)
            {
                v1 = new Vector3(areaWidth, areaHeight);
                v2 = new Vector3(0, areaHeight + Mathf.Tan((angle - 90f) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(0, 0), v1, v2);
            }
            else if (angle < 270f)
            {
                v1 = new Vector3(areaWidth, 0);
                v2 = new Vector3(areaWidth + Mathf.Tan((angle - 180f) * Mathf.Deg2Rad) * areaHeight, areaHeight);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(0, areaHeight), v1, v2);
            }
            else if (angle < 360f)
            {
                v1 = new Vector3(0, 0);
                v2 = new Vector3(areaWidth, -Mathf.Tan((angle - 270f) * Mathf.Deg2Rad) * areaWidth);
                gradientMaxDistance = MathfHelper.DisPoint2Line(new Vector3(areaWidth, areaHeight), v1, v2);
            }
        }

        static float Angle360(float angle)
        {
            // One 360 step is added or removed and the function recurses until the angle is in
            // range. For example, -800 becomes -440, then -80, then 280.
            if (angle < 0)
            {
                angle = angle + 360;
            }
            else if (angle >= 360)
            {
                angle = angle - 360;
            }
            if (angle >= 0 && angle < 360)
            {
                return angle;
            }

            return Angle360(angle);
        }
    }
}
