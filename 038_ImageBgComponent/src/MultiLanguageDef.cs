/*
 * Supplies the program's UI text from one place, by two routes. The fields at the top hold fixed
 * text: file-dialog filter strings, identifiers whose value equals their own name, Chinese labels,
 * and card texture paths. Being literals, they read the same whatever language is active. Every
 * property after them has only a getter, which passes its string key to
 * MultiLanguageManager.Instance.GetStringByID and returns the result, so the text comes from the
 * manager's tables rather than from this class. The class keeps no state and caches nothing: each
 * property read repeats the lookup, and a caller that stores the returned string keeps that text
 * unchanged.
 */
using MultiLanguage;
using UnityEngine;

namespace ImageBgComponent
{
    /// <summary>
    /// Has only static members, but the class itself is not declared static, so new
    /// MultiLanguageDef() still compiles and yields an object with nothing on it to use. Members
    /// are reached as MultiLanguageDef.Name.
    /// </summary>
    public class MultiLanguageDef
    {
        /// <summary>
        /// Unlike the const fields, a public static string can be reassigned at run time by any
        /// code, and every later reader sees the new value. A const is copied into each calling
        /// assembly when that assembly compiles, so changing a const needs its callers rebuilt. A
        /// static field like this one also cannot appear inside a const expression.
        /// </summary>
        public static string COMMON_DEFAYLT_TOOLNAME = "工具配置模板";
        /// <summary>
        /// Each filter is a label and a pattern list, each part ending in a NUL character. The
        /// label repeats the patterns in parentheses, and the second part lists them separated by
        /// semicolons. Because every pair ends in its own NUL, filters join by plain concatenation:
        /// COMMON_PPT_FILE_OPEN_FILTER + COMMON_ALLFILE_FILE_FILTER is two label/pattern pairs back
        /// to back, .ppt/.pptx/.3dpx first and *.* second. Label and list are typed separately, so
        /// adding an extension means editing both halves.
        /// </summary>
        public const string COMMON_PPT_FILE_OPEN_FILTER = "PPT Files(*.ppt;*.pptx;*.3dpx)\0*.ppt;*.pptx;*.3dpx\0";
        /// <summary>
        /// Static rather than const, so it can't be joined with a const into another const. A
        /// concatenation that uses it, such as COMMON_IMAGE_FILE_FILTER +
        /// COMMON_ALLFILE_FILE_FILTER, is evaluated each time that expression runs and picks up any
        /// value assigned to this field in the meantime.
        /// </summary>
        public static string COMMON_IMAGE_FILE_FILTER = "图片文件(*.jpg;*.png;*.gif;*.wmf;*.bmp;*.jpeg)\0*.jpg;*.png;*.gif;*.wmf;*.bmp;*.jpeg\0";
        /// <summary>
        /// *.ogg is in this audio list and also in COMMON_Video_FILE_FILTER, so matching an .ogg
        /// name against both lists finds it in each; the extension alone does not say which kind
        /// the file is.
        /// </summary>
        public static string COMMON_AUDIO_FILE_FILTER = "音频文件(*.mp3;*.wav;*.wma;*.ape;*.m4a;*.ogg)\0*.mp3;*.wav;*.wma;*.ape;*.m4a;*.ogg\0";
        /// <summary>
        /// Twelve patterns, each written in both halves. *.rm and *.rmvb are both needed, because a
        /// *.rm pattern matches only names ending in .rm and not those ending in .rmvb.
        /// </summary>
        public static string COMMON_Video_FILE_FILTER = "视频文件(*.mp4;*.ogv;*.ogg;*.flv;*.mpeg;*.rmvb;*.rm;*.avi;*.mov;*.asf;*.wmv;*.3gp)\0*.mp4;*.ogv;*.ogg;*.flv;*.mpeg;*.rmvb;*.rm;*.avi;*.mov;*.asf;*.wmv;*.3gp\0";
        /// <summary>
        /// Opens .card files. The separate .3dcp extension belongs to
        /// COMMON_Config_Card_FILE_FILTER below, so the two card kinds do not share a filter.
        /// </summary>
        public const string COMMON_CARD_FILE_OPEN_FILTER = "知识卡文件(*.card)\0*.card\0";
        /// <summary>
        /// A single pair ending in NUL, so it can be appended after any other filter here to add a
        /// catch-all choice as the last entry.
        /// </summary>
        public const string COMMON_ALLFILE_FILE_FILTER = "All Files(*.*)\0*.*\0";
        /// <summary>
        /// A union of several narrower filters below: its patterns include every pattern of
        /// COMMON_HTML_FILE_FILTER, COMMON_DOCUMENT_FILE_FILTER, COMMON_WORKBOOK_FILE_FILTER,
        /// COMMON_PPT_FILE_FILTER, COMMON_DATABASE_FILE_FILTER and COMMON_PROJECT_FILE_FILTER, plus
        /// .one, .vsd, .xml and .pub. Nothing links these literals, so adding an extension to a
        /// narrow filter leaves this one unchanged unless it is edited too.
        /// </summary>
        public const string COMMON_OFFICE_FILE_FILTER = "Office 文件(*.htm;*.html;*.mht;*.mhtml;*.docx;*.docm;*.doc;*.xlsx;*.xlsm;*.xlsb;*.xls;*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps;*.mdb;*.mdw;*.mda;*.mde;*.mpp;*.mpd;*.adp;*.one;*.vsd;*.xml;*.pub)\0*.htm;*.html;*.mht;*.mhtml;*.docx;*.docm;*.doc;*.xlsx;*.xlsm;*.xlsb;*.xls;*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps;*.mdb;*.mdw;*.mda;*.mde;*.mpp;*.mpd;*.adp;*.one;*.vsd;*.xml;*.pub\0";
        /// <summary>
        /// Also a union: every pattern of COMMON_HTML_FILE_FILTER, COMMON_TEXT_FILE_FILTER,
        /// COMMON_GIF_FILE_FILTER, COMMON_JPEG_FILE_FILTER and COMMON_VRML_FILE_FILTER, plus *.url,
        /// which COMMON_SHORTCUT_FILE_FILTER also lists next to *.lnk. Like the Office filter, it
        /// must be edited by hand to follow changes in those filters.
        /// </summary>
        public const string COMMON_INTERNET_FILE_FILTER = "Internet 文件(*.htm;*.html;*.mht;*.mhtml;*.txt;*.gif;*.jpg;*.jpeg;*.vrml;*.url)\0*.htm;*.html;*.mht;*.mhtml;*.txt;*.gif;*.jpg;*.jpeg;*.vrml;*.url\0";
        /// <summary>
        /// .docx, .docm and .doc, in the same order as they appear inside the Office filter.
        /// </summary>
        public const string COMMON_DOCUMENT_FILE_FILTER = "文档(*.docx;*.docm;*.doc)\0*.docx;*.docm;*.doc\0";
        /// <summary>
        /// Lists .xls first, while the Office filter lists .xlsx, .xlsm, .xlsb and then .xls; the
        /// order differs but the set of four patterns is the same.
        /// </summary>
        public const string COMMON_WORKBOOK_FILE_FILTER = "工作簿(*.xls;*.xlsx;*.xlsm;*.xlsb)\0*.xls;*.xlsx;*.xlsm;*.xlsb\0";
        /// <summary>
        /// These six presentation patterns are a different set from COMMON_PPT_FILE_OPEN_FILTER,
        /// which accepts .ppt, .pptx and .3dpx; only .ppt and .pptx are in both.
        /// </summary>
        public const string COMMON_PPT_FILE_FILTER = "演示文稿(*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps)\0*.pptx;*.pptm;*.ppt;*.ppsx;*.ppsm;*.pps\0";
        /// <summary>
        /// Five database patterns. The Office filter holds the same five but places .adp after the
        /// project patterns rather than next to .mde.
        /// </summary>
        public const string COMMON_DATABASE_FILE_FILTER = "数据库(*.mdb;*.mdw;*.mda;*.mde;*.adp)\0*.mdb;*.mdw;*.mda;*.mde;*.adp\0";
        /// <summary>
        /// .mpp and .mpd, which the Office filter also lists. The .mpt in the template filter is in
        /// neither.
        /// </summary>
        public const string COMMON_PROJECT_FILE_FILTER = "方案(*.mpp;*.mpd)\0*.mpp;*.mpd\0";
        /// <summary>
        /// *.url is shared with COMMON_INTERNET_FILE_FILTER; *.lnk appears in no other filter in
        /// this class.
        /// </summary>
        public const string COMMON_SHORTCUT_FILE_FILTER = "快捷方式(*.url;*.lnk)\0*.url;*.lnk\0";
        /// <summary>
        /// These four web-page patterns are repeated verbatim at the front of both the Office and
        /// the Internet filters.
        /// </summary>
        public const string COMMON_HTML_FILE_FILTER = "网页(*.htm;*.html;*.mht;*.mhtml)\0*.htm;*.html;*.mht;*.mhtml\0";
        /// <summary>
        /// Only .txt; the Internet filter is the one other list here that includes it.
        /// </summary>
        public const string COMMON_TEXT_FILE_FILTER = "文本文件(*.txt)\0*.txt\0";
        /// <summary>
        /// .gif is also in COMMON_IMAGE_FILE_FILTER and the Internet filter, but not in
        /// COMMON_PANORAMA_IMAGE_FILE_FILTER.
        /// </summary>
        public const string COMMON_GIF_FILE_FILTER = "GIF 文件(*.gif)\0*.gif\0";
        /// <summary>
        /// Both spellings of the extension are listed, since a *.jpg pattern does not match a name
        /// ending in .jpeg.
        /// </summary>
        public const string COMMON_JPEG_FILE_FILTER = "JPEG 文件(*.jpg;*.jpeg)\0*.jpg;*.jpeg\0";
        /// <summary>
        /// .vrml only; apart from this filter, it appears only in the Internet filter.
        /// </summary>
        public const string COMMON_VRML_FILE_FILTER = "VRML 文件(*.vrml)\0*.vrml\0";
        /// <summary>
        /// Ten template patterns, none of which occurs in any other filter in this class, so a
        /// template file matches only this list and the all-files one.
        /// </summary>
        public const string COMMON_TEMPLET_FILE_FILTER = "模板(*.dotx;*.dotm;*.dot;*.xltx;*.xltm;*.xlt;*.potx;*.potm;*.pot;*.mpt)\0*.dotx;*.dotm;*.dot;*.xltx;*.xltm;*.xlt;*.potx;*.potm;*.pot;*.mpt\0";
        /// <summary>
        /// A subset of COMMON_IMAGE_FILE_FILTER: .jpg, .jpeg, .png and .bmp, without .gif and .wmf.
        /// Both are static, so each can be reassigned at run time independently of the other.
        /// </summary>
        public static string COMMON_PANORAMA_IMAGE_FILE_FILTER = "图片文件(*.jpg;*.jpeg;*.png;*.bmp)\0*.jpg;*.jpeg;*.png;*.bmp\0";
        /// <summary>
        /// Offers only .3dpx, one of the three extensions COMMON_PPT_FILE_OPEN_FILTER accepts, so a
        /// file saved with this filter's extension matches that open filter.
        /// </summary>
        public static string COMMON_3DPPT_FILE_Save_FILTER = "3DPPT File(*.3dpx)\0*.3dpx\0";
        /// <summary>
        /// .3dcp, distinct from the .card extension of COMMON_CARD_FILE_OPEN_FILTER.
        /// </summary>
        public static string COMMON_Config_Card_FILE_FILTER = "配置卡文件(*.3dcp)\0*.3dcp\0";
        /// <summary>
        /// Five OLD_ fields and five NEW_ fields follow, for the same five names: Position, Rotate,
        /// Loscare, Width and Height. Each value is exactly its field name, so text compared
        /// against them must match in case and spelling. They are static and assignable, so a write
        /// anywhere changes what every later reader sees.
        /// </summary>
        public static string OLD_Position = "OLD_Position";
        public static string OLD_Rotate = "OLD_Rotate";
        public static string OLD_Loscare = "OLD_Loscare";
        public static string OLD_Width = "OLD_Width";
        public static string OLD_Height = "OLD_Height";
        /// <summary>
        /// Each NEW_ value differs from its OLD_ partner only in the prefix, so none of the ten
        /// values collide.
        /// </summary>
        public static string NEW_Position = "NEW_Position";
        public static string NEW_Rotate = "NEW_Rotate";
        public static string NEW_Loscare = "NEW_Loscare";
        public static string NEW_Width = "NEW_Width";
        public static string NEW_Height = "NEW_Height";
        /// <summary>
        /// These nine values, like the OLD_/NEW_ set, each equal their own names and are all
        /// different, so an ordinal comparison tells them apart. Case varies between them, as in
        /// CHANGE_VOLUME against Change_SvgFile, and a case-sensitive comparison depends on it.
        /// </summary>
        public static string Undo_Video = "Undo_Video";
        public static string CHANGE_VOLUME = "CHANGE_VOLUME";
        public static string Change_SvgFile = "Change_SvgFile";
        public static string CardRename = "CardRename";
        public static string Carddelete = "Carddelete";
        public static string CardAdd = "CardAdd";
        public static string ChangeLayout = "ChangeLayout";
        public static string DeleteCardPage = "DeleteCardPage";
        public static string AddCardPage = "AddCardPage";
        /// <summary>
        /// The EFFECT_ constants hold fixed Chinese labels instead of lookup keys, so they do not
        /// pass through MultiLanguageManager and read the same in every language. As consts, they
        /// are compiled into their callers.
        /// </summary>
        public const string EFFECT_LOOP_PLAYBACK = "循环播放";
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
        /// The remaining EFFECT_ constants are also plain text, so changing one alters the literal
        /// itself rather than any table entry.
        /// </summary>
        public const string EFFECT_TYPE = "类型";
        public const string EFFECT_ACTION = "动作";
        public const string EFFECT_DELAY = "延迟";
        public const string EFFECT_CONTINUE_TIME = "持续时间";
        public const string EFFECT_FINISH_POSITION = "结束位置";
        public const string EFFECT_MOVE_SPEED = "移动速度";
        public const string EFFECT_ROUND_X_SHAFT = "绕X轴";
        public const string EFFECT_ROUND_Y_SHAFT = "绕Y轴";
        public const string EFFECT_ROUND_Z_SHAFT = "绕Z轴";
        public const string EFFECT_SPEED = "速度";
        public const string EFFECT_ROTATE_SHAFT = "旋转轴";
        public const string EFFECT_FINISH_ANGLE = "结束角度";
        public const string EFFECT_FINISH_ZOOM = "结束缩放";
        /// <summary>
        /// Two more fixed Chinese labels, with no localized counterpart anywhere in this class.
        /// </summary>
        public const string CAM_LINE = "直线";
        public const string CAM_PARABOLA = "抛物线";
        /// <summary>
        /// These ITEMDATA_ constants are fixed labels. The ITEMDATA_ properties further down share
        /// the prefix but fetch their text from the manager, so the prefix alone does not tell
        /// which route a member takes.
        /// </summary>
        public const string ITEMDATA_FONT_COLOR = "字体颜色";
        public const string ITEMDATA_FONT_SIZE = "字体大小";
        public const string ITEMDATA_FONT_THICKNESS = "字体厚度";
        public const string ITEMDATA_FONT_SPACING = "字体间距";
        public const string ITEMDATA_ROW_SOACING = "行间距";
        public const string ITEMDATA_ROW_WIDTH = "行宽度";
        public const string ITEMDATA_BEND_ANGLE = "弯曲角度";
        public const string ITEMDATA_FONT_CHANGE = "字体";
        /// <summary>
        /// Its value equals its name, like the OLD_/NEW_ fields. The ACTION_ properties further
        /// down are localized lookups instead.
        /// </summary>
        public const string ACTION_DELETE = "ACTION_DELETE";
        /// <summary>
        /// The properties start here. Each key is a string literal typed separately from the
        /// property name, so renaming a property keeps the old key, and a table entry must use the
        /// literal exactly as written. The AboutUs_ block holds eight such keys.
        /// </summary>
        public static string AboutUs_Approve
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_Approve"); }
        }
        public static string AboutUs_CompanyInfo
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_CompanyInfo"); }
        }
        public static string AboutUs_UpLoadLog
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLog"); }
        }
        public static string AboutUs_UpLoadLoging
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLoging"); }
        }
        public static string AboutUs_UpLoadLogSuccess
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogSuccess"); }
        }
        public static string AboutUs_UpLoadLogFail
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogFail"); }
        }
        public static string AboutUs_UpLoadLogComplete
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogComplete"); }
        }
        public static string AboutUs_UpLoadLogNetDisconnect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AboutUs_UpLoadLogNetDisconnect"); }
        }
        /// <summary>
        /// Animation_ keys, in this order: general entries, speed types, start types, a tip,
        /// titles, the Type_ entries and three option keys. Each key repeats its property name.
        /// </summary>
        public static string Animation_Add_Animation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Add_Animation"); }
        }
        public static string Animation_Auto_Preview
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Auto_Preview"); }
        }
        public static string Animation_Change_Animation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Change_Animation"); }
        }
        public static string Animation_Emphasis
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Emphasis"); }
        }
        public static string Animation_Entrance
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Entrance"); }
        }
        public static string Animation_Exit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Exit"); }
        }
        public static string Animation_Motion_Paths
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Motion_Paths"); }
        }
        /// <summary>
        /// Five speed keys listed alphabetically (Fast, Medium, Slow, VeryFast, VerySlow), so their
        /// order here says nothing about which is faster.
        /// </summary>
        public static string Animation_SpeedType_Fast
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Fast"); }
        }
        public static string Animation_SpeedType_Medium
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Medium"); }
        }
        public static string Animation_SpeedType_Slow
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_Slow"); }
        }
        public static string Animation_SpeedType_VeryFast
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_VeryFast"); }
        }
        public static string Animation_SpeedType_VerySlow
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeedType_VerySlow"); }
        }
        /// <summary>
        /// Three start-type keys, also in alphabetical order.
        /// </summary>
        public static string Animation_StartType_AfterClicking
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_AfterClicking"); }
        }
        public static string Animation_StartType_BeforeClicking
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_BeforeClicking"); }
        }
        public static string Animation_StartType_WhenClick
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_StartType_WhenClick"); }
        }
        /// <summary>
        /// A single tip key, then five Title_ keys.
        /// </summary>
        public static string Animation_Tips_AddEffect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Tips_AddEffect"); }
        }
        public static string Animation_Title_Custom
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Title_Custom"); }
        }
        public static string Animation_Title_ModifyEffect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Title_ModifyEffect"); }
        }
        public static string Animation_Title_ReOrder
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Title_ReOrder"); }
        }
        public static string Animation_Title_SlideShow
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Title_SlideShow"); }
        }
        public static string Animation_Title_Stop
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Title_Stop"); }
        }
        /// <summary>
        /// Type_ keys, alphabetical from Blinds to Zoom_In. Underscores are used unevenly, as in
        /// Fade_In against FlyOut and Spiral_Out against SpiralIn, so each key must match its table
        /// entry character for character.
        /// </summary>
        public static string Animation_Type_Blinds
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Blinds"); }
        }
        public static string Animation_Type_Bold_Flash
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Bold_Flash"); }
        }
        public static string Animation_Type_Box
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Box"); }
        }
        public static string Animation_Type_ChangeFont
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFont"); }
        }
        public static string Animation_Type_ChangeFontSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFontSize"); }
        }
        public static string Animation_Type_ChangeFontStyle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ChangeFontStyle"); }
        }
        public static string Animation_Type_CircularEextension
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_CircularEextension"); }
        }
        public static string Animation_Type_DiagonalDownRight
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_DiagonalDownRight"); }
        }
        public static string Animation_Type_DiagonalUpRight
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_DiagonalUpRight"); }
        }
        public static string Animation_Type_Down
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Down"); }
        }
        public static string Animation_Type_Fade_In
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fade_In"); }
        }
        public static string Animation_Type_Fade_Out
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fade_Out"); }
        }
        public static string Animation_Type_Fly_In
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Fly_In"); }
        }
        public static string Animation_Type_FlyOut
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_FlyOut"); }
        }
        public static string Animation_Type_JumpInto
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_JumpInto"); }
        }
        public static string Animation_Type_JumpOut
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_JumpOut"); }
        }
        public static string Animation_Type_Left
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Left"); }
        }
        public static string Animation_Type_Right
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Right"); }
        }
        public static string Animation_Type_Rombo
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Rombo"); }
        }
        public static string Animation_Type_Rotate
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Rotate"); }
        }
        public static string Animation_Type_Spin
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Spin"); }
        }
        public static string Animation_Type_Spiral_Out
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Spiral_Out"); }
        }
        public static string Animation_Type_SpiralIn
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_SpiralIn"); }
        }
        public static string Animation_Type_ToyCar
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_ToyCar"); }
        }
        public static string Animation_Type_Up
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Up"); }
        }
        public static string Animation_Type_Wheel
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Wheel"); }
        }
        public static string Animation_Type_Zoom_In
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_Type_Zoom_In"); }
        }
        /// <summary>
        /// Three option keys after the Type_ block. Their spellings, including the lower-case s of
        /// Animation_soundOptions, are what the table must carry.
        /// </summary>
        public static string Animation_StartOptions
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_StartOptions"); }
        }
        public static string Animation_SpeesOptions
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_SpeesOptions"); }
        }
        public static string Animation_soundOptions
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Animation_soundOptions"); }
        }
        /// <summary>
        /// Chart_ keys for three 3D chart kinds and a click-to-insert prompt. The ChartEdit_ block
        /// below has its own keys, so Chart_3D_PieChart and ChartEdit_PieChart can hold different
        /// text.
        /// </summary>
        public static string Chart_3D_Column
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Chart_3D_Column"); }
        }
        public static string Chart_3D_Line_Chart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Chart_3D_Line_Chart"); }
        }
        public static string Chart_3D_PieChart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Chart_3D_PieChart"); }
        }
        public static string Chart_ClickToInsert_Model
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Chart_ClickToInsert_Model"); }
        }
        /// <summary>
        /// ChartEdit_ keys, alphabetical. ChartEdit_Gradient and ChartEdit_Texture are separate
        /// entries from FILLING_GRADIENT, FILLING_TEXTURE and TEXTURE further down, so the same
        /// word can be translated differently in each place.
        /// </summary>
        public static string ChartEdit_Change
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Change"); }
        }
        public static string ChartEdit_ChangeTemplate
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChangeTemplate"); }
        }
        public static string ChartEdit_ChartColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartColor"); }
        }
        public static string ChartEdit_ChartSettings
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartSettings"); }
        }
        public static string ChartEdit_ChartSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartSize"); }
        }
        public static string ChartEdit_ChartTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ChartTitle"); }
        }
        public static string ChartEdit_Classification
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Classification"); }
        }
        public static string ChartEdit_Column
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Column"); }
        }
        public static string ChartEdit_ColumnChart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_ColumnChart"); }
        }
        public static string ChartEdit_DataChart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_DataChart"); }
        }
        public static string ChartEdit_Gradient
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Gradient"); }
        }
        public static string ChartEdit_LineChart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_LineChart"); }
        }
        public static string ChartEdit_PieChart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_PieChart"); }
        }
        public static string ChartEdit_Row
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Row"); }
        }
        public static string ChartEdit_Series
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Series"); }
        }
        public static string ChartEdit_SolidColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_SolidColor"); }
        }
        public static string ChartEdit_Texture
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChartEdit_Texture"); }
        }
        /// <summary>
        /// Common_ keys, mostly alphabetical. Several overlap in wording with other blocks, such as
        /// Common_Yes with DLGALERT_YES, or Common_Delete with MENU_Delete, MENU_BAR_DELETE and
        /// TEXT_DELETE. Each reads its own key, so changing one translation leaves the others as
        /// they were.
        /// </summary>
        public static string Common_Action_When_Click
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Action_When_Click"); }
        }
        public static string Common_Action_When_SingleClick
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Action_When_SingleClick"); }
        }
        public static string Common_Applied
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Applied"); }
        }
        public static string Common_Apply
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Apply"); }
        }
        public static string Common_Apply_To_All
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Apply_To_All"); }
        }
        public static string Common_ArtType
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_ArtType"); }
        }
        public static string Common_Audio_Options
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Audio_Options"); }
        }
        public static string Common_Audio_Playback_Mode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Audio_Playback_Mode"); }
        }
        public static string Common_AutoPlay
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_AutoPlay"); }
        }
        public static string Common_AutoSaved
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_AutoSaved"); }
        }
        public static string Common_Back
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Back"); }
        }
        public static string Common_Background_Play_Mode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Background_Play_Mode"); }
        }
        public static string Common_Cancel
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Cancel"); }
        }
        public static string Common_Close
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Close"); }
        }
        public static string Common_Confirm
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Confirm"); }
        }
        public static string Common_Connect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Connect"); }
        }
        public static string Common_Cross_Slide_Play
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Cross_Slide_Play"); }
        }
        public static string Common_Delete
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Delete"); }
        }
        public static string Common_Display_Scale
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Display_Scale"); }
        }
        public static string Common_File_Saving
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_File_Saving"); }
        }
        public static string Common_FirstFram_Display
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_FirstFram_Display"); }
        }
        public static string Common_From_Phone
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_From_Phone"); }
        }
        public static string Common_Hide_When_Show
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Hide_When_Show"); }
        }
        public static string Common_HideType_Display
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_HideType_Display"); }
        }
        public static string Common_Insert_Phone_Image
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Insert_Phone_Image"); }
        }
        public static string Common_Local
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Local"); }
        }
        public static string Common_Local_Image
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Local_Image"); }
        }
        public static string Common_Loop_Play
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Loop_Play"); }
        }
        public static string Common_No
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_No"); }
        }
        public static string Common_No_More_Resources
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_No_More_Resources"); }
        }
        public static string Common_NoneStyle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_NoneStyle"); }
        }
        public static string Common_Paragraph
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Paragraph"); }
        }
        public static string Common_Pause
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Pause"); }
        }
        public static string Common_Continue
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Continue"); }
        }
        public static string Common_Percentage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Percentage"); }
        }
        /// <summary>
        /// Mobile-connection and network tip keys. Common_Tips_CGetQRCode and Common_Tips_GetQRCode
        /// differ by one letter and are two separate entries.
        /// </summary>
        public static string Common_Tips_GetQRCode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_GetQRCode"); }
        }
        public static string Common_Tips_MobileConnectSuccess
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectSuccess"); }
        }
        public static string Common_Tips_MobileDisConnect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileDisConnect"); }
        }
        public static string Common_Tips_CGetQRCode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_CGetQRCode"); }
        }
        public static string Common_Tips_MobileConnectFail
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectFail"); }
        }
        public static string Common_Tips_MobileConnectError
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_MobileConnectError"); }
        }
        public static string Common_Tips_NetError
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_NetError"); }
        }
        public static string Common_Receiving
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Receiving"); }
        }
        public static string COMMON_IMAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID(" COMMON_IMAGE"); }
        }
        public static string Common_Play
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Play"); }
        }
        public static string Common_Please_Select
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Please_Select"); }
        }
        public static string Common_Preview
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Preview"); }
        }
        public static string Common_Refresh
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Refresh"); }
        }
        public static string Common_SavedAs
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_SavedAs"); }
        }
        public static string Common_SelectTransition_Effect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_SelectTransition_Effect"); }
        }
        public static string Common_ShowPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_ShowPPT"); }
        }
        public static string Common_Sound_Off_Display
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Sound_Off_Display"); }
        }
        public static string Common_StartPlay_CurPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_StartPlay_CurPage"); }
        }
        public static string Common_StartPlay_FirstPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_StartPlay_FirstPage"); }
        }
        public static string Common_Text
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Text"); }
        }
        public static string Common_Tips_Scan_QR_Code
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Tips_Scan_QR_Code"); }
        }
        public static string Common_Transmission_record
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Transmission_record"); }
        }
        public static string Common_Video_Setting
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Video_Setting"); }
        }
        public static string Common_Win_Play
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Win_Play"); }
        }
        public static string Common_Yes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Yes"); }
        }
        /// <summary>
        /// Four keys that follow the alphabetical run. File_BtnRetry further down is a separate
        /// retry key from Common_Retry.
        /// </summary>
        public static string Common_Retry
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Retry"); }
        }
        public static string Common_Exit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Exit"); }
        }
        public static string Common_Model
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Model"); }
        }
        public static string Common_WordCard
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_WordCard"); }
        }
        /// <summary>
        /// CSM_ keys for school levels (Primary, JuniorHigh, SeniorHigh), last and next step, and a
        /// run of Select prompts, in alphabetical order.
        /// </summary>
        public static string CSM_JuniorHigh
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_JuniorHigh"); }
        }
        public static string CSM_LastStep
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_LastStep"); }
        }
        public static string CSM_NextStep
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_NextStep"); }
        }
        public static string CSM_PrepareLessons
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_PrepareLessons"); }
        }
        public static string CSM_Primary
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_Primary"); }
        }
        public static string CSM_Select_ChildVersion
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_Select_ChildVersion"); }
        }
        public static string CSM_SelectChapter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectChapter"); }
        }
        public static string CSM_SelectCourse
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectCourse"); }
        }
        public static string CSM_SelectCourseVersion
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectCourseVersion"); }
        }
        public static string CSM_SelectGrade
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectGrade"); }
        }
        public static string CSM_SelectPart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectPart"); }
        }
        public static string CSM_SelectSection
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectSection"); }
        }
        public static string CSM_SelectSubject
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SelectSubject"); }
        }
        public static string CSM_SeniorHigh
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_SeniorHigh"); }
        }
        public static string CSM_StartMaking
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_StartMaking"); }
        }
        public static string CSM_Tips_Congratulation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_Tips_Congratulation"); }
        }
        public static string CSM_Tips_FinishTip
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CSM_Tips_FinishTip"); }
        }
        /// <summary>
        /// EduRes_ keys, alphabetical up to EduRes_VR_Res. The entries after it, from
        /// EduRes_VR_NORes to EduRes_Wordcard_Preview, fall outside that order.
        /// </summary>
        public static string EduRes_3DResource
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_3DResource"); }
        }
        public static string EduRes_Abstract
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Abstract"); }
        }
        public static string EduRes_Apply_All_PPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Apply_All_PPT"); }
        }
        public static string EduRes_Apply_CurPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Apply_CurPPT"); }
        }
        public static string EduRes_Audition
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Audition"); }
        }
        public static string EduRes_Course
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Course"); }
        }
        public static string EduRes_Delete_All
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Delete_All"); }
        }
        public static string EduRes_Delete_AllRecord
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Delete_AllRecord"); }
        }
        public static string EduRes_Detail
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Detail"); }
        }
        public static string EduRes_Downloaded
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Downloaded"); }
        }
        public static string EduRes_Downloaded_Finish
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Downloaded_Finish"); }
        }
        public static string EduRes_Edu_ResLibrary
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Edu_ResLibrary"); }
        }
        public static string EduRes_Elec_Course
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Elec_Course"); }
        }
        public static string EduRes_Enter_Search_Keyword
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Enter_Search_Keyword"); }
        }
        public static string EduRes_Exercise
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Exercise"); }
        }
        public static string EduRes_Exit_FullScreen
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Exit_FullScreen"); }
        }
        public static string EduRes_Expand
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Expand"); }
        }
        public static string EduRes_Expand_WordCard
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Expand_WordCard"); }
        }
        public static string EduRes_File_Size
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_File_Size"); }
        }
        public static string EduRes_Filter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Filter"); }
        }
        public static string EduRes_Insert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert"); }
        }
        public static string EduRes_Insert_Course
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert_Course"); }
        }
        public static string EduRes_Insert_ElecCourse
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Insert_ElecCourse"); }
        }
        public static string EduRes_InteractExercise
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_InteractExercise"); }
        }
        public static string EduRes_Media
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Media"); }
        }
        public static string EduRes_PackUp
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_PackUp"); }
        }
        public static string EduRes_Page
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Page"); }
        }
        public static string EduRes_Pause_All
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Pause_All"); }
        }
        public static string EduRes_PPTModel
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_PPTModel"); }
        }
        public static string EduRes_PreView_FullScreen
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_PreView_FullScreen"); }
        }
        public static string EduRes_Search
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Search"); }
        }
        public static string EduRes_Start_All
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Start_All"); }
        }
        public static string EduRes_SubjectTools
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTools"); }
        }
        public static string EduRes_SubjectTools_Kit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTools_Kit"); }
        }
        /// <summary>
        /// Subject filter keys: All plus five subjects. Each subject has its own property and key,
        /// so adding a subject means adding both.
        /// </summary>
        public static string EduRes_SubjectTypes_All
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_All"); }
        }
        public static string EduRes_SubjectTypes_Chinese
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Chinese"); }
        }
        public static string EduRes_SubjectTypes_English
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_English"); }
        }
        public static string EduRes_SubjectTypes_Math
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Math"); }
        }
        public static string EduRes_SubjectTypes_Physics
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Physics"); }
        }
        public static string EduRes_SubjectTypes_Science
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_SubjectTypes_Science"); }
        }
        /// <summary>
        /// Tips_No_ keys, one per resource kind. Further Tips_No_ keys for image, video, flash and
        /// audio come after the VR_ entries.
        /// </summary>
        public static string EduRes_Tips_No_3DRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_3DRes"); }
        }
        public static string EduRes_Tips_No_CourseRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_CourseRes"); }
        }
        public static string EduRes_Tips_No_PPTModelRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_PPTModelRes"); }
        }
        public static string EduRes_Tips_No_SubjectToolRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_SubjectToolRes"); }
        }
        public static string EduRes_Tips_No_WordCard
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_WordCard"); }
        }
        public static string EduRes_Totals
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Totals"); }
        }
        public static string EduRes_Vi_Download
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Vi_Download"); }
        }
        public static string EduRes_View_All_SubjectTools
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_View_All_SubjectTools"); }
        }
        public static string EduRes_View_More
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_View_More"); }
        }
        public static string EduRes_VR_Course
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_Course"); }
        }
        public static string EduRes_VR_Res
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_Res"); }
        }
        public static string EduRes_VR_NORes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_NORes"); }
        }
        public static string EduRes_VR_NOCourseRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_VR_NOCourseRes"); }
        }
        public static string EduRes_Tips_No_Image
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Image"); }
        }
        public static string EduRes_Tips_No_Video
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Video"); }
        }
        public static string EduRes_Tips_No_Flash
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Flash"); }
        }
        public static string EduRes_Tips_No_Audio
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Tips_No_Audio"); }
        }
        /// <summary>
        /// Three more button and loading keys. COMMON_LOADING and EDIT_SCENE_LOADING_SCENE
        /// elsewhere are independent loading texts with their own keys.
        /// </summary>
        public static string EduRes_BtnMore
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_BtnMore"); }
        }
        public static string EduRes_BtnLoading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_BtnLoading"); }
        }
        public static string EduRes_LoadingWait
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_LoadingWait"); }
        }
        public static string EduRes_Wordcard_Preview
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EduRes_Wordcard_Preview"); }
        }
        /// <summary>
        /// ExpandRightHand_ keys for six categories. MenuBar_Chart, MenuBar_Shape and similar keys
        /// below are separate entries for similar words.
        /// </summary>
        public static string ExpandRightHand_Animation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Animation"); }
        }
        public static string ExpandRightHand_Frame
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Frame"); }
        }
        public static string ExpandRightHand_Chart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Chart"); }
        }
        public static string ExpandRightHand_ImageWall
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_ImageWall"); }
        }
        public static string ExpandRightHand_Shape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_Shape"); }
        }
        public static string ExpandRightHand_TextOutLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ExpandRightHand_TextOutLine"); }
        }
        /// <summary>
        /// MenuBar_ keys, mostly alphabetical; MenuBar_Table follows MenuBar_Chart out of that
        /// order.
        /// </summary>
        public static string MenuBar_ArtText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_ArtText"); }
        }
        public static string MenuBar_Audio
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Audio"); }
        }
        public static string MenuBar_Chart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Chart"); }
        }
        public static string MenuBar_Table
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Table"); }
        }
        /// <summary>
        /// The MenuBar_ copy and paste keys are one set among several, with MENU_Copy and
        /// MENU_Paste, MENU_BAR_COPY and MENU_BAR_PASTE, and TEXT_CONPY and TEXT_PASTE. All read
        /// different keys.
        /// </summary>
        public static string MenuBar_Copy
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Copy"); }
        }
        public static string MenuBar_Cut
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Cut"); }
        }
        public static string MenuBar_Default_Styles
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Default_Styles"); }
        }
        public static string MenuBar_Export
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Export"); }
        }
        public static string MenuBar_Flash
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Flash"); }
        }
        public static string MenuBar_Format
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Format"); }
        }
        /// <summary>
        /// The key keeps this property's spelling, Menubar with a lower-case b, unlike its MenuBar_
        /// neighbours; the table entry must be spelled the same way.
        /// </summary>
        public static string Menubar_HyperLink
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Menubar_HyperLink"); }
        }
        public static string MenuBar_Image
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image"); }
        }
        public static string MenuBar_Image_Wall
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image_Wall"); }
        }
        public static string MenuBar_Knowledge_Cards
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Knowledge_Cards"); }
        }
        public static string MenuBar_Movie
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Movie"); }
        }
        public static string MenuBar_New
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_New"); }
        }
        public static string MenuBar_Open
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Open"); }
        }
        public static string MenuBar_Paste
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Paste"); }
        }
        /// <summary>
        /// MenuBar_Recover and MenuBar_Undo are separate from DROPLIST_UNDO_TOGGLE,
        /// DROPLIST_REDO_TOGGLE and the STR_UNDO_ and STR_REDO_ pairs.
        /// </summary>
        public static string MenuBar_Recover
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Recover"); }
        }
        public static string MenuBar_Save
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Save"); }
        }
        public static string MenuBar_Shape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Shape"); }
        }
        public static string MenuBar_Symbol
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Symbol"); }
        }
        public static string MenuBar_Question
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Question"); }
        }
        public static string MenuBar_Weather
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Weather"); }
        }
        public static string MenuBar_Text
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text"); }
        }
        public static string MenuBar_Text_Background
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Background"); }
        }
        /// <summary>
        /// HorizontalLayout and VerticalLayout much further down are different keys from these two.
        /// </summary>
        public static string MenuBar_Text_Horizontal
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Horizontal"); }
        }
        public static string MenuBar_Text_Vertical
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_Vertical"); }
        }
        public static string MenuBar_Undo
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Undo"); }
        }
        /// <summary>
        /// The only OptionBar_ key besides OptionBar_BackupMinuteTips further down.
        /// </summary>
        public static string OptionBar_CommonSettings
        {
            get { return MultiLanguageManager.Instance.GetStringByID("OptionBar_CommonSettings"); }
        }
        /// <summary>
        /// PageEffect_ keys. PageEffect_Choose, PageEffect_ApplyAll and PageEffect_NoEffect are
        /// defined further down, away from this block.
        /// </summary>
        public static string PageEffect_Current_Theme
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_Current_Theme"); }
        }
        public static string PageEffect_Dynamic_Eeffects
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_Dynamic_Eeffects"); }
        }
        public static string PageEffect_Turn_Effects
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_Turn_Effects"); }
        }
        public static string PageEffect_PushPull_Effects
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_PushPull_Effects"); }
        }
        public static string PageEffect_More_Theme
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_More_Theme"); }
        }
        /// <summary>
        /// PhotoFrame_ keys: border width with Thick and Thin, a clear key and an image border key.
        /// </summary>
        public static string PhotoFrame_Border_Width
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Border_Width"); }
        }
        public static string PhotoFrame_Clear_Border
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Clear_Border"); }
        }
        public static string PhotoFrame_Image_Border
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Image_Border"); }
        }
        public static string PhotoFrame_Thick
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Thick"); }
        }
        public static string PhotoFrame_Thin
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoFrame_Thin"); }
        }
        /// <summary>
        /// PhotoWall_ keys. The three Mode_ keys, A, B and C, only return label text; which mode
        /// each stands for is not decided in this class.
        /// </summary>
        public static string PhotoWall_AdaptiveView
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_AdaptiveView"); }
        }
        public static string PhotoWall_AddImage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_AddImage"); }
        }
        public static string PhotoWall_DisplayMode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_DisplayMode"); }
        }
        public static string PhotoWall_DisplaySetting
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_DisplaySetting"); }
        }
        public static string PhotoWall_ImageEditing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_ImageEditing"); }
        }
        public static string PhotoWall_Manual_Play
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Manual_Play"); }
        }
        public static string PhotoWall_Mode_A
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_A"); }
        }
        public static string PhotoWall_Mode_B
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_B"); }
        }
        public static string PhotoWall_Mode_C
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_Mode_C"); }
        }
        public static string PhotoWall_OriginalSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_OriginalSize"); }
        }
        public static string PhotoWall_OtherSettings
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_OtherSettings"); }
        }
        public static string PhotoWall_PlayMode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PhotoWall_PlayMode"); }
        }
        /// <summary>
        /// SHAPE_MOREWIDTH is upper case while the Shape_ keys after it are mixed case; each key is
        /// matched as written.
        /// </summary>
        public static string SHAPE_MOREWIDTH
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_MOREWIDTH"); }
        }
        public static string Shape_3DEffect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_3DEffect"); }
        }
        public static string Shape_Change_Shape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_Change_Shape"); }
        }
        public static string Shape_Edit_Shape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_Edit_Shape"); }
        }
        public static string Shape_OutLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_OutLine"); }
        }
        public static string Shape_ShpeStyle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_ShpeStyle"); }
        }
        public static string Shape_Title_Label
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_Title_Label"); }
        }
        public static string Shape_Title_Star
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_Title_Star"); }
        }
        /// <summary>
        /// ShapeExpandPart_ keys. Several have near twins elsewhere, such as
        /// ShapeExpandPart_TextOutLine next to ExpandRightHand_TextOutLine, each with its own key.
        /// </summary>
        public static string ShapeExpandPart_Clear
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Clear"); }
        }
        public static string ShapeExpandPart_Color
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Color"); }
        }
        public static string ShapeExpandPart_Fill
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Fill"); }
        }
        public static string ShapeExpandPart_Imaginaryline
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Imaginaryline"); }
        }
        public static string ShapeExpandPart_Line
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Line"); }
        }
        public static string ShapeExpandPart_LineWidth
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_LineWidth"); }
        }
        public static string ShapeExpandPart_NoFill
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_NoFill"); }
        }
        public static string ShapeExpandPart_NoLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_NoLine"); }
        }
        public static string ShapeExpandPart_None
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_None"); }
        }
        public static string ShapeExpandPart_Pound
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Pound"); }
        }
        public static string ShapeExpandPart_PureColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_PureColor"); }
        }
        /// <summary>
        /// This key reads ShapeExpangPart_ with a g, matching its property name but not the
        /// ShapeExpandPart_ prefix around it; the table must hold it under exactly that spelling.
        /// </summary>
        public static string ShapeExpangPart_PureColorFill
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpangPart_PureColorFill"); }
        }
        /// <summary>
        /// The bare key Shape, with no prefix, is separate from every Shape_ and SHAPE_ key.
        /// </summary>
        public static string Shape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape"); }
        }
        public static string ShapeExpandPart_RealLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_RealLine"); }
        }
        public static string ShapeExpandPart_RowStyle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_RowStyle"); }
        }
        public static string ShapeExpandPart_TextOutLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_TextOutLine"); }
        }
        public static string ShapeExpandPart_Transparent
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ShapeExpandPart_Transparent"); }
        }
        /// <summary>
        /// TitleBar_ keys. TitleBar_ContractUs reads a key of the same spelling, and the Contact_
        /// keys further down are a separate set.
        /// </summary>
        public static string TitleBar_About
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_About"); }
        }
        public static string TitleBar_CheckUpdate
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_CheckUpdate"); }
        }
        public static string TitleBar_PPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_PPT"); }
        }
        public static string TitleBar_RestoreBackup
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_RestoreBackup"); }
        }
        public static string TitleBar_Settings
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_Settings"); }
        }
        public static string TitleBar_UpdateLog
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_UpdateLog"); }
        }
        public static string TitleBar_ContractUs
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TitleBar_ContractUs"); }
        }
        /// <summary>
        /// The only Help_ key here.
        /// </summary>
        public static string Help_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Help_Title"); }
        }
        /// <summary>
        /// Separate from EduRes_3DResource and EduRes_Tips_No_3DRes, which cover similar wording
        /// under their own keys.
        /// </summary>
        public static string Common_ThreeDTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_ThreeDTitle"); }
        }
        public static string Common_NoThreeDRes
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_NoThreeDRes"); }
        }
        /// <summary>
        /// Sits apart from the other Shape_ keys and from SHAPE_TITLE_ARROW, which is another key.
        /// </summary>
        public static string Shape_OtherArrow
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_OtherArrow"); }
        }
        /// <summary>
        /// Fill keys in upper case, FILLING_GRADIENT, FILLING_TEXTURE and FILLING_COLOR, then
        /// texture and gradient variants, all distinct from the ChartEdit_ fill keys.
        /// </summary>
        public static string FILLING_GRADIENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("FILLING_GRADIENT"); }
        }
        public static string FILLING_TEXTURE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("FILLING_TEXTURE"); }
        }
        public static string FILLING_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("FILLING_COLOR"); }
        }
        public static string TEXTURE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXTURE"); }
        }
        public static string NULL_GRADIENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("NULL_GRADIENT"); }
        }
        public static string GRADIENT_EFFECT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("GRADIENT_EFFECT"); }
        }
        public static string OTHER_TEXTURE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("OTHER_TEXTURE"); }
        }
        public static string PREFAB_GRADIENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PREFAB_GRADIENT"); }
        }
        /// <summary>
        /// INSERT_IMG is a separate key from STR_INSERT_IMG_TITLE and MenuBar_Image.
        /// </summary>
        public static string INSERT_IMG
        {
            get { return MultiLanguageManager.Instance.GetStringByID("INSERT_IMG"); }
        }
        /// <summary>
        /// COMMON_ error and notice keys. COMMON_PARSE_FILE_FAIL and COMMON_3DPPT_PARSE_FAIL are
        /// distinct, and STR_PPT_PARSE_FAILED below reads yet another key.
        /// </summary>
        public static string COMMON_START_PPTEXPORTOR_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_START_PPTEXPORTOR_FAIL"); }
        }
        /// <summary>
        /// Its key is also the one STR_PPT_OPEN_FAILED reads, so the two properties always return
        /// the same text, and one table edit changes both.
        /// </summary>
        public static string COMMON_OPEN_FILE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_OPEN_FILE_FAIL"); }
        }
        public static string COMMON_PARSE_FILE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PARSE_FILE_FAIL"); }
        }
        public static string COMMON_3DPPT_PARSE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_3DPPT_PARSE_FAIL"); }
        }
        public static string COMMON_3DPPT_OPEN_FILE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_3DPPT_OPEN_FILE_FAIL"); }
        }
        /// <summary>
        /// One failure key for MP3 playback and one for WAV playback.
        /// </summary>
        public static string COMMON_PLAY_MP3_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_MP3_FAIL"); }
        }
        public static string COMMON_PLAY_WAV_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_WAV_FAIL"); }
        }
        public static string COMMON_CURRENT_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_CURRENT_PAGE"); }
        }
        public static string COMMON_RESOUCE_DOWNLOADED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_RESOUCE_DOWNLOADED"); }
        }
        public static string COMMON_DEMO_FILE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DEMO_FILE"); }
        }
        public static string COMMON_DEMO_CARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DEMO_CARD"); }
        }
        public static string COMMON_URL_NULL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_URL_NULL"); }
        }
        public static string COMMON_CANCEL_DOWNLOAD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_CANCEL_DOWNLOAD"); }
        }
        /// <summary>
        /// One of several independent loading keys, alongside EduRes_BtnLoading,
        /// Common_Scene_Loading and EDIT_SCENE_LOADING_SCENE.
        /// </summary>
        public static string COMMON_LOADING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_LOADING"); }
        }
        public static string Common_Natural
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Natural"); }
        }
        public static string Common_Archaic_Style
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Archaic_Style"); }
        }
        public static string COMMON_NOTIFY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_NOTIFY"); }
        }
        public static string COMMON_LINK_CLASH_NOTIFY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_LINK_CLASH_NOTIFY"); }
        }
        public static string COMMON_DOWNLOAD_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DOWNLOAD_FAIL"); }
        }
        public static string COMMON_FILE_OPERATE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_FILE_OPERATE_FAIL"); }
        }
        /// <summary>
        /// Last-page and first-page notices, as two keys.
        /// </summary>
        public static string COMMON_ALREAD_LAST_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_ALREAD_LAST_PAGE"); }
        }
        public static string COMMON_ALREAD_FIRST_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_ALREAD_FIRST_PAGE"); }
        }
        public static string COMMON_PLAY_COMFIRM_WITHOUT_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_COMFIRM_WITHOUT_SCENE"); }
        }
        public static string COMMON_NOTIFY_WITHOUT_PPTPAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_NOTIFY_WITHOUT_PPTPAGE"); }
        }
        public static string COMMON_INSERT_IMAGE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_INSERT_IMAGE_FAIL"); }
        }
        public static string COMMON_INSERT_AUDIO_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_INSERT_AUDIO_FAIL"); }
        }
        /// <summary>
        /// The key carries GROUP1; no other group number appears in this class.
        /// </summary>
        public static string COMMON_STENCIL_GROUP1_NAME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_STENCIL_GROUP1_NAME"); }
        }
        /// <summary>
        /// A separate key from COMMON_Apply_Scene just below and EDIT_SCENE_APPLY_SCENE further
        /// down, so the three can differ in wording.
        /// </summary>
        public static string OPEN_FILE_APPLY_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("OPEN_FILE_APPLY_SCENE"); }
        }

        /// <summary>
        /// Font tip, then scene, page and resource keys under COMMON_, in mixed case after the
        /// prefix.
        /// </summary>
        public static string COMMON_TEXTFONT_TIPS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXTFONT_TIPS"); }
        }
        public static string COMMON_Apply_Scene
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_Apply_Scene"); }
        }
        public static string COMMON_Download_Scene
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_Download_Scene"); }
        }
        public static string COMMON_Page
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_Page"); }
        }
        public static string COMMON_Scene_Load_Fail
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_Scene_Load_Fail"); }
        }
        public static string COMMON_Unit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_Unit"); }
        }
        public static string COMMON_DELETE_SCENE_CONFIRM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DELETE_SCENE_CONFIRM"); }
        }
        public static string COMMON_NO_RESOURCE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_NO_RESOURCE"); }
        }
        public static string COMMON_DELETERES
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DELETERES"); }
        }
        public static string COMMON_NO_NET_RESOURCE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_NO_NET_RESOURCE"); }
        }
        public static string COMMON_NET_REFRESH
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_NET_REFRESH"); }
        }
        /// <summary>
        /// Quit and exit-play confirmations. TEXT_EXITPLAY reads a different key from
        /// COMMON_EXIT_PLAY_CONFIRM.
        /// </summary>
        public static string COMMON_QUIT_APP_CONFIRM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_QUIT_APP_CONFIRM"); }
        }
        public static string COMMON_EXIT_PLAY_CONFIRM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_EXIT_PLAY_CONFIRM"); }
        }
        public static string COMMON_TEXT_CANTOPENFILE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXT_CANTOPENFILE"); }
        }
        public static string COMMON_TEXT_CANTFINDSERVER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXT_CANTFINDSERVER"); }
        }
        public static string OPEN_FILE_ERROR_CONFIRM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("OPEN_FILE_ERROR_CONFIRM"); }
        }
        /// <summary>
        /// Parse_Being_ keys: opening, inserting and knowledge-card parsing each have their own.
        /// </summary>
        public static string Parse_Being_File_Open
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Parse_Being_File_Open"); }
        }
        public static string Parse_Being_File_Inserting
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Parse_Being_File_Inserting"); }
        }
        public static string Parse_Being_Knowledgecard_parse
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Parse_Being_Knowledgecard_parse"); }
        }
        /// <summary>
        /// Two loading keys, one for a scene and one for a resource scene, then a choose-file key.
        /// </summary>
        public static string Common_Scene_Loading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Scene_Loading"); }
        }
        public static string Common_ResScene_Loading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_ResScene_Loading"); }
        }
        public static string Common_ChooseFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_ChooseFile"); }
        }
        /// <summary>
        /// CATEGORY_ keys come in TAXONNAME and TAXONCODE pairs for categories 1, 2 and 3.
        /// </summary>
        public static string CATEGORY_TAXONNAME_CATEGORY1_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY1_FIRST"); }
        }
        public static string CATEGORY_TAXONCODE_CATEGORY1_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID(""); }
        }
        public static string CATEGORY_TAXONNAME_CATEGORY2_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY2_FIRST"); }
        }
        public static string CATEGORY_TAXONCODE_CATEGORY2_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONCODE_CATEGORY2_FIRST"); }
        }
        public static string CATEGORY_TAXONNAME_CATEGORY3_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY3_FIRST"); }
        }
        public static string CATEGORY_TAXONCODE_CATEGORY3_FIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONCODE_CATEGORY3_FIRST"); }
        }
        /// <summary>
        /// Five character-spacing keys, declared from VERYTIGHT through CLOSETOGHTER, RULE and
        /// SPARSE to VERYLOOSE.
        /// </summary>
        public static string CHARACTER_VERYTIGHT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHARACTER_VERYTIGHT"); }
        }
        public static string CHARACTER_CLOSETOGHTER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHARACTER_CLOSETOGHTER"); }
        }
        public static string CHARACTER_RULE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHARACTER_RULE"); }
        }
        public static string CHARACTER_SPARSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHARACTER_SPARSE"); }
        }
        public static string CHARACTER_VERYLOOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHARACTER_VERYLOOSE"); }
        }
        /// <summary>
        /// Five PAGECUT_ keys, including an audio-open failure key among the others.
        /// </summary>
        public static string PAGECUT_TINY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGECUT_TINY"); }
        }
        public static string PAGECUT_GORGEOUS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGECUT_GORGEOUS"); }
        }
        public static string PAGECUT_DYNAMIC_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGECUT_DYNAMIC_CONTENT"); }
        }
        public static string PAGECUT_AUDIO_OPEN_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGECUT_AUDIO_OPEN_FAIL"); }
        }
        public static string PAGECUT_AUTOMATIC
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGECUT_AUTOMATIC"); }
        }
        /// <summary>
        /// SOUND_ keys: a no-sound entry, three named sounds and an other-sound entry.
        /// </summary>
        public static string SOUND_NO_SOUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SOUND_NO_SOUND"); }
        }
        public static string SOUND_BLAST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SOUND_BLAST"); }
        }
        public static string SOUND_BLEED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SOUND_BLEED"); }
        }
        public static string SOUND_BEAT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SOUND_BEAT"); }
        }
        public static string SOUND_OTHER_SOUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SOUND_OTHER_SOUND"); }
        }
        /// <summary>
        /// TOGGLE_ keys. TOGGLE_LOOP is separate from Common_Loop_Play, and EFFECT_LOOP_PLAYBACK at
        /// the top is a fixed literal, not a key.
        /// </summary>
        public static string TOGGLE_LOOP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TOGGLE_LOOP"); }
        }
        public static string TOGGLE_SWITCHEFFECT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TOGGLE_SWITCHEFFECT"); }
        }
        public static string TOGGLE_HIDEPLAYER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TOGGLE_HIDEPLAYER"); }
        }
        /// <summary>
        /// The only VIDEO_ key.
        /// </summary>
        public static string VIDEO_CANNOTSET_WARNING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("VIDEO_CANNOTSET_WARNING"); }
        }
        /// <summary>
        /// TRACK_ keys to insert, delete, copy and paste a page. The EDIT_TRACK_MENU_ keys further
        /// down are separate.
        /// </summary>
        public static string TRACK_INSERT_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TRACK_INSERT_PAGE"); }
        }
        public static string TRACK_DELETE_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TRACK_DELETE_PAGE"); }
        }
        public static string TRACK_COPY_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TRACK_COPY_PAGE"); }
        }
        public static string TRACK_PASTE_PAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TRACK_PASTE_PAGE"); }
        }
        /// <summary>
        /// DLGALERT_ keys for OK, Yes, No and Confirm, separate from Common_Yes, Common_No and
        /// Common_Confirm.
        /// </summary>
        public static string DLGALERT_OK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_OK"); }
        }
        public static string DLGALERT_YES
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_YES"); }
        }
        public static string DLGALERT_NO
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_NO"); }
        }
        public static string DLGALERT_CONFIRM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DLGALERT_CONFIRM"); }
        }
        /// <summary>
        /// Localized ITEMDATA_ keys; the ITEMDATA_ constants near the top hold fixed labels
        /// instead. The four SEASON keys run from FIRST to FOURTH.
        /// </summary>
        public static string ITEMDATA_SAL_VALUE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SAL_VALUE"); }
        }
        public static string ITEMDATA_FIRST_SEASON
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_FIRST_SEASON"); }
        }
        public static string ITEMDATA_SECOND_SEASON
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SECOND_SEASON"); }
        }
        public static string ITEMDATA_THIRD_SEASON
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_THIRD_SEASON"); }
        }
        public static string ITEMDATA_FOURTH_SEASON
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_FOURTH_SEASON"); }
        }
        public static string ITEMDATA_VALUE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_VALUE"); }
        }
        public static string ITEMDATA_PERCENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_PERCENT"); }
        }
        public static string ITEMDATA_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_TEXT"); }
        }
        public static string ITEMDATA_NAME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_NAME"); }
        }
        public static string ITEMDATA_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_COLOR"); }
        }
        public static string ITEMDATA_IMAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_IMAGE"); }
        }
        public static string ITEMDATA_SLIDE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SLIDE"); }
        }
        /// <summary>
        /// ACTION_ keys for appear, exit, emphasis, motion path, none and a default name.
        /// ACTION_DELETE at the top is a fixed value, not a key.
        /// </summary>
        public static string ACTION_APPEAR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_APPEAR"); }

        }
        public static string ACTION_EXIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_EXIT"); }

        }
        public static string ACTION_EMPHASIZ
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_EMPHASIZ"); }

        }
        public static string ACTION_MOTION_PATH
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_MOTION_PATH"); }

        }
        public static string ACTION_NONE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_NONE"); }

        }
        public static string ACTION_DefaultActionName
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_DefaultActionName"); }

        }
        /// <summary>
        /// Three card texture paths share the prefix UI/Card/ and differ only in the final suffix
        /// (_pre, _hov, _nor). Only this one is static and assignable; the other two are consts
        /// copied into callers, so reassigning this one at run time does not move the other two.
        /// </summary>
        public static string Card_TEXTURE_TOGGLE_Down = "UI/Card/btn_卡片_pre";
        public const string Card_TEXTURE_TOGGLE_OFF = "UI/Card/btn_卡片_hov";
        public const string Card_TEXTURE_TOGGLE_Nor = "UI/Card/btn_卡片_nor";
        /// <summary>
        /// Two play keys, separate from the HINT_PLAYFROM keys further down.
        /// </summary>
        public static string ACTION_PLAY_FROM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_PLAY_FROM"); }

        }
        public static string ACTION_PLAY_ALL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_PLAY_ALL"); }

        }
        /// <summary>
        /// BUTTON_SAVE and BUTTON_SAVE_AS, distinct from MenuBar_Save and Common_SavedAs.
        /// </summary>
        public static string BUTTON_SAVE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BUTTON_SAVE"); }

        }
        public static string BUTTON_SAVE_AS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BUTTON_SAVE_AS"); }

        }
        /// <summary>
        /// MENU_ keys have an upper-case prefix with mixed-case suffixes, such as MENU_Delete; each
        /// key repeats its property name.
        /// </summary>
        public static string MENU_Delete
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_Delete"); }

        }
        public static string MENU_LastPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_LastPage"); }

        }
        public static string MENU_NextPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_NextPage"); }

        }
        public static string MENU_Copy
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_Copy"); }

        }
        public static string MENU_Paste
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_Paste"); }

        }
        public static string MENU_Cut
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_Cut"); }

        }
        public static string MENU_Animation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_Animation"); }

        }
        public static string MENU_ImgChange
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_ImgChange"); }

        }
        public static string MENU_AudioChange
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_AudioChange"); }

        }
        /// <summary>
        /// Hyperlink and FX keys. Removing a hyperlink has this key, and TEXT_CANCELHYPERLINK reads
        /// another, RM_MENUCONST_CANCELHYPERLINK.
        /// </summary>
        public static string MENU_NEW_HYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_NEW_HYPERLINK"); }

        }
        public static string MENU_REMOVE_HYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_REMOVE_HYPERLINK"); }

        }
        public static string MENU_ADD_FX
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_ADD_FX"); }

        }
        public static string MENU_REMOVE_FX
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_REMOVE_FX"); }

        }
        public static string MENU_CHARTDATA_CHANGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_CHARTDATA_CHANGE"); }

        }

        /// <summary>
        /// The key, MENUCONST_FULLSCREENSHOW, differs from the property name, so the table entry is
        /// found by that literal, not by TEXT_FULLSHOW.
        /// </summary>
        public static string TEXT_FULLSHOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENUCONST_FULLSCREENSHOW"); }

        }


        /// <summary>
        /// Also reads a MENUCONST_ key rather than one named after the property.
        /// </summary>
        public static string TEXT_SHAPE_LINETYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENUCONST_SHAPE_LINETYPE"); }

        }
        /// <summary>
        /// MENU_BAR_ keys, all upper case and separate from the mixed-case MenuBar_ keys above;
        /// MENU_BAR_NEW and MenuBar_New are two different entries.
        /// </summary>
        public static string MENU_BAR_NEW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_NEW"); }

        }
        public static string MENU_BAR_OPEN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_OPEN"); }

        }
        public static string MENU_BAR_EDIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_EDIT"); }

        }
        public static string MENU_BAR_DELETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_DELETE"); }

        }
        public static string MENU_BAR_COPY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_COPY"); }

        }
        public static string MENU_BAR_PASTE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_PASTE"); }

        }
        public static string MENU_BAR_PLAY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_PLAY"); }

        }
        public static string MENU_BAR_CHOOSE_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_CHOOSE_SCENE"); }

        }
        public static string MENU_BAR_SCENE_TRACK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_SCENE_TRACK"); }

        }
        /// <summary>
        /// Insert and delete track keys; the TRACK_ keys above name pages and use different keys.
        /// </summary>
        public static string EDIT_TRACK_MENU_INSERT_TRACK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_TRACK_MENU_INSERT_TRACK"); }

        }
        public static string EDIT_TRACK_MENU_DELETE_TRACK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_TRACK_MENU_DELETE_TRACK"); }

        }
        /// <summary>
        /// EDIT_ITEM_EFFECT_ keys: always, delete, move up and move down.
        /// </summary>
        public static string EDIT_ITEM_EFFECT_ALWAYS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_ALWAYS"); }

        }
        public static string EDIT_ITEM_EFFECT_DELETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_DELETE"); }

        }
        public static string EDIT_ITEM_EFFECT_MOVE_UP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_MOVE_UP"); }

        }
        public static string EDIT_ITEM_EFFECT_MOVE_DOWN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_MOVE_DOWN"); }

        }
        /// <summary>
        /// Three ACTION_ keys, then three about how an action starts. The Animation_StartType_ keys
        /// above cover similar wording under different keys.
        /// </summary>
        public static string ACTION_REPEATE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_REPEATE"); }

        }
        public static string ACTION_SEQUENCE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_SEQUENCE"); }

        }
        public static string ACTION_JOINT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_JOINT"); }

        }
        public static string ACTION_SINGLE_CLICK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_SINGLE_CLICK"); }

        }
        public static string ACTION_FROM_THE_LAST_ONE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_FROM_THE_LAST_ONE"); }

        }
        public static string ACTION_START_AFTER_PREVIOUS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ACTION_START_AFTER_PREVIOUS"); }

        }
        /// <summary>
        /// DROPLIST_ undo and redo keys, then two STR_ toggles.
        /// </summary>
        public static string DROPLIST_UNDO_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DROPLIST_UNDO_TOGGLE"); }

        }
        public static string DROPLIST_REDO_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DROPLIST_REDO_TOGGLE"); }

        }
        public static string STR_OBJECTLIST_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_OBJECTLIST_TOGGLE"); }

        }
        public static string STR_REMARK_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_REMARK_TOGGLE"); }

        }
        /// <summary>
        /// EDULIST_ keys for inserting, previewing, opening and import errors; they share no keys
        /// with the EduRes_ block.
        /// </summary>
        public static string EDULIST_INSERT_EBOOK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_EBOOK"); }

        }
        public static string EDULIST_INSERT_COURSEWARE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_COURSEWARE"); }

        }
        public static string EDULIST_INSERT_SCREENPREVIEW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_SCREENPREVIEW"); }

        }
        public static string EDULIST_PPTMODEL_INSERTCURRENT_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_PPTMODEL_INSERTCURRENT_TEXT"); }

        }
        public static string EDULIST_PPTMODEL_INSERTALL_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_PPTMODEL_INSERTALL_TEXT"); }

        }
        public static string EDULIST_QUIT_SCREENPREVIEW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_QUIT_SCREENPREVIEW"); }

        }
        public static string EDULIST_INSERT_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_INSERT_TEXT"); }

        }
        public static string EDULIST_DOWNLOAD_TEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_DOWNLOAD_TEXT"); }

        }
        public static string EDULIST_OPEN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_OPEN"); }

        }
        public static string EDULIST_IMPORT_ERROR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDULIST_IMPORT_ERROR"); }

        }
        /// <summary>
        /// The key is written WEBPLAYER_LoadingFrameFailed, in different case from the property
        /// name; the entry must carry the key as written here.
        /// </summary>
        public static string WEBPLAYER_LOADINGFRAMEFAILED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("WEBPLAYER_LoadingFrameFailed"); }

        }
        public static string WEBPLAYER_CRASHED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("WEBPLAYER_CRASHED"); }

        }
        public static string STR_INPUT_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INPUT_TIP"); }

        }

        /// <summary>
        /// STR_ download-list keys. STR_DIWBLOADING_WAIT keeps that spelling in its key, so the
        /// table entry must do the same.
        /// </summary>
        public static string STR_DOWNLOADING_TOGGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_TOGGLE"); }

        }
        public static string STR_DIWBLOADING_WAIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DIWBLOADING_WAIT"); }

        }
        public static string STR_DOWNLOADING_EMPTY_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_EMPTY_TIP"); }

        }
        public static string STR_DOWNLOADED_EMPTY_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADED_EMPTY_TIP"); }

        }
        public static string STR_DOWNLOADING_DELETE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADING_DELETE_TIP"); }

        }
        public static string STR_DOWNLOADED_EDIETE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_DOWNLOADED_EDIETE_TIP"); }

        }

        /// <summary>
        /// STR_PPT_ save, open and parse keys.
        /// </summary>
        public static string STR_PPT_NOT_SAVE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_NOT_SAVE_TIP"); }

        }
        public static string STR_PPT_SAVE_SAME_FILE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_SAME_FILE_TIP"); }

        }
        public static string STR_PPT_SAVE_FAILED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_FAILED"); }

        }
        /// <summary>
        /// Reads COMMON_OPEN_FILE_FAIL, the same key as the COMMON_OPEN_FILE_FAIL property, so both
        /// always return identical text.
        /// </summary>
        public static string STR_PPT_OPEN_FAILED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_OPEN_FILE_FAIL"); }

        }
        /// <summary>
        /// Reads COMMON_PPT_PARSE_FAILED, which is not the key that COMMON_PARSE_FILE_FAIL or
        /// COMMON_3DPPT_PARSE_FAIL reads, so the three texts are kept apart.
        /// </summary>
        public static string STR_PPT_PARSE_FAILED
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PPT_PARSE_FAILED"); }

        }
        public static string STR_PPT_SAVE_BACKUP_FILE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PPT_SAVE_BACKUP_FILE_TIP"); }

        }
        public static string DOWNLOAD_OCCUPYING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DOWNLOAD_OCCUPYING"); }

        }
        /// <summary>
        /// TEXT_TITLE_ and TEXT_CONTENT_ keys come in pairs for each text feature, title first and
        /// then content. Each half has its own key, so the two can carry different wording.
        /// </summary>
        public static string TEXT_TITLE_FONT_TYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_FONT_TYPE"); }

        }
        public static string TEXT_CONTENT_FONT_TYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_FONT_TYPE"); }

        }
        public static string TEXT_TITLE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_FONT_SIZE"); }

        }
        public static string TEXT_CONTENT_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_FONT_SIZE"); }

        }
        /// <summary>
        /// Add and reduce font-size pairs follow the font type and font size pairs.
        /// </summary>
        public static string TEXT_TITLE_ADD_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_ADD_FONT_SIZE"); }

        }
        public static string TEXT_CONTENT_ADD_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_ADD_FONT_SIZE"); }

        }
        public static string TEXT_TITLE_REDUCE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_REDUCE_FONT_SIZE"); }

        }
        public static string TEXT_CONTENT_REDUCE_FONT_SIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_REDUCE_FONT_SIZE"); }

        }
        public static string TEXT_TITLE_CLEAR_FORMAT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CLEAR_FORMAT"); }

        }
        public static string TEXT_CONTENT_CLEAR_FORMAT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CLEAR_FORMAT"); }

        }
        public static string TEXT_TITLE_BOLD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_BOLD"); }

        }
        public static string TEXT_CONTENT_BOLD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_BOLD"); }

        }
        public static string TEXT_TITLE_ITALIC
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_ITALIC"); }

        }
        public static string TEXT_CONTENT_ITALIC
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_ITALIC"); }

        }
        public static string TEXT_TITLE_UNDERLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_UNDERLINE"); }

        }
        public static string TEXT_CONTENT_UNDERLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_UNDERLINE"); }

        }
        public static string TEXT_TITLE_STRIKELINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRIKELINE"); }

        }
        public static string TEXT_CONTENT_STRIKELINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_STRIKELINE"); }

        }
        public static string TEXT_TITLE_SHADOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_SHADOW"); }

        }
        public static string TEXT_CONTENT_SHADOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_SHADOW"); }

        }
        public static string TEXT_TITLE_LETTER_SPACING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LETTER_SPACING"); }

        }
        public static string TEXT_CONTENT_LETTER_SPACING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LETTER_SPACING"); }

        }
        public static string TEXT_TITLE_CHANGE_CASE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CHANGE_CASE"); }

        }
        public static string TEXT_CONTENT_CHANGE_CASE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CHANGE_CASE"); }

        }
        public static string TEXT_TITLE_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_COLOR"); }

        }
        public static string TEXT_CONTENT_COLOR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_COLOR"); }

        }
        public static string TEXT_TITLE_DIRECTION
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_DIRECTION"); }

        }
        public static string TEXT_CONTENT_DIRECTION
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_DIRECTION"); }

        }
        public static string TEXT_TITLE_SHAPE_FILLING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_SHAPE_FILLING"); }

        }
        public static string TEXT_CONTENT_SHAPE_FILLING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_SHAPE_FILLING"); }

        }
        public static string TEXT_TITLE_LEFT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LEFT_ALIGN"); }

        }
        public static string TEXT_CONTENT_LEFT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LEFT_ALIGN"); }

        }
        public static string TEXT_TITLE_CENTER_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_CENTER_ALIGN"); }

        }
        public static string TEXT_CONTENT_CENTER_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_CENTER_ALIGN"); }

        }
        public static string TEXT_TITLE_RIGHT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_RIGHT_ALIGN"); }

        }
        public static string TEXT_CONTENT_RIGHT_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_RIGHT_ALIGN"); }

        }
        public static string TEXT_TITLE_BLOCK_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_BLOCK_ALIGN"); }

        }
        public static string TEXT_CONTENT_BLOCK_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_BLOCK_ALIGN"); }

        }
        public static string TEXT_TITLE_STRETCH_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_STRETCH_ALIGN"); }

        }
        public static string TEXT_CONTENT_STRETCH_ALIGN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_STRETCH_ALIGN"); }

        }
        /// <summary>
        /// The LINE_SPACINT spelling is part of both keys and must be kept as written.
        /// </summary>
        public static string TEXT_TITLE_LINE_SPACINT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_LINE_SPACINT"); }

        }
        public static string TEXT_CONTENT_LINE_SPACINT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_LINE_SPACINT"); }

        }
        /// <summary>
        /// PARAGRAPH_ keys follow the same title/content pairing. ROW_SPACEING here and
        /// LINE_SPACINT above are separate keys.
        /// </summary>
        public static string PARAGRAPH_TITLE_MARKS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_MARKS"); }

        }
        public static string PARAGRAPH_CONTENT_MARKS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_MARKS"); }

        }
        public static string PARAGRAPH_TITLE_IDENTIFIER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_IDENTIFIER"); }

        }
        public static string PARAGRAPH_CONTENT_IDENTIFIER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_IDENTIFIER"); }

        }
        public static string PARAGRAPH_TITLE_DECREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_DECREASE_INDENT"); }

        }
        public static string PARAGRAPH_CONTENT_DECREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_DECREASE_INDENT"); }

        }
        public static string PARAGRAPH_TITLE_INCREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_INCREASE_INDENT"); }

        }
        public static string PARAGRAPH_CONTENT_INCREASE_INDENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_INCREASE_INDENT"); }

        }
        public static string PARAGRAPH_TITLE_ROW_SPACEING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_TITLE_ROW_SPACEING"); }

        }
        public static string PARAGRAPH_CONTENT_ROW_SPACEING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PARAGRAPH_CONTENT_ROW_SPACEING"); }

        }
        /// <summary>
        /// Two more TEXT_ pairs, for outline and background.
        /// </summary>
        public static string TEXT_TITLE_TEXTOUTLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_TEXTOUTLINE"); }

        }
        public static string TEXT_CONTENT_TEXTOUTLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_TEXTOUTLINE"); }

        }
        public static string TEXT_TITLE_TEXTBACKGROUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLE_TEXTBACKGROUND"); }

        }
        public static string TEXT_CONTENT_TEXTBACKGROUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_CONTENT_TEXTBACKGROUND"); }

        }
        /// <summary>
        /// This pair breaks the TEXT_TITLE_/TEXT_CONTENT_ pattern: the keys are TEXT_DEPTH_TITLE
        /// and TEXT_EDPTH_CONTENT, and each must appear in the tables exactly so.
        /// </summary>
        public static string TEXT_DEPTH_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_DEPTH_TITLE"); }

        }
        public static string TEXT_EDPTH_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_EDPTH_CONTENT"); }

        }
        /// <summary>
        /// PAGE_THUMBNAIL_ keys. PAGE_THUMBNAIL_DELETE and TEXT_DELETEPPTPAGE are different
        /// entries.
        /// </summary>
        public static string PAGE_THUMBNAIL_CHANGE_THEME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_CHANGE_THEME"); }

        }
        public static string PAGE_THUMBNAIL_CHANGE_EFFECT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_CHANGE_EFFECT"); }

        }
        public static string PAGE_THUMBNAIL_DELETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_DELETE"); }

        }
        public static string PAGE_THUMBNAIL_EXPORTCARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PAGE_THUMBNAIL_EXPORTCARD"); }

        }
        /// <summary>
        /// EDIT_SCENE_ keys for applying a scene, network, refresh, timeout and cancel notices,
        /// then load-more, none-more and loading texts.
        /// </summary>
        public static string EDIT_SCENE_APPLY_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_APPLY_SCENE"); }

        }
        public static string EDIT_SCENE_NETWORK_NOT_REACHABLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_NETWORK_NOT_REACHABLE"); }

        }
        public static string EDIT_SCENE_REFRESF_TWICE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_REFRESF_TWICE"); }

        }
        public static string EDIT_SCENE_OVERTIME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_OVERTIME"); }

        }
        public static string EDIT_SCENE_CANCEL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_CANCEL"); }

        }
        public static string EDIT_SCENE_LOAD_MORE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_LOAD_MORE"); }

        }
        public static string EDIT_SCENE_NONE_MORE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_NONE_MORE"); }

        }
        public static string EDIT_SCENE_LOADING_SCENE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("EDIT_SCENE_LOADING_SCENE"); }

        }
        /// <summary>
        /// TIP_ keys. TIPS_STAGEITEMRESETBTN further down uses the TIPS_ prefix instead.
        /// </summary>
        public static string TIP_WORDCARD_NOTSUPPORT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_WORDCARD_NOTSUPPORT"); }

        }
        public static string TIP_INSERTING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_INSERTING"); }

        }
        public static string TIP_BOUTIQUE_EXIST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIP_BOUTIQUE_EXIST"); }

        }
        /// <summary>
        /// Four keys: maximize, normal size, minimize and close.
        /// </summary>
        public static string TEXT_TITLEBAR_MAXSIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_MAXSIZE"); }

        }
        public static string TEXT_TITLEBAR_NORMALSIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_NORMALSIZE"); }

        }
        public static string TEXT_TITLEBAR_MINISIZE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_MINISIZE"); }

        }
        public static string TEXT_TITLEBAR_CLOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_TITLEBAR_CLOSE"); }

        }
        /// <summary>
        /// Two short HINT_ keys, then a title/content pair for each. The pairs are separate keys,
        /// not built from the short ones.
        /// </summary>
        public static string HINT_PLAYFROMFIRST
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST"); }

        }
        public static string HINT_PLAYFROMCURRENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT"); }

        }
        public static string HINT_PLAYFROMFIRST_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST_TITLE"); }

        }
        public static string HINT_PLAYFROMFIRST_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMFIRST_CONTENT"); }

        }
        public static string HINT_PLAYFROMCURRENT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT_TITLE"); }

        }
        public static string HINT_PLAYFROMCURRENT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HINT_PLAYFROMCURRENT_CONTENT"); }

        }
        /// <summary>
        /// Hint_ keys in mixed case. Hint_PlayAreaDec and Hint_PlayAreaInc also have TITLE and
        /// CONTENT variants below.
        /// </summary>
        public static string Hint_PlayareaBest
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayareaBest"); }

        }
        public static string Hint_PlayAreaDec
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec"); }

        }
        public static string Hint_PlayAreaInc
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc"); }

        }
        public static string Hint_PlayAreaShowNumLevel
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaShowNumLevel"); }

        }
        public static string Hint_PlayAreaShowNum
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaShowNum"); }

        }
        public static string Hint_PlayAreaDec_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec_TITLE"); }

        }
        public static string Hint_PlayAreaDec_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaDec_CONTENT"); }

        }
        public static string Hint_PlayAreaInc_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc_TITLE"); }

        }
        public static string Hint_PlayAreaInc_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hint_PlayAreaInc_CONTENT"); }

        }
        public static string TIPS_STAGEITEMRESETBTN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TIPS_STAGEITEMRESETBTN"); }

        }
        /// <summary>
        /// An image-cut tip key, then the CutImageTitle_ keys.
        /// </summary>
        public static string COMMON_IMAGECUT_SMALL_TIPS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_IMAGECUT_SMALL_TIPS"); }

        }
        public static string CutImageTitle_CutByProportion
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutByProportion"); }

        }
        public static string CutImageTitle_CutByShape
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutByShape"); }

        }
        public static string CutImageTitle_CutOldSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutOldSize"); }

        }
        /// <summary>
        /// The ratios 1:1, 4:3 and 16:9 appear only in these key names. These getters return label
        /// text and compute no ratio, so a crop's proportions are not set here.
        /// </summary>
        public static string CutImageTitle_CutSize1_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize1_1"); }

        }
        public static string CutImageTitle_CutSize4_3
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize4_3"); }

        }
        public static string CutImageTitle_CutSize16_9
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImageTitle_CutSize16_9"); }

        }
        /// <summary>
        /// CutImage_ keys, apart from the CutImageTitle_ ones; CutImage_OldSize and
        /// CutImageTitle_CutOldSize are two entries.
        /// </summary>
        public static string CutImage_BtnFreeCut
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_BtnFreeCut"); }

        }
        public static string CutImage_OldSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_OldSize"); }

        }
        public static string CutImage_CutByGraph
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CutImage_CutByGraph"); }

        }
        /// <summary>
        /// Show and hide keys for the drag-file tips, then the DragFile_ block.
        /// </summary>
        public static string COMMON_DRAGFILETIPSPANELSHOW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DRAGFILETIPSPANELSHOW"); }

        }
        public static string COMMON_DRAGFILETIPSPANELHIDE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_DRAGFILETIPSPANELHIDE"); }

        }
        /// <summary>
        /// DragFile_ keys for loading, the maximum-count notice, size and format checks, partial
        /// files, file count, insert refusal and exceptions. The limits they refer to are not held
        /// in this class.
        /// </summary>
        public static string DragFile_LoadingFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_LoadingFile"); }

        }
        public static string DragFile_Notice_MaxNum
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Notice_MaxNum"); }

        }
        public static string DragFile_Common
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Common"); }

        }
        public static string DragFile_FileSize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_FileSize"); }

        }
        public static string DragFile_FileFormat
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_FileFormat"); }

        }
        public static string DragFile_Tips_FileFormat
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Tips_FileFormat"); }

        }
        public static string DragFile_PartsFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_PartsFile"); }

        }
        public static string DragFile_TipsFileCount
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_TipsFileCount"); }

        }
        public static string DragFile_CantInsert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_CantInsert"); }

        }
        public static string DragFile_ExceptionFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_ExceptionFile"); }

        }
        public static string DragFile_Exception_Notice
        {
            get { return MultiLanguageManager.Instance.GetStringByID("DragFile_Exception_Notice"); }

        }
        /// <summary>
        /// The only VL_ key.
        /// </summary>
        public static string VL_LIFE_NAME
        {
            get { return MultiLanguageManager.Instance.GetStringByID("VL_LIFE_NAME"); }

        }
        /// <summary>
        /// IMAGE_SCENE_ keys for deleting and clearing records and getting a QR code again;
        /// IMAGE_SCENE_REGET_QRCODE_PAUSE_DOWNLOAD is a separate key from
        /// IMAGE_SCENE_REGET_QR_CODE.
        /// </summary>
        public static string IMAGE_SCENE_DELETE_SINGLE_PHOTO
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_DELETE_SINGLE_PHOTO"); }

        }
        public static string IMAGE_SCENE_DELETE_WHOLE_RECORD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_DELETE_WHOLE_RECORD"); }

        }
        public static string IMAGE_SCENE_CLEAR_RECORD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_CLEAR_RECORD"); }

        }
        public static string IMAGE_SCENE_CLEAR_RECORD_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_CLEAR_RECORD_TIP"); }

        }
        public static string IMAGE_SCENE_REGET_QR_CODE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_REGET_QR_CODE"); }

        }
        public static string IMAGE_SCENE_REGET_QRCODE_PAUSE_DOWNLOAD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_REGET_QRCODE_PAUSE_DOWNLOAD"); }

        }
        /// <summary>
        /// Two guide keys each for histogram, line and pie charts, then shared next and end keys.
        /// </summary>
        public static string CHART_HISTOGRAM_GUIDE_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_HISTOGRAM_GUIDE_1"); }

        }
        public static string CHART_HISTOGRAM_GUIDE_2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_HISTOGRAM_GUIDE_2"); }

        }
        public static string CHART_LINE_GUIDE_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_LINE_GUIDE_1"); }

        }
        public static string CHART_LINE_GUIDE_2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_LINE_GUIDE_2"); }

        }
        public static string CHART_PIE_GUIDE_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_PIE_GUIDE_1"); }

        }
        public static string CHART_PIE_GUIDE_2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_PIE_GUIDE_2"); }

        }
        public static string CHART_GUIDE_NEXT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_GUIDE_NEXT"); }

        }
        public static string CHART_GUIDE_END
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_GUIDE_END"); }

        }
        /// <summary>
        /// CHART_2D_3D and its COMPLETE variant.
        /// </summary>
        public static string CHART_2D_3D
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_2D_3D"); }

        }
        public static string CHART_2D_3D_COMPLETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_2D_3D_COMPLETE"); }

        }
        /// <summary>
        /// COMMON_PHOTO_ keys for the lower and upper limit warnings, an error image and deleting a
        /// single image.
        /// </summary>
        public static string COMMON_PHOTO_LOWERLIMITWARING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_LOWERLIMITWARING"); }

        }
        public static string COMMON_PHOTO_UPPERLIMITWARING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_UPPERLIMITWARING"); }

        }
        public static string COMMON_PHOTO_EXISTERRORIMAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_EXISTERRORIMAGE"); }

        }
        public static string COMMON_PHOTO_DELETESINGLEIMAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_DELETESINGLEIMAGE"); }

        }
        /// <summary>
        /// HYPERLINK_ keys, an upper-case prefix with mixed-case suffixes. Hyperlink_HoverTip, in
        /// mixed case, is a separate key.
        /// </summary>
        public static string HYPERLINK_SELECTED_IN_DOCUMENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SELECTED_IN_DOCUMENT"); }

        }
        public static string HYPERLINK_TITLE_INSERT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_TITLE_INSERT"); }

        }
        public static string HYPERLINK_TITLE_EDIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_TITLE_EDIT"); }

        }
        public static string HYPERLINK_FILE_GOTOPARENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_FILE_GOTOPARENT"); }

        }
        public static string HYPERLINK_FILE_BROWSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_FILE_BROWSE"); }

        }
        public static string HYPERLINK_SetUItips_TextTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SetUItips_TextTitle"); }

        }
        public static string HYPERLINK_Text_TextFile
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_TextFile"); }

        }
        public static string HYPERLINK_Text_TextPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_TextPPT"); }

        }
        public static string HYPERLINK_SetUItips_ContentTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SetUItips_ContentTitle"); }

        }
        public static string HYPERLINK_LeftPanelTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_LeftPanelTitle"); }

        }
        public static string HYPERLINK_Text_WantShowText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_WantShowText"); }

        }
        public static string HYPERLINK_Text_ScreenShowText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_ScreenShowText"); }

        }
        public static string HYPERLINK_Text_ParhTitle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_ParhTitle"); }

        }
        public static string HYPERLINK_Text_PPTListText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PPTListText"); }

        }
        public static string HYPERLINK_Text_PPTViewText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PPTViewText"); }

        }
        public static string HYPERLINK_Text_DeleteBtnText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_DeleteBtnText"); }

        }
        /// <summary>
        /// Four page-target keys: first, last, next and previous.
        /// </summary>
        public static string HYPERLINK_Text_FirstPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_FirstPPT"); }

        }
        public static string HYPERLINK_Text_LastPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_LastPPT"); }

        }
        public static string HYPERLINK_Text_NextPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_NextPPT"); }

        }
        public static string HYPERLINK_Text_PrevPPT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PrevPPT"); }

        }
        public static string HYPERLINK_Text_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_Title"); }

        }
        public static string Hyperlink_HoverTip
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Hyperlink_HoverTip"); }

        }
        /// <summary>
        /// Six folder keys, from Desktop to Document.
        /// </summary>
        public static string HYPERLINK_Path_Desktop
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Desktop"); }

        }
        public static string HYPERLINK_Path_Computer
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Computer"); }

        }
        public static string HYPERLINK_Path_Download
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Download"); }

        }
        public static string HYPERLINK_Path_Picture
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Picture"); }

        }
        public static string HYPERLINK_Path_Music
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Music"); }

        }
        public static string HYPERLINK_Path_Document
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Document"); }

        }
        /// <summary>
        /// From here the TEXT_ properties read keys prefixed RM_MENUCONST_ rather than their own
        /// names. The suffix usually matches the property's but not always; TEXT_CONPY, for
        /// example, reads RM_MENUCONST_COPY. Entries must therefore be found by the literal in each
        /// getter.
        /// </summary>
        public static string TEXT_CONPY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPY"); }

        }
        public static string TEXT_CUT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUT"); }

        }
        public static string TEXT_PASTE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PASTE"); }

        }
        public static string TEXT_DELETE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETE"); }

        }
        public static string TEXT_NEWPPTPAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEWPPTPAGE"); }

        }
        public static string TEXT_DELETEPPTPAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETEPPTPAGE"); }

        }
        public static string TEXT_MODIFYPAGETRANS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGETRANS"); }

        }
        public static string TEXT_MODIFYPAGEBACKGROUND
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGEBACKGROUND"); }

        }
        /// <summary>
        /// Reads RM_MENUCONST_ACTIVETEXTEDIT, whose suffix is longer than the property name, while
        /// TEXT_DISABLETEXTEDIT reads a key with a matching suffix.
        /// </summary>
        public static string TEXT_TEXTEDIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_ACTIVETEXTEDIT"); }

        }
        public static string TEXT_DISABLETEXTEDIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DISABLETEXTEDIT"); }

        }
        public static string TEXT_IMAGEBORDER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGEBORDER"); }

        }
        public static string TEXT_IMAGEWALL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGEWALL"); }

        }
        public static string TEXT_SETTINGSHAPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETTINGSHAPE"); }

        }
        public static string TEXT_CUSTOMANIMATION
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUSTOMANIMATION"); }

        }
        public static string TEXT_PREVIOUSPAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PREVIOUSPAGE"); }

        }
        public static string TEXT_NEXTPAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEXTPAGE"); }

        }
        public static string TEXT_PARAGRAPH
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH"); }

        }
        public static string TEXT_PARAGRAPH_SYMBOL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH_SYMBOL"); }

        }
        public static string TEXT_PARAGRAPH_NUMBER
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH_NUMBER"); }

        }
        public static string TEXT_IMAGECUT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGECUT"); }

        }
        public static string TEXT_CHARTEDIT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTEDIT"); }

        }
        /// <summary>
        /// Add and delete keys for histogram, line and pie charts, one key per chart kind and
        /// action.
        /// </summary>
        public static string TEXT_CHARTADDHISTOGRAM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDHISTOGRAM"); }

        }
        public static string TEXT_CHARTDELETEHISTOGRAM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETEHISTOGRAM"); }

        }
        public static string TEXT_CHARTADDLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDLINE"); }

        }
        public static string TEXT_CHARTDELETELINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETELINE"); }

        }
        public static string TEXT_CHARTADDPIE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDPIE"); }

        }
        public static string TEXT_CHARTDELETEPIE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETEPIE"); }

        }
        public static string TEXT_TEXTOUTLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TEXTOUTLINE"); }

        }
        public static string TEXT_DELETERECODEIMAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETERECODEIMAGE"); }

        }
        public static string TEXT_DELETERECODE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETERECODE"); }

        }
        public static string TEXT_CLEARALLRECODE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONSTT_CLEARALLRECODE"); }

        }
        public static string TEXT_EXITPLAY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_EXITPLAY"); }

        }
        /// <summary>
        /// Five hyperlink keys: the menu item, set, open, copy and cancel.
        /// </summary>
        public static string TEXT_HYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_HYPERLINK"); }

        }
        public static string TEXT_SETHYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETHYPERLINK"); }

        }
        public static string TEXT_OPENHYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_OPENHYPERLINK"); }

        }
        public static string TEXT_COPYHYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPYHYPERLINK"); }

        }
        public static string TEXT_CANCELHYPERLINK
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CANCELHYPERLINK"); }

        }
        public static string TEXT_AIAUDIO
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_AIAUDIO"); }

        }
        /// <summary>
        /// Export-all and import card keys.
        /// </summary>
        public static string STR_EXPORTALLCARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_EXPORTALLCARD"); }

        }
        public static string STR_IMPORTCARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_IMPORTCARD"); }

        }
        /// <summary>
        /// STR_ title/content pairs, one pair per action, with each half under its own key.
        /// </summary>
        public static string STR_OPEN_FILE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_OPEN_FILE_TITLE"); }

        }
        public static string STR_OPEN_FILE_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_OPEN_FILE_CONTENT"); }

        }
        public static string STR_NEW_PPT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_NEW_PPT_TITLE"); }

        }
        public static string STR_NEW_PPT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_NEW_PPT_CONTENT"); }

        }
        public static string STR_SAVE_FILE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_SAVE_FILE_TITLE"); }

        }
        public static string STR_SAVE_FILE_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_SAVE_FILE_CONTENT"); }

        }
        public static string STR_SAVEAS_FILE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_SAVEAS_FILE_TITLE"); }

        }
        public static string STR_SAVEAS_FILE_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_SAVEAS_FILE_CONTENT"); }

        }
        public static string STR_UNDO_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_UNDO_TITLE"); }

        }
        public static string STR_UNDO_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_UNDO_CONTENT"); }

        }
        public static string STR_REDO_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_REDO_TITLE"); }

        }
        public static string STR_REDO_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_REDO_CONTENT"); }

        }
        public static string STR_COPY_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_COPY_TITLE"); }

        }
        public static string STR_COPY_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_COPY_CONTENT"); }

        }
        public static string STR_CUT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_CUT_TITLE"); }

        }
        public static string STR_CUT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_CUT_CONTENT"); }

        }
        /// <summary>
        /// The PAST spelling is part of both keys.
        /// </summary>
        public static string STR_PAST_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PAST_TITLE"); }

        }
        public static string STR_PAST_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_PAST_CONTENT"); }

        }
        public static string STR_NEW_PAGE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_NEW_PAGE_TITLE"); }

        }
        public static string STR_NEW_PAGE_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_NEW_PAGE_CONTENT"); }

        }
        public static string STR_INSERT_TEXT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_TEXT_TITLE"); }

        }
        public static string STR_INSERT_TEXT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_TEXT_CONTENT"); }

        }
        public static string STR_INSERT_IMG_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_IMG_TITLE"); }

        }
        public static string STR_INSERT_IMG_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_IMG_CONTENT"); }

        }
        public static string STR_INSERT_VIDEO_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_VIDEO_TITLE"); }

        }
        public static string STR_INSERT_VIDEO_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_VIDEO_CONTENT"); }

        }
        public static string STR_INSERT_AUDIO_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_AUDIO_TITLE"); }

        }
        public static string STR_INSERT_AUDIO_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_AUDIO_CONTENT"); }

        }
        /// <summary>
        /// Has no title/content split, unlike its neighbours.
        /// </summary>
        public static string STR_INSERT_SYMBOL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SYMBOL"); }

        }
        public static string STR_INSERT_CHART_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_CHART_TITLE"); }

        }
        public static string STR_INSERT_CHART_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_CHART_CONTENT"); }

        }
        public static string STR_HYPERLINK_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_HYPERLINK_TITLE"); }

        }
        public static string STR_HYPERLINK_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_HYPERLINK_CONTENT"); }

        }
        public static string STR_INSERT_SHAPE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SHAPE_TITLE"); }

        }
        public static string STR_INSERT_SHAPE_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SHAPE_CONTENT"); }

        }
        /// <summary>
        /// The image cut entry has a TITLE key and two content keys, CONTENT and CONTENT1.
        /// </summary>
        public static string STR_IMAGE_CUT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_IMAGE_CUT_TITLE"); }

        }
        public static string STR_IMAGE_CUT_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_IMAGE_CUT_CONTENT"); }

        }
        public static string STR_IMAGE_CUT_CONTENT1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_IMAGE_CUT_CONTENT1"); }

        }
        /// <summary>
        /// SHAPE_TITLE_ keys for history and preset, then six shape categories.
        /// </summary>
        public static string SHAPE_TITLE_HISTORY
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_HISTORY"); }

        }
        public static string SHAPE_TITLE_PRESET
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_PRESET"); }

        }
        public static string SHAPE_TITLE_LINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_LINE"); }

        }
        public static string SHAPE_TITLE_RECTANGLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_RECTANGLE"); }

        }
        public static string SHAPE_TITLE_BASESHAPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_BASESHAPE"); }

        }
        public static string SHAPE_TITLE_SYMBOL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_SYMBOL"); }

        }
        public static string SHAPE_TITLE_ARROW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_ARROW"); }

        }
        public static string SHAPE_TITLE_FLOWCHART
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_FLOWCHART"); }

        }
        /// <summary>
        /// Keys for a no-colour outline, invalid input and the input range. SHAPE_INPUT_RANGE holds
        /// only text; the range itself is not defined here.
        /// </summary>
        public static string SHAPE_NOCOLOR_OUTLINE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_NOCOLOR_OUTLINE"); }
        }
        public static string SHAPE_INVALID_INPUT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_INVALID_INPUT"); }
        }
        public static string SHAPE_INPUT_RANGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SHAPE_INPUT_RANGE"); }
        }
        public static string Shape_Default_ThemeStyle
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Shape_Default_ThemeStyle"); }
        }
        /// <summary>
        /// Two more chart keys.
        /// </summary>
        public static string CHART_TABLE_HAS_NULL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_TABLE_HAS_NULL"); }

        }
        public static string CHART_SWITCH_TYPE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CHART_SWITCH_TYPE"); }
        }
        /// <summary>
        /// Text outline keys for an illegal-word notice and a width limit; the limit's value is not
        /// part of this class.
        /// </summary>
        public static string Text_Outline_Illegal_Word
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Text_Outline_Illegal_Word"); }
        }
        public static string Text_Outline_Width_Limit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Text_Outline_Width_Limit"); }
        }
        /// <summary>
        /// Word art hover title and content, then a clear-style key.
        /// </summary>
        public static string Word_Art_Hover_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Word_Art_Hover_Title"); }
        }
        public static string Word_Art_Hover_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Word_Art_Hover_Content"); }
        }
        public static string Clear_WordArt_Style
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Clear_WordArt_Style"); }
        }
        public static string Format_Word
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Format_Word"); }
        }
        public static string Format_Hover_Tip
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Format_Hover_Tip"); }
        }
        /// <summary>
        /// Layout keys, separate from MenuBar_Text_Horizontal and MenuBar_Text_Vertical.
        /// </summary>
        public static string HorizontalLayout
        {
            get { return MultiLanguageManager.Instance.GetStringByID("HorizontalLayout"); }
        }
        public static string VerticalLayout
        {
            get { return MultiLanguageManager.Instance.GetStringByID("VerticalLayout"); }
        }
        /// <summary>
        /// Five case options. These getters only return label text, and no case conversion is done
        /// in this class.
        /// </summary>
        public static string UpperFirstLetter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("UpperFirstLetter"); }
        }
        public static string LowerAllLetter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("LowerAllLetter"); }
        }
        public static string UpperAllLetter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("UpperAllLetter"); }
        }
        public static string UpperFirstLetterPerWord
        {
            get { return MultiLanguageManager.Instance.GetStringByID("UpperFirstLetterPerWord"); }
        }
        public static string UpperLowerConvert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("UpperLowerConvert"); }
        }
        /// <summary>
        /// Toast_ keys for network, image, page, install, model loading, resources and network
        /// instability.
        /// </summary>
        public static string Toast_NetErrorTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_NetErrorTips"); }
        }
        public static string Toast_CheckImageValid
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_CheckImageValid"); }
        }
        public static string Toast_ValidPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_ValidPage"); }
        }
        public static string Toast_NotInstallTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_NotInstallTips"); }
        }
        public static string Toast_ModelLoading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_ModelLoading"); }
        }
        public static string Toast_Resources_NoAbstract
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_Resources_NoAbstract"); }
        }
        public static string Toast_NetInstability
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Toast_NetInstability"); }
        }
        /// <summary>
        /// Two Common_ keys placed outside the alphabetical Common_ run above.
        /// </summary>
        public static string Common_InputChartHere
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_InputChartHere"); }
        }
        public static string Common_More_Setting
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_More_Setting"); }
        }
        /// <summary>
        /// A backup error key, then the Paragraph_ keys.
        /// </summary>
        public static string Backup_Space_ErrorNotify
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Backup_Space_ErrorNotify"); }
        }
        /// <summary>
        /// Paragraph_ keys for common, alignment, indentation and spacing labels, then alignment
        /// options and line-spacing options. They are separate from the PARAGRAPH_ title/content
        /// keys above.
        /// </summary>
        public static string Paragraph_Common
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Common"); }
        }
        public static string Paragraph_Alignment
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Alignment"); }
        }
        public static string Paragraph_Indentation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Indentation"); }
        }
        public static string Paragraph_BeforeText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_BeforeText"); }
        }
        public static string Paragraph_SpecailFormat
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_SpecailFormat"); }
        }
        public static string Paragraph_Metric
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Metric"); }
        }
        public static string Paragraph_Spacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Spacing"); }
        }
        public static string Paragraph_Before
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Before"); }
        }
        public static string Paragraph_LineSpacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_LineSpacing"); }
        }
        public static string Paragraph_Setting
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Setting"); }
        }
        public static string Paragraph_After
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_After"); }
        }
        public static string Paragraph_AlignLeft
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignLeft"); }
        }
        public static string Paragraph_AlignRight
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignRight"); }
        }
        public static string Paragraph_AlignBoth
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignBoth"); }
        }
        public static string Paragraph_Center
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Center"); }
        }
        public static string Paragraph_Scattered
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_Scattered"); }
        }
        public static string Paragraph_CM
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_CM"); }
        }
        public static string Paragraph_No
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_No"); }
        }
        public static string Paragraph_IndentationFirstLine
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_IndentationFirstLine"); }
        }
        public static string Paragraph_HangingIndentation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_HangingIndentation"); }
        }
        public static string Paragraph_LB
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_LB"); }
        }
        /// <summary>
        /// Line-spacing options: single, one and a half, double, fixed value and multiple, then a
        /// spacing-options key.
        /// </summary>
        public static string Paragraph_SingleRowSpacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_SingleRowSpacing"); }
        }
        public static string Paragraph_OneHalfLineSpacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_OneHalfLineSpacing"); }
        }
        public static string Paragraph_DoubleLineSpacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_DoubleLineSpacing"); }
        }
        public static string Paragraph_FixedValue
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_FixedValue"); }
        }
        public static string Paragraph_MultiLineSpacing
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_MultiLineSpacing"); }
        }
        public static string Paragraph_SpacingOptions
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Paragraph_SpacingOptions"); }
        }
        /// <summary>
        /// Symbol_ keys: recently used, common, punctuation, number and discipline, then five
        /// subject categories, then insert and clear-record keys.
        /// </summary>
        public static string Symbol_RecentlyUsed
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_RecentlyUsed"); }
        }
        public static string Symbol_Common
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Common"); }
        }
        public static string Symbol_PunctuationMark
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_PunctuationMark"); }
        }
        public static string Symbol_Number
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Number"); }
        }
        public static string Symbol_Discipline
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Discipline"); }
        }
        public static string Symbol_Chinese
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Chinese"); }
        }
        public static string Symbol_Math
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Math"); }
        }
        public static string Symbol_English
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_English"); }
        }
        public static string Symbol_Chemical
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Chemical"); }
        }
        public static string Symbol_Physical
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Physical"); }
        }
        public static string Symbol_Insert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_Insert"); }
        }
        public static string Symbol_ClearRecord
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Symbol_ClearRecord"); }
        }
        /// <summary>
        /// Three more PageEffect_ keys, apart from the PageEffect_ block near the MenuBar_ keys.
        /// </summary>
        public static string PageEffect_Choose
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_Choose"); }
        }
        public static string PageEffect_ApplyAll
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_ApplyAll"); }
        }
        public static string PageEffect_NoEffect
        {
            get { return MultiLanguageManager.Instance.GetStringByID("PageEffect_NoEffect"); }
        }
        /// <summary>
        /// Backup keys: a minute tip, recovery loading, two recovery tips and file recovery.
        /// </summary>
        public static string OptionBar_BackupMinuteTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("OptionBar_BackupMinuteTips"); }
        }
        public static string Backup_Recovery_Loading
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Backup_Recovery_Loading"); }
        }
        public static string Backup_AutoSave_Recovery_Tips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Backup_AutoSave_Recovery_Tips"); }
        }
        public static string Backup_Crash_Recovery_Tips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Backup_Crash_Recovery_Tips"); }
        }
        public static string Backup_File_Recovery
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Backup_File_Recovery"); }
        }
        /// <summary>
        /// Crash keys: restart, how it happened, send the error log, the error log and an apology.
        /// These are separate from the AboutUs_UpLoadLog keys.
        /// </summary>
        public static string Common_Restart_Programe
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Restart_Programe"); }
        }
        public static string Common_How_It_Happened
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_How_It_Happened"); }
        }
        public static string Common_Send_Error_Log
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Send_Error_Log"); }
        }
        public static string Common_Error_Log
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Error_Log"); }
        }
        public static string Common_Crash_Apologize
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Crash_Apologize"); }
        }
        /// <summary>
        /// Colour keys for no fill, theme colours and standard colours.
        /// </summary>
        public static string No_Color_Fill
        {
            get { return MultiLanguageManager.Instance.GetStringByID("No_Color_Fill"); }
        }
        public static string Theme_Color
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Theme_Color"); }
        }
        public static string Standard_Color
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Standard_Color"); }
        }
        /// <summary>
        /// Str_ keys in mixed case, separate from the upper-case STR_ keys.
        /// </summary>
        public static string Str_PlayEnd
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Str_PlayEnd"); }
        }
        public static string Str_InsertFirstPage
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Str_InsertFirstPage"); }
        }
        /// <summary>
        /// ColorPicker_ keys: a mode, the three channels R, G and B, and new and current.
        /// </summary>
        public static string ColorPicker_ModeD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_ModeD"); }
        }
        public static string ColorPicker_RedR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_RedR"); }
        }
        public static string ColorPicker_GreenG
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_GreenG"); }
        }
        public static string ColorPicker_BlueB
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_BlueB"); }
        }
        public static string ColorPicker_New
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_New"); }
        }
        public static string ColorPicker_Current
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ColorPicker_Current"); }
        }
        /// <summary>
        /// CommonColorEdit_ keys. CommonColorEdit_ClearTextOutline and CommonColorEdit_LineWidth
        /// are separate from Text_Outline_Width_Limit and ShapeExpandPart_LineWidth.
        /// </summary>
        public static string CommonColorEdit_ClearTextOutline
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_ClearTextOutline"); }
        }
        public static string CommonColorEdit_HistoryColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_HistoryColor"); }
        }
        public static string CommonColorEdit_OtherColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_OtherColor"); }
        }
        public static string CommonColorEdit_OtherOutLineColor
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_OtherOutLineColor"); }
        }
        public static string CommonColorEdit_LineWidth
        {
            get { return MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_LineWidth"); }
        }
        /// <summary>
        /// SceneTheme_ keys for local and online themes and SceneTheme_TextPlace.
        /// </summary>
        public static string SceneTheme_LocalTheme
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SceneTheme_LocalTheme"); }
        }
        public static string SceneTheme_OnLineTheme
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SceneTheme_OnLineTheme"); }
        }
        public static string SceneTheme_TextPlace
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SceneTheme_TextPlace"); }
        }
        /// <summary>
        /// ChapterInfo_ keys for four levels: Chapter, Section, Part and ChildPart. The CSM_Select
        /// keys for similar levels are separate entries.
        /// </summary>
        public static string ChapterInfo_Chapter
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Chapter"); }
        }
        public static string ChapterInfo_Section
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Section"); }
        }
        public static string ChapterInfo_Part
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Part"); }
        }
        public static string ChapterInfo_ChildPart
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ChapterInfo_ChildPart"); }
        }
        /// <summary>
        /// Save tip keys. AudoSaveTipText_Yu keeps that spelling in its key.
        /// </summary>
        public static string AudoSaveTipText_Yu
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AudoSaveTipText_Yu"); }
        }
        public static string NewestSaveTipText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("NewestSaveTipText"); }
        }
        public static string AutoSaveTipText
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AutoSaveTipText"); }
        }
        /// <summary>
        /// Two recovery titles, one for the document and one for the backup.
        /// </summary>
        public static string AutoBackTitlebar_DocRecovery_Text
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AutoBackTitlebar_DocRecovery_Text"); }
        }
        public static string AutoBackTitlebar_BackRecovery_Text
        {
            get { return MultiLanguageManager.Instance.GetStringByID("AutoBackTitlebar_BackRecovery_Text"); }
        }
        /// <summary>
        /// ParagraphLayout_None, then seven MaskTip_ keys and seven Identifier_ keys, each numbered
        /// 1 to 7. The numbers exist only in the names; nothing here maps an index to a property,
        /// so an eighth needs its own property and key.
        /// </summary>
        public static string ParagraphLayout_None
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_None"); }
        }
        public static string ParagraphLayout_MaskTip_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_1"); }
        }
        public static string ParagraphLayout_MaskTip_2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_2"); }
        }
        public static string ParagraphLayout_MaskTip_3
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_3"); }
        }
        public static string ParagraphLayout_MaskTip_4
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_4"); }
        }
        public static string ParagraphLayout_MaskTip_5
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_5"); }
        }
        public static string ParagraphLayout_MaskTip_6
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_6"); }
        }
        public static string ParagraphLayout_MaskTip_7
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_7"); }
        }
        public static string ParagraphLayout_Identifier_1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_1"); }
        }
        public static string ParagraphLayout_Identifier_2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_2"); }
        }
        public static string ParagraphLayout_Identifier_3
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_3"); }
        }
        public static string ParagraphLayout_Identifier_4
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_4"); }
        }
        public static string ParagraphLayout_Identifier_5
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_5"); }
        }
        public static string ParagraphLayout_Identifier_6
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_6"); }
        }
        public static string ParagraphLayout_Identifier_7
        {
            get { return MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_7"); }
        }
        /// <summary>
        /// SETTING_ keys grouped by page: common, auto-backup, download, language and resource.
        /// Each group opens with a bare key such as SETTING_COMMON, followed by its entries.
        /// </summary>
        public static string SETTING_SETTING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_SETTING"); }
        }
        public static string SETTING_COMMON
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON"); }
        }
        public static string SETTING_COMMON_AUTORUN_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_AUTORUN_TITLE"); }
        }
        public static string SETTING_COMMON_AUTORUN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_AUTORUN"); }
        }
        public static string SETTING_COMMON_TEXT_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_TITLE"); }
        }
        public static string SETTING_COMMON_TEXT_SELECT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_SELECT"); }
        }
        public static string SETTING_COMMON_TEXT_RIGHT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_RIGHT"); }
        }
        /// <summary>
        /// Auto-backup keys. Only labels are held here; the interval and count values are not
        /// stored in this class.
        /// </summary>
        public static string SETTING_AUTOBACKUP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP"); }
        }
        public static string SETTING_AUTOBACKUP_ENABLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_ENABLE"); }
        }
        public static string SETTING_AUTOBACKUP_SAVECOUNT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_SAVECOUNT"); }
        }
        public static string SETTING_AUTOBACKUP_TIME_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_TITLE"); }
        }
        public static string SETTING_AUTOBACKUP_TIME_INTERVAL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_INTERVAL"); }
        }
        public static string SETTING_AUTOBACKUP_TIME_MINUTES
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_MINUTES"); }
        }
        public static string SETTING_AUTOBACKUP_TIME_TIPS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_TIPS"); }
        }
        /// <summary>
        /// Download keys for the directory (title, tip, warning, change, open, choose), then for
        /// the cache (title, success, fail, clear).
        /// </summary>
        public static string SETTING_DOWNLOAD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD"); }
        }
        public static string SETTING_DOWNLOAD_DIR_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_TITLE"); }
        }
        public static string SETTING_DOWNLOAD_DIR_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_TIP"); }
        }
        public static string SETTING_DOWNLOAD_DIR_WARNING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_WARNING"); }
        }
        public static string SETTING_DOWNLOAD_DIR_CHANGEDIR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_CHANGEDIR"); }
        }
        public static string SETTING_DOWNLOAD_DIR_OPENDIR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_OPENDIR"); }
        }
        public static string SETTING_DOWNLOAD_DIR_CHOOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_CHOOSE"); }
        }
        public static string SETTING_DOWNLOAD_CACHE_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_TITLE"); }
        }
        public static string SETTING_DOWNLOAD_CACHE_SUCCESS
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_SUCCESS"); }
        }
        public static string SETTING_DOWNLOAD_CACHE_FAIL
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_FAIL"); }
        }
        public static string SETTING_DOWNLOAD_CACHE_CLEAR
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_CLEAR"); }
        }
        /// <summary>
        /// Language and resource selection keys, two each.
        /// </summary>
        public static string SETTING_LANGUAGE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_LANGUAGE"); }
        }
        public static string SETTING_LANGUAGE_CHOOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_LANGUAGE_CHOOSE"); }
        }
        public static string SETTING_RESOURCE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_RESOURCE"); }
        }
        public static string SETTING_RESOURCE_CHOOSE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("SETTING_RESOURCE_CHOOSE"); }
        }
        /// <summary>
        /// Font list keys for all fonts and recent fonts.
        /// </summary>
        public static string More_Font_AllFonts
        {
            get { return MultiLanguageManager.Instance.GetStringByID("More_Font_AllFonts"); }
        }
        public static string More_Font_RecentlyFont
        {
            get { return MultiLanguageManager.Instance.GetStringByID("More_Font_RecentlyFont"); }
        }
        /// <summary>
        /// Knowledge card keys. RM_KNOWLEDGECARD keeps the RM_ prefix in both property and key,
        /// unlike the TEXT_ properties that only read RM_MENUCONST_ keys.
        /// </summary>
        public static string KnowledgeCard_InsertBlank
        {
            get { return MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InsertBlank"); }
        }
        public static string KnowledgeCard_InsertCopy
        {
            get { return MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InsertCopy"); }
        }
        public static string RM_KNOWLEDGECARD
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_KNOWLEDGECARD"); }
        }
        public static string KnowledgeCard_InPutFilesBlank
        {
            get { return MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InPutFilesBlank"); }
        }
        /// <summary>
        /// File_ keys. File_LoadingFie and File_SaveFie keep that spelling, and File_BtnRetry is
        /// distinct from Common_Retry.
        /// </summary>
        public static string File_LoadingFie
        {
            get { return MultiLanguageManager.Instance.GetStringByID("File_LoadingFie"); }
        }
        public static string File_SaveFie
        {
            get { return MultiLanguageManager.Instance.GetStringByID("File_SaveFie"); }
        }
        public static string File_BtnRetry
        {
            get { return MultiLanguageManager.Instance.GetStringByID("File_BtnRetry"); }
        }
        public static string File_BtnIgnore
        {
            get { return MultiLanguageManager.Instance.GetStringByID("File_BtnIgnore"); }
        }
        /// <summary>
        /// Contact_ keys for service tips, the contact way, WeChat and QQ group texts, a QR code
        /// and a group-join tip.
        /// </summary>
        public static string Contact_ServiceTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_ServiceTips"); }
        }
        public static string Contact_Way
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_Way"); }
        }
        public static string Contact_WeChat
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_WeChat"); }
        }
        public static string Contact_QQGroup
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_QQGroup"); }
        }
        public static string Contact_WeChatTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_WeChatTips"); }
        }
        public static string Contact_TextQQGroup
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_TextQQGroup"); }
        }
        public static string Contact_QQTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_QQTips"); }
        }
        public static string Contact_unopened
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_unopened"); }
        }
        public static string Contact_QRCode
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_QRCode"); }
        }
        public static string Contact_TextQQGroupName
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_TextQQGroupName"); }
        }
        public static string Contact_TextInsertGroupTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Contact_TextInsertGroupTips"); }
        }
        /// <summary>
        /// Guide_ keys grouped by topic: common buttons, 3D rotation, revolution, far and near,
        /// course and resources, theme, switch effect, play and knowledge card. Within a topic, the
        /// Title, Content, Description, Operation and Congratulation keys are separate entries.
        /// </summary>
        public static string Guide_CommonGetit
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_CommonGetit"); }
        }
        public static string Guide_Common_Select
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Common_Select"); }
        }
        public static string Guide_TitleOperation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_TitleOperation"); }
        }
        public static string Guide_3DRotation_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Title"); }
        }
        public static string Guide_3DRotation_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Content"); }
        }
        public static string Guide_Revolution_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Title"); }
        }
        public static string Guide_Revolution_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Content"); }
        }
        public static string Guide_FarAndNear_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Title"); }
        }
        public static string Guide_FarAndNear_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Content"); }
        }
        public static string Guide_Revolution_Description
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Description"); }
        }
        public static string Guide_Revolution_Congratulation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Congratulation"); }
        }
        public static string Guide_3DRotation_Description
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Description"); }
        }
        /// <summary>
        /// Two numbered operation keys for 3D rotation. The knowledge card block has three,
        /// Operation1 to Operation3.
        /// </summary>
        public static string Guide_3DRotation_Operation1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Operation1"); }
        }
        public static string Guide_3DRotation_Operation2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Operation2"); }
        }
        public static string Guide_3DRotation_Congratulation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Congratulation"); }
        }
        public static string Guide_FarAndNear_Description
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Description"); }
        }
        public static string Guide_FarAndNear_Congratulation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Congratulation"); }
        }
        public static string Guide_CourseSelection
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_CourseSelection"); }
        }
        public static string Guide_Course_PrepareTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Course_PrepareTips"); }
        }
        public static string Guide_EduRes_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_EduRes_Title"); }
        }
        public static string Guide_EduRes_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_EduRes_Content"); }
        }
        public static string Guide_ThemeBackground_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_ThemeBackground_Title"); }
        }
        public static string Guide_ThemeBackground_content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_ThemeBackground_content"); }
        }
        public static string Guide_SwitchEffect_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_SwitchEffect_Title"); }
        }
        public static string Guide_SwitchEffect_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_SwitchEffect_Content"); }
        }
        public static string Guide_Play_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_Play_Content"); }
        }
        public static string Guide_KonwledgeCard_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KonwledgeCard_Content"); }
        }
        public static string Guide_KCard_NewPage_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_NewPage_Title"); }
        }
        public static string Guide_KCard_NewPage_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_NewPage_Content"); }
        }
        public static string Guide_KCard_Copy_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Copy_Title"); }
        }
        public static string Guide_KCard_Copy_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Copy_Content"); }
        }
        public static string Guide_KCard_Operation1
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation1"); }
        }
        public static string Guide_KCard_Operation2
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation2"); }
        }
        public static string Guide_KCard_Operation3
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_KCard_Operation3"); }
        }
        public static string Guide_PlayMenu_Operation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_PlayMenu_Operation"); }
        }
        public static string Guide_FinishGuider
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Guide_FinishGuider"); }
        }
        /// <summary>
        /// Reset-rotation keys: a common operation label and a mouse tip.
        /// </summary>
        public static string Common_Operation_ResetRotation
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Common_Operation_ResetRotation"); }
        }
        public static string TEXT_RESTORE_ROTATE_MOUSE_TIP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("TEXT_RESTORE_ROTATE_MOUSE_TIP"); }
        }
        /// <summary>
        /// BasicOperation_ title/content pairs for rotate, scale and move step.
        /// </summary>
        public static string BasicOperation_3DRotate_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DRotate_Title"); }
        }
        public static string BasicOperation_3DRotate_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DRotate_Content"); }
        }
        public static string BasicOperation_3DScale_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DScale_Title"); }
        }
        public static string BasicOperation_3DScale_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DScale_Content"); }
        }
        public static string BasicOperation_3DMoveStep_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DMoveStep_Title"); }
        }
        public static string BasicOperation_3DMoveStep_Content
        {
            get { return MultiLanguageManager.Instance.GetStringByID("BasicOperation_3DMoveStep_Content"); }
        }
        /// <summary>
        /// Panorama keys: a menu item, an insert title and tips, then four toasts for count,
        /// validity, resolution and failure. The limits they refer to are not set in this class.
        /// </summary>
        public static string MenuBar_Image_Panorama
        {
            get { return MultiLanguageManager.Instance.GetStringByID("MenuBar_Image_Panorama"); }
        }
        public static string Panorama_Insert_Title
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Insert_Title"); }
        }
        public static string Panorama_Insert_Tips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Insert_Tips"); }
        }
        public static string Panorama_Toast_CountsTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_CountsTips"); }
        }
        public static string Panorama_Toast_ImageValidTips
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_ImageValidTips"); }
        }
        public static string Panorama_Toast_Resolution
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_Resolution"); }
        }
        public static string Panorama_Toast_Failed
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Panorama_Toast_Failed"); }
        }
        /// <summary>
        /// Table menu keys, again read from RM_MENUCONST_ keys rather than the property names.
        /// </summary>
        public static string TEXT_TABLESETTING
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TABLESETTING"); }
        }
        public static string TEXT_TABLEINSERT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TABLEINSERT"); }
        }
        public static string TEXT_DELETEROW
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETEROW"); }
        }
        public static string TEXT_DELETECOLUMN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONSTT_DELETECOLUMN"); }
        }
        /// <summary>
        /// The FROM in the property name is not in the key; each insert key ends in LEFT, RIGHT, UP
        /// or DOWN alone.
        /// </summary>
        public static string TEXT_INSERTCOLUMNFROMLEFT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTCOLUMNLEFT"); }
        }
        public static string TEXT_INSERTCOLUMNFROMRIGHT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTCOLUMNRIGHT"); }
        }
        public static string TEXT_INSERTROWFROMUP
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTROWUP"); }
        }
        public static string TEXT_INSERTROWFROMDOWN
        {
            get { return MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_INSERTROWDOWN"); }
        }
        /// <summary>
        /// An insert-form title/content pair, then Title_ keys for insert, custom insert, bottom
        /// colour fill, template, row and column.
        /// </summary>
        public static string STR_INSERT_FORM_TITLE
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_FORM_TITLE"); }
        }
        public static string STR_INSERT_FORM_CONTENT
        {
            get { return MultiLanguageManager.Instance.GetStringByID("STR_INSERT_FORM_CONTENT"); }
        }
        public static string Title_Form_Insert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_Form_Insert"); }
        }
        public static string Title_Form_CustomInsert
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_Form_CustomInsert"); }
        }
        public static string Title_BottomColorFill
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_BottomColorFill"); }
        }
        public static string Title_Template
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_Template"); }
        }
        /// <summary>
        /// Title_Row and Title_Column are separate entries from ChartEdit_Row and ChartEdit_Column.
        /// </summary>
        public static string Title_Row
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_Row"); }
        }
        public static string Title_Column
        {
            get { return MultiLanguageManager.Instance.GetStringByID("Title_Column"); }
        }
    }
}
