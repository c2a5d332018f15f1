namespace PriviZo.MobileControl
{
    /// <summary>
    /// Passed to the native library as the param of a "domain" packet in SetParamByJson; property
    /// names are the JSON keys.
    /// </summary>
    public class ServerHostObject : BaseParamObject
    {
        /// <summary>
        /// uc 域名
        /// </summary>
        public string uc_host { get; set; }

        /// <summary>
        /// cs 域名
        /// </summary>
        public string cs_host { get; set; }

        /// <summary>
        /// cs cdn域名
        /// </summary>
        public string cs_cdnhost { get; set; }

        /// <summary>
        /// qr_prochost 域名
        /// </summary>
        public string qr_prochost { get; set; }

        /// <summary>
        /// server_managerhost 域名
        /// </summary>
        public string server_managerhost { get; set; }

        /// <summary>
        /// server_resmgrhost 域名
        /// </summary>
        public string server_resmgrhost { get; set; }
    }

}
