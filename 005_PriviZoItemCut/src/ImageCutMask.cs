/*
 * Computes limits for a crop frame laid over a picture: how far the frame may be stretched from a
 * given drag handle, and where its parent would sit with each corner on the picture's matching
 * corner. Init must run first, because it caches the cut data, the picture's Graphic and the
 * frame's SVG image, and every later calculation reads them. The max-limit path projects both
 * rectangles' corners to screen pixels, measures perpendicular distances from frame corners to
 * picture edge lines, and converts the results back to picture units. The move-limit path maps
 * corners into the picture's local space instead. Both write into the shared _cutBorder struct,
 * which is read through CutBorder.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SVGImporter;
using BasicOperation;
using PriviZo.CutModuleLog;

namespace PriviZo.ItemCut
{
    using GizmoOperateDirection = PriviZo.Form.GizmoOperateDirection;
    /// <summary>
    /// Works out how far the crop frame (_cutSvgImg) may be stretched or moved while staying inside
    /// the picture (_image, the item's Graphic). Results go into _cutBorder in picture-local units.
    /// </summary>
    public class ImageCutMask : MonoBehaviour
    {
        /// <summary>
        /// A snapshot of the limits. Because this is a struct, CutBorder hands out a copy, so
        /// changes a caller makes to it never reach _cutBorder.
        /// </summary>
        public struct CutBorderInfo
        {
            /// <summary>
            /// Only CaculateCutMaskMoveLimit sets these, with one value per corner: Bl, Tl, Tr and
            /// Br.
            /// </summary>
            public Vector2 moveCriticalValue_Bl;
            public Vector2 moveCriticalValue_Tl;
            public Vector2 moveCriticalValue_Tr;
            public Vector2 moveCriticalValue_Br;
            /// <summary>
            /// Within this class, these two flags are only ever reset to false, by InitCrossState.
            /// </summary>
            public bool widthInMinLimit;
            public bool heigtInMinLimit;
            /// <summary>
            /// The max-limit calculation writes these in picture units as whole numbers. They keep
            /// their old values when that calculation clears canScale instead.
            /// </summary>
            public float widthMaxValue;
            public float heightMaxValue;
            /// <summary>
            /// Init and CaculateMinLimited copy these from
            /// ImageCutManager.Instance.CutLimitImageSize.
            /// </summary>
            public float minHeightValue;
            public float minWidthValue;
            /// <summary>
            /// Cleared when the picture's on-screen size already equals the minimum size limit.
            /// </summary>
            public bool canScale;
            /// <summary>
            /// Runs at the start of every max-limit calculation. canScale therefore starts as true
            /// each time, and only the minimum-size check can turn it off.
            /// </summary>
            public void InitCrossState()
            {
                this.widthInMinLimit = false;
                this.heigtInMinLimit = false;
                this.canScale = true;
            }
        }
        public enum MinType
        {
            H,
            W
        }
        /// <summary>
        /// GetScaleType returns only e_Free or e_InProportion and never produces e_None.
        /// </summary>
        public enum ScaleType
        {
            e_None,
            e_Free,
            e_InProportion
        }
        CutItemShape2D _cutShape;
        PriviZo.ItemCut.ItemImgCutData _cutData;
        /// <summary>
        /// Filled once. Later Init calls keep the first frame image found.
        /// </summary>
        private SVGImage _cutSvgImg = null;
        private Graphic _image;

        /// <summary>
        /// Init chooses this from the shape: W when its width is at most its height, so a 100 by
        /// 100 shape gives W.
        /// </summary>
        private MinType _minType;
        private CutBorderInfo _cutBorder;

        private Transform rightExpandDlg = null;
        public CutBorderInfo CutBorder
        {
            get { return _cutBorder; }
        }
        /// <summary>
        /// Call this before any other method, since all of them read the fields set here.
        /// _cutBorder is rebuilt from scratch, which drops any earlier max and move limits.
        /// </summary>
        public void Init(PriviZo.ItemCut.ItemImgCutData cutData, CutItemShape2D cutShape)
        {
            _cutData = cutData;
            _cutShape = cutShape;
            _image = cutData.TransModel.GetComponent<Graphic>();
            // The lookup only happens while the field is null, so a frame image found by an
            // earlier Init survives a later call with a different shape.
            if (_cutSvgImg == null)
                _cutSvgImg = _cutShape.Root.GetComponentInChildren<SVGImageContent>();
            _minType = _cutShape.Width <= _cutShape.Height ? MinType.W : MinType.H;
            _cutBorder = new CutBorderInfo();
            _cutBorder.minWidthValue = ImageCutManager.Instance.CutLimitImageSize.x;
            _cutBorder.minHeightValue = ImageCutManager.Instance.CutLimitImageSize.y;
        }

        /// <summary>
        /// Returns true exactly when GetScaleType returns e_Free. The InProportion and ByShape
        /// modes tie the sides together, so a single side cannot move alone.
        /// </summary>
        public bool CanAdjustSide()
        {
            if (_cutData.CutMode == ImageCutMode.InProportion ||
                _cutData.CutMode == ImageCutMode.ByShape)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 计算最大拉伸宽高
        /// </summary>
        /// <param name="gizmoBallObj"></param>
        public void CaculateMaxLimited(GameObject gizmoBallObj)
        {
            // The gizmo ball's name selects the handle. The frame is passed first and the picture
            // second.
            CaculateBorderMaxValue(_cutSvgImg.rectTransform, _image.rectTransform, gizmoBallObj);
        }
        /// <summary>
        /// Refreshes only the minimum sizes. A change to CutLimitImageSize made after Init
        /// therefore takes effect without touching the max or move limits.
        /// </summary>
        public void CaculateMinLimited()
        {
            _cutBorder.minWidthValue = ImageCutManager.Instance.CutLimitImageSize.x;
            _cutBorder.minHeightValue = ImageCutManager.Instance.CutLimitImageSize.y;
        }
        /// <summary>
        /// ByShape is handled like InProportion, so shaped cuts keep their ratio while being
        /// stretched.
        /// </summary>
        public ScaleType GetScaleType()
        {
            if (_cutData.CutMode == ImageCutMode.InProportion
                || _cutData.CutMode == ImageCutMode.ByShape)
            {
                return ScaleType.e_InProportion;
            }
            else
                return ScaleType.e_Free;
        }
        ///以y轴为基准获得比例最大值，然后得出宽度
        public float GetReultXValue(float yValue)
        {
            // Returns the width for a given height under the current ratio. For example, 4:3 with
            // height 300 gives 400, and 16:9 with height 90 gives 160. InOriginImage uses the
            // picture's own ImgWidth/ImgHeight. Any ratio not listed returns 0.
            CutProportionType proportion = _cutData.CutProportion;
            float result = 0;
            switch (proportion)
            {
                case CutProportionType.InFourByThree:
                    result = yValue * 4.0f / 3.0f;
                    break;
                case CutProportionType.InOneByOne:
                    result = yValue;
                    break;
                case CutProportionType.InOriginImage:
                    result = yValue * _cutData.ImgWidth / _cutData.ImgHeight;
                    break;
                case CutProportionType.InSixteenByNine:
                    result = yValue * 16.0f / 9.0f;
                    break;
            }
            return result;
        }

        ///以y轴为基准获得比例最大值，然后得出宽高
        public Vector3 GetUpDirection(Vector3 upDir, bool enlarge = true)
        {
            // With enlarge, the up vector is shortened to fit the ratio while GetRightDirection
            // keeps the right vector unchanged. Without enlarge, the up vector stays and the right
            // vector is lengthened. Either way, equal-length inputs come out in width:height
            // proportion: for 4:3, up 0.75 with right 1, or up 1 with right 1.33.
            Vector3 resultDir = Vector3.zero;
            switch (_cutData.CutProportion)
            {
                case CutProportionType.InFourByThree:
                    resultDir = enlarge ? upDir * 3.0f / 4.0f : upDir;
                    break;
                case CutProportionType.InOneByOne:
                    resultDir = upDir;
                    break;
                case CutProportionType.InOriginImage:
                    // Only a landscape picture shortens the up vector. A portrait or square
                    // picture keeps it, and the ratio comes from GetRightDirection alone.
                    if (_cutData.ImgWidth > _cutData.ImgHeight)
                    {
                        resultDir = enlarge ? upDir * _cutData.ImgHeight / _cutData.ImgWidth : upDir;
                    }
                    else
                    {
                        resultDir = upDir;
                    }

                    break;
                case CutProportionType.InSixteenByNine:
                    resultDir = enlarge ? upDir * 9.0f / 16.0f : upDir;
                    break;
            }
            return resultDir;
        }
        public Vector3 GetRightDirection(Vector3 rightDir, bool enlarge = true)
        {
            // Any ratio not listed returns Vector3.zero.
            Vector3 resultDir = Vector3.zero;
            switch (_cutData.CutProportion)
            {
                case CutProportionType.InFourByThree:
                    resultDir = enlarge ? rightDir : rightDir * 4.0f / 3.0f;
                    break;
                case CutProportionType.InOneByOne:
                    resultDir = rightDir;
                    break;
                case CutProportionType.InOriginImage:
                    if (_cutData.ImgWidth > _cutData.ImgHeight)
                    {
                        resultDir = enlarge ? rightDir : rightDir * _cutData.ImgWidth / _cutData.ImgHeight;
                    }
                    else
                    {
                        // For a portrait or square picture, the right vector is scaled by
                        // ImgWidth/ImgHeight whatever enlarge is. A 300 by 600 picture, for
                        // example, halves it.
                        resultDir = rightDir * _cutData.ImgWidth / _cutData.ImgHeight;
                    }
                    break;
                case CutProportionType.InSixteenByNine:
                    resultDir = enlarge ? rightDir : rightDir * 16.0f / 9.0f;
                    break;
            }
            return resultDir;
        }
        ///以x轴为基准获得比例最大值，然后得出高度
        public float GetReultYValue(float xValue)
        {
            // The inverse of GetReultXValue: returns the height for a given width, so 4:3 with
            // width 400 gives 300. The proportional cases of the max-limit calculation switch
            // between these two methods whenever they clamp one side.
            CutProportionType proportion = _cutData.CutProportion;
            float result = 0;
            switch (proportion)
            {
                case CutProportionType.InFourByThree:
                    result = xValue * 3.0f / 4.0f;
                    break;
                case CutProportionType.InOneByOne:
                    result = xValue;
                    break;
                case CutProportionType.InOriginImage:
                    result = xValue * _cutData.ImgHeight / _cutData.ImgWidth;
                    break;
                case CutProportionType.InSixteenByNine:
                    result = xValue * 9.0f / 16.0f;
                    break;
            }
            return result;
        }
        /// <summary>
        /// 拖拽左下,左上,右上,右下标是当前鼠标的拖拽点，非自动调整边界
        /// </summary>
        /// <param name="dragDirection"></param>
        public void CaculateDragBorderOfMax(GizmoOperateDirection dragDirection)
        {
            RectTransform rectTrans1 = _cutSvgImg.rectTransform;
            RectTransform rectTrans2 = _image.rectTransform;
        }

        /// <summary>
        /// rectTrans1 is the crop frame and rectTrans2 the picture. GetWorldCorners fills
        /// bottom-left, top-left, top-right, bottom-right, and every index below relies on that
        /// order.
        /// </summary>
        private void CaculateBorderMaxValue(RectTransform rectTrans1, RectTransform rectTrans2, GameObject gizmoBallObj)
        {
            _cutBorder.InitCrossState();

            // Screen points here come from CameraManager's camera, whereas
            // CaculateCutMaskMoveLimit projects with Camera.main.
            Camera cam = CameraManager.Instance.MainCam;

            Vector3[] corners1 = new Vector3[4];
            rectTrans1.GetWorldCorners(corners1);
            Vector2 a1 = RectTransformUtility.WorldToScreenPoint(cam, corners1[0]); //左下
            Vector2 a2 = RectTransformUtility.WorldToScreenPoint(cam, corners1[1]); //左上
            Vector2 a3 = RectTransformUtility.WorldToScreenPoint(cam, corners1[2]); //右上
            Vector2 a4 = RectTransformUtility.WorldToScreenPoint(cam, corners1[3]); //右下

            Vector3[] corners2 = new Vector3[4];
            rectTrans2.GetWorldCorners(corners2);
            Vector2 b1 = RectTransformUtility.WorldToScreenPoint(cam, corners2[0]); //左下
            Vector2 b2 = RectTransformUtility.WorldToScreenPoint(cam, corners2[1]); //左上
            Vector2 b3 = RectTransformUtility.WorldToScreenPoint(cam, corners2[2]); //右上
            Vector2 b4 = RectTransformUtility.WorldToScreenPoint(cam, corners2[3]); //右下

            // b3 - b1 runs from the picture's bottom-left to its top-right corner on screen. It
            // equals width and height only while the picture is not rotated.
            Vector2 v2FourPoint1 = b3 - b1;
            // If the picture is already at the minimum size in screen pixels, scaling is blocked.
            // The max values are left as the last calculation set them.
            if (Mathf.RoundToInt(v2FourPoint1.x) == ImageCutManager.Instance.CutLimitImageSize.x &&
                Mathf.RoundToInt(v2FourPoint1.y) == ImageCutManager.Instance.CutLimitImageSize.y)
            {
                // Both axes must round exactly to the limit. A picture 100.4 by 99.6 pixels on
                // screen matches a 100 by 100 limit, but one of 101 by 100 does not.
                _cutBorder.canScale = false;
            }
            else
            {
                // The picture corners go in as imgPoints and the frame corners as maskPoints.
                CaculateBorderMaxValue(new Vector2[] { b1, b2, b3, b4 }, new Vector2[] { a1, a2, a3, a4 }, gizmoBallObj, rectTrans2.sizeDelta);
            }
        }
        /// <summary>
        /// All distances are perpendicular distances from a corner to an edge line, so they stay
        /// correct when the picture is rotated. imgWidth/imgHeight measure the picture and
        /// maskWidth/maskHeight the frame, all in screen pixels.
        /// </summary>
        private void CaculateBorderMaxValue(Vector2[] imgPoints, Vector2[] maskPoints, GameObject gizmoBallObj, Vector2 maskSizeDelta)
        {
            // imgWidth is the distance from the bottom-right corner to the left edge line, and
            // imgHeight is the distance from the bottom-left corner to the top edge line. These
            // give the true side lengths even when the picture is rotated.
            float imgWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], imgPoints[3]);
            float imgHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], imgPoints[0]);
            float resultHeight = 0;
            float resultWidth = 0;
            float maskWidth = DistanceOfPointToVector(maskPoints[0], maskPoints[1], maskPoints[3]);
            float maskHeight = DistanceOfPointToVector(maskPoints[1], maskPoints[2], maskPoints[0]);
            // The ball's name selects the case below. A name not listed leaves both results at 0,
            // so both max values come out as 0.
            string objName = gizmoBallObj.name;

            ScaleType type = GetScaleType();
            //计算自由拉伸
            if (type == ScaleType.e_Free)
            {
                // Free stretching measures two independent distances from frame corners to picture
                // edge lines. Balls 0, 1 and 5 share the same pair, as do 2 and 7, and 3 and 4;
                // only 6 has its own.
                switch (objName)
                {
                    case "Dragball0":
                        // The height limit is the distance from the frame's bottom-left corner to
                        // the picture's top edge line. The width limit is the distance from the
                        // frame's bottom-right corner to the picture's left edge line.
                        resultHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);
                        resultWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);
                        break;
                    case "Dragball2":
                        resultHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);
                        resultWidth = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[0]);
                        break;
                    case "Dragball4":
                        resultHeight = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[1]);
                        resultWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);
                        break;
                    case "Dragball6":
                        resultHeight = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[2]);
                        resultWidth = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[0]);
                        break;
                    case "Dragball5":
                        resultHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);
                        resultWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);
                        break;
                    case "Dragball1":
                        resultHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);
                        resultWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);
                        break;
                    case "Dragball7":
                        resultHeight = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);
                        resultWidth = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[0]);
                        break;
                    case "Dragball3":
                        resultHeight = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[1]);
                        resultWidth = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);
                        break;
                }
            }
            else
            {
                // In proportional mode, one distance sets a side and the ratio gives the other. If
                // the derived side would exceed its own distance, it is clamped and the first side
                // is recomputed from it, so the ratio holds and both limits fit.
                switch (objName)
                {
                    case "Dragball0": //左下长
                        float leftDis = DistanceOfPointToVector(imgPoints[1], imgPoints[0], maskPoints[3]);
                        float upDis = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);

                        // Example at 4:3 with leftDis 400 and upDis 250: the derived height of 300
                        // exceeds 250, so the height becomes 250 and the width 333.3.
                        resultWidth = leftDis;
                        resultHeight = GetReultYValue(leftDis);
                        if (resultHeight > upDis)
                        {
                            resultHeight = upDis;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                    case "Dragball5": //1 & 3接近于0的距离决定扩展
                        float rightDis5 = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[1]);
                        float upDis5 = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[0]);
                        float leftDis5 = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);

                        // Gaps of 1 pixel or less count as 0, so a frame already touching an edge
                        // allows no growth from that gap.
                        rightDis5 = rightDis5 > 1 ? rightDis5 : 0;
                        upDis5 = upDis5 > 1 ? upDis5 : 0;

                        // The height is twice the smaller gap plus the picture's height. With gaps
                        // 30 and 0.6 and imgHeight 300, the 0.6 becomes 0, giving 300. At 4:3 the
                        // width is then 400; if leftDis5 is 350, the width is cut to 350 and the
                        // height becomes 262.5.
                        resultHeight = Mathf.Min(rightDis5, upDis5) * 2 + imgHeight;
                        resultWidth = GetReultXValue(resultHeight);
                        if (resultWidth > leftDis5)
                        {
                            resultWidth = leftDis5;
                            resultHeight = GetReultYValue(resultWidth);
                        }
                        break;
                    case "Dragball2": //左上
                        float downDis = DistanceOfPointToVector(imgPoints[3], imgPoints[2], maskPoints[0]);
                        float rightDis = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);

                        resultWidth = downDis;
                        resultHeight = GetReultYValue(downDis);
                        if (resultHeight > rightDis)
                        {
                            resultHeight = rightDis;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                    case "Dragball7"://0 & 2接近于0的距离决定扩展
                        float rightDis7 = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[1]);
                        float upDis7 = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[0]);
                        float downDis7 = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[0]);

                        rightDis7 = rightDis7 > 1 ? rightDis7 : 0;
                        upDis7 = upDis7 > 1 ? upDis7 : 0;

                        // Follows the same rule as Dragball5, except that downDis7 caps the width.
                        resultHeight = Mathf.Min(rightDis7, upDis7) * 2 + imgHeight;
                        resultWidth = GetReultXValue(resultHeight);
                        if (resultWidth > downDis7)
                        {
                            resultWidth = downDis7;
                            resultHeight = GetReultYValue(resultWidth);
                        }
                        break;
                    case "Dragball6": //右上
                        float downDis2 = DistanceOfPointToVector(imgPoints[3], imgPoints[2], maskPoints[1]);
                        float leftDis2 = DistanceOfPointToVector(imgPoints[0], imgPoints[3], maskPoints[1]);

                        resultWidth = downDis2;
                        resultHeight = GetReultYValue(downDis2);
                        if (resultHeight > leftDis2)
                        {
                            resultHeight = leftDis2;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                    case "Dragball4":  //右下
                        float leftDis4 = DistanceOfPointToVector(imgPoints[0], imgPoints[3], maskPoints[1]);
                        float upDis4 = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[3]);

                        resultWidth = upDis4;
                        resultHeight = GetReultYValue(upDis4);
                        if (resultHeight > leftDis4)
                        {
                            resultHeight = leftDis4;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                    case "Dragball3": //0 & 2接近于0的距离决定扩展
                        float rightDis3 = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[0]);
                        float downDis3 = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[3]);
                        float leftDis3 = DistanceOfPointToVector(imgPoints[3], imgPoints[0], maskPoints[1]);

                        // Here the width is grown from the picture's width and the height is
                        // derived from it, the reverse of balls 5 and 7.
                        rightDis3 = rightDis3 > 1 ? rightDis3 : 0;
                        downDis3 = downDis3 > 1 ? downDis3 : 0;

                        resultWidth = Mathf.Min(downDis3, rightDis3) * 2 + imgWidth;
                        resultHeight = GetReultYValue(resultWidth);
                        if (resultHeight > leftDis3)
                        {
                            resultHeight = leftDis3;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                    case "Dragball1": //0 & 2接近于0的距离决定扩展
                        float upDis1 = DistanceOfPointToVector(imgPoints[0], imgPoints[1], maskPoints[0]);
                        float downDis1 = DistanceOfPointToVector(imgPoints[2], imgPoints[3], maskPoints[3]);
                        float rightDis1 = DistanceOfPointToVector(imgPoints[1], imgPoints[2], maskPoints[0]);

                        // Follows the same pattern as Dragball3, except that rightDis1 caps the
                        // height.
                        upDis1 = upDis1 > 1 ? upDis1 : 0;
                        downDis1 = downDis1 > 1 ? downDis1 : 0;

                        resultWidth = Mathf.Min(downDis1, upDis1) * 2 + imgWidth;
                        resultHeight = GetReultYValue(resultWidth);
                        if (resultHeight > rightDis1)
                        {
                            resultHeight = rightDis1;
                            resultWidth = GetReultXValue(resultHeight);
                        }
                        break;
                }
            }
            // Converts screen pixels to picture units through the picture's own pixels-per-unit.
            // Example: sizeDelta.x 200 shown 400 px wide, resultWidth 500 px, gives 250. The
            // result is then rounded down.
            _cutBorder.widthMaxValue = maskSizeDelta.x * resultWidth / imgWidth;
            _cutBorder.heightMaxValue = maskSizeDelta.y * resultHeight / imgHeight;
            // The two values are floored separately, so in proportional mode the pair can sit
            // slightly off the ratio: 333.3 and 250 become 333 and 250.
            _cutBorder.widthMaxValue = Mathf.FloorToInt(_cutBorder.widthMaxValue);
            _cutBorder.heightMaxValue = Mathf.FloorToInt(_cutBorder.heightMaxValue);
            LogHelper.Log("widthMaxValue*" + _cutBorder.widthMaxValue + " heightMaxValue:" + _cutBorder.heightMaxValue, LogHelper.LogType.Info);
        }

        /// <summary>
        /// Returns the perpendicular distance from p to the infinite line through startPoint and
        /// endPoint, not to the segment between them. For the line (0,0)-(0,10) and p at (3,5), A
        /// is 10, B 0 and C 0, giving |30|/10 = 3. The sign is dropped, so points on either side
        /// give positive values. If the two points coincide, the divisor is 0 and the float result
        /// is NaN or infinity rather than an exception.
        /// </summary>
        private float DistanceOfPointToVector(Vector2 startPoint, Vector2 endPoint, Vector2 p)
        {
            //by 点与直线关系 一般式：Ax+By+C=0，A=y2-y1,B=x1-x2,C=x2*y1-x1*y2
            float A = endPoint.y - startPoint.y;
            float B = startPoint.x - endPoint.x;
            float C = endPoint.x * startPoint.y - startPoint.x * endPoint.y;
            float ABS = Mathf.Sqrt(A * A + B * B);
            float distance = Mathf.Abs((A * p.x + B * p.y + C) / ABS);
            return distance;
        }
        /// <summary>
        /// For each corner, the anchored position of the frame's parent at which its corner would
        /// meet the matching picture corner. Example: anchoredPosition (0,0), frame bottom-left
        /// (-50,-40), parent bottom-left (-100,-80) gives (50,40).
        /// </summary>
        public void CaculateCutMaskMoveLimit()
        {
            // Despite its name, maskRectTrans is the picture. Its corners become a1 to a4, and the
            // frame parent's corners become b1 to b4.
            RectTransform maskRectTrans = _image.rectTransform;
            // The frame's parent is measured here, not the frame itself, because the parent is
            // the one whose anchoredPosition is used.
            RectTransform rectTrans1 = _cutSvgImg.transform.parent.GetComponent<RectTransform>();

            Vector3[] corners1 = new Vector3[4];
            maskRectTrans.GetWorldCorners(corners1);
            Vector2 a1 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners1[0]); //左下
            Vector2 a2 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners1[1]); //左上
            Vector2 a3 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners1[2]); //右上
            Vector2 a4 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners1[3]); //右下

            Vector3[] corners2 = new Vector3[4];
            rectTrans1.GetWorldCorners(corners2);
            Vector2 b1 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners2[0]); //左下
            Vector2 b2 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners2[1]); //左上
            Vector2 b3 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners2[2]); //右上
            Vector2 b4 = RectTransformUtility.WorldToScreenPoint(Camera.main, corners2[3]); //右下
            // Both sets of corners are mapped into the picture's local space, so the corner
            // differences are in picture units, not screen pixels.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, a1, Camera.main, out a1);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, a2, Camera.main, out a2);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, a3, Camera.main, out a3);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, a4, Camera.main, out a4);

            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, b1, Camera.main, out b1);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, b2, Camera.main, out b2);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, b3, Camera.main, out b3);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(maskRectTrans, b4, Camera.main, out b4);
            // Bl and Br take corner indices 0 and 3, and Tl and Tr take 1 and 2, following the
            // GetWorldCorners order.
            _cutBorder.moveCriticalValue_Bl = rectTrans1.anchoredPosition + a1 - b1;
            _cutBorder.moveCriticalValue_Br = rectTrans1.anchoredPosition + a4 - b4;
            _cutBorder.moveCriticalValue_Tl = rectTrans1.anchoredPosition + a2 - b2;
            _cutBorder.moveCriticalValue_Tr = rectTrans1.anchoredPosition + a3 - b3;
        }

    }
}
