/*
 * Loads one native library from a folder chosen by whether the code runs in the Unity editor or in
 * a build, and keeps its module handle in a lazily created singleton. Each public wrapper looks up
 * its export by name on every call through CallDllFunc, binds it to a matching delegate type and
 * invokes it. Load must run first: until then, after UnLoad, or when the file or export is
 * missing, each wrapper does nothing and returns IntPtr.Zero or false. Strings are sent as UTF-16
 * byte arrays ending in a 0 character, and Load passes the framework and presenter folders right
 * after loading.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace EltaTix
{
	internal class PresenterModeApi
    {
        /// <summary>
        /// Double-checked lazy creation: the outer test skips the lock once the instance exists,
        /// and the inner test stops a second thread that waited on the lock from building another
        /// instance.
        /// </summary>
        public static PresenterModeApi Instance
        {
            get
            {
                if (PresenterModeApi._instace == null)
                {
                    lock (PresenterModeApi.locker)
                    {
                        if (PresenterModeApi._instace == null)
                        {
                            PresenterModeApi._instace = new PresenterModeApi();
                        }
                    }
                }
                return PresenterModeApi._instace;
            }
        }

        /// <summary>
        /// Private so that Instance is the only way to get an object, which keeps dllPtr in one
        /// place for every wrapper.
        /// </summary>
        private PresenterModeApi()
        {
        }

        /// <summary>
        /// Unicode marshalling passes the full path as a wide string, so folders with non-ASCII
        /// names still load. The result is zero on failure.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string path);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr lib);

        /// <summary>
        /// Export names in a Windows module are ANSI, hence CharSet.Ansi with ExactSpelling.
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a zero result.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true, EntryPoint = "GetProcAddress", SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);

        /// <summary>
        /// Adds a folder to the process DLL search path, so libraries that the loaded module itself
        /// depends on are found beside it.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "SetDllDirectory")]
        private static extern bool SetDllDirectory(string dir);

        /// <summary>
        /// A string as the window reads it: UTF-16 (Encoding.Unicode) up to a 0 character, which GetBytes does not add.
        /// </summary>
        private static byte[] ToUnicodeZ(string text)
        {
            // Example: "ab" encodes to 4 bytes, and Array.Resize grows the array to 6. The two new
            // bytes are zero, forming the UTF-16 terminator.
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            Array.Resize(ref bytes, bytes.Length + 2);
            return bytes;
        }

        /// <summary>
        /// dllName is not used. Every lookup goes to the single handle in dllPtr, and the export is
        /// resolved again on each call. t must be a delegate type whose signature matches the
        /// native export. The result is null when nothing is loaded or the export name is not
        /// found.
        /// </summary>
        public Delegate CallDllFunc(string dllName, string funcName, Type t)
        {
            if (this.dllPtr != IntPtr.Zero)
            {
                IntPtr procAddress = PresenterModeApi.GetProcAddress(this.dllPtr, funcName);
                if (procAddress != IntPtr.Zero)
                {
                    return Marshal.GetDelegateForFunctionPointer(procAddress, t);
                }
                Marshal.GetLastWin32Error();
            }
            return null;
        }

        /// <summary>
        /// Returns IntPtr.Zero when either argument is null or empty, when the file does not exist,
        /// or when LoadLibrary fails, and logs which case happened. Example: dllPath D and dllName
        /// "PPTPresenterMode" give D combined with "PPTPresenterMode.dll".
        /// </summary>
        private IntPtr LoadDll(string dllPath, string dllName)
        {
            IntPtr libPtr = IntPtr.Zero;
            if (string.IsNullOrEmpty(dllPath) || string.IsNullOrEmpty(dllName))
            {
                return libPtr;
            }
            // Runs before LoadLibrary so the library's own dependencies in the same folder resolve
            // during the load. The setting is process-wide and stays in effect afterwards. Its
            // result is ignored.
            PresenterModeApi.SetDllDirectory(dllPath);
            string fullPath = Path.Combine(dllPath, dllName + ".dll");
            Debug.Log("  Uni Output  cls:DllManager func:LoadDll info: dll fullPath " + fullPath);
            // Checking for the file first lets a missing library be logged separately from a
            // library that exists but fails to load.
            if (File.Exists(fullPath))
            {
                libPtr = PresenterModeApi.LoadLibrary(fullPath);
                if (libPtr != IntPtr.Zero)
                {
                    Debug.Log(" Uni Output  cls：DllManager func: LoadDll info: load lib " + fullPath);
                }
                else
                {
                    Debug.Log("LoadLibrary Failed !! " + fullPath);
                }
            }
            else
            {
                Debug.Log("LoadDll False:" + dllPath + ":" + dllName + fullPath);
            }
            return libPtr;
        }

        /// <summary>
        /// Does nothing while a handle is held, so repeated calls are harmless until UnLoad resets
        /// dllPtr. Any exception is logged, not rethrown, so callers cannot tell a failed load from
        /// a successful one except through the wrappers' empty results.
        /// </summary>
        public void Load()
        {
            try
            {
                if (this.dllPtr == IntPtr.Zero)
                {
                    string dllDir = string.Empty;
                    string frameworkDir = string.Empty;
                    string presenterDir = string.Empty;
                    // In the editor, Application.dataPath is the project's Assets folder, so the
                    // library comes from the plugin folder and the framework from a Launcher
                    // folder beside the project. In a player build, dataPath is the build's data
                    // folder, so both are resolved next to it. The presenter folder is computed
                    // the same way in both cases.
                    if (Application.isEditor)
                    {
                        dllDir = Path.Combine(Application.dataPath, "Plugins/ThirdPlugins/PPTPresenter/x86_64");
                        frameworkDir = Application.dataPath + "/../Launcher/framework";
                    }
                    else
                    {
                        dllDir = Path.Combine(Application.dataPath, "Plugins");
                        frameworkDir = Application.dataPath + "/../framework";
                    }
                    presenterDir = Application.dataPath + "/../PPTPresenter";
                    LogHelper.Log("PresenterModeApi Load dllDir:" + dllDir, LogHelper.LogType.Info);
                    // dllPtr must be assigned before the two setters below, because they reach the
                    // library through CallDllFunc on this same singleton. If loading failed, both
                    // setters quietly do nothing.
                    this.dllPtr = this.LoadDll(dllDir, "PPTPresenterMode");
                    this.SetFrameWorkDir(frameworkDir);
                    this.SetPPTPresenterDir(presenterDir);
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat(" Uni Error  Cls:PresenterModeApi Func:Load Info:{0}", new object[]
                {
                    ex
                });
            }
        }

        /// <summary>
        /// Frees the module and clears dllPtr, so later wrapper calls do nothing and Load can load
        /// the library again. A zero handle is skipped, so calling UnLoad twice is harmless.
        /// </summary>
        public void UnLoad()
        {
            try
            {
                if (this.dllPtr != IntPtr.Zero)
                {
                    PresenterModeApi.FreeLibrary(this.dllPtr);
                    this.dllPtr = IntPtr.Zero;
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat(" Uni Error  Cls:PresenterModelApi Func:UnLoad Info:{0}", new object[]
                {
                    ex
                });
            }
        }

        /// <summary>
        /// Returns the native window handle, or IntPtr.Zero when the library or export is
        /// unavailable. The marshaller does not keep the callback alive, so the caller must hold a
        /// reference to it for as long as native code may invoke it.
        /// </summary>
        public IntPtr CreatePresenterModeWnd(IntPtr hParent, int nCmdShow, PresenterModeApi.PresenterCallbackDelegate callback, int nSlideCount, int nCurrSlideIndex, int nLeft, int nTop, int nScreenWidth, int nScreenHeight)
        {
            PresenterModeApi.CreatePresenterModeWndDelegate createPresenterModeWndDelegate = (PresenterModeApi.CreatePresenterModeWndDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "CreatePresenterModeWnd", typeof(PresenterModeApi.CreatePresenterModeWndDelegate));
            if (createPresenterModeWndDelegate != null)
            {
                return createPresenterModeWndDelegate(hParent, nCmdShow, callback, nSlideCount, nCurrSlideIndex, nLeft, nTop, nScreenWidth, nScreenHeight);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Same as CreatePresenterModeWnd, but without a parent window handle.
        /// </summary>
        public IntPtr CreatePresenterModeWndByNo(int nCmdShow, PresenterModeApi.PresenterCallbackDelegate callback, int nSlideCount, int nCurrSlideIndex, int nLeft, int nTop, int nScreenWidth, int nScreenHeight)
        {
            PresenterModeApi.CreatePresenterModeWndByNoDelegate createPresenterModeWndByNoDelegate = (PresenterModeApi.CreatePresenterModeWndByNoDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "CreatePresenterModeWndByNo", typeof(PresenterModeApi.CreatePresenterModeWndByNoDelegate));
            if (createPresenterModeWndByNoDelegate != null)
            {
                return createPresenterModeWndByNoDelegate(nCmdShow, callback, nSlideCount, nCurrSlideIndex, nLeft, nTop, nScreenWidth, nScreenHeight);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Like every wrapper without a result, this silently skips the call when the export cannot
        /// be resolved.
        /// </summary>
        public void SetFullScreen(IntPtr hPresenterWnd, bool bFullScreen)
        {
            PresenterModeApi.SetFullScreenDelegate setFullScreenDelegate = (PresenterModeApi.SetFullScreenDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetFullScreen", typeof(PresenterModeApi.SetFullScreenDelegate));
            if (setFullScreenDelegate != null)
            {
                setFullScreenDelegate(hPresenterWnd, bFullScreen);
            }
        }

        public void SetFrameWorkDir(string strFrameWorkDir)
        {
            PresenterModeApi.SetFrameWorkDirCallbackDelegate setFrameWorkDirCallbackDelegate = (PresenterModeApi.SetFrameWorkDirCallbackDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetFrameWorkDir", typeof(PresenterModeApi.SetFrameWorkDirCallbackDelegate));
            if (setFrameWorkDirCallbackDelegate != null)
            {
                // Strings are passed as UTF-16 bytes ending in a 0 character. A null string throws
                // ArgumentNullException here.
                byte[] bytes = ToUnicodeZ(strFrameWorkDir);
                setFrameWorkDirCallbackDelegate(bytes);
            }
        }

        public void SetPPTPresenterDir(string strPPTPresenterDir)
        {
            PresenterModeApi.SetPPTPresenterDirCallbackDelegate setPPTPresenterDirCallbackDelegate = (PresenterModeApi.SetPPTPresenterDirCallbackDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetPPTPresenterDir", typeof(PresenterModeApi.SetPPTPresenterDirCallbackDelegate));
            if (setPPTPresenterDirCallbackDelegate != null)
            {
                // As in SetFrameWorkDir, a null argument throws before any native call is made.
                byte[] bytes = ToUnicodeZ(strPPTPresenterDir);
                setPPTPresenterDirCallbackDelegate(bytes);
            }
        }

        /// <summary>
        /// A false result means either that the native call returned false or that the library was
        /// unavailable; the two cases cannot be told apart here.
        /// </summary>
        public bool SetPresenterThumbnail(IntPtr hPresenterWnd, int nCurrBigThumbnailSlideIndex, int nCurrSlideAnimationIndex, int nCurrSlideAnimationCount, string strBigThumbnail, string strSmallThumbnail, bool bBigIsBlack)
        {
            PresenterModeApi.SetPresenterThumbnailDelegate setPresenterThumbnailDelegate = (PresenterModeApi.SetPresenterThumbnailDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetPresenterThumbnail", typeof(PresenterModeApi.SetPresenterThumbnailDelegate));
            if (setPresenterThumbnailDelegate != null)
            {
                // Both strings are converted before the call, so a null in either one throws and
                // no native call happens.
                byte[] bigThumbnailBytes = ToUnicodeZ(strBigThumbnail);
                byte[] smallThumbnailBytes = ToUnicodeZ(strSmallThumbnail);
                return setPresenterThumbnailDelegate(hPresenterWnd, nCurrBigThumbnailSlideIndex, nCurrSlideAnimationIndex, nCurrSlideAnimationCount, bigThumbnailBytes, smallThumbnailBytes, bBigIsBlack);
            }
            return false;
        }

        /// <summary>
        /// bForceRefresh is optional and is forwarded as is. The result has the same two meanings
        /// of false as SetPresenterThumbnail.
        /// </summary>
        public bool SetPresenterSubThumbnail(IntPtr hPresenterWnd, int nSlideIndex, string strThumbnail, bool bSlideHide, bool bForceRefresh = false)
        {
            PresenterModeApi.SetPresenterSubThumbnailDelegate setPresenterSubThumbnailDelegate = (PresenterModeApi.SetPresenterSubThumbnailDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetPresenterSubThumbnail", typeof(PresenterModeApi.SetPresenterSubThumbnailDelegate));
            if (setPresenterSubThumbnailDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strThumbnail);
                return setPresenterSubThumbnailDelegate(hPresenterWnd, nSlideIndex, bytes, bSlideHide, bForceRefresh);
            }
            return false;
        }

        /// <summary>
        /// Forwards the target screen rectangle (left, top, width, height) unchanged.
        /// </summary>
        public void SwitchMonitor(IntPtr hPresenterWnd, int nLeft, int nTop, int nScreenWidth, int nScreenHeight)
        {
            PresenterModeApi.SwitchMonitorDelegate switchMonitorDelegate = (PresenterModeApi.SwitchMonitorDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SwitchMonitor", typeof(PresenterModeApi.SwitchMonitorDelegate));
            if (switchMonitorDelegate != null)
            {
                switchMonitorDelegate(hPresenterWnd, nLeft, nTop, nScreenWidth, nScreenHeight);
            }
        }

        /// <summary>
        /// The three style flags default to false, so plain text needs only the handle and the
        /// string.
        /// </summary>
        public void SetRemarks(IntPtr hPresenterWnd, string strRemarks, bool bBold = false, bool bItalic = false, bool bUnderline = false)
        {
            PresenterModeApi.SetRemarksDelegate setRemarksDelegate = (PresenterModeApi.SetRemarksDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetRemarks", typeof(PresenterModeApi.SetRemarksDelegate));
            if (setRemarksDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strRemarks);
                setRemarksDelegate(hPresenterWnd, bytes, bBold, bItalic, bUnderline);
            }
        }

        /// <summary>
        /// Uses the same string conversion and null rule as the folder setters. Load does not call
        /// it, so it takes effect only when it is called.
        /// </summary>
        public void SetLogDir(string strLogDir)
        {
            PresenterModeApi.SetLogDirDelegate setLogDirDelegate = (PresenterModeApi.SetLogDirDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetLogDir", typeof(PresenterModeApi.SetLogDirDelegate));
            if (setLogDirDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strLogDir);
                setLogDirDelegate(bytes);
            }
        }

        public void SetUILanguage(string strUILanguage)
        {
            PresenterModeApi.SetUILanguageDelegate setUILanguageDelegate = (PresenterModeApi.SetUILanguageDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetUILanguage", typeof(PresenterModeApi.SetUILanguageDelegate));
            if (setUILanguageDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strUILanguage);
                setUILanguageDelegate(bytes);
            }
        }

        public void SetWndTitle(IntPtr hPresenterWnd, string strWndTitle)
        {
            PresenterModeApi.SetWndTitleDelegate setWndTitleDelegate = (PresenterModeApi.SetWndTitleDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetWndTitle", typeof(PresenterModeApi.SetWndTitleDelegate));
            if (setWndTitleDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strWndTitle);
                setWndTitleDelegate(hPresenterWnd, bytes);
            }
        }

        public void SetBtnBrushSelect(IntPtr hPresenterWnd, bool bSelect)
        {
            PresenterModeApi.SetBtnBrushSelectDelegate setBtnBrushSelectDelegate = (PresenterModeApi.SetBtnBrushSelectDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetBtnBrushSelect", typeof(PresenterModeApi.SetBtnBrushSelectDelegate));
            if (setBtnBrushSelectDelegate != null)
            {
                setBtnBrushSelectDelegate(hPresenterWnd, bSelect);
            }
        }

        public void SetBtnBrushEnabled(IntPtr hPresenterWnd, bool bEnable)
        {
            PresenterModeApi.SetBtnBrushEnabledDelegate setBtnBrushEnabledDelegate = (PresenterModeApi.SetBtnBrushEnabledDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetBtnBrushEnabled", typeof(PresenterModeApi.SetBtnBrushEnabledDelegate));
            if (setBtnBrushEnabledDelegate != null)
            {
                setBtnBrushEnabledDelegate(hPresenterWnd, bEnable);
            }
        }

        public void SetBtnTaskBarSelect(IntPtr hPresenterWnd, bool bSelect)
        {
            PresenterModeApi.SetBtnTaskBarSelectDelegate setBtnTaskBarSelectDelegate = (PresenterModeApi.SetBtnTaskBarSelectDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetBtnTaskBarSelect", typeof(PresenterModeApi.SetBtnTaskBarSelectDelegate));
            if (setBtnTaskBarSelectDelegate != null)
            {
                setBtnTaskBarSelectDelegate(hPresenterWnd, bSelect);
            }
        }

        public void SetBtnSlideBlackSelect(IntPtr hPresenterWnd, bool bSelect)
        {
            PresenterModeApi.SetBtnSlideBlackSelectDelegate setBtnSlideBlackSelectDelegate = (PresenterModeApi.SetBtnSlideBlackSelectDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetBtnSlideBlackSelect", typeof(PresenterModeApi.SetBtnSlideBlackSelectDelegate));
            if (setBtnSlideBlackSelectDelegate != null)
            {
                setBtnSlideBlackSelectDelegate(hPresenterWnd, bSelect);
            }
        }

        public void SetNextSlideTitle(IntPtr hPresenterWnd, string strNextSlideTitle)
        {
            PresenterModeApi.SetNextSlideTitleDelegate setNextSlideTitleDelegate = (PresenterModeApi.SetNextSlideTitleDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "SetNextSlideTitle", typeof(PresenterModeApi.SetNextSlideTitleDelegate));
            if (setNextSlideTitleDelegate != null)
            {
                byte[] bytes = ToUnicodeZ(strNextSlideTitle);
                setNextSlideTitleDelegate(hPresenterWnd, bytes);
            }
        }

        /// <summary>
        /// Forwards a new slide count together with screen dimensions to an existing window.
        /// </summary>
        public void ReAddSlideCount(IntPtr hPresenterWnd, int nSlideCount, int nScreenWidth, int nScreenHeight)
        {
            PresenterModeApi.ReAddSlideCountDelegate reAddSlideCountDelegate = (PresenterModeApi.ReAddSlideCountDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "ReAddSlideCount", typeof(PresenterModeApi.ReAddSlideCountDelegate));
            if (reAddSlideCountDelegate != null)
            {
                reAddSlideCountDelegate(hPresenterWnd, nSlideCount, nScreenWidth, nScreenHeight);
            }
        }

        /// <summary>
        /// This and the next three window commands take only the handle, and each resolves its
        /// export again on every call.
        /// </summary>
        public void ClosePresenterWnd(IntPtr hPresenterWnd)
        {
            PresenterModeApi.ClosePresenterWndDelegate closePresenterWndDelegate = (PresenterModeApi.ClosePresenterWndDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "ClosePresenterWnd", typeof(PresenterModeApi.ClosePresenterWndDelegate));
            if (closePresenterWndDelegate != null)
            {
                closePresenterWndDelegate(hPresenterWnd);
            }
        }

        public void RestorePresenterWnd(IntPtr hPresenterWnd)
        {
            PresenterModeApi.RestorePresenterWndDelegate restorePresenterWndDelegate = (PresenterModeApi.RestorePresenterWndDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "RestorePresenterWnd", typeof(PresenterModeApi.RestorePresenterWndDelegate));
            if (restorePresenterWndDelegate != null)
            {
                restorePresenterWndDelegate(hPresenterWnd);
            }
        }

        public void MaxPresenterWnd(IntPtr hPresenterWnd)
        {
            PresenterModeApi.MaxPresenterWndDelegate maxPresenterWndDelegate = (PresenterModeApi.MaxPresenterWndDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "MaxPresenterWnd", typeof(PresenterModeApi.MaxPresenterWndDelegate));
            if (maxPresenterWndDelegate != null)
            {
                maxPresenterWndDelegate(hPresenterWnd);
            }
        }

        public void MinPresenterWnd(IntPtr hPresenterWnd)
        {
            PresenterModeApi.MinPresenterWndDelegate minPresenterWndDelegate = (PresenterModeApi.MinPresenterWndDelegate)PresenterModeApi.Instance.CallDllFunc("PPTPresenterMode", "MinPresenterWnd", typeof(PresenterModeApi.MinPresenterWndDelegate));
            if (minPresenterWndDelegate != null)
            {
                minPresenterWndDelegate(hPresenterWnd);
            }
        }

        private const string DllName = "PPTPresenterMode";

        /// <summary>
        /// The single instance, written only inside Instance under locker.
        /// </summary>
        private static PresenterModeApi _instace;

        /// <summary>
        /// Module handle returned by LoadLibrary. Zero means not loaded, and CallDllFunc returns
        /// null in that state.
        /// </summary>
        private IntPtr dllPtr = IntPtr.Zero;

        /// <summary>
        /// Guards only the creation of the singleton, not the loading or the native calls.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Cdecl is required for native code to call back correctly. The string parameter uses the
        /// default delegate string marshalling (ANSI), unlike the UTF-16 buffers sent the other
        /// way.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PresenterCallbackDelegate(string strMsg);

        /// <summary>
        /// The delegate types below carry no calling-convention attribute, so they use the platform
        /// default. Each signature must match its native export exactly.
        /// </summary>
        public delegate IntPtr CreatePresenterModeWndDelegate(IntPtr hParent, int nCmdShow, PresenterModeApi.PresenterCallbackDelegate callback, int nSlideCount, int nCurrSlideIndex, int nLeft, int nTop, int nScreenWidth, int nScreenHeight);

        public delegate IntPtr CreatePresenterModeWndByNoDelegate(int nCmdShow, PresenterModeApi.PresenterCallbackDelegate callback, int nSlideCount, int nCurrSlideIndex, int nLeft, int nTop, int nScreenWidth, int nScreenHeight);

        /// <summary>
        /// bool parameters and results marshal by default as a 4-byte Win32 BOOL, where any nonzero
        /// value reads as true.
        /// </summary>
        public delegate void SetFullScreenDelegate(IntPtr hPresenterWnd, bool bFullScreen);

        /// <summary>
        /// byte[] arguments reach native code as a pointer to the first element, here the start of
        /// a zero-terminated UTF-16 string.
        /// </summary>
        public delegate void SetFrameWorkDirCallbackDelegate(byte[] szFrameWorkDir);

        public delegate void SetPPTPresenterDirCallbackDelegate(byte[] szPPTPresenterDir);

        public delegate bool SetPresenterThumbnailDelegate(IntPtr hPresenterWnd, int nCurrBigThumbnailSlideIndex, int nCurrSlideAnimationIndex, int nCurrSlideAnimationCount, byte[] szBigThumbnail, byte[] szSmallThumbnail, bool bBigIsBlack);

        public delegate bool SetPresenterSubThumbnailDelegate(IntPtr hPresenterWnd, int nSlideIndex, byte[] szThumbnail, bool bSlideHide, bool bForceRefresh = false);

        public delegate void SwitchMonitorDelegate(IntPtr hPresenterWnd, int nLeft, int nTop, int nScreenWidth, int nScreenHeight);

        public delegate void SetRemarksDelegate(IntPtr hPresenterWnd, byte[] szRemarks, bool bBold, bool bItalic, bool bUnderline);

        public delegate void SetLogDirDelegate(byte[] szLogDir);

        public delegate void SetUILanguageDelegate(byte[] szUILanguage);

        public delegate void SetWndTitleDelegate(IntPtr hPresenterWnd, byte[] szWndTitle);

        public delegate void SetBtnBrushSelectDelegate(IntPtr hPresenterWnd, bool bSelect);

        public delegate void SetBtnBrushEnabledDelegate(IntPtr hPresenterWnd, bool bEnable);

        public delegate void SetBtnTaskBarSelectDelegate(IntPtr hPresenterWnd, bool bSelect);

        public delegate void SetBtnSlideBlackSelectDelegate(IntPtr hPresenterWnd, bool bSelect);

        public delegate void SetNextSlideTitleDelegate(IntPtr hPresenterWnd, byte[] szNextSlideTitle);

        public delegate void ReAddSlideCountDelegate(IntPtr hPresenterWnd, int nSlideCount, int nScreenWidth, int nScreenHeight);

        public delegate void ClosePresenterWndDelegate(IntPtr hPresenterWnd);

        public delegate void RestorePresenterWndDelegate(IntPtr hPresenterWnd);

        public delegate void MaxPresenterWndDelegate(IntPtr hPresenterWnd);

        public delegate void MinPresenterWndDelegate(IntPtr hPresenterWnd);
    }
}
