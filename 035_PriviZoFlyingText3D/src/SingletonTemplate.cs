/*
 * Holds one static instance per closed type T in two generic singleton classes. TSingleton builds
 * its instance lazily on the first GetInstance call, under a lock, while TSingletonExt needs an
 * explicit CreateInstance before GetInstance returns anything. Both log constructor failures and
 * return null, and Destroy clears the stored instance so a later call can build a fresh one.
 */
using System;

namespace PriviZo.FlyingText3D
{
    /// <summary>
    /// this singleton used only in c# calss not unity monobehaviour
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal class TSingleton<T> where T : class, new()
    {
        protected TSingleton() { }
        /// <summary>
        /// Each closed type T gets its own lock object, so different singleton types never wait on
        /// one another.
        /// </summary>
        private static object locker = new Object();

        protected static T instance = null;

        public static T GetInstance()
        {
            if (instance == null)
            {
                lock (locker)
                {
                    // Checked again inside the lock because another thread may have built the
                    // instance between the outer check and taking the lock.
                    if (instance == null)
                    {
                        try
                        {
                            instance = new T();
                        }
                        catch (Exception e)
                        {
                            Log.LogError(string.Format("New Instance exception:{0}", e.Message));
                            // The instance stays null, so the next GetInstance call runs the
                            // constructor again.
                            return null;
                        }
                    }
                }
            }

            return instance;
        }

        public static void Destroy()
        {
            instance = null;
        }
    }

    /// <summary>
    /// this is the more safe singleton
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TSingletonExt<T> where T : class, new()
    {
        protected TSingletonExt() { }

        protected static T instance = null;

        public static T CreateInstance()
        {
            // A second create returns null rather than the existing instance, so callers must use
            // GetInstance to reach it.
            if (instance != null)
            {
                Log.LogWarning(string.Format("You have already Create this Instance, i will give u a null value!! Type:{0}",
                    typeof(T)));
                return null;
            }

            try
            {
                instance = new T();
            }
            catch (Exception e)
            {
                Log.LogError(string.Format("New Instance exception:{0}", e.Message));
                return null;
            }

            return instance;
        }

        public static T GetInstance()
        {
            if (instance == null)
            {
                Log.LogWarning(string.Format("Please Create Instance before Get it!! Type:{0}", typeof(T)));
            }

            return instance;
        }

        public static void Destroy()
        {
            instance = null;
        }
    }
}
