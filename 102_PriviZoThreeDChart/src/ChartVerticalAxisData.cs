/*
 * Works out the vertical axis bounds and tick count for a chart from its table values.
 * CalcAxisValue takes the value range from ChartTableValueRange for the chart type and picks a
 * target interval count from the draw area height. It calls ChartUtility.CalcVAxisTick twice and
 * then extends the lower bound by whole ticks when the data goes negative. The results are kept as
 * decimals and exposed as floats, and other classes read them for bar heights and axis labels.
 */
using System;
using PriviZo.DataProvider.BaseData;


using UnityEngine;
namespace PriviZo.ThreeDChart
{
    /**
	 * This class is used to calculate the range and interval of the vertical axis display value 
	 */
    [System.Serializable]
    public class ChartVerticalAxisData
    {
        /// <summary>
        /// The bounds are stored as decimal so that repeated adding and subtracting of tick units
        /// in CalcAxisValue stays exact. The float properties convert on each read.
        /// </summary>
        private decimal boundaryMaxValue;
        private decimal boundaryMinValue;
        private int tickCount;


        public float BoundaryMaxValue { get { return (float)boundaryMaxValue; } }
        public float BoundaryMinValue { get { return (float)boundaryMinValue; } }
        public int TickCount { get { return tickCount; } }
        /// <summary>
        /// This is the value covered by one tick. It divides by tickCount, which CalcAxisValue
        /// tries to keep above zero.
        /// </summary>
        public float MainUnit { get { return (float)(boundaryMaxValue - boundaryMinValue) / tickCount; } }
        public float BoundaryRangeValue { get { return (float)(boundaryMaxValue - boundaryMinValue); } }



        /// <summary>
        /// Must run before BoundaryMinValue, BoundaryRangeValue or TickCount are read, because all
        /// three are set here.
        /// </summary>
        public void CalcAxisValue(float[,] tableValue, ChartType chartType, int childType, float drawAreaHeight)
        {
            // The table is passed to UpGradeTableToStack before the range is measured, so the
            // range comes from whatever that call leaves in the array.
            if (chartType == ChartType.Line && childType == (int)LineChartType.StackLineChart)
            {
                ChartUtility.UpGradeTableToStack(tableValue);
            }
            float valPosUpBound, valPosDownBound, valNegUpBound, valNegDownBound;
            ChartTableValueRange.CalcRange(tableValue, chartType, childType, out valPosUpBound, out valPosDownBound, out valNegUpBound, out valNegDownBound);
            float minValue = 0;
            float maxValue = 0;
            decimal calcUnit = 0.0m;
            int calcCount = 1;

            // minValue and maxValue take whichever pair of bounds CalcRange returns for this chart
            // type. Stacked and percentage-stacked histograms use the negative pair, and all other
            // cases use the positive pair.
            switch (chartType)
            {
                case ChartType.Histogram:
                    switch ((HistogramType)childType)
                    {
                        case HistogramType.ClusterGraphCube:
                        case HistogramType.ClusterGraphCylinder:
                            minValue = valPosUpBound;
                            maxValue = valPosDownBound;
                            break;
                        case HistogramType.StackedColumnChart:
                            minValue = valNegUpBound;
                            maxValue = valNegDownBound;
                            break;
                        case HistogramType.PercentageStackedColumnChart:
                            minValue = valNegUpBound;
                            maxValue = valNegDownBound;
                            break;
                    }
                    break;
                case ChartType.Pie:
                    minValue = valPosUpBound;
                    maxValue = valPosDownBound;
                    break;
                case ChartType.Line:
                    minValue = valPosUpBound;
                    maxValue = valPosDownBound;
                    break;
                default:
                    minValue = valPosUpBound;
                    maxValue = valPosDownBound;
                    break;
            }

            //注意负值情况的扩展
            if (maxValue < 0)
            {
                // Clamping the top to zero keeps zero on the axis when every value is negative.
                maxValue = 0;

            }

            int intervalCount;
            // Taller draw areas get more intervals. For example, a height of 130 gives 4, and any
            // height of 160 or more gives 10.
            if (drawAreaHeight < 96f)
            {
                intervalCount = 1;
            }
            else if (drawAreaHeight < 112f)
            {
                intervalCount = 2;
            }
            else if (drawAreaHeight < 128f)
            {
                intervalCount = 3;
            }
            else if (drawAreaHeight < 144f)
            {
                intervalCount = 4;
            }
            else if (drawAreaHeight < 160f)
            {
                intervalCount = 5;
            }
            else
            {
                intervalCount = 10;
            }

            // The first pass works from the data span (max minus min). It sets boundaryMaxValue
            // and keeps its count and unit in calcCount and calcUnit for the non-negative case
            // below.
            ChartUtility.CalcVAxisTick((decimal)(maxValue - minValue)
                                                    , intervalCount
                                                    , out boundaryMaxValue, out calcCount, out calcUnit);
            decimal calcMax;
            // The second pass feeds boundaryMaxValue back in. It sets tickCount and writes its
            // third output into boundaryMinValue, which the negative case below compares against
            // minValue.
            ChartUtility.CalcVAxisTick(boundaryMaxValue
                                                    , intervalCount
                                                    , out calcMax, out tickCount, out boundaryMinValue);


            if (minValue < 0)
            {
                if ((decimal)minValue < boundaryMinValue)
                {

                    // The tick unit is the current top bound over tickCount. The whole range
                    // slides down by whole units until it covers minValue.
                    var calcUnitTemp = boundaryMaxValue / tickCount;//放大起始数值的情况下，相邻刻度值的变化值
                    var calcIndex = Mathf.CeilToInt(Mathf.Abs(minValue) / (float)calcUnitTemp);//min超出边界左侧的刻度的个数
                    boundaryMinValue = -calcUnitTemp * calcIndex;//左边界值
                    boundaryMaxValue -= calcUnitTemp * calcIndex;//右边界值

                    // Worked example: a top of 100 with 5 ticks gives a unit of 20. A minValue of
                    // -30 needs 2 units, so the range becomes -40 to 60. A maxValue of 70 then
                    // pushes the top up to 80 with 6 ticks, and the shrink loop stops because 90 >
                    // 80.
                    while (maxValue > (float)boundaryMaxValue)
                    {//max值超出右边界
                        boundaryMaxValue += calcUnitTemp;
                        tickCount++;
                    }

                    // Drops any whole unit left empty above maxValue, so the top bound is at most
                    // one unit above the data.
                    while ((decimal)maxValue + calcUnitTemp <= boundaryMaxValue)
                    {//max值小于右边界
                        boundaryMaxValue -= calcUnitTemp;
                        tickCount--;
                    }


                }

            }
            else
            {
                // With no negative data, the axis always starts at zero. Because boundaryMinValue
                // is zero here, the next test checks whether calcUnit is negative.
                boundaryMinValue = 0;
                if (calcUnit < boundaryMinValue)
                {
                    tickCount = calcCount;
                }
                else
                {
                    if (tickCount <= 0)
                    {
                        // If the second CalcVAxisTick pass yields no ticks, this fallback sets 1
                        // or 2 so that MainUnit and the label spacing never divide by zero.
                        tickCount = Mathf.Min(2, intervalCount); //避免reset axisData的时候tickCount==0

                    }
                }
            }




            // An all-zero range would give zero-height bars and no labels. It is widened to 0 to 1
            // with 10 ticks.
            if (boundaryMinValue == 0 && boundaryMinValue == boundaryMaxValue)
            {
                boundaryMaxValue = 1;
                tickCount = 10;

            }




        }




    }
}
