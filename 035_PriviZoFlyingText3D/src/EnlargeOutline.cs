/*
 * Builds an offset copy of a glyph outline whose array lines up index-for-index with
 * outlineVertices. Enlarge walks each contour and moves every vertex along its corner bisector by
 * a distance derived from enlargeWidth. Vertices on straight runs are first recorded in a
 * dictionary, and CompletionPoint places them once their neighbour has a position. Fill then
 * patches tiny contours and the vertices stored past the last contour end. DealErrorPoint and
 * CalcIntersection are a separate pass: they search offset edges of one contour for crossings and
 * collapse the offset points between a chosen crossing onto that point.
 */
using PriviZo.FlyingText3D.Triangulation;
using System.Collections.Generic;
using UnityEngine;

namespace PriviZo.FlyingText3D
{
    internal class EnlargeOutline
    {
        /// <summary>
        /// Deferred position for a vertex on a straight run: its offset point is later set to the
        /// offset point of index plus vector.
        /// </summary>
        public struct StraightLineInfo
        {
            public int index;
            public Vector3 vector;
        }

        /// <summary>
        /// A crossing between two offset edges. firstSegmentIndex is the start vertex of the first
        /// edge and secondSegmentIndex the end vertex of the second, so the offset points strictly
        /// between them are the ones that can be collapsed onto cross.
        /// </summary>
        public struct IntersectionInfo
        {
            public Vector2 cross;
            public int firstSegmentIndex;
            public int secondSegmentIndex;
        }

        /// <summary>
        /// outlineContours is read as the inclusive last index of each contour, in order. Vertices
        /// after the last contour end belong to no contour and are copied from matching contour
        /// vertices. Any index that no branch writes stays Vector3.zero until CompletionPoint or
        /// Fill replaces it.
        /// </summary>
        public static Vector3[] Enlarge(Vector3[] outlineVertices, int[] outlineContours, float enlargeWidth)
        {
            Vector3[] enlargePoint = new Vector3[outlineVertices.Length];
            Dictionary<int, StraightLineInfo> straightLinePoints = new Dictionary<int, StraightLineInfo>();
            int contoursIndex = 0;
            // An empty outlineContours array throws here, since element 0 is read directly.
            int contourEndValue = outlineContours[contoursIndex];
            int contourStartValue = 0;
            bool haveFill = false;
            Dictionary<int, int> dicOverflowVerticesIndex = new Dictionary<int, int>();

            int overflowStartIndex = outlineContours[outlineContours.Length - 1] + 1;
            for (int i = 0; i < outlineVertices.Length; i++)
            {
                // Neighbours wrap inside the contour but skip its far endpoint: the start takes
                // end-1 as prev and the end takes start+1 as next, which fits contours whose last
                // vertex repeats the first. For a contour 0..4, both vertex 0 and vertex 4 use 3
                // and 1 as neighbours.
                int prev = i - 1, next = i + 1;
                if (prev < contourStartValue)
                {
                    prev = contourEndValue - 1;
                }
                if (next > contourEndValue)
                {
                    next = contourStartValue + 1;
                }
                // Each extra vertex is bound to the first contour vertex, by index, that matches
                // it in x and y. The ContainsKey test keeps a later match from overwriting that
                // binding, and Fill copies offset points across through this map.
                for (int j = overflowStartIndex; j < outlineVertices.Length; j++)
                {
                    if (!dicOverflowVerticesIndex.ContainsKey(j) && Mathf.Approximately(outlineVertices[i].x, outlineVertices[j].x) && Mathf.Approximately(outlineVertices[i].y, outlineVertices[j].y))
                    {
                        dicOverflowVerticesIndex[j] = i;
                    }
                }
                // Reached only if i runs past the current contour end without the end handler
                // below firing. The work is then finished the same way as after the last contour.
                if (i > contourEndValue)
                {
                    //外层框坐标从最后一个轮廓多边形索引+1开始
                    CompletionPoint(enlargePoint, straightLinePoints);
                    haveFill = true;
                    Fill(outlineVertices, outlineContours, enlargePoint, dicOverflowVerticesIndex);
                    break;
                }
                // Incoming edge (prev to i) and outgoing edge (i to next).
                Vector3 current = outlineVertices[i] - outlineVertices[prev];
                Vector3 previous = outlineVertices[next] - outlineVertices[i];
                Vector3 node = Vector3.zero;
                // All three vertices coincide, so there is no direction to offset along and the
                // vertex keeps its own position.
                if (current == previous && current == Vector3.zero)
                {
                    //node只会进入这一个判断里
                    node = outlineVertices[i];
                }
                else
                {
                    float clock = current.x * previous.y - previous.x * current.y;//顺时针大于0，逆时针小于0
                    Vector3 up = outlineVertices[i] - outlineVertices[prev];
                    Vector3 down = outlineVertices[i] - outlineVertices[next];
                    // Unit vectors pointing into i from both neighbours are summed and normalized,
                    // giving the corner bisector that points away from both neighbours. It is zero
                    // when the two edges continue in a straight line.
                    Vector3 halfAngleDir = (up.normalized + down.normalized).normalized;
                    if (Mathf.Approximately(clock, 0) || halfAngleDir == Vector3.zero)//平角或者共线
                    {
                        // The offset point of prev is not yet known when prev wrapped to the
                        // contour end (prev > i) or was itself deferred. In that case this vertex
                        // is recorded for CompletionPoint as prev's offset point plus the incoming
                        // edge.
                        if (prev > i || straightLinePoints.ContainsKey(prev))//未计算坐标
                        {
                            straightLinePoints[i] = new StraightLineInfo()
                            {
                                index = prev,
                                vector = current
                            };
                            // The contour's end vertex does not skip ahead, because the contour
                            // bookkeeping below must still run. It is stored as Vector3.zero for
                            // now and CompletionPoint overwrites it.
                            if (i != contourEndValue)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // Moves prev's offset point by the same edge vector, so a straight run
                            // keeps its offset parallel to the original.
                            node = enlargePoint[prev] + current;
                        }
                    }
                    else
                    {
                        // Worked example: incoming (1,0) and outgoing (0,1) give clock 1. The
                        // bisector (0.707,-0.707) flips to (-0.707,0.707), which lies at 45° to
                        // the outgoing edge. enlargeMultiple is then w/sin45° ≈ 1.414w, so the
                        // vertex moves by (-w, w), which is w away from each edge.
                        if (clock > 0)
                        {
                            halfAngleDir = -halfAngleDir;
                        }
                        float smallerAngle = Vector3.Angle(halfAngleDir, previous);
                        // Distance along the bisector that puts the point enlargeWidth away from
                        // the outgoing edge's line. It grows without bound as the angle nears 0°
                        // or 180°.
                        float enlargeMultiple = enlargeWidth / Mathf.Sin(smallerAngle * Mathf.Deg2Rad);
                        float check = smallerAngle > 180 ? 180 : smallerAngle;
                        // Vector3.Angle returns 0 to 180, so check is that angle folded into
                        // 0..90.
                        check = (smallerAngle <= 90 ? smallerAngle : 180 - smallerAngle);
                        // Caps the distance so sharp corners cannot reach far out. With width 1
                        // and a 10° angle, 1/sin10° ≈ 5.76 is cut to 10/15+2 ≈ 2.67. At 30°,
                        // 1/sin30° = 2 stays under the cap of 30/15+2 = 4.
                        float checkLength = check / 15 * enlargeWidth + enlargeWidth * 2;
                        if (enlargeMultiple > checkLength)
                        {
                            enlargeMultiple = checkLength;
                        }
                        node = outlineVertices[i] + halfAngleDir * enlargeMultiple;
                    }
                }
                enlargePoint[i] = node;
                // Closing a contour moves the bounds on to the next one. After the last contour,
                // deferred points are resolved and Fill runs before the loop exits; by then every
                // non-deferred contour point has been written in index order.
                if (i == contourEndValue)
                {
                    contourStartValue = contourEndValue + 1; //第一个闭包起点
                    if (++contoursIndex < outlineContours.Length)
                    {
                        contourEndValue = outlineContours[contoursIndex];//第二个闭包终点
                    }
                    else
                    {
                        //多边形内的all points执行完了
                        CompletionPoint(enlargePoint, straightLinePoints);
                        haveFill = true;
                        Fill(outlineVertices, outlineContours, enlargePoint, dicOverflowVerticesIndex);
                        break;
                    }

                }
            }
            // Reached when the loop ends without a contour handler firing, as when the last
            // contour end lies past the array. Only deferred points are resolved, and Fill is
            // skipped.
            if (!haveFill)
            {
                //包含非多边形坐标信息
                CompletionPoint(enlargePoint, straightLinePoints);
            }
            return enlargePoint;
        }

        /// <summary>
        /// Repairs offset points listed in errorPointIndex, which is read as ascending. For each
        /// one it finds crossings among nearby offset edges of the same contour, picks one, and
        /// moves every offset point between that crossing's two edges onto the crossing point.
        /// Overwritten points go into cancelList and are skipped if they appear later in the list.
        /// </summary>
        static void DealErrorPoint(Vector3[] outlineVertices, int[] outlineContours, Vector3[] enlargePoint, List<int> errorPointIndex)
        {
            int startIndex = 0;
            int endIndex = 0;
            List<int> cancelList = new List<int>();
            for (int i = 0; i < errorPointIndex.Count; i++)
            {
                int errorIndex = errorPointIndex[i];
                if (cancelList.Contains(errorIndex))
                    continue;
                // Finds the contour holding errorIndex. endIndex is its last index, pulled back to
                // just before the next error point when that point lies in the same contour.
                // startIndex is one past the previous contour's end.
                for (int j = 0; j < outlineContours.Length; j++)
                {
                    //当前错误向量为最后一个向量
                    if (errorIndex <= outlineContours[j])
                    {
                        endIndex = outlineContours[j];

                        //当前错误向量和下一个错误向量属于一个轮廓
                        if (i + 1 < errorPointIndex.Count)
                        {
                            if (endIndex >= errorPointIndex[i + 1])
                            {
                                endIndex = errorPointIndex[i + 1] - 1;
                            }
                        }

                        //取左边界
                        if (j > 0)
                        {
                            startIndex = (outlineContours[j - 1] + 1);
                        }
                        break;
                    }
                }


                //向左移动，查找平行或者跨象限向量
                int currentIndex = errorIndex - 1;
                Vector3 vectorDir = Vector3.zero;
                Vector3 prevDir = vectorDir;
                // Walks left along original edges. The first step records the edge into
                // errorIndex, and the second records the chord from errorIndex-2 to errorIndex.
                // After that it stops at the first non-error vertex whose outgoing edge has a
                // negative dot product with the last edge seen or with that chord, and leaves
                // leftIndex one to its right. If no such vertex exists, leftIndex ends at
                // startIndex-1.
                while (currentIndex >= startIndex)
                {
                    if (currentIndex + 2 == errorIndex)
                    {
                        prevDir = vectorDir = outlineVertices[errorIndex] - outlineVertices[currentIndex];
                    }
                    else
                    {
                        Vector3 checkDir = outlineVertices[currentIndex + 1] - outlineVertices[currentIndex];
                        if (!errorPointIndex.Contains(currentIndex))
                        {
                            float check = Vector3.Dot(vectorDir, -checkDir);
                            if (check > 0 || Vector3.Dot(prevDir, -checkDir) > 0)
                            {
                                currentIndex++;
                                break;
                            }
                        }
                        vectorDir = checkDir;
                    }
                    currentIndex--;
                }
                int leftIndex = currentIndex;

                //向右移动，查找平行或者跨象限向量
                currentIndex = errorIndex + 1;
                // Mirror walk to the right, using the first edge out of errorIndex as reference.
                // It stops at the first non-error vertex whose incoming edge has a negative dot
                // product with the previous edge or that first edge, leaving currentIndex one to
                // its left. If none is found, it ends at endIndex+1.
                while (currentIndex <= endIndex)
                {
                    if (currentIndex - 1 == errorIndex)
                    {
                        prevDir = vectorDir = outlineVertices[currentIndex] - outlineVertices[errorIndex];
                    }
                    else
                    {
                        Vector3 checkDir = outlineVertices[currentIndex] - outlineVertices[currentIndex - 1];
                        if (!errorPointIndex.Contains(currentIndex))
                        {
                            float check = Vector3.Dot(-vectorDir, checkDir);
                            if (check > 0 || Vector3.Dot(-prevDir, checkDir) > 0)
                            {
                                currentIndex--;
                                break;
                            }
                        }
                        vectorDir = checkDir;
                    }
                    currentIndex++;
                }

                //向左边的连续错误向量做影响域，向右边的连续错误向量做影响域
                int secondSegmentStartIndex = endIndex;
                int firstSegmentStartIndex = startIndex;
                int nearbyErrorPointIndexTotal = 1;
                // Counts the error points just before this one that have consecutive indices; the
                // first gap sets the start just past the error before that gap. For errors
                // {3,6,7,8} with i at 8, both 7 and 6 are adjacent, and the gap at 3 gives 4.
                for (int j = i - 1; j >= 0; j--)
                {
                    if (errorPointIndex[i] - errorPointIndex[j] == nearbyErrorPointIndexTotal)
                    {
                        nearbyErrorPointIndexTotal++;
                    }
                    else
                    {
                        firstSegmentStartIndex = errorPointIndex[j] + 1;
                        break;
                    }
                }
                // The tighter of that bound and each walk's limit is kept, then clamped into the
                // contour.
                if (leftIndex > firstSegmentStartIndex)
                {
                    firstSegmentStartIndex = leftIndex;
                }
                if (currentIndex < secondSegmentStartIndex)
                {
                    secondSegmentStartIndex = currentIndex;
                }

                //保证范围不越界
                if (firstSegmentStartIndex < startIndex)
                {
                    firstSegmentStartIndex = startIndex;
                }
                if (secondSegmentStartIndex > endIndex)
                {
                    secondSegmentStartIndex = endIndex;
                }
                // First search: offset edges from the left range up to errorIndex are paired with
                // edges from errorIndex up to the right range.
                CalcIntersection(enlargePoint, startIndex, endIndex, errorIndex, errorIndex, firstSegmentStartIndex, secondSegmentStartIndex, out List<IntersectionInfo> intersectionList, out IntersectionInfo maxRangeIntersection);

                if (intersectionList.Count == 0)
                {
                    // When the error is the contour's last vertex, the right range is empty. It is
                    // therefore pulled back to the lowest earlier error point in this contour, and
                    // the search is retried from the contour start so edges can pair across the
                    // contour's end.
                    if (errorIndex == endIndex)
                    {
                        
                        for (int j = i - 1; j >= 0; j--)
                        {
                            if (errorPointIndex[j] >= startIndex)
                            {
                                if (errorPointIndex[j] < secondSegmentStartIndex)
                                {
                                    secondSegmentStartIndex = errorPointIndex[j];
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (secondSegmentStartIndex != endIndex)
                        {
                            secondSegmentStartIndex--;
                            if (secondSegmentStartIndex != startIndex)
                                CalcIntersection(enlargePoint, startIndex, endIndex, errorIndex, startIndex, firstSegmentStartIndex, secondSegmentStartIndex, out intersectionList, out maxRangeIntersection);
                        }
                    }
                    else
                    {
                        //画出了错误角度
                        if (errorIndex - 2 >= startIndex)
                        {
                            // Otherwise it tests the pair (offset point, original vertex) at
                            // errorIndex against the offset edge from errorIndex-1 to
                            // errorIndex-2. A hit is recorded as spanning errorIndex-2 to
                            // errorIndex.
                            if (MathfHelper.GetIntersection(enlargePoint[errorIndex],
                               outlineVertices[errorIndex],
                               enlargePoint[errorIndex - 1],
                               enlargePoint[errorIndex - 2], out Vector2 cross))
                            {
                                intersectionList.Add(new IntersectionInfo()
                                {
                                    cross = cross,
                                    firstSegmentIndex = errorIndex - 2,
                                    secondSegmentIndex = errorIndex
                                });
                            }
                        }
                    }
                }
                if (intersectionList.Count > 0)
                {
                    float maxBlackArea = float.MaxValue;
                    IntersectionInfo intersectionInfo = new IntersectionInfo();
                    for (int j = 0; j < intersectionList.Count; j++)
                    {
                        IntersectionInfo checkInfo = intersectionList[j];
                        List<Vector2> points = new List<Vector2>();

                        // Indices wrap. When the widest crossing's first index is not below its
                        // second, the second is unwrapped by adding the contour span, and
                        // pointIndex is folded back by that span once it reaches endIndex. With
                        // start 0, end 10, first 8 and second 2, maxIndex is 12 and pointIndex
                        // runs 8, 9, 0, 1, 2.
                        int maxIndex = maxRangeIntersection.firstSegmentIndex < maxRangeIntersection.secondSegmentIndex ? maxRangeIntersection.secondSegmentIndex : maxRangeIntersection.secondSegmentIndex - startIndex + endIndex;
                        int pointIndex = maxRangeIntersection.firstSegmentIndex;
                        // The polygon runs forward over the widest crossing's range using offset
                        // points, replacing those between this candidate's indices with its cross.
                        // It then comes back along the original vertices, enclosing the region
                        // between the repaired offset and the outline.
                        for (int k = maxRangeIntersection.firstSegmentIndex; k <= maxIndex; k++, pointIndex++)
                        {
                            if (pointIndex >= endIndex)
                            {
                                pointIndex -= (endIndex - startIndex);
                            }
                            if (pointIndex < checkInfo.firstSegmentIndex)
                            {
                                points.Add(enlargePoint[pointIndex]);
                            }
                            else if (pointIndex <= checkInfo.secondSegmentIndex)
                            {
                                points.Add(checkInfo.cross);
                            }
                            else
                            {
                                points.Add(enlargePoint[pointIndex]);
                            }
                        }

                        for (int k = maxIndex; k >= maxRangeIntersection.firstSegmentIndex; k--)
                        {

                            if (k >= endIndex)
                            {
                                points.Add(outlineVertices[k - (endIndex - startIndex)]);
                            }
                            else
                            {
                                points.Add(outlineVertices[k]);
                            }
                        }

                        if (points.Count >= 3)
                        {
                            //计算黑色阴影部分面积，越大，内部平滑效果越好
                            int topIndex = points.Count - 1;
                            float darkBackArea = 0;
                            for (int k = 0; k < topIndex; k++)
                            {
                                // Shoelace formula: half the absolute sum of cross terms over
                                // consecutive points, wrapping around. The square
                                // (0,0),(1,0),(1,1),(0,1) sums to 2 and gives area 1.
                                darkBackArea += (points[k].x * points[k + 1].y - points[k].y * points[k + 1].x);
                            }
                            darkBackArea += (points[points.Count - 1].x * points[0].y - points[points.Count - 1].y * points[0].x);
                            darkBackArea = 0.5f * Mathf.Abs(darkBackArea);
                            // Keeps the candidate with the smallest area; on a tie the earlier one
                            // stays.
                            if (darkBackArea < maxBlackArea)
                            {
                                maxBlackArea = darkBackArea;
                                intersectionInfo = checkInfo;
                            }

                        }
                    }

                    // Every offset point strictly between the chosen pair's indices, unwrapped as
                    // above, is set to the crossing point. A point at or past endIndex is written
                    // both there and at its folded index. All of them are added to cancelList.
                    int segmentIndex = intersectionInfo.firstSegmentIndex < intersectionInfo.secondSegmentIndex ? intersectionInfo.secondSegmentIndex : intersectionInfo.secondSegmentIndex - startIndex + endIndex;
                    int replaceIndex = intersectionInfo.firstSegmentIndex + 1;
                    for (int j = intersectionInfo.firstSegmentIndex + 1; j < segmentIndex; j++, replaceIndex++)
                    {
                        if (replaceIndex >= endIndex)
                        {
                            enlargePoint[replaceIndex] = intersectionInfo.cross;
                            if (!cancelList.Contains(replaceIndex))
                            {
                                cancelList.Add(replaceIndex);
                            }
                            replaceIndex -= (endIndex - startIndex);
                            enlargePoint[replaceIndex] = intersectionInfo.cross;
                            if (!cancelList.Contains(replaceIndex))
                            {
                                cancelList.Add(replaceIndex);
                            }
                        }
                        else
                        {
                            enlargePoint[replaceIndex] = intersectionInfo.cross;
                            if (!cancelList.Contains(replaceIndex))
                            {
                                cancelList.Add(replaceIndex);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tests each offset edge i→i+1, for i from firstSegmentStartIndex up to errorIndex-1,
        /// against each edge j→j+1, for j from endStartValue up to secondSegmentStartIndex-1, using
        /// MathfHelper.GetIntersection. A hit is stored as (i, j+1). Pairs with i+1 equal to j are
        /// skipped, as is the pair running from the contour start to the contour end.
        /// maxRangeIntersection keeps the hit with the largest index span; since it starts at a
        /// zero span, it stays default when no hit has a positive span.
        /// </summary>
        static void CalcIntersection(Vector3[] enlargePoint,
            int errorContoursStartIndex, int errorContoursEndIndex,
            int errorIndex, int endStartValue, int firstSegmentStartIndex, int secondSegmentStartIndex,
            out List<IntersectionInfo> intersectionList,
            out IntersectionInfo maxRangeIntersection)
        {
            intersectionList = new List<IntersectionInfo>();
            maxRangeIntersection = new IntersectionInfo();
            for (int i = firstSegmentStartIndex; i < errorIndex; i++)
            {
                Vector2 cross = Vector2.zero;
                for (int j = endStartValue; j < secondSegmentStartIndex; j++)
                {
                    if (MathfHelper.GetIntersection(enlargePoint[i],
                        enlargePoint[i + 1],
                        enlargePoint[j],
                        enlargePoint[j + 1], out cross))
                    {
                        //errorPointNextInIndex是公共点，不做交点
                        if ((errorContoursStartIndex != i || errorContoursEndIndex != (j + 1)) && i + 1 != j)
                        {
                            IntersectionInfo ii = new IntersectionInfo()
                            {
                                cross = cross,
                                firstSegmentIndex = i,
                                secondSegmentIndex = j + 1
                            };
                            if ((ii.secondSegmentIndex - ii.firstSegmentIndex) > (maxRangeIntersection.secondSegmentIndex - maxRangeIntersection.firstSegmentIndex))
                            {
                                maxRangeIntersection = ii;
                            }
                            intersectionList.Add(ii);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Resolves deferred points in dictionary enumeration order. Each one reads its referenced
        /// point as it stands at that moment, so an entry whose base is itself deferred gets the
        /// right value only if that base was resolved earlier.
        /// </summary>
        static void CompletionPoint(Vector3[] enlargePoint, Dictionary<int, StraightLineInfo> straightLinePoints)
        {
            foreach (var item in straightLinePoints)
            {
                enlargePoint[item.Key] = enlargePoint[item.Value.index] + item.Value.vector;
            }
        }

        /// <summary>
        /// Contours spanning fewer than two index steps from the previous end have every point set
        /// to the offset end point of the first contour, counted from the start, that spans at
        /// least two. If no such contour exists, they are left unchanged. Extra vertices then take
        /// the offset point of the contour vertex they matched.
        /// </summary>
        static void Fill(Vector3[] outlineVertices, int[] outlineContours, Vector3[] enlargePoint, Dictionary<int, int> dicOverflowVerticesIndex)
        {
            int overflowStartIndex = 0, overflowEndIndex = 0;
            for (int i = 0; i < outlineContours.Length; i++)
            {
                if (outlineContours[i] - overflowStartIndex < 2)
                {
                    //奇怪的字可能会出现向量数小于3，向量间隔小于2为正常
                    int checkEndIndex = -1;
                    overflowEndIndex = 0;
                    // The scan restarts from the first contour each time, so the replacement
                    // always comes from the earliest valid contour. With ends {1,10}, contour 0..1
                    // spans 1, so points 0 and 1 copy enlargePoint[10].
                    for (int j = 0; j < outlineContours.Length; j++)
                    {
                        if (outlineContours[j] - overflowEndIndex < 2)
                        {
                            overflowEndIndex = outlineContours[j] + 1;
                        }
                        else
                        {
                            checkEndIndex = outlineContours[j];
                            break;
                        }
                    }
                    //直到最后一个多边形还是无效

                    if (checkEndIndex >= 0)
                    {
                        for (int j = overflowStartIndex; j <= outlineContours[i]; j++)
                        {
                            enlargePoint[j] = enlargePoint[checkEndIndex];
                        }
                    }
                }


                overflowStartIndex = outlineContours[i] + 1;
            }
            foreach (var item in dicOverflowVerticesIndex)
            {
                enlargePoint[item.Key] = enlargePoint[item.Value];
            }

            for (int i = outlineContours[outlineContours.Length - 1] + 1; i < enlargePoint.Length; i++)
            {
                // An extra vertex still at 0 in both x and y was written by no earlier step, so it
                // takes its original position.
                if (Mathf.Approximately(enlargePoint[i].x, 0) && Mathf.Approximately(enlargePoint[i].y, 0))
                {
                    enlargePoint[i] = outlineVertices[i];
                }
            }
        }
    }
}
