/*
 * Holds a time of day as whole seconds, clamped into [MinTime, MaxTime] on every write, and splits
 * it into hour, minute and second. The Set methods rebuild the total from one new part and the two
 * current parts. The Add methods shift the total and rely on the clamp. GetTimeStr formats the
 * parts as two-digit fields.
 */
using System;

namespace EltaTix
{
    public class TimeData
    {
        public const int DayValue = 86400;
        public const int HourValue = 3600;
        public const int MinuteValue = 60;
        public const int HourCount = 24;
        public const int MinuteCount = 60;
        public const int SecondCount = 60;

        private int _time = 0;

        public TimeData()
        {
        }

        public TimeData(int time)
        {
            // Clamped against the default range 0 to 86400, because MaxTime still has its initial
            // value here. For example, 90000 becomes 86400.
            Time = time;
        }

        public int Time
        {
            get { return _time; }
            set { _time = CheckClampRange(value); }
        }

        /// <summary>
        /// Defaults to one full day, 86400 seconds, which reads as 24:00:00. Changing MinTime or
        /// MaxTime does not re-clamp the current Time.
        /// </summary>
        public int MaxTime = DayValue;
        public int MinTime = 0;

        //增值数量
        public void AddHour(int num)
        {
            int desTime = num * HourValue;
            if (MaxTime >= DayValue)
            {
                Time += desTime;
            }
            else
            {
                Time = Math.Min(Time + desTime, MaxTime);
            }
        }

        //设置数量
        public void SetHour(int num)
        {
            // At 01:02:03, SetHour(5) gives 5*3600 + 2*60 + 3 = 18123, which is 05:02:03.
            Time = num * HourValue + Minute * MinuteValue + Second;
        }

        //增值数量
        public void AddMinute(int num)
        {
            int desTime = num * MinuteValue;
            if (MaxTime >= HourValue)
            {
                Time += desTime;
            }
            else
            {
                Time = Math.Min(Time + desTime, MaxTime);
            }
        }

        //设置数量
        public void SetMinute(int num)
        {
            // At 01:02:03, SetMinute(30) gives 3600 + 1800 + 3 = 5403.
            Time = Hour * HourValue + num * MinuteValue + Second;
        }

        //增值数量
        public void AddSecond(int num)
        {
            if (MaxTime >= MinTime)
            {
                Time += num;
            }
            else
            {
                Time = Math.Min(Time + num, MaxTime);
            }
        }

        //设置数量
        public void SetSecond(int num)
        {
            Time = Hour * HourValue + Minute * MinuteValue + num;
        }

        private int CheckClampRange(int time)
        {
            if (time > MaxTime) time = MaxTime;
            if (time < MinTime) time = MinTime;
            return time;
        }

        private int CheckLoopRange(int time)
        {
            //检查是否超过限界
            if (time > MaxTime || time >= DayValue)
            {
                time = MinTime + (time - MaxTime);
            }

            if (time < MinTime)
            {
                time = MaxTime - (MinTime - time) + 1;
            }

            return time;
        }

        //当前计算下的小时数
        public int Hour
        {
            // Not wrapped to a day, so a Time of 86400 gives 24.
            get { return Time / HourValue; }
        }

        //当前计算下的分钟数
        public int Minute
        {
            // For Time 3725, 3725/60 = 62 and 62 % 60 = 2. The hour is 1 and the second is 5.
            get { return (Time / MinuteValue) % MinuteValue; }
        }

        //当前计算下的秒数
        public int Second
        {
            get { return (Time % MinuteValue); }
        }

        //获取字符串表示的
        public string GetTimeStr()
        {
            return GetDoubleDigits(Hour) + ":" + GetDoubleDigits(Minute) + ":" + GetDoubleDigits(Second);
        }

        private string GetDoubleDigits(int num)
        {
            // Pads single digits, so 7 becomes "07".
            return num > 9 ? num.ToString() : "0" + num;
        }
    }
}
