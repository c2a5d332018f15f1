/*
 * Turns a control message into a flat little-endian byte layout and parses it back. The layout is
 * two 32-bit integers (channel index, owner id), then a length-prefixed class-name byte block,
 * then a length-prefixed global-name byte block. ToBytes and FromBytes mirror each other field for
 * field, so any field added to one must be added to the other at the same position.
 */
using System.IO;

namespace AgentSystem
{
    //控制协议报文格式
    public class ControlProtocol : IPerProcessProtocol
    {
        public int channelIndex;
        public int ownerId;
        /// <summary>
        /// Written as the length prefix. ToBytes then writes the whole agentClassName array, while
        /// FromBytes reads back exactly this many bytes, so the two must agree.
        /// </summary>
        public int agentClassNameLen;
        public byte[] agentClassName = new byte[0];
        public int agentGlobalNameLen;
        public byte[] agentGlobalName = new byte[0];

        public byte[] ToBytes()
        {
            byte[] buffer;

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(channelIndex);
                writer.Write(ownerId);
                writer.Write(agentClassNameLen);
                // A length of zero or less writes no name bytes, and FromBytes then keeps the
                // default empty array.
                if (agentClassNameLen > 0)
                {
                    writer.Write(agentClassName);
                }
                writer.Write(agentGlobalNameLen);
                if (agentGlobalNameLen > 0)
                {
                    writer.Write(agentGlobalName);
                }

                buffer = stream.ToArray();
                writer.Close();
            }

            return buffer;
        }

        public static ControlProtocol FromBytes(byte[] buffer)
        {
            ControlProtocol p = new ControlProtocol();

            using (MemoryStream stream = new MemoryStream(buffer))
            {
                BinaryReader reader = new BinaryReader(stream);
                p.channelIndex = reader.ReadInt32();
                p.ownerId = reader.ReadInt32();
                p.agentClassNameLen = reader.ReadInt32();
                if (p.agentClassNameLen > 0)
                {
                    // Checks the bytes left before reading. For example, a 12-byte buffer whose
                    // third integer is 4 has 0 bytes left here, so this throws rather than letting
                    // ReadBytes return a short array.
                    if (p.agentClassNameLen > stream.Length - stream.Position)
                    {
                        throw new EndOfStreamException();
                    }
                    p.agentClassName = reader.ReadBytes(p.agentClassNameLen);
                }
                p.agentGlobalNameLen = reader.ReadInt32();
                if (p.agentGlobalNameLen > 0)
                {
                    if (p.agentGlobalNameLen > stream.Length - stream.Position)
                    {
                        throw new EndOfStreamException();
                    }
                    p.agentGlobalName = reader.ReadBytes(p.agentGlobalNameLen);
                }

                reader.Close();
            }

            return p;
        }
    }
}
