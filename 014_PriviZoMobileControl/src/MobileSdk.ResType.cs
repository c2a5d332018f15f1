namespace PriviZo.MobileControl
{
    static partial class MobileSdk
    {
        /// <summary>
        /// The kinds of resource the native library hands out and takes back through ReleaseRes (its int type argument).
        /// </summary>
        public static class ResType
        {
            /// <summary>
            /// The QR content string of GetQRContent.
            /// </summary>
            public const int RT_QR_Content = 0;
        }
    }
}
