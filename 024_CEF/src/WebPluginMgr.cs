/*
 * Process-wide static entry point for the embedded browser. Init validates the host window and
 * directories, then starts the helper, sets whether the package node server starts by default,
 * starts the core, and records success in a shared flag. UnInit and Release tear down in the same
 * order: components, core, then native library. Both reset the flag, the ID generator and event
 * registrations. Release always frees the native library, while UnInit does so only when
 * UninitializeSelf_On_ApplicationQuit is true. The remaining properties forward settings to other
 * singletons.
 */
using System;
using System.IO;


namespace CEF
{
    public class WebPluginMgr
    {
        public static bool DefaultReleaseWindowProcInUnityEditorOnApplicationQuit
        {
            get; set;
        } = true;

        /// <summary>
        /// Set only from the result of NdWebCoreKit.Init, and cleared by UnInit and Release.
        /// </summary>
        static bool _bInitialize = false;

        public static bool IsInitialize
        {
            get
            {
                return _bInitialize;
            }
        }

        /// <summary>
        /// Recorded each time Init reaches startup while uninitialized; later Init calls leave it
        /// unchanged. KeepCheckNodeAlive reads it.
        /// </summary>
        static string _packageDir = string.Empty;

        public static string InitializeCommandline
        {
            get
            {
                return QuariVikLibCore.Instance.InitializeCommamnd;
            }
            set {
                QuariVikLibCore.Instance.InitializeCommamnd = value;
            }
        }

        /// <summary>
        /// 初始化工作
        /// </summary>
        /// <param name="hAppWnd">窗口句柄</param>
        /// <param name="webkitDir">Cef资源目录（.pak,.dll,icu文件）</param>
        /// <param name="cefKitDir">cefKit目录（CefKit.exe）</param>
        /// <param name="packageDir">Courseware目录（node.exe和pkg目录,回写监听等）</param>
        /// <returns></returns>
        public static bool Init(IntPtr hAppWnd, string webkitDir, string cefKitDir, string packageDir, bool defaultStartPackageNode = false)
        {
            bool retValue = true;
            // Every exception inside, from validation or from startup, is caught and turned into a
            // false return, so callers never see the exception type.
            try
            {
                if (hAppWnd == IntPtr.Zero)
                {
                    throw new ArgumentNullException("hAppWnd");
                }

                if (!Directory.Exists(webkitDir))
                {
                    throw new DirectoryNotFoundException("webkitDir");
                }

                if (!Directory.Exists(cefKitDir))
                {
                    throw new DirectoryNotFoundException("cefKitDir");
                }

                // packageDir may be null or empty; only a non-empty path has to exist.
                if (!string.IsNullOrEmpty(packageDir) && !Directory.Exists(packageDir))
                {
                    throw new DirectoryNotFoundException(packageDir);
                }

                // Validation runs before this check, so a bad directory returns false even when
                // already initialized. Example: once initialized, a call with
                // defaultStartPackageNode true only checks the node keep-alive for the passed
                // packageDir and returns true.
                if (_bInitialize)
                {
                    if (defaultStartPackageNode)
                    {
                        KitProcessHandler.CheckNodeKeepLive(packageDir);
                    }
                    return true;
                }


                // The flag is set only when NdWebCoreKit.Init reports success, so a start that
                // fails or throws leaves it clear and the next call tries again.
                _packageDir = packageDir;
                InternalPluginHelper.Init();
                KitProcessHandler.DefaultStartPackageNodeServer = defaultStartPackageNode;
                retValue = NdWebCoreKit.Init(hAppWnd, webkitDir, packageDir, cefKitDir);
                _bInitialize = retValue;
                
            }
            catch (Exception)
            {
                retValue = false;
            }
            return retValue;
        }

        public static void UnInit()
        {
            WebComponentsMgr.UnInitialize();
            NdWebCoreKit.UnInit();
            if (UninitializeSelf_On_ApplicationQuit)
            {
                QuariVikLib.Instance.ReleaseInPlayer();
            }

            // The flag is cleared after teardown, so a later Init runs full startup again.
            _bInitialize = false;
            IDGenerator.Reset();
            Event.UnRegister();
        }

        public static void Release()
        {
            WebComponentsMgr.UnInitialize();
            NdWebCoreKit.UnInit();
            QuariVikLib.Instance.ReleaseInPlayer();
            _bInitialize = false;
            IDGenerator.Reset();
            Event.UnRegister();
        }

        public static void KeepCheckNodeAlive()
        {
            KitProcessHandler.CheckNodeKeepLive(_packageDir);
        }

        public static void ForceCloseNode()
        {
            KitProcessHandler.ForceCloseNode();
        }

        public static bool external_dependency_node
        {
            get
            {
                return KitProcessHandler.external_dependency_node;
            }
            set
            {
                KitProcessHandler.external_dependency_node = value;
            }
        }

        public static bool UninitializeSelf_On_ApplicationQuit
        {
            get
            {
                return InternalPluginHelper.UntializeOnApplicationQuit;
            }
            set
            {
                InternalPluginHelper.UntializeOnApplicationQuit = value;
            }
        }

        public static bool logActive
        {
            set
            {
                LogUtil.active = value;
            }
        }


        public static UpdateTextureRate UpdateTextureRate
        {
            get
            {
                return UpdateTextureManager.Instance.UpdateRate;
            }
            set
            {
                UpdateTextureManager.Instance.UpdateRate = value;
            }
        }
    }
}
