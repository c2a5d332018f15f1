/*
 * Exposes the program's localized interface texts as static read-only properties on the partial
 * class MultiLanguageDef. They cover the foreground category panel, scene preview dialog, file
 * pickers, recent-files list, auto-backup dialog, AI assistant video control, mobile link, switch
 * menu bar, transition sounds and quality settings. Every getter passes one fixed string key to
 * MultiLanguageManager.Instance.GetStringByID and returns the result; nothing is stored in this
 * class, so each read asks the manager again. Most keys equal the property name, but the Scene_
 * properties drop that prefix from their keys, and seven SwitchMenuBar tooltip getters turn
 * escaped "\n" pairs into real line breaks.
 */
using System;
using MultiLanguage;

namespace SylaTec
{
    public partial class MultiLanguageDef
    {
        /// <summary>
        ///  请输入想要应用的效果-已选效果
        /// </summary>
        public static string DlgActionEffectSelection_Tip_oneByOneInputField
        {
            // There is no backing field: each read calls the manager afresh with the literal key.
            // The text therefore comes from whatever table the manager holds at that moment, not
            // from a value captured at startup.
            get
            {
                // The manager looks up the string literal here, not the property name. Renaming
                // the property leaves the lookup unchanged, while editing the literal needs a
                // matching entry in every language's resources. Reading any property dereferences
                // MultiLanguageManager.Instance, so that instance must exist first.
                return MultiLanguageManager.Instance.GetStringByID("DlgActionEffectSelection_Tip_oneByOneInputField");
            }
        }
        
        /// <summary>
        ///  插入表格
        /// </summary>
        public static string InsertTableEdit_InsertTitle
        {
            // The properties are static, so a caller reads
            // MultiLanguageDef.InsertTableEdit_InsertTitle directly. No instance of
            // MultiLanguageDef is created or needed anywhere in this class.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("InsertTableEdit_InsertTitle");
            }
        }
        /// <summary>
        ///  当前目录
        /// </summary>
        public static string Foreground_Category_Curr
        {
            get
            {
                // The current, all and recent category labels use three separate keys. Each is
                // read on its own, so one can be retranslated without touching the others.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Category_Curr");
            }
        } 
        /// <summary>
        ///  全部
        /// </summary>
        public static string Foreground_Category_All
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Category_All");
            }
        }
        /// <summary>
        ///  最近使用
        /// </summary>
        public static string Foreground_Category_Recently
        {
            // Nothing here fixes which category label is active or how the categories are ordered.
            // These getters only supply the label text, so order and selection live wherever they
            // are read.
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Category_Recently");
            }
        }
        /// <summary>
        ///  无网络连接
        /// </summary>
        public static string Foreground_No_Network
        {
            get
            {
                // The foreground panel and the scene preview dialog each have their own no-network
                // key, even though the summaries show the same text. Changing one resource entry
                // therefore leaves the other screen's wording as it was.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_No_Network");
            }
        }
        /// <summary>
        ///  正在加载中,请稍后....
        /// </summary>
        public static string Foreground_Loading
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Loading");
            }
        }
        /// <summary>
        ///  查询
        /// </summary>
        public static string Foreground_Search_Dropdown_Search
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Search_Dropdown_Search");
            }
        }
        /// <summary>
        ///  暂无数据
        /// </summary>
        public static string Foreground_No_Result
        {
            get
            {
                // Two empty-state texts exist: this one for a list with no data, and
                // Foreground_Search_No_Result for a search that found nothing. The caller picks
                // one by property, and neither getter inspects any data itself.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_No_Result");
            }
        }
        /// <summary>
        ///  没有搜索到数据
        /// </summary>
        public static string Foreground_Search_No_Result
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Search_No_Result");
            }
        }
        /// <summary>
        ///  设为默认
        /// </summary>
        public static string Foreground_Set
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Set");
            }
        }
        /// <summary>
        /// 最新
        /// </summary>
        public static string Foreground_Recently_Used_1
        {
            get
            {
                // The digits at the end of the three Recently_Used names are part of the lookup
                // key. No number is formatted into the text, so each span has its own resource
                // entry.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Recently_Used_1");
            }
        }
        /// <summary>
        ///  最近三天
        /// </summary>
        public static string Foreground_Recently_Used_3
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Recently_Used_3");
            }
        }
        /// <summary>
        ///  最近七天
        /// </summary>
        public static string Foreground_Recently_Used_7
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Recently_Used_7");
            }
        }
        /// <summary>
        ///  【{0}】
        /// </summary>
        public static string Foreground_Recently_Used_7_Before
        {
            get
            {
                // Per the summary this entry holds a {0} placeholder, and the getter returns it
                // unfilled. A caller must format it, for example string.Format("【{0}】",
                // "demo.pptx") gives "【demo.pptx】". A text read without formatting shows the
                // braces literally.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Recently_Used_7_Before");
            }
        }
        /// <summary>
        ///  确认清空
        /// </summary>
        public static string Foreground_Clear_Confirm
        {
            get
            {
                // The getter returns only the label for a clear confirmation. Whether a
                // confirmation actually happens is decided outside this class.
                return MultiLanguageManager.Instance.GetStringByID("Foreground_Clear_Confirm");
            }
        }

        /// <summary>
        ///  应用
        /// </summary>
        public static string Scene_DlgScenePreview_Apply
        {
            // This and the following Scene_ properties keep the "Scene_" prefix in their C# name
            // but not in their key. Searching the resources for the property name will not find
            // the entry.
            get
            {
                // Worked example of the prefix rule: Scene_DlgScenePreview_Apply reads key
                // "DlgScenePreview_Apply". A resource entry named "Scene_DlgScenePreview_Apply"
                // would not be consulted by this getter.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_Apply");
            }
        }
        /// <summary>
        ///  应用失败
        /// </summary>
        public static string Scene_DlgScenePreview_Apply_Failed
        {
            get
            {
                // The failure text uses its own key instead of being built from the Apply key plus
                // a suffix. Both must exist in the resources for the two states to show text.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_Apply_Failed");
            }
        }
        /// <summary>
        ///  下载中...
        /// </summary>
        public static string Scene_DlgScenePreview_Downloading
        {
            get
            {
                // The downloading, updating and loading progress labels are three separate keys.
                // The getters do not append dots or percentages; any "..." comes from the stored
                // text itself.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_Downloading");
            }
        }
        /// <summary>
        ///  更新中...
        /// </summary>
        public static string Scene_DlgScenePreview_Updateing
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_Updateing");
            }
        }
        /// <summary>
        ///  正在加载资源...
        /// </summary>
        public static string Scene_DlgScenePreview_Loading
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_Loading");
            }
        }
        /// <summary>
        ///  为了让大家更快速看到效果，加载时我们不会载入画布，播放PPT页面时才会载入，播放时，页面尺寸以画布4:3/16:9等原比例，或者PPT设置的原比例比，统一为16:9的资源，展现的区域会有差异
        /// </summary>
        public static string Scene_DlgScenePreview_LoadingBeforeDownload
        {
            get
            {
                // This long explanatory text is returned whole, with no line-break conversion.
                // This differs from the SwitchMenuBar tooltips further down, which replace escaped
                // "\n" pairs.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_LoadingBeforeDownload");
            }
        }
        /// <summary>
        ///  选择场景
        /// </summary>
        public static string Scene_DlgScenePreview_SelectScene
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_SelectScene");
            }
        }
        /// <summary>
        ///  请求场景错误
        /// </summary>
        public static string Scene_SceneDataManager_RequestSceneError
        {
            get
            {
                // The SceneDataManager keys also drop the "Scene_" prefix, so this property reads
                // "SceneDataManager_RequestSceneError". Only the prefix is removed; the rest of
                // the name is kept exactly.
                return MultiLanguageManager.Instance.GetStringByID("SceneDataManager_RequestSceneError");
            }
        }
        /// <summary>
        ///  无法获取正版场景，将无法使用该功能
        /// </summary>
        public static string Scene_SceneDataManager_CantLoadOnlineScene
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SceneDataManager_CantLoadOnlineScene");
            }
        }
        /// <summary>
        /// 没有搜索到
        /// </summary>
        public static string Scene_DlgScenePreview_NoSearchTipAndDownloaded
        {
            get
            {
                // The key names the searched-and-downloaded state, and the following two keys name
                // the no-tag states. Each state has one fixed text chosen by property name, with
                // no condition evaluated in the getter.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_NoSearchTipAndDownloaded");
            }
        }
        /// <summary>
        ///  正在创作该页面
        /// </summary>
        public static string Scene_DlgScenePreview_NoTagTipAndDownloaded
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_NoTagTipAndDownloaded");
            }
        }
        /// <summary>
        ///  无网络连接
        /// </summary>
        public static string Scene_DlgScenePreview_NoTagTipAndNoNet
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_NoTagTipAndNoNet");
            }
        }
        /// <summary>
        ///  您没有收藏任何场景
        /// </summary>
        public static string Scene_DlgScenePreview_NoDownloaded
        {
            get
            {
                // This empty-collection message is distinct from the no-search-result and
                // no-network messages above. A dialog can therefore tell the three empty cases
                // apart just by which property it reads.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_NoDownloaded");
            }
        }
        /// <summary>
        ///  加载提示
        /// </summary>
        public static string Scene_DlgScenePreview_ProgressFailedTitle
        {
            get
            {
                // The progress-failed title and tip are two keys. A caller that shows both reads
                // them separately, and neither getter combines them.
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_ProgressFailedTitle");
            }
        }
        /// <summary>
        ///  可能与您从画布获得的场景有一定区别，仅供播放页面
        /// </summary>
        public static string Scene_DlgScenePreview_ProgressFailedTip
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgScenePreview_ProgressFailedTip");
            }
        }

        /// <summary>
        ///  保存
        /// </summary>
        public static string FilePickerTitle_SaveFile
        {
            get
            {
                // The file picker titles for save and open are plain lookups. The dialog mode
                // itself is not set here, only the title text.
                return MultiLanguageManager.Instance.GetStringByID("FilePickerTitle_SaveFile");
            }
        }
        /// <summary>
        ///  打开
        /// </summary>
        public static string FilePickerTitle_Open
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("FilePickerTitle_Open");
            }
        }


/// <summary>
/// 历史操作记录--标题
/// </summary>
 public static string DlgRecentlyFile_Title
        {
            get
            {
                // The recent-files block below has irregular indentation, which has no effect on
                // compilation. Each member follows the same get-and-lookup shape as the ones
                // above.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_Title");
            }
        }
/// <summary>
/// 清空记录
/// </summary>
public static string DlgRecentlyFile_ClearRecord
        {
            get
            {
                // The clear, repair and remove-from-list actions each have their own key. Their
                // labels can change independently in each language file.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_ClearRecord");
            }
        }
/// <summary>
/// 一键修复
/// </summary>
public static string DlgRecentlyFile_UpdateRecord
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_UpdateRecord");
            }
        }
/// <summary>
/// 从列表删除
/// </summary>
public static string DlgRecentlyFile_FromListDelete
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_FromListDelete");
            }
        }
/// <summary>
/// 恢复文件
/// </summary>
public static string DlgRecentlyFile_RestoreFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_RestoreFile");
            }
        }
/// <summary>
/// 固定列表
/// </summary>
public static string DlgRecentlyFile_FixedList
        {
            get
            {
                // Fixed-list and cancel-fixed labels are separate texts, so a toggle showing one
                // or the other reads a different property per state. No boolean is passed in here
                // to pick between them.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_FixedList");
            }
        }
/// <summary>
/// 查看备份
/// </summary>
public static string DlgRecentlyFile_CheckBackup
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_CheckBackup");
            }
        }
/// <summary>
/// 取消固定
/// </summary>
public static string DlgRecentlyFile_CancleFixed
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_CancleFixed");
            }
        }
/// <summary>
/// 文件已被删除
/// </summary>
public static string DlgRecentlyFile_TipFileDelete
        {
            get
            {
                // The getter only returns the notice text. Checking whether a recent file still
                // exists on disk is not done in this class.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_TipFileDelete");
            }
        }
/// <summary>
/// 打开文件
/// </summary>
public static string DlgRecentlyFile_OpenFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_OpenFile");
            }
        }
/// <summary>
/// 播放
/// </summary>
public static string DlgRecentlyFile_Play
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_Play");
            }
        }
/// <summary>
/// 从列表取消固定
/// </summary>
public static string DlgRecentlyFile_FromListCancleFixed
        {
            get
            {
                // The list variant of cancel-fixed has its own key beside
                // DlgRecentlyFile_CancleFixed. The two labels can be worded differently though
                // their summaries overlap.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_FromListCancleFixed");
            }
        }
/// <summary>
/// 清空全部记录
/// </summary>
public static string DlgRecentlyFile_ClearAllfailure
        {
            get
            {
                // The key literal must stay exactly as written, including its letter case, because
                // the manager matches it as given. The summary text does not affect the lookup.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_ClearAllfailure");
            }
        }
/// <summary>
/// 打开文件位置
/// </summary>
public static string DlgRecentlyFile_OpenFileWhereIs
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_OpenFileWhereIs");
            }
        }
/// <summary>
/// 今天
/// </summary>
public static string DlgRecentlyFile_Today
        {
            get
            {
                // The relative-day labels stop at two days, and each one is a fixed string with no
                // placeholder. The day count is part of the key, not formatted into the text.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_Today");
            }
        }
/// <summary>
/// 1天前
/// </summary>
public static string DlgRecentlyFile_OneDayBefore
        {
            get
            {
                // Example of the fixed texts: a file from one day ago reads
                // DlgRecentlyFile_OneDayBefore. Producing a three-day label would need another
                // key, since nothing here computes the number.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_OneDayBefore");
            }
        }
/// <summary>
/// 2天前
/// </summary>
public static string DlgRecentlyFile_TwoDayBefore
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_TwoDayBefore");
            }
        }
/// <summary>
/// 文件无效
/// </summary>
public static string DlgRecentlyFile_InvailFile
        {
            get
            {
                // The invalid-file label is returned as is. Deciding that a file is invalid
                // happens outside these getters.
                return MultiLanguageManager.Instance.GetStringByID("DlgRecentlyFile_InvailFile");
            }
        }


/// <summary>
/// 文档机
/// </summary>
public static string DlgAutoBackup_DocMachine
        {
            get
            {
                // The auto-backup block starts here and uses the same one-key-per-property
                // pattern. Its keys all begin with "DlgAutoBackup_", matching the property names.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_DocMachine");
            }
        }
/// <summary>
/// 列表模式
/// </summary>
public static string DlgAutoBackup_ListMode
        {
            get
            {
                // The list-mode and detail-mode labels are separate keys. Switching the view only
                // changes which property is read, not anything in this class.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_ListMode");
            }
        }
/// <summary>
/// 详细模式
/// </summary>
public static string DlgAutoBackup_DetailMode
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_DetailMode");
            }
        }
/// <summary>
/// 设置
/// </summary>
public static string DlgAutoBackup_Setting
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Setting");
            }
        }
/// <summary>
/// 文件名
/// </summary>
public static string DlgAutoBackup_FileName
        {
            get
            {
                // The column headers for file name, backup time, theme, operation, file size and
                // page count each read their own key. Their order on screen is set by the reader,
                // not here.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_FileName");
            }
        }
/// <summary>
/// 备份时间
/// </summary>
public static string DlgAutoBackup_Time
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Time");
            }
        }
/// <summary>
/// 主题
/// </summary>
public static string DlgAutoBackup_Theme
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Theme");
            }
        }
/// <summary>
/// 操作
/// </summary>
public static string DlgAutoBackup_Operate
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Operate");
            }
        }

/// <summary>
/// 文件大小
/// </summary>
public static string DlgAutoBackup_FileSize
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_FileSize");
            }
        }

/// <summary>
/// 页数
/// </summary>
public static string DlgAutoBackup_PPTPage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_PPTPage");
            }
        }


/// <summary>
/// 恢复
/// </summary>
public static string DlgAutoBackup_Restore
        {
            get
            {
                // Single restore and delete here, and batch restore and delete below, are four
                // separate texts. A caller shows the batch ones by reading different properties,
                // with no count passed in.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Restore");
            }
        }
/// <summary>
/// 删除
/// </summary>
public static string DlgAutoBackup_Delete
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Delete");
            }
        }


/// <summary>
/// 全选
/// </summary>
public static string DlgAutoBackup_CheckAll
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_CheckAll");
            }
        }
/// <summary>
/// 批量恢复
/// </summary>
public static string DlgAutoBackup_RestoreSelected
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_RestoreSelected");
            }
        }
/// <summary>
/// 批量删除
/// </summary>
public static string DlgAutoBackup_DeleteSelected
        {
            get
            {
                // DlgAutoBackup_DeleteSelected and DlgAutoBackup_Tip_BatchDelete share a summary
                // but not a key. A button label and a prompt title can therefore differ per
                // language.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_DeleteSelected");
            }
        }

/// <summary>
/// 自动备份设置
/// </summary>
public static string DlgAutoBackup_AutoBackupSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_AutoBackupSettings");
            }
        }
/// <summary>
/// 启用自动备份
/// </summary>
public static string DlgAutoBackup_EnableAutoBackup
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_EnableAutoBackup");
            }
        }


/// <summary>
/// 启用自动备份后，文档机会根据您所设置的备份时间进行自动备份。
/// </summary>
public static string DlgAutoBackup_Tip_EnableBackup
        {
            get
            {
                // This tip and DlgAutoBackup_Tip_RestoreAgain carry related reminder texts under
                // different keys. Editing one entry leaves the other unchanged.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_EnableBackup");
            }
        }
/// <summary>
/// 备份时间间隔设置
/// </summary>
public static string DlgAutoBackup_BackupTimeSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_BackupTimeSettings");
            }
        }

/// <summary>
/// 备份时间间隔
/// </summary>
public static string DlgAutoBackup_BackupInterval
        {
            get
            {
                // The interval label and the minutes unit are separate texts. A caller shows them
                // around its own number, since no interval value passes through this getter.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_BackupInterval");
            }
        }

/// <summary>
/// 分钟
/// </summary>
public static string DlgAutoBackup_Minutes
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Minutes");
            }
        }
/// <summary>
/// 后退
/// </summary>
public static string DlgAutoBackup_Back
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Back");
            }
        }
/// <summary>
/// 没有选中文件
/// </summary>
public static string DlgAutoBackup_Tip_NoFileSelected
        {
            get
            {
                // The getter only supplies the message. Whether any file is selected is not known
                // to this class.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_NoFileSelected");
            }
        }


/// <summary>
/// 批量删除
/// </summary>
public static string DlgAutoBackup_Tip_BatchDelete
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_BatchDelete");
            }
        }
/// <summary>
/// 删除【{0}】
/// </summary>
public static string DlgAutoBackup_Tip_Delete
        {
            get
            {
                // Per the summaries, this text and DlgAutoBackup_Tip_DeleteSure are two halves of
                // one prompt, and this half holds a {0}. Each getter returns its half alone:
                // formatting this one and then joining the two is left to the reader.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_Delete");
            }
        }
/// <summary>
/// ， 确认要删除吗？
/// </summary>
public static string DlgAutoBackup_Tip_DeleteSure
        {
            get
            {
                // This half starts with a comma per its summary, so it reads correctly only after
                // the formatted first half. On its own it is a fragment.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_DeleteSure");
            }
        }
/// <summary>
/// 【{0}】无法找到
/// </summary>
public static string DlgAutoBackup_Tip_NoSearchFile
        {
            get
            {
                // Another split message: this text holds {0} and
                // DlgAutoBackup_Tip_NoSearchFromSettings supplies the rest. For example,
                // formatting with "a.pptx" fills the brackets, and the second half follows it.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_NoSearchFile");
            }
        }
/// <summary>
/// “备份路径”，请查看后重试。
/// </summary>
public static string DlgAutoBackup_Tip_NoSearchFromSettings
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_NoSearchFromSettings");
            }
        }
/// <summary>
/// 当前只能打开九个PPT文件
/// </summary>
public static string DlgAutoBackup_Tip_OpenMax
        {
            get
            {
                // The file-count limit named in this message exists only in the translated text.
                // No constant here enforces it, so a different limit elsewhere means editing every
                // language's entry.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_OpenMax");
            }
        }
/// <summary>
/// 备份失败
/// </summary>
public static string DlgAutoBackup_Tip_BackupFail
        {
            get
            {
                // The backup-failure text has no placeholder. Any reason for the failure is not
                // carried through this getter.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_BackupFail");
            }
        }

/// <summary>
/// 再次提醒：启用自动备份后，文档机会根据您所设置的备份时间进行自动备份。
/// </summary>
public static string DlgAutoBackup_Tip_RestoreAgain
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_RestoreAgain");
            }
        }
/// <summary>
/// 保存文件
/// </summary>
public static string DlgAutoBackup_Tip_SaveFile
        {
            get
            {
                // The save-file, restore-file and restoring-file texts are three keys. The same
                // summary word for saving also appears in Mobile_Tip_SaveFile, which is a separate
                // entry.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_SaveFile");
            }
        }
/// <summary>
/// 恢复文件
/// </summary>
public static string DlgAutoBackup_Tip_RestoreFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_RestoreFile");
            }
        }
/// <summary>
/// 正在恢复文件
/// </summary>
public static string DlgAutoBackup_Tip_RestoringFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_RestoringFile");
            }
        }
/// <summary>
/// 启用自动备份
/// </summary>
public static string DlgAutoBackup_Tip_EnableBackupFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_EnableBackupFile");
            }
        }

/// <summary>
/// {0}盘剩余空间不少于
/// </summary>
public static string DlgAutoBackup_Tip_Disk
        {
            get
            {
                // Per the summary the text holds a {0} for a drive letter, and it is returned
                // unformatted. For example string.Format with "C" fills it; the threshold that
                // follows comes from the caller.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_Disk");
            }
        }
/// <summary>
/// 已删除该文件
/// </summary>
public static string DlgAutoBackup_Tip_HasDelete
        {
            get
            {
                // Only the confirmation text for a deleted file is returned. Deleting the file is
                // not done here.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_HasDelete");
            }
        }
/// <summary>
/// 请先启用自动备份
/// </summary>
public static string DlgAutoBackup_Tip_EnableClickBackup
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_EnableClickBackup");
            }
        }
/// <summary>
/// 请输入1-180的整数
/// </summary>
public static string DlgAutoBackup_Tip_EnterNum
        {
            get
            {
                // The 1 to 180 range appears only in the message text. No value is checked in this
                // getter, so the text must be kept in step with whatever validation shows it.
                return MultiLanguageManager.Instance.GetStringByID("DlgAutoBackup_Tip_EnterNum");
            }
        }

/// <summary>
/// 文本助手已开启！
/// </summary>
public static string AIAssistant_ActivatedTip
        {
            get
            {
                // The AI assistant block follows, with keys matching property names. These texts
                // carry no placeholders and are returned as stored.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_ActivatedTip");
            }
        }
/// <summary>
/// 文本助手已开启，由于文本助手跟视频助手互斥，当前视频无法添加智能助手。
/// </summary>
public static string AIAssistant_CantAddTip
        {
            get
            {
                // The conflict message and its confirm-button label are separate keys. A dialog
                // shows both by reading two properties.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_CantAddTip");
            }
        }
/// <summary>
/// 确定
/// </summary>
public static string AIAssistant_CantAddTipConfirm
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_CantAddTipConfirm");
            }
        }

/// <summary>
/// 视频已暂停
/// </summary>
public static string AIAssistant_Speak_VideoPaused
        {
            get
            {
                // The video state texts for paused, resumed and replayed each come from their own
                // key. The getter does not look at any playback state.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_VideoPaused");
            }
        }
/// <summary>
/// 视频开始恢复播放
/// </summary>
public static string AIAssistant_Speak_ResumingVideo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_ResumingVideo");
            }
        }
/// <summary>
/// 视频开始重播
/// </summary>
public static string AIAssistant_Speak_ReplayingVideo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_ReplayingVideo");
            }
        }
/// <summary>
/// 已经快进至当前视频结尾处
/// </summary>
public static string AIAssistant_Speak_ForwardEndVideo
        {
            get
            {
                // Forward-to-end and forwarded are two texts. The getters only return strings, so
                // picking between the limit case and the normal step happens outside this class.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_ForwardEndVideo");
            }
        }
/// <summary>
/// 已为您快进视频
/// </summary>
public static string AIAssistant_Speak_ForwardedVideo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_ForwardedVideo");
            }
        }
/// <summary>
/// 已快退至视频开头
/// </summary>
public static string AIAssistant_Speak_RewoundBeginVideo
        {
            get
            {
                // Rewound-to-start and rewound likewise split the limit case from a normal step,
                // each under its own key.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_RewoundBeginVideo");
            }
        }
/// <summary>
/// 已为您快退视频
/// </summary>
public static string AIAssistant_Speak_RewoundVideo
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Speak_RewoundVideo");
            }
        }
/// <summary>
/// 已为您最大音量
/// </summary>
public static string AIAssistant_MaxVolume_Speak
        {
            get
            {
                // Volume texts come in four keys: maximum, raised, minimum and lowered. No volume
                // level reaches these getters, so the reader decides which one applies.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_MaxVolume_Speak");
            }
        }
/// <summary>
/// 已为您调大音量
/// </summary>
public static string AIAssistant_VolumeRaised_Speak
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_VolumeRaised_Speak");
            }
        }
/// <summary>
/// 已为您最小音量
/// </summary>
public static string AIAssistant_MinVolume_Speak
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_MinVolume_Speak");
            }
        }
/// <summary>
/// 已为您调小音量
/// </summary>
public static string AIAssistant_VolumeLowered_Speak
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_VolumeLowered_Speak");
            }
        }
/// <summary>
/// 已全屏
/// </summary>
public static string AIAssistant_EnterFullScreen
        {
            get
            {
                // The enter and exit full-screen texts are independent keys. Reading one does not
                // affect the other.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_EnterFullScreen");
            }
        }
/// <summary>
/// 已退出全屏
/// </summary>
public static string AIAssistant_ExitFullScreen
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_ExitFullScreen");
            }
        }
/// <summary>
/// 手机端已连接
/// </summary>
public static string Mobile_Connected
        {
            get
            {
                // The mobile block starts here. Connected and disconnected are fixed texts, and
                // the connection state is not tracked by this class.
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Connected");
            }
        }
/// <summary>
/// 手机端已断开连接
/// </summary>
public static string Mobile_Disconnected
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Disconnected");
            }
        }
/// <summary>
/// 已经是最后一页
/// </summary>
public static string Mobile_Tip_OnLastSlide
        {
            get
            {
                // The last-slide and first-slide notices are separate keys. The slide position
                // check is not part of these getters.
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_OnLastSlide");
            }
        }
/// <summary>
/// 已经是首页
/// </summary>
public static string Mobile_Tip_OnFirstSlide
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_OnFirstSlide");
            }
        }
/// <summary>
/// 当前文件无法在手机端保存
/// </summary>
public static string Mobile_Tip_UnavailableNDPX
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_UnavailableNDPX");
            }
        }
/// <summary>
/// 保存文件
/// </summary>
public static string Mobile_Tip_SaveFile
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_SaveFile");
            }
        }
/// <summary>
/// 无法保存空文件
/// </summary>
public static string Mobile_Tip_UnableSaveEmptyFile
        {
            get
            {
                // This message text has no placeholder, so nothing about the file is added to it
                // here.
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_UnableSaveEmptyFile");
            }
        }
/// <summary>
/// 已保存！PC端可"打开本地文件"查看。
/// </summary>
public static string Mobile_Tip_CanOnPC
        {
            get
            {
                // The double quotes in the summary are part of the stored resource text, not a C#
                // literal in this file. No escaping is needed here, and the getter returns them
                // unchanged.
                return MultiLanguageManager.Instance.GetStringByID("Mobile_Tip_CanOnPC");
            }
        }
/// <summary>
/// 生成文稿失败
/// </summary>
public static string AIAssistant_Tip_FailedGenerateAI
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Tip_FailedGenerateAI");
            }
        }
/// <summary>
/// AI 助手不可用
/// </summary>
public static string AIAssistant_Tip_UnavailableAI
        {
            get
            {
                // The generation-failed, unavailable and unrecognized-speech texts are three keys.
                // Each is returned verbatim, with no error detail attached.
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Tip_UnavailableAI");
            }
        }
/// <summary>
/// 无法识别该语音
/// </summary>
public static string AIAssistant_Tip_UnableConvertText
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("AIAssistant_Tip_UnableConvertText");
            }
        }

        /// <summary>
        /// 预览
        /// </summary>
        public static string SwitchMenuBar_Preview
        {
            get
            {
                // The switch menu bar labels start here. Plain labels are returned as stored,
                // while the tooltip getters below also convert line breaks.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_Preview");
            }
        }
        /// <summary>
        /// 调整特效
        /// </summary>
        public static string SwitchMenuBar_EffectOptions
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_EffectOptions");
            }
        }
        /// <summary>
        /// 切换时间
        /// </summary>
        public static string SwitchMenuBar_SwitchTime
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_SwitchTime");
            }
        }
        /// <summary>
        /// 切换声效
        /// </summary>
        public static string SwitchMenuBar_SwitchSound
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_SwitchSound");
            }
        }
        /// <summary>
        /// PPT比例设置
        /// </summary>
        public static string SwitchMenuBar_PPTRatioSetting
        {
            get
            {
                // The ratio setting label is a plain lookup. The tooltip form of the same topic
                // lives under SwitchMenuBar_RatioSetting, a different key.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_PPTRatioSetting");
            }
        }
        /// <summary>
        /// 还原默认
        /// </summary>
        public static string SwitchMenuBar_RestoreDefault
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_RestoreDefault");
            }
        }
        /// <summary>
        /// 应用到所有页面
        /// </summary>
        public static string SwitchMenuBar_ApplyToAllBtn
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_ApplyToAllBtn");
            }
        }
        /// <summary>
        /// 预览$全局预览整页切换，
        /// 可点击播放按钮
        /// </summary>
        public static string SwitchMenuBar_PreviewBtn
        {
            get
            {
                // "\\n" in C# is the two characters backslash and n. Replace swaps every such pair
                // for a real newline, so a stored "A\\nB" is returned as A, a line break, then B.
                // Entries written with real newlines pass through unchanged.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_PreviewBtn").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 调整特效$设置动画、弹动、
        /// 镜头特效等
        /// </summary>
        public static string SwitchMenuBar_EffectBtn
        {
            get
            {
                // The summary shows a '$' between a heading and a body, but this getter does not
                // split on it. The returned text still contains the '$', and only the escaped
                // newlines are converted.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_EffectBtn").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 时间设置$设置切换时间
        /// 和特效时长
        /// </summary>
        public static string SwitchMenuBar_TimeSetting
        {
            get
            {
                // Same conversion as the other tooltip getters. Without the Replace, the
                // two-character escape would appear literally in the tooltip instead of breaking
                // the line.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_TimeSetting").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 声效设置$设置切换声效种类
        /// 和播放状态
        /// </summary>
        public static string SwitchMenuBar_SoundSetting
        {
            get
            {
                // Replace is called on the result of GetStringByID, so that call must return a
                // string object. A null would make the Replace call fail.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_SoundSetting").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 比例设置$设置PPT页面
        /// 比例和预览风格
        /// </summary>
        public static string SwitchMenuBar_RatioSetting
        {
            get
            {
                // The conversion runs on every read, not once, because nothing is cached. The cost
                // is one string scan per access.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_RatioSetting").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 还原$全局还原默认切换，
        /// 特效时长，声效
        /// 等设置
        /// </summary>
        public static string SwitchMenuBar_RestoreBtn
        {
            get
            {
                // The summary spans three lines. Replace converts every occurrence, not just the
                // first, so all escaped breaks in the entry become newlines.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_RestoreBtn").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 应用$应用切换效果到
        /// 所有页面
        /// </summary>
        public static string SwitchMenuBar_ApplyBtn
        {
            get
            {
                // Last of the seven tooltip getters that convert escapes.
                // SwitchMenuBar_ApplyToAllBtn above reads a different key and returns its text
                // without conversion.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_ApplyBtn").Replace("\\n", "\n");
            }
        }
        /// <summary>
        /// 播放效果
        /// </summary>
        public static string SwitchMenuBar_PositiveEffect
        {
            get
            {
                // The positive and reverse effect labels are plain lookups with no escape
                // conversion.
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_PositiveEffect");
            }
        }
        /// <summary>
        /// 反向效果
        /// </summary>
        public static string SwitchMenuBar_ReverseEffect
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("SwitchMenuBar_ReverseEffect");
            }
        }
        /// <summary>
        /// 无声
        /// </summary>
        public static string Switch_SoundEffect_NoSound
        {
            get
            {
                // The transition sound names start here, one key per sound. The English part of
                // each property name is only the key; the label shown is whatever the resource
                // holds.
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_NoSound");
            }
        }
        /// <summary>
        /// 电钻
        /// </summary>
        public static string Switch_SoundEffect_Explode
        {
            get
            {
                // The lookup uses exactly the literal in the name. To change the label shown for
                // this sound, edit its resource entry rather than the key.
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Explode");
            }
        }
        /// <summary>
        /// 吸气
        /// </summary>
        public static string Switch_SoundEffect_Suction
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Suction");
            }
        }
        /// <summary>
        /// 鼓点
        /// </summary>
        public static string Switch_SoundEffect_Hammer
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Hammer");
            }
        }
        /// <summary>
        /// 打字
        /// </summary>
        public static string Switch_SoundEffect_Type
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Type");
            }
        }
        /// <summary>
        /// 咔嗒声
        /// </summary>
        public static string Switch_SoundEffect_Click
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Click");
            }
        }
        /// <summary>
        /// 嗒嗒声
        /// </summary>
        public static string Switch_SoundEffect_Voltage
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Voltage");
            }
        }
        /// <summary>
        /// 钟声
        /// </summary>
        public static string Switch_SoundEffect_Chimes
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Chimes");
            }
        }
        /// <summary>
        /// 鼓声
        /// </summary>
        public static string Switch_SoundEffect_Drumroll
        {
            get
            {
                // The sounds have no ordering or numbering here. A list built from them takes its
                // order from whoever reads the properties.
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Drumroll");
            }
        }
        /// <summary>
        /// 掌声
        /// </summary>
        public static string Switch_SoundEffect_Applause
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Applause");
            }
        }
        /// <summary>
        /// 镭射
        /// </summary>
        public static string Switch_SoundEffect_Laser
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Laser");
            }
        }
        /// <summary>
        /// 穿越
        /// </summary>
        public static string Switch_SoundEffect_Whoosh
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Whoosh");
            }
        }
        /// <summary>
        /// 飞跃
        /// </summary>
        public static string Switch_SoundEffect_Arrow
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Arrow");
            }
        }
        /// <summary>
        /// 现金出纳机
        /// </summary>
        public static string Switch_SoundEffect_Cashreg
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Cashreg");
            }
        }
        /// <summary>
        /// 推挡
        /// </summary>
        public static string Switch_SoundEffect_Push
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Push");
            }
        }
        /// <summary>
        /// 微风
        /// </summary>
        public static string Switch_SoundEffect_Breeze
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Breeze");
            }
        }
        /// <summary>
        /// 钥匙
        /// </summary>
        public static string Switch_SoundEffect_Coin
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Coin");
            }
        }
        /// <summary>
        /// 爆炸
        /// </summary>
        public static string Switch_SoundEffect_Bomb
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Bomb");
            }
        }
        /// <summary>
        /// 相机
        /// </summary>
        public static string Switch_SoundEffect_Camera
        {
            get
            {
                // Last sound label. Adding a sound means adding both a property with its key here
                // and an entry in each language resource.
                return MultiLanguageManager.Instance.GetStringByID("Switch_SoundEffect_Camera");
            }
        }
        /// <summary>
        /// 建议针对低性能的显卡，测试版模式使用，可提升您的视觉体验
        /// </summary>
        public static string UIDlgQualitySetting_HelpInfo
        {
            get
            {
                // The quality-setting dialog texts start here, and all are returned verbatim.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_HelpInfo");
            }
        }
        /// <summary>
        /// 您可根据设备的配置或画质要求，对渲染器画质的相关参数进行调
        /// 整
        /// </summary>
        public static string UIDlgQualitySetting_Description
        {
            get
            {
                // The summary wraps onto two lines, but unlike the SwitchMenuBar tooltips this
                // getter does no escape conversion. A backslash-n pair stored in this entry would
                // show as written.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Description");
            }
        }
        /// <summary>
        /// 建议开启5，全景>=720p请开启3，或者关闭对象反射，否则加载
        /// 速度较慢
        /// </summary>
        public static string UIDlgQualitySetting_Material_Description
        {
            get
            {
                // The numbers in this description are part of the text only. No quality level or
                // resolution is checked or set by this getter.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Material_Description");
            }
        }
        /// <summary>
        /// 开启MSAA能够降低模型边缘的锯齿感，但是性能跟内存耗费较高
        /// </summary>
        public static string UIDlgQualitySetting_AA_Description
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_AA_Description");
            }
        }
        /// <summary>
        /// 开启“对象阴影”能够显示模型产生的阴影，但是加载速度会较慢
        /// </summary>
        public static string UIDlgQualitySetting_Shadow_Description
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Shadow_Description");
            }
        }
        /// <summary>
        /// 开启“环境光遮蔽”能够提升模型边缘缝隙处细节
        /// </summary>
        public static string UIDlgQualitySetting_AO_Description
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_AO_Description");
            }
        }
        /// <summary>
        /// 推荐
        /// </summary>
        public static string UIDlgQualitySetting_Recommended
        {
            get
            {
                // The Recommended and Tips labels are short single keys, used as separate
                // captions.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Recommended");
            }
        }
        /// <summary>
        /// 提示
        /// </summary>
        public static string UIDlgQualitySetting_Tips
        {
            get
            {
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Tips");
            }
        }

        /// <summary>
        /// 降低画质可以提高性能，但会影响效果。
        /// </summary>
        public static string UIDlgQualitySetting_Lower_Tips_Content
        {
            get
            {
                // The last entry in the class follows the same shape: a fixed key, a fresh manager
                // lookup on each read, and no caching or formatting.
                return MultiLanguageManager.Instance.GetStringByID("UIDlgQualitySetting_Lower_Tips_Content");
            }
        }
    }
}
