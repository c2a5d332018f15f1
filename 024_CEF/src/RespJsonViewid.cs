using System;

namespace CEF
{
    /// <summary>
    /// The view id every browser notification carries: each view and component keeps only its own.
    /// </summary>
    [Serializable]
    internal class RespJsonViewid
    {
        public int id;
    }
}
