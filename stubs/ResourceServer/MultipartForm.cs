// Stands in for the content server's reading of an upload (see ContentStore): the fields and files of a multipart/form-data body.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ResourceServer
{
    internal sealed class MultipartForm
    {
        private readonly Dictionary<string, byte[]> parts = new Dictionary<string, byte[]>();

        public MultipartForm(string contentType, byte[] body)
        {
            Match boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            if (!boundary.Success)
            {
                return;
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int headersStart = start + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, headersStart);
                if (next < 0)
                {
                    break;
                }
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), headersStart);
                if (headersEnd > 0 && headersEnd < next)
                {
                    string headers = Encoding.UTF8.GetString(body, headersStart, headersEnd - headersStart);
                    Match name = Regex.Match(headers, "name=\"([^\"]*)\"");
                    int contentStart = headersEnd + 4;
                    byte[] content = new byte[Math.Max(next - 2 - contentStart, 0)];
                    Array.Copy(body, contentStart, content, 0, content.Length);
                    if (name.Success)
                    {
                        parts[name.Groups[1].Value] = content;
                    }
                }
                start = next;
            }
        }

        public string Field(string name)
        {
            byte[] content;
            return parts.TryGetValue(name, out content) ? Encoding.UTF8.GetString(content) : null;
        }

        public byte[] File(string name)
        {
            byte[] content;
            return parts.TryGetValue(name, out content) ? content : null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
