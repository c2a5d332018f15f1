/*
 * Holds a running download byte total and two success flags, which start as true with zero bytes.
 */
namespace GarreLor {
    class ResFileSizeData {
        public double  bytes;//下载的字节总数
        public bool    isSuccess;
        public bool    bCountCorrect;
        /// <summary>
        /// 构造
        /// </summary>
        public ResFileSizeData() {
            isSuccess = true;
            bCountCorrect = true;
            bytes = 0;
        }
    }
}
