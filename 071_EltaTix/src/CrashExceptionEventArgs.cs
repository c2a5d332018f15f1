using System;

namespace EltaTix
{
    /// <summary>
    /// A crash of the program: its stack trace and when it happened.
    /// </summary>
    public class CrashExceptionEventArgs : EventArgs
    {
        public string StackTraceInfo { get; set; }

        public DateTime CrashDateTime { get; set; }
    }
}
