/*
 * Exposes each user-facing text of the application as a read-only static string property, so
 * calling code reads, for example, MultiLanguageDef.COMMON_LOADING instead of handling lookup keys
 * itself. Every getter does the same thing: it passes one literal key to
 * MultiLanguageManager.Instance.GetStringByID and returns the result, with no caching, formatting
 * or fallback of its own. Because nothing is stored here, two reads can return different text if
 * the manager's answer changes between them, and the manager singleton has to be reachable before
 * the first read. Most properties use their own name as the key, but a few do not.
 */
using MultiLanguage;

namespace SylaTec
{
    /// <summary>
    /// 中英文资源枚举
    /// </summary>
    public partial class MultiLanguageDef
    {
		#region 【基础资源部分】

		#region 【标题栏】
		/// <summary>
		/// 更新日志
		/// </summary>
		public static string TitleBar_UpdateLog
		{
			// Like every getter in this class, this one calls the lookup on each read and keeps
			// nothing. Code that stores the returned string keeps the text as it was at that read.
			// Reading the property again is the way to get whatever the manager returns now.
			get
			{
				// The key is handed over as literal text, so it has to match the resource entry
				// character for character. Renaming the property leaves the lookup unchanged.
				// Editing this literal needs the same edit in the resource data, or the getter
				// points at a different entry.
				return MultiLanguageManager.Instance.GetStringByID("TitleBar_UpdateLog");
			}
		}

		public static string TitleBar_ContractUs
		{
			get
			{
				// Instance is dereferenced with no null guard. If it yields null, reading this or
				// any other property here throws NullReferenceException instead of returning empty
				// text.
				return MultiLanguageManager.Instance.GetStringByID("TitleBar_ContractUs");
			}
		}

		/// <summary>
		/// Help_Title sits in the title-bar region but its key has no TitleBar_ prefix. Only the
		/// key decides which entry is read, not the region or the prefix.
		/// </summary>
		public static string Help_Title
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("Help_Title");
			}
		}

		/// <summary>
		/// 保存文件
		/// </summary>
		public static string TitleBar_Save
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("TitleBar_Save");
			}
		}

		/// <summary>
		/// Save and save-as each have a title-bar key here and a separate menu key under
		/// BUTTON_SAVE and BUTTON_SAVE_AS. That makes four entries, each translated on its own, so
		/// changing one label leaves the other three as they were.
		/// </summary>
		public static string TitleBar_SaveOther
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("TitleBar_SaveOther");
			}
		}

		#endregion

		#region 【公共引用】

		/// <summary>
		/// 3D
		/// </summary>
		public static string Common_ThreeDTitle
		{
			// These are properties rather than const fields, so their values exist only at run
			// time. C# therefore rejects them in attribute arguments, switch case labels and
			// default parameter values, which all need compile-time constants.
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("Common_ThreeDTitle");
			}
		}

		public static string Common_NoThreeDRes
		{
			get
			{
				// The text is returned as-is, with no prefix, punctuation or trimming added, so
				// any decoration around the message is up to the caller.
				return MultiLanguageManager.Instance.GetStringByID("Common_NoThreeDRes");
			}
		}



		#endregion

		#region 【图形TAB界面】

		/// <summary>
		/// 添加图形-箭头（其他）
		/// </summary>
		public static string Shape_OtherArrow
		{
			get
			{
				// Keys here follow no single casing scheme (Shape_OtherArrow here,
				// FILLING_GRADIENT below). A new entry must copy the exact form used in the
				// resource data rather than a pattern guessed from its neighbours.
				return MultiLanguageManager.Instance.GetStringByID("Shape_OtherArrow");
			}
		}

		#region 【填充】渐变图片界面
		public static string FILLING_GRADIENT
		{
			// The fill-panel keys from here to PREFAB_GRADIENT share no common prefix (TEXTURE,
			// NULL_GRADIENT, OTHER_TEXTURE). The lookup tells entries apart only by this key text,
			// so the region they sit in gives them no separation from keys elsewhere.
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("FILLING_GRADIENT");
			}
		}
		public static string FILLING_TEXTURE
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("FILLING_TEXTURE");
			}
		}
		public static string FILLING_COLOR
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("FILLING_COLOR");
			}
		}
		public static string TEXTURE
		{
			// TEXTURE and FILLING_TEXTURE are distinct keys. One cannot stand in for the other,
			// even if their stored texts happen to match.
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("TEXTURE");
			}
		}
		public static string NULL_GRADIENT
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("NULL_GRADIENT");
			}
		}
		public static string GRADIENT_EFFECT
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("GRADIENT_EFFECT");
			}
		}
		public static string OTHER_TEXTURE
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("OTHER_TEXTURE");
			}
		}
		public static string PREFAB_GRADIENT
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("PREFAB_GRADIENT");
			}
		}
		#endregion

		/// <summary>
		/// INSERT_IMG sits outside the fill sub-region but reads from the same table. The #region
		/// blocks only group the source and have no effect on the lookup.
		/// </summary>
		public static string INSERT_IMG
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("INSERT_IMG");
			}
		}

		#endregion

		#region 【菜单】
		public static string Menu_MAINDISPLAY
		{
			// Menu_MAINDISPLAY and Menu_DISPLAY differ only by MAIN. If an edit to this literal
			// drops those four letters, the getter reads the other entry, and the compiler cannot
			// catch it.
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("Menu_MAINDISPLAY");
			}
		}

		public static string Menu_DISPLAY
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("Menu_DISPLAY");
			}
		}
		#endregion

		#region 【气泡提示】

		/// <summary>
		/// 提示：启动PPT导出程序失败！
		/// </summary>
		public static string COMMON_START_PPTEXPORTOR_FAIL
        {
            // The bubble-tip messages are plain strings. Showing them, and for how long, is left
            // to whoever reads the property.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_START_PPTEXPORTOR_FAIL");
            }
        }

        /// <summary>
        /// 提示：打开文件失败！
        /// </summary>
        public static string COMMON_OPEN_FILE_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_OPEN_FILE_FAIL");
            }
        }

        /// <summary>
        /// 提示：解析文件失败！
        /// </summary>
        public static string COMMON_PARSE_FILE_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_PARSE_FILE_FAIL");
            }
        }

        /// <summary>
        /// 提示：该 3DPPT 文件解析失败！
        /// </summary>
        public static string COMMON_3DPPT_PARSE_FAIL
        {
            // COMMON_PARSE_FILE_FAIL and COMMON_3DPPT_PARSE_FAIL are separate entries. The caller
            // chooses between the general message and the 3DPPT-specific one; nothing here makes
            // that choice.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_3DPPT_PARSE_FAIL");
            }
        }

        /// <summary>
        /// 提示：该 3DPPT 文件无法打开！
        /// </summary>
        public static string COMMON_3DPPT_OPEN_FILE_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_3DPPT_OPEN_FILE_FAIL");
            }
        }

        /// <summary>
        /// 提示：背景音乐无法播放！
        /// </summary>
        public static string COMMON_PLAY_MP3_FAIL
        {
            // The MP3 and WAV failures have their own keys. Which one is shown depends entirely on
            // the calling code's own check of the audio type.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_MP3_FAIL");
            }
        }

        /// <summary>
        /// 提示：音频无法播放！
        /// </summary>
        public static string COMMON_PLAY_WAV_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_WAV_FAIL");
            }
        }

        /// <summary>
        /// 当前页
        /// </summary>
        public static string COMMON_CURRENT_PAGE
        {
            get
            {
                // Only the label is returned. Any page number shown next to it has to be appended
                // by the caller.
                return MultiLanguageManager.Instance.GetStringByID("COMMON_CURRENT_PAGE");
            }
        }

        /// <summary>
        /// 资源下载完成！
        /// </summary>
        public static string COMMON_RESOUCE_DOWNLOADED
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_RESOUCE_DOWNLOADED");
            }
        }

        /// <summary>
        /// 提示：这是一个样例文件，无法编辑！
        /// </summary>
        public static string COMMON_DEMO_FILE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_DEMO_FILE");
            }
        }

        /// <summary>
        /// 提示：这是一张样例卡片，无法编辑！
        /// </summary>
        public static string COMMON_DEMO_CARD
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_DEMO_CARD");
            }
        }

        /// <summary>
        /// 提示：资源的 URL 地址为空！
        /// </summary>
        public static string COMMON_URL_NULL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_URL_NULL");
            }
        }

        /// <summary>
        /// 提示：取消下载！
        /// </summary>
        public static string COMMON_CANCEL_DOWNLOAD
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_CANCEL_DOWNLOAD");
            }
        }

		/// <summary>
        /// 提示：正在努力获取中...
        /// </summary>
        public static string COMMON_LOADING
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_LOADING");
            }
        }

        /// <summary>
        /// There is no setter, so the text cannot be assigned from code. It changes only through
        /// what the manager returns for this key.
        /// </summary>
        public static string Common_Natural
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Natural");
            }
        }

        public static string Common_Archaic_Style
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Archaic_Style");
            }
        }

        #endregion

        #region 【通知部分】

        /// <summary>
        /// 通知
        /// </summary>
        public static string COMMON_NOTIFY
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_NOTIFY");
            }
        }

        /// <summary>
        /// 超链接名称已存在，请重新输入超链接名称！
        /// </summary>
        public static string COMMON_LINK_CLASH_NOTIFY
        {
            // This supplies the wording only. Detecting a duplicate hyperlink name happens
            // elsewhere, and the getter returns the same text whether or not a clash exists.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_LINK_CLASH_NOTIFY");
            }
        }

        /// <summary>
        /// 下载失败！
        /// </summary>
        public static string COMMON_DOWNLOAD_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_DOWNLOAD_FAIL");
            }
        }

        /// <summary>
        /// 文件操作失败！
        /// </summary>
        public static string COMMON_FILE_OPERATE_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_FILE_OPERATE_FAIL");
            }
        }

        /// <summary>
        /// 已经是最后一页！
        /// </summary>
        public static string COMMON_ALREAD_LAST_PAGE
        {
            // The last-page and first-page notices are separate keys, so a pager shows one or the
            // other depending on which end it reached. The getter itself does no page check.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_ALREAD_LAST_PAGE");
            }
        }

        /// <summary>
        /// 已经是第一页！
        /// </summary>
        public static string COMMON_ALREAD_FIRST_PAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_ALREAD_FIRST_PAGE");
            }
        }

        /// <summary>
        /// 预览文件将会加载第一个场景，如果第一个场景未指定预览，将会加载计算出来的第一个场景，是否继续？
        /// </summary>
        public static string COMMON_PLAY_COMFIRM_WITHOUT_SCENE
        {
            // The text is a yes/no question, but the getter returns only its wording. The dialog,
            // and what happens on each answer, live in the calling code.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_PLAY_COMFIRM_WITHOUT_SCENE");
            }
        }

        /// <summary>
        /// 提示:没有当前可编辑的页
        /// </summary>
        public static string COMMON_NOTIFY_WITHOUT_PPTPAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_NOTIFY_WITHOUT_PPTPAGE");
            }
        }

        /// <summary>
        /// 插入图片文件失败
        /// </summary>
        public static string COMMON_INSERT_IMAGE_FAIL
        {
            get
            {
                // Image and audio insert failures use two keys. The caller picks the one that
                // matches the media it tried to insert.
                return MultiLanguageManager.Instance.GetStringByID("COMMON_INSERT_IMAGE_FAIL");
            }
        }

        /// <summary>
        /// 插入音频文件失败
        /// </summary>
        public static string COMMON_INSERT_AUDIO_FAIL
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_INSERT_AUDIO_FAIL");
            }
        }

		/// <summary>
		/// 组名称
		/// </summary>
		public static string COMMON_STENCIL_GROUP1_NAME
		{
			get
			{
				// The key fixes the group number at 1. This getter takes no index, so a second
				// group name would need its own key and property.
				return MultiLanguageManager.Instance.GetStringByID("COMMON_STENCIL_GROUP1_NAME");
			}
		}

		/// <summary>
		/// 加载文件后请问是否应用场景
		/// </summary>
		public static string OPEN_FILE_APPLY_SCENE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("OPEN_FILE_APPLY_SCENE");
            }
        }

        /// <summary>
        /// 文字转换为网页类型，以防文字变音符号或错位
        /// </summary>
        public static string COMMON_TEXTFONT_TIPS
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXTFONT_TIPS");
            }
        }

		#endregion

		#region 【通用】

		/// <summary>
		/// 应用场景
		/// </summary>
		public static string COMMON_Apply_Scene
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_Apply_Scene");
            }
        }

        /// <summary>
        /// 下载场景元件：“{0}”？
        /// </summary>
        public static string COMMON_Download_Scene
        {
            get
            {
                // Any placeholder, such as the {0} in the summary, comes back unfilled because the
                // getter does no formatting. string.Format(COMMON_Download_Scene, name) fills it.
                // A placeholder index beyond the supplied arguments makes string.Format throw
                // FormatException.
                return MultiLanguageManager.Instance.GetStringByID("COMMON_Download_Scene");
            }
        }

        /// <summary>
        /// 页
        /// </summary>
        public static string COMMON_Page
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_Page");
            }
        }

        /// <summary>
        /// 场景加载出错
        /// </summary>
        public static string COMMON_Scene_Load_Fail
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_Scene_Load_Fail");
            }
        }

        /// <summary>
        /// 毫米
        /// </summary>
        public static string COMMON_Unit
        {
            get
            {
                // This is the unit label only; no numeric conversion happens here. A length shown
                // beside it must already be in the unit the stored text names.
                return MultiLanguageManager.Instance.GetStringByID("COMMON_Unit");
            }
        }

        /// <summary>
        /// 是否删除当前所有场景？
        /// </summary>
        public static string COMMON_DELETE_SCENE_CONFIRM
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_DELETE_SCENE_CONFIRM");
            }
        }

        /// <summary>
        /// 当前无资源数据！
        /// </summary>
        public static string COMMON_NO_RESOURCE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_NO_RESOURCE");
            }
        }

        /// <summary>
        /// 删除资源数据！
        /// </summary>
        public static string COMMON_DELETERES
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_DELETERES");
            }
        }

        /// <summary>
        /// 当前无网络数据！
        /// </summary>
        public static string COMMON_NO_NET_RESOURCE
        {
            get
            {
                // Local and network empty states use different keys (COMMON_NO_RESOURCE above,
                // COMMON_NO_NET_RESOURCE here), so each list can show its own wording.
                return MultiLanguageManager.Instance.GetStringByID("COMMON_NO_NET_RESOURCE");
            }
        }

        /// <summary>
        /// 刷新！
        /// </summary>
        public static string COMMON_NET_REFRESH
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_NET_REFRESH");
            }
        }

        /// <summary>
        /// 是否确认退出应用？
        /// </summary>
        public static string COMMON_QUIT_APP_CONFIRM
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_QUIT_APP_CONFIRM");
            }
        }

        /// <summary>
        /// 确认要结束此次放映并返回编辑模式吗？
        /// </summary>
        public static string COMMON_EXIT_PLAY_CONFIRM
        {
            // Quitting the application and leaving playback each have their own confirmation key.
            // Both return only the question; acting on the answer belongs to the caller.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_EXIT_PLAY_CONFIRM");
            }
        }

        /// <summary>
        /// 打开或保存失败,请检查该文件是否已被其它程序打开！
        /// </summary>
        public static string COMMON_TEXT_CANTOPENFILE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXT_CANTOPENFILE");
            }
        }

        /// <summary>
        /// 无法找到SERVER服务器，请检查网络是否正常后重新连接！
        /// </summary>
        public static string COMMON_TEXT_CANTFINDSERVER
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("COMMON_TEXT_CANTFINDSERVER");
            }
        }

        /// <summary>
        /// 请重新选择文件！
        /// </summary>
        public static string OPEN_FILE_ERROR_CONFIRM
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("OPEN_FILE_ERROR_CONFIRM");
            }
        }

        /// <summary>
        /// 打开文件出错！
        /// </summary>
        public static string OPEN_FILE_ERROR
        {
            get
            {
                // OPEN_FILE_ERROR and OPEN_FILE_ERROR_CONFIRM are two entries. A caller that wants
                // both the error and the request to choose again reads both and joins them itself.
                return MultiLanguageManager.Instance.GetStringByID("OPEN_FILE_ERROR");
            }
        }

        /// <summary>
        /// 加载资源出错
        /// </summary>
        public static string Load_Res_Error
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Load_Res_Error");
            }
        }

        /// <summary>
        /// 资源加载时，发生内存不足的情况，请重试
        /// </summary>
        public static string Load_Res_Error_Memory
        {
            get
            {
                // Reading this text involves no memory check of its own; it is just the wording.
                // The out-of-memory condition has to be caught by the loader and mapped to this
                // message there.
                return MultiLanguageManager.Instance.GetStringByID("Load_Res_Error_Memory");
            }
        }

        /// <summary>
        /// 正在打开文件中……
        /// </summary>
        public static string Parse_Being_File_Open
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Parse_Being_File_Open");
            }
        }

        /// <summary>
        /// 正在接收文件，请稍后…
        /// </summary>
        public static string Parse_Being_File_Inserting
        {
            get
            {
                // The waiting messages carry no progress value. Any percentage or file name shown
                // with them is added by the caller.
                return MultiLanguageManager.Instance.GetStringByID("Parse_Being_File_Inserting");
            }
        }

        /// <summary>
        /// 知识卡片正在解析，可能需要一段时间，请耐心等待！……
        /// </summary>
        public static string Parse_Being_Knowledgecard_parse
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Parse_Being_Knowledgecard_parse");
            }
        }

        /// <summary>
        /// 场景正在加载，请稍候……
        /// </summary>
        public static string Common_Scene_Loading
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_Scene_Loading");
            }
        }

        /// <summary>
        /// 场景资源正在下载，请稍候……
        /// </summary>
        public static string Common_ResScene_Loading
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_ResScene_Loading");
            }
        }

        /// <summary>
        /// 请选择文件!”
        /// </summary>
        public static string Common_ChooseFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Common_ChooseFile");
            }
        }
        #endregion

        #region 【分类学】

        #region 学段类型
        /// <summary>
        /// 学段
        /// </summary>
        public static string CATEGORY_TAXONNAME_CATEGORY1_FIRST
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY1_FIRST");
            }
        }

        public static string CATEGORY_TAXONCODE_CATEGORY1_FIRST
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("");
            }
        }
        #endregion

        #region 模块类型
        /// <summary>
        /// 模块
        /// </summary>
        public static string CATEGORY_TAXONNAME_CATEGORY2_FIRST
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY2_FIRST");
            }
        }

        public static string CATEGORY_TAXONCODE_CATEGORY2_FIRST
        {
            get
            {
                // The taxonomy code goes through the same language lookup as the display name
                // above it. The returned code is therefore whatever the active resource table
                // stores under this key, not a value fixed in code.
                return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONCODE_CATEGORY2_FIRST");
            }
        }
        #endregion

        #region 学科类型
        /// <summary>
        /// 学科
        /// </summary>
        public static string CATEGORY_TAXONNAME_CATEGORY3_FIRST
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONNAME_CATEGORY3_FIRST");
            }
        }

        public static string CATEGORY_TAXONCODE_CATEGORY3_FIRST
        {
            get
            {
                // The name and code for each category level are fetched independently. Nothing
                // ties a name to its code except the shared number inside the two keys.
                return MultiLanguageManager.Instance.GetStringByID("CATEGORY_TAXONCODE_CATEGORY3_FIRST");
            }
        }
        #endregion

        #endregion

        #region 【文本标签-文字】
        /// <summary>
        /// 单选选项-字间距-“非常紧凑”
        /// </summary>
        public static string CHARACTER_VERYTIGHT
        {
            get
            {
                // The five spacing options, from very tight to very loose, are separate getters.
                // Only labels come from here, so their order in a list and any spacing value each
                // stands for are set by the caller.
                return MultiLanguageManager.Instance.GetStringByID("CHARACTER_VERYTIGHT");
            }
        }

        /// <summary>
        /// 单选选项-字间距-“紧凑”
        /// </summary>
        public static string CHARACTER_CLOSETOGHTER
        {
            get
            {
                // The spacing labels are found only by this exact key text, so the literal must
                // stay as it stands unless the resource data changes with it.
                return MultiLanguageManager.Instance.GetStringByID("CHARACTER_CLOSETOGHTER");
            }
        }

        /// <summary>
        /// 单选选项-字间距-“标准”
        /// </summary>
        public static string CHARACTER_RULE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CHARACTER_RULE");
            }
        }

        /// <summary>
        /// 单选选项-字间距-“稀疏”
        /// </summary>
        public static string CHARACTER_SPARSE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CHARACTER_SPARSE");
            }
        }

        /// <summary>
        /// 单选选项-字间距-“非常稀疏”
        /// </summary>
        public static string CHARACTER_VERYLOOSE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("CHARACTER_VERYLOOSE");
            }
        }
        #endregion

        #region 【场次插页】
        #region 下拉项名
        /// <summary>
        /// 下拉项名-样式1
        /// </summary>
        public static string PAGECUT_TINY 
        {
            get 
            {
                // The three style names are looked up one by one. Adding a fourth style needs a
                // new key, a new property and a change wherever the list of names is built.
                return MultiLanguageManager.Instance.GetStringByID("PAGECUT_TINY");
            }
        }
        /// <summary>
        /// 下拉项名-样式2
        /// </summary>
        public static string PAGECUT_GORGEOUS 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("PAGECUT_GORGEOUS");
            }
        }
        /// <summary>
        /// 下拉项名-样式3
        /// </summary>
        public static string PAGECUT_DYNAMIC_CONTENT 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("PAGECUT_DYNAMIC_CONTENT");
            }
        }
        #endregion

        /// <summary>
        /// 音频打开失败。
        /// </summary>
        public static string PAGECUT_AUDIO_OPEN_FAIL 
        {
            get 
            {
                // PAGECUT_AUDIO_OPEN_FAIL is separate from COMMON_PLAY_MP3_FAIL and
                // COMMON_PLAY_WAV_FAIL, so this section can word an audio failure differently from
                // the general notices.
                return MultiLanguageManager.Instance.GetStringByID("PAGECUT_AUDIO_OPEN_FAIL");
            }
        }

        /// <summary>
        /// 自动
        /// </summary>
        public static string PAGECUT_AUTOMATIC 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("PAGECUT_AUTOMATIC");
            }
        }
        #endregion

        #region 【声音】
        #region 下拉项名
        /// <summary>
        /// 下拉项名-无声
        /// </summary>
        public static string SOUND_NO_SOUND
        {
            get
            {
                // The no-sound label is text only. Whether choosing it turns sound off is decided
                // where the option is handled, not by this value.
                return MultiLanguageManager.Instance.GetStringByID("SOUND_NO_SOUND");
            }
        }
        /// <summary>
        /// 下拉项名-爆炸
        /// </summary>
        public static string SOUND_BLAST
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SOUND_BLAST");
            }
        }
        /// <summary>
        /// 下拉项名-触点脱落
        /// </summary>
        public static string SOUND_BLEED
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SOUND_BLEED");
            }
        }
        /// <summary>
        /// 下拉项名-打字机
        /// </summary>
        public static string SOUND_BEAT
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SOUND_BEAT");
            }
        }
        /// <summary>
        /// 下拉项名-其他声音
        /// </summary>
        public static string SOUND_OTHER_SOUND
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SOUND_OTHER_SOUND");
            }
        }
        #endregion
        #endregion

        #region 【视频播控】
        #region 切换按钮
        /// <summary>
        /// 切换按钮-循环播放
        /// </summary>
        public static string TOGGLE_LOOP
        {
            get
            {
                // Toggle captions carry no on/off state. The same text comes back whether the
                // toggle is checked or not.
                return MultiLanguageManager.Instance.GetStringByID("TOGGLE_LOOP");
            }
        }
        /// <summary>
        /// 切换按钮-显示切换片头
        /// </summary>
        public static string TOGGLE_SWITCHEFFECT
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("TOGGLE_SWITCHEFFECT");
            }
        }
        /// <summary>
        /// 切换按钮-隐藏视频播控条
        /// </summary>
        public static string TOGGLE_HIDEPLAYER
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("TOGGLE_HIDEPLAYER");
            }
        }
        
        #endregion

        /// <summary>
        /// 无法修改视频设置，请在多媒体库中修改
        /// </summary>
        public static string VIDEO_CANNOTSET_WARNING 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("VIDEO_CANNOTSET_WARNING");
            }
        }
        #endregion

        #region 【轨迹项命令】

        /// <summary>
        /// 插入页
        /// </summary>
        public static string TRACK_INSERT_PAGE
        {
            get
            {
                // These track command names are separate from the MENU_ copy and paste entries
                // below, so the same action can be labelled differently in the track bar and in
                // the context menu.
                return MultiLanguageManager.Instance.GetStringByID("TRACK_INSERT_PAGE");
            }
        }
        /// <summary>
        /// 删除页
        /// </summary>
        public static string TRACK_DELETE_PAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("TRACK_DELETE_PAGE");
            }
        }
        /// <summary>
        /// 复制页
        /// </summary>
        public static string TRACK_COPY_PAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("TRACK_COPY_PAGE");
            }
        }
        /// <summary>
        /// 粘贴页
        /// </summary>
        public static string TRACK_PASTE_PAGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("TRACK_PASTE_PAGE");
            }
        }
        #endregion

        #region 【数据填写面板：项名】
        /// <summary>
        /// 项名-正相关数量值
        /// </summary>
        public static string ITEMDATA_SAL_VALUE 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SAL_VALUE");
            }
        }

        /// <summary>
        /// 项名-第一季度
        /// </summary>
        public static string ITEMDATA_FIRST_SEASON 
        {
            get
            {
                // The four quarter names are four separate keys rather than one key with an index.
                // A chart needing quarter n must map n = 1 to ITEMDATA_FIRST_SEASON up to n = 4 to
                // ITEMDATA_FOURTH_SEASON itself; any other n has no entry.
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_FIRST_SEASON");
            }
        }

        /// <summary>
        /// 项名-第二季度 
        /// </summary>
        public static string ITEMDATA_SECOND_SEASON 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SECOND_SEASON");
            }
        }

        /// <summary>
        /// 项名-第三季度 
        /// </summary>
        public static string ITEMDATA_THIRD_SEASON 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_THIRD_SEASON");
            }
        }

        /// <summary>
        /// 项名-第四季度 
        /// </summary>
        public static string ITEMDATA_FOURTH_SEASON 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_FOURTH_SEASON");
            }
        }

        /// <summary>
        /// 项名-数量
        /// </summary>
        public static string ITEMDATA_VALUE 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_VALUE");
            }
        }

        /// <summary>
        /// 项名-百分比 
        /// </summary>
        public static string ITEMDATA_PERCENT 
        {
            get
            {
                // This is only the column label; no percent sign or number format is applied to
                // values here.
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_PERCENT");
            }
        }

        /// <summary>
        /// 项名-文本 
        /// </summary>
        public static string ITEMDATA_TEXT 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_TEXT");
            }
        }

        /// <summary>
        /// 项名-名字 
        /// </summary>
        public static string ITEMDATA_NAME 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_NAME");
            }
        }

        /// <summary>
        /// 项名-颜色 
        /// </summary>
        public static string ITEMDATA_COLOR 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_COLOR");
            }
        }

        /// <summary>
        /// 项名-图像 
        /// </summary>
        public static string ITEMDATA_IMAGE 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_IMAGE");
            }
        }

        /// <summary>
        /// 项名-幻灯片
        /// </summary>
        public static string ITEMDATA_SLIDE 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ITEMDATA_SLIDE");
            }
        }
        #endregion

        #region 【动画】

        /// <summary>
        /// 出现 
        /// </summary>
        public static string ACTION_APPEAR 
        {
            get
            {
                // Appear, exit, emphasis and motion path each read their own key. The getters
                // return names only and hold no link to the animation types they label.
                return MultiLanguageManager.Instance.GetStringByID("ACTION_APPEAR");
            }
        }

        /// <summary>
        /// 消失
        /// </summary>
        public static string ACTION_EXIT 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_EXIT");
            }
        }

        /// <summary>
        /// 强调
        /// </summary>
        public static string ACTION_EMPHASIZ 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_EMPHASIZ");
            }
        }

        /// <summary>
        /// 动作路径 
        /// </summary>
        public static string ACTION_MOTION_PATH 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_MOTION_PATH");
            }
        }

        public static string ACTION_NONE 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_NONE");
            }
        }

        public static string ACTION_DefaultActionName 
        {
            get
            {
                // The value depends on what the manager returns. Comparing a stored action name
                // with this property therefore holds only while the manager keeps returning the
                // same text.
                return MultiLanguageManager.Instance.GetStringByID("ACTION_DefaultActionName");
            }
        }
        /// <summary>
        /// 从此动作开始播放预览动画 
        /// </summary>
        public static string ACTION_PLAY_FROM 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_PLAY_FROM");
            }
        }

        /// <summary>
        /// 播放全部预览动画 
        /// </summary>
        public static string ACTION_PLAY_ALL 
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_PLAY_ALL");
            }
        }

        #endregion

        #region 【其它】 
        #region 按钮和菜单
        /// <summary>
        /// 菜单-保存
        /// </summary>
        public static string BUTTON_SAVE 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("BUTTON_SAVE");
            }
        }

        /// <summary>
        /// 菜单-另存
        /// </summary>
        public static string BUTTON_SAVE_AS 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("BUTTON_SAVE_AS");
            }
        }

        /// <summary>
        /// 菜单-删除
        /// </summary>
        public static string MENU_Delete
        {
            get
            {
                // MENU_Delete and the menu-bar MENU_BAR_DELETE have the same summary but different
                // keys. Editing the text of one leaves the other unchanged.
                return MultiLanguageManager.Instance.GetStringByID("MENU_Delete");
            }
        }

        /// <summary>
        /// 菜单-上一页
        /// </summary>
        public static string MENU_LastPage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_LastPage");
            }
        }

        /// <summary>
        /// 菜单-下一页
        /// </summary>
        public static string MENU_NextPage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_NextPage");
            }
        }

        /// <summary>
        /// 菜单-复制
        /// </summary>
        public static string MENU_Copy
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_Copy");
            }
        }

        /// <summary>
        /// 菜单-粘贴
        /// </summary>
        public static string MENU_Paste
        {
            get
            {
                // Copy, cut and paste labels carry no clipboard state. Enabling or disabling these
                // entries is up to the code that builds the menu.
                return MultiLanguageManager.Instance.GetStringByID("MENU_Paste");
            }
        }

        /// <summary>
        /// 菜单-剪切
        /// </summary>
        public static string MENU_Cut
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_Cut");
            }
        }

		/// <summary>
		/// 菜单-动画
		/// </summary>
		public static string MENU_Animation
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("MENU_Animation");
			}
		}

		/// <summary>
		/// 菜单-图片更换
		/// </summary>
		public static string MENU_ImgChange
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("MENU_ImgChange");
			}
		}

		/// <summary>
		/// 菜单-音频更换
		/// </summary>
		public static string MENU_AudioChange
		{
			get
			{
				return MultiLanguageManager.Instance.GetStringByID("MENU_AudioChange");
			}
		}


		/// <summary>
		/// 菜单-新建超链接
		/// </summary>
		public static string MENU_NEW_HYPERLINK
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_NEW_HYPERLINK");
            }
        }

        /// <summary>
        /// 菜单-解除超链接
        /// </summary>
        public static string MENU_REMOVE_HYPERLINK
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_REMOVE_HYPERLINK");
            }
        }

        /// <summary>
        /// 菜单-新建效果
        /// </summary>
        public static string MENU_ADD_FX
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_ADD_FX");
            }
        }

        /// <summary>
        /// 菜单-解除效果
        /// </summary>
        public static string MENU_REMOVE_FX
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_REMOVE_FX");
            }
        }

        /// <summary>
        /// 菜单-更改图表数据
        /// </summary>
        public static string MENU_CHARTDATA_CHANGE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_CHARTDATA_CHANGE");
            }
        }

        public static string TEXT_FULLSHOW
        {
            get
            {
                // Here the key does not match the property name: TEXT_FULLSHOW reads the entry
                // MENUCONST_FULLSCREENSHOW. A search of the resource data must use the key, not
                // the property name.
                return MultiLanguageManager.Instance.GetStringByID("MENUCONST_FULLSCREENSHOW");
            }
        }

        /// <summary>
        /// 菜单-”线型“
        /// </summary>
        public static string TEXT_SHAPE_LINETYPE
        {
            get
            {
                // TEXT_SHAPE_LINETYPE likewise reads MENUCONST_SHAPE_LINETYPE. The TEXT_ prefix of
                // the property and the MENUCONST_ prefix of the key are independent of each other.
                return MultiLanguageManager.Instance.GetStringByID("MENUCONST_SHAPE_LINETYPE");
            }
        }


        /// <summary>
		/// 菜单-隐藏此页
		/// </summary>
		public static string MENU_HidePage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_HidePage");
            }
        }
		#endregion

		/// <summary>
		/// 正常放映
		/// </summary>
		public static string PlayMenuBar_FirstPlay
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PlayMenuBar_FirstPlay");
            }
        }

        /// <summary>
        /// 当前页放映
        /// </summary>
        public static string PlayMenuBar_CurrentPlay
        {
            get
            {
                // Normal play and current-page play are two labels. Which page playback starts
                // from is decided by the handler of the chosen entry, not by these strings.
                return MultiLanguageManager.Instance.GetStringByID("PlayMenuBar_CurrentPlay");
            }
        }

        /// <summary>
        /// 手机遥控
        /// </summary>
        public static string PlayMenuBar_ConnectPhone
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PlayMenuBar_ConnectPhone");
            }
        }


        /// <summary>
        /// 下一个动作:
        /// </summary>
        public static string PresenterTitle_NextAction
        {
            get
            {
                // The summary ends with a colon. Whatever follows it, such as the next action's
                // name, is added by the caller, since the getter returns the label alone.
                return MultiLanguageManager.Instance.GetStringByID("PresenterTitle_NextAction");
            }
        }

        /// <summary>
        /// 下一页:
        /// </summary>
        public static string PresenterTitle_NextPage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PresenterTitle_NextPage");
            }
        }

        /// <summary>
        /// 放映结束:
        /// </summary>
        public static string PresenterTitle_PlayEnd
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("PresenterTitle_PlayEnd");
            }
        }
        #region  菜单条
        /// <summary>
        /// 菜单-新建
        /// </summary>
        public static string MENU_BAR_NEW
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_NEW");
            }
        }

        /// <summary>
        /// 菜单-打开
        /// </summary>
        public static string MENU_BAR_OPEN
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_OPEN");
            }
        }

        /// <summary>
        /// 菜单-编辑
        /// </summary>
        public static string MENU_BAR_EDIT
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_EDIT");
            }
        }

        /// <summary>
        /// 菜单-删除
        /// </summary>
        public static string MENU_BAR_DELETE
        {
            get
            {
                // MENU_BAR_DELETE and MENU_Delete share a summary but read different keys, so the
                // bar and the context menu can word the same command differently.
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_DELETE");
            }
        }

        /// <summary>
        /// 菜单-复制
        /// </summary>
        public static string MENU_BAR_COPY
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_COPY");
            }
        }

        /// <summary>
        /// 菜单-粘贴
        /// </summary>
        public static string MENU_BAR_PASTE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_PASTE");
            }
        }

        /// <summary>
        /// 菜单-播放
        /// </summary>
        public static string MENU_BAR_PLAY
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_PLAY");
            }
        }

        /// <summary>
        /// 选择场景
        /// </summary>
        public static string MENU_BAR_CHOOSE_SCENE
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_CHOOSE_SCENE");
            }
        }

        /// <summary>
        /// 场景轨迹
        /// </summary>
        public static string MENU_BAR_SCENE_TRACK
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("MENU_BAR_SCENE_TRACK");
            }
        }

        #endregion

        #region 【编辑轨迹条】
        /// <summary>
        /// 轨迹-插入轨道
        /// </summary>
        public static string EDIT_TRACK_MENU_INSERT_TRACK 
        {
            get 
            {
                // Inserting a track and inserting a page (TRACK_INSERT_PAGE) use different keys.
                // Both are labels only and run no command.
                return MultiLanguageManager.Instance.GetStringByID("EDIT_TRACK_MENU_INSERT_TRACK");
            }
        }

        /// <summary>
        /// 轨迹-删除轨道
        /// </summary>
        public static string EDIT_TRACK_MENU_DELETE_TRACK 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("EDIT_TRACK_MENU_DELETE_TRACK");
            }
        }
        #endregion

        #region 【项动作面板】

        /// <summary>
        /// 效果-总是  
        /// </summary>
        public static string EDIT_ITEM_EFFECT_ALWAYS 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_ALWAYS");
            }
        }

        /// <summary>
        ///  效果-删除动画
        /// </summary>
        public static string EDIT_ITEM_EFFECT_DELETE 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_DELETE");
            }
        }

        /// <summary>
        /// 效果-向前移动  
        /// </summary>
        public static string EDIT_ITEM_EFFECT_MOVE_UP 
        {
            get 
            {
                // These are the move-up and move-down labels only. Limits such as the first effect
                // having no earlier slot are handled by the effect list, not here.
                return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_MOVE_UP");
            }
        }

        /// <summary>
        /// 效果-向后移动  
        /// </summary>
        public static string EDIT_ITEM_EFFECT_MOVE_DOWN 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("EDIT_ITEM_EFFECT_MOVE_DOWN");
            }
        }

        /// <summary>
        /// 从上一项开始  
        /// </summary>
        public static string ACTION_REPEATE 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_REPEATE");
            }
        }

        /// <summary>
        /// 连续动画  
        /// </summary>
        public static string ACTION_SEQUENCE 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_SEQUENCE");
            }
        }

        /// <summary>
        ///  联动动画 
        /// </summary>
        public static string ACTION_JOINT 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_JOINT");
            }
        }

        /// <summary>
        /// 单击开始   
        /// </summary>
        public static string ACTION_SINGLE_CLICK 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_SINGLE_CLICK");
            }
        }
        /// <summary>
        /// 从上一项开始   
        /// </summary>
        public static string ACTION_FROM_THE_LAST_ONE
        {
            get
            {
                // ACTION_FROM_THE_LAST_ONE has the same summary as ACTION_REPEATE but reads
                // another key, so the two can return different text. Choose the property by its
                // key, not by its summary.
                return MultiLanguageManager.Instance.GetStringByID("ACTION_FROM_THE_LAST_ONE");
            }
        }
        /// <summary>
        /// 从上一项动画开始
        /// </summary>
        public static string ACTION_START_AFTER_PREVIOUS
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("ACTION_START_AFTER_PREVIOUS");
            }
        }
        #endregion

        #region 【悬浮菜单】
        /// <summary>
        ///  撤销菜单
        /// </summary>
        public static string DROPLIST_UNDO_TOGGLE 
        {
            get 
            {
                // The undo and redo labels carry no count and no availability. Whether each toggle
                // is usable is decided by the calling code.
                return MultiLanguageManager.Instance.GetStringByID("DROPLIST_UNDO_TOGGLE");
            }
        }

        /// <summary>
        /// 恢复菜单 
        /// </summary>
        public static string DROPLIST_REDO_TOGGLE 
        {
            get 
            {
                return MultiLanguageManager.Instance.GetStringByID("DROPLIST_REDO_TOGGLE");
            }
        }


        /// <summary>
        /// 常规和选择面板切换（设置类）
        /// </summary>
        public static string STR_OBJECTLIST_TOGGLE
        {
            get
            {
                // New texts are added by writing another property of this same shape with a key
                // that exists in the resource data. Nothing here registers keys or checks them in
                // advance, so a wrong key shows up only when the property is read.
                return MultiLanguageManager.Instance.GetStringByID("STR_OBJECTLIST_TOGGLE");
            }
        }
		#endregion
		#endregion
	}

	#endregion
}
