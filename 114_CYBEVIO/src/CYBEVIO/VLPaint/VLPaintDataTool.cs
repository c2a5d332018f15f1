using System.IO;
using ProtoBuf;

namespace CYBEVIO.VLPaint
{
    /// <summary>
    /// Paint data to and from protobuf bytes.
    /// </summary>
    public static class VLPaintDataTool
    {
        /// <summary>
        /// A MemoryStream holding the data, read position at its start.
        /// </summary>
        public static Stream DataToStream<T>(T data)
        {
            MemoryStream stream = new MemoryStream();
            Serializer.Serialize(stream, data);
            stream.Position = 0;
            return stream;
        }

        public static T StreamToData<T>(Stream stream)
        {
            return Serializer.Deserialize<T>(stream);
        }
    }
}
