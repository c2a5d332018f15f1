/*
 * Static reflection helpers. Two of them build name-keyed maps of a type's instance properties or
 * fields, optionally limited to members carrying a given attribute type. The third loads an
 * assembly from the bytes of a dll file, logging load errors and returning null on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using UnityEngine;

namespace AssemblyManager
{
    public class AssemblyUtils
    {
        /// <summary>
        /// 获得Type的PropertyInfo,不能获得全部,包括接口信息
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, PropertyInfo> GetClassPropertyInfo(Type type, Type containAttriubte = null)
        {
            // Keys come from the instance properties only. Private members of base classes are
            // not included.
            Dictionary<string, PropertyInfo> dicPrptery = new Dictionary<string, PropertyInfo>();

            // Public and non-public instance members are fetched together, and all non-property
            // members are dropped in the loop.
            MemberInfo[] info = type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            for (int i = 0; i < info.Count(); i++)
            {
                // Only the first property with a given name is kept, so overloaded indexers are collapsed.
                if (info[i].MemberType != MemberTypes.Property || dicPrptery.ContainsKey(info[i].Name))
                    continue;
                //指定属性类型
                if (null != containAttriubte)
                {
                    // When an attribute type is given, a property is kept only if
                    // GetCustomAttributes finds at least one instance of that attribute (inherit
                    // set to true).
                    object[] objs = info[i].GetCustomAttributes(containAttriubte, true);
                    if (objs == null || objs.Length == 0)
                        continue;
                    PropertyInfo propertyInfo = (PropertyInfo)info[i];
                    dicPrptery.Add(info[i].Name, propertyInfo);
                    continue;
                }
                //返回全部属性值
                PropertyInfo myPropertyInfo = (PropertyInfo)info[i];
                dicPrptery.Add(info[i].Name, myPropertyInfo);
            }
            return dicPrptery;
        }

        /// <summary>
        /// 获得Type的FieldInfo
        /// </summary>
        /// <param name="type"></param>
        /// <param name="containAttriubte"></param>
        /// <returns></returns>
        public static Dictionary<string, FieldInfo> GetClassFieldInfo(Type type, Type containAttriubte = null)
        {
            Dictionary<string, FieldInfo> dicField = new Dictionary<string, FieldInfo>();

            // Only instance fields are fetched, both public and non-public; static fields never
            // appear in the map.
            FieldInfo[] info = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            for (int i = 0; i < info.Count(); i++)
            {
                //指定属性类型
                if (null != containAttriubte)
                {
                    // With an attribute type, a field without that attribute is skipped; without
                    // one, every fetched field is added under its name.
                    object[] objs = info[i].GetCustomAttributes(containAttriubte, true);
                    if (objs == null || objs.Length == 0)
                        continue;
                    dicField.Add(info[i].Name, info[i]);
                    continue;
                }
                //返回全部属性值
                dicField.Add(info[i].Name, info[i]);
            }
            return dicField;
        }
        
        /// <summary>
        /// 加载dll文件
        /// </summary>
        /// <param name="strAssemblypath"></param>
        /// <returns></returns>
        public static Assembly LoadAssemblyByPath(string strAssemblypath)
        {
            // A failed file read throws to the caller. A bad image is only logged, and the method
            // then returns null.
            var byteAry = File.ReadAllBytes(strAssemblypath);

            if (byteAry == null)
                return null;

            Assembly websocketassembly = null;

            try
            {
                websocketassembly = Assembly.Load(byteAry);
            }
            catch (Exception e)
            {
                Debug.Log(strAssemblypath + "\n" + e);
            }

            if (null == websocketassembly)
                return null;

            return websocketassembly;
        }
    }
}
