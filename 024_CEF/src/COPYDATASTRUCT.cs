using System;

namespace CEF
{
    /// <summary>
    /// The field order and types mirror the Win32 COPYDATASTRUCT, so do not reorder them.
    /// </summary>
    internal struct COPYDATASTRUCT
    {
        public IntPtr dwData;    // function identifier
        public int cData;       // size of data    
        public IntPtr lpData;    // data buffer    
    };
}
