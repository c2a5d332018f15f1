/*
 * Installs the automation test SDK at most once through a lazily created singleton, and only in a
 * player build that ships AutomatorTest.dll. Initialize builds a GameObject that carries
 * U3DAutomatorBehaviour and keeps it alive across scene loads. A failed attempt is logged and can
 * be tried again.
 */
using NDQA.U3DAutomator;
using System;
using System.IO;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// 自动化测试
    /// </summary>
    public class AutomatorManager
    {
        /// <summary>
        /// Set only after the SDK object is created, so a throw inside the try leaves it false and
        /// a later Initialize call tries again.
        /// </summary>
        private bool isInit = false;
        private static AutomatorManager instance = null;
        private static object locker = new object();
        public static AutomatorManager Instance {
            get {
                // Double-checked lock: the outer test skips locking once built, and the inner test
                // stops two threads that both saw null from building two instances.
                if (instance == null)
                {
                    lock(locker)
                    {
                        if(instance == null)
                        {
                            instance = new AutomatorManager();
                        }
                    }
                }
                return instance;
            }
        }
        private AutomatorManager() { }

       

        public void Initialize()
        {
            if (!Application.isEditor)
            {
                // Looks one folder above the data folder; with dataPath "C:/Game/Game_Data" this
                // gives "C:/Game/Game_Data/../AutomatorTest.dll", the folder that holds Game_Data.
                string dllPath = Path.Combine(Application.dataPath+ "/../", "AutomatorTest.dll");
                if (File.Exists(dllPath))
                {
                    if (!isInit)
                    {
                        try
                        {
                            GameObject test = new GameObject("AutomatorSDK");
                            test.AddComponent<U3DAutomatorBehaviour>();
                            GameObject.DontDestroyOnLoad(test);
                            isInit = true;
                            LogHelper.Log(string.Format("AutomatorSDK Init"));
                        }
                        catch (Exception e)
                        {
                            LogHelper.LogError(e);
                        }
                    }
                }
            }
        }
    }
}
