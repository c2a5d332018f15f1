/*
 * Sorts scene lists in place by a chosen order. Sort picks an IComparer by SceneDataSortType,
 * calls List.Sort and returns the same list, or null for null. Every comparer first puts local
 * scenes ahead of non-local ones and only then breaks ties in its own way. The base comparer alone
 * leaves ties as equal.
 */
using System.Collections.Generic;

namespace SylaTec
{
    public static class SceneDataSortHelper
    {
        public static List<SceneData> Sort(List<SceneData> list, SceneDataSortType sceneDataSortType)
        {
            // List.Sort is not stable, so items that compare equal may change their relative
            // order.
            if (list != null)
            {
                IComparer<SceneData> sorter = null;
                switch (sceneDataSortType)
                {
                    case SceneDataSortType.Comprehensive: // 综合排序：已使用 -- 正逆序的比较 -- 基础排序
                        sorter = new ComprehensiveSceneDataComparison();
                        break;
                    case SceneDataSortType.Hot: // 按热度(使用次数)排序： 已使用 -- 正逆序的比较 -- 基础排序
                        sorter = new HotSceneDataComparison();
                        break;
                    case SceneDataSortType.UpdateTime: // 按照更新时间排序：已使用 -- 正逆序的比较 -- 基础排序
                        sorter = new UpdateTimeSceneDataComparison();
                        break;
                    default:
                        sorter = new BaseSceneDataComparison(); // 基础排序：已使用 -- 默认顺序(即不排序)
                        break;
                }
                list.Sort(sorter);
            }
            return list;
        }
    }

    /// <summary>
    /// 基础排序：已使用 -- 默认顺序
    /// </summary>
    public class BaseSceneDataComparison : IComparer<SceneData>
    {
        public virtual int Compare(SceneData x, SceneData y)
        {
            // The arguments are reversed so that local scenes sort first. A null item counts as
            // not local.
            return (y?.Local ?? false).CompareTo(x?.Local ?? false);
        }
    }

    /// <summary>
    /// 综合排序：已使用 -- 正逆序的比较 -- 基础排序
    /// </summary>
    public class ComprehensiveSceneDataComparison : BaseSceneDataComparison
    {
        public override int Compare(SceneData x, SceneData y)
        {
            int result = base.Compare(x, y);
            if (result == 0)
            {
                if (x != null && y != null)
                {
                    // Both gaps are scaled by GetUpValue to a magnitude below 1 and summed, and
                    // the sign of the sum decides. For example, an update gap of 25 and a use gap
                    // of -3 give 25/100 - 3/10 = -0.05, so x sorts before y.
                    long updateTimeGap = x.UpdateTime - y.UpdateTime;
                    int usedTimesGap = x.UsedTimes - y.UsedTimes;
                    float resultValue = updateTimeGap / (float)GetUpValue(updateTimeGap) + usedTimesGap / (float)GetUpValue(usedTimesGap);
                    if (resultValue < 0) result = -1;
                    if (resultValue > 0) result = 1;
                }
            }
            return result;
        }

        private long GetUpValue(long value)
        {
            // Returns 10 raised to the digit count of the absolute value, capped at 10^13. For
            // example, 25 gives 100, 0 gives 10, and any value of 13 or more digits gives 10^13.
            long tmpValue = System.Math.Abs(value);
            int length = tmpValue.ToString().Length + 1;
            string multiple = "10000000000000"; // 13个 0
            if (multiple.Length > length)
            {
                multiple = multiple.Substring(0, length); // 保留 原有位数+1个 0
            }
            long.TryParse(multiple, out long result);
            return result != 0 ? result : 1;
        }
    }

    /// <summary>
    /// 按热度(使用次数)：已使用 -- 正逆序的比较 -- 基础排序 
    /// </summary>
    public class HotSceneDataComparison : BaseSceneDataComparison
    {
        public override int Compare(SceneData x, SceneData y)
        {
            int result = base.Compare(x, y);
            if (result == 0)
            {
                if (x != null && y != null)
                {
                    // Higher UsedTimes comes first, then later UpdateTime.
                    result = y.UsedTimes.CompareTo(x.UsedTimes);
                    if (result == 0)
                    {
                        result = y.UpdateTime.CompareTo(x.UpdateTime);
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 按照更新时间：已使用 -- 正逆序的比较 -- 基础排序
    /// </summary>
    public class UpdateTimeSceneDataComparison : BaseSceneDataComparison
    {
        public override int Compare(SceneData x, SceneData y)
        {
            int result = base.Compare(x, y);
            if (result == 0)
            {
                if (x != null && y != null)
                {
                    // Later UpdateTime comes first, then higher UsedTimes.
                    result = y.UpdateTime.CompareTo(x.UpdateTime);
                    if (result == 0)
                    {
                        result = y.UsedTimes.CompareTo(x.UsedTimes);
                    }
                }
            }
            return result;
        }
    }
}
