using System.Text;

namespace EltaTix
{
    /// <summary>
    /// Cuts a name to the longest start whose size in the named encoding is at most a byte limit
    /// (LimitInputFieldLength, the scene names of the scene preview).
    /// </summary>
    public static class LimitStringHelper
    {
        /// <summary>ASCII: one byte a character, so the limit counts characters.</summary>
        public static string SplitNameByASCII(string name, int limit)
        {
            return Split(name, limit, c => 1);
        }

        /// <summary>GB (GBK): one byte a character below 0x80, two bytes any other.</summary>
        public static string SplitNameByGB(string name, int limit)
        {
            return Split(name, limit, c => c < 0x80 ? 1 : 2);
        }

        /// <summary>Unicode (UTF-16): two bytes a character.</summary>
        public static string SplitNameByUnicode(string name, int limit)
        {
            return Split(name, limit, c => 2);
        }

        public static string SplitNameByUTF8(string name, int limit)
        {
            return Split(name, limit, c => Encoding.UTF8.GetByteCount(new[] { c }));
        }

        private static string Split(string name, int limit, System.Func<char, int> bytesOf)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            int bytes = 0;
            for (int i = 0; i < name.Length; i++)
            {
                bytes += bytesOf(name[i]);
                if (bytes > limit)
                {
                    return name.Substring(0, i);
                }
            }
            return name;
        }
    }
}
