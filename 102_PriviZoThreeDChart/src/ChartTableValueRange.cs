/*
 * Static helpers that scan a rows-by-columns float table for what a value axis needs: the overall
 * minimum and maximum, and per-row sums of positive and of negative values. CalcRange gathers all
 * of these in one pass and stops after the first row for pie charts. The other methods each return
 * one sum per row or one per column.
 */
using UnityEngine;
namespace PriviZo.ThreeDChart
{
    public class ChartTableValueRange
    {
        /// <summary>
        /// Row sums start at 0, so rowMinValue is never above 0 and rowMaxValue never below 0.
        /// Example: the single row [3, -2, 5] gives min -2, max 5, rowMin -2 and rowMax 8.
        /// </summary>
        public static void CalcRange(float[,] tableValues, ChartType chartType, int childType, out float minValue, out float maxValue, out float rowMinValue, out float rowMaxValue)
        {
            minValue = float.MaxValue;
            maxValue = float.MinValue;
            rowMinValue = 0;
            rowMaxValue = 0;

            int rowLength = tableValues.GetLength(0);
            int columnLength = tableValues.GetLength(1);

            for (int i = 0; i < rowLength; i++)
            {
                float rowPositiveValue = 0;
                float rowNegativeValue = 0;
                for (int j = 0; j < columnLength; j++)
                {
                    float value = tableValues[i, j];
                    if (value > maxValue) maxValue = value;
                    if (value < minValue) minValue = value;

                    if (value > 0) rowPositiveValue += value;
                    else if (value < 0) rowNegativeValue += value;
                }

                if (rowNegativeValue < rowMinValue) rowMinValue = rowNegativeValue;

                if (rowPositiveValue > rowMaxValue) rowMaxValue = rowPositiveValue;

                // For Pie the scan stops after row 0, so later rows affect none of the outputs.
                if (IsSingleRow(chartType)) break;
            }

            // An all-positive table gets minValue 0. An empty table also lands here, since
            // minValue is still float.MaxValue, and it returns maxValue as float.MinValue.
            if (minValue > 0)
            {
                // value axis origin value equals 0
                minValue = 0;
            }
        }

        /// <summary>
        /// Per-row sum of the positive cells only: a row [4, -1, 2] yields 6, and an all-negative
        /// row yields 0.
        /// </summary>
        public static float[] PositiveRowValues(float[,] tableValues)
        {
            var rowLength = tableValues.GetLength(0);
            var columnLength = tableValues.GetLength(1);

            float[] rowValues = new float[rowLength];
            for (int i = 0; i < rowLength; i++)
            {
                float rowPositiveValue = 0;

                for (int j = 0; j < columnLength; j++)
                {
                    float value = tableValues[i, j];

                    if (value > 0) rowPositiveValue += value;
                }

                rowValues[i] = rowPositiveValue;
            }
            return rowValues;
        }

        /// <summary>
        /// Mirror of PositiveRowValues: each entry is the sum of the row's negative cells, so it is
        /// 0 or less; for example, [4, -1, -2] gives -3.
        /// </summary>
        public static float[] NegativeRowValues(float[,] tableValues)
        {
            var rowLength = tableValues.GetLength(0);
            var columnLength = tableValues.GetLength(1);

            float[] rowValues = new float[rowLength];
            for (int i = 0; i < rowLength; i++)
            {
                float rowNegativeValue = 0;

                for (int j = 0; j < columnLength; j++)
                {
                    float value = tableValues[i, j];

                    if (value < 0) rowNegativeValue += value;
                }

                rowValues[i] = rowNegativeValue;
            }
            return rowValues;
        }

        /// <summary>
        /// Each column's entry is the sum of absolute values down that column, so signs never
        /// cancel: the column [2, -3] gives 5.
        /// </summary>
        public static float[] CalcColumnValuesIgnoreSign(float[,] tableValues)
        {
            var rowLength = tableValues.GetLength(0);
            var columnLength = tableValues.GetLength(1);

            float[] allColumnValues = new float[columnLength];
            for (int j = 0; j < columnLength; j++)
            {
                float columnValue = 0;
                for (int i = 0; i < rowLength; i++)
                {
                    columnValue += Mathf.Abs(tableValues[i, j]);
                }
                allColumnValues[j] = columnValue;
            }

            return allColumnValues;
        }

        static bool IsSingleRow(ChartType chartType)
        {
            return chartType == ChartType.Pie;
        }
    }
}
