// Stands in for Unity's UnityEngine.WWWTranscoder: the URL escaping behind WWW.EscapeURL, UnityWebRequest.EscapeURL and WWWForm
// (unsafe bytes as lower-case %xx, spaces as '+').
using System.Text;

namespace UnityEngine
{
    internal static class WWWTranscoder
    {
        private const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

        internal static string URLEncode(string s, Encoding e)
        {
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            foreach (byte b in (e ?? Encoding.UTF8).GetBytes(s))
            {
                if (b == ' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }
    }
}
