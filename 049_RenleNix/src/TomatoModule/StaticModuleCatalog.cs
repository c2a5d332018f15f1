/*
 * Builds a module catalog by reflection over a fixed array of assemblies, with InnerLoad running
 * the scan. Each loadable type carrying ModuleAttribute becomes a ModuleInfo added with AddModule.
 * It holds the module name, the type's assembly-qualified name and its initialization mode, plus
 * event names from RegisterModuleEventAttribute and dependency names from
 * ModuleDependencyAttribute. Types that fail to load are skipped instead of aborting the scan.
 */
using System.Linq;
using System.Reflection;
using Tomato.Modularity;

namespace RenleNix.TomatoModule
{
    public class StaticModuleCatalog : ModuleCatalog
    {
        private Assembly[] mAssemblies;


        public StaticModuleCatalog(Assembly[] assemblies)
        {
            // A null array is kept as is and makes the scan a no-op.
            mAssemblies = assemblies;
        }

        public IConfigurationStore Store { get; set; }
        protected override void InnerLoad()
        {
            this.EnsureModulesDiscovered(mAssemblies);
        }

        private void EnsureModulesDiscovered(Assembly[] assemblies)
        {
            if (assemblies == null)
            {
                return;
            }
            //扫描所有启动的模块 通过模块依赖添加加载模块的顺序
            foreach (var assembly in assemblies)
            foreach (System.Type moduleType in GetLoadableTypes(assembly))
            {
                // Every type with ModuleAttribute is registered: the parts are built as one assembly.
                ModuleAttribute moduleAttribute = (ModuleAttribute)System.Attribute.GetCustomAttribute(moduleType, typeof(ModuleAttribute));
                if (moduleAttribute != null)
                {
                    //获取模块的依赖关系
                    var dependencies = this.GetDependencies(moduleType);

                    //创建模块信息对象
                    var moduleInfo = new ModuleInfo(moduleAttribute.ModuleName, moduleType.AssemblyQualifiedName)
                    {
                        InitializationMode = (moduleAttribute.OnDemand ? InitializationMode.OnDemand : InitializationMode.WhenAvailable)
                    };
                    moduleInfo.ModuleEvents.AddRange(GetModuleEvents(moduleType));
                    // Entries are module names as written in ModuleDependencyAttribute, not type
                    // names, and duplicates are kept.
                    moduleInfo.DependsOn.AddRange(dependencies.ToArray());

                    //添加模块到加载列表
                    this.AddModule(moduleInfo);
                }
            }
        }

        //获取模块关注事件
        private System.Collections.Generic.IList<string> GetModuleEvents(System.Type type)
        {
            System.Collections.Generic.IList<string> dependencies = new System.Collections.Generic.List<string>();
            // A type without the attribute yields an empty array and so an empty list; entries
            // whose EventType is null are dropped, and the rest are stored as
            // EventType.ToString().
            RegisterModuleEventAttribute[] attributes = (RegisterModuleEventAttribute[])System.Attribute.GetCustomAttributes(type, typeof(RegisterModuleEventAttribute));
            foreach (var item in attributes)
            {
                if (item.EventType != null)
                    dependencies.Add(item.EventType.ToString());
            }
            return dependencies;
        }

        //获取模块依赖
        private System.Collections.Generic.IList<string> GetDependencies(System.Type type)
        {
            System.Collections.Generic.IList<string> dependencies = new System.Collections.Generic.List<string>();
            foreach (ModuleDependencyAttribute attribute in System.Attribute.GetCustomAttributes(type, typeof(ModuleDependencyAttribute)))
                dependencies.Add(attribute.ModuleName);

            return dependencies;
        }

        //获取模块类型的属性
        private bool GetModuleAttribute(Assembly assembly, out ModuleAttribute moduleAttribute, out System.Type moduleType)
        {
            moduleAttribute = null;
            moduleType = null;
            try
            {
                foreach (System.Type type in GetLoadableTypes(assembly))
                {
                    if (System.Attribute.IsDefined(type, typeof(ModuleAttribute)))
                    {
                        moduleAttribute = (ModuleAttribute)System.Attribute.GetCustomAttribute(type, typeof(ModuleAttribute));
                        moduleType = type;
                        return true;
                    }
                }
            }
            catch (System.Reflection.ReflectionTypeLoadException)
            {
                throw new System.Exception(string.Format("load assembly Types error, assembly name : {0}", assembly.FullName));
            }
            return false;
        }

        //获取程序集中所有可加载的类型
        private static System.Collections.Generic.IEnumerable<System.Type> GetLoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                // GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot
                // be loaded.
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // Types holds null for each type that failed to load; filtering keeps the rest, so
                // one broken type does not hide an assembly's other modules.
                return System.Linq.Enumerable.Where(ex.Types, t => t != null);
            }
        }
    }
}
