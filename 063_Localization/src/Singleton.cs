/*
 * Gives one shared T per type, built on first access to Instance by the nested class's static
 * initializer.
 */
namespace Localization
{
    public class Singleton<T> where T : new()
    {
        class SingletonCreator
        {
            internal static readonly T instance = new T();
        }

        public static T Instance
        {
            get
            {
                return SingletonCreator.instance;
            }
        }
    }
}
