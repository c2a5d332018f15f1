/*
 * Copies an object. A clone from ICloneable is used when Clone returns a distinct non-null object;
 * otherwise DataConvertUtility.ConvertToInstance builds the copy.
 */
using System;
using UnityEngine;
using PriviZo.DataProvider.DataConvert;
namespace SylaTec
{
    /// <summary>
    /// 数据通用类
    /// </summary>
    public class DataConvertHelper
    {
        /// <summary>
        /// 拷贝类，和复制方法有所区别
        /// </summary>
        /// <param name="target">直接拷贝目标类（非ICloneable），目标类必须拥有[ModelProperty]Attribute</param>
        /// <returns></returns>
        public static object CopyTargetObject(object target)
        {
            object result = null;
            // A null target returns null without trying either copy path.
            if (target != null)
            {
                bool needReCreateTarget = true; // ' 是否需要重新创建
                // 若可以克隆
                if (target is ICloneable)
                {
                    object cloneObj = (target as ICloneable).Clone(); // ' 克隆对象
                    if (cloneObj != null)
                    {
                        // A Clone that returns the same instance is not a copy, so it falls
                        // through to the conversion path.
                        if (cloneObj != target)
                        {
                            needReCreateTarget = false;
                            result = cloneObj;
                        }
                    }
                }

                if (needReCreateTarget)
                {
                    result = DataConvertUtility.ConvertToInstance(target); // ' 将复杂结构对象转换成自定义的类的实例(Json结构)
                }
            }

            return result;
        }

    }
}
