namespace EltaTix
{
    /// <summary>
    /// Each member's recorded number comes from its position alone, because no member is given an
    /// explicit value. The first member is 0 and every later one is one more than the member before
    /// it. Inserting, removing or reordering a member renumbers everything after it, so earlier
    /// recorded data would then map to the wrong action. New members therefore belong at the end,
    /// and a retired member should keep its place.
    /// </summary>
    public enum StatisticEventType
    {
        // 运行,运行更新
        Run,
        /// <summary>
        /// Run is 0 and RunUpdate is 1. CheckUpdate is 2 and Close is 3. All later numbers are
        /// counted on from here.
        /// </summary>
        RunUpdate,

        // 检查更新
        CheckUpdate,

        // 关闭教育版
        Close,

        // 起始菜单面板
        // 起始菜单 - 开始
        MenuPanel_StartMenu_Start,
        // 起始菜单 - 结束
        MenuPanel_StartMenu_End,
        // 起始菜单 - 剪切
        MenuPanel_StartMenu_CutClick,
        // 起始菜单 - 复制
        MenuPanel_StartMenu_CopyClick,
        // 起始菜单 - 格式
        MenuPanel_StartMenu_FormatClick,
        // 起始菜单 - 粘贴
        MenuPanel_StartMenu_PasteClick,
        // 起始菜单 - 新建
        MenuPanel_StartMenu_NewCreate,
        // 起始菜单 - 建模新建确认保存
        MenuPanel_StartMenu_ConfirmSaveFile,
        // 起始菜单 - 建模新建不保存
        MenuPanel_StartMenu_NoSaveFile,
        // 起始菜单 - 取消操作
        MenuPanel_StartMenu_CancelOperate,

        // 文字面板
        TextPanel_TextChoose,
        /// <summary>
        /// These text panel members have no comments of their own. Their numbers still follow one
        /// after another from TextPanel_TextChoose: TextPanel_TextSizeChoose is one more than
        /// TextPanel_TextChoose, and TextPanel_TextSizeInput is one more again.
        /// </summary>
        TextPanel_TextSizeChoose,
        /// <summary>
        /// This is one more than TextPanel_TextSizeChoose. Its place inside the text panel group is
        /// fixed for the same reason as the rest.
        /// </summary>
        TextPanel_TextSizeInput,
        TextPanel_TextAdd,
        TextPanel_TextDec,
        TextPanel_TextDirection,
        TextPanel_TextHorizon,
        TextPanel_TextCrossWizse,
        /// <summary>
        /// The spelling of this name is part of the source contract, not the stored number.
        /// Renaming it keeps its value, but any code that looks the member up by name would then
        /// fail.
        /// </summary>
        TextPanel_TexBold,
        TextPanel_TexItalic,
        TextPanel_TextUnderline,
        TextPanel_TextShadow,
        TextPanel_TextStrike,
        TextPanel_TextKerning,
        TextPanel_TextCaseSet,
        TextPanel_TextColorSet,
        TextPanel_TextClearStyle,
        TextPanel_LeftAlign,
        TextPanel_CenterAlign,
        TextPanel_RightAlign,
        TextPanel_BlockAlign,
        TextPanel_StretchAlign,
        TextPanel_TextMark,
        TextPanel_TextNumberMark,
        TextPanel_TextLineSpaceSet,
        TextPanel_DecreaseIndent,
        TextPanel_IncreaseIndent,

        // 起始菜单 - 文字点击
        StartMenu_TextClick,
        // 起始菜单 - 图片点击
        StartMenu_ImageClick,
        // 起始菜单 - 音频点击
        StartMenu_AudioClick,
        // 起始菜单 - 视频点击
        StartMenu_VideoClick,
        // 起始菜单 - 形状点击
        StartMenu_ShapeClick,
        // 起始菜单 - 主题场景设置
        StartMenu_ThemeScenceSet,
        // 起始菜单 - 版式模板点击
        StartMenu_DisplayTemplateClick,
        // 起始菜单 - 动画制作设置
        StartMenu_ThransitionSet,
        // 起始菜单 - 3D插入-预设模型
        StartMenu_3DLocalInsert,
        // 起始菜单 - 3D插入-线框画布
        StartMenu_3DLineInsert,

        // 插入菜单面板
        // 插入菜单 - 文字点击
        InsertMenu_TextClick,
        // 插入菜单 - 文字点击 - 类别选择
        InsertMenu_TextTypeChoose,
        // 插入菜单 - 图片点击
        InsertMenu_ImageClick,
        // 插入菜单 - 3D插入-线框画布
        InsertMenu_3DLineInsert,
        // 插入菜单 - 图片资源编辑面板 - 设置边框
        ImageEditPanel_BorderSet,
        // 插入菜单 - 图片资源编辑面板 - 清除边框
        ImageEditPanel_BorderClear,
        // 插入菜单 - 图片资源编辑面板 - 调整边框-点击按钮
        ImageEditPanel_BorderThickSet_Click,
        // 插入菜单 - 图片资源编辑面板 - 调整边框-鼠标拖拽
        ImageEditPanel_BorderThickSet_Drag,

        // 插入菜单 - 音频点击
        InsertMenu_AudioClick,
        // 插入菜单 - 音频设置菜单 - 播放模式设置
        AudioSetMenu_PlaymodeSet,
        // 插入菜单 - 音频设置菜单 - 无样式设置
        AudioSetMenu_NoneStyle,
        // 插入菜单 - 音频设置菜单 - 播放时隐藏
        AudioSetMenu_HideOnPlay,
        // 插入菜单 - 音频设置菜单 - 循环播放
        AudioSetMenu_LoopPlay,
        // 插入菜单 - 音频设置菜单 - 跨页播放
        AudioSetMenu_AcrossSliderPlay,
        // 插入菜单 - 音频设置菜单 - 背景音乐
        AudioSetMenu_BackGroundPlay,

        // 插入菜单 - 视频点击
        InsertMenu_VedioClick,
        // 插入菜单 - 视频设置菜单 - 播放模式设置
        VedioSetMenu_PlaymodeSet,
        // 插入菜单 - 视频设置菜单 - 放映选项设置
        VedioSetMenu_ShowmodeSet,
        // 插入菜单 - 视频设置菜单 - 窗口播放
        VedioSetMenu_WindowPlay,
        // 插入菜单 - 视频设置菜单 - 播放效果
        VedioSetMenu_EffectPlay,
        // 插入菜单 - 视频设置菜单 - 循环播放
        VedioSetMenu_LoopPlay,
        // 插入菜单 - 视频设置菜单 - 隐藏视频播放器控件
        VedioSetMenu_HidePlayer,

        // 插入菜单 - 插入形状
        InsertMenu_InsertShape,
        // 插入菜单 - 操作形状栏 - 调整形状外形
        InsertMenu_ShapeFormatMenu_ReviseShapeType,
        // 插入菜单 - 操作形状栏 - 调整形状样式-主题
        InsertMenu_ShapeFormatMenu_ReviseShapeThemeType,
        // 插入菜单 - 操作形状栏 - 调整形状样式-颜色
        InsertMenu_ShapeFormatMenu_ReviseShapeColor,
        // 插入菜单 - 操作形状栏 - 调整线条样式
        InsertMenu_ShapeFormatMenu_ReviseLineType,
        // 插入菜单 - 操作形状栏 - 调整线条宽度
        InsertMenu_ShapeFormatMenu_ReviseLineWidth,
        // 插入菜单 - 操作形状栏 - 设置线条端部箭头开关
        InsertMenu_ShapeFormatMenu_ReviseArrowType,
        // 插入菜单 - 操作形状栏 - 线条透明度
        InsertMenu_ShapeFormatMenu_FillLine_ReviseOpacityType,
        // 插入菜单 - 操作形状栏 - 填充颜色
        InsertMenu_ShapeFormatMenu_ReviseFillColor,
        // 插入菜单 - 操作形状栏 - 填充透明度
        InsertMenu_ShapeFormatMenu_FillOut_ReviseOpacityType,

        // 插入菜单 - 插入-3D模型
        InsertMenu_Insert3DModel,

        // 插入菜单 - 插入-图表
        InsertMenu_InsertChart,
        // 插入菜单 - 图表编辑面板 - 添加行（表格版）
        InsertMenu_ChartEditMenu_AddRow,
        // 插入菜单 - 图表编辑面板 - 修改图表名称
        InsertMenu_ChartEditMenu_ReviseChartName,
        // 插入菜单 - 图表编辑面板 - 修改图表单色
        InsertMenu_ChartEditMenu_ReviseChartSingleColor,
        // 插入菜单 - 图表编辑面板 - 修改图表渐变色
        InsertMenu_ChartEditMenu_ReviseChartGradualColor,
        // 插入菜单 - 图表编辑面板 - 修改图表材质
        InsertMenu_ChartEditMenu_ReviseChartMaterial,
        // 插入菜单 - 图表编辑面板 - 更改模板样式
        InsertMenu_ChartEditMenu_ChangeTemplateType,
        // 插入菜单 - 图表编辑面板 - 预览模板
        InsertMenu_ChartEditMenu_PreviewTemplate,

        // 插入菜单 - 插入-超链接
        InsertMenu_InsertHyperlink,
        // 插入菜单 - 超链接编辑面板 - 链接操作方式
        InsertMenu_HyperlinkEditMenu_LinkOperate,
        // 插入菜单 - 超链接编辑面板 - 线索设置
        InsertMenu_HyperlinkEditMenu_ClueSet,
        // 插入菜单 - 超链接编辑面板 - 选择链接文件
        InsertMenu_HyperlinkEditMenu_FileChoose,
        // 插入菜单 - 超链接编辑面板 - 返回到上一级
        InsertMenu_HyperlinkEditMenu_BackPreLevel,
        // 插入菜单 - 超链接编辑面板 - 选择文件位置
        InsertMenu_HyperlinkEditMenu_ChooseFileLocation,
        // 插入菜单 - 超链接编辑面板 - 文档网址确认
        InsertMenu_HyperlinkEditMenu_Submit,
        // 插入菜单 - 超链接编辑面板 - 取消
        InsertMenu_HyperlinkEditMenu_Cancel,

        // 插入菜单 - 插入-3D字
        InsertMenu_Insert3DText,
        // 插入菜单 - 3D字编辑面板 - 预览播放动画
        InsertMenu_3DTextEditMenu_PreviewPlay,
        // 插入菜单 - 3D字编辑面板 - 修改字体
        InsertMenu_3DTextEditMenu_ChangeFont,
        // 插入菜单 - 3D字编辑面板 - 修改字体颜色
        InsertMenu_3DTextEditMenu_ChangeColor,
        // 插入菜单 - 3D字编辑面板 - 调整文本布局形式
        InsertMenu_3DTextEditMenu_ChangeTextLayout,
        // 插入菜单 - 3D字编辑面板 - 字体轮廓及背景样式
        InsertMenu_3DTextEditMenu_ChangeTextShape,
        // 插入菜单 - 3D字编辑面板 - 调整字体整体透明度
        InsertMenu_3DTextEditMenu_ChangeOpacityType,
        // 插入菜单 - 3D字编辑面板 - 循环&播放一次
        InsertMenu_3DTextEditMenu_ChangeRepeatType,
        // 插入菜单 - 3D字编辑面板 - 编辑文字内容
        InsertMenu_3DTextEditMenu_EditText,
        // 插入菜单 - 3D字编辑面板 - 调整字体大小
        InsertMenu_3DTextEditMenu_ChangeTextSize,
        // 插入菜单 - 3D字编辑面板 - 应用当前字体设置到原模型上
        InsertMenu_3DTextEditMenu_ApplyTextSet,
        // 插入菜单 - 3D字编辑面板 - 关闭
        InsertMenu_3DTextEditMenu_Close,
        // 插入菜单 - 3D字编辑面板 - 撤销与重做
        InsertMenu_3DTextEditMenu_UndoRedo,
        // 插入菜单 - 3D字编辑面板 - 播放模式 、编辑模式
        InsertMenu_3DTextEditMenu_PlayMode,

        // 插入菜单 - 插入-电子表格
        InsertMenu_InsertSheet,
        // 插入菜单 - 插入-公式纯技能
        InsertMenu_InsertFormula,
        
        // 主舞台区域 - 视图切换
        MainStageArea_SwitchView,
        // 主舞台区域 - 移动对象
        MainStageArea_MoveItem,
        // 主舞台区域 - 旋转对象（X）
        MainStageArea_RoteteItemByX,
        // 主舞台区域 - 旋转对象（Y）
        MainStageArea_RoteteItemByY,
        // 主舞台区域 - 旋转对象（Z）
        MainStageArea_RoteteItemByZ,
        // 主舞台区域 - 调整对象距离
        MainStageArea_AdjustItemDistance,


        // 标题栏 - 保存
        SoftwareTitle_Save,
        // 标题栏 - 更多
        SoftwareTitle_SaveMore,
        // 标题栏 - 更多 - 保存
        SoftwareTitle_SaveMore_Save,
        // 标题栏 - 更多 - 另存为
        SoftwareTitle_SaveMore_SaveAs,
        // 标题栏 - 撤销
        SoftwareTitle_Undo,
        // 标题栏 - 恢复
        SoftwareTitle_Redo,
        // 标题栏-播放-按钮
        SoftwareTitle_Play,
        // 开始菜单栏 - 从头播放
        StartMenuBar_PlayBegin,
        /// <summary>
        /// This member has no comment. It takes the value of StartMenuBar_PlayBegin plus one, so it
        /// must stay directly after that member.
        /// </summary>
        StartMenuBar_PlayNow,
        // 更多播放 - 从头播放
        StartMenuBar_MorePlayBegin,
        /// <summary>
        /// This is StartMenuBar_MorePlayBegin plus one. The comment above
        /// StartMenuBar_MorePlayBegin covers only that line, not this one.
        /// </summary>
        StartMenuBar_MorePlayNow,
        /// <summary>
        /// From here to SoftwareBottomFunction_ScaleControl_Default the members carry no comments.
        /// Each is still numbered by its position in this run, so the order of the run is part of
        /// the data format.
        /// </summary>
        Mobile_PlayBegin,
        Mobile_PlayNow,
        MobileWechat_Play,
        /// <summary>
        /// The title bar file actions continue the same numbering after the mobile playback
        /// members. Moving them up next to the other SoftwareTitle members would change their
        /// values.
        /// </summary>
        SoftwareTitle_OpenPPT,
        SoftwareTitle_SwichPPT,
        SoftwareTitle_ClosePPT,
        SoftwareTitle_CreatePPT,
        SoftwareTitle_OnekeyOpen,
        SoftwareTitle_MinWindow,
        SoftwareTitle_MaxWindow,
        /// <summary>
        /// The bottom bar members sit here rather than beside SoftwareBottomFunction_NoteClick
        /// further down. Their numbers depend on this position, not on the shared name prefix.
        /// </summary>
        SoftwareBottomFunction_StartPlay,
        SoftwareBottomFunction_ScaleControl_Shrink,
        SoftwareBottomFunction_ScaleControl_Enlarge,
        SoftwareBottomFunction_ScaleControl_Default,

       
        // 开始菜单栏 - 主题场景 -  效果预览
        StartMenuBar_Themescene_WholePreview,
        // 开始菜单栏 - 主题场景 -  预览点击
        StartMenuBar_Themescene_Preview,
        // 开始菜单栏 - 主题场景 -  预览播放
        StartMenuBar_Themescene_Preview_Play,
        // 开始菜单栏 - 主题场景 -  预览详情点击
        StartMenuBar_Themescene_Detail,
        // 开始菜单栏 - 主题场景 -  预览详情左点击
        StartMenuBar_Themescene_Detail_Left,
        // 开始菜单栏 - 主题场景 -  预览详情右点击
        StartMenuBar_Themescene_Detail_Right,
        // 开始菜单栏 - 主题场景 -  应用点击
        StartMenuBar_Themescene_Apply,
        // 开始菜单栏 - 主题场景 - 退出当前对话框
        StartMenuBar_Themescene_Exit,
        // 开始菜单栏 - 主题场景 - 标签收起/展开
        StartMenuBar_Themescene_TagDown,
        // 开始菜单栏 - 主题场景- 上页、下页、当前页翻页
        StartMenuBar_Themescene_PageSwitch,
        // 开始菜单栏 - 主题场景 - 标签切换
        StartMenuBar_Themescene_TagSwitch,
        // 开始菜单栏 - 主题场景 - 线上搜索
        StartMenuBar_Themescene_Search,
        // 开始菜单栏 - 主题场景 - 线上下载
        StartMenuBar_Themescene_Download,
        // 背景主题色变更
        Background_Change,
        // 背景-应用到当前页
        Background_Change_Apply,
        // 背景-应用到所有页
        Background_Change_ApplyAll,
        // 背景-关闭
        Background_Change_Close,
        
       
        // 动画设置 - 搜索关键字-输入框
        ThransitionSet_Search,
        // 动画设置 - 所有动画
        ThransitionSet_All,
        // 动画设置 - 镜头动作
        ThransitionSet_CameraMotion,
        // 动画设置 - 平滑减速
        ThransitionSet_SmoothCohesion,
        // 动画设置-动画顺序-正序开始
        ThransitionSet_Type_Forward,
        // 动画设置-动画顺序-逆序开始
        ThransitionSet_Type_Reverse,
        // 动画设置 - 预览播放
        ThransitionSet_Preview,
        // 动画设置 - 应用当前页
        ThransitionSet_ApplyOne,
        // 动画设置 - 应用所有页
        ThransitionSet_ApplyAll,
        // 动画设置 - 关闭
        ThransitionSet_Close,

        // 左边缩略图栏 - 页面选中
        ThumbnailsBar_Select,
        // 左边缩略图栏 - 切换上一页/下一页
        ThumbnailsBar_Transition_Change,
        // 左边缩略图栏 - ppt文件内展开
        ThumbnailsBar_Expand,
        // 左边缩略图栏 - ppt文件内收起
        ThumbnailsBar_Collapse,
        // 左边缩略图栏 - 右键菜单 - 新建
        ThumbnailsBar_NewSlide,
        // 左边缩略图栏 - 右键菜单 - 复制
        ThumbnailsBar_CopySlide,
        // 左边缩略图栏 - 右键菜单 - 剪切
        ThumbnailsBar_CutSlide,
        // 左边缩略图栏 - 右键菜单 - 粘贴
        ThumbnailsBar_PasteSlide,
        // 左边缩略图栏 - 右键菜单 - 删除
        ThumbnailsBar_DeleteSlide,
        // 左边缩略图栏 - 右键菜单 - 执行重新排序
        ThumbnailsBar_Reorder,
        // 左边缩略图栏 - 右键菜单 - 切换版心大小
        ThumbnailsBar_DimensionsChange,
        // 左边缩略图栏 - 右键菜单 - 添加新页面
        ThumbnailsBar_AddNewPage,


        // 播放器、播放模式下面的控制UI
        Play_PrevPage,
        /// <summary>
        /// The playback control members follow Play_PrevPage in this order. Play_NextPage is
        /// Play_PrevPage plus one, and the run ends with Play_Exit.
        /// </summary>
        Play_NextPage,
        Play_SwitchPage,
        Play_OpenPanel,
        Play_ShrinkPanel,
        /// <summary>
        /// Play_SwitchNextPage and Play_SwitchPrevPage have their own values, separate from
        /// Play_NextPage and Play_PrevPage. Merging them would shift everything after this point.
        /// </summary>
        Play_SwitchNextPage,
        Play_SwitchPrevPage,
        Play_OpenMenu,
        Play_CloseMenu,
        Play_Menu_Copy,
        Play_Menu_Delete,
        Play_Video_Play,
        Play_Video_FullPlay,
        Play_Video_ExitFull,
        Play_Audio_Play,
        Play_Exit,


        // 教育版UI界面
        // 更新
        Update_Check,
        /// <summary>
        /// The update flow members count on from Update_Check in the listed order. Update_Exit
        /// further down is a separate member with its own position, not part of this run.
        /// </summary>
        Update_BeginDownload,
        Update_DownloadFinish,
        Update_BeginCover,
        Update_CoverFinish,
        Update_Cancel,
        Update_ProcessClose,


        // Logo菜单
        LogoMenu,
        /// <summary>
        /// LogoMenu_OpenFile is LogoMenu plus one. The Logo menu file actions added later,
        /// LogoMenu_NewFile and the members after it, sit far below this and are numbered from
        /// there.
        /// </summary>
        LogoMenu_OpenFile,

        // 通用设置
        LogoMenu_GeneralSet,
        
        // 基础设置
        LogoMenu_GeneralSet_BasicSet,
        // 基础设置 - 选中即显示
        LogoMenu_GeneralSet_BasicSet_SelectShow,
        // 基础设置 - 选择即显示-关闭
        LogoMenu_GeneralSet_BasicSet_SelectShow_Close,
        // 基础设置 - 设置默认打开程序至品软教育版
        LogoMenu_GeneralSet_BasicSet_DefaultOpenExe,
        // 基础设置 - 默认打开程序状态 - 关闭
        LogoMenu_GeneralSet_BasicSet_DefaultOpenExe_Close,
        // 基础设置 - 右键显示更多视图
        LogoMenu_GeneralSet_BasicSet_RightShow,
        // 基础设置 - 右键显示更多视图 - 关闭
        LogoMenu_GeneralSet_BasicSet_RightShow_Close,

        // 下载设置
        LogoMenu_GeneralSet_DownloadSet,
        // 下载设置 - 清除资源缓存
        LogoMenu_GeneralSet_DownloadSet_ClearCache,
       
        // 语言设置
        LogoMenu_GeneralSet_LanguageSet,
        // 语言设置 - 选中语言
        LogoMenu_GeneralSet_LanguageSet_Select,

        // 更新日志
        LogoMenu_UpdateLog,
        // 关于我们
        LogoMenu_AboutUs,
        // 关于我们 - 日志上传
        LogoMenu_AboutUs_UploadLog,
        // 关于我们 - 关闭
        LogoMenu_AboutUs_Close,

        // 性能检测
        LogoMenu_PerformanceCheck,

        // 基础设置 -打开快捷键
        LogoMenu_GeneralSet_BasicSet_OpenShortcut,
        // 基础设置 -打开快捷键 - 关闭
        LogoMenu_GeneralSet_BasicSet_OpenShortcut_Close,

         // 流畅度设置
        LogoMenu_GeneralSet_FluencySet,
        // 流畅度设置 - 选择
        LogoMenu_GeneralSet_FluencySet_Select,

        // 标题栏任务栏
        SoftwareTaskBar_RestoreWindow,

        // 动画面板
        // 动画页签点击
        ActionPanel_TabClick,
        // 动画-点击动画
        ActionPanel_ActionItemClick,
        // 动画-打开下拉列表
        ActionPanel_OpenDropDownList,
        // 动画-切换到下一个动画
        ActionPanel_SwitchNextPageAction,
        // 动画-切换到上一个动画
        ActionPanel_SwitchLastPageAction,

        // 动画-下拉列表-应用到所有页面
        ActionPane_Dropdown_ApplyAction,

        // 动画效果
        ActionEffect,
        // 文字-向右移动
        ActionEffect_Text_MoveRight,
        // 文字-向上移动
        ActionEffect_Text_MoveUp,
        // 文字-顺时针
        ActionEffect_Text_MoveCW,
        // 文字-向左移动
        ActionEffect_Text_MoveLeft,
        // 文字-向下移动
        ActionEffect_Text_MoveDown,
        // 文字-逆时针
        ActionEffect_Text_MoveACW,
        // 微
        ActionEffect_Text_EffectTiny,
        // 中
        ActionEffect_Text_EffectMiddle,
        // 强
        ActionEffect_Text_EffectStrong,
        // 顺/逆时针90度
        ActionEffect_Text_HalfRotate,
        // 顺/顺/逆/逆时针360度
        ActionEffect_Text_Rotate,
        // 等速
        ActionEffect_Text_Constant,
        // 视野中心
        ActionEffect_Text_ViewCenter,
        // 和对象中心
        ActionEffect_Text_ObjCenter,
        // 执行一次
        ActionEffect_Text_Once,
        // 执行两次
        ActionEffect_Text_Twice,

        // 添加动作
        AddActionClick,
        // 添加动作-选择动作
        AddAction_SelectAction,
        // 删除动作
        DeleteActionClick,
        // 清除动作
        ClearActionClick,

        // 打开新动作窗口
        OpenActionWindow,

        // 动作窗口-播放
        ActionWindow_Play,
        // 动作窗口-预览动作
        ActionWindow_PreviewAction,
        // 动作窗口-停止预览动作
        ActionWindow_StopPreviewAction,
        // 动作窗口-更多选项
        ActionWindow_Morechoice,
        // 动作窗口-更多选项-删除动作
        ActionWindow_Morechoice_DeleteAction,
        // 动作窗口-关闭
        ActionWindow_Close,

        // 动画栏-配置开始方式-点击开始
        ActionPanel_ConfigureStartway_ClickStart,
        // 动画栏-配置开始方式-从上一项开始
        ActionPanel_ConfigureStartway_StartWhenPrevious,
        // 动画栏-配置开始方式-从上一项之后开始
        ActionPanel_ConfigureStartway_StartAfterPrevious,
        // 动画栏-配置动画速度-非常非常慢
        ActionPanel_ConfigureSpeed_VeryVerySlow,
        // 动画栏-配置动画速度-非常慢
        ActionPanel_ConfigureSpeed_VerySlow,
        // 动画栏-配置动画速度-有点慢
        ActionPanel_ConfigureSpeed_LittleSlow,
        // 动画栏-配置动画速度-慢
        ActionPanel_ConfigureSpeed_Slow,
        // 动画栏-配置动画速度-中速
        ActionPanel_ConfigureSpeed_Normal,
        // 动画栏-配置动画速度-快
        ActionPanel_ConfigureSpeed_Fast,
        // 动画栏-配置动画速度-非常快
        ActionPanel_ConfigureSpeed_VeryFast,
        // 配置动画声音-无音乐
        ActionPanel_ConfigureSoundType_None,
        // 配置动画声音-爆炸
        ActionPanel_ConfigureSoundType_Explode,
        // 配置动画声音-吸尘器
        ActionPanel_ConfigureSoundType_Suction,
        // 配置动画声音-锤击打
        ActionPanel_ConfigureSoundType_Hammer,
        // 配置动画声音-其他声音
        ActionPanel_ConfigureSoundType_Other,
        // 动画栏-动画排序-上移一层
        ActionPanel_ActionRank_MoveForward,
        // 动画栏-动画排序-下移一层
        ActionPanel_ActionRank_MoveBack,
        // 当前动画时间轴-预览动画按钮
        ActionPanel_PreviewAction,


        #region 各种快捷操作

        // 资源对象操作类
        // 1.方向键移动对象
        ShortCut_Resource_DirectionKey,
        // 2.Ctrl + 方向键微调对象
        ShortCut_Resource_CtrlDirectionKey,
        // 3.Shift + 等比缩放对象
        ShortCut_Resource_ShiftDrag,
        // 4.Ctrl + 中心缩放对象
        ShortCut_Resource_CtrlDrag,
        // 5.Ctrl + Shift + 对象绕底面中心等比缩放
        ShortCut_Resource_CtrlShiftDrag,
        // 6.Alt + 方向键旋转对象
        ShortCut_Resource_AltDirectionKey,
        // 7.Alt + Ctrl + 方向键旋转对象细节
        ShortCut_Resource_AltCtrlDirectionKey,
        // 8.Ctrl + Tab切换选中对象
        ShortCut_Resource_CtrlTab,
        // 9.拖动对象角落按钮进行旋转
        ShortCut_Resource_DragItemCorner,
        // 10.Shift + 方向键移动对象-慢
        ShortCut_Resource_ShiftlDirectionKey,
        // 11.Ctrl + Shift + 方向键移动对象-快
        ShortCut_Resource_CtrlShiftlDirectionKey,




        // 软件
        // 1.Ctrl+O 打开PPT
        ShortcutKey_Ctrl_O,
        // 2.Ctrl+N 新建PPT
        ShortcutKey_Ctrl_N,
        // 3.Ctrl+S 保存PPT
        ShortcutKey_Ctrl_S,
        // 4.Ctrl+Shift+S/F12 另存为PPT
        ShortcutKey_CtrlShiftS_F12,
        // 5.Ctrl+Z 撤销
        ShortcutKey_Ctrl_Z,
        // 6.Ctrl+Y 恢复
        ShortcutKey_Ctrl_Y,
        // 7.Ctrl+C 复制
        ShortcutKey_Ctrl_C,
        // 8.Ctrl+V 贴粘
        ShortcutKey_Ctrl_V,
        // 9.Ctrl+X 剪切
        ShortcutKey_Ctrl_X,
        // 10.Ctrl+M 新建页面
        ShortcutKey_Ctrl_M,
        // 11.F5 开始播放
        ShortcutKey_F5,
       // 12.Shift+F5 从头开始播放
       ShortcutKey_ShiftF5,
        // 13.Ctrl+上下方向键 切换页面
        ShortcutKey_Ctrl_UpDown,
        // 14.Ctrl+滚轮向上 放大缩略图
        ShortcutKey_Ctrl_ScrollUp,
        // 15.Ctrl+滚轮向下 缩小缩略图
        ShortcutKey_Ctrl_ScrollDown,

        // 播放器快捷键
        // 1.下一页或下一个动画，Enter或 Space空格键或 Page Down翻页键
        ShortcutKey_Next_PageOrAnimation,
        // 2.上一页或上一个动画，Backspace键 或 Page Up翻页键
        ShortcutKey_Prev_PageOrAnimation,
        // 3.跳到某页，数字键+Enter
        ShortcutKey_TurnToPage,

        // 文字
        // 1.Shift+方向键 选择字符
        ShortcutKey_Shift_Right,
        /// <summary>
        /// This member is ShortcutKey_Shift_Right plus one. The numbered comment above these two
        /// members applies to the pair.
        /// </summary>
        ShortcutKey_Shift_Left,
        // 2.Ctrl+Shift+方向键 选择多个字符
        ShortcutKey_CtrlShift_Right,
        /// <summary>
        /// This member is ShortcutKey_CtrlShift_Right plus one, and it shares the numbered comment
        /// above the pair.
        /// </summary>
        ShortcutKey_CtrlShift_Left,
        // 3.Shift+上下方向键 按行选择
        ShortcutKey_Shift_UpDown,
        // 4.Esc 退出文字编辑状态
        ShortcutKey_Text_Esc,
        // 5.Enter 换行
        ShortcutKey_Text_Enter,
        // 6.Ctrl+A 全选文字
        ShortcutKey_Text_Ctrl_A,
        // 7.双击 选中文本块
        ShortcutKey_Text_DoubleClick,
        // 8.左方向键 光标前移1位
        ShortcutKey_Left,
        // 9.右方向键 光标后移1位
        ShortcutKey_Right,
        // 10.上方向键 光标前移1行
        ShortcutKey_Up,
        // 11.下方向键 光标后移1行
        ShortcutKey_Down,
        // 12.Ctrl+左方向键 光标前移1个单词
        ShortcutKey_Ctrl_Left,
        // 13.Ctrl+右方向键 光标后移1个单词
        ShortcutKey_Ctrl_Right,
        // 14.End 光标移到行尾
        ShortcutKey_End,
        // 15.Home 光标移到行首
        ShortcutKey_Home,
       // 16.Ctrl+上方向键 光标前移1个段落
       ShortcutKey_Ctrl_Up,
        // 17.Ctrl+下方向键 光标后移1个段落
        ShortcutKey_Ctrl_Down,
        // 18.Ctrl+End 光标移到最后一个文本位置
        ShortcutKey_Ctrl_End,
        // 19.Ctrl+Home 光标移到第1个文本位置
        ShortcutKey_Ctrl_Home,
        // 20.Backspace 向前删除1位
        ShortcutKey_Backspace,
        // 21.Ctrl+Backspace 向前删除单词
        ShortcutKey_Ctrl_Backspace,
        // 22.Delete 向后删除1位
        ShortcutKey_Delete,
        // 23.Ctrl+Delete 向后删除1个单词
        ShortcutKey_Ctrl_Delete,

        // 资源对象
        // 1.Ctrl+A 选中页面所有资源对象（编辑状态直接选择页面中的资源）
        ShortcutKey_Ctrl_A_Object,
        // 24.Ctrl+A 全选页面（选择对象的情况下按Esc可以退出选择页面）
        ShortcutKey_Ctrl_A_Page,
        // 3.Shift+F3 下一个资源样式
        ShortcutKey_Shift_F3,
        
        // 3.Ctrl+B 文本加粗
        ShortcutKey_Ctrl_B,
        // 4.Ctrl+U 文本添加下划线
        ShortcutKey_Ctrl_U,
        // 5.Ctrl+I 文字添加阴影
        ShortcutKey_Ctrl_I,
        // 6.Ctrl+= 下标
        ShortcutKey_Ctrl_Equals,
        // 7.Ctrl+SHIFT+ +上标
        ShortcutKey_Ctrl_Shift_Add,
        // 8.Ctrl+SPACE 清除格式
        ShortcutKey_Ctrl_Space,
        // 9.Ctrl+K 插入超链接
        ShortcutKey_Ctrl_K,
        // 10.Ctrl+E 插入对象
        ShortcutKey_Ctrl_E,
        // 11.Ctrl+J 左右对齐
        ShortcutKey_Ctrl_J,
        // 12.Ctrl+L 左对齐
        ShortcutKey_Ctrl_L,
        // 13.Ctrl+R 右对齐
        ShortcutKey_Ctrl_R,
        // 14.Ctrl+SHIFT+>增大文本
        ShortcutKey_Ctrl_Add_WordSize,
        // 14.Ctrl+SHIFT+<缩小文本
        ShortcutKey_Ctrl_Min_WordSize,

        #endregion



        // 左侧笔记按钮
        SoftwareBottomFunction_NoteClick,
        // 笔记面板-调整窗口位置大小
        SoftwareBottomFunction_Note_AdjustWindowLocationAndSize,
        // 笔记面板-恢复默认大小
        SoftwareBottomFunction_Note_RebackDefaultSize,
        // 笔记面板的菜单操作栏
        SoftwareBottomFunction_NoteMenuPanelClick,
        // 隐藏笔记面板
        SoftwareBottomFunction_ShowOrHideNotePanel,
        // 笔记面板-删除单条笔记
        SoftwareBottomFunction_Note_DeleteNote,

        // 笔记删除提醒-确认
        SoftwareBottomFunction_Note_DeleteNote_Confirm,
        // 笔记删除提醒-取消
        SoftwareBottomFunction_Note_DeleteNote_Cancel,

        // 笔记面板-删除所有笔记
        SoftwareBottomFunction_Note_DeleteAllNote,
        // 删除所有笔记-确认
        SoftwareBottomFunction_Note_DeleteAllNote_Confirm,
        // 删除所有笔记-取消
        SoftwareBottomFunction_Note_DeleteAllNote_Cancel,

        // 修改笔记编辑框内容
        SoftwareBottomFunction_Note_EditNote,


        // 通用-更多视图操作
        // 搜索关键字检索
        ShowMoreViewFunction_Search,
        // 清空关键字
        ShowMoreViewFunction_Search_Clear,

        //3DType 预设
        ShowMoreViewFunction_3D_Type,

        // 更多视图界面-关闭
        ShowMoreViewFunction_Close,

         // 下载资源
        ShowMoreViewFunction_DownloadResource,
        // 插入资源
        ShowMoreViewFunction_Insert,
        // 预览动画
        ShowMoreViewFunction_Preview,

        // 预览界面-前往预览前一个资源
        ShowMoreViewFunction_Previous_Page,
        // 预览界面-前往预览后一个资源
        ShowMoreViewFunction_Next_Page,
        // 预览界面-切换前往预览起始资源
        ShowMoreViewFunction_First_Page,
        // 预览界面-切换到最后一个资源
        ShowMoreViewFunction_Last_Page,

        // 3D预设插入
        ShowMoreViewFunction_3DLocalInsert,


        // 3D预览模块
        // 前往上一个资源
        ThreeDPreviewFunction_Previous,
        // 前往下一个资源
        ThreeDPreviewFunction_Next,

        // 插入
        ThreeDPreviewFunction_Insert,
        // 直接下载该资源
        ThreeDPreviewFunction_DownloadResource,

       // 预览
        ThreeDPreviewFunction_Play,
        // 关闭
        ThreeDPreviewFunction_Close,

        // 上一个预设组
        ThreeDPreviewFunction_Previous_Group,
        // 下一个预设组
        ThreeDPreviewFunction_Next_Group,
        // 摇摆
        ThreeDPreviewFunction_Init_Location,


        // 隐藏操作提示
        ThreeDPreviewFunction_Hide_OperateView,
        // 重新打开操作窗口
        ThreeDPreviewFunction_Show_OperateView,
        /// <summary>
        /// This member has no comment. It is ThreeDPreviewFunction_Show_OperateView plus one.
        /// </summary>
        ThreeDPreviewFunction_Select_Resource,

    

         // 导入模型-提示点击确定
        ImportModelFunction_DlgModelAlert_Sure,

        // 导入模型-提示点击关闭
        ImportModelFunction_DlgModelAlert_Close,

        // 右击界面放映
        RightKey_PlayPPT,

        // 放映模式-顶部任务栏鼠标经过停留
        Player_MainTitlePanel_Hover,

        // 放映模式-放映结束，点击重新播放
        PlayMode_End_Replay,


        #region 场景相关操作

        // 场景预览对话框 - 预览 - 缩略图点击
        Scene_DlgScenePreview_Preview_Thumbnail,

        // 场景预览对话框 - 检索 - 清除关键字输入框按钮
        Scene_DlgScenePreview_Search_Clean,

        // 场景预览对话框 - 标签 - 全部 按钮
        Scene_DlgScenePreview_Tag_All,
        // 场景预览对话框 - 标签 - 分类 按钮
        Scene_DlgScenePreview_Tag_Category,
        // 场景预览对话框 - 标签 - 其他 按钮
        Scene_DlgScenePreview_Tag_Other,
        // 场景预览对话框 - 标签 - 打开页面 按钮
        Scene_DlgScenePreview_Tag_Open,
        // 场景预览对话框 - 标签 - 收起页面 按钮
        Scene_DlgScenePreview_Tag_Close,

        // 场景预览对话框 - 筛选 - 已下载选项
        Scene_DlgScenePreview_Filter_Downloaded,

        // 场景预览对话框 - 翻页控制 - 编辑输入框点击按钮
        Scene_DlgScenePreview_PageControl_ClickEditorBox,
        // 场景预览对话框 - 翻页控制 - 跳转至 按钮
        Scene_DlgScenePreview_PageControl_JumpTo,
        // 场景预览对话框 - 翻页控制 - 上一页 按钮
        Scene_DlgScenePreview_PageControl_Previous,
        // 场景预览对话框 - 翻页控制 - 第一页 按钮
        Scene_DlgScenePreview_PageControl_First,
        // 场景预览对话框 - 翻页控制 - 下一页 按钮
        Scene_DlgScenePreview_PageControl_Next,
        // 场景预览对话框 - 翻页控制 - 最后一页 按钮
        Scene_DlgScenePreview_PageControl_Last,

        // 场景预览对话框 - 操作详情区 - 大图区域拖拽效果图 - 左
        Scene_DlgScenePreview_Operate_Detail_BigImage_LeftDrag,
        // 场景预览对话框 - 操作详情区 - 大图区域拖拽效果图 - 右
        Scene_DlgScenePreview_Operate_Detail_BigImage_RightDrag,
        // 场景预览对话框 - 操作详情区 - 选择小图预览
        Scene_DlgScenePreview_Operate_Detail_SelectThumbnail,

        // 场景预览对话框 - 取消应用
        Scene_DlgScenePreview_CancelApply,
        // 场景预览对话框 - 重新应用
        Scene_DlgScenePreview_ApplyReconnect,

        // 场景预览对话框 - 排序下拉栏 - 点击下拉按钮
        Scene_DlgScenePreview_Sort_ClickDropDown,
        // 场景预览对话框 - 排序下拉栏 - 综合排序
        Scene_DlgScenePreview_Sort_Comprehensive,
        // 场景预览对话框 - 排序下拉栏 - 按热度排序
        Scene_DlgScenePreview_Sort_Hot,
        // 场景预览对话框 - 排序下拉栏 - 按更新时间排序
        Scene_DlgScenePreview_Sort_UpdateTime,

        // 场景更新对话框 - 预览更新
        Scene_DlgSceneUpdate_Previous,
        // 场景更新对话框 - 下一页更新
        Scene_DlgSceneUpdate_Next,
        // 场景更新对话框 - 跳过更新
        Scene_DlgSceneUpdate_Skip,
        // 场景更新对话框 - 确认更新
        Scene_DlgSceneUpdate_Comfirm,


        #endregion


        #region 新播放入口相关

        // 播放入口-从头播放点击
        PlayEntrance_PlayBegin_Click,
        // 播放入口-从此页播放点击
        PlayEntrance_PlayCurrent_Click,
        // 播放入口-启用播放器模式开关
        PlayEntrance_UsePresenterMode_Set,
        // 播放入口-当前页隐藏点击
        PlayEntrance_HidePage_Click,
        // 播放入口-手机连接点击
        PlayEntrance_MobileConnect_Click,

        // 播放模式-播放器模式-中键区域点击翻页
        Presenter_MiddleButton_SwichPage,
        // 播放模式-播放器模式-底部缩略图列表点击翻页
        Presenter_BottomThumb_Click,
        // 播放模式-播放器模式-小图预览点击翻页
        Presenter_SmallImage_Click,
        // 播放模式-播放器模式-大图预览点击翻页
        Presenter_BigImage_Click,

        //播放入口-选择指定的播放窗口显示在那个屏幕上
        PlayEntrance_ChooseDisplay,

        // 播放器模式-黑屏状态
        PresenterWindow_BlackScreen,
        // 播放器模式-切换播放显示器
        PresenterWindow_SwichDisplay,
        // 播放器模式-显示/隐藏任务栏
        PresenterWindow_ShowHideTaskBar,
        // 播放器模式-计时器的开始和停止
        PresenterWindow_StartPauseTimer,
        // 播放器模式-重新计时计数器
        PresenterWindow_ReClock,
        // 播放器模式-放大备注文字
        PresenterWindow_EnlargeRemarkTextSize,
        // 播放器模式-缩小备注文字
        PresenterWindow_ShrinkRemarkTextSize,




        #endregion


        #region 最近文件

        //打开按钮
        RecentlyFile_OpenFile,

        //右键按钮
        RecentlyFile_RightClick,

        //右键，播放
        RecentlyFile_Play,

        //右键，固定到列表
        RecentlyFile_FixedToList,

        //右键，取消固定
        RecentlyFile_CancleFixed,

        //右键，从列表删除 
        RecentlyFile_DeleteFromList,

        //右键，清除全部记录
        RecentlyFile_ClearAllRecord,

        //右键，打开文件所在目录
        RecentlyFile_OpenFileWhereIs,

        //右键，查看文件备份
        RecentlyFile_CheckBackup,

        //右键，恢复
        RecentlyFile_Restore,

        //右键，刷新
        RecentlyFile_Refresh,

        //右键，清除无用记录
        RecentlyFile_ClearAllUselessRecords,



        #endregion


        #region 文档安全相关
    
        //打开时，软件崩溃
        Software_Crashes,

        //更新-退出
        Update_Exit,

        #endregion




        #region 备份恢复相关

        /// <summary>
        /// Here the member comments sit at the end of each line instead of above it. Numbering
        /// still follows declaration order only: Backup_Open is one more than Update_Exit.
        /// </summary>
        Backup_Open,//备份恢复-打开
        /// <summary>
        /// The meaning of each backup member is given only by its trailing comment. The number does
        /// not depend on that comment, so editing the comment text is harmless.
        /// </summary>
        Backup_Abnormal_Restore,//文件异常关闭-详情-恢复
        Backup_Abnormal_Progress_Cancle,//文件异常关闭-详情-取消恢复备份中的文件
        Backup_Abnormal_Notify_Restore,//文件恢复-恢复
        Backup_Abnormal_Notify_Cancle,//文件恢复-取消
        Backup_Abnormal_Notify_Yes,//文件异常-打开-打开备份文件
        Backup_Abnormal_Notify_No,//文件异常-打开-打不开备份文件
        Backup_List_Module,//备份恢复-查看-进入列表
        Backup_List_Restore,//备份列表-恢复
        Backup_List_Delete,//备份列表-删除
        Backup_List_Delete_Yes,//备份列表-删除-确认
        Backup_List_Delete_No,//备份列表-删除-取消
        /// <summary>
        /// The list actions follow the order Backup_List_Module to Backup_List_Batch_Restore. Their
        /// positions fix their recorded numbers.
        /// </summary>
        Backup_List_Full_Selected,//备份列表-全选
        Backup_List_Batch_delete,//备份列表-批量删除
        Backup_List_Batch_Restore,//备份列表-批量恢复
        Backup_Detail_Module,//备份恢复-详情页
        Backup_Detail_delete,//备份详情-删除
        Backup_Detail_Restore,//备份详情-恢复
        Backup_Search,//备份恢复-搜索
        Backup_Setting,//备份恢复-设置
        Backup_Setting_EnableBackup,//备份恢复-设置-启动备份开关
        Backup_Setting_Back,//备份恢复-设置-返回
        /// <summary>
        /// Backup_Close ends the backup run. The first member of the transition region,
        /// Switch_Click, is this value plus one.
        /// </summary>
        Backup_Close,//备份恢复-关闭





        #endregion



        #region 切换效果模块

        //切换效果-入口按钮
        Switch_Click,

        //切换效果 - 预览效果下拉选项
        Switch_Preview_Effect,

        //切换效果 - 预览效果下拉选项 - 擦除
        Switch_Preview_Effect_Drown,

        //切换效果 - 预览效果下拉选项 - 正序进入
        Switch_Preview_Effect_Positive,

        //切换效果 - 预览效果下拉选项 - 逆序进入
        Switch_Preview_Effect_Reverse,

        //切换效果-切换效果按钮
        Switch_Effect_Click,

        //切换效果-更多效果按钮
        Switch_More_Effect_Click,

        //切换效果-效果选项一级按钮
        Switch_Effect_Option_Click,

        //切换效果-标签按钮
        Switch_Effect_Option_Tag,

        //切换效果-设置-切换时间
        Switch_Effect_Time_Setting,

        //切换效果-设置-切换音效设置
        Switch_Effect_Sound_Setting,

        //切换效果-设置-PPT比例按钮
        Switch_Effect_PPT_Ratio_Click,

        //切换效果-设置-PPT比例选项
        Switch_Effect_PPT_Ratio_Options,

        //切换效果-设置-恢复默认按钮
        Switch_Effect_Restore_Default,

        //切换效果-设置-取消恢复默认
        Switch_Effect_Restore_Cancle,

        //切换效果-设置-确认恢复默认
        Switch_Effect_Restore_Sure,

        //切换效果-底部应用到所有
        Switch_Effect_Apply_All,


        //效果ID - 序号1-1
        option_effect001001,

        //效果ID - 序号1- 2
        option_effect001002,

        //效果ID - 序号2-1
        option_effect002001,

        //效果ID - 序号2 -2
        option_effect002002,

        //效果ID - 序号2 - 3
        option_effect002003,

        //效果ID - 序号2 - 4
        option_effect002004,

        //效果ID - 序号2 - 5
        option_effect002005,

        //效果ID - 序号2-6
        option_effect002006,

        //效果ID - 序号2-7
        option_effect002007,

        //效果ID - 序号2 - 8
        option_effect002008,

        //效果ID - 序号2-9
        option_effect002009,

        //效果ID - 序号2 - 10
        option_effect002010,




        #endregion


        #region 2020年最新统计（用 来自：app）

        /// <summary>
        /// These members sit in their own region after the effect ID members. Their values continue
        /// on from option_effect002010, so each one is a later number than every effect ID.
        /// </summary>
        MenuPanel_InsertMenu_Click,
        TextMenu_ArtTextSet,
        Play_ConnectPhone,
        SoftwareTitle_ActivityCenter,
        SoftwareTitle_PhoneTransmit,
        /// <summary>
        /// TextMenu_InsertText has its own value, separate from InsertMenu_TextClick and
        /// StartMenu_TextClick. They record different entry points.
        /// </summary>
        TextMenu_InsertText,

        #endregion


        #region 2020年新增统计播学教育版内容
        // 插入菜单 - 图片资源编辑面板 - 图片裁剪
        ImageEditPanel_ImageCut,

        /// <summary>
        /// The Logo menu file actions are numbered after ImageEditPanel_ImageCut. They do not come
        /// after LogoMenu_OpenFile, even though they share the same prefix.
        /// </summary>
        LogoMenu_NewFile,//播学教育版 - Logo菜单 - 新建文件
        LogoMenu_SaveFile,//播学教育版 - Logo菜单 - 保存文件
        LogoMenu_SaveAsFile,//播学教育版 - Logo菜单 - 另存为文件


        /// <summary>
        /// The right-click item actions continue the sequence here. They are kept apart from the
        /// MainStageArea members higher up, whose numbers are fixed by their own position.
        /// </summary>
        MainStageArea_ItemRightKey_ResetRotate,//形状右键 - 摆正形状
        MainStageArea_ItemRightKey_DefineAcion,//形状右键 - 自定义动作
        MainStageArea_ItemRightKey_Hyperlink,//形状右键 - 超链接至PPT

        /// <summary>
        /// The video recording members form one long run, and each member's number is its offset
        /// from VideoRecord_NormalVideo. For example, VideoRecord_NormalVideo_Close is
        /// VideoRecord_NormalVideo plus three.
        /// </summary>
        VideoRecord_NormalVideo,//录制视频 - 录制普通视频
        VideoRecord_InteractionsMovie,//录制视频 - 录制互动视频
        VideoRecord_ThreeDInteractionsFile,//录制视频 - 录制3d互动文件
        VideoRecord_NormalVideo_Close,//录制普通视频 - 关闭

        /// <summary>
        /// The duration choice members record only which button was used. The duration itself is
        /// not part of the number.
        /// </summary>
        VideoRecord_NormalVideo_Time_Choice,//录制普通视频 - 录制时长选择
        VideoRecord_NormalVideo_Time_Choice_Confirm,//录制普通视频 - 录制时长选择 - 确定
        VideoRecord_NormalVideo_Time_Choice_Cancel,//录制普通视频 - 录制时长选择 - 取消
        VideoRecord_NormalVideo_Time_ApplyAll,//录制普通视频 - 时长选择 - 应用到所有
        VideoRecord_NormalVideo_RecordType_Auto,//录制普通视频 - 录制方式 - 自动录制
        VideoRecord_NormalVideo_RecordType_Manual,//录制普通视频  - 录制方式 - 手动录制
        VideoRecord_NormalVideo_Export,//录制普通视频 - 导出设置 - 导出视频
        VideoRecord_NormalVideo_HideItemPanel,//录制普通视频 - 隐藏播放动画面板
        VideoRecord_NormalVideo_ShowItemPanel,//录制普通视频 - 打开播放动画面板
        VideoRecord_RecordController_HideDlg,//录制普通视频-点击点按钮
        VideoRecord_RecordController_ShowDlg,//录制普通视频-控制面板-打开控制面板
        VideoRecord_RecordController_Microphone_Disable,//录制普通视频-麦克风禁用
        VideoRecord_RecordController_Microphone_Enable,//录制普通视频-麦克风启用
        VideoRecord_RecordController_Pause,//录制普通视频-控制面板-暂停录制
        VideoRecord_RecordController_Contine,//录制普通视频-控制面板-继续录制
        VideoRecord_RecordController_Stop,//录制普通视频-控制面板-停止录制
        VideoRecord_RecordController_Restart,//录制普通视频-控制面板-重新录制
        VideoRecord_StopRecordDlg_SaveAndExit,//录制普通视频-停止录制面板-保存并退出
        VideoRecord_StopRecordDlg_NoSaveAndExit,//录制普通视频-停止录制面板-暂不保存并退出
        VideoRecord_StopRecordDlg_Close,//录制普通视频-停止录制面板-关闭面板
        VideoRecord_QualitySetting,//录制普通视频-画质设置按钮
        VideoRecord_QualitySetting_Plan_UserDefine,//录制普通视频-选择-自定义方案
        VideoRecord_QualitySetting_Plan_Clearly,//录制普通视频-选择-清晰方案
        VideoRecord_QualitySetting_Plan_Fluency,//录制普通视频-选择-流畅方案
        VideoRecord_QualitySetting_Plan_HighQuality,//录制普通视频-选择-高清方案
        VideoRecord_QualitySetting_Quality_Resolution_Small,//录制普通视频-分辨率-小
        VideoRecord_QualitySetting_Quality_Resolution_Middle,//录制普通视频-分辨率-中
        VideoRecord_QualitySetting_Quality_Resolution_Big,//录制普通视频-分辨率-大
        VideoRecord_QualitySetting_Quality_Kbps_Low,//录制普通视频-视频质量-低
        VideoRecord_QualitySetting_Quality_Kbps_Middle,//录制普通视频-视频质量-中
        VideoRecord_QualitySetting_Quality_Kbps_High,//录制普通视频-视频质量-高
        /// <summary>
        /// The 30 in the trailing comment is only a label. The member's value is its position in
        /// the enum, not a frame count.
        /// </summary>
        VideoRecord_QualitySetting_Quality_Fps_Low,//录制普通视频-帧数-低(30)
        /// <summary>
        /// The 60 in the trailing comment is only a label. This member is
        /// VideoRecord_QualitySetting_Quality_Fps_Low plus one.
        /// </summary>
        VideoRecord_QualitySetting_Quality_Fps_Middle,//录制普通视频-帧数-中(60)
        /// <summary>
        /// The 90 in the trailing comment is only a label. This member is
        /// VideoRecord_QualitySetting_Quality_Fps_Low plus two.
        /// </summary>
        VideoRecord_QualitySetting_Quality_Fps_High,//录制普通视频-帧数-高(90)
        VideoRecord_QualitySetting_Restore,//录制普通视频-画质设置-恢复默认
        VideoRecord_QualitySetting_Back,//录制普通视频-画质设置-返回
        VideoRecord_ExportProgress_Cancel,//录制普通视频-导出进度栏-取消按钮
        VideoRecord_ExportResult_Explorer,//录制普通视频-导出结果栏-打开视频所在位置
        VideoRecord_ExportResult_PlayVideo,//录制普通视频-导出结果栏-播放视频
        VideoRecord_ExportResult_Close,//录制普通视频-导出结果栏-关闭
        VideoRecord_ExportResult_Exit,//录制普通视频-导出结果栏-退出
        VideoRecord_ExportResult_ReExport,//录制普通视频-导出结果栏-重新导出
        VideoRecord_Recording_Sidebar_Stop,//录制普通视频-录制中-侧边栏-点击停止
        VideoRecord_Recording_ThumbnailBar_Hide,//录制普通视频-录制中-缩略图栏-隐藏
        VideoRecord_Recording_ThumbnailBar_Show,//录制普通视频-录制中-缩略图栏-显示
        VideoRecord_Recording_ThumbnailBar_Select,//录制普通视频-录制中-缩略图栏-选择某页
        VideoRecord_Recording_Sidebar_PrePage,//录制普通视频-录制中-侧边栏-上一页
        VideoRecord_Recording_Sidebar_NextPage,//录制普通视频-录制中-侧边栏-下一页
        VideoRecord_Recording_RightKeyMenu,//录制普通视频-录制中-右键菜单
        VideoRecord_Recording_RightKeyMenu_PrePage,//录制普通视频-录制中-右键菜单-上一页
        VideoRecord_Recording_RightKeyMenu_NextPage,//录制普通视频-录制中-右键菜单-下一页
        /// <summary>
        /// This is the last video recording member. DlgTextBack_SelectBack is this value plus one.
        /// </summary>
        VideoRecord_Recording_RightKeyMenu_Stop,//录制普通视频-录制中-右键菜单-停止录制



        /// <summary>
        /// The text background members follow the recording run directly. Blank lines between
        /// groups have no effect on numbering.
        /// </summary>
        DlgTextBack_SelectBack,//文字-文字背景-选择背景
        DlgTextBack_SelectStyleBack,//文字-文字背景-选择样式
        DlgTextBack_ClearTextBack,//文字-文字背景-清除文字背景
        DlgTextBack_CloseBackDlg,//文字-文字背景-关闭背景编辑面板

        /// <summary>
        /// The foreground entry members come before the foreground dialog members. Swapping the two
        /// groups would change the values of both.
        /// </summary>
        Foreground_EntranceClick,//前景-入口按钮
        Foreground_ClearForeground,//前景-清除当前前景
        Foreground_ClearAllForeground,//前景-清除所有前景
        Foreground_SetForeground,//前景-设置前景

        /// <summary>
        /// The foreground dialog members run to DlgForeground_Close, which has the highest value in
        /// the enum. Any new action should be added after it so that no existing number changes.
        /// </summary>
        DlgForeground_SelectClass,//前景设置-选择类别
        DlgForeground_Search,//前景设置-搜索
        DlgForeground_ClearForegound,//前景设置-清除前景
        DlgForeground_ClearCurrentForegound,//前景设置-清除当前页
        DlgForeground_ClearAllForegound,//前景设置-清除所有页
        DlgForeground_ApplyForegoundToCurrentPage,//前景设置-应用到当前页
        DlgForeground_ApplyForegoundToAllPage,//前景设置-应用到所有页
        DlgForeground_PreviewForegound,//前景设置-预览前景
        DlgForeground_Preview_ApplyForegoundToCurrentPage,//前景预览-应用到当前页
        DlgForeground_Preview_ApplyForegoundToAllPage,//前景预览-应用到所有页
        DlgForeground_Preview_ExitPreview,//前景预览-退出预览
        /// <summary>
        /// This is the last member, so its value is one less than the number of members in the
        /// enum.
        /// </summary>
        DlgForeground_Close,//前景设置-关闭

        #endregion



    }
   
}
