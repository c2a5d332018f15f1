/*
 * Binds at most one TimePicker per DateType to a shared TimeData and keeps the pickers in sync.
 * Adding a picker subscribes to it and sets its Count from the TimeData's MaxTime. When a picker
 * reports a value, the matching part of the time is replaced, every picker is redrawn from the new
 * time, and OnTimeUpdate subscribers receive the total seconds. Setting Time from outside clamps
 * negative values to zero, stores the value and redraws, without notifying subscribers.
 */
using System;
using ND3DPPTCommon;
using System.Collections.Generic;

namespace EltaTix
{
    public class TimePickerHandler
    {
        /// <summary>
        /// Subscribers are stored in and invoked through the WeakAction field, not in a plain
        /// delegate.
        /// </summary>
        public event Action<int> OnTimeUpdate
        {
            add { _onTimeUpdate.Add(value); }
            remove { _onTimeUpdate.Remove(value); }
        }

        /// <summary>
        /// A TimeData passed to the constructor is used directly, so its MaxTime bounds the
        /// pickers' counts.
        /// </summary>
        private readonly TimeData _curTime;

        public TimePickerHandler() : this(new TimeData())
        {
        }

        private readonly Dictionary<DateType, TimePicker> _timePickers = new Dictionary<DateType, TimePicker>();
        private readonly WeakAction<int> _onTimeUpdate = new WeakAction<int>();

        public TimePickerHandler(TimeData timeData)
        {
            _curTime = timeData ?? new TimeData();
        }

        public int Time
        {
            get { return _curTime.Time; }
            set
            {
                if (_curTime != null)
                {
                    if (value < 0)
                    {
                        LogHelper.Log($"{GetType()} Time value < 0");
                        value = 0;
                    }

                    _curTime.Time = value;
                    RefreshUITime();
                }
            }
        }

        public string GetTimeStr()
        {
            return _curTime.GetTimeStr();
        }


        /// <summary>
        /// 添加滚动数字列表
        /// </summary>
        public void AddTimePicker(DateType type, TimePicker picker)
        {
            // A second picker for a type already present is ignored, and the first one stays
            // bound.
            if (!_timePickers.ContainsKey(type))
            {
                picker.OnTimeUpdate += TimePicker_OnTimeUpdate;
                picker.DateType = type;
                _timePickers[type] = picker;

                //设置显示数值总数
                int count = 0;
                switch (type)
                {
                    case DateType.Hour:
                        count = TimeData.HourCount;
                        // A MaxTime below a day limits the hours. For example, 7200 gives
                        // 7200/3600 + 1 = 3 values, 0 to 2. The minute and second cases work the
                        // same way: a MaxTime of 600 gives 11 minutes, and 30 gives 31 seconds.
                        if (_curTime.MaxTime < TimeData.DayValue)
                        {
                            count = _curTime.MaxTime / TimeData.HourValue + 1;
                        }

                        break;
                    case DateType.Minute:
                        count = TimeData.MinuteCount;
                        if (_curTime.MaxTime < TimeData.HourValue)
                        {
                            count = _curTime.MaxTime / TimeData.MinuteValue + 1;
                        }

                        break;
                    case DateType.Second:
                        count = TimeData.SecondCount;
                        if (_curTime.MaxTime < TimeData.MinuteValue)
                        {
                            count = _curTime.MaxTime + 1;
                        }

                        break;
                }

                // Only the count is set here. The picker shows values after the next
                // RefreshUITime, which runs from the Time setter or from a picker update.
                picker.Count = count;
            }
        }

        /// <summary>
        /// The picked part replaces the current one, combined with the other two current parts, and
        /// TimeData clamps the result to its range.
        /// </summary>
        private void TimePicker_OnTimeUpdate(DateType type, int num)
        {
            switch (type)
            {
                case DateType.Hour:
                    _curTime.SetHour(num);
                    break;
                case DateType.Minute:
                    _curTime.SetMinute(num);
                    break;
                case DateType.Second:
                    _curTime.SetSecond(num);
                    break;
            }

            RefreshUITime();
            // Subscribers are notified after every picker has been redrawn, with the clamped
            // total.
            _onTimeUpdate.Invoke(_curTime.Time);
        }

        private void RefreshUITime()
        {
            // Skips pickers that have become null and redraws each remaining one from the matching
            // part of the current time.
            foreach (var pickerData in _timePickers)
            {
                if (pickerData.Value != null)
                {
                    int value = 0;
                    switch (pickerData.Key)
                    {
                        case DateType.Hour:
                            value = _curTime.Hour;
                            break;
                        case DateType.Minute:
                            value = _curTime.Minute;
                            _curTime.SetMinute(value);
                            break;
                        case DateType.Second:
                            value = _curTime.Second;
                            break;
                    }

                    pickerData.Value.RefreshDateList(value);
                }
            }
        }
    }
}
