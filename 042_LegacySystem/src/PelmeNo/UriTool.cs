/*
 * Parses a URL query string into a case-insensitive name/value collection, percent-decoding keys
 * and values with a charset chosen per string. The public GetQueryString always decodes and lets
 * MyUrlDeCode pick the encoding.
 */
namespace PelmeNo
{
    using System;
    using System.Collections.Specialized;
    using System.Text;
    using System.Web;

    internal class UriTool
    {
        public static NameValueCollection GetQueryString(string queryString)
        {
            return GetQueryString(queryString, null, true);
        }

        private static NameValueCollection GetQueryString(string queryString, Encoding encoding, bool isEncoded)
        {
            // Removes every '?', not only a leading one, so a '?' inside a value is lost as well.
            queryString = queryString.Replace("?", "");
            NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(queryString))
            {
                int length = queryString.Length;
                // The inner loop stops on '&', and the for step then skips it to start the next
                // pair. Example: "a=1&b=x=y&flag" yields a = "1", b = "x=y" (only the first '='
                // splits) and flag with no value.
                for (int i = 0; i < length; i++)
                {
                    int startIndex = i;
                    int equalIndex = -1;
                    while (i < length)
                    {
                        char ch = queryString[i];
                        if (ch == '=')
                        {
                            if (equalIndex < 0)
                            {
                                equalIndex = i;
                            }
                        }
                        else if (ch == '&')
                        {
                            break;
                        }
                        i++;
                    }
                    string key = null;
                    string value = null;
                    if (equalIndex >= 0)
                    {
                        key = queryString.Substring(startIndex, equalIndex - startIndex);
                        value = queryString.Substring(equalIndex + 1, i - equalIndex - 1);
                    }
                    else
                    {
                        key = queryString.Substring(startIndex, i - startIndex);
                    }
                    // Empty keys, as in "=5" or "&&", are skipped; a repeated key keeps the last
                    // value, and keys that differ only in case share one entry.
                    if (!string.IsNullOrEmpty(key))
                    {
                        if (isEncoded)
                        {
                            // A missing value decodes to the empty string.
                            result[MyUrlDeCode(key, encoding)] = MyUrlDeCode(value, encoding);
                        }
                        else
                        {
                            result[key] = value;
                        }
                        // With a trailing '&' the last key, when it has no value, is set to empty;
                        // the check uses the raw key, even when it was decoded for storage.
                        if ((i == length - 1) && (queryString[i] == '&') && value == null)
                        {
                            result[key] = string.Empty;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With no encoding given, it checks whether decoding the upper-cased text as UTF-8 and
        /// encoding it again gives back the same text; if so it uses UTF-8, otherwise GB2312. Null
        /// or empty input returns the empty string.
        /// </summary>
        private static string MyUrlDeCode(string str, Encoding encoding)
        {
            if (string.IsNullOrEmpty(str))
            {
                return "";
            }
            if (encoding == null)
            {
                Encoding uTF = Encoding.UTF8;
                if (str.ToUpper() == HttpUtility.UrlEncode(HttpUtility.UrlDecode(str.ToUpper(), uTF), uTF).ToUpper())
                {
                    encoding = Encoding.UTF8;
                }
                else
                {
                    encoding = Encoding.GetEncoding("gb2312");
                }
            }
            return HttpUtility.UrlDecode(str, encoding);
        }
    }
}
