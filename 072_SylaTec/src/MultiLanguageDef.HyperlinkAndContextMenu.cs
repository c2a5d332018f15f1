/*
 * Supplies display text for many UI areas as static read-only string properties on the partial
 * MultiLanguageDef class. Each getter passes one fixed resource key to
 * MultiLanguage.MultiLanguageManager.Instance.GetStringByID and returns what comes back. Nothing
 * is cached, so every read does a fresh lookup through the singleton. Most keys are spelled the
 * same as their property, while the context-menu group maps TEXT_ properties onto RM_MENUCONST_
 * keys. Only STR_IMAGE_CUT_CONTENT changes the fetched text, turning escaped line breaks into real
 * ones. The only call-order need is that the manager instance can be reached whenever a property
 * is read.
 */
namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        /// <summary>
        /// The key passed to GetStringByID is a literal written out to match the property name, not
        /// derived from it, so renaming the property leaves the lookup unchanged and renaming the
        /// resource entry needs an edit to this literal.
        /// </summary>
        public static string IMAGE_SCENE_REGET_QRCODE_PAUSE_DOWNLOAD
        {
            get
            {
                // The manager is fetched through Instance on every read instead of being stored in
                // a field, so this class holds no reference of its own and only needs the
                // singleton to exist when the property is read.
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("IMAGE_SCENE_REGET_QRCODE_PAUSE_DOWNLOAD");
            }
        }

        /// <summary>
        /// The numbered _1 and _2 keys are separate resource entries. Each property returns exactly
        /// one of them and nothing here joins them, so a caller showing both steps reads the two
        /// properties in turn.
        /// </summary>
        public static string CHART_HISTOGRAM_GUIDE_1
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_HISTOGRAM_GUIDE_1");
            }
        }
        /// <summary>
        /// Second step of the histogram pair. It follows the same one-key-per-property rule, so
        /// adding a third step means adding a third property with its own key.
        /// </summary>
        public static string CHART_HISTOGRAM_GUIDE_2
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_HISTOGRAM_GUIDE_2");
            }
        }
        /// <summary>
        /// The line-chart pair mirrors the histogram pair key for key, differing only in the LINE
        /// segment of the key.
        /// </summary>
        public static string CHART_LINE_GUIDE_1
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_LINE_GUIDE_1");
            }
        }
        public static string CHART_LINE_GUIDE_2
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_LINE_GUIDE_2");
            }
        }
        /// <summary>
        /// The pie pair completes the three chart kinds that each have two numbered guide keys.
        /// </summary>
        public static string CHART_PIE_GUIDE_1
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_PIE_GUIDE_1");
            }
        }
        public static string CHART_PIE_GUIDE_2
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_PIE_GUIDE_2");
            }
        }
        /// <summary>
        /// This group has a single NEXT key and a single END key next to the three chart-kind
        /// pairs, so any chart guide that shows these labels reads these same two entries.
        /// </summary>
        public static string CHART_GUIDE_NEXT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_GUIDE_NEXT");
            }
        }
        public static string CHART_GUIDE_END
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_GUIDE_END");
            }
        }
        /// <summary>
        /// A base label and a COMPLETE variant are kept as two independent keys. Nothing here
        /// builds one from the other, so both must exist in the resource data.
        /// </summary>
        public static string CHART_2D_3D
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_2D_3D");
            }
        }
        public static string CHART_2D_3D_COMPLETE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_2D_3D_COMPLETE");
            }
        }

        /// <summary>
        /// The key text is used verbatim, including the spelling of WARING. Any edit has to be
        /// copied character for character into the resource entry, or the lookup will no longer
        /// find it.
        /// </summary>
        public static string COMMON_PHOTO_LOWERLIMITWARING
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_LOWERLIMITWARING");
            }
        }
        /// <summary>
        /// Upper-limit counterpart of the lower-limit warning above. The two differ only in LOWER
        /// versus UPPER inside the key.
        /// </summary>
        public static string COMMON_PHOTO_UPPERLIMITWARING
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_UPPERLIMITWARING");
            }
        }

        /// <summary>
        /// Plain pass-through. The returned text is handed back unchanged, with no formatting or
        /// substitution done here.
        /// </summary>
        public static string COMMON_PHOTO_EXISTERRORIMAGE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_EXISTERRORIMAGE");
            }
        }
        /// <summary>
        /// Single-image delete text. Like its neighbours it is re-read from the manager on each
        /// access instead of being stored.
        /// </summary>
        public static string COMMON_PHOTO_DELETESINGLEIMAGE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTO_DELETESINGLEIMAGE");
            }
        }
        /// <summary>
        /// The key keeps the spelling SIZEMINIZE exactly as written. The lookup matches it
        /// literally.
        /// </summary>
        public static string COMMON_PHOTOCUT_SIZEMINIZESINGLEIMAGE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("COMMON_PHOTOCUT_SIZEMINIZESINGLEIMAGE");
            }
        }

        // 超级链接
        public static string HYPERLINK_SELECTED_IN_DOCUMENT
        {
            // From here the hyperlink group starts. Its keys carry a HYPERLINK_ prefix that is
            // identical to the property names.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SELECTED_IN_DOCUMENT");
            }
        }
        /// <summary>
        /// Insert and edit use separate title keys, so a caller picks the title by reading one
        /// property or the other. Nothing here decides between them.
        /// </summary>
        public static string HYPERLINK_TITLE_INSERT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_TITLE_INSERT");
            }
        }
        public static string HYPERLINK_TITLE_EDIT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_TITLE_EDIT");
            }
        }
        /// <summary>
        /// Folder-navigation label. Like the rest, the key string is a fixed literal, so it cannot
        /// vary with the current folder.
        /// </summary>
        public static string HYPERLINK_FILE_GOTOPARENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_FILE_GOTOPARENT");
            }
        }
        /// <summary>
        /// Browse label. It is fetched on each read, like every other getter in this class.
        /// </summary>
        public static string HYPERLINK_FILE_BROWSE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_FILE_BROWSE");
            }
        }
        /// <summary>
        /// The key mixes upper- and lower-case letters. It is passed exactly as written, so any
        /// edit has to keep the same casing as the resource entry.
        /// </summary>
        public static string HYPERLINK_SetUItips_TextTitle
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SetUItips_TextTitle");
            }
        }
        /// <summary>
        /// File and PPT text variants have separate keys that differ only in their last segment.
        /// </summary>
        public static string HYPERLINK_Text_TextFile
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_TextFile");
            }
        }
        public static string HYPERLINK_Text_TextPPT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_TextPPT");
            }
        }
        /// <summary>
        /// Content-title counterpart of the text-title tip above. Both keys share the
        /// HYPERLINK_SetUItips_ prefix.
        /// </summary>
        public static string HYPERLINK_SetUItips_ContentTitle
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_SetUItips_ContentTitle");
            }
        }
        /// <summary>
        /// Label for the left panel. It is a plain lookup with no fallback text given here.
        /// </summary>
        public static string HYPERLINK_LeftPanelTitle
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_LeftPanelTitle");
            }
        }
        /// <summary>
        /// The two display-text keys, WantShowText and ScreenShowText, are independent entries.
        /// Neither is computed from the other.
        /// </summary>
        public static string HYPERLINK_Text_WantShowText
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_WantShowText");
            }
        }
        public static string HYPERLINK_Text_ScreenShowText
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_ScreenShowText");
            }
        }
        /// <summary>
        /// The key is spelled ParhTitle. The literal is used as is, so a search for a differently
        /// spelled key will not find this entry.
        /// </summary>
        public static string HYPERLINK_Text_ParhTitle
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_ParhTitle");
            }
        }
        /// <summary>
        /// The PPT list and view labels form a pair of keys under the HYPERLINK_Text_ prefix.
        /// </summary>
        public static string HYPERLINK_Text_PPTListText
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PPTListText");
            }
        }
        public static string HYPERLINK_Text_PPTViewText
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PPTViewText");
            }
        }
        /// <summary>
        /// Delete-button label kept inside the hyperlink group. It is separate from the TEXT_DELETE
        /// menu item further down, which uses a different key.
        /// </summary>
        public static string HYPERLINK_Text_DeleteBtnText
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_DeleteBtnText");
            }
        }
        /// <summary>
        /// The four slide-navigation labels (First, Last, Next, Prev) each have their own key, so
        /// each label can be translated on its own.
        /// </summary>
        public static string HYPERLINK_Text_FirstPPT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_FirstPPT");
            }
        }
        public static string HYPERLINK_Text_LastPPT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_LastPPT");
            }
        }
        public static string HYPERLINK_Text_NextPPT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_NextPPT");
            }
        }
        /// <summary>
        /// Prev completes the navigation set. No ordering among the four is encoded in this class.
        /// </summary>
        public static string HYPERLINK_Text_PrevPPT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_PrevPPT");
            }
        }
        /// <summary>
        /// General title text for the hyperlink group. It is distinct from the insert and edit
        /// titles above.
        /// </summary>
        public static string HYPERLINK_Text_Title
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Text_Title");
            }
        }
        /// <summary>
        /// This property and its key use mixed case (Hyperlink_), unlike the uppercase HYPERLINK_
        /// entries around it. The literal is passed as written.
        /// </summary>
        public static string Hyperlink_HoverTip
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Hyperlink_HoverTip");
            }
        }
        /// <summary>
        /// The path labels (Desktop, Computer, Download, Picture, Music, Document) are plain
        /// display strings fetched by key. No file-system location is resolved here.
        /// </summary>
        public static string HYPERLINK_Path_Desktop
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Desktop");
            }
        }
        /// <summary>
        /// Same pattern as the desktop label. Only the final key segment changes.
        /// </summary>
        public static string HYPERLINK_Path_Computer
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Computer");
            }
        }
        public static string HYPERLINK_Path_Download
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Download");
            }
        }
        public static string HYPERLINK_Path_Picture
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Picture");
            }
        }
        public static string HYPERLINK_Path_Music
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Music");
            }
        }
        /// <summary>
        /// Last of the six path labels. Adding another location means adding another property and
        /// resource key.
        /// </summary>
        public static string HYPERLINK_Path_Document
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HYPERLINK_Path_Document");
            }
        }

        // 文本

        // 拷贝
        public static string TEXT_CONPY
        {
            // From here the context-menu properties do not use their own names as keys. Each
            // returns an RM_MENUCONST_ entry instead, so searching resource files for a property
            // name such as TEXT_CONPY finds nothing; search for the key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPY");
            }
        }
        // 剪切
        public static string TEXT_CUT
        {
            // The key is RM_MENUCONST_ followed by CUT, which matches the suffix of the property
            // name.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUT");
            }
        }
        // 粘贴
        public static string TEXT_PASTE
        {
            // The paste item follows the same RM_MENUCONST_ mapping as copy and cut.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PASTE");
            }
        }
        // 删除
        public static string TEXT_DELETE
        {
            // The menu delete item has its own key, separate from the hyperlink delete-button
            // text.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETE");
            }
        }
        // 幻灯片
        // NEW 添加新幻灯片
        public static string TEXT_NEWPPTPAGE
        {
            // Slide-menu entries keep the RM_MENUCONST_ prefix, and the key suffix matches the
            // part of the property name after TEXT_.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEWPPTPAGE");
            }
        }
        // DELETE 删除幻灯片
        public static string TEXT_DELETEPPTPAGE
        {
            // Delete-slide key. It pairs with the new-slide key above but is looked up
            // independently.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETEPPTPAGE");
            }
        }
        // MODIFYPAGETRANS 修改幻灯片切换效果
        public static string TEXT_MODIFYPAGETRANS
        {
            // Transition-change key. The lookup text is the full RM_MENUCONST_MODIFYPAGETRANS
            // literal.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGETRANS");
            }
        }
        // MODIFYPAGEBG 修改幻灯片背景
        public static string TEXT_MODIFYPAGEBACKGROUND
        {
            // The key ends in BACKGROUND, not BG, so the full form is what must exist in the
            // resource data.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_MODIFYPAGEBACKGROUND");
            }
        }
        // 文本

        // TEXTEDIT 编辑文本
        public static string TEXT_TEXTEDIT
        {
            // The key inserts ACTIVE before TEXTEDIT, so the plain rule of prefix plus property
            // suffix does not hold here. Look up RM_MENUCONST_ACTIVETEXTEDIT when changing this
            // text.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_ACTIVETEXTEDIT");
            }
        }
        // DISABLETEXTEDIT 退出编辑模式
        public static string TEXT_DISABLETEXTEDIT
        {
            // The exit counterpart of the edit item. Its key is RM_MENUCONST_DISABLETEXTEDIT, with
            // no ACTIVE segment.
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DISABLETEXTEDIT");
            }
        }
        // IMAGEBORDER 图片边框和阴影
        public static string TEXT_IMAGEBORDER
        {
            // Image border menu text. It is a single key covering the whole label.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGEBORDER");
            }
        }
        // IMAGEWALL 图片外墙
        public static string TEXT_IMAGEWALL
        {
            // Image wall menu text. Like its neighbours, it is fetched fresh on each read.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGEWALL");
            }
        }
        // 设置图形
        // SETTINGSHAPE 设置图形
        public static string TEXT_SETTINGSHAPE
        {
            // Shape-settings menu text. It is separate from the SHAPE_ tab titles further down.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETTINGSHAPE");
            }
        }
        // 自定义动画
        public static string TEXT_CUSTOMANIMATION
        {
            // Custom-animation menu text, mapped to its RM_MENUCONST_ key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CUSTOMANIMATION");
            }
        }
        // 上一页
        public static string TEXT_PREVIOUSPAGE
        {
            // The previous and next page menu keys are distinct from the hyperlink
            // slide-navigation keys above, so changing one set does not change the other.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PREVIOUSPAGE");
            }
        }
        // 下一页
        public static string TEXT_NEXTPAGE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_NEXTPAGE");
            }
        }
        // 段落
        public static string TEXT_PARAGRAPH
        {
            // The paragraph, list-symbol and numbering items share the RM_MENUCONST_PARAGRAPH
            // stem. Each is still a separate entry.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH");
            }
        }
        // 列表符号
        public static string TEXT_PARAGRAPH_SYMBOL
        {
            // The key adds _SYMBOL to the paragraph stem. The lookup does not fall back to the
            // base paragraph entry.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH_SYMBOL");
            }
        }
        // 编号切换
        public static string TEXT_PARAGRAPH_NUMBER
        {
            // The key adds _NUMBER to the paragraph stem, and it is looked up by that exact
            // literal.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_PARAGRAPH_NUMBER");
            }
        }
        // 图片
        // 创意图
        public static string TEXT_IMAGECUT
        {
            get
            {
                // The key suffix IMAGECUT matches the property name. The label shown comes
                // entirely from the resource entry.
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_IMAGECUT");
            }
        }

        // 图表
        public static string TEXT_CHARTEDIT
        {
            // Chart-edit menu text. The chart add and delete items below come in pairs, one pair
            // each for histogram, line and pie.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTEDIT");
            }
        }
        /// <summary>
        /// Add and delete for each chart kind are two independent keys, so a menu that shows both
        /// reads both properties.
        /// </summary>
        public static string TEXT_CHARTADDHISTOGRAM
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDHISTOGRAM");
            }
        }
        public static string TEXT_CHARTDELETEHISTOGRAM
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETEHISTOGRAM");
            }
        }
        /// <summary>
        /// The line-chart add and delete pair follows the histogram pattern exactly, with LINE in
        /// place of HISTOGRAM.
        /// </summary>
        public static string TEXT_CHARTADDLINE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDLINE");
            }
        }
        public static string TEXT_CHARTDELETELINE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETELINE");
            }
        }
        /// <summary>
        /// The pie-chart add and delete pair completes the three chart kinds.
        /// </summary>
        public static string TEXT_CHARTADDPIE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTADDPIE");
            }
        }
        public static string TEXT_CHARTDELETEPIE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CHARTDELETEPIE");
            }
        }

        // 艺术字
        public static string TEXT_TEXTOUTLINE
        {
            get
            {
                // Outline-text menu key. It is separate from the Text_Outline_ warning keys
                // further down.
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_TEXTOUTLINE");
            }
        }

        // 手写板
        public static string TEXT_DELETERECODEIMAGE
        {
            // The handwriting entries delete a recorded image, delete a record, or clear all, and
            // each has its own key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETERECODEIMAGE");
            }
        }
        public static string TEXT_DELETERECODE
        {
            // Single-record delete text. It is distinct from the image variant above, which adds
            // IMAGE to the key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_DELETERECODE");
            }
        }

        public static string TEXT_CLEARALLRECODE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONSTT_CLEARALLRECODE");
            }
        }

        // 播放器
        public static string TEXT_EXITPLAY
        {
            // Menu text for leaving playback, looked up by its RM_MENUCONST_ key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_EXITPLAY");
            }
        }
        // 超级链接
        public static string TEXT_HYPERLINK
        {
            // Base hyperlink menu text. The set, open, copy and cancel items below each add a verb
            // to the key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_HYPERLINK");
            }
        }
        //// 编辑链接
        public static string TEXT_SETHYPERLINK
        {
            // The key adds SET before HYPERLINK, which differs from the HYPERLINK_TITLE_EDIT
            // dialog title above.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_SETHYPERLINK");
            }
        }
        //// 打开链接
        public static string TEXT_OPENHYPERLINK
        {
            // Open-link menu text. Like the others, it is a direct lookup with no change to the
            // result.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_OPENHYPERLINK");
            }
        }
        //// 复制链接
        public static string TEXT_COPYHYPERLINK
        {
            // Copy-link menu text. It is a different key from the general copy item, so the two
            // can be translated differently.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_COPYHYPERLINK");
            }
        }
        //// 取消链接
        public static string TEXT_CANCELHYPERLINK
        {
            // Cancel-link menu text, the last item in the hyperlink menu group.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RM_MENUCONST_CANCELHYPERLINK");
            }
        }

        //ViewNavGizmo
        public static string View
        {
            // The view-navigation group uses bare keys with no prefix, each spelled exactly like
            // its property.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("View");
            }
        }
        public static string ThreeDModelView
        {
            // The key starts with ThreeD, not a digit, and is matched literally.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("ThreeDModelView");
            }
        }
        public static string DefaultView
        {
            // Default-view label. From here each view name has its own key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DefaultView");
            }
        }
        public static string BackView
        {
            // The six single-direction views (Back, Left, Right, Top, Bottom and the default) each
            // map to one key.
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BackView");
            }
        }
        public static string LeftView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("LeftView");
            }
        }
        public static string RightView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("RightView");
            }
        }
        public static string TopView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopView");
            }
        }
        public static string BottomView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BottomView");
            }
        }
        public static string TopForwardView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopForwardView");
            }
        }
        public static string BottomForwarView
        {
            // The key is spelled BottomForwarView, matching the property character for character,
            // so both must change together.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BottomForwarView");
            }
        }
        /// <summary>
        /// The two-direction names combine a Top or Bottom part with Forward, Back, Left or Right.
        /// Each combination is its own literal key, not built at run time.
        /// </summary>
        public static string TopBackView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopBackView");
            }
        }
        public static string BottomBackView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BottomBackView");
            }
        }
        public static string TopLeftView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopLeftView");
            }
        }
        public static string TopRightView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopRightView");
            }
        }
        public static string BottomLeftView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BottomLeftView");
            }
        }
        /// <summary>
        /// BottomRightView completes the four Top or Bottom with Left or Right pairs.
        /// </summary>
        public static string BottomRightView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("BottomRightView");
            }
        }
        /// <summary>
        /// The three-direction names add Left or Right to the Top-Forward and Top-Back forms. Only
        /// Top variants of these exist in this group.
        /// </summary>
        public static string TopForwardLeftView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopForwardLeftView");
            }
        }
        public static string TopForwardRightView
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopForwardRightView");
            }
        }
        public static string TopBackLeftView
        {
            get 
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopBackLeftView");
            }
        }
        public static string TopBackRightView
        {
            get
            {
                // TopBackRightView is the last view-navigation key.
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TopBackRightView");
            }
        }


        // 菜单相关
        // 打包
        public static string STR_EXPORTALLCARD
        {
            // The export and import entries are separate keys. Each returns only its own label.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_EXPORTALLCARD");
            }
        }
        // 解包
        public static string STR_IMPORTCARD
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_IMPORTCARD");
            }
        }

        // 打开PPT标题
        public static string STR_OPEN_FILE_TITLE
        {
            // The menu tooltips come as TITLE and CONTENT pairs. A caller showing both a heading
            // and a body reads the two properties separately.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_OPEN_FILE_TITLE");
            }
        }
        // 打开PPT弹出框
        public static string STR_OPEN_FILE_CONTENT
        {
            // The content half of the open-file pair. Unlike STR_IMAGE_CUT_CONTENT, this text is
            // returned without any newline conversion.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_OPEN_FILE_CONTENT");
            }
        }
        // 新建PPT标题
        public static string STR_NEW_PPT_TITLE
        {
            // The new-PPT pair follows the same TITLE and CONTENT layout.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_NEW_PPT_TITLE");
            }
        }
        // 新建PPT弹出框
        public static string STR_NEW_PPT_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_NEW_PPT_CONTENT");
            }
        }
        /// <summary>
        /// The save and save-as pairs are independent, so each can have its own wording.
        /// </summary>
        public static string STR_SAVE_FILE_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_SAVE_FILE_TITLE");
            }
        }
        public static string STR_SAVE_FILE_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_SAVE_FILE_CONTENT");
            }
        }
        public static string STR_SAVEAS_FILE_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_SAVEAS_FILE_TITLE");
            }
        }
        public static string STR_SAVEAS_FILE_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_SAVEAS_FILE_CONTENT");
            }
        }
        /// <summary>
        /// The undo and redo pairs continue the TITLE and CONTENT pattern.
        /// </summary>
        public static string STR_UNDO_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_UNDO_TITLE");
            }
        }
        public static string STR_UNDO_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_UNDO_CONTENT");
            }
        }
        public static string STR_REDO_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_REDO_TITLE");
            }
        }
        public static string STR_REDO_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_REDO_CONTENT");
            }
        }
        /// <summary>
        /// The copy, cut and paste tooltip pairs use STR_ keys, separate from the RM_MENUCONST_
        /// context-menu labels for the same actions.
        /// </summary>
        public static string STR_COPY_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_COPY_TITLE");
            }
        }
        public static string STR_COPY_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_COPY_CONTENT");
            }
        }
        public static string STR_CUT_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_CUT_TITLE");
            }
        }
        public static string STR_CUT_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_CUT_CONTENT");
            }
        }
        /// <summary>
        /// The key is spelled STR_PAST_TITLE, and the literal is matched exactly.
        /// </summary>
        public static string STR_PAST_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_PAST_TITLE");
            }
        }
        public static string STR_PAST_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_PAST_CONTENT");
            }
        }
        /// <summary>
        /// New-page tooltip pair.
        /// </summary>
        public static string STR_NEW_PAGE_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_NEW_PAGE_TITLE");
            }
        }
        public static string STR_NEW_PAGE_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_NEW_PAGE_CONTENT");
            }
        }
        /// <summary>
        /// The insert tooltips for text, image, video and audio each have a TITLE and CONTENT key.
        /// </summary>
        public static string STR_INSERT_TEXT_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_TEXT_TITLE");
            }
        }
        public static string STR_INSERT_TEXT_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_TEXT_CONTENT");
            }
        }
        public static string STR_INSERT_IMG_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_IMG_TITLE");
            }
        }
        public static string STR_INSERT_IMG_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_IMG_CONTENT");
            }
        }
        public static string STR_INSERT_VIDEO_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_VIDEO_TITLE");
            }
        }
        public static string STR_INSERT_VIDEO_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_VIDEO_CONTENT");
            }
        }
        public static string STR_INSERT_AUDIO_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_AUDIO_TITLE");
            }
        }
        public static string STR_INSERT_AUDIO_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_AUDIO_CONTENT");
            }
        }
        /// <summary>
        /// Unlike its neighbours, the symbol entry has a single key with no TITLE or CONTENT split.
        /// </summary>
        public static string STR_INSERT_SYMBOL
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SYMBOL");
            }
        }

        /// <summary>
        /// Chart-insert tooltip pair.
        /// </summary>
        public static string STR_INSERT_CHART_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_CHART_TITLE");
            }
        }
        public static string STR_INSERT_CHART_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_CHART_CONTENT");
            }
        }
        // 超级链接
        public static string STR_HYPERLINK_TITLE
        {
            // The hyperlink tooltip pair uses STR_HYPERLINK_ keys, apart from both the HYPERLINK_
            // dialog keys and the RM_MENUCONST_ menu keys.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_HYPERLINK_TITLE");
            }
        }
        public static string STR_HYPERLINK_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_HYPERLINK_CONTENT");
            }
        }

        /// <summary>
        /// Shape-insert tooltip title.
        /// </summary>
        public static string STR_INSERT_SHAPE_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SHAPE_TITLE");
            }
        }

        /// <summary>
        /// Shape-insert tooltip content. It is returned as stored, with no newline conversion.
        /// </summary>
        public static string STR_INSERT_SHAPE_CONTENT
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_INSERT_SHAPE_CONTENT");
            }
        }

        /// <summary>
        /// Image-cut tooltip title. Its content counterpart below is the one entry in this class
        /// that changes the fetched text.
        /// </summary>
        public static string STR_IMAGE_CUT_TITLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_IMAGE_CUT_TITLE");
            }
        }

        /// <summary>
        /// Same lookup as the other getters, followed by one text rewrite before the value is
        /// returned.
        /// </summary>
        public static string STR_IMAGE_CUT_CONTENT
        {
            get
            {
                // The lookup result is stored in a local so it can be changed before it is
                // returned.
                string strImageCut = MultiLanguage.MultiLanguageManager.Instance.GetStringByID("STR_IMAGE_CUT_CONTENT");
                // Each two-character sequence of a backslash followed by n becomes a real line
                // feed. For example, stored text First\nSecond comes back as two lines. The call
                // uses the result directly, so it depends on the lookup returning a string.
                return strImageCut.Replace("\\n", "\n");
            }
        }

        // 形状标签
        public static string SHAPE_TITLE_HISTORY
        {
            // The shape tab titles start here with history and preset. Each tab name has its own
            // SHAPE_TITLE_ key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_HISTORY");
            }
        }

        public static string SHAPE_TITLE_PRESET
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_PRESET");
            }
        }

        /// <summary>
        /// The line, rectangle, base-shape, symbol, arrow and flowchart tab titles follow, one key
        /// each.
        /// </summary>
        public static string SHAPE_TITLE_LINE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_LINE");
            }
        }
        public static string SHAPE_TITLE_RECTANGLE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_RECTANGLE");
            }
        }
        public static string SHAPE_TITLE_BASESHAPE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_BASESHAPE");
            }
        }
        public static string SHAPE_TITLE_SYMBOL
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_SYMBOL");
            }
        }
        public static string SHAPE_TITLE_ARROW
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_ARROW");
            }
        }
        /// <summary>
        /// FLOWCHART is the last of the eight SHAPE_TITLE_ keys.
        /// </summary>
        public static string SHAPE_TITLE_FLOWCHART
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_TITLE_FLOWCHART");
            }
        }

        // 无线条颜色
        public static string SHAPE_NOCOLOR_OUTLINE
        {
            // Text for the no-outline-colour choice, looked up like the tab titles.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_NOCOLOR_OUTLINE");
            }
        }

        // 形状设置的输入框
        public static string SHAPE_INVALID_INPUT
        {
            // Invalid-input message for the shape settings field. Any range or number check is
            // done by the caller, not here.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_INVALID_INPUT");
            }
        }

        /// <summary>
        /// Range message. The text itself comes only from the resource entry, and no bounds are put
        /// into it by this getter.
        /// </summary>
        public static string SHAPE_INPUT_RANGE
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SHAPE_INPUT_RANGE");
            }
        }

        /// <summary>
        /// The key uses mixed case (Shape_Default_ThemeStyle) and is passed as written.
        /// </summary>
        public static string Shape_Default_ThemeStyle
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Shape_Default_ThemeStyle");
            }
        }

        // 图表
        public static string CHART_TABLE_HAS_NULL
        {
            // Chart message shown when table data has empty cells. This getter only supplies the
            // text.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_TABLE_HAS_NULL");
            }
        }

        public static string CHART_SWITCH_TYPE
        {
            // Chart type-switch label.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("CHART_SWITCH_TYPE");
            }
        }

        // 艺术字形状提示
        public static string Text_Outline_Illegal_Word
        {
            // The Text_Outline_ keys hold outline-text messages. The validation that decides when
            // to show them is done by the caller.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Text_Outline_Illegal_Word");
            }
        }
        public static string Text_Outline_Width_Limit
        {
            // Width-limit message. No limit value is put into the text by this getter.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Text_Outline_Width_Limit");
            }
        }

        // 艺术字
        public static string Word_Art_Hover_Title
        {
            // The word-art hover pair splits into a Title and a Content key.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Word_Art_Hover_Title");
            }
        }
        public static string Word_Art_Hover_Content
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Word_Art_Hover_Content");
            }
        }
        /// <summary>
        /// Clear-style label for word art. It is a separate key from the Format_ entries below.
        /// </summary>
        public static string Clear_WordArt_Style
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Clear_WordArt_Style");
            }
        }

        // 清除格式
        public static string Format_Word
        {
            // The format-clearing label and its hover tip are two keys that are looked up
            // independently.
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Format_Word");
            }
        }
        public static string Format_Hover_Tip
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Format_Hover_Tip");
            }
        }

        /// <summary>
        /// Horizontal and vertical layout labels are two plain keys with no prefix.
        /// </summary>
        public static string HorizontalLayout
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("HorizontalLayout");
            }
        }
        public static string VerticalLayout
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("VerticalLayout");
            }
        }

        /// <summary>
        /// The five case-conversion labels (upper first letter, all lower, all upper, upper first
        /// letter per word, and toggle) each map to a same-named key.
        /// </summary>
        public static string UpperFirstLetter
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("UpperFirstLetter");
            }
        }
        public static string LowerAllLetter
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("LowerAllLetter");
            }
        }
        public static string UpperAllLetter
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("UpperAllLetter");
            }
        }
        public static string UpperFirstLetterPerWord
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("UpperFirstLetterPerWord");
            }
        }
        /// <summary>
        /// UpperLowerConvert is the last case-conversion label.
        /// </summary>
        public static string UpperLowerConvert
        {
            get
            {
                return MultiLanguage.MultiLanguageManager.Instance.GetStringByID("UpperLowerConvert");
            }
        }
    }
}
