/*
 * Holds the program's localized interface texts as static read-only properties on a partial class.
 * Each property looks up one text by a fixed string key through the shared MultiLanguageManager
 * instance. No field stores any text here, so each read of a property calls Instance and
 * GetStringByID again and returns whatever the manager gives at that moment. The properties share
 * no state among themselves and can be read in any order. The key passed in each getter is a
 * string literal equal to the property name, so renaming a property leaves its lookup untouched,
 * while editing the literal changes which resource entry is read.
 */
using MultiLanguage;

namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        #region Toast

        /// <summary>
        //网络连接失败，请尝试重新登录。
        /// </summary>
        public static string Toast_NetErrorTips
        {
            // Only a getter is declared, so callers cannot assign a text through this class. A
            // different wording has to come from the resource entry stored under the key.
            get
            {
                // Nothing is cached, so every read goes through Instance and GetStringByID. A
                // caller that shows the same text several times in one view can read it once into
                // a local and reuse it.
                return MultiLanguageManager.Instance.GetStringByID("Toast_NetErrorTips");
            }
        }

        /// <summary>
        //大哥，请检查一下是否是无效的图片文件呀。
        /// </summary>
        public static string Toast_CheckImageValid
        {
            get
            {
                // The key literal is typed by hand and matches the property name character for
                // character. When a getter is copied to add a new text, both the property name and
                // the literal must be changed, or two properties will return the same entry.
                return MultiLanguageManager.Instance.GetStringByID("Toast_CheckImageValid");
            }
        }

        /// <summary>
        //有效页数不足2页，无法轮播播放
        /// </summary>
        public static string Toast_ValidPage
        {
            get
            {
                // The page count in the documented wording is part of the text itself, with no {0}
                // slot. Callers pass no argument, and if the rule it describes changes, only the
                // resource entry needs editing.
                return MultiLanguageManager.Instance.GetStringByID("Toast_ValidPage");
            }
        }

        /// <summary>
        //请先安装【3DPPT云端协作插件】再来使用此功能
        /// </summary>
        public static string Toast_NotInstallTips
        {
            get
            {
                // Like the other toast texts, this returns a finished sentence. It needs no
                // formatting step before it is shown.
                return MultiLanguageManager.Instance.GetStringByID("Toast_NotInstallTips");
            }
        }

        /// <summary>
        //正在加载模型...（时间较长）
        /// </summary>
        public static string Toast_ModelLoading
        {
            get
            {
                // Being static, the property can be read from any code that references the class,
                // without creating an instance. The lookup still depends on
                // MultiLanguageManager.Instance being reachable when it is read.
                return MultiLanguageManager.Instance.GetStringByID("Toast_ModelLoading");
            }
        }

        /// <summary>
        //该资源缺少高级特性缓存标志，无法使用
        /// </summary>
        public static string Toast_Resources_NoAbstract
        {
            get
            {
                // The key has three underscore-separated parts, and the literal has to keep all of
                // them. A lookup under "Toast_Resources" or another shortened form would be a
                // different key.
                return MultiLanguageManager.Instance.GetStringByID("Toast_Resources_NoAbstract");
            }
        }

        /// <summary>
        //当前网络连接不稳定，在线资源更新异常。
        /// </summary>
        public static string Toast_NetInstability
        {
            get
            {
                // The toast texts in this region sit next to each other only for reading
                // convenience. The #region markers have no effect on the compiled class or on
                // lookup.
                return MultiLanguageManager.Instance.GetStringByID("Toast_NetInstability");
            }
        }

        /// <summary>
        //当前页无内容，保存失败
        /// </summary>
        public static string Toast_PageNoContent
        {
            get
            {
                // The text is a complete message and takes no arguments. Callers display it as
                // returned.
                return MultiLanguageManager.Instance.GetStringByID("Toast_PageNoContent");
            }
        }

        #endregion

        #region Image

        /// <summary>
        //图片大小不得超过{0}MB
        /// </summary>
        public static string Image_CommonSizeLimit
        {
            // The documented wording carries a {0} slot, so the result is meant as a format
            // template. For example, string.Format(Image_CommonSizeLimit, 10) puts 10 in front of
            // "MB". Formatting a template that has {0} with no argument makes string.Format throw
            // FormatException.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Image_CommonSizeLimit");
            }
        }

        /// <summary>
        //动图分辨率不得超过{0}P
        /// </summary>
        public static string Image_GifResolutionLimit
        {
            // The resolution value goes into the {0} slot just before the "P" suffix. For example,
            // formatting with 1080 yields a limit of "1080P". The suffix is part of the text, so
            // callers pass only the number.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Image_GifResolutionLimit");
            }
        }

        /// <summary>
        //大哥，您可一次性选择图片不得超过{0}张噢
        /// </summary>
        public static string Image_ListLimit
        {
            get
            {
                // The {0} slot takes the maximum number of images for one selection. Formatting
                // with 9 yields a message about a limit of 9 images. Because the slot is a plain
                // placeholder, an int or a string argument works the same in string.Format.
                return MultiLanguageManager.Instance.GetStringByID("Image_ListLimit");
            }
        }

        /// <summary>
        //提示：下面显示的是导入图片的长度、宽度和像素大小，点击“继续”，即可把图片加载到幻灯片里
        /// </summary>
        public static string Image_InsertContinue
        {
            get
            {
                // The text describes a dialog that lists the image's length, width and pixel size
                // before a "continue" choice. The figures themselves are not part of this string,
                // so they come from separate values shown alongside it.
                return MultiLanguageManager.Instance.GetStringByID("Image_InsertContinue");
            }
        }

        /// <summary>
        //提示：分辨率参考大小按 1/4（宽*高）进行压缩，点击“压缩插入”，即可把压缩后的图片加载到幻灯片里
        /// </summary>
        public static string Image_InsertCompress
        {
            get
            {
                // The quarter ratio is written into the text, not passed in. For example, a
                // 4000×3000 image has 12,000,000 pixels, and a quarter of that is 3,000,000.
                // Because the number is fixed in the wording, changing the ratio applied to images
                // also means editing the resource entry.
                return MultiLanguageManager.Instance.GetStringByID("Image_InsertCompress");
            }
        }

        /// <summary>
        //原图插入
        /// </summary>
        public static string Image_InsertOriginal
        {
            get
            {
                // This is a short button caption that pairs with the compress-and-insert choice
                // described above. Each choice has its own key, so the two captions can be
                // translated independently.
                return MultiLanguageManager.Instance.GetStringByID("Image_InsertOriginal");
            }
        }

        /// <summary>
        //提示：原图插入大图（高分辨率），可能会导致电脑卡顿，不建议使用
        /// </summary>
        public static string Image_CommonSizeLimitOptimize
        {
            get
            {
                // The key name says size limit, but the documented wording is a warning about
                // inserting large originals. The lookup follows the literal, so it returns
                // whatever is stored under this exact key.
                return MultiLanguageManager.Instance.GetStringByID("Image_CommonSizeLimitOptimize");
            }
        }

        #endregion

        #region Common

        /// <summary>
        //请输入
        /// </summary>
        public static string Common_InputChartHere
        {
            get
            {
                // The key contains "InputChartHere" while the documented text is a short input
                // prompt. Callers must use this property name as it stands to get that prompt.
                return MultiLanguageManager.Instance.GetStringByID("Common_InputChartHere");
            }
        }

        /// <summary>
        //更多设置
        /// </summary>
        public static string Common_More_Setting
        {
            get
            {
                // This is a plain caption with no placeholder. It can be bound directly to a
                // button or link label.
                return MultiLanguageManager.Instance.GetStringByID("Common_More_Setting");
            }
        }

        /// <summary>
        //将当前文档备份到您的库中的审核目录时失败，请修改
        /// </summary>
        public static string Backup_Space_ErrorNotify
        {
            get
            {
                // This entry is grouped under Common but its key begins with "Backup". Lookup uses
                // only the literal, so the grouping does not matter to callers.
                return MultiLanguageManager.Instance.GetStringByID("Backup_Space_ErrorNotify");
            }
        }

        #endregion

        #region 段落设置

        /// <summary>
        //常规
        /// </summary>
        public static string Paragraph_Common
        {
            get
            {
                // The paragraph-settings region starts with a tab or section caption. The
                // properties that follow each supply one label of that dialog through a separate
                // key.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Common");
            }
        }

        /// <summary>
        //对齐方式:
        /// </summary>
        public static string Paragraph_Alignment
        {
            get
            {
                // Labels ending in a colon, such as this alignment label, keep the colon inside
                // the resource text. The caller should not append another one.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Alignment");
            }
        }

        /// <summary>
        //缩进:
        /// </summary>
        public static string Paragraph_Indentation
        {
            get
            {
                // This indentation label has its own key, separate from the one read by
                // Paragraph_Spacing. The two are read independently even where their documented
                // wording overlaps.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Indentation");
            }
        }

        /// <summary>
        //文本之前
        /// </summary>
        public static string Paragraph_BeforeText
        {
            get
            {
                // The "before text" indent caption is one of several separate labels for the
                // indentation group. Its numeric value comes from the caller's own controls, not
                // from this text.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_BeforeText");
            }
        }

        /// <summary>
        //特殊格式
        /// </summary>
        public static string Paragraph_SpecailFormat
        {
            get
            {
                // The key keeps the spelling "SpecailFormat" exactly. Any code or resource file
                // that refers to this entry must use the same spelling or the lookup targets a
                // different key.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_SpecailFormat");
            }
        }

        /// <summary>
        //度量值
        /// </summary>
        public static string Paragraph_Metric
        {
            get
            {
                // The metric caption labels the value box that sits next to the special-format
                // choice. The unit text for that box comes from Paragraph_CM or Paragraph_LB, not
                // from this entry.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Metric");
            }
        }

        /// <summary>
        //缩进
        /// </summary>
        public static string Paragraph_Spacing
        {
            get
            {
                // The literal "Paragraph_Spacing" selects this entry whatever its wording. Callers
                // needing the spacing-options label read Paragraph_SpacingOptions, which is a
                // separate key.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Spacing");
            }
        }

        /// <summary>
        //段前:
        /// </summary>
        public static string Paragraph_Before
        {
            get
            {
                // The before-paragraph and after-paragraph labels are separate keys. This lets
                // each be translated with its own word order while keeping the trailing colon in
                // the text.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Before");
            }
        }

        /// <summary>
        //行距:
        /// </summary>
        public static string Paragraph_LineSpacing
        {
            get
            {
                // The line-spacing label heads a choice among the five spacing texts further down:
                // single, one and a half, double, fixed value and multiple. Each of those has its
                // own property.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_LineSpacing");
            }
        }

        /// <summary>
        //完成设置
        /// </summary>
        public static string Paragraph_Setting
        {
            get
            {
                // This is a confirm-button caption for the paragraph dialog. It takes no arguments
                // and is shown as returned.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Setting");
            }
        }

        /// <summary>
        //段后:
        /// </summary>
        public static string Paragraph_After
        {
            get
            {
                // This label pairs with Paragraph_Before. Both go through the same manager call
                // and differ only in the key literal.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_After");
            }
        }

        /// <summary>
        //左对齐
        /// </summary>
        public static string Paragraph_AlignLeft
        {
            get
            {
                // The alignment options are read as separate properties: left, right, both ends,
                // center and scattered. A dropdown built from them gets its order from the caller,
                // not from this class.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignLeft");
            }
        }

        /// <summary>
        //右对齐
        /// </summary>
        public static string Paragraph_AlignRight
        {
            get
            {
                // This returns the right-align caption for the same option set as
                // Paragraph_AlignLeft. It does no work beyond the key lookup.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignRight");
            }
        }

        /// <summary>
        //两端对齐
        /// </summary>
        public static string Paragraph_AlignBoth
        {
            get
            {
                // "Both" here stands for the justify option in the alignment list. The key must be
                // used exactly as written.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_AlignBoth");
            }
        }

        /// <summary>
        //居中
        /// </summary>
        public static string Paragraph_Center
        {
            get
            {
                // The key for the centered option is "Paragraph_Center", without an "Align"
                // prefix. The naming pattern of the neighbouring keys does not hold for this one.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Center");
            }
        }

        /// <summary>
        //分散对齐
        /// </summary>
        public static string Paragraph_Scattered
        {
            get
            {
                // This is the last of the alignment captions. Like the others, it is fetched on
                // every read.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_Scattered");
            }
        }

        /// <summary>
        //厘米
        /// </summary>
        public static string Paragraph_CM
        {
            get
            {
                // This is a unit caption shown after a length value. Callers join it to the number
                // themselves. For example, a value of 0.5 followed by this text reads as half a
                // centimetre in the dialog.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_CM");
            }
        }

        /// <summary>
        //无
        /// </summary>
        public static string Paragraph_No
        {
            get
            {
                // The "none" caption here is a separate entry from ParagraphLayout_None. The two
                // can hold different translations even though both read as "none".
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_No");
            }
        }

        /// <summary>
        //首行缩进
        /// </summary>
        public static string Paragraph_IndentationFirstLine
        {
            get
            {
                // The first-line and hanging indent captions are the choices under the
                // special-format label. The indent amount shown next to them uses the metric value
                // and a unit caption.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_IndentationFirstLine");
            }
        }

        /// <summary>
        //悬挂缩进
        /// </summary>
        public static string Paragraph_HangingIndentation
        {
            get
            {
                // The hanging-indent option text is returned with no argument slot. Any amount is
                // displayed separately from it.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_HangingIndentation");
            }
        }

        /// <summary>
        //磅
        /// </summary>
        public static string Paragraph_LB
        {
            get
            {
                // This is the point-unit caption, used where spacing is given in points rather
                // than centimetres. Callers append it after the number, for example "12" followed
                // by this text.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_LB");
            }
        }

        /// <summary>
        //单倍行距
        /// </summary>
        public static string Paragraph_SingleRowSpacing
        {
            get
            {
                // The single-spacing option text is fetched like the other four line-spacing
                // choices. Each has its own key.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_SingleRowSpacing");
            }
        }

        /// <summary>
        //1.5倍行距
        /// </summary>
        public static string Paragraph_OneHalfLineSpacing
        {
            get
            {
                // The "1.5" in the documented text is part of the wording, not a placeholder.
                // Callers pass no multiplier when showing this option.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_OneHalfLineSpacing");
            }
        }

        /// <summary>
        //2倍行距
        /// </summary>
        public static string Paragraph_DoubleLineSpacing
        {
            get
            {
                // As with the 1.5 option, the factor 2 sits in the text itself. No formatting is
                // needed.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_DoubleLineSpacing");
            }
        }

        /// <summary>
        //固定值
        /// </summary>
        public static string Paragraph_FixedValue
        {
            get
            {
                // The fixed-value option is a bare label. The fixed amount itself would be entered
                // and shown with the point unit caption.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_FixedValue");
            }
        }

        /// <summary>
        //多倍行距
        /// </summary>
        public static string Paragraph_MultiLineSpacing
        {
            get
            {
                // The multiple-spacing option text carries no number. Any custom factor is shown
                // in a separate control.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_MultiLineSpacing");
            }
        }

        /// <summary>
        //段落间距:
        /// </summary>
        public static string Paragraph_SpacingOptions
        {
            get
            {
                // This is the heading label for the spacing group, kept apart from
                // Paragraph_Spacing by its key. Its trailing colon is part of the resource text.
                return MultiLanguageManager.Instance.GetStringByID("Paragraph_SpacingOptions");
            }
        }

        #endregion

        #region 符号

        /// <summary>
        //近期使用的符号:
        /// </summary>
        public static string Symbol_RecentlyUsed
        {
            get
            {
                // The symbol panel captions start here. Recently used and common symbols are two
                // separate headings, each with its own key.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_RecentlyUsed");
            }
        }

        /// <summary>
        //常用符号:
        /// </summary>
        public static string Symbol_Common
        {
            get
            {
                // This heading takes no arguments. It is independent of the recently-used heading,
                // so either can be translated without affecting the other.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Common");
            }
        }

        /// <summary>
        //标点符号
        /// </summary>
        public static string Symbol_PunctuationMark
        {
            get
            {
                // The category captions that follow (punctuation, numbers, subject, language,
                // math, English, chemistry, physics) are read one property at a time. This class
                // keeps no list or order of them.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_PunctuationMark");
            }
        }

        /// <summary>
        //数字
        /// </summary>
        public static string Symbol_Number
        {
            get
            {
                // This returns the caption for the number-symbol category. It does only the key
                // lookup.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Number");
            }
        }

        /// <summary>
        //学科
        /// </summary>
        public static string Symbol_Discipline
        {
            get
            {
                // The subject caption groups the subject-specific categories that follow, such as
                // language, math and the sciences. That grouping exists only in the captions; this
                // class does not link the properties.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Discipline");
            }
        }

        /// <summary>
        //汉语
        /// </summary>
        public static string Symbol_Chinese
        {
            get
            {
                // The key "Symbol_Chinese" selects the language-subject category caption. Callers
                // must use this property name as written.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Chinese");
            }
        }

        /// <summary>
        //数学
        /// </summary>
        public static string Symbol_Math
        {
            get
            {
                // This is the math category caption, fetched fresh on each read like the rest.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Math");
            }
        }

        /// <summary>
        //英语
        /// </summary>
        public static string Symbol_English
        {
            get
            {
                // This is the English category caption, returned with no formatting slot.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_English");
            }
        }

        /// <summary>
        //化学
        /// </summary>
        public static string Symbol_Chemical
        {
            get
            {
                // The key reads "Symbol_Chemical" for the chemistry category. The literal, not the
                // property name, decides the entry that is returned.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Chemical");
            }
        }

        /// <summary>
        //物理
        /// </summary>
        public static string Symbol_Physical
        {
            get
            {
                // The key reads "Symbol_Physical" for the physics category. It is a plain caption.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Physical");
            }
        }

        /// <summary>
        //插入
        /// </summary>
        public static string Symbol_Insert
        {
            get
            {
                // This is an action caption for inserting the chosen symbol. It has no link to any
                // symbol data in this class.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_Insert");
            }
        }

        /// <summary>
        //清除记录
        /// </summary>
        public static string Symbol_ClearRecord
        {
            get
            {
                // The clear-record caption labels the action that empties the recently used list
                // headed by Symbol_RecentlyUsed. Only the text lives here.
                return MultiLanguageManager.Instance.GetStringByID("Symbol_ClearRecord");
            }
        }

        #endregion

        #region 转场效果（平滑效果）

        /// <summary>
        //现置场景未指定任何3D模型，无需编辑
        /// </summary>
        public static string SmoothEffect_OnePage_Tips
        {
            get
            {
                // This tip is shown when a smooth transition has no 3D model to edit. The text is
                // a full sentence and takes no arguments.
                return MultiLanguageManager.Instance.GetStringByID("SmoothEffect_OnePage_Tips");
            }
        }

        #endregion

        #region 转场效果（画面效果）

        /// <summary>
        //请选择一个自定义SHADER效果
        /// </summary>
        public static string PageEffect_Choose
        {
            get
            {
                // The page-effect prompt asks the user to pick a custom shader effect. It is shown
                // as returned.
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_Choose");
            }
        }

        /// <summary>
        //应用到全部
        /// </summary>
        public static string PageEffect_ApplyAll
        {
            get
            {
                // This short caption, "apply to all", has a separate key from
                // PageEffect_ApplyToAll, which holds the longer warning. The two names differ only
                // by "To", so the right one must be chosen with care.
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_ApplyAll");
            }
        }

        /// <summary>
        //无背景特效
        /// </summary>
        public static string PageEffect_NoEffect
        {
            get
            {
                // This is the caption for the "no background effect" choice in the page-effect
                // list.
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_NoEffect");
            }
        }

        /// <summary>
        //当前转场画面特效将会应用到全部页面，原背景特效将会被覆盖
        /// </summary>
        public static string PageEffect_ApplyToAll
        {
            get
            {
                // This warning text states that applying the effect to every page overwrites the
                // existing background effects. It pairs with the apply-to-all caption as the
                // confirmation message.
                return MultiLanguageManager.Instance.GetStringByID("PageEffect_ApplyToAll");
            }
        }

        #endregion

        #region 注意事项

        /// <summary>
        //输入关键词搜索
        /// </summary>
        public static string Transition_EnterSearchKeyword
        {
            get
            {
                // The search placeholder's key begins with "Transition" although its region
                // heading differs. Lookup depends only on the literal.
                return MultiLanguageManager.Instance.GetStringByID("Transition_EnterSearchKeyword");
            }
        }

        #endregion


        #region 自动备份

        /// <summary>
        //每隔{0}分钟自动备份
        /// </summary>
        public static string OptionBar_BackupMinuteTips
        {
            get
            {
                // The {0} slot takes the backup interval in minutes. For example,
                // string.Format(OptionBar_BackupMinuteTips, 5) yields a text saying the backup
                // runs every 5 minutes. The settings tip further down names a range of 1 to 30
                // minutes, but nothing in this getter checks the number.
                return MultiLanguageManager.Instance.GetStringByID("OptionBar_BackupMinuteTips");
            }
        }

        /// <summary>
        //加载数据中
        /// </summary>
        public static string Backup_Recovery_Loading
        {
            get
            {
                // This region name also appears again further down; repeated region names are
                // allowed and change nothing at run time. This entry is a loading caption with no
                // arguments.
                return MultiLanguageManager.Instance.GetStringByID("Backup_Recovery_Loading");
            }
        }

        /// <summary>
        //定时保存时备份文档出错，是否继续?
        /// </summary>
        public static string Backup_AutoSave_Recovery_Tips
        {
            get
            {
                // The text ends in a yes-or-no question about continuing after a failed timed-save
                // backup. The dialog showing it needs both choices.
                return MultiLanguageManager.Instance.GetStringByID("Backup_AutoSave_Recovery_Tips");
            }
        }

        /// <summary>
        //崩溃保存时备份文档出错，是否继续?
        /// </summary>
        public static string Backup_Crash_Recovery_Tips
        {
            get
            {
                // This is the crash-save counterpart of the previous prompt, with its own key. The
                // two situations can therefore be worded differently.
                return MultiLanguageManager.Instance.GetStringByID("Backup_Crash_Recovery_Tips");
            }
        }

        /// <summary>
        //文件恢复
        /// </summary>
        public static string Backup_File_Recovery
        {
            get
            {
                // This is the file-recovery title. It takes no arguments.
                return MultiLanguageManager.Instance.GetStringByID("Backup_File_Recovery");
            }
        }
		
		#endregion


        #region CRASH

        /// <summary>
        //重新启动软件
        /// </summary>
        public static string Common_Restart_Programe
        {
            get
            {
                // The crash region's texts have keys that begin with "Common" although they serve
                // the crash screen. The key spelling "Programe" has to be kept exactly.
                return MultiLanguageManager.Instance.GetStringByID("Common_Restart_Programe");
            }
        }

        /// <summary>
        //错误日志点击数据并检查是否存在
        /// </summary>
        public static string Common_How_It_Happened
        {
            get
            {
                // The key name and the documented wording describe different things. The returned
                // text is whatever is stored under "Common_How_It_Happened".
                return MultiLanguageManager.Instance.GetStringByID("Common_How_It_Happened");
            }
        }

        /// <summary>
        //发送错误日志
        /// </summary>
        public static string Common_Send_Error_Log
        {
            get
            {
                // The send-log button caption is a separate key from the Common_Error_Log heading
                // that follows.
                return MultiLanguageManager.Instance.GetStringByID("Common_Send_Error_Log");
            }
        }

        /// <summary>
        //错误日志
        /// </summary>
        public static string Common_Error_Log
        {
            get
            {
                // This is a heading for the error log area and is shown as returned.
                return MultiLanguageManager.Instance.GetStringByID("Common_Error_Log");
            }
        }

        /// <summary>
        //非常抱歉，程序因某种原因出错了
        /// </summary>
        public static string Common_Crash_Apologize
        {
            get
            {
                // This is the apology sentence at the top of the crash screen. It is fetched like
                // every other text, through the manager instance, so it also depends on that
                // instance being reachable at the time it is read.
                return MultiLanguageManager.Instance.GetStringByID("Common_Crash_Apologize");
            }
        }

        #endregion

        #region 颜色

        /// <summary>
        //无填充色
        /// </summary>
        public static string No_Color_Fill { get => MultiLanguageManager.Instance.GetStringByID("No_Color_Fill"); }

        /// <summary>
        //主题颜色
        /// </summary>
        public static string Theme_Color { get => MultiLanguageManager.Instance.GetStringByID("Theme_Color"); }

        /// <summary>
        //标准颜色
        /// </summary>
        public static string Standard_Color { get => MultiLanguageManager.Instance.GetStringByID("Standard_Color"); }

        #endregion


        #region VideoPlay
        /// <summary>
        //完成播放
        /// </summary>
        public static string Str_PlayEnd { get => MultiLanguageManager.Instance.GetStringByID("Str_PlayEnd"); }
        #endregion

        #region ProjectBrowser
        /// <summary>
        //在最前面需要插入页。
        /// </summary>
        public static string Str_InsertFirstPage { get => MultiLanguageManager.Instance.GetStringByID("Str_InsertFirstPage"); }
        #endregion

        #region 颜色编辑器

        /// <summary>
        //色彩模式
        /// </summary>
        public static string ColorPicker_ModeD
        {
            get
            {
                // The color-picker region switches back to block-bodied getters after several
                // expression-bodied ones. Both forms compile to the same read-only property. This
                // entry labels the color mode choice.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_ModeD");
            }
        }


        /// <summary>
        //红
        /// </summary>
        public static string ColorPicker_RedR
        {
            get
            {
                // The red, green and blue labels are three separate keys. Each channel caption can
                // be translated on its own; no channel value passes through this class.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_RedR");
            }
        }


        /// <summary>
        //绿
        /// </summary>
        public static string ColorPicker_GreenG
        {
            get
            {
                // This is the green channel label, the middle of the three channel captions.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_GreenG");
            }
        }


        /// <summary>
        //蓝
        /// </summary>
        public static string ColorPicker_BlueB
        {
            get
            {
                // This is the blue channel label. It takes no arguments.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_BlueB");
            }
        }

        /// <summary>
        //新样式:
        /// </summary>
        public static string ColorPicker_New
        {
            get
            {
                // The "new" label and the following "current" label head the two swatches a picker
                // compares. Each keeps its trailing colon inside the resource text.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_New");
            }
        }

        /// <summary>
        //当前:
        /// </summary>
        public static string ColorPicker_Current
        {
            get
            {
                // This is the last block-bodied getter. The properties after it use the `get =>`
                // form with the same single lookup call and no difference in behaviour.
                return MultiLanguageManager.Instance.GetStringByID("ColorPicker_Current");
            }
        }

        /// <summary>
        //清除文字轮廓
        /// </summary>
        public static string CommonColorEdit_ClearTextOutline { get => MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_ClearTextOutline"); }


        /// <summary>
        //历史颜色
        /// </summary>
        public static string CommonColorEdit_HistoryColor { get => MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_HistoryColor"); }


        /// <summary>
        //其他颜色
        /// </summary>
        public static string CommonColorEdit_OtherColor { get => MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_OtherColor"); }


        /// <summary>
        //其他轮廓颜色
        /// </summary>
        public static string CommonColorEdit_OtherOutLineColor { get => MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_OtherOutLineColor"); }

        /// <summary>
        //线条宽度
        /// </summary>
        public static string CommonColorEdit_LineWidth { get => MultiLanguageManager.Instance.GetStringByID("CommonColorEdit_LineWidth"); }
        #endregion

        #region 场景的背景主题
        /// <summary>
        //本地主题
        /// </summary>
        public static string SceneTheme_LocalTheme { get => MultiLanguageManager.Instance.GetStringByID("SceneTheme_LocalTheme"); }

        /// <summary>
        //在线主题
        /// </summary>
        public static string SceneTheme_OnLineTheme { get => MultiLanguageManager.Instance.GetStringByID("SceneTheme_OnLineTheme"); }

        /// <summary>
        //输入标题
        /// </summary>
        public static string SceneTheme_TextPlace { get => MultiLanguageManager.Instance.GetStringByID("SceneTheme_TextPlace"); }

        #endregion

        #region 章节信息
        /// <summary>
        //章
        /// </summary>
        public static string ChapterInfo_Chapter { get => MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Chapter"); }

        /// <summary>
        //节
        /// </summary>
        public static string ChapterInfo_Section { get => MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Section"); }

        /// <summary>
        //部分
        /// </summary>
        public static string ChapterInfo_Part { get => MultiLanguageManager.Instance.GetStringByID("ChapterInfo_Part"); }

        /// <summary>
        //子部分
        /// </summary>
        public static string ChapterInfo_ChildPart { get => MultiLanguageManager.Instance.GetStringByID("ChapterInfo_ChildPart"); }

        #endregion

        #region 自动备份

        /// <summary>
        //余
        /// </summary>
        public static string AudoSaveTipText_Yu { get => MultiLanguageManager.Instance.GetStringByID("AudoSaveTipText_Yu"); }

        /// <summary>
        //最新备份时间:
        /// </summary>
        public static string NewestSaveTipText { get => MultiLanguageManager.Instance.GetStringByID("NewestSaveTipText"); }

        /// <summary>
        //正在保存
        /// </summary>
        public static string AutoSaveTipText { get => MultiLanguageManager.Instance.GetStringByID("AutoSaveTipText"); }

        /// <summary>
        //「文档恢复」面板
        /// </summary>
        public static string AutoBackTitlebar_DocRecovery_Text { get => MultiLanguageManager.Instance.GetStringByID("AutoBackTitlebar_DocRecovery_Text"); }

        /// <summary>
        //「备份恢复」面板
        /// </summary>
        public static string AutoBackTitlebar_BackRecovery_Text { get => MultiLanguageManager.Instance.GetStringByID("AutoBackTitlebar_BackRecovery_Text"); }

        #endregion

        #region ParagraphLayout

        /// <summary>
        //无
        /// </summary>
        public static string ParagraphLayout_None { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_None"); }

        /// <summary>
        //粗体
        /// </summary>
        public static string ParagraphLayout_MaskTip_1 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_1"); }

        /// <summary>
        //着重号
        /// </summary>
        public static string ParagraphLayout_MaskTip_2 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_2"); }

        /// <summary>
        //下划线
        /// </summary>
        public static string ParagraphLayout_MaskTip_3 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_3"); }

        /// <summary>
        //斜体
        /// </summary>
        public static string ParagraphLayout_MaskTip_4 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_4"); }

        /// <summary>
        //删除线
        /// </summary>
        public static string ParagraphLayout_MaskTip_5 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_5"); }

        /// <summary>
        //上标
        /// </summary>
        public static string ParagraphLayout_MaskTip_6 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_6"); }

        /// <summary>
        //下标
        /// </summary>
        public static string ParagraphLayout_MaskTip_7 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_MaskTip_7"); }

        /// <summary>
        //标识1
        /// </summary>
        public static string ParagraphLayout_Identifier_1 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_1"); }

        /// <summary>
        //标识2
        /// </summary>
        public static string ParagraphLayout_Identifier_2 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_2"); }

        /// <summary>
        //标识3
        /// </summary>
        public static string ParagraphLayout_Identifier_3 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_3"); }

        /// <summary>
        //标识4
        /// </summary>
        public static string ParagraphLayout_Identifier_4 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_4"); }

        /// <summary>
        //标识5
        /// </summary>
        public static string ParagraphLayout_Identifier_5 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_5"); }

        /// <summary>
        //标识6
        /// </summary>
        public static string ParagraphLayout_Identifier_6 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_6"); }

        /// <summary>
        //标识7
        /// </summary>
        public static string ParagraphLayout_Identifier_7 { get => MultiLanguageManager.Instance.GetStringByID("ParagraphLayout_Identifier_7"); }

        #endregion

        #region 设置界面

        /// <summary>
        //设置
        /// </summary>
        public static string SETTING_SETTING { get => MultiLanguageManager.Instance.GetStringByID("SETTING_SETTING"); }
        /// <summary>
        //通用设置
        /// </summary>
        public static string SETTING_COMMON { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON"); }
        /// <summary>
        //初始化
        /// </summary>
        public static string SETTING_COMMON_AUTORUN_TITLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_AUTORUN_TITLE"); }
        /// <summary>
        //3DPPT随操作系统自动启动
        /// </summary>
        public static string SETTING_COMMON_AUTORUN { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_AUTORUN"); }
        /// <summary>
        //文本
        /// </summary>
        public static string SETTING_COMMON_TEXT_TITLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_TITLE"); }
        /// <summary>
        //选择文本后立即显示小工具栏
        /// </summary>
        public static string SETTING_COMMON_TEXT_SELECT { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_SELECT"); }
        /// <summary>
        //右键单击时显示快捷菜单
        /// </summary>
        public static string SETTING_COMMON_TEXT_RIGHT { get => MultiLanguageManager.Instance.GetStringByID("SETTING_COMMON_TEXT_RIGHT"); }
        /// <summary>
        //自动备份设置
        /// </summary>
        public static string SETTING_AUTOBACKUP { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP"); }
        /// <summary>
        //开启自动备份
        /// </summary>
        public static string SETTING_AUTOBACKUP_ENABLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_ENABLE"); }
        /// <summary>
        //保存时备份上限值:
        /// </summary>
        public static string SETTING_AUTOBACKUP_SAVECOUNT { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_SAVECOUNT"); }
        /// <summary>
        //定时自动备份
        /// </summary>
        public static string SETTING_AUTOBACKUP_TIME_TITLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_TITLE"); }
        /// <summary>
        //备份时间间隔:
        /// </summary>
        public static string SETTING_AUTOBACKUP_TIME_INTERVAL { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_INTERVAL"); }
        /// <summary>
        //分钟
        /// </summary>
        public static string SETTING_AUTOBACKUP_TIME_MINUTES { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_MINUTES"); }
        /// <summary>
        //自动保存时长最低要求为1分钟，最大要要求为30分钟
        /// </summary>
        public static string SETTING_AUTOBACKUP_TIME_TIPS { get => MultiLanguageManager.Instance.GetStringByID("SETTING_AUTOBACKUP_TIME_TIPS"); }
        /// <summary>
        //下载目录
        /// </summary>
        public static string SETTING_DOWNLOAD { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD"); }
        /// <summary>
        //本地下载文件目录
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_TITLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_TITLE"); }
        /// <summary>
        //本地下载文件目录
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_TIP { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_TIP"); }
        /// <summary>
        //修改目录将清空缓存内容
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_WARNING { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_WARNING"); }
        /// <summary>
        //更改目录...
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_CHANGEDIR { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_CHANGEDIR"); }
        /// <summary>
        //打开目录
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_OPENDIR { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_OPENDIR"); }
        /// <summary>
        //请选择文件的存储目录：
        /// </summary>
        public static string SETTING_DOWNLOAD_DIR_CHOOSE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_DIR_CHOOSE"); }
        /// <summary>
        //本地缓存
        /// </summary>
        public static string SETTING_DOWNLOAD_CACHE_TITLE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_TITLE"); }
        /// <summary>
        //缓存文件清除成功
        /// </summary>
        public static string SETTING_DOWNLOAD_CACHE_SUCCESS { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_SUCCESS"); }
        /// <summary>
        //存在正在使用的资源，缓存文件无法清除
        /// </summary>
        public static string SETTING_DOWNLOAD_CACHE_FAIL { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_FAIL"); }
        /// <summary>
        //清除缓存
        /// </summary>
        public static string SETTING_DOWNLOAD_CACHE_CLEAR { get => MultiLanguageManager.Instance.GetStringByID("SETTING_DOWNLOAD_CACHE_CLEAR"); }
        /// <summary>
        //语言
        /// </summary>
        public static string SETTING_LANGUAGE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_LANGUAGE"); }
        /// <summary>
        //插件界面语言选择
        /// </summary>
        public static string SETTING_LANGUAGE_CHOOSE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_LANGUAGE_CHOOSE"); }
        /// <summary>
        //资源下载位置
        /// </summary>
        public static string SETTING_RESOURCE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_RESOURCE"); }
        /// <summary>
        //在线资源下载节点选择
        /// </summary>
        public static string SETTING_RESOURCE_CHOOSE { get => MultiLanguageManager.Instance.GetStringByID("SETTING_RESOURCE_CHOOSE"); }

        #endregion

        #region 更多字体

        /// <summary>
        //所有字体
        /// </summary>
        public static string More_Font_AllFonts { get => MultiLanguageManager.Instance.GetStringByID("More_Font_AllFonts"); }

        /// <summary>
        //最近使用字体
        /// </summary>
        public static string More_Font_RecentlyFont { get => MultiLanguageManager.Instance.GetStringByID("More_Font_RecentlyFont"); }

        #endregion

        #region 知识卡片

        /// <summary>
        //插入空白知识卡片
        /// </summary>
        public static string KnowledgeCard_InsertBlank { get => MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InsertBlank"); }
        /// <summary>
        //知识卡片模板
        /// </summary>
        public static string KnowledgeCard_InsertCopy { get => MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InsertCopy"); }
        /// <summary>
        //只读状态下知识卡不可操作
        /// </summary>
        public static string RM_KNOWLEDGECARD { get => MultiLanguageManager.Instance.GetStringByID("RM_KNOWLEDGECARD"); }
        /// <summary>
        //知识卡片内容的输入
        /// </summary>
        public static string KnowledgeCard_InPutFilesBlank { get => MultiLanguageManager.Instance.GetStringByID("KnowledgeCard_InPutFilesBlank"); }
        #endregion

        #region 资源文件的载入和保存状态
        /// <summary>
        //正在载入文件
        /// </summary>
        public static string File_LoadingFie { get => MultiLanguageManager.Instance.GetStringByID("File_LoadingFie"); }
        /// <summary>
        //正在保存文件
        /// </summary>
        public static string File_SaveFie { get => MultiLanguageManager.Instance.GetStringByID("File_SaveFie"); }
        /// <summary>
        //重试
        /// </summary>
        public static string File_BtnRetry { get => MultiLanguageManager.Instance.GetStringByID("File_BtnRetry"); }
        /// <summary>
        //忽略
        /// </summary>
        public static string File_BtnIgnore { get => MultiLanguageManager.Instance.GetStringByID("File_BtnIgnore"); }
        /// <summary>
        //请稍等
        /// </summary>
        public static string File_Loading_Please_Wait { get => MultiLanguageManager.Instance.GetStringByID("File_Loading_Please_Wait"); }
        #endregion

        #region 联系客服

        /// <summary>
        //若工作日未及时回复，您可添加我们的客服微信号或加入QQ服务群，我们将会在最短的时间为您做出解答。
        /// （服务时间：周一至周五，上午9:00-12:00，下午13:00-18:00）
        /// </summary>
        public static string Contact_ServiceTips { get => MultiLanguageManager.Instance.GetStringByID("Contact_ServiceTips"); }
        /// <summary>
        //联系方式
        /// </summary>
        public static string Contact_Way { get => MultiLanguageManager.Instance.GetStringByID("Contact_Way"); }
        /// <summary>
        //微信
        /// </summary>
        public static string Contact_WeChat { get => MultiLanguageManager.Instance.GetStringByID("Contact_WeChat"); }
        /// <summary>
        //QQ群
        /// </summary>
        public static string Contact_QQGroup { get => MultiLanguageManager.Instance.GetStringByID("Contact_QQGroup"); }
        /// <summary>
        //添加客服微信，可将您遇到的问题直接反馈。
        /// </summary>
        public static string Contact_WeChatTips { get => MultiLanguageManager.Instance.GetStringByID("Contact_WeChatTips"); }
        /// <summary>
        //3DPPT教研服务群
        /// </summary>
        public static string Contact_TextQQGroup { get => MultiLanguageManager.Instance.GetStringByID("Contact_TextQQGroup"); }
        /// <summary>
        //添加3DPPT教研服务群，您可在群内反馈遇到的问题，也可随时了解最新版本的下载和更新动态。
        /// </summary>
        public static string Contact_QQTips { get => MultiLanguageManager.Instance.GetStringByID("Contact_QQTips"); }
        /// <summary>
        //此渠道暂未开通
        /// </summary>
        public static string Contact_unopened { get => MultiLanguageManager.Instance.GetStringByID("Contact_unopened"); }
        /// <summary>
        //点击复制
        /// </summary>
        public static string Contact_QRCode { get => MultiLanguageManager.Instance.GetStringByID("Contact_QRCode"); }
        /// <summary>
        //3DPPT交流服务群
        /// </summary>
        public static string Contact_TextQQGroupName { get => MultiLanguageManager.Instance.GetStringByID("Contact_TextQQGroupName"); }
        /// <summary>
        //尊敬的用户您好，如工作日未能及时回复，您可加入我们的QQ【3DPPT教研服务群】，您可在群里反馈您遇到的问题，也可以随时获取最新版本的下载和更新动态。
        /// </summary>
        public static string Contact_TextInsertGroupTips { get => MultiLanguageManager.Instance.GetStringByID("Contact_TextInsertGroupTips"); }
        #endregion

        #region 互动游戏-动作指引
        /// <summary>
        //我知道了
        /// </summary>
        public static string Guide_CommonGetit { get => MultiLanguageManager.Instance.GetStringByID("Guide_CommonGetit"); }

        /// <summary>
        //选择
        /// </summary>
        public static string Guide_Common_Select { get => MultiLanguageManager.Instance.GetStringByID("Guide_Common_Select"); }

        /// <summary>
        //动作完成!
        /// </summary>
        public static string Guide_TitleOperation { get => MultiLanguageManager.Instance.GetStringByID("Guide_TitleOperation"); }

        /// <summary>
        //3D旋转
        /// </summary>
        public static string Guide_3DRotation_Title { get => MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Title"); }

        /// <summary>
        //鼠标左键按住屏幕移动，可以绕某点3D自由旋转，
        //未找到某点3D自由旋转，则绕幻灯片中心点3D旋转
        /// </summary>
        public static string Guide_3DRotation_Content { get => MultiLanguageManager.Instance.GetStringByID("Guide_3DRotation_Content"); }

        /// <summary>
        //源地点旋转
        /// </summary>
        public static string Guide_Revolution_Title { get => MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Title"); }

        /// <summary>
        //鼠标左键的同时按主键盘Shift键，
        //鼠标前后或左右移动一段距离，
        //使幻灯片绕指引点状体公转
        /// </summary>
        public static string Guide_Revolution_Content { get => MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Content"); }

        /// <summary>
        //查看远近细节
        /// </summary>
        public static string Guide_FarAndNear_Title { get => MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Title"); }

        /// <summary>
        //按滚轮查看远近细节，可确认仰视、俯视
        //推进拉远观察细节等教学要求。
        /// </summary>
        public static string Guide_FarAndNear_Content { get => MultiLanguageManager.Instance.GetStringByID("Guide_FarAndNear_Content"); }

        /// <summary>
        //在源地点旋转:鼠标左键的同时按住【SHIFT】键，实现绕源地点的公转
        /// </summary>
        public static string Guide_Revolution_Description { get => MultiLanguageManager.Instance.GetStringByID("Guide_Revolution_Description"); }

        #endregion
    }
}
