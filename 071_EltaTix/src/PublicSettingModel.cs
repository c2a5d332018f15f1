using SylaTec;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 基础设置模型
    /// </summary>
    public class PublicSettingModel
    {
        /// <summary>
        /// 取消对象后显示快捷工具
        /// </summary>
        public bool EnableShortcutToolBySelect = true;

        /// <summary>
        /// 打开右键菜单时显示快捷工具
        /// </summary>
        public bool EnableShortcutToolByRightMenu = true;

        /// <summary>
        /// 开启基本操作组件快捷键
        /// </summary>
        public bool EnableBasicOperationShortcut = false;

        /// <summary>
        /// 是否使用默认的Exe打开PPT
        /// </summary>
        public int IsDefaultOpenExe = 2;

        /// <summary>
        /// 自动备份配置
        /// </summary>
        public AutoBackupConfig autoBackupConfig;

        /// <summary>
        /// 默认放映模版
        /// </summary>
        public string defaultDisplayTemplateId = string.Empty;

        /// <summary>
        /// 放映模版设置为默认模版，转载放映模版提示消息未显示
        /// </summary>
        public bool isDisplayTemplateApplyDefaultNotify = true;

        /// <summary>
        /// 临时3D模型存放目录，尽可能与3DPPTPublish_3DCloud/PictureModel/下的模型存放目录一致
        /// </summary>
        public string temp3DModelDirectory = string.Empty;

        /// <summary>
        /// 下载目录
        /// </summary>
        public string downloadDirectory;

        /// <summary>
        /// 保存主题
        /// </summary>
        public bool saveThemeFlag;

        /// <summary>
        /// 语言
        /// </summary>
        public LanguageType language;

        /// <summary>
        /// 资源区域（本地素材）
        /// </summary>
        public ResourceType resourceRegion;

        /// <summary>
        /// 帧率
        /// </summary>
        public int FrameRate;

        /// <summary>
        /// 录制分辨率等级（低、正常、高）
        /// </summary>
        public int recorderResolutionLevel;

        /// <summary>
        /// 智能开关
        /// </summary>
        public bool intelligentSwitch = true;

        /// <summary>
        /// 开启页面切换动画
        /// </summary>
        public bool IsUsePageAnimation = false;

        /// <summary>
        /// 记录更新启动互动
        /// </summary>
        public bool IsUpdateStart = false;

        /// <summary>
        /// 构造
        /// </summary>
        public PublicSettingModel()
        {
            // Json.NET builds the model through this constructor, so a key missing from the file
            // keeps its initialiser value: IsDefaultOpenExe stays 2 and autoBackupConfig is a new
            // instance, not null. GetDefaultModel replaces it with
            // AutoBackupConfig.GetDefaultConfig().
            autoBackupConfig = new AutoBackupConfig();
        }
    }
}
