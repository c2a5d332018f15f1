/*
 * Loads managed assemblies at runtime and keeps a registry of the classes in them that derive from
 * or implement chosen filter types. DynamicLoader reads DLL files from disk as bytes, loads them,
 * and hands them to the AssemblyMgr singleton. AssemblyMgr.Filter resets the assembly list,
 * records the filter types and collects the matching classes into one shared class list.
 * FactoryStorage is read from an XML configuration through Xmlserializer. Each FactoryInfo then
 * finds its factory and hierarchy classes among those registered with AssemblyManager.AssemblyMgr
 * by module name, and builds them through ReflectionCaller. FactoryStorage indexes the factories
 * by scene node type and by lowercase file suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.Reflection.Emit;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// C#脚本动态加载模块
/// </summary>
namespace SceneMgr
{
    #region 程序集管理类 - 负责管理C#程序集
    /// <summary>
    /// 程序集管理类,集中管理添加到程序集里面的类，以及加入的程序集
    /// </summary>
    class AssemblyMgr
    {
        /// <summary>
        /// 程序集管理类的单间实例
        /// </summary>
        static AssemblyMgr instance;
        /// <summary>
        /// 程序集管理类的单间
        /// </summary>
        public static AssemblyMgr Instance
        {
            get
            {
                // Created on first access, without locking.
                if (instance == null)
                {
                    instance = new AssemblyMgr();
                }
                return instance;
            }
        }

        #region API 接口 - 添加，删除，查找类等操作类

        /// <summary>
        /// 按照过滤规则进行类的过滤
        /// </summary>
        /// <param name="assemblyType">类类型所在的程序集</param>
        /// <param name="filterType">类过滤规则</param>
        /// <returns>过滤后的类类型列表</returns>
        public List<Type> Filter(List<Assembly> assemblyType, List<Type> filterType)
        {
            // Returns null for a null assembly list. The assembly list is reset and refilled, but
            // filter types add up across calls in m_listFilterType, while only filterType is
            // applied here. The returned list is the manager's own m_listClassType and not a copy,
            // so the next Filter call clears and refills it under the caller.
            if (assemblyType == null)
            {
                return null;
            }
            //添加程序集类
            m_listAssemblyType.Clear();
            // AddAssembly drops null entries and any assembly whose FullName is already listed.
            foreach (Assembly ass in assemblyType)
            {
                AddAssembly(ass);
            }
            //type
            AddFilterType(filterType);

            // Clearing first means the result holds only classes from this call's assemblies.
            m_listClassType.Clear();
            //遍历Asss，add type
            foreach (Assembly assemblyDll in m_listAssemblyType)
            {
                FilterAddAssembly(assemblyDll, filterType);
            }
            return m_listClassType;
        }

        /// <summary>
        /// 添加过滤类,程序集中符合过滤条件的类才添加到类映射表与程序集类型映射表中
        /// </summary>
        /// <param name="filterType">过滤类</param>
        public void AddFilterType(List<Type> filterType)
        {
            // Null and duplicate entries are skipped. Types are never removed, so the filter set
            // only grows.
            if (filterType == null || filterType.Count == 0)
            {
                return;
            }

            for (int i = 0; i < filterType.Count; i++)
            {
                if (filterType[i] != null && !m_listFilterType.Contains(filterType[i]))
                {
                    m_listFilterType.Add(filterType[i]);
                }
            }
        }

        /// <summary>
        /// 获取类列表
        /// </summary>
        /// <returns>类列表</returns>
        public List<Type> GetClassTypeList()
        {
            // Returns a copy that callers may change freely. An empty registry gives null rather
            // than an empty list.
            if (m_listClassType == null)
            {
                return null;
            }
            if (m_listClassType.Count <= 0)
            {
                return null;
            }
            List<Type> newClassType = new List<Type>();
            foreach (Type t in m_listClassType)
            {
                newClassType.Add(t);
            }

            return newClassType;
        }
        /// <summary>
        /// 按照泛型获取类列表
        /// </summary>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns>类列表</returns>
        public List<Type> GetClassTypeList<T>()
        {
            // Keeps only classes assignable to T. With T an interface, this is every registered
            // implementation, plus T itself if it was registered. The result is null when the
            // registry is empty, but an empty list when nothing matches.
            if (m_listClassType == null)
            {
                return null;
            }
            if (m_listClassType.Count <= 0)
            {
                return null;
            }
            List<Type> newClassType = new List<Type>();
            foreach (Type t in m_listClassType)
            {
                if (t != null && (typeof(T).IsAssignableFrom(t)))
                {
                    newClassType.Add(t);
                }
            }
            return newClassType;
        }


        /// <summary>
        /// 刷新类过滤表
        /// </summary>
        public void RefreshClassType()
        {
            // Scans every recorded assembly again against all the filter types collected so far.
            // Classes already registered are skipped, so this only adds entries.
            foreach (Assembly item in m_listAssemblyType)
            {
                FilterAddAssembly(item, m_listFilterType);
            }
        }

        /// <summary>
        /// 刷新某一个类库
        /// </summary>
        /// <param name="assType"></param>
        public void RefreshClassType(Assembly assType)
        {
            // Scans one assembly against the collected filter types; the assembly does not have to
            // be in the recorded list.
            FilterAddAssembly(assType, m_listFilterType);
        }

        /// <summary>
        /// 添加程序集的类型，程序集类型将被过滤
        /// </summary>
        /// <param name="assemblyType">程序集类型</param>
        /// <param name="filterTypeList">类型过滤类</param>
        /// <returns>添加程序集的类型成功失败结果</returns>

        bool FilterAddAssembly(Assembly assemblyType, List<Type> filterTypeList)
        {
            // A null assembly or a null filter list returns false and leaves the registry
            // unchanged.
            if (assemblyType == null || filterTypeList == null)
            {
                return false;
            }
            //获取程序集中所有的类
            Type[] types = null;
            // GetTypes throws when some types cannot be loaded, for example because of a missing
            // dependency. The error is logged and the assembly is treated as having no types.
            try
            {
                types = assemblyType.GetTypes();
            }
            catch (Exception e)
            {
                Debug.Log(assemblyType.Location + "\n" + e);
            }
            if (types == null)
            {
                return false;
            }
            foreach (Type t in types)
            {
                // Skips classes registered by an earlier call.
                if (m_listClassType.Contains(t))    //去除重复添加的类型
                {
                    continue;
                }
                foreach (Type type in filterTypeList)
                {
                    // IsAssignableFrom is also true for the filter type itself, so a filter type
                    // defined in the scanned assembly is registered too.
                    if (type.IsAssignableFrom(t))
                    {
                        m_listClassType.Add(t);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 添加程序集
        /// </summary>
        /// <param name="assemblyType">程序集</param>
        /// <returns>添加程序集成功失败结果</returns>
        public bool AddAssembly(Assembly assemblyType)
        {
            // Returns false for null, for the same assembly object already in the list, and for a
            // different object with the same FullName. Only the first assembly with a given name
            // is kept.
            if (assemblyType == null)
            {
                return false;
            }
            if (m_listAssemblyType == null)
            {
                return false;
            }
            if (m_listAssemblyType.Contains(assemblyType))
            {
                return false;
            }
            foreach (Assembly assemblyName in m_listAssemblyType)
            {
                if (assemblyName.FullName == assemblyType.FullName)
                {
                    return false;
                }
            }

            m_listAssemblyType.Add(assemblyType);

            return true;
        }

        /// <summary>
        /// 按照类的别名取得实际的类
        /// </summary>
        /// <param name="scriptType">类的别名</param>
        /// <returns>返回的类</returns>
        public Type GetAssignedType(string scriptType)
        {
            // Matches the full name including the namespace, e.g. "A.B.Foo" and not "Foo". Returns
            // null for an empty name or when no class matches.
            Type classType = null;
            if (string.IsNullOrEmpty(scriptType))
            {
                return classType;
            }
            if (m_listClassType != null && m_listClassType.Count != 0)
            {
                foreach (Type t in m_listClassType)
                {
                    if (scriptType.Equals(t.FullName))
                    {
                        classType = t;
                        break;
                    }
                }
            }
            return classType;
        }

        #endregion

        #region 成员变量 - 表示程序集相关的类对象变量
        List<Type> m_listClassType = new List<Type>();              //类映射表
        List<Type> m_listFilterType = new List<Type>();             //类型过滤类
        List<Assembly> m_listAssemblyType = new List<Assembly>();   //程序集映射表
        #endregion
    }
    #endregion

    #region Dll加载 - 加载C#编写的Framework层
    /// <summary>
    /// Dll动态加载类
    /// </summary>
    public class DynamicLoader
    {
        /// <summary>
        /// 单个例实例
        /// </summary>
        static DynamicLoader instance;
        /// <summary>
        /// Both loading methods set this before GetAndLoadAssembly reads it.
        /// </summary>
        Type filteredType;
        /// <summary>
        /// 单例模式
        /// </summary>
        public static DynamicLoader Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DynamicLoader();
                }
                {
                    // Recomputed on every access: the plug-in folder under the data path in the
                    // editor, and the Managed folder under the data path in a player build.
                    if (Application.isEditor)
                    {
                        EnvAssemblyPath = Application.dataPath + "/Plugins/ThirdPlugins/";
                    }
                    else
                    {
                        EnvAssemblyPath = Application.dataPath + "/Managed/";
                    };
                }
                return instance;
            }
        }
        /// <summary>
        /// 遍历搜索所有的DLL，并且过滤掉不符合的程序集
        /// </summary>
        /// <param name="folderPath">搜索文件夹路径</param>
        /// <param name="filterType">基类过滤规则</param>
        /// <returns></returns>
        public List<Type> TraverseLoadAndFilter(string folderPath, Type filterType)
        {
            // Must be set before GetAndLoadAssembly runs, because that method passes it to
            // Assembly.GetAssembly.
            filteredType = filterType;
            AssemblyMgr manager = AssemblyMgr.Instance;
            List<Assembly> assembles = GetAndLoadAssembly(folderPath);

            List<Type> filterTypes = new List<Type>();
            filterTypes.Add(filterType);

            // The returned list is AssemblyMgr's shared list and changes on the next Filter call.
            return manager.Filter(assembles, filterTypes);
        }

        /// <summary>
        /// 载入指定的程序集，并且过滤掉不符合的程序集
        /// </summary>
        /// <param name="assemblyPath">程序集路径</param>
        /// <param name="filterType">基类过滤规则</param>
        /// <returns>返回的类型</returns>
        public Type LoadAndFilter(string assemblyPath, Type filterType)
        {
            filteredType = filterType;
            List<Assembly> assembles = new List<Assembly>();
            FileInfo info = new FileInfo(assemblyPath);

            // Searches the file's folder and all its subfolders for a DLL with the same file name,
            // so a same-named file in a subfolder can be loaded if it is listed first.
            Assembly ass = LoadAssemblyBySearchAllPath(info.DirectoryName, info.Name);
            if (ass == null)
            {
                return null;
            }
            assembles.Add(ass);

            AssemblyMgr manager = AssemblyMgr.Instance;

            List<Type> filterTypes = new List<Type>();
            filterTypes.Add(filterType);
            // Only the first matching class is returned. When several classes match, the choice
            // follows the order in which the assembly lists its types.
            List<Type> filterTypeLst = manager.Filter(assembles, filterTypes);
            if (filterTypeLst == null || filterTypeLst.Count == 0)
            {
                return null;
            }
            return filterTypeLst[0];
        }
        /// <summary>
        /// 获取指定目录下所有的DLL并且加载
        /// </summary>
        /// <param name="strDllPath">目录的路径</param>
        /// <returns>目录下所有DLL的程序集</returns>

        public List<Assembly> GetAndLoadAssembly(string strDllPath)
        {
            // Always returns a list, which is empty for a null or empty path. The assembly that
            // defines filteredType comes first, followed by every DLL under the folder tree that
            // loads; files that fail are logged inside LoadAssemblyByPath and skipped.
            List<Assembly> assemblies = new List<Assembly>();

            if (string.IsNullOrEmpty(strDllPath))
            {
                return assemblies;
            }

            //初始化DLL所在的程序集
            Assembly a = Assembly.GetAssembly(filteredType);
            if (a != null)
            {
                assemblies.Add(a);
            }

            if (Directory.Exists(strDllPath) == true)
            {
                string[] files = Directory.GetFiles(strDllPath, "*.dll", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].Length > 0)
                    {
                        Assembly ass= LoadAssemblyByPath(files[i]);
                        if (ass != null)
                        {
                            assemblies.Add(ass);
                        }
                    }
                }
            }
            return assemblies;
        }

        /// <summary>
        /// 按照指定的DLL全路径名和程序集名称加载DLL程序集，以二进制方式读取
        /// </summary>
        /// <param name="strAssemblypath">DLL全路径</param>
        /// <returns>DLL程序集</returns>
        public Assembly LoadAssemblyByPath(string strAssemblypath)
        {
            // Reads the whole file before loading, so the assembly is built from memory rather
            // than from the file. An unreadable file logs a warning and returns null; an invalid
            // image logs the exception and returns null. Each call loads a new copy, and
            // AssemblyMgr.AddAssembly ignores a copy whose FullName is already listed.
            byte[] byts = null;
            try
            {
                byts = File.ReadAllBytes(strAssemblypath);
            } catch (Exception)
            {
                Logger.LogWarning(string.Format("Load Assembly Failed {0}",strAssemblypath));
                return null;
            }
            Assembly assembly = null;
            try
            {
                assembly = Assembly.Load(byts);
            }
            catch (Exception e)
            {
                Debug.Log(strAssemblypath + "\n" + e);
            }
            if (assembly == null)
            {
                return null;
            }
            return assembly;
        }

        /// <summary>
        /// 按照程序集的名称加载程序集，然后搜索指定的目录
        /// </summary>
        /// <param name="strDllPath">搜索DLL程序集的搜索目录</param>
        /// <param name="strAssemblyName">程序集名称</param>
        /// <returns>加载的程序集</returns>
        public Assembly LoadAssemblyBySearchAllPath(string strDllPath, string strAssemblyName)
        {
            // Compares file names exactly, extension included and case-sensitive, e.g. "Foo.dll".
            // The first matching file that loads is returned, and null is returned when none does.
            if (string.IsNullOrEmpty(strDllPath))
            {
                return null;
            }

            if (Directory.Exists(strDllPath) == true)
            {
                string[] files = Directory.GetFiles(strDllPath, "*.dll", SearchOption.AllDirectories);
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo info = new FileInfo(files[i]);
                    if (files[i].Length > 0)
                    {
                        if (info.Name != strAssemblyName)
                        {
                            continue;
                        }
                        Assembly assembly = LoadAssemblyByPath(files[i]);
                        if (assembly != null)
                        {
                            return assembly;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 取得所有的类
        /// </summary>
        /// <returns>类</returns>
        public List<Type> GetClassByType()
        {
            // Returns a copy of the registry, or null when the registry is empty.
            return AssemblyMgr.Instance.GetClassTypeList();
        }
        /// <summary>
        /// 按照泛型去的类
        /// </summary>
        /// <typeparam name="T">泛型</typeparam>
        /// <returns>类</returns>
        public List<Type> GetClassByType<T>()
        {
            // Returns the registry filtered to T; see AssemblyMgr.GetClassTypeList<T> for when the
            // result is null.
            return AssemblyMgr.Instance.GetClassTypeList<T>();
        }

        /// <summary>
        /// 按照基类获取字类列表
        /// </summary>
        /// <param name="typeClass">基类</param>
        /// <returns>字类列表</returns>
        public List<Type> GetClassByType(Type typeClass)
        {
            // IsSubclassOf is true only for strict class inheritance, so typeClass itself and
            // classes that merely implement it as an interface are left out. Null entries are
            // skipped, and the method returns an empty list, never null.
            List<Type> listType = AssemblyMgr.Instance.GetClassTypeList();
            List<Type> ClassType=new List<Type>();
            if (listType == null || typeClass == null)
            {
                return ClassType;
            }
            for(int i=0;i<listType.Count;i++)
            {
                if (listType[i] == null || (!listType[i].IsSubclassOf(typeClass)))
                {
                    continue;
                }
                ClassType.Add(listType[i]);
            }
            return ClassType;
        }

        /// <summary>
        /// 查询指定类型是否包含某接口
        /// </summary>
        /// <param name="type">类</param>
        /// <param name="methodName">方法名</param>
        /// <returns>返回方法信息结构</returns>
        public MethodInfo GetMethod(Type type, string methodName)
        {
            // Looks for a public instance method with a case-insensitive name, moving up through
            // BaseType on each miss. When the base type becomes null, the result is null.
            BindingFlags Flags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;
            MethodInfo mi = null;
            if (type == null)
            {
                return null;
            }

            mi = type.GetMethod(methodName, Flags);
            if (mi == null)
            {
                return GetMethod(type.BaseType, methodName);
            }
            return mi;
        }

        #region 成员变量
        static string EnvAssemblyPath;
        #endregion
    }
    #endregion

    public class Xmlserializer //读取XML配置文件用的
    {
        /// <summary>
        /// Logs the error and returns null when reading or parsing fails. On Android the path is
        /// fetched through WWW, because files packed inside the application cannot be opened with
        /// StreamReader there. On other platforms the path is opened as an ordinary file.
        /// </summary>
        public static T Deserialize<T>(string path) where T : class
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(T));

                if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = new WWW(path);
                    // Spins on the calling thread until the request is done.
                    do
                    {
                    } while (!www.isDone);

                    using (StreamReader sr = new StreamReader(new MemoryStream(www.bytes)))
                    using (XmlReader reader = CreateSafeReader(sr))
                    {
                        return (T)serializer.Deserialize(reader);
                    }
                }
                using (StreamReader sr = new StreamReader(path))
                using (XmlReader reader = CreateSafeReader(sr))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
                return null;
            }
        }

        private static XmlReader CreateSafeReader(TextReader textReader)
        {
            // Keeps only significant whitespace, turns on normalization, and sets XmlResolver to
            // null, so DTDs and external entities that the document refers to are not fetched.
            XmlTextReader reader = new XmlTextReader(textReader);
            reader.WhitespaceHandling = WhitespaceHandling.Significant;
            reader.Normalization = true;
            reader.XmlResolver = null;
            return reader;
        }

        /// <summary>
        /// Overwrites the file at path. Any failure is logged, not thrown.
        /// </summary>
        public static void Serialize<T>(string path, T objectToSerialize) where T : class
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(path, false))
                {
                    new XmlSerializer(typeof(T)).Serialize(sw, objectToSerialize);
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// 反射调用器
    /// </summary>
    public class ReflectionCaller
    {
        public const string CharactorFactoryType = "HDAvatarPlugin"; //角色工厂的名字
        public const string PPTFactoryType = "CalsaVo";   //PPT 工厂的名字

        /// <summary>
        /// Reads a public property with a null target, so only static properties return a value. A
        /// name that is not found returns null.
        /// </summary>
        public static object GetStaticProperty(Type type, string propertyName)
        {
            PropertyInfo info = type.GetProperty(propertyName);
            if (info != null)
            {
                return info.GetValue(null, null);
            }

            return null;
        }

        /// <summary>
        /// typeName is the namespace-qualified name passed to Assembly.GetType, and
        /// Activator.CreateInstance needs a public parameterless constructor. An unknown type name
        /// logs a warning and returns null.
        /// </summary>
        public static object CreateInstance(string assemblyPath, string typeName)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath);

            if (assembly == null)
            {
                UnityEngine.Debug.LogWarning(string.Format("Can't Find {0}",assemblyPath));
                return null;
            }

            Type type = assembly.GetType(typeName);

            if (type == null)
            {
                UnityEngine.Debug.LogWarning(string.Format("Can't Find {0} From {1}", typeName, assemblyPath));
                return null;
            }
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// A null type gives null; otherwise the type needs a public parameterless constructor.
        /// </summary>
        public static object CreateInstance(Type type)
        {
            if (type == null)
                return null;

            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// Looks for public properties whose type is the class itself and reads each with a null
        /// target, which matches a static singleton accessor such as Instance. If several match,
        /// the last one read wins. When none matches or the value is null, a new instance is built
        /// with the parameterless constructor.
        /// </summary>
        public static object GetIntance(Type type)//return intance
        {
            object result = null;
            PropertyInfo[] infos = type.GetProperties();

            foreach (PropertyInfo info in infos)
            {
                if (info.PropertyType == type)
                {
                    result = info.GetValue(null, null);
                }
            }

            if (result == null)
            {
                result = Activator.CreateInstance(type);
            }

            return result;
        }

        /// <summary>
        /// A null target or a null parameter array returns null without calling anything; pass an
        /// empty array for a method with no parameters. Only public methods are found, and the
        /// method's return value is passed back.
        /// </summary>
        public static object InvokeMethod(Type type, object obj, string methodName, object[] parameters)
        {
            if (obj == null || parameters == null)
            {
                return null;
            }

            MethodInfo mi = type.GetMethod(methodName);

            if (mi != null)
            {
                return mi.Invoke(obj, parameters);
            }

            UnityEngine.Debug.LogWarning(string.Format("-- GetMethod {0} Failed ! --", methodName));

            return null;
        }

        /// <summary>
        /// Compares the short Name, unlike AssemblyMgr.GetAssignedType, so the first class in list
        /// order with that name wins even when another namespace has a class with the same name.
        /// </summary>
        public static Type FindType(List<Type> types, string typeName)
        {
            foreach (Type type in types)
            {
                if (type.Name == typeName)
                {
                    return type;
                }
            }

            UnityEngine.Debug.LogWarning(string.Format("Can't Find {0}", typeName));
            return null;
        }
    }


    /// <summary>
    /// 序列化类
    /// </summary>
    public class FactoryInfo
    {
        /// <summary>
        /// 场景物体类型，目前只有PPT会用到，其他传空
        /// </summary>
        public string Type;
        /// <summary>
        /// dll模块名字
        /// </summary>
        public string ModuleName;
        /// <summary>
        /// 2D PPT需要
        /// </summary>
        public string RuntimePath;
        /// <summary>
        /// 2D PPT需要
        /// </summary>
        public string EditorPath;
        /// <summary>
        /// 是否单例. 如果不是单例, 实例化的时候需要传一个string type过去
        /// PPT应该是一个单例的情性。
        /// 这是一个实验性的接口，它存储了某种特定工厂的类型名称用于区别某种工厂当中实现的多种类型
        /// </summary>
        public bool IsInstance;

        /// <summary>
        /// 文件扩展名集合
        /// </summary>
        [XmlArray("Suffixes"), XmlArrayItem("Suffix")]
        public List<string> Suffixes { get; set; }

        /// <summary>
        /// 实体工厂接口
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private CustomTypeInterface.ICustomTypeFactory customTypeFactory;

        /// <summary>
        /// 层次接口
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private CustomTypeInterface.IHierarchy hierarchyRoot;

        /// <summary>
        /// 实体工厂接口
        /// </summary>
        public CustomTypeInterface.ICustomTypeFactory CustomTypeFactory { get { return customTypeFactory; } }
        /// <summary>
        /// 层次接口
        /// </summary>
        public CustomTypeInterface.IHierarchy HierarchyRoot { get { return hierarchyRoot; } }
        /// <summary>
        /// LoadFactoryType fills this from the matched class's assembly. It stays empty until Init
        /// runs, or when that assembly has no file version attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string AssembleFileVersion = "";
        /// <summary>
        /// 获取可读性的描述性字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string suffixesStr = "";
            // A null Suffixes list leaves the string empty. Each suffix is followed by a
            // semicolon, e.g. ".a;.b;".
            if (Suffixes != null) Suffixes.ForEach(x => { suffixesStr += (x + ";"); });
            return
              string.Format("FactoryType:{0}," +
              "AssemblyFileVersion:{1}," +
              "ModuleName:{2},Suffixes:{3},CustomTypeFactor:{4}", this.Type,
              this.AssembleFileVersion, this.ModuleName,
              suffixesStr, customTypeFactory);

        }

        /// <summary>
        /// 初始化工厂
        /// </summary>
        internal void Init()
        {
            // Both lookups use the same module-name match. If no class has been registered yet,
            // both stay at their default of null.
            customTypeFactory = GetInterfaceIntance<CustomTypeInterface.ICustomTypeFactory>();
            hierarchyRoot = GetInterfaceIntance<CustomTypeInterface.IHierarchy>();
        }

        private T GetInterfaceIntance<T>()
        {
            Type interfaceType = LoadFactoryType<T>();

            if (interfaceType == null)
            {
                return default(T);
            }
            // GetIntance prefers a static property that returns the class itself, and otherwise
            // constructs a new instance.
            return (T)ReflectionCaller.GetIntance(interfaceType);
        }

        private Type LoadFactoryType<T>()
        {
            //load dll
            if (!AssemblyFilterAdded)
            {
                // Registered only once for all FactoryInfo objects, because AssemblyFilterAdded is
                // static.
                List<Type> filterTypes = new List<Type>();
                filterTypes.Add(typeof(CustomTypeInterface.ICustomTypeFactory));
                filterTypes.Add(typeof(CustomTypeInterface.IHierarchy));
                AssemblyManager.AssemblyMgr.Instance.AddFilterType(filterTypes);
                AssemblyFilterAdded = true;
            }
            // Drops the last four characters, e.g. "Foo.dll" becomes "Foo". A ModuleName shorter
            // than four characters makes Remove throw.
            string assName = this.ModuleName.Remove(this.ModuleName.Length - 4, 4);
            List<Type> types = AssemblyManager.AssemblyMgr.Instance.GetClassTypeList<T>();
            if (types != null)
            {
                foreach (Type type in types)
                {
                    // A substring match on the assembly's full name, so "Foo" also matches an
                    // assembly named "FooBar". The first matching class in list order is taken.
                    // The parts are built as one assembly here, so a plug-in module is also found by its namespace.
                    if (!type.IsInterface && (type.Assembly.FullName.Contains(assName) || type.Namespace == assName))
                    {
                        // Each successful lookup overwrites the version. After Init it therefore
                        // comes from the hierarchy class's assembly when that class is found and
                        // its assembly has the attribute.
                        object[] attributes = type.Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyFileVersionAttribute), false);

                        if (attributes != null && attributes.Length > 0)
                        {
                            this.AssembleFileVersion = ((System.Reflection.AssemblyFileVersionAttribute)attributes[0]).Version;

                        }
                        return type;
                    }
                }
            }
            // Only a missing factory is logged; a missing hierarchy implementation returns null
            // without a message.
            if (typeof(T) == typeof(CustomTypeInterface.ICustomTypeFactory))
            {

                Logger.LogWarning(string.Format("Can't Find Interface {0} :: {1}", typeof(T), this));

            }

            return null;
        }

        /// <summary>
        /// Static, so every FactoryInfo in the process shares it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private static bool AssemblyFilterAdded = false;// 添加完成标志位
    }
    #region Storage for XML

    /// <summary>
    /// 程序集的类型信息保存
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("FactoryConfig")]
    public class FactoryStorage
    {
        /// <summary>
        /// 程序集信息的保存
        /// </summary>
        [System.Xml.Serialization.XmlArray("Assemblies"), System.Xml.Serialization.XmlArrayItem("AssemblyInfo")]
        public List<FactoryInfo> FactoryInfos { set; get; }

        /// <summary>
        /// 工厂容器
        /// </summary>
        Dictionary<string, FactoryInfo> storage = new Dictionary<string, FactoryInfo>();

        /// <summary>
        /// 按场景节点类型查找工厂类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public FactoryInfo GetFactoryBySceneNodeType(string type)
        {
            // The index is built on the first lookup; if it stays empty, every lookup runs
            // InitStorage again. Type keys are not lowercased, so this match is case-sensitive.
            // Suffix keys live in the same dictionary, so a suffix string can also match here.
            if (this.storage.Count == 0)
            {
                InitStorage();
            }
			// A TrimStart or TrimEnd call with an empty char array trims whitespace, so " X "
			// becomes "X".
			string typeName = type.TrimStart(new char[0]).TrimEnd(new char[0]);
			if (storage.ContainsKey(typeName))
            {
                return storage[typeName];
            }
            Logger.LogWarning(string.Format("Cann't find factory by scene node type : {0}", type));
            return null;
        }

        /// <summary>
        /// 按文件名查找工厂类型
        /// 内部将使用 最大匹配扩展名 算法
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public FactoryInfo GetFactoryByFileName(string fileName)
        {
            // Picks the longest key that the lowercased name ends with. For example,
            // "scene.tar.gz" with the keys ".gz" and ".tar.gz" returns the factory for ".tar.gz".
            // Type-name keys share the dictionary and also take part in this match.
            if (this.storage.Count == 0)
            {
                InitStorage();
            }
            fileName = fileName.TrimStart(new char[0]).TrimEnd(new char[0]).ToLower();
            var list = this.storage.Keys.ToList();
            var parsedSuffix = string.Empty;
            foreach (var suffix in list)
            {
                if (fileName.EndsWith(suffix))
                {
                    parsedSuffix = suffix.Length > parsedSuffix.Length
                      ? suffix
                      : parsedSuffix;
                }
            }

            if (string.IsNullOrEmpty(parsedSuffix))
            {

                Logger.LogWarning(string.Format("Cann't find factory info by file name : {0}", fileName));
                return null;
            }
            return storage[parsedSuffix];
        }
        /// <summary>
        /// 初始化工厂存储表
        /// </summary>
        internal void InitStorage()
        {
            // Calls Init on every configured factory. Each factory is then indexed by its Type
            // when that string names a SceneNodeType member, and by each of its lowercased
            // suffixes. On a duplicate key the first factory registered is kept and the conflict
            // is logged. A factory without suffixes is still indexed by its type and only triggers
            // a warning.
            for (int i = 0; i < this.FactoryInfos.Count; i++)
            {
                FactoryInfo info = this.FactoryInfos[i];
                //load factory
                info.Init();

                //install type
                if (!string.IsNullOrEmpty(info.Type))
                {
                    string typeName = info.Type.TrimStart(new char[0]).TrimEnd(new char[0]);
                    // Enum.IsDefined with a string matches member names only and is
                    // case-sensitive.
                    if (Enum.IsDefined(typeof(SceneNodeType), typeName))
                    {
                        //重复检查
                        if (storage.ContainsKey(typeName))
                        {
                            Logger.LogWarning(string.Format("Factorys conflict with scene node type : {0}！", info.Type));
                            Logger.LogWarning(string.Format("Use {0}", storage[typeName].ModuleName));
                        }
                        else
                        {
                            storage.Add(typeName, info);
                        }
                    }
                }

                //install suffixes
                if (info.Suffixes == null || info.Suffixes.Count == 0)
                {
                    Logger.LogWarning(string.Format("Suffixes of {0} is not be setted", info.ModuleName));
                    continue;
                }
                for (int j = 0; j < info.Suffixes.Count; j++)
                {
                    // Lowercased so that it matches GetFactoryByFileName, which lowercases the
                    // file name.
                    string key = info.Suffixes[j].TrimStart(new char[0]).TrimEnd(new char[0]).ToLower();
                    //重复检查
                    if (storage.ContainsKey(key))
                    {
                        Logger.LogWarning(string.Format("Factorys conflict with suffix : {0}！", info.Suffixes[j]));
                        Logger.LogWarning(string.Format("Use {0}", storage[key].ModuleName));
                    }
                    else
                    {
                        storage.Add(key, info);
                    }
                }
            }
        }
    }
    #endregion
    /// <summary>
    /// Adds the module tag to every message and wraps it in Unity rich-text color tags: green for
    /// logs, yellow for warnings.
    /// </summary>
    internal static class Logger
    {
        public static void Log(string message)
        {
            UnityEngine.Debug.Log(string.Format("<color=green> {0} {1} </color>", AssemblyName, message));
        }

        public static void LogWarning(string message)
        {
            UnityEngine.Debug.LogWarning(string.Format("<color=yellow>{0}{1}</color>", AssemblyName, message));
        }

        private static string AssemblyName = "[Scene.dll] << ";
    }
}
