/*
 * Base for charts, with two hooks. One snapshots a chart's info when a column drag starts; the
 * other, if the value changed by the end, raises ChartEvents.OnRecord with the before and after
 * snapshots.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public abstract class ChartBase
    {
        protected float _startControlValue = 0;
        protected ChartInfo _startChartInfoCloneRecord = null;

        /// <summary>
        /// 记录拖动柱子前的属性数据
        /// </summary>
        protected virtual void RecordDragStart(DataColumn dataColumn)
        {
            _startControlValue = dataColumn.value;
            _startChartInfoCloneRecord = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertToInstance(dataColumn.chartInfo) as ChartInfo;
        }

        /// <summary>
        /// 记录拖动柱子后的属性数据
        /// </summary>
        protected virtual void RecordDragEnd(DataColumn dataColumn)
        {
            // Exact float comparison with the start value. Only the before snapshot is updated
            // here, not _startControlValue, so a later end without a new start still compares
            // against the original value.
            if (_startControlValue != dataColumn.value)
            {
                ChartInfo nowCloneChartInfo = PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertToInstance(dataColumn.chartInfo) as ChartInfo;
                if (SingletonBase<ChartEvents>.Instance.OnRecord != null)
                {
                    SingletonBase<ChartEvents>.Instance.OnRecord(_startChartInfoCloneRecord, PriviZo.DataProvider.DataConvert.DataConvertUtility.ConvertToInstance(nowCloneChartInfo) as ChartInfo);
                }
                _startChartInfoCloneRecord = nowCloneChartInfo;
            }
        }
    }
}
