/*
 * Static wrappers over Microsoft.Win32 that read, open, create and delete registry keys and write
 * string values. Every method starts with the same switch, which maps a RegistryKeyRoot to one of
 * the Registry root keys and falls back to CurrentUser. It then works on a subkey path taken
 * relative to that root.
 */
using Microsoft.Win32;
using System;

namespace PriviZo.MobileControl
{
    /// <summary>
    /// 注册表工具
    /// </summary>
    public static class RegeditTool
    {
        /// <summary>
        /// 注册表Key类型枚举
        /// </summary>
        public enum RegistryKeyRoot
        {
            /// <summary>
            /// The members keep their declaration order as values, so ClassesRoot is 0 and Users is
            /// 4.
            /// </summary>
            ClassesRoot,
            CurrentConfig,
            CurrentUser,
            LocalMachine,
            Users
        }

        /// <summary>
        /// 获取注册表某个Key对应的值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <param name="rootType"></param>
        /// <returns></returns>
        public static string GetRegisterValue(string path, string key, RegistryKeyRoot rootType)
        {
            RegistryKey registryKey = null;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    {
                        registryKey = Registry.ClassesRoot;
                    }
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    {
                        registryKey = Registry.CurrentConfig;
                    }
                    break;
                case RegistryKeyRoot.CurrentUser:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
                case RegistryKeyRoot.LocalMachine:
                    {
                        registryKey = Registry.LocalMachine;
                    }
                    break;
                case RegistryKeyRoot.Users:
                    {
                        registryKey = Registry.Users;
                    }
                    break;
                // Reached only by a value cast from an integer outside 0 to 4, which is then
                // treated as CurrentUser.
                default:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
            }

            // The key is opened read-only, and null comes back both for a missing subkey and for a
            // missing value, so a caller cannot tell the two apart.
            var value = registryKey.OpenSubKey(path);
            if (value == null || value.GetValue(key) == null)
                return null;

            // The value is read a second time and turned into text with ToString, so a DWORD comes
            // back as decimal text and a multi-string value as "System.String[]".
            return value.GetValue(key).ToString();
        }

        /// <summary>
        /// 获取注册表Key
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rootType"></param>
        /// <returns></returns>
        public static RegistryKey GetRegisterKey(string path, RegistryKeyRoot rootType)
        {
            RegistryKey registryKey = null;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    {
                        registryKey = Registry.ClassesRoot;
                    }
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    {
                        registryKey = Registry.CurrentConfig;
                    }
                    break;
                case RegistryKeyRoot.CurrentUser:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
                case RegistryKeyRoot.LocalMachine:
                    {
                        registryKey = Registry.LocalMachine;
                    }
                    break;
                case RegistryKeyRoot.Users:
                    {
                        registryKey = Registry.Users;
                    }
                    break;
                default:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
            }

            // The true argument opens the key for writing; a missing subkey gives null, and the
            // returned key is left open for the caller to close.
            var reg = registryKey.OpenSubKey(path, true);
            return reg;
        }

        /// <summary>
        /// 新建注册表Key
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rootType"></param>
        /// <returns></returns>
        public static RegistryKey SetRegisterKey(string path, RegistryKeyRoot rootType)
        {
            RegistryKey registryKey = null;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    {
                        registryKey = Registry.ClassesRoot;
                    }
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    {
                        registryKey = Registry.CurrentConfig;
                    }
                    break;
                case RegistryKeyRoot.CurrentUser:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
                case RegistryKeyRoot.LocalMachine:
                    {
                        registryKey = Registry.LocalMachine;
                    }
                    break;
                case RegistryKeyRoot.Users:
                    {
                        registryKey = Registry.Users;
                    }
                    break;
                default:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
            }

            // CreateSubKey opens the key if it exists, creates any missing keys along the path and
            // returns it writable; it throws UnauthorizedAccessException when the process may not
            // write under that root.
            var reg = registryKey.CreateSubKey(path);
            return reg;
        }

        /// <summary>
        /// 删除注册表Key
        /// </summary>
        /// <param name="path"></param>
        /// <param name="key"></param>
        /// <param name="rootType"></param>
        public static void DeleteRegisterKey(string path, string key, RegistryKeyRoot rootType)
        {
            RegistryKey registryKey = null;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    {
                        registryKey = Registry.ClassesRoot;
                    }
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    {
                        registryKey = Registry.CurrentConfig;
                    }
                    break;
                case RegistryKeyRoot.CurrentUser:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
                case RegistryKeyRoot.LocalMachine:
                    {
                        registryKey = Registry.LocalMachine;
                    }
                    break;
                case RegistryKeyRoot.Users:
                    {
                        registryKey = Registry.Users;
                    }
                    break;
                default:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
            }

            // With throwOnMissingSubKey false a missing subkey is ignored, but a subkey that still
            // has child keys makes DeleteSubKey throw InvalidOperationException.
            registryKey.DeleteSubKey(path, false);
        }

        /// <summary>
        /// 新建注册表值
        /// </summary>
        /// <param name="name"></param>
        /// <param name="keyValue"></param>
        /// <param name="path"></param>
        /// <param name="rootType"></param>
        public static void CreateRegisterKey(string name, string keyValue, string path, RegistryKeyRoot rootType)
        {
            RegistryKey registryKey = null;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    {
                        registryKey = Registry.ClassesRoot;
                    }
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    {
                        registryKey = Registry.CurrentConfig;
                    }
                    break;
                case RegistryKeyRoot.CurrentUser:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
                case RegistryKeyRoot.LocalMachine:
                    {
                        registryKey = Registry.LocalMachine;
                    }
                    break;
                case RegistryKeyRoot.Users:
                    {
                        registryKey = Registry.Users;
                    }
                    break;
                default:
                    {
                        registryKey = Registry.CurrentUser;
                    }
                    break;
            }

            // The path is created when absent, then name is written as a REG_SZ string holding
            // keyValue, replacing any existing value with that name.
            var reg = registryKey.CreateSubKey(path);
            if (reg != null)
            {
                reg.SetValue(name, keyValue, RegistryValueKind.String);
            }
        }
    }
}
