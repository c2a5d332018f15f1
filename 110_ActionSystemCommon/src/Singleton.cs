/*
 * Gives one shared T per type argument, created by the nested class's static field initializer, so
 * Instance always returns that same object.
 */
namespace ActionSystemCommon
{
    public class Singleton<T> where T : new()
    {
        public static T Instance
        {
            get
            {
                return SingletonCreator.instance;
            }
        }

        private class SingletonCreator
        {
            static internal readonly T instance = new T();
        }
    }
}
