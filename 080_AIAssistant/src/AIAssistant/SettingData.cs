

/*
 * Plain settings object read through ConfigManager. Several actions here check MultiCommand and
 * yield one frame before they end when it is set. The primary and secondary character defaults
 * each come as an ID, a URL and a name.
 */
namespace AIAssistant
{
    public class SettingData
    {
		public bool ClearCacheAfterQuit = true;
        /// <summary>
        /// 角色模块初始化
        /// </summary>
        public bool InitCharacterModule = true;
        /// <summary>
        /// debug模式开关
        /// </summary>
        public bool DebugMode = false;
        /// <summary>
        /// 显示debug日志开关
        /// </summary>
        public bool ShowDebugLog = false;
        /// <summary>
        /// Windows模式移动拖拽开关
        /// </summary>
        public bool IsWindowDragable = false;

        /// <summary>
        /// 主角色
        /// </summary>
        public int DefaultCharacterID = 0;
        /// <summary>
        /// URL and name that go with DefaultCharacterID; both start empty.
        /// </summary>
        public string DefaultCharacterUrl = "";
        public string DefaultCharacterName = "";
        /// <summary>
        /// 副角色
        /// </summary>
        public int DefaultForkCharacterID = 0;
        /// <summary>
        /// URL and name that go with DefaultForkCharacterID; both start empty.
        /// </summary>
        public string DefaultForkCharacterUrl = "";
        public string DefaultForkCharacterName = "";

        /// <summary>
        /// Account and intent fields all start as empty strings.
        /// </summary>
        public string UserName = "";
        public string Password = "";
        public string Intent_PID ="";
        public string Intent_Env = "";

        public string CharacterFilter = "";

        /// <summary>
        /// 是否使用http轮询机制
        /// </summary>
        public bool EnablePolling = false;

        /// <summary>
        /// 是否启用push客户端
        /// </summary>
        public bool EnablePushClient = false;

        /// <summary>
        /// 是否不等待上一命令的执行结束
        /// </summary>
        public bool MultiCommand = false;
    }
}
