/*
 * Assigns a new value through a ref parameter only when it differs from the current one, and
 * returns whether an assignment happened. Callers can then skip follow-up work when nothing
 * changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 属性赋值帮助类，值有变化时才赋值
    /// </summary>
    internal static class SetPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Channels are compared with exact float equality, so even tiny differences count as a
            // change.
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
            {
                return false;
            }

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue))
            {
                return false;
            }

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Both null means no change. A null current value with a non-null new value counts as
            // a change.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return false;
            }

            currentValue = newValue;
            return true;
        }
    }
}
