/*
 * Stretches a nine-piece framed model laid out as a three-by-three grid of ThreeDSlicerUnit cells,
 * horizontally or vertically. Each method sends the same deltaDis to every assigned cell. Cells in
 * the line being stretched are scaled. Cells on the two outer sides are moved with opposite signs
 * so that they spread apart or close in. The Right and Left variants, and the Up and Down
 * variants, differ only in which outer side gets dir and which gets -dir.
 */
using UnityEngine;
using PriviZo.FlyingText3D;

namespace EffectBackGround.EffectStyle.StaticBackShow9
{
    /// <summary>
    /// 红宝石水晶
    /// </summary>
    public class ThreeDSlicerContent : MonoBehaviour
    {
        /// <summary>
        /// Any of the nine cells may be left unassigned. Every method checks each cell for null
        /// before using it, so a grid with missing pieces still stretches the pieces it has.
        /// </summary>
        public ThreeDSlicerUnit TopLeftObj;
        public ThreeDSlicerUnit TopMiddleObj;
        public ThreeDSlicerUnit TopRightObj;
        public ThreeDSlicerUnit MiddleLeftObj;
        public ThreeDSlicerUnit MiddleObj;//第五个节点拉伸方式特殊，因此需要单独处理
        public ThreeDSlicerUnit MiddleRightObj;
        public ThreeDSlicerUnit BottomLeftObj;
        public ThreeDSlicerUnit BottomMiddleObj;
        public ThreeDSlicerUnit BottomRightObj;

        /// <summary>
        /// The middle column (TopMiddle, Middle, BottomMiddle) is scaled through ScaleByHori. The
        /// right column moves with dir and the left column with -dir. For example, deltaDis 2 and
        /// dir 1 give each right cell MoveByHori(2, 1) and each left cell MoveByHori(2, -1).
        /// </summary>
        public void ScaleByHoriRightDir(float deltaDis, float dir = 1f)
        {
            if (MiddleObj != null)
            {
                MiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (BottomMiddleObj != null)
            {
                BottomMiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (TopMiddleObj != null)
            {
                TopMiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (TopRightObj != null)
            {
                TopRightObj.MoveByHori(deltaDis, dir);
            }
            if (BottomRightObj != null)
            {
                BottomRightObj.MoveByHori(deltaDis, dir);
            }
            if (MiddleRightObj != null)
            {
                MiddleRightObj.MoveByHori(deltaDis, dir);
            }
            if (MiddleLeftObj != null)
            {
                MiddleLeftObj.MoveByHori(deltaDis, -dir);
            }
            if (TopLeftObj != null)
            {
                TopLeftObj.MoveByHori(deltaDis, -dir);
            }
            if (BottomLeftObj != null)
            {
                BottomLeftObj.MoveByHori(deltaDis, -dir);
            }
        }

        /// <summary>
        /// This calls the same cells as ScaleByHoriRightDir, and the middle column's scale call is
        /// unchanged. Only the side signs are swapped: the right column moves with -dir and the
        /// left column with dir.
        /// </summary>
        public void ScaleByHoriLeftDir(float deltaDis, float dir = 1f)
        {
            if (MiddleObj != null)
            {
                MiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (BottomMiddleObj != null)
            {
                BottomMiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (TopMiddleObj != null)
            {
                TopMiddleObj.ScaleByHori(deltaDis, dir);
            }
            if (TopRightObj != null)
            {
                TopRightObj.MoveByHori(deltaDis, -dir);
            }
            if (BottomRightObj != null)
            {
                BottomRightObj.MoveByHori(deltaDis, -dir);
            }
            if (MiddleRightObj != null)
            {
                MiddleRightObj.MoveByHori(deltaDis, -dir);
            }
            if (MiddleLeftObj != null)
            {
                MiddleLeftObj.MoveByHori(deltaDis, dir);
            }
            if (TopLeftObj != null)
            {
                TopLeftObj.MoveByHori(deltaDis, dir);
            }
            if (BottomLeftObj != null)
            {
                BottomLeftObj.MoveByHori(deltaDis, dir);
            }
        }

        /// <summary>
        /// The middle row is stretched. MiddleObj uses ScaleBoxByVer, while its left and right
        /// neighbours use ScaleCylinderByVer. The top row moves with dir and the bottom row with
        /// -dir, including the top and bottom middle cells, which are not scaled here.
        /// </summary>
        public void ScaleByVerUpDir(float deltaDis, float dir = 1f)
        {
            if (MiddleObj != null)
            {
                MiddleObj.ScaleBoxByVer(deltaDis, dir);
            }
            if (MiddleLeftObj != null)
            {
                MiddleLeftObj.ScaleCylinderByVer(deltaDis, dir);
            }
            if (MiddleRightObj != null)
            {
                MiddleRightObj.ScaleCylinderByVer(deltaDis, dir);
            }
            if (TopRightObj != null)
            {
                TopRightObj.MoveByVer(deltaDis, dir);
            }
            if (TopLeftObj != null)
            {
                TopLeftObj.MoveByVer(deltaDis, dir);
            }
            if (TopMiddleObj != null)
            {
                TopMiddleObj.MoveByVer(deltaDis, dir);
            }
            if (BottomRightObj != null)
            {
                BottomRightObj.MoveByVer(deltaDis, -dir);
            }
            if (BottomLeftObj != null)
            {
                BottomLeftObj.MoveByVer(deltaDis, -dir);
            }
            if (BottomMiddleObj != null)
            {
                BottomMiddleObj.MoveByVer(deltaDis, -dir);
            }
        }

        /// <summary>
        /// This mirrors ScaleByVerUpDir. The middle row gets the same scale calls with dir, but the
        /// top row now moves with -dir and the bottom row with dir.
        /// </summary>
        public void ScaleByVerDownDir(float deltaDis, float dir = 1f)
        {
            if (MiddleObj != null)
            {
                MiddleObj.ScaleBoxByVer(deltaDis, dir);
            }
            if (MiddleLeftObj != null)
            {
                MiddleLeftObj.ScaleCylinderByVer(deltaDis, dir);
            }
            if (MiddleRightObj != null)
            {
                MiddleRightObj.ScaleCylinderByVer(deltaDis, dir);
            }
            if (TopRightObj != null)
            {
                TopRightObj.MoveByVer(deltaDis, -dir);
            }
            if (TopLeftObj != null)
            {
                TopLeftObj.MoveByVer(deltaDis, -dir);
            }
            if (TopMiddleObj != null)
            {
                TopMiddleObj.MoveByVer(deltaDis, -dir);
            }
            if (BottomRightObj != null)
            {
                BottomRightObj.MoveByVer(deltaDis, dir);
            }
            if (BottomLeftObj != null)
            {
                BottomLeftObj.MoveByVer(deltaDis, dir);
            }
            if (BottomMiddleObj != null)
            {
                BottomMiddleObj.MoveByVer(deltaDis, dir);
            }
        }
    }
}
