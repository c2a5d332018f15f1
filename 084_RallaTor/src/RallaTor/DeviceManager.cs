/*
 * Passes Unity's SystemInfo.deviceUniqueIdentifier to the given callback synchronously, on the
 * calling thread.
 */
using System;
using UnityEngine;

namespace RallaTor
{
    class DeviceManager
    {
        /// <summary>
        /// 获取设备唯一性ID
        /// </summary>
        /// <param name="action">Action.</param>
        public static void GetDeviceId(Action<string> action)
        {
            action(SystemInfo.deviceUniqueIdentifier);
        }

    }
    

}
