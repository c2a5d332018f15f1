/*
 * Makes a copy of an object for page cloning. If the target is ICloneable and its Clone returns a
 * non-null object that is a different reference, that object is used. In every other case,
 * including a Clone that returns null or the target itself, the copy comes from
 * DataConvertUtility.ConvertToInstance. A null target gives null.
 */
using UnityEngine;
using System;

using PriviZo.DataProvider;
using PriviZo.DataProvider.DataConvert;
using PriviZo.DataProvider.BaseData;
using PriviZo.ActionComponent;

namespace PriviZo.PPTPage
{
    class DataConvertHelper
    {
        public static object CopyTargetObject(object target)
        {
            object result = null;
            if (target != null)
            {
                bool bPathCopy = true;
                if (target is ICloneable)
                {
                    object tempObj = (target as ICloneable).Clone();
                    if (tempObj != null)
                    {
                        if (tempObj != target)
                        {
                            bPathCopy = false;
                            result = tempObj;
                        }
                    }
                }
                if (bPathCopy)
                {
                    result = DataConvertUtility.ConvertToInstance(target);
                }
            }
            return result;
        }
    }
}
