/*
 * Builds an ampersand-joined text from a fixed prefix, a fresh 10-digit random number, an empty
 * segment, the host's IPv4 addresses, a fixed order segment and a server segment set through
 * UrlServerStrng. A lazily created single instance holds these segments, and the IPv4 list is
 * reused once found.
 */
using System;
using System.Net;
using System.Net.Sockets;


namespace PriviZo.TcpModule
{
    public class ConnectMobileMgr
    {
        private static ConnectMobileMgr _instance;
        /// <summary>
        /// Created on first read with no lock around the null check.
        /// </summary>
        public static ConnectMobileMgr Instance
        {
            get
            {

                if (_instance == null)
                {
                    _instance = new ConnectMobileMgr();
                }
                return _instance;
            }
        }

       
        #region IMobileMgr 成员
        private string _urlstring = @"http://mobile.example/?";

        /// <summary>
        /// Not assigned anywhere in this class, so its slot in GetCodetext is always empty and
        /// appears as "&amp;&amp;".
        /// </summary>
        private string _urlBluestring = "";

        private string _urlOrderString = "ipfin&pcid";

        private string _urlServerString = "";

        private string _urlIPString = "";
        /// <summary>
        /// Read at the moment GetCodetext runs, so a value set afterwards shows up only on the next
        /// call.
        /// </summary>
        public string UrlServerStrng
        {
            get { return _urlServerString; }
            set { _urlServerString = value; }
        }

        public string GetCodetext()
        {
            string sUrlString = string.Empty;
            string sDos = GetRandomNum(10);
            // If the host has no IPv4 address the string stays empty, and the lookup repeats on
            // every call.
            if(String.IsNullOrEmpty(_urlIPString))
            {
                GetIPAdress();
            }
           
            // Six parts joined by "&" with a trailing "&". With two addresses A and B, the IP part
            // is "A&B".
            sUrlString = string.Format("{0}&{1}&{2}&{3}&{4}&{5}&", _urlstring, sDos, _urlBluestring, _urlIPString, _urlOrderString, _urlServerString);
             
            return sUrlString;
        }
        #endregion

        /// <summary>
        /// 获取PC端的IP地址
        /// </summary>
        private void GetIPAdress()
        {
            string hostName = Dns.GetHostName();

            _urlIPString = "";
            IPAddress[] addrList = Dns.GetHostAddresses(hostName);

            foreach (IPAddress ip in addrList)  
            {
                if(ip.AddressFamily == AddressFamily.InterNetwork)
                _urlIPString += string.Format("{0}&",ip.ToString());  
            }
            // Removes the last "&", turning "A&B&" into "A&B".
            if (_urlIPString.Length > 0)
                _urlIPString = _urlIPString.Substring(0, _urlIPString.Length-1); 
        }

        private string GetRandomNum(int count)
        {
            string retString = string.Empty;
            Random ran = new Random();
            for (int i = 0; i < count; i++)
            {
                // The first digit is drawn from 1 to 9 (the upper bound of Next is exclusive), so
                // the 10-digit number never starts with 0.
                if (i == 0)
                {
                    retString += ran.Next(1, 10).ToString();

                }
                else
                {
                    retString += ran.Next(0, 10).ToString();

                }



            }

            return retString;
        }
    }
}
