using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Class representing a SafeHandle for ressource management for SafeProfileHandle
    /// </summary>
    internal class SafeProfileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Create a new SafeProfileHandle.
        /// </summary>
        /// <SecurityNote>
        /// Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        internal SafeProfileHandle() : base(true) { }

        /// <SecurityNote>
        /// Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        internal SafeProfileHandle(IntPtr profile) : base(true) { SetHandle(profile); }

        /// <SecurityNote>
        ///     Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            // Closes the colour profile on release. A failure becomes an exception carrying the
            // HRESULT.
            if (!Mscms.CloseColorProfile(this.handle))
                Check(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
            // The method returns true even after a failed close whose HRESULT is not negative.
            return true;
        }
        private void Check(int hr)
        {
            if (hr < 0)
                throw new Exception("Code:" + hr.ToString());
        }
    }
}
