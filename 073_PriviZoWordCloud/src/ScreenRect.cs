/*
 * Eight screen-space handle points of a rectangle plus the offset already applied to them, with
 * size and centre derived from those points.
 */
using UnityEngine;
namespace PriviZo.WordCloud
{
    struct ScreenRect
    {
        public Vector2 upperLeft;
        public Vector2 upperCenter;
        public Vector2 upperRight;
        public Vector2 middleLeft;
        public Vector2 middleRight;
        public Vector2 lowerLeft;
        public Vector2 lowerCenter;
        public Vector2 lowerRight;
        public Vector2 offset;

        public float width
        {
            get { return upperRight.x - middleLeft.x; }
        }


        /// <summary>
        /// Positive when upperCenter lies above lowerCenter, as screen y grows upward.
        /// </summary>
        public float height
        {
            get { return upperCenter.y - lowerCenter.y; }
        }

        public Vector2 middleCenter
        {
            get { return (upperCenter + lowerCenter) * 0.5f; }
        }
    }
}
