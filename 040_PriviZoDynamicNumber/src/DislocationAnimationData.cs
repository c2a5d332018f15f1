/*
 * Settings holder for one DislocationAnimation: the transform to move, duration, target local Y,
 * ease, direction, the two text objects and the step height used for culling.
 */
using PriviZo.FlyingText3D;
using UnityEngine;

namespace PriviZo.DynamicNumber
{
    internal class DislocationAnimationData
    {
        public  Transform tran;
        public float moveTime;
        public float targetYPosition;
        public DG.Tweening.Ease ease;
        public bool isMoveUp;
        public int showingIndex = 0;
        public int willShowingIndex = 1;
        public TextObjectInfo showingText;
        public TextObjectInfo willShowText;
        public float workHeight;
    }
}
