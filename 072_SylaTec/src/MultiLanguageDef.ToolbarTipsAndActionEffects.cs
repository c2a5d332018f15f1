/*
 * Exposes localized UI text as static read-only properties on the partial MultiLanguageDef class,
 * grouped into regions for the window toolbar, menus, animation effects, shapes, inserting, word
 * clouds, the media library, play tools, notes and effect options. Each getter asks the
 * MultiLanguageManager singleton for the string under one fixed key at the moment it is read;
 * nothing is cached, so every read reflects whichever language the manager holds at that time.
 * Many toolbar, menu and action-item tips also turn each two-character backslash-n sequence into a
 * real line break, so stored text "A\nB" comes back as "A", newline, "B". The other properties,
 * including every one in the effect-options region, return the looked-up text as is. The key
 * string, not the property name, is what gets looked up, and several keys differ from their
 * property names, for example "Tip_" against "TIP_", so keys must be copied exactly as written.
 */
using System;


namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        #region 窗口模块
        /** 编辑窗口最小化*/
        public static string TIP_BtnWindowmize => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnWindowmize").Replace("\\n", "\n");
        /** 关闭窗口*/
        public static string TIP_BtnCloseApp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnCloseApp").Replace("\\n", "\n");
        /** 切换过渡*/
        public static string TIP_BtnTransition=> MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnTransition").Replace("\\n", "\n");
        /** 前景 (打开背景面板)*/
        public static string TIP_BtnForeground => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_BtnForeground").Replace("\\n", "\n");
        /** 编辑背景*/
        public static string TIP_EditBackgroundPanel => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_EditBackgroundPanel").Replace("\\n", "\n");
        /** 第一页播放*/
        public static string TIP_BtnPlayFirst => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnPlayFirst").Replace("\\n", "\n");
        /** 缩小*/
        public static string TIP_BtnDecScale => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnDecScale").Replace("\\n", "\n");
        /** 放大*/
        public static string TIP_BtnAddScale => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnAddScale").Replace("\\n", "\n");
        /** 复位*/
        public static string TIP_BtnNormalScale => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnNormalScale").Replace("\\n", "\n");
        /** 滑动条(按住左/右方向键加速移动)*/
        public static string TIP_SliderScale => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_SliderScale").Replace("\\n", "\n");

        #endregion
        #region 菜单模块
        /** 新建页面*/
        public static string TIP_BtnAddNewPage => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnAddNewPage").Replace("\\n", "\n");
        /** 插入3D模型*/
        public static string TIP_Insert3DModel => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_Insert3DModel").Replace("\\n", "\n");
        /** 插入3D图表*/
        public static string TIP_Insert3DChart => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_Insert3DChart").Replace("\\n", "\n");
        /** 插入表格*/
        public static string TIP_InsertTable => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_InsertTable").Replace("\\n", "\n");
        /** 插入公式*/
        public static string TIP_InsertMath => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_InsertMath").Replace("\\n", "\n");
        /** 插入超链接*/
        public static string TIP_InsertHyperlink => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_InsertHyperlink").Replace("\\n", "\n");
        /** 插入词语云*/
        public static string TIP_InsertWordCloud => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_InsertWordCloud").Replace("\\n", "\n");
        /** 插入图表*/
        public static string TIP_BtnInsertChart => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnInsertChart").Replace("\\n", "\n");
        /** 移动模式*/
        public static string TIP_MoveStep => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_MoveStep").Replace("\\n", "\n");
        /** 输出“左”方向键控制该元素左移"*/
        public static string TIP_MoveStepLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_MoveStepLeft").Replace("\\n", "\n");
        /**  输出“右”方向键控制该元素右移""*/
        public static string TIP_MoveStepRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_MoveStepRight").Replace("\\n", "\n");
        /** 旋转模式*/
        public static string TIP_RotateByXAxis => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByXAxis").Replace("\\n", "\n");
        /**  输出“上”方向键控制模型绕X轴正向旋转""*/
        public static string TIP_RotateByXAxisUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByXAxisUp").Replace("\\n", "\n");
        /** 输出“下”方向键控制模型绕X轴负向旋转"*/
        public static string TIP_RotateByXAxisDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByXAxisDown").Replace("\\n", "\n");
        /** 输出“上”方向键控制模型绕Y轴正向旋转"*/
        public static string TIP_RotateByYAxis => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByYAxis").Replace("\\n", "\n");
        /** 输出“上”方向键控制模型绕Y轴正向旋转"*/
        public static string TIP_RotateByYAxisUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByYAxisUp").Replace("\\n", "\n");
        /** 输出“下”方向键控制模型绕Y轴负向旋转"*/
        public static string TIP_RotateByYAxisDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByYAxisDown").Replace("\\n", "\n");
        /** 输出“左”方向键控制模型绕Z轴正向旋转"*/
        public static string TIP_RotateByZAxis => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByZAxis").Replace("\\n", "\n");
        /** 输出“左”方向键控制模型绕Z轴正向旋转"*/
        public static string TIP_RotateByZAxisLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByZAxisLeft").Replace("\\n", "\n");
        /** 输出“右”方向键控制模型绕Z轴负向旋转"*/
        public static string TIP_RotateByZAxisRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_RotateByZAxisRight").Replace("\\n", "\n");
        /** 开始播放*/
        public static string TIP_BtnBeginPlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnBeginPlay").Replace("\\n", "\n");
        /** 当前页播放*/
        public static string TIP_BtnNowOnPlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnNowOnPlay").Replace("\\n", "\n");
        /** 更多播放按钮*/
        public static string TIP_BtnMorePlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_BtnMorePlay").Replace("\\n", "\n");
        #region 播放菜单
        /** 已经是第一页 已经是第一页  MenuBar_Text_BeginPlay*/
        public static string MenuBar_Text_BeginPlay_Tip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_BeginPlay_Tip");
        /** 开始播放*/
        public static string MenuBar_Text_BeginPlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_BeginPlay");
        /** 已经是最后一页 已经是最后一页 MenuBar_Text_NowOnPlay*/
        public static string MenuBar_Text_NowOnPlay_Tip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_NowOnPlay_Tip");
        /** 当前播放*/
        public static string MenuBar_Text_NowOnPlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("MenuBar_Text_NowOnPlay");


        #endregion
        #endregion
        #region 动画效果模块
        /** 无TIP_ActionItemNone*/
            public static string TIP_ActionItemNone => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemNone");
    /** 淡入淡出TIP_ActionItemEnterFade*/
    public static string TIP_ActionItemEnterFade => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemEnterFade").Replace("\\n", "\n");
    /** 此操作设置效果将只对模型本身生效,关联的说明文字和批注将不生效TIP_ActionItemSwing_Model*/
    public static string TIP_ActionItemSwing_Model => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemSwing_Model").Replace("\\n", "\n");
    /** 此操作设置效果将只对模型关联的说明文字和批注生效,模型本身不会生效TIP_ActionItemSwing_Text*/
    public static string TIP_ActionItemSwing_Text => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemSwing_Text").Replace("\\n", "\n");
    /** 此操作设置效果将只对模型说明文字生效,模型本身不会生效TIP_ActionItemOpenText*/
    public static string TIP_ActionItemOpenText => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemOpenText").Replace("\\n", "\n");
        /** 此操作设置效果将只对模型说明文字生效,模型本身不会生效TIP_ActionItemOutFade_Model*/
        public static string TIP_ActionItemOutFade_Model => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemOutFade_Model").Replace("\\n", "\n");
        /** 淡出 TIP_ActionItemOutFade_Text*/
        public static string TIP_ActionItemOutFade_Text => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemOutFade_Text").Replace("\\n", "\n");
        /** 翻牌 此操作设置效果将只对模型关联的说明文字和批注生效,模型本身不会生效TIP_ActionItemFlip*/
        public static string TIP_ActionItemFlip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemFlip").Replace("\\n", "\n");
        /** 文字流光 此操作设置效果将只对模型关联的说明文字和批注生效,模型本身不会生效TIP_ActionItemTextFlowLight*/
        public static string TIP_ActionItemTextFlowLight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemTextFlowLight").Replace("\\n", "\n");
        /** 转盘 此操作设置效果将只对模型关联的说明文字和批注生效,模型本身不会生效TIP_ActionItemTurntable*/
        public static string TIP_ActionItemTurntable => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemTurntable").Replace("\\n", "\n");
        /** 变速转盘 效果开始模型滑行一段时间后停止TIP_ActionItemVariableTurntable*/
        public static string TIP_ActionItemVariableTurntable => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemVariableTurntable").Replace("\\n", "\n");
       /** 线下动画常量定义 (线下单个进入动画不支持转盘效果): 出现 TIP_ActionItemAppear*/

        public static string TIP_ActionItemAppear => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemAppear");
        /** 淡入 TIP_ActionItemFadeIn*/
        public static string TIP_ActionItemFadeIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemFadeIn");
        /** 飞入 TIP_ActionItemFlyIn*/
        public static string TIP_ActionItemFlyIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemFlyIn");
        /** 车轮 TIP_ActionItemWheelIn*/
        public static string TIP_ActionItemWheelIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemWheelIn");
        /** 旋转 TIP_ActionItemRotateIn*/
        public static string TIP_ActionItemRotateIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRotateIn");
        /** 弹跳 弹跳TIP_ActionItemJumpIn*/
        public static string TIP_ActionItemJumpIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemJumpIn");
        /** 百叶窗 百叶窗TIP_ActionItemBlindIn*/
        public static string TIP_ActionItemBlindIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemBlindIn");
        /** 菱形 菱形TIP_ActionItemRhombusIn*/
        public static string TIP_ActionItemRhombusIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRhombusIn");
        /** 圆形 圆形 TIP_ActionItemCircleIn*/
        public static string TIP_ActionItemCircleIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemCircleIn");
        /** 盒状 盒状 TIP_ActionItemBoxIn*/
        public static string TIP_ActionItemBoxIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemBoxIn");
        /** 旋转移动 旋转移动 TIP_ActionItemRotateMoveIn*/
        public static string TIP_ActionItemRotateMoveIn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRotateMoveIn");
        /** 小车行驶 小车行驶 TIP_ActionItemToyCar*/
        public static string TIP_ActionItemToyCar => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemToyCar");
        /** 陀螺行驶 陀螺行驶 TIP_ActionItemGyroscope*/
        public static string TIP_ActionItemGyroscope => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemGyroscope");
        /** 放大缩小 放大缩小TIP_ActionItemEnlargeShrink*/
        public static string TIP_ActionItemEnlargeShrink => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemEnlargeShrink");
        /** 闪烁显示 闪烁显示TIP_ActionItemBoldShow*/
        public static string TIP_ActionItemBoldShow => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemBoldShow");
        /** 消失 TIP_ActionItemDisappear*/
        public static string TIP_ActionItemDisappear => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemDisappear");
        /** 淡出 TIP_ActionItemFadeOut*/
        public static string TIP_ActionItemFadeOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemFadeOut");
        /** 飞出 TIP_ActionItemFlyOut*/
        public static string TIP_ActionItemFlyOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemFlyOut");
        /** 车轮 TIP_ActionItemWheelOut */
        public static string TIP_ActionItemWheelOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemWheelOut");
        /** 旋转TIP_ActionItemRotateOut*/
        public static string TIP_ActionItemRotateOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRotateOut");
        /** 弹跳TIP_ActionItemJumpOut*/
        public static string TIP_ActionItemJumpOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemJumpOut");
        /** 百叶窗TIP_ActionItemBlindsOut*/
        public static string TIP_ActionItemBlindsOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemBlindsOut");
        /** 菱形TIP_ActionItemRhombusOut*/
        public static string TIP_ActionItemRhombusOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRhombusOut");
        /** 圆形 圆形TIP_ActionItemCircleOut*/
        public static string TIP_ActionItemCircleOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemCircleOut");
        /** 盒状TIP_ActionItemBoxOut*/
        public static string TIP_ActionItemBoxOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemBoxOut");
        /** 旋转移动TIP_ActionItemRotateMoveOut*/
        public static string TIP_ActionItemRotateMoveOut => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemRotateMoveOut");
        /** 向上滑动 TIP_ActionItemMoveUp*/
        public static string TIP_ActionItemMoveUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveUp");
    /** 向下滑动 TIP_ActionItemMoveDown*/
    public static string TIP_ActionItemMoveDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveDown");
    /** 向左滑动 TIP_ActionItemMoveLeft*/
    public static string TIP_ActionItemMoveLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveLeft");
    /** 向右滑动 TIP_ActionItemMoveRight*/
    public static string TIP_ActionItemMoveRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveRight");
    /** 向右上移动TIP_ActionItemMoveRightUp*/
    public static string TIP_ActionItemMoveRightUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveRightUp");
    /** 向右下移动TIP_ActionItemMoveRightDown*/
    public static string TIP_ActionItemMoveRightDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_ActionItemMoveRightDown");
        #endregion

        #region 形状模块定义
        /** 透明度为0-100的数字 */
        public static string TIP_Shape_LessThanOrEqualTo100 => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Tip_Shape_LessThanOrEqualTo100");
        /** 30 0-100是有效的不透明度 */
        public static string TIP_Shape_MoreThan0 => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_Shape_MoreThan0");
        /** 输入数字0-100 */
        public static string TIP_Shape_Input0to100 => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_Shape_Input0to100");
        #endregion
        #region 插入模块定义
        /** 媒体库 */
        public static string TIP_BtnModelResources => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("TIP_BtnModelResources").Replace("\\n", "\n");

        #endregion
        #region 词语云模块定义
        /** 横向分布 */
        public static string WordCloud_Layout_HorizontalDistribution => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("WordCloud_Layout_HorizontalDistribution");
        /** 天蓝 */
        public static string WordCloud_Skyblue => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("WordCloud_Skyblue");
        /** 鲜橘 */
        public static string WordCloud_VibrantOrange => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("WordCloud_VibrantOrange");
        /** 小球 */
        public static string WordCloud_Shape_Sphere => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("WordCloud_Shape_Sphere");
        /** 原始格式 */
        public static string WordCloud_OriginText => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("WordCloud_OriginText");
        #endregion
        #region 媒体库

        /** 切换前先开始第一页播放 */
        public static string SwitchBeforeFirstPageNotify => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("SwitchBeforeFirstPageNotify");
        /** 插入 Ndr_Insert*/
        public static string Ndr_Insert => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Insert");
        /** 预览 Ndr_Preview */
        public static string Ndr_Preview => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Preview");
        /** 正在缓存...  Ndr_Downloading*/
        public static string Ndr_Downloading => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Downloading");
        /** 正在缓存...  Ndr_DownloadResource */
        public static string Ndr_DownloadResource => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_DownloadResource");
        /** 插入成功 Ndr_InsertSuccess*/
        public static string Ndr_InsertSuccess => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_InsertSuccess");
        /** 插入失败 Ndr_InsertFail*/
        public static string Ndr_InsertFail => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_InsertFail");
        /** 导入本地3D资源 Ndr_Import3dLocal*/
        public static string Ndr_Import3dLocal => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Import3dLocal");
        /** 导入在线资源 */
        public static string Ndr_Import3dOnline => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Import3dOnline");
        /** 3D图表   Ndr_3DTitle*/
        public static string Ndr_3DTitle => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_3DTitle");
        /**搜索   Ndr_Search*/
        public static string Ndr_Search => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Search");
        /** 资源类型   Ndr_ResourceType*/
        public static string Ndr_ResourceType => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_ResourceType");
        /** 全部资源 */
        public static string Ndr_AllResource => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_AllResource");
        /** 导入本地资源文件 */
        public static string Ndr_InsertLocalResource => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_InsertLocalResource");
        /** 暂无搜索结果 */
        public static string Ndr_SearchEmpty => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_SearchEmpty");
        /** 网络异常，请刷新试试...Ndr_NetErrorText*/
        public static string Ndr_NetErrorText => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_NetErrorText");
        /**  点击重试  Ndr_NetErrorLinkText*/
        public static string Ndr_NetErrorLinkText => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_NetErrorLinkText");
        /** 点赞  Ndr_Parise*/
        public static string Ndr_Parise => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_Parise");
        /** 文件大小:  Ndr_FileSize*/
        public static string Ndr_FileSize => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_FileSize");
        /** 当前文件格式不支持预览 Ndr_NotSupportFilePlay*/
        public static string Ndr_NotSupportFilePlay => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_NotSupportFilePlay");
        /** 资源错误  Ndr_ResourceError*/
        public static string Ndr_ResourceError => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_ResourceError");
        /** 当前文件格式不支持插入Ndr_NotSupportFileInsert*/
        public static string Ndr_NotSupportFileInsert => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_NotSupportFileInsert");
        /**按住鼠标左键拖拽旋转  Ndr_MouseDragRotation*/
        public static string Ndr_MouseDragRotation => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_MouseDragRotation");
        /** 点击预览全景图查看相关信息Ndr_PanoramicPreview*/
        public static string Ndr_PanoramicPreview => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_PanoramicPreview");
        /** 鼠标中键滚轮缩放 Ndr_MiddleScrollZoom*/
        public static string Ndr_MiddleScrollZoom => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_MiddleScrollZoom");
        /** 场景初始位置Ndr_InitLocation*/
        public static string Ndr_InitLocation => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Ndr_InitLocation");

        #endregion
        #region 播放工具
        /** DlgPlayMode_Tools_FlowerOn*/
        public static string DlgPlayMode_Tools_FlowerOn => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgPlayMode_Tools_FlowerOn");
        /** DlgPlayMode_Tools_FlowerOff*/
        public static string DlgPlayMode_Tools_FlowerOff => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgPlayMode_Tools_FlowerOff");
        #endregion
        #region 备注
        /** 备注 Note*/
        public static string Note => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Note");
        /** NoteMenu_ShowOrHideNote*/
        public static string NoteMenu_ShowOrHideNote => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("NoteMenu_ShowOrHideNote");
        /** NoteMenu_DeleteCurNote*/
        public static string NoteMenu_DeleteCurNote => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("NoteMenu_DeleteCurNote");
        /** NoteMenu_DeleteAllNote*/
        public static string NoteMenu_DeleteAllNote => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("NoteMenu_DeleteAllNote");
        /** NotePlaceholder*/
        public static string NotePlaceholder => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("NotePlaceholder");
        /** Note_DeleteAllTip*/
        public static string Note_DeleteAllTip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Note_DeleteAllTip");
        /** Note_DeleteCurTip*/
        public static string Note_DeleteCurTip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Note_DeleteCurTip");
        /** Note_Tip*/
        public static string Note_Tip => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("Note_Tip");
        #endregion
        #region 动画效果选项
        /// <summary>
        /// Returns the text stored under the NearPointEnter key of the effect-options group. No
        /// property in this region calls Replace, so a literal backslash-n in the stored text
        /// reaches the caller as two characters rather than a line break. If one of these tips
        /// needs to wrap, give it the same Replace step the toolbar tips use.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_NearPointEnter => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_NearPointEnter");
        /// <summary>
        /// FarPointEnter is the second of the two Enter keys here. The lookup runs again on each
        /// read, so a value stored by a caller keeps the language that was active when it was read.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FarPointEnter => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FarPointEnter");
        /// <summary>
        /// NearPointExit pairs with NearPointEnter above; the two differ only in the last word of
        /// the key. A caller picking between them by building the key from parts would have to
        /// match these exact strings.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_NearPointExit => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_NearPointExit");
        /// <summary>
        /// FarPointExit ends the group of four Near/Far keys, which runs Enter, Enter, Exit, Exit.
        /// Like the rest of this region, it passes whatever the manager returns straight through,
        /// with no trimming or unescaping.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FarPointExit => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FarPointExit");
        /// <summary>
        /// First of six Spin keys in this region: Right, Up, Clockwise, Left, Down and
        /// Anticlockwise. Each is its own property with its own key and shares no state with the
        /// others beyond the manager singleton.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinRight");
        /// <summary>
        /// SpinUp is read the same way: one singleton access and one GetStringByID call per get.
        /// Reading it in a loop or a frequently refreshed UI element repeats the lookup every time.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinUp");
        /// <summary>
        /// SpinClockwise is the third Spin key. Its opposite, SpinAnticlockwise, appears three
        /// lines further down, not next to it, because the order here runs Right, Up, Clockwise and
        /// then Left, Down, Anticlockwise.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinClockwise => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinClockwise");
        /// <summary>
        /// SpinLeft starts the second half of the Spin set, mirroring SpinRight. The key must match
        /// the entry in the language resources character for character, because the property
        /// supplies nothing but this key.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinLeft");
        /// <summary>
        /// SpinDown mirrors SpinUp. If the lookup ever produced null, this property would hand null
        /// to the caller, whereas the Replace-based properties earlier would throw on the Replace
        /// call.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinDown");
        /// <summary>
        /// SpinAnticlockwise completes the six Spin keys. When adding another direction, follow the
        /// pattern of a new property holding the full literal key, since nothing here derives keys
        /// from the property name.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SpinAnticlockwise => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SpinAnticlockwise");
        /// <summary>
        /// First of four Swing keys: Forward, Up, Down and Back. These are plain lookups with no
        /// newline handling, unlike the TIP_ActionItemSwing_Model and TIP_ActionItemSwing_Text
        /// properties earlier, which apply Replace.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SwingForward => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SwingForward");
        /// <summary>
        /// SwingUp returns the string under this key for the language active at the moment of
        /// reading. Callers that show it once and never read it again will not follow a later
        /// language change.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SwingUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SwingUp");
        /// <summary>
        /// SwingDown is the third Swing entry. Its key follows the same
        /// "DlgActionEffectSelection_Tip_" prefix as the whole region, so a search on that prefix
        /// finds every option tip defined in this block.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SwingDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SwingDown");
        /// <summary>
        /// SwingBack completes the Swing group, opposite SwingForward. The four Swing keys do not
        /// include Left or Right, unlike the Spin and Flow groups, which each have six.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_SwingBack => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_SwingBack");
        /// <summary>
        /// First of six Flow keys, in the same Right, Up, Clockwise, Left, Down, counter-clockwise
        /// order as the Spin group. Each is an independent expression-bodied getter.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowRight");
        /// <summary>
        /// FlowUp repeats the single-call pattern: the property body is the whole behaviour, and it
        /// reads no other member of this class.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowUp => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowUp");
        /// <summary>
        /// FlowClockwise is the third Flow entry. Its counterpart further down is spelled
        /// FlowAnticockwise in both the property name and the key, so code looking up the
        /// counter-clockwise flow tip must use that exact spelling.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowClockwise => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowClockwise");
        /// <summary>
        /// FlowLeft mirrors FlowRight. As with the other properties, reading it has no side effect
        /// beyond the lookup itself.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowLeft");
        /// <summary>
        /// FlowDown mirrors FlowUp and, like its neighbours, returns whatever text the manager
        /// supplies for the key, unchanged.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowDown => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowDown");
        /// <summary>
        /// Its name and key both read FlowAnticockwise, and both must stay in step with the
        /// resource entry for the lookup to find it. Renaming only the property leaves the key, and
        /// therefore the returned text, as it is.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_FlowAnticockwise => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_FlowAnticockwise");
        /// <summary>
        /// First of three Open keys: Center, Right and Left. Unlike the Spin and Flow groups, they
        /// run centre first and have no Up or Down entries.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_OpenCenter => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_OpenCenter");
        /// <summary>
        /// OpenRight is a plain lookup. Its key is the only thing tying it to a translation.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_OpenRight => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_OpenRight");
        /// <summary>
        /// OpenLeft ends the Open group. Adding a new option here means adding both this kind of
        /// property and a matching key in every language the manager loads.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_OpenLeft => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_OpenLeft");
        /// <summary>
        /// First of three Strength keys: Low, Middle and High. These are separate from the
        /// modelStrength keys that follow, which use a lower-case "model" prefix inside the key.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_StrengthLow => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_StrengthLow");
        /// <summary>
        /// StrengthMiddle is the middle step of the three Strength tips. Any ordering of low,
        /// middle and high comes from the caller; this property only returns text.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_StrengthMiddle => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_StrengthMiddle");
        /// <summary>
        /// StrengthHigh completes the Strength trio. It is read fresh on every access, like every
        /// other property in this file.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_StrengthHigh => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_StrengthHigh");
        /// <summary>
        /// First of three modelStrength keys: Half, Circle and Continuous. The lower-case "model"
        /// is part of the key, so the spelling must be copied exactly.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_modelStrengthHalf => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_modelStrengthHalf");
        /// <summary>
        /// modelStrengthCircle is the second of the modelStrength keys. It is an independent getter
        /// with the same lookup pattern.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_modelStrengthCircle => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_modelStrengthCircle");
        /// <summary>
        /// modelStrengthContinuous completes the three modelStrength tips. No property here checks
        /// whether the returned text is empty, so an empty translation would reach the caller as an
        /// empty string.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_modelStrengthContinuous => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_modelStrengthContinuous");
        /// <summary>
        /// First of two rotation keys: View and Local. Both use a lower-case "rotation" in the key,
        /// unlike the capitalised Spin and Swing keys above.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_rotationView => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_rotationView");
        /// <summary>
        /// rotationLocal is the other rotation key. Its property name and key stay identical apart
        /// from the shared prefix.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_rotationLocal => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_rotationLocal");
        /// <summary>
        /// First of three tiems keys: Once, Twice and Continuous. The spelling "tiems" appears in
        /// both the property name and the key, so the key must be used as written for the lookup.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_tiemsOnce => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_tiemsOnce");
        /// <summary>
        /// tiemsTwice is the second of the three. It is read the same way and shares nothing with
        /// its neighbours but the manager instance.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_tiemsTwice => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_tiemsTwice");
        /// <summary>
        /// tiemsContinuous completes the tiems group. A caller choosing among Once, Twice and
        /// Continuous must reference each property by name, since this class exposes no mapping
        /// from a count to a key.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_tiemsContinuous => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_tiemsContinuous");
        /// <summary>
        /// oneByOneToggle is the single remaining option tip and the last property in the class.
        /// Like the rest of this region, it returns the manager's text without newline conversion.
        /// </summary>
        public static string DlgActionEffectSelection_Tip_oneByOneToggle => MultiLanguage.MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_oneByOneToggle");
        #endregion
    }
}
