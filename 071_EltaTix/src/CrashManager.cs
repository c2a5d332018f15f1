using System;
using System.IO;

namespace EltaTix
{
    /// <summary>
    /// The crash reporter: an unhandled exception of the process is written as a crash file into
    /// DumpDirectory and reported through OnApplicationCrash. The report server is an outside service and
    /// is not rebuilt: uploads are not sent, and a restart is left to the user.
    /// </summary>
    public class CrashManager
    {
        private static readonly CrashManager instance = new CrashManager();

        public static CrashManager Instance
        {
            get { return instance; }
        }

        public string DumpDirectory { get; set; }

        public event EventHandler<CrashExceptionEventArgs> OnApplicationCrash;

        private bool watching;

        private CrashManager()
        {
        }

        /// <summary>
        /// Makes the dump folder and starts watching for the process's unhandled exceptions.
        /// </summary>
        public void CreateCrashFile()
        {
            if (!string.IsNullOrEmpty(DumpDirectory))
            {
                Directory.CreateDirectory(DumpDirectory);
            }
            if (!watching)
            {
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                watching = true;
            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var args = new CrashExceptionEventArgs
            {
                StackTraceInfo = e.ExceptionObject != null ? e.ExceptionObject.ToString() : string.Empty,
                CrashDateTime = DateTime.Now
            };
            if (!string.IsNullOrEmpty(DumpDirectory))
            {
                try
                {
                    File.WriteAllText(Path.Combine(DumpDirectory, args.CrashDateTime.ToString("yyyyMMddHHmmss") + ".txt"), args.StackTraceInfo);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex);
                }
            }
            var handler = OnApplicationCrash;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public void UploadCrashFile(string stackTrace, DateTime crashDateTime, string userNote)
        {
            LogHelper.Log("CrashManager: crash report not sent");
        }

        public void UploadLogFile()
        {
            LogHelper.Log("CrashManager: log not sent");
        }

        public void UploadCloseFile()
        {
            LogHelper.Log("CrashManager: close log not sent");
        }

        public void Restart()
        {
            LogHelper.Log("CrashManager: no restart");
        }

        /// <summary>
        /// The test crash (Ctrl+Alt+K in a built player).
        /// </summary>
        public static void ThrowExceptionTest()
        {
            throw new Exception("CrashManager test exception");
        }
    }
}
