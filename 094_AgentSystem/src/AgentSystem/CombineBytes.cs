/*
 * Concatenates a slice of one array and a slice of another into a new array. For example, lengths
 * 3 and 2 give 5 bytes.
 */
using System.IO;
using System.Linq;

namespace AgentSystem
{
    public class CombineBytes
    {
        public static byte[] ToArray(byte[] firstBytes, int firstIndex, int firstLength, byte[] secondBytes, int secondIndex, int secondLength)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(firstBytes, firstIndex, firstLength);
                bw.Write(secondBytes, secondIndex, secondLength);
                bw.Close();
                return ms.ToArray();
            }

        }
    }
}
