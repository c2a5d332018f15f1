/*
 * Extends MemoryStream with typed writes and reads of primitives in BitConverter's byte order,
 * which is the machine's own. Strings are stored either as an int byte count followed by UTF-8
 * bytes, or as fixed-width fields padded with zero bytes. Each checked read first tests that
 * enough bytes remain after Position and otherwise throws Exception("StreamError"). Because fields
 * carry no tags, a reader must consume them in exactly the order and types they were written.
 * SetIsRecordLog turns on logging, and several reads then append their value to mLogList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
namespace DataMaker
{
	public class ByteArray
		: MemoryStream
	{
		/// <summary>
		/// 数据体大小
		/// </summary>
		public int DataSize = 0 ;
		/// <summary>
		/// Null until SetIsRecordLog(true); each entry holds a value's runtime type name and its
		/// text.
		/// </summary>
		public List<ByteArrayLog> mLogList;
		bool mRecordLog = false;
		public ByteArray() : base() { }
		public ByteArray(int capacity) : base(capacity) { }
		/// <summary>
		/// Enabling clears earlier entries; disabling keeps the list but stops adding to it.
		/// </summary>
		public void SetIsRecordLog(bool bRecord)
		{
			mRecordLog = bRecord;
			if(mRecordLog)
			{
				if(mLogList == null)
					mLogList = new List<ByteArrayLog>();
				mLogList.Clear();
			}
		}

		/// <summary>
		/// The type comes from the boxed value's runtime type, so an int is logged as
		/// "System.Int32".
		/// </summary>
		private void AddRecordLog(object type,string value)
		{
			if(!mRecordLog)
				return;
			ByteArrayLog log = new ByteArrayLog();
			log.type = type.GetType().ToString();
			log.value = value;
			mLogList.Add(log);
		}

		/// <summary>
		/// 初始化字节类
		/// </summary>
		/// <param name="cbData">字节流</param>
		public ByteArray(byte[] cbData)
		{
			// Position is left at the end after writing, so it must be set back to 0 before
			// reading; DataSize stays 0.
			this.Write(cbData, 0, cbData.Length);
		}
		/// <summary>
		/// 初始化字节类
		/// </summary>
		/// <param name="cbData">字节流</param>
		/// <param name="wSendSize">字节流的数据体大小</param>
		public ByteArray(byte[] cbData, int wSendSize)
		{
			if (cbData == null)
				return;
			DataSize = wSendSize;
			// Copies at most cbData.Length bytes, while DataSize keeps wSendSize: with 100 and a
			// 60-byte array, Length is 60 and DataSize is 100.
			Write(cbData, 0, Math.Min(wSendSize, cbData.Length));
			// Rewound so the first read starts at the first byte.
			base.Position = 0;
		}


		/// <summary>
		/// 剩余的数据大小
		/// </summary>
		/// <returns></returns>
		public int GetLastSize()
		{
			// Measured against DataSize, not Length: DataSize 20 and Position 8 give 12.
			return DataSize - (int)this.Position;
		}

		#region Write

		public void writeBoolean(bool value)
		{
			// BitConverter writes a bool as one byte, which readBoolean expects.
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeByte(byte value)
		{
			WriteByte(value);
		}

		/// <summary>
		/// len -1 means the whole array.
		/// </summary>
		public void writeBytes(byte[] value,int len = -1)
		{
			if(len == -1)
				len = value.Length;
			Write(value, 0, len);
		}

		public void writeString(string value)
		{
			// The prefix counts bytes, not characters: "ab中" encodes to 5 bytes, so 5 is written
			// and then those 5 bytes.
			var stringData = new UTF8Encoding().GetBytes(value);
			writeInt(stringData.Length);
			writeBytes(stringData);
		}

		public void writeDouble(double value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeFloat(float value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeInt(int value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeLong(long value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeDateTime(DateTime value)
		{
			// Only Ticks are stored, so readDateTime returns a DateTime whose Kind is Unspecified.
			writeLong(value.Ticks);
		}

		/// <summary>
		/// Always writes exactly len bytes, truncating or padding with zeros: len 8 with 3 encoded
		/// bytes gives those 3 followed by 5 zero bytes.
		/// </summary>
		public void writeMultiByte(string value, int len, string charSet)
		{
			byte[] bytes = Encoding.GetEncoding(charSet).GetBytes(value);
			byte[] dataSrc = null;
			if (bytes.Length >= len)
			{
				dataSrc = bytes.Take(len).ToArray();
			}
			else
			{
				byte[] append = new byte[len - bytes.Length];
				dataSrc = bytes.Concat(append).ToArray();
			}
			Write(dataSrc, 0, dataSrc.Length);
		}

		public void writeShort(short value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeUnsignedShort(ushort value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		public void writeUnsignedInt(uint value)
		{
			byte[] cbData = BitConverter.GetBytes(value);
			Write(cbData, 0, cbData.Length);
		}

		/// <summary>
		/// Same fixed-width layout as writeMultiByte, always in UTF-8.
		/// </summary>
		public void writeUTF(string value, int len)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			byte[] dataSrc = null;
			if (bytes.Length >= len)
			{
				dataSrc = bytes.Take(len).ToArray();
			}
			else
			{
				byte[] append = new byte[len - bytes.Length];
				dataSrc = bytes.Concat(append).ToArray();
			}
			Write(dataSrc, 0, dataSrc.Length);
		}

		public void writeUTFBytes(string value)
		{
		}


		#endregion
		#region Read

		/// <summary>
		/// Requires one remaining byte and reads one, matching writeBoolean's one-byte
		/// output.
		/// </summary>
		public bool readBoolean()
		{
			if (Position + sizeof(bool) <= Length)
			{
				byte[] cbData = new byte[sizeof(bool)];
				Read(cbData, 0, sizeof(bool));
				bool v = BitConverter.ToBoolean(cbData, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		public byte readByte()
		{
			if (Position + sizeof(byte) <= Length)
			{
				byte u = (byte)ReadByte();
				AddRecordLog(u, u.ToString());
				return u;
			}
			throw new Exception("StreamError");
		}

		/// <summary>
		/// Maps the unsigned byte to its signed value: 200 becomes 200 - 256 = -56.
		/// </summary>
		public sbyte readSbyte()
		{
			if (Position + sizeof(sbyte) <= Length)
			{
				int iTemp = ReadByte();
				if (iTemp >= 0 && iTemp <= 127)
				{
					sbyte v = (sbyte)(iTemp);
					AddRecordLog(v, v.ToString());
					return v;
				}
				else
				{
					sbyte v = (sbyte)(iTemp - 256);
					AddRecordLog(v, v.ToString());
					return v;
				}
			}
			throw new Exception("StreamError");
		}

		/// <summary>
		/// Fills from index 0 as far as the stream allows and returns the count read; a short
		/// stream gives a smaller count, not an exception.
		/// </summary>
		public int readBytes(byte[] bytes)
		{
			int cnt = readBytes(bytes, 0);
			AddRecordLog(cnt, cnt.ToString());
			return cnt;
		}

		public int readBytes(byte[] bytes, int offset)
		{
			int cnt = Read(bytes, offset, bytes.Length - offset);
			AddRecordLog(cnt, cnt.ToString());
			return cnt;
		}

		public int readBytes(byte[] bytes, int offset, int length)
		{
			if (offset >= Length) offset = (int)Length - 1;
			if (length == 0)
			{
				// length 0 means fill the array from offset to its end.
				return Read(bytes, offset, bytes.Length - offset);
			}
			else
			{
				return Read(bytes, offset, length);
			}
		}

		/// <summary>
		/// len 0 returns every remaining byte; otherwise the array has len bytes, and any bytes the
		/// stream lacks stay zero.
		/// </summary>
		public byte[] readBytes(int len)
		{
			byte[] bytes = new byte[len];
			if (len == 0)
			{
				bytes = new byte[Math.Max(0, Length - Position)];
				Read(bytes, 0, bytes.Length);
				return bytes;
			}
			else
			{
				Read(bytes, 0, len);
				return bytes;
			}
		}

		public double readDouble()
		{
			if (Position + sizeof(double) <= Length)
			{
				byte[] bytes = new byte[8];
				Read(bytes, 0, sizeof(double));
				double v = BitConverter.ToDouble(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		public float readFloat()
		{
			if (Position + sizeof(float) <= Length)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, sizeof(float));
				float v = BitConverter.ToSingle(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		public int readInt()
		{
			if (Position + sizeof(int) <= Length)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, sizeof(int));
				int v = BitConverter.ToInt32(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		public uint readUInt()
		{
			if (Position + sizeof(uint) <= Length)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, sizeof(uint));
				uint v = BitConverter.ToUInt32(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		public long readLong()
		{
			if (Position + sizeof(long) <= Length)
			{
				byte[] bytes = new byte[8];
				Read(bytes, 0, sizeof(long));
				long v = BitConverter.ToInt64(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}


		public DateTime readDateTime()
		{
			if (Position + sizeof(long) <= Length)
			{
				byte[] bytes = new byte[8];
				Read(bytes, 0, sizeof(long));
				long v = BitConverter.ToInt64(bytes, 0);
				return new DateTime(v);
			}
			throw new Exception("StreamError");
		}

		/// <summary>
		/// Consumes exactly length bytes but decodes only up to the first zero byte: "abc" plus two
		/// zero bytes with length 5 gives "abc".
		/// </summary>
		public string readMultiByte(int length, string charSet)
		{
			if (Position + length <= Length)
			{
				byte[] bytes = new byte[length];
				Read(bytes, 0, length);
				byte[] bytes2 = bytes.TakeWhile<byte>((x) => x != 0).ToArray<byte>();
				string s = Encoding.GetEncoding(charSet).GetString(bytes2);
				return s;
			}
			throw new Exception("StreamError");
		}

		public short readShort()
		{
			if (Position + sizeof(short) <= Length)
			{
				byte[] bytes = new byte[2];
				Read(bytes, 0, sizeof(short));
				short v = BitConverter.ToInt16(bytes, 0);
				AddRecordLog(v, v.ToString());
				return v;
			}
			throw new Exception("StreamError");
		}

		/// <summary>
		/// Returns 0 to 255 as an int and does not log.
		/// </summary>
		public int readUnsignedByte()
		{
			if (Position + sizeof(byte) <= Length)
			{
				return ReadByte();
			}
			throw new Exception("StreamError");
		}

		public uint readUnsignedInt()
		{
			if (Position + sizeof(uint) <= Length)
			{
				byte[] bytes = new byte[4];
				Read(bytes, 0, sizeof(uint));
				return BitConverter.ToUInt32(bytes, 0);
			}
			throw new Exception("StreamError");
		}

		public ushort readUnsignedShort()
		{
			if (Position + sizeof(short) <= Length)
			{
				byte[] bytes = new byte[2];
				Read(bytes, 0, sizeof(ushort));
				return BitConverter.ToUInt16(bytes, 0);
			}
			throw new Exception("StreamError");
		}

		/// <summary>
		/// The prefix is consumed first, so Position has moved 4 bytes even when the length check
		/// then throws; lengths must be between 0 and 65535.
		/// </summary>
		public string readString()
		{
			int length = readInt();
			if (Position + length <= Length && length >= 0 && length <= 65535)
			{
				byte[] bytes = new byte[length];
				Read(bytes, 0, length);
				string s = Encoding.GetEncoding("UTF-8").GetString(bytes);
				AddRecordLog(s, s);
				return s;
			}
			throw new Exception("StreamError");
		}

		public string readUTFBytes(int length)
		{
			return "";
		}

		#endregion
	}


	/// <summary>
	/// One entry of the read log.
	/// </summary>
	public class ByteArrayLog
	{
		public string type;
		public string value;
	}
}
