/*
 * Holds the program's user-interface text and shared constants as static members of one partial
 * class. Fixed values are compile-time constants: Windows file-dialog filter strings, Chinese
 * labels for effects and text styles, an action key and two card texture paths. The grouped text
 * properties work differently. Each read asks MultiLanguageManager.Instance for a string by a
 * literal ID, which in most cases is the property's own name. ConvertLanguage is the
 * language-switch helper. It records a locale code in CurrentLanguage and returns a language name.
 * The properties keep no cached value, so every read reflects whatever the manager returns at that
 * moment.
 */
using MultiLanguage;
using SylaTec;
using Newtonsoft.Json;

namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        #region 对话框通用规范 文件类型统一

        /// <summary>
        /// Each filter uses the Win32 common-dialog layout: display text, a NUL, then the
        /// semicolon-separated patterns, then a closing NUL. The text inside the parentheses is
        /// only shown to the user. The part after the first \0 is what the dialog actually matches.
        /// Because every constant already ends in \0, several can be joined with + to offer several
        /// entries. For example, COMMON_PPT_FILE_OPEN_FILTER + COMMON_ALLFILE_FILE_FILTER gives a
        /// "PPT Files" entry followed by an "All Files" entry. These are public const values, so
        /// the compiler copies them into the code that uses them. Callers in other assemblies must
        /// be rebuilt to see a changed value.
        /// </summary>
        public const string COMMON_PPT_FILE_OPEN_FILTER = "PPT Files(*.pptx;*.3dpx)\0*.pptx;*.3dpx\0";
        /// <summary>
        /// Matches only the .card extension. The display text is a fixed Chinese string and is not
        /// looked up through the language manager, so it stays the same whichever language is
        /// selected.
        /// </summary>
        public const string COMMON_CARD_FILE_OPEN_FILTER = "知识卡文件(*.card)\0*.card\0";
        /// <summary>
        /// Uses *.* as its pattern, so it matches every file name. It is typically appended after a
        /// narrower filter so the user can still pick any file.
        /// </summary>
        public const string COMMON_ALLFILE_FILE_FILTER = "All Files(*.*)\0*.*\0";
        /// <summary>
        /// The pattern list here is the union of the document, workbook, presentation, database,
        /// project and HTML filters below, plus .one, .vsd, .xml and .pub. Checking case by case:
        /// docx/docm/doc, the four spreadsheet patterns, the six presentation patterns,
        /// mdb/mdw/mda/mde/adp, mpp/mpd and htm/html/mht/mhtml all appear. The display text repeats
        /// the pattern list by hand. When a pattern is added or removed, both halves must be
        /// edited, or the shown text will disagree with what the dialog matches.
        /// </summary>
        public const string COMMON_OFFICE_FILE_FILTER = "Office 文件(*.htm;*.html;*.mht;*.mhtml;*.docx;*.docm;*.doc;*.xlsx;*.xlsm;*.xlsb;*.xls;*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps;*.mdb;*.mdw;*.mda;*.mde;*.mpp;*.mpd;*.adp;*.one;*.vsd;*.xml;*.pub)\0*.htm;*.html;*.mht;*.mhtml;*.docx;*.docm;*.doc;*.xlsx;*.xlsm;*.xlsb;*.xls;*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps;*.mdb;*.mdw;*.mda;*.mde;*.mpp;*.mpd;*.adp;*.one;*.vsd;*.xml;*.pub\0";
        /// <summary>
        /// Combines the HTML, text, GIF, JPEG and VRML patterns with .url. It does not include
        /// .lnk, which only the shortcut filter below accepts. As with the Office filter, the
        /// parenthesised text and the pattern list are maintained separately.
        /// </summary>
        public const string COMMON_INTERNET_FILE_FILTER = "Internet 文件(*.htm;*.html;*.mht;*.mhtml;*.txt;*.gif;*.jpg;*.jpeg;*.vrml;*.url)\0*.htm;*.html;*.mht;*.mhtml;*.txt;*.gif;*.jpg;*.jpeg;*.vrml;*.url\0";
        /// <summary>
        /// Covers the three Word-style document extensions. Each one also appears in
        /// COMMON_OFFICE_FILE_FILTER, so a change here should be mirrored there.
        /// </summary>
        public const string COMMON_DOCUMENT_FILE_FILTER = "文档(*.docx;*.docm;*.doc)\0*.docx;*.docm;*.doc\0";
        /// <summary>
        /// Lists the spreadsheet patterns in a different order from the Office filter (xls first
        /// here, xlsx first there). Order inside a filter only affects the text shown, not which
        /// files match.
        /// </summary>
        public const string COMMON_WORKBOOK_FILE_FILTER = "工作簿(*.xls;*.xlsx;*.xlsm;*.xlsb)\0*.xls;*.xlsx;*.xlsm;*.xlsb\0";
        /// <summary>
        /// Different from COMMON_PPT_FILE_OPEN_FILTER above. That filter accepts only .pptx and
        /// .3dpx, while this one covers six presentation and slideshow extensions and none of
        /// .3dpx. Picking the wrong constant changes which files the dialog lists.
        /// </summary>
        public const string COMMON_PPT_FILE_FILTER = "演示文稿(*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps)\0*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps\0";
        public const string COMMON_DATABASE_FILE_FILTER = "数据库(*.mdb;*.mdw;*.mda;*.mde;*.adp)\0*.mdb;*.mdw;*.mda;*.mde;*.adp\0";
        public const string COMMON_PROJECT_FILE_FILTER = "方案(*.mpp;*.mpd)\0*.mpp;*.mpd\0";
        /// <summary>
        /// Accepts both .url and .lnk. Only .url is also part of COMMON_INTERNET_FILE_FILTER.
        /// </summary>
        public const string COMMON_SHORTCUT_FILE_FILTER = "快捷方式(*.url;*.lnk)\0*.url;*.lnk\0";
        public const string COMMON_HTML_FILE_FILTER = "网页(*.htm;*.html;*.mht;*.mhtml)\0*.htm;*.html;*.mht;*.mhtml\0";
        public const string COMMON_TEXT_FILE_FILTER = "文本文件(*.txt)\0*.txt\0";
        public const string COMMON_GIF_FILE_FILTER = "GIF 文件(*.gif)\0*.gif\0";
        public const string COMMON_JPEG_FILE_FILTER = "JPEG 文件(*.jpg;*.jpeg)\0*.jpg;*.jpeg\0";
        public const string COMMON_VRML_FILE_FILTER = "VRML 文件(*.vrml)\0*.vrml\0";
        /// <summary>
        /// Holds ten template patterns, for documents, workbooks, presentations and projects. None
        /// of them is in COMMON_OFFICE_FILE_FILTER, so templates are hidden when only the Office
        /// filter is offered.
        /// </summary>
        public const string COMMON_TEMPLET_FILE_FILTER = "模板(*.dotx;*.dotm;*.dot;*.xltx;*.xltm;*.xlt;*.potx;*.potm;*.pot;*.mpt)\0*.dotx;*.dotm;*.dot;*.xltx;*.xltm;*.xlt;*.potx;*.potm;*.pot;*.mpt\0";

        #endregion

        /// <summary>
        /// 全局声明表示使用的语言
        /// </summary>
        public static string CurrentLanguage { get; set; }

        /// <summary>
        /// 将枚举语言转换为字符串适配多插件
        /// </summary>
        /// <param name="languageType"></param>
        public static string ConvertLanguage(LanguageType languageType)
        {
            // The locale is set before the switch below. CurrentLanguage is therefore updated even
            // when this method goes on to return an empty string. For example, passing
            // LanguageType.English sets CurrentLanguage to "en-US" and then returns "English".
            ConvertLanguageI18n(languageType);
            // Each returned name is spelled out as a literal that reads the same as its enum
            // member. Renaming an enum member therefore leaves the returned string unchanged, and
            // anything comparing against these strings keeps working.
            switch (languageType)
            {
                // None breaks out of the switch and ends with string.Empty at the bottom. An enum
                // value not listed here, such as one created by casting an integer, also falls
                // through to the empty result. In both cases ConvertLanguageI18n has already set
                // CurrentLanguage to "zh-CN".
                case LanguageType.None:
                    break;
                case LanguageType.SimplifiedChinese:
                    return "SimplifiedChinese";
                case LanguageType.TraditionalChinese:
                    return "TraditionalChinese";
                case LanguageType.English:
                    return "English";
            }
            // An empty string is the only result that does not name a language. Code that uses the
            // returned name should check for it.
            return string.Empty;
        }

        /// <summary>
        /// 转换为语言区域代码
        /// </summary>
        /// <param name="languageType"></param>
        private static void ConvertLanguageI18n(LanguageType languageType)
        {
            // Maps each language to a locale code written into the shared CurrentLanguage
            // property. The method returns nothing; its whole effect is that property assignment.
            // It is private and called only from ConvertLanguage in the code shown.
            switch (languageType)
            {
                // Traditional Chinese maps to the Hong Kong locale code. It does not map to
                // another Traditional Chinese region.
                case LanguageType.TraditionalChinese:
                    CurrentLanguage = "zh-HK";
                    return;
                case LanguageType.English:
                    CurrentLanguage = "en-US";
                    return;
                // None, SimplifiedChinese and any unlisted value all share this branch.
                // CurrentLanguage always holds one of three codes after a call, and "zh-CN" is the
                // fallback. For example, (LanguageType)99 gives "zh-CN".
                case LanguageType.None:
                case LanguageType.SimplifiedChinese:
                default:
                    CurrentLanguage = "zh-CN";
                    return;
            }
        }

        #region 关于我们


        /// <summary>
        /// Each property in this region is read-only and has no backing field. It calls
        /// GetStringByID on every access, passing an ID identical to the property name. Renaming a
        /// property leaves the lookup unchanged, because the ID is a separate literal. Changing the
        /// literal requires a matching string under the new ID for the manager to return.
        /// </summary>
        public static string AboutUs_Approve
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_Approve");
            }
        }
        public static string AboutUs_CompanyInfo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_CompanyInfo");
            }
        }
        /// <summary>
        /// This property and the five that follow share the AboutUs_UpLoadLog prefix and differ
        /// only in the suffix of their ID. Adding another status text means adding both a property
        /// here and a string under the same ID.
        /// </summary>
        public static string AboutUs_UpLoadLog
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLog");
            }
        }
        public static string AboutUs_UpLoadLoging
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLoging");
            }
        }
        public static string AboutUs_UpLoadLogSuccess
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogSuccess");
            }
        }
        public static string AboutUs_UpLoadLogFail
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogFail");
            }
        }
        public static string AboutUs_UpLoadLogComplete
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogComplete");
            }
        }
        public static string AboutUs_UpLoadLogNetDisconnect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogNetDisconnect");
            }
        }
        #endregion

        #region 动画界面
        /// <summary>
        /// Animation panel texts. They follow the same pattern: a fresh GetStringByID call on each
        /// read, with the property name as the ID.
        /// </summary>
        public static string Animation_Add_Animation
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Add_Animation");
            }
        }
        public static string Animation_Auto_Preview
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Auto_Preview");
            }
        }
        public static string Animation_Change_Animation
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Change_Animation");
            }
        }
        public static string Animation_Emphasis
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Emphasis");
            }
        }
        public static string Animation_Entrance
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Entrance");
            }
        }
        public static string Animation_Exit
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Exit");
            }
        }
        public static string Animation_Motion_Paths
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Motion_Paths");
            }
        }
        /// <summary>
        /// The five SpeedType entries (Fast, Medium, Slow, VeryFast, VerySlow) form one set. The
        /// seven Animation_SpeesOptions_* entries further down are a second, separate set. The two
        /// sets use different IDs, so editing one set's strings does not change the other's.
        /// </summary>
        public static string Animation_SpeedType_Fast
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Fast");
            }
        }
        public static string Animation_SpeedType_Medium
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Medium");
            }
        }
        public static string Animation_SpeedType_Slow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Slow");
            }
        }
        public static string Animation_SpeedType_VeryFast
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_VeryFast");
            }
        }
        public static string Animation_SpeedType_VerySlow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_VerySlow");
            }
        }
        /// <summary>
        /// The three StartType entries and the three Animation_Start_* entries near the end of this
        /// region are looked up under different IDs. A label changed in one set is not reflected in
        /// the other.
        /// </summary>
        public static string Animation_StartType_AfterClicking
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_AfterClicking");
            }
        }
        public static string Animation_StartType_BeforeClicking
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_BeforeClicking");
            }
        }
        public static string Animation_StartType_WhenClick
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_WhenClick");
            }
        }
        public static string Animation_Tips_AddEffect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Tips_AddEffect");
            }
        }
        public static string Animation_Title_Custom
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Title_Custom");
            }
        }
        public static string Animation_Title_ModifyEffect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Title_ModifyEffect");
            }
        }
        public static string Animation_Title_ReOrder
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Title_ReOrder");
            }
        }
        public static string Animation_Title_SlideShow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Title_SlideShow");
            }
        }
        public static string Animation_Title_Stop
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Title_Stop");
            }
        }
        /// <summary>
        /// The Animation_Type_* entries are roughly alphabetical, but their order in the file has
        /// no runtime effect. Each is an independent lookup, so new entries can go anywhere in the
        /// region.
        /// </summary>
        public static string Animation_Type_Blinds
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Blinds");
            }
        }
        public static string Animation_Type_Bold_Flash
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Bold_Flash");
            }
        }
        public static string Animation_Type_Box
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Box");
            }
        }
        public static string Animation_Type_ChangeFont
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFont");
            }
        }
        public static string Animation_Type_ChangeFontSize
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFontSize");
            }
        }
        public static string Animation_Type_ChangeFontStyle
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFontStyle");
            }
        }
        public static string Animation_Type_CircularEextension
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_CircularEextension");
            }
        }
        public static string Animation_Type_DiagonalDownRight
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_DiagonalDownRight");
            }
        }
        public static string Animation_Type_DiagonalUpRight
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_DiagonalUpRight");
            }
        }
        public static string Animation_Type_Down
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Down");
            }
        }
        public static string Animation_Type_Fade_In
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fade_In");
            }
        }
        public static string Animation_Type_Fade_Out
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fade_Out");
            }
        }
        public static string Animation_Type_Fly_In
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fly_In");
            }
        }
        public static string Animation_Type_FlyOut
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_FlyOut");
            }
        }
        public static string Animation_Type_JumpInto
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_JumpInto");
            }
        }
        public static string Animation_Type_JumpOut
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_JumpOut");
            }
        }
        public static string Animation_Type_Left
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Left");
            }
        }
        public static string Animation_Type_Right
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Right");
            }
        }
        public static string Animation_Type_Rombo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Rombo");
            }
        }
        public static string Animation_Type_Rotate
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Rotate");
            }
        }
        public static string Animation_Type_Spin
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Spin");
            }
        }
        public static string Animation_Type_Spiral_Out
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Spiral_Out");
            }
        }
        public static string Animation_Type_SpiralIn
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_SpiralIn");
            }
        }
        public static string Animation_Type_ToyCar
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ToyCar");
            }
        }
        public static string Animation_Type_Up
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Up");
            }
        }
        public static string Animation_Type_Wheel
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Wheel");
            }
        }
        public static string Animation_Type_Zoom_In
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Zoom_In");
            }
        }
        /// <summary>
        /// The three option-heading properties pass their names exactly as spelled, including the
        /// lower-case s in Animation_soundOptions. The lookup depends only on the literal inside
        /// the call, not on the property name.
        /// </summary>
        public static string Animation_StartOptions
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_StartOptions");
            }
        }
        public static string Animation_SpeesOptions
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions");
            }
        }
        public static string Animation_soundOptions
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_soundOptions");
            }
        }
        /// <summary>
        /// Seven speed labels make up this set: LittleSlow, VerySlow, VeryVerySlow, Slow, Normal,
        /// Fast and VeryFast. They are declared in this order, which is neither ascending nor
        /// descending speed. Code that builds a list from them decides the order itself.
        /// </summary>
        public static string Animation_SpeesOptions_LittleSlow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_LittleSlow");
            }
        }
        public static string Animation_SpeesOptions_VerySlow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_VerySlow");
            }
        }
        public static string Animation_SpeesOptions_VeryVerySlow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_VeryVerySlow");
            }
        }
        public static string Animation_SpeesOptions_Slow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_Slow");
            }
        }
        public static string Animation_SpeesOptions_Normal
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_Normal");
            }
        }
        public static string Animation_SpeesOptions_Fast
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_Fast");
            }
        }
        public static string Animation_SpeesOptions_VeryFast
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions_VeryFast");
            }
        }
        /// <summary>
        /// The last three animation entries cover when an effect starts. Like all properties in
        /// this region, they return whatever string the manager holds for their ID when they are
        /// read.
        /// </summary>
        public static string Animation_Start_Click
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Start_Click");
            }
        }
        public static string Animation_Start_WithLastAction
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Start_WithLastAction");
            }
        }
        public static string Animation_Start_AfterLastAction
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Animation_Start_AfterLastAction");
            }
        }



        #endregion

        #region 设计布局
        /// <summary>
        /// QueDesignLayOut
        /// </summary>
        public const string EFFECT_LOOP_PLAYBACK = "循环播放";
        /// <summary>
        /// Unlike the properties above, these effect labels are fixed Chinese const strings. They
        /// are not passed through MultiLanguageManager, so calling ConvertLanguage or changing
        /// CurrentLanguage does not alter them. Because they are const, their text is compiled into
        /// every place that uses them.
        /// </summary>
        public const string EFFECT_MOVE = "移动";
        public const string EFFECT_ROTATE = "旋转";
        public const string EFFECT_ZOOM = "缩放";
        public const string EFFECT_FLY_IN = "飞入";
        public const string EFFECT_SELF_ROTATE = "自旋转";
        public const string EFFECT_RANDOM_MOVE = "随机移动";
        public const string EFFECT_CHART_JUMP = "文字跳动";
        public const string EFFECT_CHART_ZOOM = "文字缩放";
        public const string EFFECT_CHART_MOVE = "文字移动";

        /// <summary>
        /// Parameter labels for the effect settings. They are grouped after the effect names and,
        /// like them, have one fixed text for every language.
        /// </summary>
        public const string EFFECT_TYPE = "类型";
        public const string EFFECT_ACTION = "动作";
        public const string EFFECT_DELAY = "延迟";
        public const string EFFECT_CONTINUE_TIME = "持续时间";
        public const string EFFECT_FINISH_POSITION = "结束位置";
        public const string EFFECT_MOVE_SPEED = "移动速度";
        /// <summary>
        /// Three separate labels cover rotation about the X, Y and Z axes. EFFECT_ROTATE_SHAFT
        /// below is a fourth, general label for the axis choice itself.
        /// </summary>
        public const string EFFECT_ROUND_X_SHAFT = "绕X轴";
        public const string EFFECT_ROUND_Y_SHAFT = "绕Y轴";
        public const string EFFECT_ROUND_Z_SHAFT = "绕Z轴";
        public const string EFFECT_SPEED = "速度";
        public const string EFFECT_ROTATE_SHAFT = "旋转轴";
        public const string EFFECT_FINISH_ANGLE = "结束角度";
        public const string EFFECT_FINISH_ZOOM = "结束缩放";

        /// <summary>
        /// Two fixed labels for the path shape, one for a straight line and one for a parabola.
        /// They are plain const text like the effect labels above.
        /// </summary>
        public const string CAM_LINE = "直线";
        public const string CAM_PARABOLA = "抛物线";
        #endregion
        #region 文本弧形特效
        /// <summary>
        /// QueTextEffect
        /// </summary>
        public const string ITEMDATA_FONT_COLOR = "字体颜色";
        /// <summary>
        /// Labels for the text-effect settings, again as fixed const Chinese text rather than
        /// manager lookups. Every one of the eight keeps the same text under any CurrentLanguage
        /// value.
        /// </summary>
        public const string ITEMDATA_FONT_SIZE = "字体大小";
        public const string ITEMDATA_FONT_THICKNESS = "字体厚度";
        public const string ITEMDATA_FONT_SPACING = "字体间距";
        /// <summary>
        /// The name is used as written. Its value is the Chinese label for line spacing.
        /// </summary>
        public const string ITEMDATA_ROW_SOACING = "行间距";
        public const string ITEMDATA_ROW_WIDTH = "行宽度";
        public const string ITEMDATA_BEND_ANGLE = "弯曲角度";
        /// <summary>
        /// ITEMDATA_FONT_CHANGE holds the plain label for the font itself. The other ITEMDATA_
        /// constants label font or line properties such as colour, size and spacing.
        /// </summary>
        public const string ITEMDATA_FONT_CHANGE = "字体";

        #endregion

        #region 卡片 
        #region 边框按钮开启和关闭的样式

        /// <summary>
        /// The value is the same text as the constant's name. Comparing against either the constant
        /// or the literal "ACTION_DELETE" gives the same result. Changing the value breaks any code
        /// that uses the literal directly.
        /// </summary>
        public const string ACTION_DELETE = "ACTION_DELETE";

        /// <summary>
        /// Both values are relative resource paths without a file extension, and they differ only
        /// in the final _hov or _nor suffix. The constant named TOGGLE_OFF holds the _hov path, and
        /// TOGGLE_Nor holds the _nor path.
        /// </summary>
        public const string Card_TEXTURE_TOGGLE_OFF = "UI/Card/btn_卡片_hov";
        public const string Card_TEXTURE_TOGGLE_Nor = "UI/Card/btn_卡片_nor";

        #endregion
        #endregion
        #region 图表界面
        /// <summary>
        /// Chart panel texts. The first four use a Chart_ prefix and the rest use ChartEdit_. Each
        /// getter performs a new manager lookup on every read.
        /// </summary>
        public static string Chart_3D_Column
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Chart_3D_Column");
            }
        }
        public static string Chart_3D_Line_Chart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Chart_3D_Line_Chart");
            }
        }
        public static string Chart_3D_PieChart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Chart_3D_PieChart");
            }
        }
        public static string Chart_ClickToInsert_Model
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Chart_ClickToInsert_Model");
            }
        }
        /// <summary>
        /// The ChartEdit_ entries cover chart type, colour mode (gradient, solid, texture), size,
        /// title and row/column/series naming. Each is an independent ID; no property here builds
        /// its text from another.
        /// </summary>
        public static string ChartEdit_Change
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Change");
            }
        }
        public static string ChartEdit_ChangeTemplate
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChangeTemplate");
            }
        }
        public static string ChartEdit_ChartColor
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartColor");
            }
        }
        public static string ChartEdit_ChartSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartSettings");
            }
        }
        public static string ChartEdit_ChartSize
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartSize");
            }
        }
        public static string ChartEdit_ChartTitle
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartTitle");
            }
        }
        public static string ChartEdit_Classification
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Classification");
            }
        }
        public static string ChartEdit_Column
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Column");
            }
        }
        public static string ChartEdit_ColumnChart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ColumnChart");
            }
        }
        public static string ChartEdit_DataChart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_DataChart");
            }
        }
        public static string ChartEdit_Gradient
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Gradient");
            }
        }
        public static string ChartEdit_LineChart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_LineChart");
            }
        }
        public static string ChartEdit_PieChart
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_PieChart");
            }
        }
        /// <summary>
        /// ChartEdit_Row, ChartEdit_Column and ChartEdit_Series are separate IDs. A label shown for
        /// rows cannot be reused for series without its own entry.
        /// </summary>
        public static string ChartEdit_Row
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Row");
            }
        }
        public static string ChartEdit_Series
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Series");
            }
        }
        public static string ChartEdit_SolidColor
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_SolidColor");
            }
        }
        public static string ChartEdit_Texture
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Texture");
            }
        }
        #endregion
        #region 通用

        /// <summary>
        /// Shared texts used across panels, looked up in the same per-read way.
        /// Common_Action_When_Click and Common_Action_When_SingleClick are distinct IDs, so they
        /// can hold different wording.
        /// </summary>
        public static string Common_Action_When_Click
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Action_When_Click");
            }
        }
        public static string Common_Action_When_SingleClick
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Action_When_SingleClick");
            }
        }
        /// <summary>
        /// Common_Applied, Common_Apply, Common_Apply_To_All and Common_Applied_All are four
        /// separate lookups. A status text and its matching button text must each be edited under
        /// their own ID.
        /// </summary>
        public static string Common_Applied
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Applied");
            }
        }
        public static string Common_Apply
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Apply");
            }
        }
        public static string Common_Apply_To_All
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Apply_To_All");
            }
        }
        public static string Common_Applied_All
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Applied_All");
            }
        }
        public static string Common_ArtType
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_ArtType");
            }
        }
        public static string Common_Audio_Options
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Audio_Options");
            }
        }
        public static string Common_Audio_Playback_Mode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Audio_Playback_Mode");
            }
        }
        public static string Common_AutoPlay
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_AutoPlay");
            }
        }
        public static string Common_AutoSaved
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_AutoSaved");
            }
        }
        public static string Common_Auto
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Auto");
            }
        }
        public static string Common_Back
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Back");
            }
        }
        public static string Common_Background_Play_Mode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Background_Play_Mode");
            }
        }
        /// <summary>
        /// Cancel, Close and Confirm are dialog-button texts that many panels are likely to share.
        /// Changing the string under one of these IDs changes it wherever the property is read.
        /// </summary>
        public static string Common_Cancel
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Cancel");
            }
        }
        public static string Common_Close
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Close");
            }
        }
        public static string Common_Confirm
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Confirm");
            }
        }
        public static string Common_Connect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Connect");
            }
        }
        public static string Common_Cross_Slide_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Cross_Slide_Play");
            }
        }
        public static string Common_Delete
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Delete");
            }
        }
        public static string Common_Display_Scale
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Display_Scale");
            }
        }
        public static string Common_File_Saving
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_File_Saving");
            }
        }
        public static string Common_FirstFram_Display
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_FirstFram_Display");
            }
        }
        /// <summary>
        /// Common_From_Phone, Common_Insert_Phone_Image, Common_Local and Common_Local_Image are
        /// paired phone and local-source labels. Each has its own ID.
        /// </summary>
        public static string Common_From_Phone
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_From_Phone");
            }
        }
        public static string Common_Hide_When_Show
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Hide_When_Show");
            }
        }
        public static string Common_HideType_Display
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_HideType_Display");
            }
        }
        public static string Common_Insert_Phone_Image
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Insert_Phone_Image");
            }
        }
        public static string Common_Local
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Local");
            }
        }
        public static string Common_Local_Image
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Local_Image");
            }
        }
        public static string Common_Loop_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Loop_Play");
            }
        }
        public static string Common_No
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_No");
            }
        }
        public static string Common_No_More_Resources
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_No_More_Resources");
            }
        }
        public static string Common_NoneStyle
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_NoneStyle");
            }
        }
        public static string Common_Paragraph
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Paragraph");
            }
        }
        /// <summary>
        /// Common_Pause and Common_Continue are separate IDs. A toggle that switches between them
        /// reads one property or the other each time, not a single changing value.
        /// </summary>
        public static string Common_Pause
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Pause");
            }
        }
        public static string Common_Continue
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Continue");
            }
        }
        public static string Common_Percentage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Percentage");
            }
        }
        /// <summary>
        /// The Common_Tips_ entries are status messages for QR-code retrieval, mobile connection
        /// success, failure, error and disconnect, and network errors. Common_Tips_GetQRCode and
        /// Common_Tips_CGetQRCode are two distinct IDs and may hold different texts.
        /// </summary>
        public static string Common_Tips_GetQRCode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_GetQRCode");
            }
        }
        public static string Common_Tips_MobileConnectSuccess
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectSuccess");
            }
        }
        public static string Common_Tips_MobileDisConnect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileDisConnect");
            }
        }
        public static string Common_Tips_CGetQRCode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_CGetQRCode");
            }
        }
        public static string Common_Tips_MobileConnectFail
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectFail");
            }
        }
        public static string Common_Tips_MobileConnectError
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectError");
            }
        }
        public static string Common_Tips_NetError
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Tips_NetError");
            }
        }
        public static string Common_Receiving
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Receiving");
            }
        }
        public static string COMMON_IMAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID(" COMMON_IMAGE");
            }
        }
        /// <summary>
        /// Play and Preview are looked up independently of Common_Pause and Common_Continue above.
        /// A play/pause control draws its texts from two different properties.
        /// </summary>
        public static string Common_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Play");
            }
        }
        public static string Common_Please_Select
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Please_Select");
            }
        }
        public static string Common_Preview
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Preview");
            }
        }
        public static string Common_Refresh
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Refresh");
            }
        }
        /// <summary>
        /// Common_SavedAs is a separate ID from Common_AutoSaved and Common_File_Saving. The three
        /// save-related messages can be worded independently.
        /// </summary>
        public static string Common_SavedAs
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_SavedAs");
            }
        }
        public static string Common_SelectTransition_Effect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_SelectTransition_Effect");
            }
        }
        public static string Common_ShowPPT
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_ShowPPT");
            }
        }
        /// <summary>
        /// Last entry of the common group. Like every property in this class, it returns the
        /// manager's current string for its ID each time it is read and stores nothing between
        /// reads.
        /// </summary>
        public static string Common_Sound_Off_Display
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Sound_Off_Display");
            }
        }

        #endregion
    }
}
