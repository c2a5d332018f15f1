/*
 * Wraps a dictionary or a list so Unity's serializer can store it. The dictionary form flattens
 * its entries into parallel key and value lists before serialization and rebuilds the dictionary
 * from them afterwards, while the list form just holds the list in a serialized field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JsonConfig
{
    /// <summary>
    /// 字典序列化
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    [System.Serializable]
    public class Serialization<TKey, TValue> : ISerializationCallbackReceiver
    {
        [SerializeField]
        List<TKey> keys;
        [SerializeField]
        List<TValue> values;

        Dictionary<TKey, TValue> target;
        public Dictionary<TKey, TValue> ToDictionary() { return target; }

        public Serialization(Dictionary<TKey, TValue> target)
        {
            this.target = target;
        }

        public void OnBeforeSerialize()
        {
            // Keys and Values enumerate in matching order, so index i in both lists belongs to one
            // entry; a null target throws here.
            keys = new List<TKey>(target.Keys);
            values = new List<TValue>(target.Values);
        }

        public void OnAfterDeserialize()
        {
            // Unequal list lengths drop the extra items, and a repeated key makes Add throw.
            var count = System.Math.Min(keys.Count, values.Count);
            target = new Dictionary<TKey, TValue>(count);
            for (var i = 0; i < count; ++i)
            {
                target.Add(keys[i], values[i]);
            }
        }
    }

    /// <summary>
    /// 列表序列化
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [System.Serializable]
    public class Serialization<T>
    {
        [SerializeField]
        List<T> target;
        public List<T> ToList() { return target; }

        public Serialization(List<T> target)
        {
            this.target = target;
        }
    }
}
