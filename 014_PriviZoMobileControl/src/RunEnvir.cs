/*
 * Holds settings that are read elsewhere: registry-path and account constants, plus Port,
 * ConfigCachePath and ReceFilePath, which MobileSdkMgr.InitSdk passes to the native SDK.
 */
namespace PriviZo.MobileControl
{
    static class RunEnvir
    {
        /// < 注册表的key和value
        public const string RegeditPPTPath = "SOFTWARE\\DefaultCompany\\3DPPT";

        /// < 测试帐号
        public const string UserName = "test.user@example.com";

        /// < 测试密码
        public const string Password = "<password>";

        /// < 测试审核用户
        public const string OrgName = "org_esp_app_prod";

        /// < 租户，蜗牛学习环境
        public const string PreProdOrgName = "org_esp_app_preprod";

        /// <  配对监听端口
        public static int Port = 19999;

        /// < 数据缓存目录
        public static string ConfigCachePath = "";

        /// <手机传输的文件所在地
        public static string ReceFilePath = "";
    }
}
