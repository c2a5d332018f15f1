/*
 * Converts saved text into typed values for action parameters and provides angle and axis helpers.
 * Format splits array text on semicolons and passes each piece, or the whole string, to
 * ConvertSimpleType, which uses System.ComponentModel type converters in either direction.
 * AdjustAngle reduces Euler components beyond a full turn. GetAxisAndSpace maps a rotate-axis
 * choice to a direction, either relative to the camera supplied by ActionModule or in local space.
 */
using System;
using UnityEngine;
using System.Runtime.Remoting;
using Object = UnityEngine.Object;


namespace PriviZo.ActionComponent
{
    public class ActionUtility
    {
        /// <summary>
        /// Null or empty text returns string.Empty whatever the type, and a null type returns the
        /// text unchanged. Array types split on ';', so "1;2;3" for int[] gives {1, 2, 3}.
        /// </summary>
        public static object Format(string str, Type type)
        {
            if (string.IsNullOrEmpty(str))
                return string.Empty;
            if (type == null)
                return str;
            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                var strs = str.Split(';');
                var array = Array.CreateInstance(elementType, strs.Length);
                for (int i = 0, c = strs.Length; i < c; i++)
                {
                    var element = strs[i];
                    array.SetValue(ConvertSimpleType(element, elementType), i);
                }
                return array;
            }
            return ConvertSimpleType(str, type);
        }

        /// <summary>
        /// Returns the value unchanged when it is null or already of the target type, and null for
        /// an empty string. Otherwise it first asks the target type's converter to convert from the
        /// value, then falls back to the value type's converter to convert to the target; turning
        /// int 5 into a string takes the fallback through Int32Converter. If neither converter can
        /// do it, or the conversion throws, an InvalidOperationException is raised.
        /// </summary>
        public static object ConvertSimpleType(object value, Type destinationType)
        {
            if (value == null || destinationType.IsInstanceOfType(value))
            {
                return value;
            }

            //以下是自定义类型转换
            //默认Vector2、Vector3、Vector4类型转换为string[]需要注册TypeDescriptor，写起来比较麻烦，所以加了转换
            //注意这里是单向转换
            #region 排除custom convert
            string descriptionString;
            //此转换保证string参数类型会转换为string[]为null
            if (value is string && string.IsNullOrEmpty(descriptionString = (string)value))
            {
                return null;
            }
            #endregion

            #region 默认类型转换
            System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(destinationType);

            var b = converter.CanConvertFrom(value.GetType());
            if (!b)
            {
                converter = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
            }

            if (!b && !converter.CanConvertTo(destinationType))
            {
                throw new InvalidOperationException("无法转换成类型：" + value + "==>" + destinationType);
            }

            try
            {
                object returnValue = b
                    ? converter.ConvertFrom(null, null, value)
                    : converter.ConvertTo(null, null, value, destinationType);

                return returnValue;

            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("类型转换出错：" + value + "==>" + destinationType, ex);
            }
            #endregion
        }

        /// <summary>
        /// Components above 360 or below -360 are reduced by remainder and keep their sign: 450
        /// becomes 90 and -450 becomes -90, while values within ±360, including ±360 itself, are
        /// kept. With SameSign, negative components get 360 added, so -90 becomes 270.
        /// </summary>
        public static Vector3 AdjustAngle(Vector3 angle,bool SameSign = false)
        {
            // x 1 to 360  -1 to -360 x轴eulerAngles字段会自动纠正angles逻辑， 导致计算异常
            angle.x = angle.x > 360 ? angle.x % 360 : angle.x;
            angle.x = angle.x < -360 ? angle.x % 360 : angle.x;

            // y 180 to 360  -180 to -360
            angle.y = angle.y > 360 ? angle.y % 360 : angle.y;
            angle.y = angle.y < -360 ? angle.y % 360 : angle.y;
            //z 
            angle.z = angle.z > 360 ? angle.z % 360 : angle.z;
            angle.z = angle.z < -360 ? angle.z % 360 : angle.z;

            if (SameSign)
            {
                angle.x = angle.x < 0 ? angle.x + 360 : angle.x;
                angle.y = angle.y < 0 ? angle.y + 360 : angle.y;
                angle.z = angle.z < 0 ? angle.z + 360 : angle.z;
            }

            return angle;
        }

        /// <summary>
        /// When a camera callback is registered, axes follow the camera's world directions in world
        /// space; otherwise they are fixed unit axes in the object's own space. Unrecognized values
        /// fall back to down in both cases.
        /// </summary>
        internal static void GetAxisAndSpace(ActionRotateAxis rotateAxis, out Vector3 axis, out Space space)
        {
            if (ActionModule.Instance.OnGetCameraTransformFunc != null)
            {
                //相对摄像机
                Transform cameraT = ActionModule.Instance.OnGetCameraTransformFunc();

                space = Space.World;

                switch (rotateAxis)
                {
                    case ActionRotateAxis.Forward: axis = cameraT.forward; break;
                    case ActionRotateAxis.Back: axis = -cameraT.forward; break;
                    case ActionRotateAxis.Up: axis = cameraT.up; break;
                    case ActionRotateAxis.Down: axis = -cameraT.up; break;
                    case ActionRotateAxis.Left: axis = -cameraT.right; break;
                    case ActionRotateAxis.Right: axis = cameraT.right; break;
                    default: axis = -cameraT.up; break;
                }
            }
            else
            {
                //局部空间
                space = Space.Self;
                switch (rotateAxis)
                {
                    case ActionRotateAxis.Forward: axis = Vector3.forward; break;
                    case ActionRotateAxis.Back: axis = Vector3.back; break;
                    case ActionRotateAxis.Up: axis = Vector3.up; break;
                    case ActionRotateAxis.Down: axis = Vector3.down; break;
                    case ActionRotateAxis.Left: axis = Vector3.left; break;
                    case ActionRotateAxis.Right: axis = Vector3.right; break;
                    default: axis = Vector3.down; break;
                }
            }
        }
    }
}
