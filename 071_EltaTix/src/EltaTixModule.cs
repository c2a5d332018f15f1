/*
 * Starts the on-demand 3DPPTEditor module: outside the editor it quits if the mutex check fails,
 * otherwise it records the singleton, logs startup timing and creates the global AppManager
 * object.
 */
using ND3DPPTCommon;
using Tomato.Modularity;
using UnityEngine;

namespace EltaTix
{
    [Module(ModuleName = "3DPPTEditor", OnDemand = true)]
    public class EltaTixModule : IModule
    {
        static private EltaTixModule instance = null;

        static public EltaTixModule Instance
        {
            get { return instance; }
        }

        public void Initialize(object parameter)
        {
            if (!Application.isEditor)
            {
                if (!CheckMutex())
                {
                    Application.Quit();
                    return;
                }
            }

            // Set only after the mutex check passes, so Instance stays null when the app quits.
            instance = this;

            LogTime.LogSinceStartup("(主线程初始化)3DFramework用时");
            //挂载全局单例
            new GameObject("AppManager", typeof(AppManager));


            //在编辑模式中会自动通过编辑界面的操作来保存所有数据,而不会触发退出Module操作。
            //所以我只能把初始化加载用时输出到初始化中,统一打印， 不然会导致上一次与当前一次统计记时错误分析。
            if (Application.isEditor)
            {
                //在这个位置记时，就是演翼总的初始化时间
                LogTime.LogSinceStartup("演翼总的初始化时间");
            }
        }

        
        private bool CheckMutex()
        {
            var ret = true;
            // Android skips the mutex and always passes; elsewhere a zero handle or the checked
            // last-error code fails it.
            if (!PlatformUtility.IsAndroid)
            {
                var hMutex = PPTMutex.Create();
                if (hMutex == System.IntPtr.Zero || WindowsAPI.GetLastError() == 183L)
                {
                    ret = false;
                }
            }

            return ret;
        }
    }
}
