/*
 * Singleton that keeps the current monitor list and decides which display hosts the playback
 * window and which hosts the presenter window. MainMonitorCheck writes the display list, the
 * primary monitor and, through DisplayNum, the count. Index setters then copy entries from that
 * list into listWindowInfo, keyed by window type. With two or more displays, the play and
 * presenter indices are kept apart: choosing one moves the other to the first remaining index.
 * Init must run first; it creates the polling object and subscribes to state changes that snapshot
 * the window map on entering Edit and restore it on entering Play.
 */
using System;
using System.Collections.Generic;
using SylaTec;
using UnityEngine;


namespace EltaTix
{
    public class MonitorSetControl
    {
        private static MonitorSetControl _instace;

        #region 全局变量
        /// <summary>
        /// True from Init until the first count change, so the first detection does not re-show the
        /// window fullscreen.
        /// </summary>
        private bool initRefershNum = true;

        private int displayNum = 0;
        /// <summary>
        /// 系统可见显示器数量
        /// </summary>
        public int DisplayNum
        {
            // A zero count triggers a synchronous check through the polling component. isCheck
            // blocks re-entry, because that check reads DisplayNum again before it stores the new
            // count.
            get
            {
                if (displayNum == 0)
                {
                    if (!isCheck)
                    {
                        isCheck = true;
                        MainMonitorCheck mainCheck = AddMainMonitorCheck();
                        if(mainCheck!=null)
                        {
                            mainCheck.CheckImmediately();
                        }
                        isCheck = false;
                    }
                }
                return displayNum;
            }
            // Stores nothing itself. OnDisplayNumChanged writes the field and raises
            // notifications, and equal values are ignored.
            set
            {
                if (displayNum != value)
                {
                    OnDisplayNumChanged(displayNum, value);
                }
            }
        }
        private bool isCheck = false;
        private MonitorMsgHandler.ScreenInfo mainMonitorInfo = null;
        /// <summary>
        /// 当前系统主显示器信息
        /// </summary>
        public MonitorMsgHandler.ScreenInfo MainMonitorInfo
        {
            get
            {
                return mainMonitorInfo;
            }
            set
            {
                mainMonitorInfo = value;
            }
        }
        /// <summary>
        /// 当前系统主显示器名称
        /// </summary>
        private readonly List<string> listDisplayName = new List<string>();
        public List<string> ListDisplayName
        {
            get
            {
                return listDisplayName;
            }
        }
        private int currentMainMonitor = 0;
        /// <summary>
        /// 当前主显示器窗口index
        /// </summary>
        public int CurrentMainMonitor
        {
            get
            {
                return currentMainMonitor;
            }
            set
            {
                // Also reapplies an unchanged value when the window map and the display list
                // differ in size, for example two displays with only the play window recorded, so
                // the entries are rebuilt.
                if (value != currentMainMonitor || listWindowInfo.Count != listDisplayInfo.Count)
                {
                    currentMainMonitor = value;
                    SetWinowIndexInfo();
                }
            }
        }
        int currentViceMonitor = 0;
        int currentPlayWindowIndex = 0;
        /// <summary>
        /// 播放窗口的index
        /// </summary>
        public int CurrentPlayWindowIndex
        {
            get
            {
                return currentPlayWindowIndex;
            }
            // Setting the index copies that display into the MainPlayWindow entry right away, and
            // may move the presenter index.
            set
            {
                currentPlayWindowIndex = value;
                AddMainWindowInfo();
            }
        }
        int currentPresenterWindowIndex = 0;
        /// <summary>
        /// 演讲者模式窗口的index
        /// </summary>
        public int CurrentPresenterWindowIndex
        {
            get
            {
                return currentPresenterWindowIndex;
            }
            // Setting the index copies that display into the PresenterWindow entry. It does not
            // touch the play index.
            set
            {
                currentPresenterWindowIndex = value;
                AddPresenterWindowInfo();
            }
        }
        public enum EnumWindowType
        {
            MainPlayWindow = 1,
            PresenterWindow
        }
        /// <summary>
        /// Per-window copies of display entries, filled by the Add...WindowInfo methods and by
        /// SetWinowIndexInfo.
        /// </summary>
        Dictionary<EnumWindowType, MonitorMsgHandler.ScreenInfo> listWindowInfo = new Dictionary<EnumWindowType, MonitorMsgHandler.ScreenInfo>();
        public Dictionary<EnumWindowType, MonitorMsgHandler.ScreenInfo> ListWindowInfo
        {
            get
            {
                return listWindowInfo;
            }
            set
            {
                listWindowInfo = value;
            }
        }
        List<MonitorMsgHandler.ScreenInfo> listDisplayInfo = new List<MonitorMsgHandler.ScreenInfo>();
        public List<MonitorMsgHandler.ScreenInfo> ListDisplayInfo
        {
            get
            {
                return listDisplayInfo;
            }
            set
            {
                listDisplayInfo = value;
            }
        }

        /// <summary>
        /// Invoked from OnDisplayNumChanged on count changes, except a change from zero.
        /// </summary>
        private Action onMonitorNumChangedEvent = null;
        public Action OnMonitorNumChangedEvent
        {
            get
            {
                return onMonitorNumChangedEvent;
            }
            set
            {
                onMonitorNumChangedEvent = value;
            }
        }

        /// <summary>
        /// Host object for the MainMonitorCheck component; created on demand and destroyed in
        /// Release.
        /// </summary>
        GameObject mainScreenCheckObj = null;
        #endregion

        #region 单例
        private static object locker = new object();

        /// <summary>
        /// Double-checked lock: only the first caller that finds no instance creates one.
        /// </summary>
        public static MonitorSetControl Instance
        {
            get
            {
                if (_instace == null)
                {
                    lock (locker)
                    {
                        if (_instace == null)
                        {
                            _instace = new MonitorSetControl();
                        }
                    }

                }
                return _instace;
            }
        }
        #endregion

        #region 构造函数
        private MonitorSetControl()
        {
        }
        #endregion

        #region 公开函数
        /// <summary>
        /// Window entries captured on entering Edit and written back on entering Play.
        /// </summary>
        MonitorMsgHandler.ScreenInfo mainWindowInitInfo = null;
        MonitorMsgHandler.ScreenInfo viceWindowInitInfo = null;
        public void Init()
        {
            // Resets the count and the first-refresh flag so the next detection is treated as
            // initial, then creates the polling object and subscribes to state transitions.
            displayNum = 0;
            initRefershNum = true;
            AddMainMonitorCheck();
            PPTStateManager.Instance.OnStateTransitionChanged += OnInstanceStateTransition;
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        public void Release()
        {
            // Clears the lists and destroys the polling object. A destroyed Unity object compares
            // equal to null, so a later AddMainMonitorCheck creates a new one.
            isCheck = false;
            listDisplayInfo.Clear();
            listWindowInfo.Clear();
            listDisplayName.Clear();
            if (mainScreenCheckObj != null)
            {
                UnityEngine.Object.DestroyImmediate(mainScreenCheckObj);
            }
            PPTStateManager.Instance.OnStateTransitionChanged -= OnInstanceStateTransition;
        }
        /// <summary>
        /// 获取监视器窗口信息
        /// </summary>
        /// <param name="keyType">窗口标识类型</param>
        /// <returns></returns>
        public MonitorMsgHandler.ScreenInfo GetDisplayInfo(EnumWindowType keyType)
        {
            // Returns null when the map has no entry for that window type.
            MonitorMsgHandler.ScreenInfo screenInfo = null;
            if (listWindowInfo.Count > 0)
            {
                if (listWindowInfo.ContainsKey(keyType))
                {
                    screenInfo = listWindowInfo[keyType];
                }
            }
            return screenInfo;
        }
        public MonitorMsgHandler.ScreenInfo GetDisplayInfo(IntPtr hdcMonitor)
        {
            // Looks up a display by monitor handle. When none matches, it returns a new ScreenInfo
            // with zero size and position rather than null.
            MonitorMsgHandler.ScreenInfo currentDisplayInfo = new MonitorMsgHandler.ScreenInfo();
            foreach (var display in listDisplayInfo)
            {
                if (display.windowHdc == hdcMonitor)
                {
                    return display;
                }

            }
            return currentDisplayInfo;
        }

        /// <summary>
        /// 设置窗口序号信息
        /// </summary>
        public void SetWinowIndexInfo()
        {
            // Recomputes the play and presenter indices from currentMainMonitor and the display
            // list. The value is saved first so EnumMonitorEnd can restore it on the next count
            // change.
            try
            {
                PlayerPrefs.SetInt("currentMainMonitor", currentMainMonitor);
                currentPlayWindowIndex = currentMainMonitor;
                // Above 1, the presenter goes to the primary display and the play window to the
                // first other index. For example, displays [primary, B, C] with currentMainMonitor
                // 2 give presenter 0 and play 1. With fewer than two displays, the play index
                // stays equal to currentMainMonitor and is used only if it lies inside the list.
                if (currentMainMonitor > 1)
                {
                    for (int k = 0; k < listDisplayInfo.Count; k++)
                    {
                        if (listDisplayInfo[k].isMainScreen)
                        {
                            CurrentPresenterWindowIndex = k;
                            break;
                        }
                    }

                    RefreshPlayWindowIndexInfo();
                    // The entry is written here directly, because the play index was set through
                    // the field and not the property, so AddMainWindowInfo did not run.
                    if (currentPlayWindowIndex < listDisplayInfo.Count)
                    {
                        if (listWindowInfo.ContainsKey(EnumWindowType.MainPlayWindow))
                        {
                            listWindowInfo[EnumWindowType.MainPlayWindow] = listDisplayInfo[currentPlayWindowIndex].Clone();
                        }
                        else
                        {
                            listWindowInfo.Add(EnumWindowType.MainPlayWindow, listDisplayInfo[currentPlayWindowIndex].Clone());
                        }
                    }
                }
                else
                {
                    // For 0 or 1, the play window goes to the primary display through the
                    // property. That fills its entry and, outside presenter view, moves the
                    // presenter to the first other index.
                    for (int k = 0; k < listDisplayInfo.Count; k++)
                    {
                        if (listDisplayInfo[k].isMainScreen)
                        {
                            CurrentPlayWindowIndex = k;
                            break;
                        }
                    }
                }
                if (listDisplayInfo.Count >= 2)
                {
                    if (currentMainMonitor == listDisplayInfo.Count )
                    {
                        currentViceMonitor = 0;
                    }
                    else
                    {
                        if (currentMainMonitor == 0)
                        {
                            currentViceMonitor = 2;
                        }
                        else
                        {
                            currentViceMonitor = currentMainMonitor + 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("cls:MonitorSetController func:SetWinowIndexInfo info strMsg:" + e);
            }
        }
        #endregion


        #region 非公开函数
        MainMonitorCheck AddMainMonitorCheck()
        {
            // Creates the host GameObject with a MainMonitorCheck on first use, after which Unity
            // calls its Update every frame. Later calls return the existing component.
            if (mainScreenCheckObj == null)
            {
                mainScreenCheckObj = new GameObject("mainScreenCheckObj", typeof(MainMonitorCheck));
                return mainScreenCheckObj.GetComponent<MainMonitorCheck>();
            }
            else
            {
                return mainScreenCheckObj.GetComponent<MainMonitorCheck>();
            }
        }
        void OnDisplayNumChanged(int oldValue, int newValue)
        {
            // Raises the count event only if a nonzero count was known before. The window is
            // re-shown fullscreen only in Play state and after the first refresh since Init.
            displayNum = newValue;
            if (onMonitorNumChangedEvent != null && oldValue != 0)
            {
                onMonitorNumChangedEvent();
            }
            if (PPTStateManager.Instance.CurState == FSMStateEnum.Play && !initRefershNum)
            {
                WindowController.Instance.ShowWnd(WStyle.FULLSCREEN);
            }
            initRefershNum = false;
        }

        /// <summary>
        /// 添加播放视窗信息
        /// </summary>
        void AddMainWindowInfo()
        {
            try
            {
                LogHelper.Log(string.Format("Func:AddMainWindowInfo currentPlayWindowIndex:{0}, currentMainMonitor:{1}, DisplayInfoNum:{2}",
                    currentPlayWindowIndex, currentMainMonitor, listDisplayInfo.Count));
                // An index at or beyond the list size leaves the existing MainPlayWindow entry
                // unchanged.
                if (currentPlayWindowIndex < listDisplayInfo.Count)
                {
                    if (listWindowInfo.ContainsKey(EnumWindowType.MainPlayWindow))
                    {
                        listWindowInfo[EnumWindowType.MainPlayWindow] = listDisplayInfo[currentPlayWindowIndex].Clone();
                    }
                    else
                    {
                        listWindowInfo.Add(EnumWindowType.MainPlayWindow, listDisplayInfo[currentPlayWindowIndex].Clone());
                    }
                }
                // While presenter view is active, the presenter index is left as it is.
                if (!PresenterViewController.Instance.IsEnterPresenterView)
                {
                    RefreshPresenterWindowIndexInfo();
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("cls:MonitorSetController func:AddMainWindowInfo info strMsg:" + e);
            }
        }

        /// <summary>
        /// 添加演讲者模式窗口信息
        /// </summary>
        void AddPresenterWindowInfo()
        {
            try
            {
                // There is no range check here: an index outside the list throws, the catch logs
                // it, and the map stays unchanged.
                if (listWindowInfo.ContainsKey(EnumWindowType.PresenterWindow))
                {
                    listWindowInfo[EnumWindowType.PresenterWindow] = listDisplayInfo[currentPresenterWindowIndex].Clone();
                }
                else
                {
                    listWindowInfo.Add(EnumWindowType.PresenterWindow, listDisplayInfo[currentPresenterWindowIndex].Clone());
                }
            }
            catch (Exception e)
            {
                LogHelper.LogError("cls:MonitorSetController func:AddPresenterWindowInfo info strMsg:" + e);
            }
        }

        void RefreshPresenterWindowIndexInfo()
        {
            // Moves the presenter to the first index that is not the play index: play 0 gives
            // presenter 1, and play 2 gives presenter 0. With fewer than two displays nothing
            // changes.
            if (listDisplayInfo.Count < 2)
            {
                return;
            }
            else
            {
                for (int i = 0; i < listDisplayInfo.Count; i++)
                {
                    if (i != currentPlayWindowIndex)
                    {
                        CurrentPresenterWindowIndex = i;
                        return;
                    }
                }
            }
        }
        void RefreshPlayWindowIndexInfo()
        {
            // Mirrors the presenter refresh but writes the field directly, so no window entry is
            // updated here. The caller copies the MainPlayWindow entry itself.
            if (listDisplayInfo.Count < 2)
            {
                return;
            }
            else
            {
                for (int i = 0; i < listDisplayInfo.Count; i++)
                {
                    if (i != currentPresenterWindowIndex)
                    {
                        currentPlayWindowIndex = i;
                        return;
                    }
                }
            }
        }
        void OnInstanceStateTransition(object sender, StateTransitionEventArgs e)
        {
            switch (e.CurState)
            {
                case FSMStateEnum.None:
                    break;
                case FSMStateEnum.Edit:
                    // A map with more than one entry holds both keys, since only two window types
                    // exist. A smaller map would make the indexer throw, so that case is only
                    // logged.
                    if (listWindowInfo.Count > 1)
                    {
                        mainWindowInitInfo = listWindowInfo[EnumWindowType.MainPlayWindow];
                        viceWindowInitInfo = listWindowInfo[EnumWindowType.PresenterWindow];
                    }
                    else
                    {
                        LogHelper.Log(string.Format("cls:MonitorSetControl Func: _listWindowInfo.count:{0} is not normal ", listWindowInfo.Count));
                    }
                    break;
                case FSMStateEnum.Play:
                    // Restores the entries captured on entering Edit. These are the same objects,
                    // not copies.
                    if (listWindowInfo.ContainsKey(EnumWindowType.MainPlayWindow) && mainWindowInitInfo != null)
                    {
                        listWindowInfo[EnumWindowType.MainPlayWindow] = mainWindowInitInfo;
                    }
                    if (listWindowInfo.ContainsKey(EnumWindowType.PresenterWindow) && viceWindowInitInfo != null)
                    {
                        listWindowInfo[EnumWindowType.PresenterWindow] = viceWindowInitInfo;
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
