/*
 * Gives each subclass T one shared instance, built by new T() in the static field initializer.
 */
namespace BasicOperation
{
    /// <summary>
    /// 单例泛型基类
    /// 继承 Object
    /// </summary>
	public abstract class SingletonBase<T> where T : class, new()
	{ 
        private static T _instance = new T();
        public static T Instance { get { return _instance; } }
	}
}
