/*
 * Reads, opens, creates and deletes Windows registry keys and string values under a root hive
 * chosen by RegistryKeyRoot. Every method repeats the same switch to map the enum to the Registry
 * hive of the same name, falling back to CurrentUser for an undefined value. Each method then acts
 * on a subkey path relative to that hive. The class keeps no state, and keys it returns stay open
 * and belong to the caller to close. Reads go through a read-only open, while the other methods
 * return or use writable keys.
 */
using Microsoft.Win32;
/**
 * 此类用于操作注册表 windows系统目录
 */
namespace PriviZo.TcpModule
{
    public static class RegeditTool
    {
        /// <summary>
        /// Each member picks the Registry hive of the same name in every switch below.
        /// </summary>
        public enum RegistryKeyRoot
        {
            ClassesRoot,CurrentConfig,CurrentUser,LocalMachine,Users
        }

        /**
         * 得到指定目录path下的value 维值键
         * **/
        public static string GetRegisterValue(string path,string key,RegistryKeyRoot rootType)
        {
            RegistryKey root;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    root = Registry.ClassesRoot;
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    root = Registry.CurrentConfig;
                    break;
                case RegistryKeyRoot.CurrentUser:
                    root = Registry.CurrentUser;
                    break;
                case RegistryKeyRoot.LocalMachine:
                    root = Registry.LocalMachine;
                    break;
                case RegistryKeyRoot.Users:
                    root = Registry.Users;
                    break;
                // Reached only for an int cast outside the defined members, such as
                // (RegistryKeyRoot)9.
                default:
                    root = Registry.CurrentUser;
                    break;
            }

            // The key is opened read-only (false), so values can be read but not changed through
            // it.
            RegistryKey key2 = root.OpenSubKey(path, false);
            // Null is returned both when the subkey path does not exist and when it has no value
            // by that name, so callers cannot tell the two apart.
            if (key2 == null || key2.GetValue(key)==null)
            {
                return null;
            }
            // ToString yields text for any value kind, so a DWORD of 5 comes back as "5".
            return key2.GetValue(key).ToString();           
        }

        public static RegistryKey GetRegisterKey(string path,RegistryKeyRoot rootType)
        {
            RegistryKey root;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    root = Registry.ClassesRoot;
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    root = Registry.CurrentConfig;
                    break;
                case RegistryKeyRoot.CurrentUser:
                    root = Registry.CurrentUser;
                    break;
                case RegistryKeyRoot.LocalMachine:
                    root = Registry.LocalMachine;
                    break;
                case RegistryKeyRoot.Users:
                    root = Registry.Users;
                    break;
                default:
                    root = Registry.CurrentUser;
                    break;
            }

            // The key is opened writable (true), and null comes back when the path does not exist.
            // A non-null key must be closed by the caller.
            RegistryKey key2 = root.OpenSubKey(path, true);
            if (key2 == null)
            {
                return null;
            }
            return key2;
        }
        /// <summary>
        /// 得到指定path下的注册表项
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static RegistryKey SetRegisterKey(string path,RegistryKeyRoot rootType)
        {
            RegistryKey root;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    root = Registry.ClassesRoot;
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    root = Registry.CurrentConfig;
                    break;
                case RegistryKeyRoot.CurrentUser:
                    root = Registry.CurrentUser;
                    break;
                case RegistryKeyRoot.LocalMachine:
                    root = Registry.LocalMachine;
                    break;
                case RegistryKeyRoot.Users:
                    root = Registry.Users;
                    break;
                default:
                    root = Registry.CurrentUser;
                    break;
            }
            // CreateSubKey opens the path if it exists or creates every missing level, and returns
            // a writable key either way.
            RegistryKey key2 = root.CreateSubKey(path);

            return key2;
        }

        /**
         * 删除指定path的注册表项
         * 
         * **/
        public static void DeleteRegisterKey(string path, string key,RegistryKeyRoot rootType)
        {
            RegistryKey root;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    root = Registry.ClassesRoot;
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    root = Registry.CurrentConfig;
                    break;
                case RegistryKeyRoot.CurrentUser:
                    root = Registry.CurrentUser;
                    break;
                case RegistryKeyRoot.LocalMachine:
                    root = Registry.LocalMachine;
                    break;
                case RegistryKeyRoot.Users:
                    root = Registry.Users;
                    break;
                default:
                    root = Registry.CurrentUser;
                    break;
            }

            // With false, a missing subkey raises no error, but DeleteSubKey still throws if the
            // subkey has child subkeys.
            root.DeleteSubKey(path, false);
        }
        /**
         *  name 键名
         *  keyValue 键值
         *  path  值路径
         * ***/
        public static void CreateRegisterKey(string name, string keyValue, string path, RegistryKeyRoot rootType)
        {
            RegistryKey root;
            switch (rootType)
            {
                case RegistryKeyRoot.ClassesRoot:
                    root = Registry.ClassesRoot;
                    break;
                case RegistryKeyRoot.CurrentConfig:
                    root = Registry.CurrentConfig;
                    break;
                case RegistryKeyRoot.CurrentUser:
                    root = Registry.CurrentUser;
                    break;
                case RegistryKeyRoot.LocalMachine:
                    root = Registry.LocalMachine;
                    break;
                case RegistryKeyRoot.Users:
                    root = Registry.Users;
                    break;
                default:
                    root = Registry.CurrentUser;
                    break;
            }

            // Any missing part of path is created first, so the value can be written even on a
            // fresh key.
            RegistryKey key2 = root.CreateSubKey(path);

            // keyValue is stored as a REG_SZ string under name, replacing any existing value with
            // that name.
            key2.SetValue(name, keyValue, RegistryValueKind.String);
        }
    }       
}
