/*
 * Gives code one shared application-wide context, with its own Bundle, through the static Instance
 * field.
 */
namespace Context
{
    /// <summary>
    /// 全局(应用程序)上下文管理
    /// </summary>
    public class ApplicationContext : Context
    {
        public static readonly ApplicationContext Instance = new ApplicationContext();
        public ApplicationContext()
        {
        }
    }
}
