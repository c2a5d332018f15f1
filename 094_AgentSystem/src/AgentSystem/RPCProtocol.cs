/*
 * Turns a remote call into bytes and back: a boolean flag, a length-prefixed function-name block,
 * then a parameter count followed by each ValueProtocol's own bytes. Parsing reads the header
 * through a BinaryReader but decodes parameters by byte offset into the original buffer, relying
 * on each ValueProtocol reporting its totalSize. Parse errors are logged rather than thrown, so
 * callers can receive a partly filled object.
 */
using System.IO;

namespace AgentSystem
{
    public class RPCProtocol : IPerProcessProtocol
    {
        public bool isLuaAction;
        public int funcNameLength;
        public byte[] funcName = new byte[0];
        public int agentId;

        public System.Collections.Generic.List<ValueProtocol> listParams = new System.Collections.Generic.List<ValueProtocol>();

        public byte[] ToBytes()
        {
            byte[] buffer;
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(isLuaAction);

                writer.Write(funcNameLength);
                if (funcNameLength > 0)
                {
                    writer.Write(funcName);
                }
                // The count and the parameters are written only when the list exists.
                if (listParams != null)
                {
                    writer.Write(listParams.Count);
                    for (int i = 0; i < listParams.Count; i++)
                    {
                        writer.Write(listParams[i].ToBytes());
                    }
                }
                buffer = stream.ToArray();
                writer.Close();
            }
            return buffer;
        }

        public static RPCProtocol FromBytes(byte[] buffer)
        {
            RPCProtocol p = new RPCProtocol();

            using (MemoryStream stream = new MemoryStream(buffer))
            {
                BinaryReader reader = new BinaryReader(stream);
                try
                {
                    p.isLuaAction = reader.ReadBoolean();

                    p.funcNameLength = reader.ReadInt32();
                    if (p.funcNameLength > 0)
                    {
                        if (p.funcNameLength > stream.Length - stream.Position)
                        {
                            throw new EndOfStreamException();
                        }
                        p.funcName = reader.ReadBytes(p.funcNameLength);
                    }

                    p.listParams = new System.Collections.Generic.List<ValueProtocol>();
                    int count = reader.ReadInt32();
                    // Offset of the first parameter: 1 byte for the bool, 4 for the name length,
                    // the name bytes, then 4 for the count. With a 5-byte name the cursor starts
                    // at 14.
                    int cursor = 1 + 4 + p.funcNameLength + 4;

                    for (int i = 0; i < count; i++)
                    {
                        // Throws EndOfStreamException when the next parameter would start outside
                        // the buffer, for example when the count claims more entries than the
                        // bytes hold.
                        if (cursor < 0 || cursor >= buffer.Length)
                        {
                            throw new EndOfStreamException();
                        }
                        ValueProtocol thevalue = ValueProtocol.FromBytes(buffer, cursor);
                        p.listParams.Add(thevalue);
                        cursor += thevalue.totalSize;
                    }
                }
                catch (System.Exception e)
                {
                    // Every failure, including the length checks above, ends here. It is logged
                    // and the fields parsed so far are returned.
                    AgentSystem.printException("AgentChannel.FromBytes()-return RPCProtocol:{0}", e);
                }
                finally
                {
                    reader.Close();
                }
            }

            return p;
        }
    }
}
