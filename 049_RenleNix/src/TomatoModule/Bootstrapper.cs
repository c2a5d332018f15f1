/*
 * Lazily created singleton that owns one UIEditorBootstrapper and exposes it for module loading.
 * SetAssemblies forwards its assemblies to that bootstrapper. LoadModule resolves an
 * IModuleManager from the bootstrapper's container, loads the named module and logs the elapsed
 * milliseconds, turning each caught exception into a logged false.
 */
using Autofac;
using System.Reflection;
using Tomato;
using Tomato.Modularity;
using UnityEngine;

namespace RenleNix.TomatoModule
{
    public class Bootstrapper
    {
        private static Bootstrapper _instance;

        public static Bootstrapper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Bootstrapper();
                    // The static bootstrapper field is assigned only here, on first access to
                    // Instance; SetAssemblies and Get see it set only after that.
                    bootstrapper = new UIEditorBootstrapper();
                }
                return _instance;
            }
        }

        private static FrameworkBootstrapper bootstrapper;
        public void SetAssemblies(Assembly[] assemblies)
        {
            bootstrapper.SetAssemblies(assemblies);
        }
        
        public FrameworkBootstrapper Get()
        {
            return bootstrapper;
        }
        /// <summary>
        /// 加载指定模块开始游戏
        /// 注：模块名称必须是模块类完整名，不区分大小写
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public bool LoadModule(string moduleName)
        {
            var boot = Get();
            if (boot == null)
            {
                return false;
            }

            IModuleManager moduleManager = null;
            try
            {
                // Resolution fails until the container holds an IModuleManager, which
                // UIEditorBootstrapper registers in InitializeModules; the failure is logged and
                // gives false.
                moduleManager = boot.Container.Resolve<IModuleManager>();
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
            if (moduleManager == null)
            {
                return false;
            }

            System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                moduleManager.LoadModule(moduleName, null);
            }
            catch (System.Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
            // Elapsed time is logged only when loading succeeded.
            stopwatch.Stop();
            Debug.LogFormat("初始化{0}模块所用时间为:{1}毫秒", moduleName, stopwatch.ElapsedMilliseconds);

            return true;
        }
    }
}
