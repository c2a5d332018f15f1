/*
 * Gives each type T one shared instance, created by the static field initializer and read through
 * Instance.
 */
using UnityEngine;

namespace PriviZo.ThreeDChart
{
    public abstract class SingletonBase<T> where T : class, new()
    {
        //实例
        private static T _instance = new T();

        public static T Instance { get { return SingletonBase<T>._instance; } }

        //保护构造函数  阻止new的时候调用构造函数
        protected SingletonBase()
        {
        }
    }
}
