/*
 * Frames messages with a 10-byte header: two flag bytes, a 4-byte channel id and a 4-byte content
 * length, followed by the content. Content is either given as bytes or produced from an
 * IPerProcessProtocol when ToBytes runs. FromBytes reads the same layout back with BinaryReader.
 */
using System.IO;
using System.Linq;

namespace AgentSystem
{
    public class MessageProtocol
    {

        /// <summary>
        /// Header size: 1 + 1 + 4 + 4 = 10 bytes.
        /// </summary>
        public static int headLength = 10;

        private byte firstFlag;

        public byte FirstFlag
        {
            get { return firstFlag; }
            set { firstFlag = value; }
        }
        private byte secondFlag;

        public byte SecondFlag
        {
            get { return secondFlag; }
            set { secondFlag = value; }
        }
        private int channelId;

        public int ChannelId
        {
            get { return channelId; }
            set { channelId = value; }
        }
        private int messageContentLength;

        public int MessageContentLength
        {
            get { return messageContentLength; }
            set { messageContentLength = value; }
        }
        /// <summary>
        /// Starts as an empty array, so a message without content has length 0.
        /// </summary>
        private byte[] messageContent = new byte[0];

        public byte[] MessageContent
        {
            get { return messageContent; }
            set { messageContent = value; }
        }
        private byte[] duoYvBytes;

        public byte[] DuoYvBytes
        {
            get { return duoYvBytes; }
            set { duoYvBytes = value; }
        }

        public MessageProtocol(){

        }

        public MessageProtocol(byte _firstFlag, byte _secondFlag, int _channelId, IPerProcessProtocol _preProcessProtocol)
        {
            this.firstFlag = _firstFlag;
            this.secondFlag = _secondFlag;
            this.channelId = _channelId;
            this.preProcessProtocol = _preProcessProtocol;
        }

        /// <summary>
        /// Not read or written in this class.
        /// </summary>
        public object PreprocessedMsg;
        private IPerProcessProtocol preProcessProtocol;

        public MessageProtocol(byte _firstFlag, byte _secondFlag, int _channelId, byte[] _messageContent)
        {
            this.firstFlag = _firstFlag;
            this.secondFlag = _secondFlag;
            this.channelId = _channelId;
            this.messageContentLength = _messageContent.Length;
            this.messageContent = _messageContent;
        }
        public byte[] ToBytes()
        {
            byte[] buffer;
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryWriter bw = new BinaryWriter(ms);
                bw.Write(this.firstFlag);
                bw.Write(this.secondFlag);
                bw.Write(this.channelId);

                if (this.preProcessProtocol != null)
                {
                    // The protocol is serialized on every ToBytes call, overwriting the content
                    // and length fields.
                    this.messageContent = this.preProcessProtocol.ToBytes();
                    this.messageContentLength = this.messageContent.Length;
                }

                bw.Write(this.messageContentLength);
                // A zero length writes only the 10-byte header.
                if (this.messageContentLength > 0)
                {
                    bw.Write(this.messageContent);
                }
                buffer = ms.ToArray();
                bw.Close();
            }
            return buffer;
        }

        /// <summary>
        /// Bytes转换对象
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static MessageProtocol FromBytes(byte[] buffer)
        {
            int bufferLength = buffer.Length;
            MessageProtocol messageProtocol = new MessageProtocol();
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                BinaryReader br = new BinaryReader(ms);
                messageProtocol.firstFlag = br.ReadByte();
                messageProtocol.secondFlag = br.ReadByte();
                messageProtocol.channelId = br.ReadInt32();
                messageProtocol.messageContentLength = br.ReadInt32();

                // With a 14-byte buffer and length 4, the buffer holds exactly the content, so 4
                // bytes are read. A longer buffer also puts the remaining bytes into DuoYvBytes. A
                // shorter one leaves the content empty.
                if ((bufferLength - MessageProtocol.headLength) > messageProtocol.messageContentLength)
                {
                    messageProtocol.messageContent = br.ReadBytes(messageProtocol.messageContentLength);
                    messageProtocol.duoYvBytes = br.ReadBytes((bufferLength - 6) - messageProtocol.messageContentLength);
                }
                if ((bufferLength - MessageProtocol.headLength) == messageProtocol.messageContentLength)
                {
                    messageProtocol.messageContent = br.ReadBytes(messageProtocol.messageContentLength);
                }

                br.Close();
            }
            return messageProtocol;
        }
    }
}
