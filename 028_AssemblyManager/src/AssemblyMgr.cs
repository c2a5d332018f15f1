/*
 * Loads .NET assemblies from a dll file or a folder of dlls. In one shared instance it stores
 * every type from the registered assemblies that can be assigned to at least one registered filter
 * type. AddAssembly registers assemblies and scans only the new ones against the current filters.
 * AddFilterType merges in new filters and rescans every registered assembly, so the two calls may
 * come in either order and the stored type list only grows. Callers read copies of that list,
 * optionally narrowed to T, or look up a stored type by full name. The GetTypeFromAssembly and
 * GetTypeByAssemblyName overloads run the same filter scan into a fresh list and leave the stored
 * one untouched.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;

namespace AssemblyManager
{
    public class AssemblyMgr
    {
        static AssemblyMgr instance;

        public static AssemblyMgr Instance
        {
            get
            {
                // The instance is created on first access and returned on every later call, so all
                // callers share the same assemblies, filters and types.
                if (null == instance)
                {
                    instance = new AssemblyMgr();
                }
                return instance;
            }
        }

        /// <summary>
        /// 需要忽略的程序集
        /// </summary>
        List<string> m_lstIgnore = new List<string>();

        /// <summary>
        /// 所有类型集
        /// </summary>
        List<Type> m_listClassType = new List<Type>();

        /// <summary>
        /// 过滤类型集
        /// </summary>
        List<Type> m_listFilterType = new List<Type>();

        /// <summary>
        /// 以程序集名字来唯一确定程序集
        /// </summary>
        Dictionary<string, Assembly> m_dicAssemblyByScopeName = new Dictionary<string, Assembly>();

        /// <summary>
        /// 程序集集合
        /// </summary>
        Dictionary<string, Assembly> m_dicAssemblyType = new Dictionary<string, Assembly>();

        /// <summary>
        /// 设置需要忽略的程序集
        /// </summary>
        /// <param name="lstIgnore"></param>
        void SetIgnoreAssembly(List<string> lstIgnore)
        {
            // The list is cleared first, so this call replaces the ignore list rather than
            // extending it. A null or empty argument leaves nothing ignored.
            m_lstIgnore.Clear();
            if (null == lstIgnore || lstIgnore.Count == 0)
            {
                return;
            }

            m_lstIgnore.AddRange(lstIgnore);
        }

        /// <summary>
        /// 是否为忽略的程序
        /// </summary>
        /// <param name="assemeblyName"></param>
        /// <returns></returns>
        bool IsIgnore(string assemeblyName)
        {
            // A trailing ".dll" is stripped so a file name and an assembly name compare alike,
            // e.g. "Plugin.dll" (10 chars, minus 4) becomes "Plugin". The match is then exact and
            // case-sensitive through List.Contains.
            if (assemeblyName.EndsWith(".dll"))
            {
                assemeblyName = assemeblyName.Substring(0, assemeblyName.Length - 4);
            }

            return m_lstIgnore.Contains(assemeblyName);
        }

        /// <summary>
        /// 添加子类类型,过滤掉重复的
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="addType"></param>
        void AddFilterType(List<Type> targetType, List<Type> addType)
        {
            // Null or empty input changes nothing. Null entries are skipped, and new filters keep
            // the order of their first appearance.
            if (null == targetType || null == addType || addType.Count == 0)
            {
                return;
            }
            for (int i = 0; i < addType.Count; i++)
            {
                if (null == addType[i])
                {
                    continue;
                }
                //将类型添加进来,相同的类型忽略
                if (!targetType.Contains(addType[i])) targetType.Add(addType[i]);
            }
        }

        /// <summary>
        /// 获取当前过滤条件下所有的类型集
        /// </summary>
        /// <returns></returns>
        public List<Type> GetClassTypeList()
        {
            // Returns null rather than an empty list when no type has been collected. Otherwise it
            // returns a copy, so callers can change the result without touching the stored list.
            if (null == m_listClassType)
                return null;

            if (m_listClassType.Count <= 0)
                return null;

            List<Type> list = new List<Type>();
            foreach (Type t in m_listClassType)
            {
                list.Add(t);
            }
            return list;
        }

        /// <summary>
        /// 获得指定泛型类型的所有类型,可以是interface或class
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<Type> GetClassTypeList<T>()
        {
            if (null == m_listClassType)
                return null;

            if (m_listClassType.Count <= 0)
                return null;

            List<Type> list = new List<Type>();
            foreach (Type t in m_listClassType)
            {
                // IsAssignableFrom keeps T itself, its subclasses and, when T is an interface, its
                // implementers. For example, T = IFoo with stored [Foo : IFoo, Bar] gives [Foo].
                // No match gives an empty list, while an empty store gives null.
                if (null != t && typeof(T).IsAssignableFrom(t))
                {
                    list.Add(t);
                }
            }

            return list;
        }

        /// <summary>
        /// (全部更新) 刷新列表,同样根据类型刷新过滤列表中所有的类型
        /// </summary>
        void RefreshClassType()
        {
            // Rescans every registered assembly against the whole filter list. Types already
            // stored are skipped inside FilterAddAssembly, so a rescan only adds types that match
            // newly added filters.
            if (null == m_dicAssemblyType)
                return;
            //遍历所有的Assembly
            foreach (KeyValuePair<string, Assembly> key in m_dicAssemblyType)
            {
                //程序集当中所有的类型
                FilterAddAssembly(key.Value, m_listFilterType, ref m_listClassType);
            }
        }

        /// <summary>
        /// 刷新指定的内容
        /// </summary>
        void RefreshClassType(Assembly assType)
        {
            // Scans only the given assembly against the current filters; AddAssembly calls it
            // right after registration.
            FilterAddAssembly(assType, m_listFilterType, ref m_listClassType);
        }

        /// <summary>
        /// 过滤添加至列表中存储
        /// </summary>
        /// <param name="assemblyType"></param>
        /// <param name="filterTypeList"></param>
        /// <param name="targetTypeList"></param>
        /// <returns></returns>
        bool FilterAddAssembly(Assembly assemblyType, List<Type> filterTypeList, ref List<Type> targetTypeList)
        {
            // The stored scan and the one-off GetTypeFromAssembly calls both use this method, and
            // targetTypeList decides where matches go. It returns false when nothing could be
            // scanned (null assembly, ignored name, no filters, GetTypes failing) and true
            // otherwise, even if nothing matched.
            if (null == assemblyType)
                return false;

            // GetName() + "" yields the AssemblyName's string form, the display name including
            // version and culture, and IsIgnore checks that whole string.
            if (IsIgnore(assemblyType.GetName() + ""))
                return false;
            if (null == filterTypeList || filterTypeList.Count == 0)
                return false;
            //程序集当中所有的类型
            Type[] types = null;
            try
            {
                // GetTypes can throw, e.g. ReflectionTypeLoadException when a referenced assembly
                // cannot be resolved. The error is logged and the whole assembly is skipped.
                types = assemblyType.GetTypes();
            }
            catch (Exception e)
            {
                Debug.Log(assemblyType.Location + "\n" + e);
            }

            if (null == types)
                return false;

            foreach (Type t in types)
            {
                // Types already in the target are skipped before any filter test, which keeps the
                // list free of duplicates across rescans.
                if (targetTypeList.Contains(t))
                    continue;
                foreach (Type ft in filterTypeList)
                {
                    // A type is added once if any filter accepts it, and a filter type declared in
                    // this assembly matches itself. Example: with filters [IA, B], a class C
                    // implementing IA is added at IA and the break skips B.
                    if (ft.IsAssignableFrom(t))
                    {
                        targetTypeList.Add(t);
                        break;
                    }
                }
            }
            return true;
        }

        //添加进程序集列表中
        bool AddAssemblyToList(Assembly assemblyType)
        {
            // Assemblies are keyed by FullName. Registering the same full name again returns
            // false, so AddAssembly does not scan it twice.
            if (null == assemblyType)
                return false;

            //相同的程序集过滤
            if (m_dicAssemblyType.ContainsKey(assemblyType.FullName))
                return false;

            //添加至程序集当中
            m_dicAssemblyType[assemblyType.FullName] = assemblyType;

            //以程序集名字判断是否导入过
            string assemblyName = GetAssemblyName(assemblyType);
            if (!string.IsNullOrEmpty(assemblyName))
            {
                // The simple-name index keeps the first assembly seen for a name. A later assembly
                // with the same simple name but another version is still registered and scanned,
                // yet GetTypeByAssemblyName keeps returning the first one.
                if (!m_dicAssemblyByScopeName.ContainsKey(assemblyName))
                {
                    m_dicAssemblyByScopeName[assemblyName] = assemblyType;
                }
            }
            return true;
        }

        /// <summary>
        /// 截取唯一程序集
        /// </summary>
        /// <param name="assemblyType"></param>
        /// <returns></returns>
        string GetAssemblyName(Assembly assemblyType)
        {
            string fullName = assemblyType.FullName;
            if (string.IsNullOrEmpty(fullName))
                return null;
            int index = fullName.IndexOf(',');
            if (index <= 0 || index >= fullName.Length)
                return null;
            return fullName.Substring(0, index);
        }

        /// <summary>
        /// 根据字符获得对象的Type,需要注意的是,必须添加至类型集中
        /// </summary>
        public Type GetAssignedType(string scriptType)
        {
            Type objType = null;
            if (string.IsNullOrEmpty(scriptType))
                return objType;

            // Only types collected through the filters can be found. The compare uses FullName,
            // which is namespace-qualified and marks nested types with '+', so a bare class name
            // returns null.
            if (null != m_listClassType && m_listClassType.Count != 0)
            {
                foreach (Type t in m_listClassType)
                {
                    if (scriptType.Equals(t.FullName))
                    {
                        objType = t;
                        break;
                    }
                }
            }

            return objType;
        }

        /// <summary>
        /// 加载程序集,支持传入文件夹和文件名路径
        /// </summary>
        /// <param name="strDllPath"></param>
        /// <returns> 返回已经正确load完成的类型集</returns>
        List<Assembly> GetAssembly(string strDllPath)
        {
            List<Assembly> listAssembly = new List<Assembly>();

            if (string.IsNullOrEmpty(strDllPath))
                return listAssembly;
            //是否为文件
            if (File.Exists(strDllPath))
            {
                Assembly assembly = LoadAssemblyByPath(strDllPath);
                if (null != assembly)
                {
                    listAssembly.Add(assembly);
                }
            }
            else if (Directory.Exists(strDllPath))
            {
                //包括子目录下的
                var files = Directory.GetFiles(strDllPath, "*.dll", SearchOption.AllDirectories);
                //遍历所有的dll
                foreach (string strFullDllPath in files)
                {
                    if (strFullDllPath.Length <= 0)
                        continue;
                    //加载dll
                    Assembly assembly = LoadAssemblyByPath(strFullDllPath);
                    if (null != assembly)
                    {
                        listAssembly.Add(assembly);
                    }
                }
            }
            return listAssembly;
        }

        /// <summary>
        /// 从文件路径动态加载dll
        /// </summary>
        /// <returns></returns>
        Assembly LoadAssemblyByPath(string strAssemblypath)
        {
            // The whole file is read into memory. A failed read throws out of this method, an
            // empty file returns null, and a bad image is only logged and gives null.
            var byteAry = File.ReadAllBytes(strAssemblypath);

            if (byteAry.Length == 0)
                return null;

            Assembly websocketassembly = null;

            try
            {
                // Loading from bytes leaves the file unlocked on disk, and an assembly loaded this
                // way reports an empty Location.
                websocketassembly = Assembly.Load(byteAry);
            }
            catch (Exception e)
            {
                Debug.Log(strAssemblypath + "\n" + e);
            }

            return websocketassembly;
        }

        public Assembly GetAssembly(Type type)
        {
            Assembly assembly = null;
            try
            {
                // Assembly.GetAssembly throws for a null type; the exception is logged and null is
                // returned.
                assembly = Assembly.GetAssembly(type);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
            return assembly;
        }

        /// <summary>
        /// 添加程序集
        /// </summary>
        /// <param name="assemblies"></param>
        public void AddAssembly(List<Assembly> assemblies)
        {
            if (null != assemblies)
            {
                foreach (Assembly assembly in assemblies)
                {
                    AddAssembly(assembly);
                }
            }
        }

        /// <summary>
        /// 添加程序集
        /// </summary>
        /// <param name="assembly"></param>
        public void AddAssembly(Assembly assembly)
        {
            if (null != assembly)
            {
                // Only a newly registered assembly is scanned. If no filter exists yet the scan
                // adds nothing, and the assembly is picked up later by the rescan in
                // AddFilterType.
                if (AddAssemblyToList(assembly))
                {
                    //刷新列表
                    RefreshClassType(assembly);
                }
            }
        }

        /// <summary>
        /// 添加程序集
        /// </summary>
        /// <param name="path"> 文件夹或程序集路径</param>
        public List<Assembly> AddAssembly(string path)
        {
            // The returned list holds every assembly that loaded, including ones whose full name
            // was already registered and so were not added again.
            List<Assembly> assemblies = GetAssembly(path);
            AddAssembly(assemblies);
            return assemblies;
        }

        /// <summary>
        /// 添加类型过滤器
        /// </summary>
        /// <param name="lstType">添加多个过滤器时,满足其中任意一个即可</param>
        public void AddFilterType(List<Type> lstType)
        {
            if (null == lstType || lstType.Count == 0)
            {
                return;
            }
            // Filters are merged without duplicates and never removed. The full rescan then adds
            // types matching the new filters, and types already stored stay.
            AddFilterType(m_listFilterType, lstType);
            //过滤
            RefreshClassType();
        }

        /// <summary>
        /// 添加过滤类型,目前只支持过滤类型为单类型
        /// </summary>
        /// <param name="type"></param>
        public void AddFilterType(Type type)
        {
            if (null == type)
                return;
            List<Type> listType = new List<Type>();
            listType.Add(type);
            AddFilterType(listType);
        }

        /******指定程序集过滤*******/

        /// <summary>
        /// 目前支持的指定类型
        /// </summary>
        /// <param name="assembly">程序集目录</param>
        /// <param name="lstType"></param>
        /// <returns></returns>
        public List<Type> GetTypeFromAssembly(string assembly, List<Type> lstType)
        {
            // The assemblies are loaded from the path on every call and are not registered.
            // Matches go into a fresh list, and the stored list and filters stay unchanged, though
            // the ignore list still applies.
            if (string.IsNullOrEmpty(assembly) || null == lstType || lstType.Count == 0)
                return null;

            List<Assembly> listAssembly = GetAssembly(assembly);

            return GetTypeFromAssembly(listAssembly, lstType);
        }

        /// <summary>
        /// 从指定路径的程序集中筛选类型
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<Type> GetTypeFromAssembly(string assembly, Type type)
        {
            if (string.IsNullOrEmpty(assembly) || null == type)
                return null;

            List<Assembly> listAssembly = GetAssembly(assembly);
            return GetTypeFromAssembly(listAssembly, new List<Type>() { type });
        }

        /// <summary>
        /// 获取指定程序集,并且自动过滤类型
        /// </summary>
        /// <param name="assemblies"></param>
        /// <param name="lstType"></param>
        /// <returns></returns>
        public List<Type> GetTypeFromAssembly(List<Assembly> assemblies, List<Type> lstType)
        {
            // Matches from all the assemblies collect in one list, so each type appears once.
            // Assemblies that cannot be scanned are skipped. Empty arguments give null, and no
            // match gives an empty list.
            if (null == assemblies || assemblies.Count == 0 || null == lstType || lstType.Count == 0)
                return null;

            List<Type> listReturn = new List<Type>();
            foreach (Assembly assembly in assemblies)
            {
                FilterAddAssembly(assembly, lstType, ref listReturn);
            }

            return listReturn;
        }

        public List<Type> GetTypeFromAssembly(List<Assembly> assemblies, Type type)
        {
            if (null == assemblies || assemblies.Count == 0 || null == type)
                return null;

            return GetTypeFromAssembly(assemblies, new List<Type>() { type });
        }

        public List<Type> GetTypeFromAssembly(Assembly assembly, List<Type> lstType)
        {
            if (null == assembly || null == lstType || lstType.Count == 0)
                return null;

            return GetTypeFromAssembly(new List<Assembly>() { assembly }, lstType);
        }

        public List<Type> GetTypeFromAssembly(Assembly assembly, Type type)
        {
            if (null == assembly || null == type)
                return null;

            return GetTypeFromAssembly(new List<Assembly>() { assembly }, new List<Type>() { type });
        }

        /******指定程序集名字过滤*******/

        /// <summary>
        /// 通过缓存好的已知程序的名字,快速获得过滤之后的类型集
        /// </summary>
        /// <param name="assemblyName"></param>
        public List<Type> GetTypeByAssemblyName<T>(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return null;
            //已程序集名字为键
            if (assemblyName.EndsWith(".dll"))
            {
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
            }
            //该程序集不存在
            if (!m_dicAssemblyByScopeName.ContainsKey(assemblyName))
                return null;

            // The scan filters by T alone, not by the registered filter list, and builds a fresh
            // result.
            return GetTypeFromAssembly(m_dicAssemblyByScopeName[assemblyName], new List<Type>() { typeof(T) });
        }

        public List<Type> GetTypeByAssemblyName(string assemblyName, Type type)
        {
            if (string.IsNullOrEmpty(assemblyName) || null == type)
                return null;
            //已程序集名字为键
            if (assemblyName.EndsWith(".dll"))
            {
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
            }
            //该程序集不存在
            if (!m_dicAssemblyByScopeName.ContainsKey(assemblyName))
                return null;

            // Same lookup as the generic overload, with the filter type passed as an argument.
            return GetTypeFromAssembly(m_dicAssemblyByScopeName[assemblyName], new List<Type>() { type });
        }

        public List<Type> GetTypeByAssemblyName(string assemblyName, List<Type> lstType)
        {
            if (string.IsNullOrEmpty(assemblyName) || null == lstType || lstType.Count == 0)
                return null;
            //已程序集名字为键
            if (assemblyName.EndsWith(".dll"))
            {
                assemblyName = assemblyName.Substring(0, assemblyName.Length - 4);
            }
            //该程序集不存在
            if (!m_dicAssemblyByScopeName.ContainsKey(assemblyName))
                return null;

            // Any type in lstType is enough for a match.
            return GetTypeFromAssembly(m_dicAssemblyByScopeName[assemblyName], lstType);
        }
    }
}
