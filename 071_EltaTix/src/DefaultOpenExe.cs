/*
 * Keeps one lazily created instance that passes file-association requests (associate, unassociate
 * and query, each for a program identifier and a file extension) to native functions, and also
 * holds an integer flag. The flag starts at 1 and changes only through its property. Each wrapper
 * calls the native function and then reads the thread's last error code before it returns.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace EltaTix
{
    /// <summary>
    /// Thin wrapper over the native file-association calls in LormeLix. Each Ex method returns the
    /// native result unchanged.
    /// </summary>
    class DefaultOpenExe
    {
        [DllImport("LormeLix", SetLastError = true)]
        static extern int AssocFileType(string AppProgId, string FileExt);

        [DllImport("LormeLix", SetLastError = true)]
        static extern int UnAssocFileType(string AppProgId, string FileExt);

        [DllImport("LormeLix", SetLastError = true)]
        static extern bool IsAssocFileType(string AppProgId, string FileExt);

        [DllImport("kernel32.dll")]
        static extern uint GetLastError();

        /// <summary>
        /// Starts null and is created on the first read of Instance, so the object never exists
        /// unless something asks for it.
        /// </summary>
        private static DefaultOpenExe instance = null;
        private static readonly object locker = new object();
        public static DefaultOpenExe Instance
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each building an
                // instance.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new DefaultOpenExe();
                        }
                    }

                }
                return instance;
            }
        }

        private DefaultOpenExe()
        {
            // The constructor is private, so this flag starts at 1 only in the one shared
            // instance, and code elsewhere changes it through IsDefaultOpenExe.
            _isDefaultOpenExe = 1;
        }

        public int IsDefaultOpenExe
        {
            get { return _isDefaultOpenExe; }
            set { _isDefaultOpenExe = value; }
        }

        private int _isDefaultOpenExe;

        public int AssocFileTypeEx(string AppProgId, string FileExt)
        {
            int res = AssocFileType(AppProgId, FileExt);
            uint err = GetLastError();
            return res;
        }

        public int UnAssocFileTypeEx(string AppProgId, string FileExt)
        {
            int res = UnAssocFileType(AppProgId, FileExt);
            uint err = GetLastError();
            return res;
        }

        public bool IsAssocFileTypeEx(string AppProgId, string FileExt)
        {
            bool res = IsAssocFileType(AppProgId, FileExt);
            uint err = GetLastError();
            return res;
        }
    }
}
