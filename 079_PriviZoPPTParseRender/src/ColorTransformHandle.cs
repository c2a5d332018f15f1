using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.ConstrainedExecution;
using System.Security;

namespace PriviZo.PPTParseRender
{
    /// <summary>
    /// Class representing a SafeHandle for ressource management for ColorTransform handle
    /// </summary>
    internal class ColorTransformHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Create a new ColorTransform handle.
        /// </summary>
        /// <SecurityNote>
        ///     Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        internal ColorTransformHandle() : base(true) { }

        /// <SecurityNote>
        ///     Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        internal ColorTransformHandle(IntPtr profile) : base(true) { SetHandle(profile); }

        /// <SecurityNote>
        ///     Critical - this code can act on various color profile APIs. making public would be dangerous
        /// </SecurityNote>
        [SecurityCritical]
        protected override bool ReleaseHandle()
        {
            // The native transform is freed when the handle is released. A failed delete becomes
            // an exception carrying the HRESULT.
            if (!Mscms.DeleteColorTransform(this.handle))
                Check(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
            // The method returns true even after a failed delete whose HRESULT is not negative.
            return true;
        }
        private void Check(int hr)
        {
            if (hr < 0)
                throw new Exception("Code:" + hr.ToString());
        }
    }
}
