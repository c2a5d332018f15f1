/*
 * Holds the state of one time-showing text item: the text settings for the renderer, the original
 * text, the layout chosen for showing a time, and two date-time values that ItemHeadFoot reads and
 * writes.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using UnityEngine;

namespace HeadFoot
{
    public class ItemDataHeadFoot: BaseData
    {
        public ItemDataText textData;
        /// <summary>
        /// Keeps the text as first loaded, so it can be restored and re-classified after the shown
        /// text is replaced.
        /// </summary>
        public string inputTime;

        /// <summary>
        /// None is 0, and the other members count up from 1 in the order listed.
        /// </summary>
        public enum ItemTimeType
        {
            None = 0,
            Year_Month_Day = 1,
            Year_Month_Day_Ch,
            Year_Month_Day_DayOfWeek_Ch,
            Year_Month_Ch,
            Year_Month_Day_Hour_Miniute,
            Year_Month_Day_DayOfWeek_Hour_Miniute_Ch,
            Hour_Miniute,
            Hour_Miniute_Second,
            Hour_Miniute_Ch,
            Hour_Miniute_Second_Miniute,
            Year_Month_Day_Simple
        }

        public struct PPTSetTime
        {
            public int nYear;
            public int nMonth;
            public int nDay;
            public string nWeekDay;
            public int nHour;
            public int nMiniute;
            public int nSecond;
        }
        public PPTSetTime pptInitSetTime;
        public PPTSetTime pptNowTime;
        public ItemTimeType shwoType;

        public ItemDataHeadFoot()
        {
            textData = new ItemDataText();
        }
    }
}
