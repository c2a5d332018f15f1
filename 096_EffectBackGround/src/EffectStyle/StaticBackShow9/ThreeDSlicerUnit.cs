/*
 * Adjusts one slice's local transform by a given delta. The scale methods widen it by the full
 * delta, or make it taller by the full delta for a box or half of it for a cylinder. The move
 * methods shift it sideways or vertically by half of the delta times a direction sign. Each method
 * reads the current local value, adds to one component and writes it back, so repeated calls
 * accumulate. The move methods write only the position, and the scale methods write only the
 * scale.
 */
using UnityEngine;

namespace EffectBackGround.EffectStyle.StaticBackShow9
{
    public class ThreeDSlicerUnit : MonoBehaviour
    {
        /// <summary>
        /// 水平方向缩放 仅改变缩放大小
        /// </summary>
        /// <param name="xScaleDelta"></param>
        /// <param name="dir"></param>
        public void ScaleByHori(float xScaleDelta,float dir=1f)
        {
            Vector3 localScale = transform.localScale;
            Vector3 localPos = transform.localPosition;

            // 横向缩放
            localScale.x += xScaleDelta;
            // localScale is a struct property, so the changed copy has to be assigned back to
            // reach the transform.
            transform.localScale = localScale;
        }

        /// <summary>
        /// 垂直方向缩方--立方体
        /// </summary>
        /// <param name="yScaleDelta"></param>
        /// <param name="dir"></param>
        public void ScaleBoxByVer(float yScaleDelta, float dir = 1f)
        {
            Vector3 localScale = transform.localScale;
            Vector3 localPos = transform.localPosition;

            // 纵向缩放
            localScale.y += yScaleDelta;
            // A box grows by the whole delta, e.g. 0.4 adds 0.4 to the Y scale.
            transform.localScale = localScale;

            float yPosDelta = yScaleDelta * 0.5f;            
            localPos.y += yPosDelta * dir;
        }

        /// <summary>
        /// 垂直方向缩方--圆柱体
        /// </summary>
        /// <param name="yScaleDelta"></param>
        /// <param name="dir"></param>
        public void ScaleCylinderByVer(float yScaleDelta, float dir = 1f)
        {
            Vector3 localScale = transform.localScale;
            Vector3 localPos = transform.localPosition;

            // 纵向缩放
            localScale.y += yScaleDelta* 0.5f;
            transform.localScale = localScale;

            float yPosDelta = yScaleDelta * 0.5f;
            localPos.y += yPosDelta * dir;
        }

        /// <summary>
        /// 水平方向移动
        /// </summary>
        /// <param name="xScaleDelta"></param>
        /// <param name="dir"></param>
        public void MoveByHori(float xScaleDelta, float dir = 1f)
        {
            Vector3 localPos = transform.localPosition;

            // 平均从两侧中下边移动
            float xPosDelta = xScaleDelta;
            // The shift is half of delta times dir: 0.5 with dir 1 gives +0.25, and -0.5 with dir
            // -1 also gives +0.25.
            localPos.x += (xPosDelta * dir)/2;
            transform.localPosition = localPos;
        }
        /// <summary>
        /// 垂直方向移动
        /// </summary>
        /// <param name="yScaleDelta"></param>
        /// <param name="dir"></param>
        public void MoveByVer(float yScaleDelta, float dir = 1f)
        {
            Vector3 localPos = transform.localPosition;

            // 平均从两侧中下边移动
            float yPosDelta = yScaleDelta;
            // This works the same way as the horizontal move, on Y: delta 0.6 with dir 1 raises
            // the slice by 0.3.
            localPos.y += (yPosDelta * dir)/2;
            transform.localPosition = localPos;
        }

    }
}
