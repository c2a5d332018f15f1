/*
 * Assembles a request Uri from a base address, a function name and query pairs: the constructor
 * normalizes the base, SetFunName and AddParam collect the parts, and GetUri joins them anew on
 * each call.
 */
using System;
using System.Collections.Generic;

namespace ResTransfer.Common.HttpClient
{
    internal class RequestUrlHelper
    {
        private List<string> m_listParam = new List<string>();
        private Dictionary<string, string> m_dicHead = new Dictionary<string, string>();
        private string m_strRequestUrl = "";
        private string m_strRequestFun = "";


        public RequestUrlHelper(string baseUrl)
        {
            m_strRequestUrl = CheckUrl(baseUrl);
        }

        ~RequestUrlHelper()
        {

        }

        public void SetFunName(string funName)
        {
            m_strRequestFun = funName;
        }

        /// <summary>
        /// Null or empty keys are skipped; pairs are stored as given, without escaping, in call
        /// order, and that order becomes their order in the query.
        /// </summary>
        public void AddParam(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }

            string strValue = key + "=" + value;

            m_listParam.Add(strValue);
        }

        public void AddHead(string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
        }

        public Uri GetUri()
        {
            string strAllParam = "";
            //遍历
            foreach (string strValue in m_listParam)
            {
                strAllParam += strValue + "&";
            }

            if (strAllParam.EndsWith("&"))
            {
                strAllParam = strAllParam.Substring(0, strAllParam.Length - 1);
                strAllParam = "?" + strAllParam;
            }

            return new Uri(m_strRequestUrl + m_strRequestFun + strAllParam);
        }

        /// <summary>
        /// The trailing slash lets the function name be appended directly; a null url throws from
        /// EndsWith.
        /// </summary>
        private string CheckUrl(string url)
        {
            if (!url.EndsWith("/"))
            {
                url += "/";
            }

            return url;
        }
    }
}
