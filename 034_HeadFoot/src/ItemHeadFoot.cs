/*
 * Builds a 3D text item under a GameObject and switches its text between the original text and the
 * current local time, formatted in the layout that the original text resembles. Create saves the
 * original text, builds the ItemText child, copies its box collider to the root and shows the
 * original. ShowCurrentTime classifies the saved original with GetTimeByType, formats the current
 * time with TimeConvertToString and replaces the text. ShowPPTInitSetTime puts the original back.
 * Both end in Update, which refreshes the text and copies the collider again so that the root's
 * box follows the text's size.
 */
using PriviZo.DataProvider.BaseData;
using PriviZo.FlyingText3D.ItemText;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace HeadFoot
{
    public class ItemHeadFoot : BaseInstance
    {
        // 文本
        private ItemText _itemText = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ItemHeadFoot() 
        {
            Data = new ItemDataHeadFoot();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="data"></param>
        public ItemHeadFoot(ItemDataHeadFoot data)
        {
            Data = data;
        }

		/// <summary>
		/// 文本数据
		/// </summary>
		public ItemDataHeadFoot ItemDataHFoot
		{
			get { return Data as ItemDataHeadFoot; }
		}

        /// <summary>
        /// 文本
        /// </summary>
        public ItemText itemText
        {
            get { return _itemText; }
        }

		/// <summary>
		/// 创建函数
		/// </summary>
		/// <param name="parent">父节点</param>
		/// <param name="callback">回调函数</param>
		public override void Create(UnityEngine.GameObject parent, Action callback)
		{
			// Root is made before base.Create is called with the parent, and the local transform
			// is taken from the data only after that call.
			Root = new GameObject("ItemHeadFoot");

			base.Create(parent, callback);

			Root.transform.localPosition = ItemDataHFoot.LocalPosition;
			Root.transform.localRotation = Quaternion.Euler(ItemDataHFoot.LocalRotation);
			Root.transform.localScale = ItemDataHFoot.LocalScale;

            // The text is saved before anything replaces it, because inputTime is what
            // ShowPPTInitSetTime restores and what GetTimeByType classifies; overwriting it later
            // would change the layout chosen for the time.
            ItemDataHFoot.inputTime = ItemDataHFoot.textData.Text;
            _itemText = new ItemText(ItemDataHFoot.textData);
            // The text is built as a child of Root, and its collider can be copied only once it
            // exists.
            _itemText.Create(Root, null);
            CopyTextCollider();
            // Create ends by showing the original text, which also runs Update once before the
            // callback.
            ShowPPTInitSetTime();
            if (callback != null)
				callback();
		}

        /// <summary>
        /// 更新函数
        /// </summary>
        public void Update()
        {
            if (_itemText != null)
            {
                // The text is rebuilt first and the collider is copied after it, so the root's box
                // matches the new text size.
                _itemText.UpdateText(false);

            }

            CopyTextCollider();
        }

        /// <summary>
        /// 拷贝文本碰撞盒
        /// </summary>
        private void CopyTextCollider()
        {
            // Nothing happens until the text has been created; when the text has no BoxCollider,
            // Root keeps any collider it already has.
            if (itemText != null && itemText.Root != null)
            {
                // 拷贝碰撞盒
                BoxCollider source = itemText.Root.GetComponent<BoxCollider>();
                if (source != null)
                {
                    BoxCollider itemCollider = Root.GetComponent<BoxCollider>();
                    // The collider is added once and then reused, so repeated calls only update
                    // its center and size.
                    if (itemCollider == null)
                    {
                        itemCollider = Root.AddComponent<BoxCollider>();
                    }
                    itemCollider.center = source.center;
                    itemCollider.size = source.size;
                }
            }
        }

        public void ShowCurrentTime()
        {
            // Local time is used, not UTC.
            System.DateTime futureTime = System.DateTime.Now;

            // pptNowTime is a struct field, so these assignments change it in place on the data
            // object; if it were a property, each access would return a copy and the assignments
            // would not compile.
            ItemDataHFoot.pptNowTime.nYear   = futureTime.Year;
            ItemDataHFoot.pptNowTime.nMonth  = futureTime.Month;
            ItemDataHFoot.pptNowTime.nDay    = futureTime.Day;
            ItemDataHFoot.pptNowTime.nWeekDay = GetDayofWeek((int)futureTime.DayOfWeek);
            ItemDataHFoot.pptNowTime.nHour   = futureTime.Hour;
            ItemDataHFoot.pptNowTime.nMiniute= futureTime.Minute;
            ItemDataHFoot.pptNowTime.nSecond= futureTime.Second;

            if (ItemDataHFoot != null)
            {
                // The layout is derived again from inputTime, the original text, and not from the
                // text now shown, so repeated calls keep the same layout even though the shown
                // text changes.
                ItemDataHFoot.shwoType = GetTimeByType(ItemDataHFoot.inputTime);
            }

            // The paragraphs are rebuilt from the new text, because UpdateText reads the text back
            // from them. Numbers are not padded, so 09:05 at 9:05 appears as "9:5" in the colon
            // layouts.
            ItemText.ReplaceText(TimeConvertToString(ItemDataHFoot.pptNowTime), ItemDataHFoot.textData);

            // Update reads the text back from the rebuilt paragraphs and fits the collider to it.
            Update();

        }

        /// <summary>
        /// 显示PPT初始默认时间
        /// </summary>
        public void ShowPPTInitSetTime()
        {
            // The stored original text is put back, and its paragraphs are rebuilt from it.
            ItemText.ReplaceText(ItemDataHFoot.inputTime, ItemDataHFoot.textData);

            Update();
        }



        /// <summary>
        /// The layout comes from ItemDataHFoot.shwoType, not from the argument, so shwoType must be
        /// set before this is called, as ShowCurrentTime does.
        /// </summary>
        private string TimeConvertToString(ItemDataHeadFoot.PPTSetTime SetTime)
        {
            string strDateTime = "";
            // A layout that has no case here, such as None, leaves the result empty.
            switch (ItemDataHFoot.shwoType)
            {
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day:
                    strDateTime = SetTime.nYear + "/" + SetTime.nMonth + "/" + SetTime.nDay;
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Ch:
                    strDateTime = SetTime.nYear + "年" + SetTime.nMonth + "月" + SetTime.nDay + "日";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day_DayOfWeek_Ch:
                    strDateTime = SetTime.nYear + "年" + SetTime.nMonth + "月" + SetTime.nDay + "日星期" + SetTime.nWeekDay;
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Ch:
                    strDateTime = SetTime.nYear + "年" + SetTime.nMonth + "月";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Hour_Miniute:
                    strDateTime = SetTime.nYear + "年" + SetTime.nMonth + "月" + SetTime.nDay + "日" + SetTime.nHour+ "时" + SetTime.nMiniute+ "分";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day_DayOfWeek_Hour_Miniute_Ch:
                    strDateTime = SetTime.nYear + "年" + SetTime.nMonth + "月" + SetTime.nDay + "日星期" + SetTime.nWeekDay + SetTime.nHour + "时" + SetTime.nMiniute + "分";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Hour_Miniute:
                    strDateTime =SetTime.nHour+ ":" + SetTime.nMiniute;
                    break;
                case ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second:
                    strDateTime = SetTime.nHour + ":" + SetTime.nMiniute + ":" + SetTime.nSecond;
                    break;
                case ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Ch:
                    // "上午" or "下午" is chosen by the hour, and the hour is shown in 12-hour
                    // form, so 15:05 gives "下午3时5分".
                    strDateTime = (SetTime.nHour < 12 ? "上午" : "下午") + ((SetTime.nHour + 11) % 12 + 1) + "时" + SetTime.nMiniute + "分";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second_Miniute:
                    // This uses the same 12-hour rule as above with seconds appended; hour 0
                    // becomes 12, so midnight shows as "上午12时".
                    strDateTime = (SetTime.nHour < 12 ? "上午" : "下午") + ((SetTime.nHour + 11) % 12 + 1) + "时" + SetTime.nMiniute + "分" + SetTime.nSecond+"秒";
                    break;
                case ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Simple:
                    strDateTime = SetTime.nYear + "." + SetTime.nMonth + "." + SetTime.nDay;
                    break;
            }

            return strDateTime;
        }

        /// <summary>
        /// 时间转换星期的汉字
        /// </summary>
        /// <param name="dayWeek"></param>
        /// <returns></returns>
        private string GetDayofWeek(int dayWeek)
        {
            // Takes the DayOfWeek number, from 0 for Sunday through 6, and any value outside 0 to
            // 6 falls back to "一".
            string weekZn = "一";

            switch (dayWeek)
            {
                case 0:
                    weekZn = "日";
                    break;
                case 1:
                    weekZn = "一";
                    break;
                case 2:
                    weekZn = "二";
                    break;
                case 3:
                    weekZn = "三";
                    break;
                case 4:
                    weekZn = "四";
                    break;
                case 5:
                    weekZn = "五";
                    break;
                case 6:
                    weekZn = "六";
                    break;
                default:
                    weekZn = "一";
                    break;

            }

            return weekZn;
        }
        /// <summary>
        /// 根据文本看一下是哪种情况的分类
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private ItemDataHeadFoot.ItemTimeType GetTimeByType(string content)
        {
            // The checks run in a fixed order and the first match wins, so a text with both "/"
            // and "星期" is read as Year_Month_Day. For example, "9:05:30" fails the earlier checks
            // and matches IsTimeWithSec, giving Hour_Miniute_Second. "下午3时5分" has no "/", "星期" or
            // colon time, but contains "午", giving Hour_Miniute_Ch. Every branch assigns, so the
            // starting value never survives.
            ItemDataHeadFoot.ItemTimeType type = ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Ch;

            // content must not be null, since calling Contains on a null string throws.
            if (content.Contains("/"))
            {
                type = ItemDataHeadFoot.ItemTimeType.Year_Month_Day;
            }
            else if (content.Contains("星期"))
            {
               type= content.Contains("时") ? ItemDataHeadFoot.ItemTimeType.Year_Month_Day_DayOfWeek_Hour_Miniute_Ch : ItemDataHeadFoot.ItemTimeType.Year_Month_Day_DayOfWeek_Ch;
            }
            else if (IsTimeWithSec(content) || IsTimeWithoutSec(content))
            {
                type = IsTimeWithSec(content) ? ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second: ItemDataHeadFoot.ItemTimeType.Hour_Miniute;
            }
            else if(content.Contains("午") )
            {
                type = content.Contains("秒") ? ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Second_Miniute : ItemDataHeadFoot.ItemTimeType.Hour_Miniute_Ch;
            }
            else if (content.Contains("分") )
            {
                type = ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Hour_Miniute;
            }
            else if (content.Contains("年"))
            {
                type = content.Contains("日") ? ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Ch: ItemDataHeadFoot.ItemTimeType.Year_Month_Ch;
            }
            else
            {
                // Any text that reaches this point, for instance digits joined by dots, is given
                // the dotted date layout.
                type = ItemDataHeadFoot.ItemTimeType.Year_Month_Day_Simple;
            }

            return type;
        }

        //判断字符串是否为带秒的时间
        public static bool IsTimeWithSec(string StrSource)
        {
            // Matches only the whole string: an hour from 0 to 23 with an optional leading zero
            // below 20, then a minute and a second of one or two digits up to 59. So "9:5:30" and
            // "09:05:30" match, while "24:00:00" or text with spaces around it does not.
            return Regex.IsMatch(StrSource, @"^((20|21|22|23|[0-1]?\d):[0-5]?\d:[0-5]?\d)$");
        }

        //判断字符串是否为不带秒的时间
        public static bool IsTimeWithoutSec(string StrSource)
        {
            // This is the same pattern without seconds, so "12:30" matches and "12:30:00" does
            // not, and the two checks never both match one string.
            return Regex.IsMatch(StrSource, @"^((20|21|22|23|[0-1]?\d):[0-5]?\d)$");
        }


    }
}
