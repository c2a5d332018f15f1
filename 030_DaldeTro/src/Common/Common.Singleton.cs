/*
 * Gives a lazily created, single shared T per closed generic type, built when Instance is first
 * read, through the nested class's static initializer.
 */
namespace DaldeTro.Common
{
    /// <summary>
    /// 通用单件模版
    /// </summary>
    public class Singleton<T> where T : new()
    {
        #region 实例
        public static T Instance
        {
            get { return SingletonCreator.instance; }
        }
        //确保类型初始化时是线程安全的。
        class SingletonCreator
        {
            internal static readonly T instance = new T();
        }
        #endregion 实例
    }
}
