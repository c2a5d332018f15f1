/*
 * Collects usage analytics: a lazily created singleton turns user actions, given as
 * StatisticEventType values, into string event ids and hands them to StatisticManager.Instance,
 * either alone or with a string attribute map. Ids come from two sources: GetEventId prefixes the
 * enum member name, while the obsolete statisticData table holds literal strings filled once in
 * the constructor and still read by the minimize handler and SendPlayData. The constructor
 * subscribes to WndProcController.OnMinWindowEvent to total the time spent minimized, and Release
 * removes that subscription and empties the table. ReadInstallInfo parses a key=value config file
 * that GetInstallInfoValue then queries, so it must run first.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using PriviZo.Statistic;
using System.Text;
using System.IO;

namespace EltaTix
{
    /// <summary>
    /// The parameterless constructor has no access modifier and is therefore private, so code
    /// outside the class reaches the object only through Instance. All state below, meaning the
    /// timing fields, the id table and the install config, lives on that one object for the rest of
    /// the process.
    /// </summary>
    public class StatisticEventImpl
    {
        /// <summary>
        /// Exposed through StartSoftWareTime. This class sets it to zero in the constructor and
        /// never advances it afterwards, so its value is whatever callers assign.
        /// </summary>
        private float _startSoftWareTime;

        /// <summary>
        /// Holds the Time.realtimeSinceStartup reading taken at the most recent minimize.
        /// OnMinWindowEvent writes it on minimize and subtracts it on restore, so a restore
        /// measures correctly only if a minimize came first. While it is still zero, a restore
        /// measures from application start.
        /// </summary>
        private float _minmizeSoftWareStartTime;

        /// <summary>
        /// Running total, in seconds, of every minimized span since startup. Only the restore
        /// branch of OnMinWindowEvent adds to it, and this class never resets it after
        /// construction. Example: spans of 29.5 s and 10 s leave it at 39.5.
        /// </summary>
        private float _minmizeSoftWareDuration;

        /// <summary>
        /// Stored only. Apart from the property getter, this class never reads it back, and the
        /// constructor starts it at zero.
        /// </summary>
        private float _startMenuStartTime; //3DPPT视频制作_28-开始菜单停留时间 开始菜单耗时

        /// <summary>
        /// Backs IsMoreImageInsert. The constructor starts it at false, and after that only the
        /// property setter changes it.
        /// </summary>
        private bool _isMoreImageInsert ;//多图片插入

        /// <summary>
        /// A plain public field with no accessor logic. It defaults to false, and this class never
        /// assigns it, so its value comes entirely from callers.
        /// </summary>
        public bool isCreateFile;//新建次数

        //暂时废弃,新代码不在使用StaticEventType定义ID，改为通过GetEventId(StatisticEventType type) 获取各行为对应ID
        [Obsolete("推荐使用 GetEventId(StatisticEventType type)")]
        public Dictionary<StatisticEventType, string> statisticData;//云图数据

        /// <summary>
        /// GetEventId puts this in front of the enum member name. Changing it alters every id that
        /// GetEventId produces, but it leaves the literal strings in statisticData untouched,
        /// because those spell the text out in full.
        /// </summary>
        private const string Prefix = "3dppt_";

        /// <summary>
        /// Stays null until Instance is first read. If the constructor throws, it also stays null,
        /// so the next read of Instance tries construction again.
        /// </summary>
        private static StatisticEventImpl instance = null;

        /// <summary>
        /// Only the Instance getter uses this lock object, so two threads reading Instance at the
        /// same moment build at most one object between them.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Uses double-checked locking. The outer null test avoids taking the lock once the object
        /// exists. The inner test, repeated inside the lock, stops a thread that was waiting on the
        /// lock from building a second instance. The first access also runs the constructor's table
        /// setup and event subscription.
        /// </summary>
        public static StatisticEventImpl Instance
        {
            get
            {
                // Fast path. After the first successful construction, every call returns here
                // without taking the lock.
                if (instance == null)
                {
                    lock (locker)
                    {
                        // Checked again under the lock, because another thread may have assigned
                        // instance between the outer test and the moment this thread acquired the
                        // lock.
                        if (instance == null)
                        {
                            // If the constructor throws, for example because SetYunTuEventID adds
                            // a duplicate key, this assignment never happens and the exception
                            // propagates to whoever read Instance.
                            instance = new StatisticEventImpl();
                        }
                    }
                }
                // Returns the same object for the rest of the process, even after Release, because
                // Release does not reset the instance field. A released object therefore stays in
                // service with an empty table.
                return instance;
            }
        }

        /// <summary>
        /// Key-to-value pairs from the install config file, filled only by ReadInstallInfo. It is
        /// empty until that method runs, and each run clears it first, so a second call replaces
        /// the previous contents rather than merging with them.
        /// </summary>
        Dictionary<string, string> _InstallConfigDic = new Dictionary<string, string>();

        /// <summary>
        /// Runs once, from the Instance getter. The table is allocated and filled before the window
        /// event is subscribed, so the handler, which indexes the table, can never fire against a
        /// missing or half-filled table.
        /// </summary>
        StatisticEventImpl()
        {
            //初始化云图字典
            statisticData = new Dictionary<StatisticEventType, string>();
            // Must come after the allocation above. A duplicate key inside throws
            // ArgumentException, which aborts construction before the subscription on the next
            // statement.
            SetYunTuEventID();

            //全局监听窗口事件
            WndProcController.OnMinWindowEvent += OnMinWindowEvent;

            // Timing fields start at zero and the image flag at false, matching their default
            // values, so every measurement begins from a known state.
            _startSoftWareTime = 0;
            _minmizeSoftWareDuration = 0;
            // Because the minimize start time is zero here, a restore event that arrives before
            // any minimize measures the whole time since application start.
            _minmizeSoftWareStartTime = 0;
            _startMenuStartTime = 0;
            _isMoreImageInsert = false;
        }

        #region 统计项

        /// <summary>
        /// 软件打开时间，单位秒，云图id :3DPPT视频制作_1-软件使用时间（秒）
        /// </summary>
        public float StartSoftWareTime
        {
            get { return _startSoftWareTime; }
            // A plain pass-through with no validation, so any float a caller assigns, including a
            // negative one, is stored as it is.
            set { _startSoftWareTime = value; }
        }

        /// <summary>
        /// 软件最小化开始时间
        /// </summary>
        public float MinmizeSoftWareStartTime
        {
            get { return _minmizeSoftWareStartTime; }
            // OnMinWindowEvent assigns this on every minimize through Instance. Writing it from
            // outside while the window is minimized shifts the span measured at the next restore.
            set { _minmizeSoftWareStartTime = value; }
        }

        /// <summary>
        /// 软件最小化总时长，单位秒，云图id DurationMinSoftware :3DPPT视频制作_2-软件后台运行时间（秒）
        /// </summary>
        public float MinmizeSoftWareDuration
        {
            get { return _minmizeSoftWareDuration; }
            // Callers may overwrite or reset the running total here. OnMinWindowEvent then adds
            // each new span to whatever value is stored at that point.
            set { _minmizeSoftWareDuration = value; }
        }

        /// <summary>
        /// 开始菜单停留时间
        /// </summary>
        public float StartMenuStartTime
        {
            get { return _startMenuStartTime; }
            // A pass-through only. No method of this class reads this value back to compute
            // anything.
            set { _startMenuStartTime = value; }
        }

        /// <summary>
        /// 多图片插入
        /// </summary>
        public bool IsMoreImageInsert
        {
            get { return _isMoreImageInsert; }
            // A pass-through only. Its value changes nothing else inside this class.
            set { _isMoreImageInsert = value; }
        }

        #endregion
        /// <summary>
        /// 取消订阅事件
        /// </summary>
        public void Release()
        {
            // Empties the obsolete id table. After this, every statisticData[...] lookup,
            // including the ones in SendPlayData, throws KeyNotFoundException. Instance keeps
            // returning this same object and the table is never refilled.
            statisticData.Clear();
            // Removes the same instance method that the constructor subscribed, so the minimize
            // handler stops running. Calling Release again is harmless for the event, because
            // removing a handler that is not attached does nothing.
            WndProcController.OnMinWindowEvent -= OnMinWindowEvent;
        }

        /// <summary>
        /// 获取行为事件对应的ID
        /// </summary>
        public string GetEventId(StatisticEventType type)
        {
            // Concatenating an enum value calls its ToString, which yields the member name:
            // StatisticEventType.Run gives "3dppt_Run". A value with no named member yields its
            // number instead, so (StatisticEventType)9999 gives "3dppt_9999". Renaming an enum
            // member changes the id that gets reported.
            return Prefix + type;
        }

        /// <summary>
        /// 提供独立的埋点上报api
        /// </summary>
        public void SendStatisticEvent(StatisticEventType type)
        {
            // Builds the id from the enum name instead of the table. It therefore works for every
            // enum value, including members that have no table entry, and keeps working after
            // Release has emptied the table.
            StatisticManager.Instance.StatisticEvent(GetEventId(type));
        }

        /// <summary>
        /// 提供独立的带key-value的埋点上报api
        /// </summary> 
        public void SendStatisticMap(StatisticEventType type, Dictionary<string, string> dicAttributes)
        {
            // Uses the same id construction as SendStatisticEvent. The attribute map is passed to
            // StatisticManager as it is, with no copy or check of its keys or values made here.
            StatisticManager.Instance.StatisticEventMap(GetEventId(type), dicAttributes);
        }

        #region 云图

        /// <summary>
        /// 载入云图eventId
        /// </summary>
        void SetYunTuEventID()
        {
            // Each key goes through Dictionary.Add, which throws ArgumentException if the same
            // StatisticEventType appears twice; that would abort the constructor and therefore the
            // first read of Instance. The order of the calls has no effect on lookups. Reading a
            // key that was never added throws KeyNotFoundException.
            statisticData.Add(StatisticEventType.Run,                                               "3dppt_Run");
            statisticData.Add(StatisticEventType.RunUpdate,                                         "3dppt_RunUpdate");
            statisticData.Add(StatisticEventType.CheckUpdate,                                       "3dppt_CheckUpdate");
            statisticData.Add(StatisticEventType.Close,                                             "3dppt_Close");
            // The start and end of the start menu have separate ids. This table only names them;
            // it records no timing between them.
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_Start,                         "3dppt_MenuPanel_StartMenu_Start");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_End,                           "3dppt_MenuPanel_StartMenu_End");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_CutClick,                      "3dppt_MenuPanel_StartMenu_CutClick");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_CopyClick,                     "3dppt_MenuPanel_StartMenu_CopyClick");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_FormatClick,                   "3dppt_MenuPanel_StartMenu_FormatClick");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_PasteClick,                    "3dppt_MenuPanel_StartMenu_PasteClick");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_NewCreate,                     "3dppt_MenuPanel_StartMenu_NewCreate");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_ConfirmSaveFile,               "3dppt_MenuPanel_StartMenu_ConfirmSaveFile");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_NoSaveFile,                    "3dppt_MenuPanel_StartMenu_NoSaveFile");
            statisticData.Add(StatisticEventType.MenuPanel_StartMenu_CancelOperate,                 "3dppt_MenuPanel_StartMenu_CancelOperate");
            statisticData.Add(StatisticEventType.TextPanel_TextChoose,                              "3dppt_TextPanel_TextChoose");
            statisticData.Add(StatisticEventType.TextPanel_TextSizeChoose,                          "3dppt_TextPanel_TextSizeChoose");
            statisticData.Add(StatisticEventType.TextPanel_TextSizeInput,                           "3dppt_TextPanel_TextSizeInput");
            statisticData.Add(StatisticEventType.TextPanel_TextAdd,                                 "3dppt_TextPanel_TextAdd");
            statisticData.Add(StatisticEventType.TextPanel_TextDec,                                 "3dppt_TextPanel_TextDec");
            statisticData.Add(StatisticEventType.TextPanel_TextDirection,                           "3dppt_TextPanel_TextDirection");
            statisticData.Add(StatisticEventType.TextPanel_TextHorizon,                             "3dppt_TextPanel_TextHorizon");
            statisticData.Add(StatisticEventType.TextPanel_TextCrossWizse,                          "3dppt_TextPanel_TexCrossWizse");
            statisticData.Add(StatisticEventType.TextPanel_TexBold,                                 "3dppt_TextPanel_TexBold");
            statisticData.Add(StatisticEventType.TextPanel_TexItalic,                               "3dppt_TextPanel_TexItalic");
            statisticData.Add(StatisticEventType.TextPanel_TextUnderline,                           "3dppt_TextPanel_TextUnderline");
            statisticData.Add(StatisticEventType.TextPanel_TextShadow,                              "3dppt_TextPanel_TextShadow");
            statisticData.Add(StatisticEventType.TextPanel_TextStrike,                              "3dppt_TextPanel_TextStrike");
            statisticData.Add(StatisticEventType.TextPanel_TextKerning,                             "3dppt_TextPanel_TextKerning");
            statisticData.Add(StatisticEventType.TextPanel_TextCaseSet,                             "3dppt_TextPanel_TextCaseSet");
            statisticData.Add(StatisticEventType.TextPanel_TextColorSet,                            "3dppt_TextPanel_TextColorSet");
            statisticData.Add(StatisticEventType.TextPanel_TextClearStyle,                          "3dppt_TextPanel_TextClearStyle");
            statisticData.Add(StatisticEventType.TextPanel_LeftAlign,                               "3dppt_TextPanel_LeftAlign");
            statisticData.Add(StatisticEventType.TextPanel_CenterAlign,                             "3dppt_TextPanel_CenterAlign");
            statisticData.Add(StatisticEventType.TextPanel_RightAlign,                              "3dppt_TextPanel_RightAlign");
            statisticData.Add(StatisticEventType.TextPanel_BlockAlign,                              "3dppt_TextPanel_BlockAlign");
            statisticData.Add(StatisticEventType.TextPanel_StretchAlign,                            "3dppt_TextPanel_StretchAlign");
            statisticData.Add(StatisticEventType.TextPanel_TextMark,                                "3dppt_TextPanel_TextMark");
            statisticData.Add(StatisticEventType.TextPanel_TextNumberMark,                          "3dppt_TextPanel_TextNumberMark");
            statisticData.Add(StatisticEventType.TextPanel_TextLineSpaceSet,                        "3dppt_TextPanel_TextLineSpaceSet");
            statisticData.Add(StatisticEventType.TextPanel_DecreaseIndent,                          "3dppt_TextPanel_DecreaseIndent");
            statisticData.Add(StatisticEventType.TextPanel_IncreaseIndent,                          "3dppt_TextPanel_IncreaseIndent");
            // Example: statisticData[StatisticEventType.StartMenu_TextClick] returns
            // "3dppt_StartMenu_TextClick". This is the same string GetEventId returns for that
            // member, because this literal is the prefix followed by the member name.
            statisticData.Add(StatisticEventType.StartMenu_TextClick,                               "3dppt_StartMenu_TextClick");
            statisticData.Add(StatisticEventType.StartMenu_ImageClick,                              "3dppt_StartMenu_ImageClick");
            statisticData.Add(StatisticEventType.StartMenu_AudioClick,                              "3dppt_StartMenu_AudioClick");
            statisticData.Add(StatisticEventType.StartMenu_VideoClick,                              "3dppt_StartMenu_VideoClick");
            statisticData.Add(StatisticEventType.StartMenu_ShapeClick,                              "3dppt_StartMenu_ShapeClick");
            statisticData.Add(StatisticEventType.StartMenu_ThemeScenceSet,                          "3dppt_StartMenu_ThemeScenceSet");
            statisticData.Add(StatisticEventType.StartMenu_DisplayTemplateClick,                    "3dppt_StartMenu_DisplayTemplateClick");
            statisticData.Add(StatisticEventType.StartMenu_ThransitionSet,                          "3dppt_StartMenu_ThransitionSet");
            // Keys for the insert menu and its sub-panels (image edit, audio and video settings)
            // are interleaved in this run. Their position in the list carries no meaning, because
            // the dictionary is read only by key.
            statisticData.Add(StatisticEventType.InsertMenu_TextClick,                              "3dppt_InsertMenu_TextClick");
            statisticData.Add(StatisticEventType.InsertMenu_TextTypeChoose,                         "3dppt_InsertMenu_TextTypeChoose");
            statisticData.Add(StatisticEventType.InsertMenu_ImageClick,                             "3dppt_InsertMenu_ImageClick");
            statisticData.Add(StatisticEventType.ImageEditPanel_BorderSet,                          "3dppt_ImageEditPanel_BorderSet");
            statisticData.Add(StatisticEventType.ImageEditPanel_BorderClear,                        "3dppt_ImageEditPanel_BorderClear");
            statisticData.Add(StatisticEventType.ImageEditPanel_BorderThickSet_Click,               "3dppt_ImageEditPanel_BorderThickSet_Click");
            statisticData.Add(StatisticEventType.ImageEditPanel_BorderThickSet_Drag,                "3dppt_ImageEditPanel_BorderThickSet_Drag");
            statisticData.Add(StatisticEventType.InsertMenu_AudioClick,                             "3dppt_InsertMenu_AudioClick");
            statisticData.Add(StatisticEventType.AudioSetMenu_PlaymodeSet,                          "3dppt_AudioSetMenu_PlaymodeSet");
            statisticData.Add(StatisticEventType.AudioSetMenu_NoneStyle,                            "3dppt_AudioSetMenu_NoneStyle");
            statisticData.Add(StatisticEventType.AudioSetMenu_HideOnPlay,                           "3dppt_AudioSetMenu_HideOnPlay");
            statisticData.Add(StatisticEventType.AudioSetMenu_LoopPlay,                             "3dppt_AudioSetMenu_LoopPlay");
            statisticData.Add(StatisticEventType.AudioSetMenu_AcrossSliderPlay,                     "3dppt_AudioSetMenu_AcrossSliderPlay");
            statisticData.Add(StatisticEventType.AudioSetMenu_BackGroundPlay,                       "3dppt_AudioSetMenu_BackGroundPlay");
            statisticData.Add(StatisticEventType.InsertMenu_VedioClick,                             "3dppt_InsertMenu_VedioClick");
            statisticData.Add(StatisticEventType.VedioSetMenu_PlaymodeSet,                          "3dppt_VedioSetMenu_PlaymodeSet");
            statisticData.Add(StatisticEventType.VedioSetMenu_ShowmodeSet,                          "3dppt_VedioSetMenu_ShowmodeSet");
            statisticData.Add(StatisticEventType.VedioSetMenu_WindowPlay,                           "3dppt_VedioSetMenu_WindowPlay");
            statisticData.Add(StatisticEventType.VedioSetMenu_EffectPlay,                           "3dppt_VedioSetMenu_EffectPlay");
            statisticData.Add(StatisticEventType.VedioSetMenu_LoopPlay,                             "3dppt_VedioSetMenu_LoopPlay");
            statisticData.Add(StatisticEventType.VedioSetMenu_HidePlayer,                           "3dppt_VedioSetMenu_HidePlayer");
            statisticData.Add(StatisticEventType.StartMenu_3DLocalInsert,                           "3dppt_StartMenu_3DLocalInsert");
            statisticData.Add(StatisticEventType.StartMenu_3DLineInsert,                            "3dppt_StartMenu_3DLineInsert");
            // Shape format ids carry the sub-panel in the name. For example,
            // InsertMenu_ShapeFormatMenu_ReviseLineWidth maps to
            // "3dppt_InsertMenu_ShapeFormatMenu_ReviseLineWidth", and GetEventId produces the same
            // string for that member.
            statisticData.Add(StatisticEventType.InsertMenu_InsertShape,                            "3dppt_InsertMenu_InsertShape");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeType,        "3dppt_InsertMenu_ShapeFormatMenu_ReviseShapeType");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeThemeType,   "3dppt_InsertMenu_ShapeFormatMenu_ReviseShapeThemeType");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseShapeColor,       "3dppt_InsertMenu_ShapeFormatMenu_ReviseShapeColor");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseLineType,         "3dppt_InsertMenu_ShapeFormatMenu_ReviseLineType");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseLineWidth,        "3dppt_InsertMenu_ShapeFormatMenu_ReviseLineWidth");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseArrowType,        "3dppt_InsertMenu_ShapeFormatMenu_ReviseArrowType");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_FillLine_ReviseOpacityType,   "3dppt_InsertMenu_ShapeFormatMenu_FillLine_ReviseOpacityType");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_ReviseFillColor,       "3dppt_InsertMenu_ShapeFormatMenu_ReviseFillColor");
            statisticData.Add(StatisticEventType.InsertMenu_ShapeFormatMenu_FillOut_ReviseOpacityType,   "3dppt_InsertMenu_ShapeFormatMenu_FillOut_ReviseOpacityType");
            statisticData.Add(StatisticEventType.InsertMenu_Insert3DModel,                  "3dppt_InsertMenu_Insert3DModel");
            statisticData.Add(StatisticEventType.InsertMenu_InsertChart,                            "3dppt_InsertMenu_InsertChart");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_AddRow,                   "3dppt_InsertMenu_ChartEditMenu_AddRow");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartName,          "3dppt_InsertMenu_ChartEditMenu_ReviseChartName");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartSingleColor,   "3dppt_InsertMenu_ChartEditMenu_ReviseChartSingleColor");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartGradualColor,  "3dppt_InsertMenu_ChartEditMenu_ReviseChartGradualColor");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_ReviseChartMaterial,      "3dppt_InsertMenu_ChartEditMenu_ReviseChartMaterial");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_ChangeTemplateType,       "3dppt_InsertMenu_ChartEditMenu_ChangeTemplateType");
            statisticData.Add(StatisticEventType.InsertMenu_ChartEditMenu_PreviewTemplate,          "3dppt_InsertMenu_ChartEditMenu_PreviewTemplate");
            statisticData.Add(StatisticEventType.InsertMenu_InsertHyperlink,                        "3dppt_InsertMenu_InsertHyperlink");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_LinkOperate,          "3dppt_InsertMenu_HyperlinkEditMenu_LinkOperate");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_ClueSet,              "3dppt_InsertMenu_HyperlinkEditMenu_ClueSet");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_FileChoose,           "3dppt_InsertMenu_HyperlinkEditMenu_FileChoose");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_BackPreLevel,         "3dppt_InsertMenu_HyperlinkEditMenu_BackPreLevel");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_ChooseFileLocation,   "3dppt_InsertMenu_HyperlinkEditMenu_ChooseFileLocation");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_Submit,               "3dppt_InsertMenu_HyperlinkEditMenu_Submit");
            statisticData.Add(StatisticEventType.InsertMenu_HyperlinkEditMenu_Cancel,               "3dppt_InsertMenu_HyperlinkEditMenu_Cancel");
            statisticData.Add(StatisticEventType.InsertMenu_Insert3DText,                           "3dppt_InsertMenu_Insert3DText");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_PreviewPlay,             "3dppt_InsertMenu_3DTextEditMenu_PreviewPlay");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeFont,              "3dppt_InsertMenu_3DTextEditMenu_ChangeFont");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeColor,             "3dppt_InsertMenu_3DTextEditMenu_ChangeColor");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextLayout,        "3dppt_InsertMenu_3DTextEditMenu_ChangeTextLayout");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextShape,         "3dppt_InsertMenu_3DTextEditMenu_ChangeTextShape");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeOpacityType,       "3dppt_InsertMenu_3DTextEditMenu_ChangeOpacityType");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeRepeatType,        "3dppt_InsertMenu_3DTextEditMenu_ChangeRepeatType");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_EditText,                "3dppt_InsertMenu_3DTextEditMenu_EditText");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ChangeTextSize,          "3dppt_InsertMenu_3DTextEditMenu_ChangeTextSize");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_ApplyTextSet,            "3dppt_InsertMenu_3DTextEditMenu_ApplyTextSet");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_Close,                   "3dppt_InsertMenu_3DTextEditMenu_Close");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_UndoRedo,                "3dppt_InsertMenu_3DTextEditMenu_UndoRedo");
            statisticData.Add(StatisticEventType.InsertMenu_3DTextEditMenu_PlayMode,                "3dppt_InsertMenu_3DTextEditMenu_PlayMode");
            statisticData.Add(StatisticEventType.InsertMenu_3DLineInsert,                           "3dppt_InsertMenu_3DLineInsert");
            statisticData.Add(StatisticEventType.MainStageArea_SwitchView,                          "3dppt_MainStageArea_SwitchView");
            statisticData.Add(StatisticEventType.MainStageArea_MoveItem,                            "3dppt_MainStageArea_MoveItem");
            statisticData.Add(StatisticEventType.MainStageArea_RoteteItemByX,                       "3dppt_MainStageArea_RoteteItemByX");
            statisticData.Add(StatisticEventType.MainStageArea_RoteteItemByY,                       "3dppt_MainStageArea_RoteteItemByY");
            statisticData.Add(StatisticEventType.MainStageArea_RoteteItemByZ,                       "3dppt_MainStageArea_RoteteItemByZ");
            statisticData.Add(StatisticEventType.MainStageArea_AdjustItemDistance,                  "3dppt_MainStageArea_AdjustItemDistance");
            statisticData.Add(StatisticEventType.SoftwareTitle_Save,                                "3dppt_SoftwareTitle_Save");
            statisticData.Add(StatisticEventType.SoftwareTitle_SaveMore,                            "3dppt_SoftwareTitle_SaveMore");
            statisticData.Add(StatisticEventType.SoftwareTitle_SaveMore_Save,                       "3dppt_SoftwareTitle_SaveMore_Save");
            statisticData.Add(StatisticEventType.SoftwareTitle_SaveMore_SaveAs,                     "3dppt_SoftwareTitle_SaveMore_SaveAs");
            statisticData.Add(StatisticEventType.SoftwareTitle_Undo,                                "3dppt_SoftwareTitle_Undo");
            statisticData.Add(StatisticEventType.SoftwareTitle_Redo,                                "3dppt_SoftwareTitle_Redo");
            statisticData.Add(StatisticEventType.SoftwareTitle_Play,                                "3dppt_SoftwareTitle_Play");
            statisticData.Add(StatisticEventType.StartMenuBar_PlayBegin,                            "3dppt_StartMenuBar_PlayBegin");
            statisticData.Add(StatisticEventType.StartMenuBar_PlayNow,                              "3dppt_StartMenuBar_PlayNow");
            statisticData.Add(StatisticEventType.StartMenuBar_MorePlayBegin,                        "3dppt_StartMenuBar_MorePlayBegin");
            statisticData.Add(StatisticEventType.StartMenuBar_MorePlayNow,                          "3dppt_StartMenuBar_MorePlayNow");
            // SendPlayData reads Mobile_PlayNow, Mobile_PlayBegin and MobileWechat_Play through
            // the indexer. Removing any of these three entries makes the matching branch there
            // throw KeyNotFoundException.
            statisticData.Add(StatisticEventType.Mobile_PlayBegin,                                  "3dppt_Mobile_PlayBegin");
            statisticData.Add(StatisticEventType.Mobile_PlayNow,                                    "3dppt_Mobile_PlayNow");
            statisticData.Add(StatisticEventType.MobileWechat_Play,                                 "3dppt_MobileWechat_Play");
            statisticData.Add(StatisticEventType.SoftwareTitle_OpenPPT,                             "3dppt_SoftwareTitle_OpenPPT");
            statisticData.Add(StatisticEventType.SoftwareTitle_SwichPPT,                            "3dppt_SoftwareTitle_SwichPPT");
            statisticData.Add(StatisticEventType.SoftwareTitle_ClosePPT,                            "3dppt_SoftwareTitle_ClosePPT");
            statisticData.Add(StatisticEventType.SoftwareTitle_CreatePPT,                           "3dppt_SoftwareTitle_CreatePPT");
            statisticData.Add(StatisticEventType.SoftwareTitle_OnekeyOpen,                          "3dppt_SoftwareTitle_OnekeyOpen");
            // The minimize branch of OnMinWindowEvent reads this entry. Without it, that branch
            // throws instead of reporting.
            statisticData.Add(StatisticEventType.SoftwareTitle_MinWindow,                           "3dppt_SoftwareTitle_MinWindow");
            statisticData.Add(StatisticEventType.SoftwareTitle_MaxWindow,                           "3dppt_SoftwareTitle_MaxWindow");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_StartPlay,                  "3dppt_SoftwareBottomFunction_StartPlay");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_ScaleControl_Shrink,        "3dppt_SoftwareBottomFunction_ScaleControl_Shrink");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_ScaleControl_Enlarge,       "3dppt_SoftwareBottomFunction_ScaleControl_Enlarge");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_ScaleControl_Default,       "3dppt_SoftwareBottomFunction_ScaleControl_Default");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_WholePreview,              "3dppt_StartMenuBar_Themescene_WholePreview");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Preview,                   "3dppt_StartMenuBar_Themescene_Preview");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Preview_Play,              "3dppt_StartMenuBar_Themescene_Preview_Play");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Detail,                    "3dppt_StartMenuBar_Themescene_Detail");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Detail_Left,               "3dppt_StartMenuBar_Themescene_Detail_Left");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Detail_Right,              "3dppt_StartMenuBar_Themescene_Detail_Right");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Apply,                     "3dppt_StartMenuBar_Themescene_Apply");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Exit,                      "3dppt_StartMenuBar_Themescene_Exit");
            // Each background action (change, apply, apply to all, close) is its own key. The
            // option the user chose is therefore carried by which id is sent, not by an attribute.
            statisticData.Add(StatisticEventType.Background_Change,                                "3dppt_Background_Change");
            statisticData.Add(StatisticEventType.Background_Change_Apply,                           "3dppt_Background_Change_Apply");
            statisticData.Add(StatisticEventType.Background_Change_ApplyAll,                        "3dppt_Background_Change_ApplyAll");
            statisticData.Add(StatisticEventType.Background_Change_Close,                           "3dppt_Background_Change_Close");
            statisticData.Add(StatisticEventType.ThransitionSet_Search,                             "3dppt_ThransitionSet_Search");
            statisticData.Add(StatisticEventType.ThransitionSet_Preview,                            "3dppt_ThransitionSet_Preview");
            statisticData.Add(StatisticEventType.ThransitionSet_All,                                "3dppt_ThransitionSet_All");
            statisticData.Add(StatisticEventType.ThransitionSet_CameraMotion,                       "3dppt_ThransitionSet_CameraMotion");
            statisticData.Add(StatisticEventType.ThransitionSet_SmoothCohesion,                     "3dppt_ThransitionSet_SmoothCohesion");
            statisticData.Add(StatisticEventType.ThransitionSet_Type_Forward,                       "3dppt_ThransitionSet_Type_Forward");
            statisticData.Add(StatisticEventType.ThransitionSet_Type_Reverse,                       "3dppt_ThransitionSet_Type_Reverse");
            statisticData.Add(StatisticEventType.ThransitionSet_ApplyOne,                           "3dppt_ThransitionSet_ApplyOne");
            statisticData.Add(StatisticEventType.ThransitionSet_ApplyAll,                           "3dppt_ThransitionSet_ApplyAll");
            statisticData.Add(StatisticEventType.ThransitionSet_Close,                              "3dppt_ThransitionSet_Close");
            statisticData.Add(StatisticEventType.ThumbnailsBar_Select,                              "3dppt_ThumbnailsBar_Select");
            statisticData.Add(StatisticEventType.ThumbnailsBar_Transition_Change,                   "3dppt_ThumbnailsBar_Transition_Change");
            statisticData.Add(StatisticEventType.ThumbnailsBar_Expand,                              "3dppt_ThumbnailsBar_Expand");
            statisticData.Add(StatisticEventType.ThumbnailsBar_Collapse,                            "3dppt_ThumbnailsBar_Collapse");
            statisticData.Add(StatisticEventType.ThumbnailsBar_NewSlide,                            "3dppt_ThumbnailsBar_NewSlide");
            statisticData.Add(StatisticEventType.ThumbnailsBar_CopySlide,                           "3dppt_ThumbnailsBar_CopySlide");
            statisticData.Add(StatisticEventType.ThumbnailsBar_CutSlide,                            "3dppt_ThumbnailsBar_CutSlide");
            statisticData.Add(StatisticEventType.ThumbnailsBar_PasteSlide,                          "3dppt_ThumbnailsBar_PasteSlide");
            statisticData.Add(StatisticEventType.ThumbnailsBar_DeleteSlide,                         "3dppt_ThumbnailsBar_DeleteSlide");
            statisticData.Add(StatisticEventType.ThumbnailsBar_Reorder,                             "3dppt_ThumbnailsBar_Reorder");
            statisticData.Add(StatisticEventType.ThumbnailsBar_DimensionsChange,                    "3dppt_ThumbnailsBar_DimensionsChange");
            statisticData.Add(StatisticEventType.ThumbnailsBar_AddNewPage,                          "3dppt_ThumbnailsBar_AddNewPage");
            statisticData.Add(StatisticEventType.Play_PrevPage,                                     "3dppt_Play_PrevPage");
            statisticData.Add(StatisticEventType.Play_NextPage,                                     "3dppt_Play_NextPage");
            statisticData.Add(StatisticEventType.Play_SwitchPage,                                   "3dppt_Play_SwitchPage");
            statisticData.Add(StatisticEventType.Play_OpenPanel,                                    "3dppt_Play_OpenPanel");
            statisticData.Add(StatisticEventType.Play_ShrinkPanel,                                  "3dppt_Play_ShrinkPanel");
            statisticData.Add(StatisticEventType.Play_SwitchPrevPage,                               "3dppt_Play_SwitchPrevPage");
            statisticData.Add(StatisticEventType.Play_SwitchNextPage,                               "3dppt_Play_SwitchNextPage");
            statisticData.Add(StatisticEventType.Play_OpenMenu,                                     "3dppt_Play_OpenMenu");
            statisticData.Add(StatisticEventType.Play_CloseMenu,                                    "3dppt_Play_CloseMenu");
            statisticData.Add(StatisticEventType.Play_Menu_Copy,                                    "3dppt_Play_Menu_Copy");
            statisticData.Add(StatisticEventType.Play_Menu_Delete,                                  "3dppt_Play_Menu_Delete");
            statisticData.Add(StatisticEventType.Play_Video_Play,                                   "3dppt_Play_Video_Play");
            statisticData.Add(StatisticEventType.Play_Video_FullPlay,                               "3dppt_Play_Video_FullPlay");
            statisticData.Add(StatisticEventType.Play_Video_ExitFull,                               "3dppt_Play_Video_ExitFull");
            statisticData.Add(StatisticEventType.Play_Audio_Play,                                   "3dppt_Play_Audio_Play");
            statisticData.Add(StatisticEventType.Play_Exit,                                         "3dppt_Play_Exit");
            // Update_Check is a different key from CheckUpdate near the top of the table, and the
            // two map to different strings. A caller must choose the member whose id it wants
            // reported.
            statisticData.Add(StatisticEventType.Update_Check,                                      "3dppt_Update_Check");
            statisticData.Add(StatisticEventType.Update_BeginDownload,                              "3dppt_Update_BeginDownload");
            statisticData.Add(StatisticEventType.Update_DownloadFinish,                             "3dppt_Update_DownloadFinish");
            statisticData.Add(StatisticEventType.Update_BeginCover,                                 "3dppt_Update_BeginCover");
            statisticData.Add(StatisticEventType.Update_CoverFinish,                                "3dppt_Update_CoverFinish");
            statisticData.Add(StatisticEventType.Update_Cancel,                                     "3dppt_Update_Cancel");
            statisticData.Add(StatisticEventType.Update_ProcessClose,                               "3dppt_Update_ProcessClose");
            // The nesting in these names is text only. The table holds no parent-child link
            // between, for example, LogoMenu_GeneralSet and LogoMenu_GeneralSet_BasicSet, so each
            // level has to be reported on its own.
            statisticData.Add(StatisticEventType.LogoMenu,                                          "3dppt_LogoMenu");
            statisticData.Add(StatisticEventType.LogoMenu_OpenFile,                                 "3dppt_LogoMenu_OpenFile");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet,                               "3dppt_LogoMenu_GeneralSet");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet,                      "3dppt_LogoMenu_GeneralSet_BasicSet");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_SelectShow,           "3dppt_LogoMenu_GeneralSet_BasicSet_SelectShow");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_SelectShow_Close,     "3dppt_LogoMenu_GeneralSet_BasicSet_SelectShow_Close");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_DefaultOpenExe,       "3dppt_LogoMenu_GeneralSet_BasicSet_DefaultOpenExe");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_DefaultOpenExe_Close, "3dppt_LogoMenu_GeneralSet_BasicSet_DefaultOpenExe_Close");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_RightShow,            "3dppt_LogoMenu_GeneralSet_BasicSet_RightShow");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_RightShow_Close,      "3dppt_LogoMenu_GeneralSet_BasicSet_RightShow_Close");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_DownloadSet,                   "3dppt_LogoMenu_GeneralSet_DownloadSet");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_DownloadSet_ClearCache,        "3dppt_LogoMenu_GeneralSet_DownloadSet_ClearCache");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_LanguageSet,                   "3dppt_LogoMenu_GeneralSet_LanguageSet");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_LanguageSet_Select,            "3dppt_LogoMenu_GeneralSet_LanguageSet_Select");
            statisticData.Add(StatisticEventType.LogoMenu_UpdateLog,                                "3dppt_LogoMenu_UpdateLog");
            statisticData.Add(StatisticEventType.LogoMenu_AboutUs,                                  "3dppt_LogoMenu_AboutUs");
            statisticData.Add(StatisticEventType.LogoMenu_AboutUs_UploadLog,                        "3dppt_LogoMenu_AboutUs_UploadLog");
            statisticData.Add(StatisticEventType.LogoMenu_AboutUs_Close,                            "3dppt_LogoMenu_AboutUs_Close");
            statisticData.Add(StatisticEventType.LogoMenu_PerformanceCheck,                         "3dppt_LogoMenu_PerformanceCheck");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_OpenShortcut,         "3dppt_LogoMenu_GeneralSet_BasicSet_OpenShortcut");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_BasicSet_OpenShortcut_Close,   "3dppt_LogoMenu_GeneralSet_BasicSet_OpenShortcut_Close");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_FluencySet,                    "3dppt_LogoMenu_GeneralSet_FluencySet");
            statisticData.Add(StatisticEventType.LogoMenu_GeneralSet_FluencySet_Select,             "3dppt_LogoMenu_GeneralSet_FluencySet_Select");
            statisticData.Add(StatisticEventType.InsertMenu_InsertSheet,                            "3dppt_InsertMenu_InsertSheet");
            statisticData.Add(StatisticEventType.InsertMenu_InsertFormula,                          "3dppt_InsertMenu_InsertFormula");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_TagDown,                   "3dppt_StartMenuBar_Themescene_TagDown");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_PageSwitch,                "3dppt_StartMenuBar_Themescene_PageSwitch");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_TagSwitch,                 "3dppt_StartMenuBar_Themescene_TagSwitch");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Search,                    "3dppt_StartMenuBar_Themescene_Search");
            statisticData.Add(StatisticEventType.StartMenuBar_Themescene_Download,                  "3dppt_StartMenuBar_Themescene_Download");
            // The restore branch of OnMinWindowEvent reads this entry and sends it with the
            // measured duration attached. Removing it makes that branch throw.
            statisticData.Add(StatisticEventType.SoftwareTaskBar_RestoreWindow,                     "3dppt_SoftwareTaskBar_RestoreWindow");
            statisticData.Add(StatisticEventType.ActionPanel_TabClick,                              "3dppt_ActionPanel_TabClick");
            statisticData.Add(StatisticEventType.ActionPanel_ActionItemClick,                       "3dppt_ActionPanel_ActionItemClick");
            statisticData.Add(StatisticEventType.ActionPanel_OpenDropDownList,                      "3dppt_ActionPanel_OpenDropDownList");
            statisticData.Add(StatisticEventType.ActionPanel_SwitchNextPageAction,                  "3dppt_ActionPanel_SwitchNextPageAction");
            statisticData.Add(StatisticEventType.ActionPanel_SwitchLastPageAction,                  "3dppt_ActionPanel_SwitchLastPageAction");
            statisticData.Add(StatisticEventType.ActionPane_Dropdown_ApplyAction,                   "3dppt_ActionPane_Dropdown_ApplyAction");
            statisticData.Add(StatisticEventType.ActionEffect,                                      "3dppt_ActionEffect");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveRight,                       "3dppt_ActionEffect_Text_MoveRight");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveUp,                          "3dppt_ActionEffect_Text_MoveUp");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveCW,                          "3dppt_ActionEffect_Text_MoveCW");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveLeft,                        "3dppt_ActionEffect_Text_MoveLeft");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveDown,                        "3dppt_ActionEffect_Text_MoveDown");
            statisticData.Add(StatisticEventType.ActionEffect_Text_MoveACW,                         "3dppt_ActionEffect_Text_MoveACW");
            statisticData.Add(StatisticEventType.ActionEffect_Text_EffectTiny,                      "3dppt_ActionEffect_Text_EffectTiny");
            statisticData.Add(StatisticEventType.ActionEffect_Text_EffectMiddle,                    "3dppt_ActionEffect_Text_EffectMiddle");
            statisticData.Add(StatisticEventType.ActionEffect_Text_EffectStrong,                    "3dppt_ActionEffect_Text_EffectStrong");
            statisticData.Add(StatisticEventType.ActionEffect_Text_HalfRotate,                      "3dppt_ActionEffect_Text_HalfRotate");
            statisticData.Add(StatisticEventType.ActionEffect_Text_Rotate,                          "3dppt_ActionEffect_Text_Rotate");
            statisticData.Add(StatisticEventType.ActionEffect_Text_Constant,                        "3dppt_ActionEffect_Text_Constant");
            statisticData.Add(StatisticEventType.ActionEffect_Text_ViewCenter,                      "3dppt_ActionEffect_Text_ViewCenter");
            statisticData.Add(StatisticEventType.ActionEffect_Text_ObjCenter,                       "3dppt_ActionEffect_Text_ObjCenter");
            statisticData.Add(StatisticEventType.ActionEffect_Text_Once,                            "3dppt_ActionEffect_Text_Once");
            statisticData.Add(StatisticEventType.ActionEffect_Text_Twice,                           "3dppt_ActionEffect_Text_Twice");
            statisticData.Add(StatisticEventType.AddActionClick,                                    "3dppt_AddActionClick");
            statisticData.Add(StatisticEventType.AddAction_SelectAction,                            "3dppt_AddAction_SelectAction");
            statisticData.Add(StatisticEventType.DeleteActionClick,                                 "3dppt_DeleteActionClick");
            statisticData.Add(StatisticEventType.ClearActionClick,                                  "3dppt_ClearActionClick");
            statisticData.Add(StatisticEventType.OpenActionWindow,                                  "3dppt_OpenActionWindow");
            statisticData.Add(StatisticEventType.ActionWindow_Play,                                 "3dppt_ActionWindow_Play");
            statisticData.Add(StatisticEventType.ActionWindow_PreviewAction,                        "3dppt_ActionWindow_PreviewAction");
            statisticData.Add(StatisticEventType.ActionWindow_StopPreviewAction,                    "3dppt_ActionWindow_StopPreviewAction");
            statisticData.Add(StatisticEventType.ActionWindow_Morechoice,                           "3dppt_ActionWindow_Morechoice");
            statisticData.Add(StatisticEventType.ActionWindow_Morechoice_DeleteAction,              "3dppt_ActionWindow_Morechoice_DeleteAction");
            statisticData.Add(StatisticEventType.ActionWindow_Close,                                "3dppt_ActionWindow_Close");
            // Each start-way, speed and sound choice has its own key. The chosen option is
            // therefore identified by which id is sent rather than by a value inside the event.
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureStartway_ClickStart,          "3dppt_ActionPanel_ConfigureStartway_ClickStart");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureStartway_StartWhenPrevious,   "3dppt_ActionPanel_ConfigureStartway_StartWhenPrevious");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureStartway_StartAfterPrevious,  "3dppt_ActionPanel_ConfigureStartway_StartAfterPrevious");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_VeryVerySlow,           "3dppt_ActionPanel_ConfigureSpeed_VeryVerySlow");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_VerySlow,               "3dppt_ActionPanel_ConfigureSpeed_VerySlow");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_LittleSlow,             "3dppt_ActionPanel_ConfigureSpeed_LittleSlow");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_Slow,                   "3dppt_ActionPanel_ConfigureSpeed_Slow");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_Normal,                 "3dppt_ActionPanel_ConfigureSpeed_Normal");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_Fast,                   "3dppt_ActionPanel_ConfigureSpeed_Fast");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSpeed_VeryFast,               "3dppt_ActionPanel_ConfigureSpeed_VeryFast");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSoundType_None,               "3dppt_ActionPanel_ConfigureSoundType_None");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSoundType_Explode,            "3dppt_ActionPanel_ConfigureSoundType_Explode");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSoundType_Suction,            "3dppt_ActionPanel_ConfigureSoundType_Suction");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSoundType_Hammer,             "3dppt_ActionPanel_ConfigureSoundType_Hammer");
            statisticData.Add(StatisticEventType.ActionPanel_ConfigureSoundType_Other,              "3dppt_ActionPanel_ConfigureSoundType_Other");
            statisticData.Add(StatisticEventType.ActionPanel_ActionRank_MoveForward,                "3dppt_ActionPanel_ActionRank_MoveForward");
            statisticData.Add(StatisticEventType.ActionPanel_ActionRank_MoveBack,                   "3dppt_ActionPanel_ActionRank_MoveBack");
            statisticData.Add(StatisticEventType.ActionPanel_PreviewAction,                         "3dppt_ActionPanel_PreviewAction");
            statisticData.Add(StatisticEventType.ShortCut_Resource_DirectionKey,                    "3dppt_ShortCut_Resource_DirectionKey");
            statisticData.Add(StatisticEventType.ShortCut_Resource_CtrlDirectionKey,                "3dppt_ShortCut_Resource_CtrlDirectionKey");
            statisticData.Add(StatisticEventType.ShortCut_Resource_ShiftDrag,                       "3dppt_ShortCut_Resource_ShiftDrag");
            statisticData.Add(StatisticEventType.ShortCut_Resource_CtrlDrag,                        "3dppt_ShortCut_Resource_CtrlDrag");
            statisticData.Add(StatisticEventType.ShortCut_Resource_CtrlShiftDrag,                   "3dppt_ShortCut_Resource_CtrlShiftDrag");
            statisticData.Add(StatisticEventType.ShortCut_Resource_AltDirectionKey,                 "3dppt_ShortCut_Resource_AltDirectionKey");
            statisticData.Add(StatisticEventType.ShortCut_Resource_AltCtrlDirectionKey,             "3dppt_ShortCut_Resource_AltCtrlDirectionKey");
            statisticData.Add(StatisticEventType.ShortCut_Resource_CtrlTab,                         "3dppt_ShortCut_Resource_CtrlTab");
            statisticData.Add(StatisticEventType.ShortCut_Resource_DragItemCorner,                  "3dppt_ShortCut_Resource_DragItemCorner");
            statisticData.Add(StatisticEventType.ShortCut_Resource_ShiftlDirectionKey,              "3dppt_ShortCut_Resource_ShiftlDirectionKey");
            statisticData.Add(StatisticEventType.ShortCut_Resource_CtrlShiftlDirectionKey,          "3dppt_ShortCut_Resource_CtrlShiftlDirectionKey");
            // Example: GetEventId(StatisticEventType.ShortcutKey_F5) also gives
            // "3dppt_ShortcutKey_F5". For this member, sending through SendStatisticEvent and
            // sending this table entry report the same id.
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_O,                                "3dppt_ShortcutKey_Ctrl_O");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_N,                                "3dppt_ShortcutKey_Ctrl_N");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_S,                                "3dppt_ShortcutKey_Ctrl_S");
            statisticData.Add(StatisticEventType.ShortcutKey_CtrlShiftS_F12,                        "3dppt_ShortcutKey_CtrlShiftS_F12");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Z,                                "3dppt_ShortcutKey_Ctrl_Z");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Y,                                "3dppt_ShortcutKey_Ctrl_Y");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_C,                                "3dppt_ShortcutKey_Ctrl_C");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_V,                                "3dppt_ShortcutKey_Ctrl_V");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_X,                                "3dppt_ShortcutKey_Ctrl_X");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_M,                                "3dppt_ShortcutKey_Ctrl_M");
            statisticData.Add(StatisticEventType.ShortcutKey_F5,                                    "3dppt_ShortcutKey_F5");
            statisticData.Add(StatisticEventType.ShortcutKey_ShiftF5,                               "3dppt_ShortcutKey_ShiftF5");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_UpDown,                           "3dppt_ShortcutKey_Ctrl_UpDown");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_ScrollUp,                         "3dppt_ShortcutKey_Ctrl_ScrollUp");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_ScrollDown,                       "3dppt_ShortcutKey_Ctrl_ScrollDown");
            statisticData.Add(StatisticEventType.ShortcutKey_Next_PageOrAnimation,                  "3dppt_ShortcutKey_Next_PageOrAnimation");
            statisticData.Add(StatisticEventType.ShortcutKey_Prev_PageOrAnimation,                  "3dppt_ShortcutKey_Prev_PageOrAnimation");
            statisticData.Add(StatisticEventType.ShortcutKey_TurnToPage,                            "3dppt_ShortcutKey_TurnToPage");
            statisticData.Add(StatisticEventType.ShortcutKey_Shift_Right,                           "3dppt_ShortcutKey_Shift_Right");
            statisticData.Add(StatisticEventType.ShortcutKey_Shift_Left,                            "3dppt_ShortcutKey_Shift_Left");
            statisticData.Add(StatisticEventType.ShortcutKey_CtrlShift_Right,                       "3dppt_ShortcutKey_CtrlShift_Right");
            statisticData.Add(StatisticEventType.ShortcutKey_CtrlShift_Left,                        "3dppt_ShortcutKey_CtrlShift_Left");
            statisticData.Add(StatisticEventType.ShortcutKey_Shift_UpDown,                          "3dppt_ShortcutKey_Shift_UpDown");
            statisticData.Add(StatisticEventType.ShortcutKey_Text_Esc,                              "3dppt_ShortcutKey_Text_Esc");
            statisticData.Add(StatisticEventType.ShortcutKey_Text_Enter,                            "3dppt_ShortcutKey_Text_Enter");
            statisticData.Add(StatisticEventType.ShortcutKey_Text_Ctrl_A,                           "3dppt_ShortcutKey_Text_Ctrl_A");
            statisticData.Add(StatisticEventType.ShortcutKey_Text_DoubleClick,                      "3dppt_ShortcutKey_Text_DoubleClick");
            statisticData.Add(StatisticEventType.ShortcutKey_Left,                                  "3dppt_ShortcutKey_Left");
            statisticData.Add(StatisticEventType.ShortcutKey_Right,                                 "3dppt_ShortcutKey_Right");
            statisticData.Add(StatisticEventType.ShortcutKey_Up,                                    "3dppt_ShortcutKey_Up");
            statisticData.Add(StatisticEventType.ShortcutKey_Down,                                  "3dppt_ShortcutKey_Down");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Left,                             "3dppt_ShortcutKey_Ctrl_Left");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Right,                            "3dppt_ShortcutKey_Ctrl_Right");
            statisticData.Add(StatisticEventType.ShortcutKey_End,                                   "3dppt_ShortcutKey_End");
            statisticData.Add(StatisticEventType.ShortcutKey_Home,                                  "3dppt_ShortcutKey_Home");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Up,                               "3dppt_ShortcutKey_Ctrl_Up");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Down,                             "3dppt_ShortcutKey_Ctrl_Down");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_End,                              "3dppt_ShortcutKey_Ctrl_End");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Home,                             "3dppt_ShortcutKey_Ctrl_Home");
            statisticData.Add(StatisticEventType.ShortcutKey_Backspace,                             "3dppt_ShortcutKey_Backspace");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Backspace,                        "3dppt_ShortcutKey_Ctrl_Backspace");
            statisticData.Add(StatisticEventType.ShortcutKey_Delete,                                "3dppt_ShortcutKey_Delete");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Delete,                           "3dppt_ShortcutKey_Ctrl_Delete");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_A_Object,                         "3dppt_ShortcutKey_Ctrl_A_Object");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_A_Page,                           "3dppt_ShortcutKey_Ctrl_A_Page");
            statisticData.Add(StatisticEventType.ShortcutKey_Shift_F3,                              "3dppt_ShortcutKey_Shift_F3");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_B,                                "3dppt_ShortcutKey_Ctrl_B");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_U,                                "3dppt_ShortcutKey_Ctrl_U");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_I,                                "3dppt_ShortcutKey_Ctrl_I");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Equals,                           "3dppt_ShortcutKey_Ctrl_Equals");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Shift_Add,                        "3dppt_ShortcutKey_Ctrl_Shift_Add");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Space,                            "3dppt_ShortcutKey_Ctrl_Space");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_K,                                "3dppt_ShortcutKey_Ctrl_K");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_E,                                "3dppt_ShortcutKey_Ctrl_E");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_J,                                "3dppt_ShortcutKey_Ctrl_J");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_L,                                "3dppt_ShortcutKey_Ctrl_L");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_R,                                "3dppt_ShortcutKey_Ctrl_R");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Add_WordSize,                     "3dppt_ShortcutKey_Ctrl_Add_WordSize");
            statisticData.Add(StatisticEventType.ShortcutKey_Ctrl_Min_WordSize,                     "3dppt_ShortcutKey_Ctrl_Min_WordSize");
            // The note panel ids keep separate keys for opening each confirmation and for its
            // Confirm and Cancel answers. A full delete flow therefore produces two events, one
            // for the prompt and one for the answer.
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_NoteClick,                 "3dppt_SoftwareBottomFunction_NoteClick");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_AdjustWindowLocationAndSize,        "3dppt_SoftwareBottomFunction_Note_AdjustWindowLocationAndSize");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_RebackDefaultSize,                  "3dppt_SoftwareBottomFunction_Note_RebackDefaultSize");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_NoteMenuPanelClick,                      "3dppt_SoftwareBottomFunction_NoteMenuPanelClick");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_ShowOrHideNotePanel,                    "3dppt_SoftwareBottomFunction_ShowOrHideNotePanel");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteNote,                    "3dppt_SoftwareBottomFunction_Note_DeleteNote");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteNote_Confirm,            "3dppt_SoftwareBottomFunction_Note_DeleteNote_Confirm");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteNote_Cancel,            "3dppt_SoftwareBottomFunction_Note_DeleteNote_Cancel");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote,                "3dppt_SoftwareBottomFunction_Note_DeleteAllNote");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote_Confirm,        "3dppt_SoftwareBottomFunction_Note_DeleteAllNote_Confirm");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_DeleteAllNote_Cancel,        "3dppt_SoftwareBottomFunction_Note_DeleteAllNote_Cancel");
            statisticData.Add(StatisticEventType.SoftwareBottomFunction_Note_EditNote,      "3dppt_SoftwareBottomFunction_Note_EditNote");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Search,      "3dppt_ShowMoreViewFunction_Search");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Search_Clear,      "3dppt_ShowMoreViewFunction_Search_Clear");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_3D_Type,      "3dppt_ShowMoreViewFunction_3D_Type");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Close,      "3dppt_ShowMoreViewFunction_Close");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_DownloadResource,      "3dppt_ShowMoreViewFunction_DownloadResource");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Insert,      "3dppt_ShowMoreViewFunction_Insert");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Preview,      "3dppt_ShowMoreViewFunction_Preview");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Previous_Page,      "3dppt_ShowMoreViewFunction_Previous_Page");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Next_Page,      "3dppt_ShowMoreViewFunction_Next_Page");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_First_Page,      "3dppt_ShowMoreViewFunction_First_Page");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_Last_Page,      "3dppt_ShowMoreViewFunction_Last_Page");
            statisticData.Add(StatisticEventType.ShowMoreViewFunction_3DLocalInsert,      "3dppt_ShowMoreViewFunction_3DLocalInsert");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Previous,      "3dppt_ThreeDPreviewFunction_Previous");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Next,      "3dppt_ThreeDPreviewFunction_Next");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Insert,      "3dppt_ThreeDPreviewFunction_Insert");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_DownloadResource,      "3dppt_ThreeDPreviewFunction_DownloadResource");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Play,      "3dppt_ThreeDPreviewFunction_Play");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Close,      "3dppt_ThreeDPreviewFunction_Close");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Previous_Group,      "3dppt_ThreeDPreviewFunction_Previous_Group");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Next_Group,      "3dppt_ThreeDPreviewFunction_Next_Group");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Init_Location,      "3dppt_ThreeDPreviewFunction_Init_Location");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Hide_OperateView,      "3dppt_ThreeDPreviewFunction_Hide_OperateView");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Show_OperateView,      "3dppt_ThreeDPreviewFunction_Show_OperateView");
            statisticData.Add(StatisticEventType.ThreeDPreviewFunction_Select_Resource,      "3dppt_ThreeDPreviewFunction_Select_Resource");
            statisticData.Add(StatisticEventType.ImportModelFunction_DlgModelAlert_Sure,      "3dppt_ImportModelFunction_DlgModelAlert_Sure");
            statisticData.Add(StatisticEventType.ImportModelFunction_DlgModelAlert_Close,      "3dppt_ImportModelFunction_DlgModelAlert_Close");
            statisticData.Add(StatisticEventType.RightKey_PlayPPT,      "3dppt_RightKey_PlayPPT");
            statisticData.Add(StatisticEventType.Player_MainTitlePanel_Hover,      "3dppt_Player_MainTitlePanel_Hover");
            statisticData.Add(StatisticEventType.PlayMode_End_Replay,      "3dppt_PlayMode_End_Replay");
            statisticData.Add(StatisticEventType.RecentlyFile_OpenFile,      "3dppt_RecentlyFile_OpenFile");
            statisticData.Add(StatisticEventType.RecentlyFile_RightClick,      "3dppt_RecentlyFile_RightClick");
            statisticData.Add(StatisticEventType.RecentlyFile_Play,      "3dppt_RecentlyFile_Play");
            statisticData.Add(StatisticEventType.RecentlyFile_FixedToList,      "3dppt_RecentlyFile_FixedToList");
            statisticData.Add(StatisticEventType.RecentlyFile_CancleFixed,      "3dppt_RecentlyFile_CancleFixed");
            statisticData.Add(StatisticEventType.RecentlyFile_DeleteFromList,      "3dppt_RecentlyFile_DeleteFromList");
            statisticData.Add(StatisticEventType.RecentlyFile_ClearAllRecord,      "3dppt_RecentlyFile_ClearAllRecord");
            statisticData.Add(StatisticEventType.RecentlyFile_OpenFileWhereIs,      "3dppt_RecentlyFile_OpenFileWhereIs");
            statisticData.Add(StatisticEventType.RecentlyFile_CheckBackup,      "3dppt_RecentlyFile_CheckBackup");
            statisticData.Add(StatisticEventType.RecentlyFile_Restore,      "3dppt_RecentlyFile_Restore");
            statisticData.Add(StatisticEventType.RecentlyFile_Refresh,      "3dppt_RecentlyFile_Refresh");
            statisticData.Add(StatisticEventType.RecentlyFile_ClearAllUselessRecords,      "3dppt_RecentlyFile_ClearAllUselessRecords");
            statisticData.Add(StatisticEventType.Software_Crashes,      "3dppt_Software_Crashes");
            statisticData.Add(StatisticEventType.Update_Exit,      "3dppt_Update_Exit");
            statisticData.Add(StatisticEventType.Backup_Open,      "3dppt_Backup_Open");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Restore,      "3dppt_Backup_Abnormal_Restore");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Progress_Cancle,      "3dppt_Backup_Abnormal_Progress_Cancle");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Notify_Restore,      "3dppt_Backup_Abnormal_Notify_Restore");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Notify_Cancle,      "3dppt_Backup_Abnormal_Notify_Cancle");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Notify_Yes,      "3dppt_Backup_Abnormal_Notify_Yes");
            statisticData.Add(StatisticEventType.Backup_Abnormal_Notify_No,      "3dppt_Backup_Abnormal_Notify_No");
            statisticData.Add(StatisticEventType.Backup_List_Full_Selected,      "3dppt_Backup_List_Full_Selected");
            statisticData.Add(StatisticEventType.Backup_List_Batch_delete,      "3dppt_Backup_List_Batch_delete");
            statisticData.Add(StatisticEventType.Backup_List_Batch_Restore,      "3dppt_Backup_List_Batch_Restore");
            statisticData.Add(StatisticEventType.Backup_List_Module,      "3dppt_Backup_List_Module");
            statisticData.Add(StatisticEventType.Backup_List_Restore,      "3dppt_Backup_List_Restore");
            statisticData.Add(StatisticEventType.Backup_List_Delete,      "3dppt_Backup_List_Delete");
            statisticData.Add(StatisticEventType.Backup_List_Delete_Yes,      "3dppt_Backup_List_Delete_Yes");
            statisticData.Add(StatisticEventType.Backup_List_Delete_No,      "3dppt_Backup_List_Delete_No");
            statisticData.Add(StatisticEventType.Backup_Detail_Module,      "3dppt_Backup_Detail_Module");
            statisticData.Add(StatisticEventType.Backup_Detail_delete,      "3dppt_Backup_Detail_delete");
            statisticData.Add(StatisticEventType.Backup_Detail_Restore,      "3dppt_Backup_Detail_Restore");
            statisticData.Add(StatisticEventType.Backup_Search,      "3dppt_Backup_Search");
            statisticData.Add(StatisticEventType.Backup_Setting,      "3dppt_Backup_Setting");
            statisticData.Add(StatisticEventType.Backup_Setting_EnableBackup,      "3dppt_Backup_Setting_EnableBackup");
            statisticData.Add(StatisticEventType.Backup_Setting_Back,      "3dppt_Backup_Setting_Back");
            statisticData.Add(StatisticEventType.Backup_Close,      "3dppt_Backup_Close");
            statisticData.Add(StatisticEventType.Switch_Click,      "3dppt_Switch_Click");
            statisticData.Add(StatisticEventType.Switch_Preview_Effect,      "3dppt_Switch_Preview_Effect");
            statisticData.Add(StatisticEventType.Switch_Preview_Effect_Drown,      "3dppt_Switch_Preview_Effect_Drown");
            statisticData.Add(StatisticEventType.Switch_Preview_Effect_Positive,      "3dppt_Switch_Preview_Effect_Positive");
            statisticData.Add(StatisticEventType.Switch_Preview_Effect_Reverse,      "3dppt_Switch_Preview_Effect_Reverse");
            statisticData.Add(StatisticEventType.Switch_Effect_Click,      "3dppt_Switch_Effect_Click");
            statisticData.Add(StatisticEventType.Switch_More_Effect_Click,      "3dppt_Switch_More_Effect_Click");
            statisticData.Add(StatisticEventType.Switch_Effect_Option_Click,      "3dppt_Switch_Effect_Option_Click");
            statisticData.Add(StatisticEventType.Switch_Effect_Option_Tag,      "3dppt_Switch_Effect_Option_Tag");
            statisticData.Add(StatisticEventType.Switch_Effect_Time_Setting,      "3dppt_Switch_Effect_Time_Setting");
            statisticData.Add(StatisticEventType.Switch_Effect_Sound_Setting,      "3dppt_Switch_Effect_Sound_Setting");
            statisticData.Add(StatisticEventType.Switch_Effect_PPT_Ratio_Click,      "3dppt_Switch_Effect_PPT_Ratio_Click");
            statisticData.Add(StatisticEventType.Switch_Effect_PPT_Ratio_Options,      "3dppt_Switch_Effect_PPT_Ratio_Options");
            statisticData.Add(StatisticEventType.Switch_Effect_Restore_Default,      "3dppt_Switch_Effect_Restore_Default");
            statisticData.Add(StatisticEventType.Switch_Effect_Restore_Cancle,      "3dppt_Switch_Effect_Restore_Cancle");
            statisticData.Add(StatisticEventType.Switch_Effect_Restore_Sure,      "3dppt_Switch_Effect_Restore_Sure");
            // This is the last entry. Any StatisticEventType member that is reported through this
            // table must be added here, otherwise looking it up throws KeyNotFoundException.
            // Members reported only through GetEventId need no entry.
            statisticData.Add(StatisticEventType.Switch_Effect_Apply_All,      "3dppt_Switch_Effect_Apply_All");
        }

        #endregion

        #region 事件

        /// <summary>
        /// Receives true when the window is minimized and false when it is restored, so each
        /// minimize and restore pair produces two events, the second carrying the elapsed seconds.
        /// It goes through Instance rather than this; both refer to the same object, because only
        /// the constructor, which runs solely from Instance, subscribes the handler.
        /// </summary>
        private void OnMinWindowEvent(bool isMinize)
        {
            // Time.realtimeSinceStartup keeps advancing while the application is minimized or
            // paused and ignores Time.timeScale, so the difference between two readings is real
            // wall-clock time in the background.
            if (isMinize)
            {
                //最小化
                Instance.MinmizeSoftWareStartTime = Time.realtimeSinceStartup;
                // Reads the id from the obsolete table. After Release the table is empty, but
                // Release also detaches this handler, so this lookup no longer runs.
                StatisticManager.Instance.StatisticEvent(Instance.statisticData[StatisticEventType.SoftwareTitle_MinWindow]);
            }
            else
            {
                //从后台进入
                float time = Time.realtimeSinceStartup - Instance.MinmizeSoftWareStartTime;
                // Worked example: minimized at 120.5 s and restored at 150.0 s gives time = 29.5.
                // That value is added to the total and reported below. If no minimize preceded
                // this restore, the start is still zero and the whole run time is added.
                Instance.MinmizeSoftWareDuration += time;

                // A new map is built on every restore, so each call to StatisticManager receives
                // its own dictionary.
                Dictionary<string, string> Attributes = new Dictionary<string, string>();
                // float.ToString() formats with the current culture, so 29.5 is sent as "29,5" on
                // systems whose decimal separator is a comma.
                Attributes.Add("SoftwareMinDuration", time.ToString());
                // Unlike the minimize branch, this one sends a keyed map, so the duration travels
                // as the SoftwareMinDuration attribute of the restore event.
                StatisticManager.Instance.StatisticEventMap(Instance.statisticData[StatisticEventType.SoftwareTaskBar_RestoreWindow], Attributes);
            }
        }

        #endregion

        #region 安装信息相关

        /// <summary>
        /// Each run clears the dictionary first and then loads the file if it exists. A missing
        /// file leaves the dictionary empty without raising any error. Any exception is logged and
        /// swallowed, and the pairs stored before the failure are kept, so callers cannot tell a
        /// partial load from a complete one.
        /// </summary>
        public void ReadInstallInfo()
        {
            try
            {
                string pSkinPath = string.Empty;
                // Application.dataPath plus "/../" points one folder above the data folder; the
                // skins/config subfolder is looked up below that point.
                string strRootDir = UnityEngine.Application.dataPath + "/../";
                pSkinPath = Path.Combine(strRootDir, "skins/config");

                // Cleared before the existence check, so calling this after the file has been
                // removed drops the values that were loaded earlier.
                _InstallConfigDic.Clear();

                //加载文件
                string pInstallConfigFile = pSkinPath + "/config.int";
                // A missing file is not treated as an error; the method simply returns with the
                // dictionary empty.
                if (!string.IsNullOrEmpty(pInstallConfigFile) && File.Exists(pInstallConfigFile))
                {
                    // Reads every line at once using the GB2312 code page. A read failure, or an
                    // encoding that cannot be obtained, throws into the catch below.
                    String[] pInstallConfig = File.ReadAllLines(pInstallConfigFile, Encoding.GetEncoding("GB2312"));

                    for (int i = 0; i < pInstallConfig.Length; i++)
                    {
                        String key;
                        String value;
                        string pLine = pInstallConfig[i];
                        // Empty lines are skipped before pLine[0] is read, since indexing an empty
                        // string would throw.
                        if (!string.IsNullOrEmpty(pLine))
                        {
                            // Only the first '=' splits the line, so a value may itself contain
                            // '='.
                            int index = pLine.IndexOf('=');
                            // Lines starting with '[' are section headers and are skipped even
                            // when they contain '='. Sections are not tracked, so a key that
                            // appears under two sections keeps the later value. Lines with no '='
                            // are also skipped.
                            if (pLine[0] == '[' || index < 0)
                            {
                                continue;
                            }

                            // Example: "k=v=1" gives key "k" and value "v=1". Nothing is trimmed,
                            // so "a = b" stores the key "a " with the value " b".
                            key = pLine.Substring(0, index);
                            value = pLine.Substring(index + 1);
                            // Assigns through the indexer rather than Add, so a repeated key
                            // overwrites the earlier value instead of throwing.
                            _InstallConfigDic[key] = value;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // The failure is only logged, so this method never throws to its caller.
                LogHelper.LogError(e, "");
            }
        }

        /// <summary>
        /// Returns string.Empty when nothing has been loaded. Once pairs are loaded and the key is
        /// absent, it returns null instead, because TryGetValue sets its out argument to the type's
        /// default. Callers must handle both results.
        /// </summary>
        public string GetInstallInfoValue(string strKey)
        {
            string strValue = string.Empty;
            // Because of this guard, a null key returns string.Empty while the dictionary is
            // empty. Once the dictionary holds entries, the same null key makes TryGetValue throw
            // ArgumentNullException.
            if (_InstallConfigDic.Count > 0)
            {
                _InstallConfigDic.TryGetValue(strKey, out strValue);
            }
            return strValue;
        }

        /// <summary>
        /// PlayProcess.exe埋点数据上报
        /// </summary>
        public void SendPlayData(string strOper, string strType, string strValue)
        {
            // Turns string codes from the play process into events. Comparisons are exact and
            // case-sensitive, so "Play" or " play" is ignored. Any strOper other than "play"
            // returns without reporting anything.
            if (strOper == "play")
            {
                // A strType of "3" or "4" reports one of two events, chosen by strValue. Any other
                // strValue with these types sends nothing.
                if (strType == "3" || strType == "4")
                {
                    if (strValue == "0")
                    {
                        // Example: ("play", "3", "0") sends Mobile_PlayNow's id, and ("play", "4",
                        // "1") sends Mobile_PlayBegin's id. Both lookups go through the table, so
                        // they throw after Release.
                        StatisticManager.Instance.StatisticEvent(Instance.statisticData[StatisticEventType.Mobile_PlayNow]);
                    }
                    else if (strValue == "1")
                    {
                        StatisticManager.Instance.StatisticEvent(Instance.statisticData[StatisticEventType.Mobile_PlayBegin]);
                    }
                }
                else if (strType == "8" || strType == "9")
                {
                    // For "8" and "9", strValue is not examined, so every such call sends
                    // MobileWechat_Play. Any other strType, such as "5", reports nothing at all.
                    StatisticManager.Instance.StatisticEvent(Instance.statisticData[StatisticEventType.MobileWechat_Play]);
                }
            }
        }

        #endregion

    }
}
