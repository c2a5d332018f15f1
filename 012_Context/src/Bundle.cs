/*
 * Stores values of any type under string keys, ignoring null or empty keys on write and returning
 * null or default for them on read. MergeBundle reads the second bundle's dictionary directly
 * through GetDictionary to fill gaps in the first.
 */
using System.Collections.Generic;

namespace Context
{
    public class Bundle
    {
        private Dictionary<string, object> mDicBundle = new Dictionary<string, object>();

        /// <summary>
        /// 传入数据
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public void PutValue(string key, object value)
        {
            // A null or empty key is silently dropped, and writing an existing key overwrites its
            // value.
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            mDicBundle[key] = value;
        }

        /// <summary>
        /// 获取Bundle的值
        /// </summary>
        /// <param name="key">检索的key</param>
        /// <returns>对应的值</returns>
        public object GetValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            // Checking first makes a missing key return null instead of throwing
            // KeyNotFoundException.
            if (!mDicBundle.ContainsKey(key))
            {
                return null;
            }
            return mDicBundle[key];
        }

        /// <summary>
        /// 范型
        /// </summary>
        /// <typeparam name="T">范型类型</typeparam>
        /// <param name="key">key</param>
        /// <returns>检索的值</returns>
        public T GetValue<T>(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return default(T);
            }
            if (!mDicBundle.ContainsKey(key))
            {
                return default(T);
            }
            // A stored null gives default(T), so for a value type such as int it yields 0 rather
            // than failing.
            if (mDicBundle[key] == null)
            {
                return default(T);
            }
            // Throws InvalidCastException when the stored object is not a T; for example, a boxed
            // int read as long fails.
            return ((T)(this.mDicBundle[key]));
        }

        /// <summary>
        /// 获取Bundle的字典
        /// </summary>
        internal Dictionary<string, object> GetDictionary()
        {
            // Returns the live dictionary rather than a copy, so edits through it change this
            // bundle.
            return mDicBundle;
        }

        /// <summary>
        /// 合并两个Bundle的值, 第一个优先
        /// </summary>
        /// <param name="primary">优先级强的Bundle</param>
        /// <param name="secondary">优先级弱的Bundle</param>
        /// <returns>合并后的结果</returns>
        public static Bundle MergeBundle(Bundle primary, Bundle secondary)
        {
            if (primary == null)
            {
                return secondary;
            }
            if (secondary == null)
            {
                return primary;
            }
            // Primary is changed in place and returned, and keeps its own value on a shared key:
            // primary {a:1} with secondary {a:2,b:3} becomes {a:1,b:3}.
            Dictionary<string, object> primaryDic = primary.GetDictionary();
            foreach (KeyValuePair<string, object> pair in secondary.GetDictionary())
            {
                if (!primaryDic.ContainsKey(pair.Key))
                {
                    primaryDic.Add(pair.Key, pair.Value);
                }
            }
            return primary;
        }
    }
}
