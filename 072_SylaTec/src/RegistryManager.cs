/*
 * Despite the class name, stores the quality index through Unity PlayerPrefs under one key, and
 * returns 0 when the key is absent. A stored 0 and a missing key therefore look the same to
 * callers.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using UnityEngine;
namespace SylaTec
{
    class RegistryManager
    {
        public static int GetRegistData()
        {
            if (PlayerPrefs.HasKey("UnityGraphicsQuality"))
            {
                int value = PlayerPrefs.GetInt("UnityGraphicsQuality");
                return value;
            }
            else
            {
                return 0;
            }
        }
        public static void WriteRegeditData(int tovalue)
        {
            PlayerPrefs.SetInt("UnityGraphicsQuality", tovalue);
        }
    }
}
