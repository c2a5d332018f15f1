/*
 * Holds three fixed page addresses as compile-time constants. Code that references them gets the
 * values copied in at build time.
 */
namespace EvvoTix.CefHelper
{
    public static class CefItemUrlManager
    {
        public const string lotteryUrl = "http://lottery.example/#/login/";
        public const string weChat = "https://web.wechat.com/?lang=zh_CN";
        public const string publicAccount = "https://mp.weixin.qq.com/s?__biz=MzA5MTcyOTE1MQ==&mid=502879178&idx=1&sn=00b7b81caec6e8b83df4ddc0f70661e8&scene=18#rd";
    }
}
